/*
 * Displays a large QR code image with a margin, both supplied by the caller through the internal
 * setters. A mouse press on the code closes the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for QRCodeWindow.xaml
    /// </summary>
    public partial class QRCodeWindow : Window
    {
        public QRCodeWindow()
        {
            InitializeComponent();
            this.Icon = App.GetIcon();
        }

        private void QRCode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        internal void SetQRCodeImageSource(ImageSource qrCodeImageSource)
        {
            this.QRCodeImageLarge.Source = qrCodeImageSource;
        }

        internal void SetQRCodeImageMargin(double margin)
        {
            // One value applies to all four sides, so 10 leaves 10 units of space around the
            // scaled image.
            this.QRCodeImageViewbox.Margin = new Thickness(margin);
        }
    }
}
