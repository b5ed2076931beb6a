using System.Windows;
using Zaltefen;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for RemotePairingWindow.xaml
    /// </summary>
    public partial class RemotePairingWindow : Window
    {
        private string DeviceName;
        private int DeviceId;

        public RemotePairingWindow(string deviceName, int deviceId)
        {
            InitializeComponent();
            this.Icon = App.GetIcon();

            DeviceName = deviceName;
            DeviceId = deviceId;
            PairingRequestText.Text = deviceName + " " + Properties.Resources.HasRequestedToRemotelyControl;
        }

        /// <summary>
        /// A code that is not four characters keeps the window open for another try. The window
        /// stays open until the server reports the pairing ended, so a wrong code can be retyped.
        /// </summary>
        private void PairButton_Click(object sender, RoutedEventArgs e)
        {
            if (!MainWindow.MainWindowInstance.VerifyRemoteDevicePairing(DeviceName, PairingCodeTextBox.Text, DeviceId))
            {
                Logger.V("[UX] Remote pairing code is not four characters");
                PairingCodeTextBox.Focus();
                PairingCodeTextBox.SelectAll();
                return;
            }

            Logger.P("[UX] User sent pairing code for remote " + DeviceName);
        }

        private void DenyButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User denied pairing for remote " + DeviceName);
            MainWindow.MainWindowInstance.DenyRemotePairing(DeviceId);
        }
    }
}
