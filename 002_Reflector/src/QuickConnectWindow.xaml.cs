using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Zaltefen;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for QuickConnectWindow.xaml
    /// </summary>
    public partial class QuickConnectWindow : Window
    {
        public QuickConnectWindow()
        {
            InitializeComponent();
            this.Icon = App.GetIcon();
        }

        internal void SetQuickConnectCode(string quickConnectCode)
        {
            this.QuickConnectCodeText.Text = quickConnectCode;
        }

        internal void SetQRCodeImageSource(ImageSource qrCodeImageSource)
        {
            this.QRCodeImage.Source = qrCodeImageSource;
        }

        /// <summary>
        /// Shows the QR code large in its own window, owned by this one so it stays above it and
        /// closes with it.
        /// </summary>
        private void QRCodeImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Logger.P("[UX] User clicked Quick Connect QR code");
            QRCodeWindow qrCodeWindow = new QRCodeWindow();
            qrCodeWindow.Owner = this;
            qrCodeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The margin below is sized for a 400-wide window.
            qrCodeWindow.Width = 400;
            qrCodeWindow.Height = 400;
            qrCodeWindow.SetQRCodeImageSource(this.QRCodeImage.Source);
            qrCodeWindow.SetQRCodeImageMargin(20);
            qrCodeWindow.Show();
        }
    }
}
