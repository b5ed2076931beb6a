/*
 * Covers the area spanned by all screens with one window, paints it with a configured color and,
 * optionally, the desktop wallpaper drawn once per screen, and keeps a record of where the window
 * sits. The constructor sizes the window from DeviceWindow's screen extremes before building the
 * background, because the wallpaper offsets depend on the window's final Top and Left. The Loaded,
 * location-change and size-change handlers all refresh the stored bounds, and the activation
 * handler asks the main window to redisplay its device windows.
 */
using Zaltefen;
using Zaltefen.Reflector;
using ZaltefenWPFObjects;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for FullScreenBackgroundWindow.xaml
    /// </summary>
    public partial class FullScreenBackgroundWindow : Window
    {
        /// <summary>
        /// Until Loaded first runs, this returns the default all-zero Rect.
        /// </summary>
        public Rect Bounds { get { return _Bounds; } }
        Rect _Bounds;

        public FullScreenBackgroundWindow()
        {
            InitializeComponent();

            Icon = App.GetIcon();

            Loaded += FullScreenBackgroundWindow_Loaded;
            // This must come before ApplyBackground, which places each screen's image relative to
            // this window's Top and Left.
            SetSizeAndPosition();
            ApplyBackground();
        }

        /// <summary>
        /// Window loaded
        /// Set the bounds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FullScreenBackgroundWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetBounds();
        }

        /// <summary>
        /// Window has been activated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FullScreenBackgroundWindow_Activated(object sender, EventArgs e)
        {
            MainWindow.MainWindowInstance.RedisplayDeviceWindows();
        }

        /// <summary>
        /// Location has changed
        /// Set bounds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FullScreenBackgroundWindow_LocationChanged(object sender, EventArgs e)
        {
            SetBounds();
        }

        /// <summary>
        /// Size has been changed
        /// Update the bounds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FullScreenBackgroundWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetBounds();
        }

        /// <summary>
        /// Applies the background for the window
        /// </summary>
        public void ApplyBackground()
        {
            if (!String.IsNullOrEmpty(ReflectorSettings.FullscreenBackground))
            {
                try
                {
                    // BrushConverter parses strings such as a named color or a hex value. If
                    // parsing throws, or the result is not a SolidColorBrush, the catch logs the
                    // problem and the previous background stays.
                    Background = (SolidColorBrush)new BrushConverter().ConvertFrom(ReflectorSettings.FullscreenBackground);
                }
                catch
                {
                    Logger.P("Unable to set full screen background. Color is not valid.");
                }
            }

            if (ReflectorSettings.UseDesktopBackground)
            {
                var background = DesktopWallpaper.GetCurrentDesktopWallpaper();
                // With no wallpaper found, any images already on the canvas are left in place.
                if (background == null)
                    return;
                // Clearing first lets this public method run again without stacking duplicate
                // images.
                DesktopBackgroundCanvas.Children.Clear();
                foreach (System.Windows.Forms.Screen s in DeviceWindow.Screens)
                {
                    // Each screen needs its own Image, because a WPF element can have only one
                    // parent.
                    var image = new Image();
                    image.Source = BitmapFrame.Create(new Uri(background.ImageFileLocation, UriKind.RelativeOrAbsolute));

                    var viewbox = new Viewbox();
                    viewbox.Child = image;
                    viewbox.Height = s.Bounds.Height;
                    viewbox.Width = s.Bounds.Width;
                    // This is the screen's offset from the window origin. For example, with the
                    // window Left at -1920 and the screen Left at 0, the Viewbox is placed at
                    // canvas left 1920.
                    Canvas.SetTop(viewbox, Math.Abs(s.Bounds.Top - this.Top));
                    Canvas.SetLeft(viewbox, Math.Abs(s.Bounds.Left - this.Left));

                    // Only Stretched ignores the aspect ratio. Every other style falls back to
                    // Uniform, which fits the whole image inside the screen.
                    switch (background.Style)
                    {
                        case DesktopWallpaper.WallpaperStyle.Stretched:
                            viewbox.Stretch = Stretch.Fill;
                            break;
                        default:
                            viewbox.Stretch = Stretch.Uniform;
                            break;
                    }

                    DesktopBackgroundCanvas.Children.Add(viewbox);
                }
            }
        }

        /// <summary>
        /// Set the size and position
        /// </summary>
        private void SetSizeAndPosition()
        {
            DeviceWindow.GetScreens();
            // For example, a top of 0, bottom of 1080, left of -1920 and right of 1920 give a 3840
            // by 1080 window placed at (-1920, 0).
            Height = Math.Abs(DeviceWindow.MaxScreenBottom - DeviceWindow.MaxScreenTop);
            Width = Math.Abs(DeviceWindow.MaxScreenRight - DeviceWindow.MaxScreenLeft);
            Top = DeviceWindow.MaxScreenTop;
            Left = DeviceWindow.MaxScreenLeft;
        }

        /// <summary>
        /// Sets the bounds
        /// </summary>
        private void SetBounds()
        {
            // ActualWidth and ActualHeight give the rendered size, not the requested Width and
            // Height.
            _Bounds = new Rect(Left, Top, ActualWidth, ActualHeight);
        }
    }
}
