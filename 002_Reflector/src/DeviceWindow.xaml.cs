using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RFServerWrapper;
using Zaltefen;
using Forms = System.Windows.Forms;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for DeviceWindow.xaml: the window that shows one connected device. The
    /// renderer's back buffer is shown through a D3DImage, inside the device's frame when one is
    /// shown. The header sits above the picture, or on the frame's top edge when there is a frame,
    /// which is how the layout engine sizes the window (fixedTopSpace).
    /// </summary>
    public partial class DeviceWindow : Window
    {
        #region Constants
        private const double FADEINSECONDS = 0.25;
        /// <summary>
        /// A recording header shows its running time too; StartLiveStream gives it the same width.
        /// </summary>
        private const double RECORDINGMINWIDTH = 190;
        private const int WM_ENTERSIZEMOVE = 0x0231;
        private const int WM_EXITSIZEMOVE = 0x0232;
        #endregion

        #region Types
        public class DeviceWindowDictionary : Dictionary<int, DeviceWindow>
        {
            public new DeviceWindow this[int clientIndex]
            {
                get
                {
                    DeviceWindow deviceWindow;
                    TryGetValue(clientIndex, out deviceWindow);
                    return deviceWindow;
                }
                set { base[clientIndex] = value; }
            }
        }
        #endregion

        #region Enums
        /// <summary>
        /// The order is the number the server is sent (SetShowClientName).
        /// </summary>
        public enum ShowClientNameOptions
        {
            Always,
            Off,
            OnHover
        }
        #endregion

        #region Shared Properties
        /// <summary>
        /// Every device window, keyed by its device's ClientIndex. A window adds itself when it is
        /// created; MainWindow.CloseConnection removes it. A device without a window gives null.
        /// </summary>
        public static DeviceWindowDictionary OpenDeviceWindows = new DeviceWindowDictionary();
        /// <summary>
        /// The windows of webcams, also keyed by ClientIndex; they are in OpenDeviceWindows as well.
        /// </summary>
        public static Dictionary<int, DeviceWindow> WebcamWindows = new Dictionary<int, DeviceWindow>();
        /// <summary>
        /// The screens and the extent of all of them, in pixels, as of the last GetScreens.
        /// </summary>
        public static List<Forms.Screen> Screens = new List<Forms.Screen>();
        public static double MaxScreenBottom;
        public static double MaxScreenLeft;
        public static double MaxScreenRight;
        public static double MaxScreenTop;
        #endregion

        #region Properties
        public Device Device { get; private set; }
        public DeviceFrame SelectedDeviceFrame { get; private set; }
        public DeviceScaling SelectedDeviceScaling { get; private set; }
        /// <summary>
        /// The orientation the device reports, or the forced one a remote set.
        /// </summary>
        public RFServerWrapperDeviceOrientation SelectedOrientation { get; private set; }
        /// <summary>
        /// Mirroring or video decides which renderer the window shows; audio only hides it.
        /// </summary>
        public RFServerWrapperCurrentlyStreaming StreamingState { get; private set; }
        public DispatcherTimer RecordingTimer { get; private set; }
        /// <summary>
        /// Seconds recorded so far; RecordingTimer adds one a second.
        /// </summary>
        public double RecordingRunningTime { get; set; }
        /// <summary>
        /// Set by the layout while it moves and sizes the window.
        /// </summary>
        public bool InProcessOfManuallySettingValue { get; set; }
        public bool IsFrameShown { get; private set; }
        /// <summary>
        /// Set while the window is hidden until the layout has placed it again; the layout fades it
        /// back in.
        /// </summary>
        public bool IsHiddenForUiUpdate { get; set; }
        /// <summary>
        /// Set while a forced orientation rebuilds the classic renderer; cleared when it has drawn.
        /// Nothing is presented meanwhile.
        /// </summary>
        public bool IsWaitingOnNativeForcedOrientation { get; set; }
        /// <summary>
        /// Whether the frame showed before frame-less content hid it.
        /// </summary>
        public bool? WasFrameShownBefore { get; set; }
        /// <summary>
        /// The larger side of the picture the user last resized the window to; 0 until then.
        /// </summary>
        public double BoundingSize { get; private set; }

        /// <summary>
        /// Width over height of the framed picture (the frame turns with a landscape device), else
        /// of the device's picture. 1 when there is no size yet.
        /// </summary>
        public double AspectRatio
        {
            get
            {
                if (IsFrameShown && SelectedDeviceFrame != null && SelectedDeviceFrame.FrameImageSource != null)
                {
                    ImageSource frameImage = SelectedDeviceFrame.FrameImageSource;
                    return IsOrientationLandscape ? (frameImage.Height / frameImage.Width) : (frameImage.Width / frameImage.Height);
                }
                if (Device.ClientCurrentWidth <= 0 || Device.ClientCurrentHeight <= 0)
                {
                    return 1;
                }
                return (double)Device.ClientCurrentWidth / Device.ClientCurrentHeight;
            }
        }

        /// <summary>
        /// Device-independent units per screen pixel, so that at actual size one pixel of the
        /// device is one pixel of the screen. NaN until the window has a screen.
        /// </summary>
        public double FixedScale
        {
            get
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source == null || source.CompositionTarget == null)
                {
                    return double.NaN;
                }
                return source.CompositionTarget.TransformFromDevice.M11;
            }
        }

        public double HeaderHeight
        {
            get
            {
                return HeaderGrid.Height;
            }
        }

        /// <summary>
        /// The device's current picture is wider than tall; it follows rotation and a forced
        /// orientation.
        /// </summary>
        public bool IsOrientationLandscape
        {
            get
            {
                return Device.ShouldBeLandscapeOrientation;
            }
        }

        private readonly D3DImage RendererImage = new D3DImage();
        private IntPtr BackBuffer = IntPtr.Zero;
        private bool IsClosingConnection;
        private bool IsFramed;
        private double FrameAngle;
        private ShowClientNameOptions ShowClientNameOption;
        private Size SizeAtEnterSizeMove;
        #endregion

        #region Constructors
        public DeviceWindow(Device device)
        {
            InitializeComponent();

            this.Icon = App.GetIcon();

            Device = device;
            Title = device.Name;
            HeaderDeviceName.Text = device.DisplayTextNoAudioInfo;
            Topmost = ReflectorSettings.AlwaysOnTop;

            StreamingState = (device.DeviceState == Device.DeviceStates.StreamingVideo) ?
                RFServerWrapperCurrentlyStreaming.StreamingVideo : RFServerWrapperCurrentlyStreaming.Mirroring;
            HeaderVideoControlsGrid.Visibility = (StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo) ?
                Visibility.Visible : Visibility.Collapsed;
            SelectedOrientation = device.ClientOrientation;
            SelectedDeviceScaling = GetDeviceScaling(device.Scaling);
            SelectedDeviceFrame = device.Frame;
            IsFrameShown = device.IsFrameShown;

            RecordingTimer = new DispatcherTimer();
            RecordingTimer.Interval = new TimeSpan(0, 0, 1);
            RecordingTimer.Tick += RecordingTimer_Tick;

            // A device that connects during a live stream is not recorded on its own.
            if (MainWindow.IsLiveStreaming)
            {
                HeaderRecordButton.IsEnabled = false;
                HeaderRecordButton.Visibility = Visibility.Collapsed;
            }
            HeaderRecordButton.ToolTip = Properties.Resources.Record;

            FrameMenuItem.Header = Properties.Resources.ShowFrame;
            OrientationMenuItem.Header = Properties.Resources.ForceRotation;
            ScaleMenuItem.Header = Properties.Resources.Scale;
            ScaleMenuItem.ItemsSource = DeviceScaling.AllDeviceScalings;
            AlwaysOnTopMenuItem.Header = Properties.Resources.AlwaysOnTop;
            DisplayFullscreenMenuItem.Header = Properties.Resources.DisplayFullscreen;

            DeviceImage.Source = RendererImage;
            RendererImage.IsFrontBufferAvailableChanged += RendererImage_IsFrontBufferAvailableChanged;

            UpdateShowClientNameOption(ReflectorSettings.ShowClientName);
            RefreshVoiceRecordingState();
            UpdateMinMaxSizes(false);
            ApplyFrame();

            OpenDeviceWindows[device.ClientIndex] = this;
            if (device.IsWebcam)
            {
                WebcamWindows[device.ClientIndex] = this;
            }

            Logger.V("[UX] Device window created for " + device.Name);
        }
        #endregion

        #region Static Methods
        public static void GetScreens()
        {
            Screens = Forms.Screen.AllScreens.ToList();
            MaxScreenTop = Screens.Min(s => (double)s.Bounds.Top);
            MaxScreenBottom = Screens.Max(s => (double)s.Bounds.Bottom);
            MaxScreenLeft = Screens.Min(s => (double)s.Bounds.Left);
            MaxScreenRight = Screens.Max(s => (double)s.Bounds.Right);

            Logger.V("[UX] [Screen] Screens: " + Screens.Count + ", top " + MaxScreenTop + ", bottom " + MaxScreenBottom +
                ", left " + MaxScreenLeft + ", right " + MaxScreenRight);
        }

        /// <summary>
        /// The header shows the ClassHub user's name when the device has one.
        /// </summary>
        public static void SetClassHubProperties(int clientIndex, Device device)
        {
            DeviceWindow deviceWindow;
            if (device == null || !OpenDeviceWindows.TryGetValue(clientIndex, out deviceWindow))
            {
                return;
            }

            deviceWindow.HeaderDeviceName.Text = device.DisplayTextNoAudioInfo;
        }

        /// <summary>
        /// Audio only hides the window. Mirroring or video shows the matching renderer, and shows
        /// the window again if the device is visible and the window has been shown before.
        /// </summary>
        public static void SetStreamingState(int clientIndex, RFServerWrapperCurrentlyStreaming streamingState)
        {
            DeviceWindow deviceWindow;
            if (!OpenDeviceWindows.TryGetValue(clientIndex, out deviceWindow))
            {
                return;
            }

            Logger.V("[UX] Device window " + clientIndex + " streaming state: " + streamingState);
            deviceWindow.StreamingState = streamingState;
            bool isVideo = (streamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo);
            deviceWindow.HeaderVideoControlsGrid.Visibility = isVideo ? Visibility.Visible : Visibility.Collapsed;

            if (streamingState == RFServerWrapperCurrentlyStreaming.AudioOnly)
            {
                deviceWindow.Hide();
            }
            else
            {
                if (deviceWindow.IsLoaded && deviceWindow.Device.ClientIsVisible && !deviceWindow.IsVisible)
                {
                    deviceWindow.Show();
                    deviceWindow.FadeIn();
                }
                deviceWindow.SetBackBufferPoints(isVideo, true);
            }

            MainWindow.UpdateDeviceWindowLayout(true);
        }

        public static void SetWindowIsVisible(int clientIndex, bool isVisible)
        {
            DeviceWindow deviceWindow;
            if (!OpenDeviceWindows.TryGetValue(clientIndex, out deviceWindow))
            {
                return;
            }

            if (isVisible && deviceWindow.StreamingState != RFServerWrapperCurrentlyStreaming.AudioOnly)
            {
                deviceWindow.Show();
                deviceWindow.FadeIn();
            }
            else
            {
                deviceWindow.Hide();
            }

            MainWindow.UpdateDeviceWindowLayout(true);
        }

        private static DeviceScaling GetDeviceScaling(DeviceScaling.Scalings scaling)
        {
            // A value outside the enum falls back to the first choice, StretchToFit.
            return DeviceScaling.AllDeviceScalings.FirstOrDefault(s => s.Scaling == scaling) ?? DeviceScaling.AllDeviceScalings[0];
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only MainWindow.CloseConnection closes the window, after it has taken it out of
        /// OpenDeviceWindows. A recording is stopped and the renderer destroyed.
        /// </summary>
        public void CloseConnection()
        {
            Logger.P("[UX] Closing device window for " + Device.Name);

            if (Device.IsRecording)
            {
                SetRecording(false);
            }
            RecordingTimer.Stop();

            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            RendererImage.Lock();
            RendererImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
            RendererImage.Unlock();
            BackBuffer = IntPtr.Zero;
            MainWindow.RendererDestroy(Device.ClientIndex);

            IsClosingConnection = true;
            Close();
        }

        /// <summary>
        /// The user's choice: it is kept for the device (Device.IsFrameShown), unlike ShowFrame on its
        /// own, which frame-less content uses for the time being.
        /// </summary>
        public void ExecuteShowFrameCommand(bool showFrame, bool sendUpdateToServer)
        {
            if (Device.Id != null)
            {
                Device.AddDeviceFrameState(Device, showFrame);
            }
            ShowFrame(showFrame, sendUpdateToServer);
        }

        public void FadeIn()
        {
            RootGrid.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(FADEINSECONDS)));
        }

        public void OutputUiSizes()
        {
            Logger.P("[UX] Device window: " + Device.DeviceInfo + ", left " + Left + ", top " + Top +
                ", width " + ActualWidth + ", height " + ActualHeight +
                ", picture " + DeviceImage.ActualWidth + "x" + DeviceImage.ActualHeight +
                ", back buffer " + RendererImage.PixelWidth + "x" + RendererImage.PixelHeight +
                ", frame shown " + IsFrameShown + ", aspect ratio " + AspectRatio +
                ", bounding size " + BoundingSize + ", fixed scale " + FixedScale +
                ", scaling " + SelectedDeviceScaling.Scaling + ", streaming " + StreamingState);
            Logger.P("[UX] " + Device.ToString());
        }

        public void RefreshMirroringBackBuffer()
        {
            if (StreamingState != RFServerWrapperCurrentlyStreaming.StreamingVideo)
            {
                ShowBackBuffer(false, true);
            }
        }

        public void RefreshVideoBackBuffer()
        {
            if (StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo)
            {
                ShowBackBuffer(true, true);
            }
        }

        /// <summary>
        /// The voice level shows while voice-over is on.
        /// </summary>
        public void RefreshVoiceRecordingState()
        {
            VoiceLevelBar.Visibility = MainWindow.IsVoiceOverOn ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The device's size or frame may have changed: the frame is laid out again and the layout
        /// engine is asked for the window's new bounds.
        /// </summary>
        public void SetBounds()
        {
            ApplyFrame();
            MainWindow.UpdateDeviceWindowLayout(false);
        }

        public void SetMirroringBackBufferPoints(bool refresh = false)
        {
            SetBackBufferPoints(false, refresh);
        }

        /// <summary>
        /// A forced value (true) is sent to the server, which rebuilds the renderer at the new
        /// rotation; false lifts it. Null is the device's own orientation. A window turning between
        /// portrait and landscape stays hidden until the layout has placed it again.
        /// </summary>
        public void SetOrientation(RFServerWrapperDeviceOrientation orientation, bool? forced)
        {
            bool turns = (Device.CheckOrientationIsLandscape(SelectedOrientation) != Device.CheckOrientationIsLandscape(orientation));
            SelectedOrientation = orientation;

            if (forced.HasValue)
            {
                IsWaitingOnNativeForcedOrientation = App.UseClassicRenderer;
                MainWindow.SetForcedOrientation(Device, forced.Value ? orientation : RFServerWrapperDeviceOrientation.Unknown, StreamingState);
            }

            if (turns && IsVisible)
            {
                RootGrid.BeginAnimation(UIElement.OpacityProperty, null);
                RootGrid.Opacity = 0;
                IsHiddenForUiUpdate = true;
            }

            SetBounds();
        }

        public void SetRecording(bool record)
        {
            Logger.P("[UX] " + (record ? "Start" : "Stop") + " recording " + Device.Name);

            // IsRecording is set first: the main window's recording state reads it.
            Device.IsRecording = record;
            if (record)
            {
                RecordingRunningTime = 0;
                RecordingTimeText.Text = TimeSpan.Zero.ToString(@"h\:mm\:ss");
                RecordingTimer.Start();
                HeaderMirroringControlsGrid.Visibility = Visibility.Visible;
                HeaderRecordButtonText.Text = "\u25A0";
                HeaderRecordButton.ToolTip = Properties.Resources.Stop;
                MainWindow.StartRecordingClient(Device.ClientIndex);
            }
            else
            {
                RecordingTimer.Stop();
                HeaderMirroringControlsGrid.Visibility = Visibility.Collapsed;
                HeaderRecordButtonText.Text = "\u25CF";
                HeaderRecordButton.ToolTip = Properties.Resources.Record;
                MainWindow.StopRecordingClient(Device.ClientIndex, this);
            }

            UpdateMinMaxSizes(true);
        }

        /// <summary>
        /// Frames come from the device's frame list; the server is told the choice when asked.
        /// </summary>
        public void SetSelectedDeviceFrame(DeviceFrame frame, bool shouldInformServer)
        {
            SelectedDeviceFrame = frame;

            if (shouldInformServer)
            {
                MainWindow.UpdateServerWithSelectedFrame(Device, Device.ClientIndex);
            }

            SetBounds();
        }

        /// <summary>
        /// Only a choice of the user or a remote (shouldInformServer) becomes the device's own
        /// scaling, which is remembered with it; full screen's stretch is for the time being. The
        /// wrapper has no call that takes one client's scaling.
        /// </summary>
        public void SetSelectedDeviceScaling(DeviceScaling.Scalings scaling, bool shouldInformServer)
        {
            SelectedDeviceScaling = GetDeviceScaling(scaling);

            if (shouldInformServer)
            {
                Device.Scaling = scaling;
            }

            MainWindow.UpdateDeviceWindowLayout(true);
        }

        public void SetVideoBackBufferPoints(bool refresh = false)
        {
            SetBackBufferPoints(true, refresh);
        }

        public void SetVideoDuration(double duration)
        {
            VideoSeekSlider.Maximum = duration;
        }

        /// <summary>
        /// The position is not moved while the user drags the slider.
        /// </summary>
        public void SetVideoPosition(double position)
        {
            if (!VideoSeekSlider.IsMouseCaptureWithin)
            {
                VideoSeekSlider.Value = position;
            }
        }

        public void SetVideoState(RFServerWrapperAirPlayHTTPVideoClientState state)
        {
            if (state == RFServerWrapperAirPlayHTTPVideoClientState.AirPlayVideoStateStopped)
            {
                SetVideoPosition(0);
            }
        }

        public void SetVolumeLevel(int level, int max)
        {
            VoiceLevelBar.Maximum = max;
            VoiceLevelBar.Value = level;
        }

        /// <summary>
        /// A remote asks for the device to be recorded or not.
        /// </summary>
        public void SetWantsToBeRecording(bool wantsToBeRecording)
        {
            if (Device.IsRecording != wantsToBeRecording)
            {
                SetRecording(wantsToBeRecording);
            }
        }

        /// <summary>
        /// Over a frame the header is not a bar of its own: the content takes the header's row too
        /// and the header sits on the frame's top edge (see UpdateHeaderPositionAsync).
        /// </summary>
        public void ShowFrame(bool showFrame, bool sendUpdateToServer)
        {
            IsFrameShown = showFrame;

            if (sendUpdateToServer)
            {
                if (showFrame)
                {
                    MainWindow.UpdateServerWithSelectedFrame(Device, Device.ClientIndex);
                }
                else
                {
                    MainWindow.ServerWrapper.SendClientFrameSelected("No Frame", Device.ClientIndex);
                    MainWindow.ServerWrapper.AddFrameToFrameDictionary(Device.ClientIndex, "No Frame");
                }
            }

            SetBounds();
        }

        /// <summary>
        /// Positions the header once the window's layout is done.
        /// </summary>
        public void UpdateHeaderPositionAsync()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(UpdateHeaderPosition));
        }

        /// <summary>
        /// The header stays whole: never shorter than itself, and as wide as a recording header
        /// needs while recording. With updateLayout the layout engine is asked to place the window
        /// again; the layout itself passes false.
        /// </summary>
        public void UpdateMinMaxSizes(bool updateLayout)
        {
            MinHeight = HeaderHeight;
            MinWidth = Device.IsRecording ? RECORDINGMINWIDTH : 0;

            if (updateLayout)
            {
                MainWindow.UpdateDeviceWindowLayout(false);
            }
        }

        public void UpdateSettingsAlwaysOnTopButtonState()
        {
            AlwaysOnTopMenuItem.IsChecked = ReflectorSettings.AlwaysOnTop;
        }

        public void UpdateSettingsDisplayFullscreenButtonState()
        {
            DisplayFullscreenMenuItem.IsChecked = MainWindow.MainWindowInstance.IsFullScreen;
        }

        public void UpdateShowClientNameOption(ShowClientNameOptions option)
        {
            ShowClientNameOption = option;
            ShowClientName();
        }

        /// <summary>
        /// Lays out the picture: inside the frame, turned with a landscape device, when a frame is
        /// shown; otherwise the device's own size, scaled into the window.
        /// </summary>
        private void ApplyFrame()
        {
            IsFramed = IsFrameShown && SelectedDeviceFrame != null && SelectedDeviceFrame.FrameImageSource != null;
            FrameAngle = 0;

            if (IsFramed)
            {
                ImageSource frameImage = SelectedDeviceFrame.FrameImageSource;
                if (IsOrientationLandscape)
                {
                    RFServerWrapperDeviceOrientation orientation = (Device.ClientForcedOrientation != RFServerWrapperDeviceOrientation.Unknown) ?
                        Device.ClientForcedOrientation : SelectedOrientation;
                    FrameAngle = (orientation == RFServerWrapperDeviceOrientation.DeviceOrientationLandscapeLeft) ? -90 : 90;
                }
                FrameImage.Source = frameImage;
                FrameImage.Visibility = Visibility.Visible;
                FrameGrid.Width = frameImage.Width;
                FrameGrid.Height = frameImage.Height;
                // The screen of the frame; the picture's own width and height are swapped when it
                // turns back inside a turned frame.
                double screenWidth = Math.Max(1, frameImage.Width - SelectedDeviceFrame.InsetMarginsTotalWidth);
                double screenHeight = Math.Max(1, frameImage.Height - SelectedDeviceFrame.InsetMarginsTotalHeight);
                DeviceImage.Margin = SelectedDeviceFrame.InsetMargins;
                DeviceImage.Width = (FrameAngle == 0) ? screenWidth : screenHeight;
                DeviceImage.Height = (FrameAngle == 0) ? screenHeight : screenWidth;
            }
            else
            {
                FrameImage.Source = null;
                FrameImage.Visibility = Visibility.Collapsed;
                FrameGrid.Width = double.NaN;
                FrameGrid.Height = double.NaN;
                DeviceImage.Margin = new Thickness(0);
                DeviceImage.Width = Math.Max(1, Device.ClientCurrentWidth);
                DeviceImage.Height = Math.Max(1, Device.ClientCurrentHeight);
            }

            // The picture turns back inside the turned frame, so it stays upright.
            FrameGrid.LayoutTransform = new RotateTransform(FrameAngle);
            DeviceImage.LayoutTransform = new RotateTransform(-FrameAngle);

            Grid.SetRow(ContentViewbox, IsFramed ? 0 : 1);
            Grid.SetRowSpan(ContentViewbox, IsFramed ? 2 : 1);

            UpdateHeaderPositionAsync();
        }

        /// <summary>
        /// Tells the renderer where the picture is on the screen and its size in pixels. A new size
        /// gives the renderer a new back buffer, which is then shown, as it is with refresh.
        /// </summary>
        private void SetBackBufferPoints(bool isVideo, bool refresh)
        {
            if (isVideo != (StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo))
            {
                return;
            }

            bool resized = false;
            if (PresentationSource.FromVisual(DeviceImage) != null && DeviceImage.ActualWidth > 0)
            {
                Rect bounds = DeviceImage.TransformToAncestor(this).TransformBounds(new Rect(DeviceImage.RenderSize));
                Point topLeft = PointToScreen(bounds.TopLeft);
                Point bottomRight = PointToScreen(bounds.BottomRight);
                int width = (int)Math.Round(bottomRight.X - topLeft.X);
                int height = (int)Math.Round(bottomRight.Y - topLeft.Y);

                if (isVideo)
                {
                    resized = MainWindow.RendererVideoSetSize(Device.ClientIndex, width, height);
                    MainWindow.RendererVideoSetAdapterPoint(Device.ClientIndex, (int)topLeft.X, (int)topLeft.Y);
                }
                else
                {
                    resized = MainWindow.RendererMirroringSetSize(Device.ClientIndex, width, height);
                    MainWindow.RendererMirroringSetAdapterPoint(Device.ClientIndex, (int)topLeft.X, (int)topLeft.Y);
                }
            }

            if (refresh || resized)
            {
                ShowBackBuffer(isVideo, true);
            }
        }

        /// <summary>
        /// Marks the D3DImage's picture new, first handing it the renderer's current back buffer when
        /// getBackBuffer is set (zero clears it). The renderer is locked around it; only the classic
        /// one needs that.
        /// </summary>
        private void ShowBackBuffer(bool isVideo, bool getBackBuffer)
        {
            MainWindow.RendererLock(Device.Client);
            RendererImage.Lock();
            try
            {
                if (getBackBuffer)
                {
                    BackBuffer = isVideo ? MainWindow.RendererVideoGetBackBuffer(Device.ClientIndex) : MainWindow.RendererMirroringGetBackBuffer(Device.ClientIndex);
                    RendererImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, BackBuffer);
                }
                if (BackBuffer != IntPtr.Zero)
                {
                    RendererImage.AddDirtyRect(new Int32Rect(0, 0, RendererImage.PixelWidth, RendererImage.PixelHeight));
                }
            }
            catch (Exception ex)
            {
                Logger.P("Exception showing back buffer of " + Device.Name + ": " + ex.Message);
            }
            finally
            {
                RendererImage.Unlock();
                MainWindow.RendererUnlock(Device.Client);
            }
        }

        private void ShowClientName()
        {
            bool show = (ShowClientNameOption == ShowClientNameOptions.Always) ||
                (ShowClientNameOption == ShowClientNameOptions.OnHover && IsMouseOver);
            HeaderDeviceName.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Over a frame the header lies on the frame's top edge, across the frame; without one it is
        /// the bar above the picture.
        /// </summary>
        private void UpdateHeaderPosition()
        {
            if (!IsFramed || FrameGrid.ActualWidth <= 0 || FrameGrid.ActualHeight <= 0)
            {
                HeaderGrid.Margin = new Thickness(0);
                return;
            }

            Rect frameBounds = FrameGrid.TransformToAncestor(RootGrid).TransformBounds(new Rect(FrameGrid.RenderSize));
            double scale = frameBounds.Height / ((FrameAngle == 0) ? FrameGrid.ActualHeight : FrameGrid.ActualWidth);
            // The frame's edge that is on top: its top, or its left or right side when turned.
            Thickness insets = SelectedDeviceFrame.InsetMargins;
            double topInset = (FrameAngle == 0) ? insets.Top : ((FrameAngle > 0) ? insets.Left : insets.Right);

            HeaderGrid.Margin = new Thickness(
                frameBounds.Left,
                frameBounds.Top + Math.Max(0, (topInset * scale - HeaderHeight) / 2),
                Math.Max(0, RootGrid.ActualWidth - frameBounds.Right),
                0);
        }
        #endregion

        #region Event Handlers
        private void AlwaysOnTopMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User clicked device window always on top menu item");
            ReflectorSettings.AlwaysOnTop = !ReflectorSettings.AlwaysOnTop;
            ReflectorSettings.SaveSettings();
            MainWindow.MainWindowInstance.SettingsDidChange();
        }

        /// <summary>
        /// A frame is drawn on every frame WPF renders: the classic renderer draws by itself and
        /// reports a dirty back buffer, the other one draws when asked.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (!IsVisible || BackBuffer == IntPtr.Zero || !RendererImage.IsFrontBufferAvailable || IsWaitingOnNativeForcedOrientation)
            {
                return;
            }

            bool isVideo = (StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo);
            bool hasNewPicture;
            if (App.UseClassicRenderer)
            {
                hasNewPicture = isVideo ? MainWindow.RendererVideoGetBackBufferDirty(Device.Client) : MainWindow.RendererMirroringGetBackBufferDirty(Device.Client);
            }
            else
            {
                hasNewPicture = isVideo ? MainWindow.RendererVideoRender(Device.ClientIndex) : MainWindow.RendererMirroringRender(Device.ClientIndex);
            }

            if (hasNewPicture)
            {
                ShowBackBuffer(isVideo, false);
            }
        }

        /// <summary>
        /// Only CloseConnection closes the window; any other close (Alt+F4) is refused, as the
        /// header's hide button is there for that. Application shutdown closes it regardless.
        /// </summary>
        private void DeviceWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!IsClosingConnection)
            {
                e.Cancel = true;
            }
        }

        private void DeviceWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            SetBackBufferPoints(StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo, true);
            MainWindow.UpdateDeviceWindowLayout(true);
        }

        private void DeviceWindow_LocationChanged(object sender, EventArgs e)
        {
            SetBackBufferPoints(StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo, false);
        }

        private void DeviceWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowClientName();
        }

        private void DeviceWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            ShowClientName();
        }

        private void DeviceWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetBackBufferPoints(StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo, false);
            UpdateHeaderPositionAsync();
        }

        private void DeviceWindow_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(DeviceWindow_WndProc);
        }

        /// <summary>
        /// A resize by the user ends in WM_EXITSIZEMOVE: the picture's new larger side becomes the
        /// BoundingSize that the layout keeps.
        /// </summary>
        private IntPtr DeviceWindow_WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_ENTERSIZEMOVE)
            {
                SizeAtEnterSizeMove = RenderSize;
            }
            else if (msg == WM_EXITSIZEMOVE && RenderSize != SizeAtEnterSizeMove)
            {
                BoundingSize = Math.Max(ActualWidth, ActualHeight - (IsFramed ? 0 : HeaderHeight));
                MainWindow.UpdateDeviceWindowLayout(false);
            }
            return IntPtr.Zero;
        }

        private void DisplayFullscreenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User clicked device window display fullscreen menu item");
            MainWindow.MainWindowInstance.SetFullScreen(!MainWindow.MainWindowInstance.IsFullScreen);
        }

        /// <summary>
        /// Tag is the Device/DeviceFrame pair of GenerateFrameSelectionContextMenu; a null frame is
        /// "No Frame". Picking a frame also shows it.
        /// </summary>
        private void FrameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User clicked device window frame menu item");
            DeviceFrame frame = ((KeyValuePair<Device, DeviceFrame>)((MenuItem)sender).Tag).Value;
            if (frame == null)
            {
                ExecuteShowFrameCommand(false, true);
                return;
            }

            Device.Frame = frame;
            SetSelectedDeviceFrame(frame, true);
            if (!IsFrameShown)
            {
                ExecuteShowFrameCommand(true, true);
            }
        }

        private void HeaderGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void HeaderHideButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User clicked device window hide button");
            MainWindow.MainWindowInstance.SetDeviceVisibility(Device, false);
        }

        private void HeaderRecordButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User clicked device window record button");
            SetRecording(!Device.IsRecording);
        }

        private void HeaderScreenshotButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User clicked device window screenshot button");
            MainWindow.TakeDeviceScreenshot(Device.ClientIndex, this);
        }

        private void HeaderSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            HeaderSettingsButton.ContextMenu.PlacementTarget = HeaderSettingsButton;
            HeaderSettingsButton.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The frame list and the checks are built for the moment the menu opens.
        /// </summary>
        private void HeaderSettingsContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // As in the main window's list, only a device with a frame menu gets the frame choices.
            List<MenuItem> frameMenuItems = Device.HasIconMenu ?
                MainWindow.GenerateFrameSelectionContextMenu(Device, FrameMenuItem_Click, FrameMenuItem_Click) : null;
            FrameMenuItem.ItemsSource = frameMenuItems;
            FrameMenuItem.IsEnabled = (frameMenuItems != null && frameMenuItems.Count > 0);

            foreach (MenuItem orientationMenuItem in OrientationMenuItem.Items)
            {
                orientationMenuItem.IsChecked = ((RFServerWrapperDeviceOrientation)orientationMenuItem.Tag == Device.ClientForcedOrientation);
            }

            UpdateSettingsAlwaysOnTopButtonState();
            UpdateSettingsDisplayFullscreenButtonState();
        }

        /// <summary>
        /// Tag is the orientation to force; None lifts the forced one.
        /// </summary>
        private void OrientationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = e.OriginalSource as MenuItem;
            if (menuItem == null || !(menuItem.Tag is RFServerWrapperDeviceOrientation))
            {
                return;
            }

            Logger.P("[UX] User clicked device window orientation menu item");
            var orientation = (RFServerWrapperDeviceOrientation)menuItem.Tag;
            if (orientation == RFServerWrapperDeviceOrientation.Unknown)
            {
                SetOrientation(Device.ClientOrientation, false);
            }
            else
            {
                SetOrientation(orientation, true);
            }
        }

        private void RecordingTimer_Tick(object sender, EventArgs e)
        {
            RecordingRunningTime += RecordingTimer.Interval.TotalSeconds;
            RecordingTimeText.Text = TimeSpan.FromSeconds(RecordingRunningTime).ToString(@"h\:mm\:ss");
        }

        /// <summary>
        /// The display device was lost and is back: the renderer is rebuilt and its back buffer
        /// shown again.
        /// </summary>
        private void RendererImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!RendererImage.IsFrontBufferAvailable)
            {
                return;
            }

            bool isVideo = (StreamingState == RFServerWrapperCurrentlyStreaming.StreamingVideo);
            if (isVideo)
            {
                MainWindow.RendererVideoForceRebuild(Device.ClientIndex);
            }
            else
            {
                MainWindow.RendererMirroringForceRebuild(Device.ClientIndex);
            }
            ShowBackBuffer(isVideo, true);
        }

        /// <summary>
        /// The items are DeviceScaling.AllDeviceScalings; a click on one bubbles up to here.
        /// </summary>
        private void ScaleMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var deviceScaling = ((FrameworkElement)e.OriginalSource).DataContext as DeviceScaling;
            if (deviceScaling == null)
            {
                return;
            }

            Logger.P("[UX] User clicked device window scale menu item");
            SetSelectedDeviceScaling(deviceScaling.Scaling, true);
        }

        private void VideoPauseButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.PauseVideo(Device);
        }

        private void VideoPlayButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.PlayVideo(Device);
        }

        private void VideoSeekSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.SeekVideo(Device, VideoSeekSlider.Value);
        }
        #endregion
    }
}
