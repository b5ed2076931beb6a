using RFServerWrapper;
using System.Windows;
using System.Windows.Controls;
using Zaltefen;
using ZaltefenWPFObjects;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for RemoteViewUserControl.xaml
    /// One paired remote in the preferences list.
    /// </summary>
    public partial class RemoteViewUserControl : UserControl
    {
        private RFRemoteDevice Remote;

        public RemoteViewUserControl(RFRemoteDevice remote)
        {
            InitializeComponent();

            Remote = remote;
            RemoteNameText.Text = ZaltefenConversion.ConvertSpecialChars(remote.Name);
        }

        /// <summary>
        /// Unpairs the remote, then the preferences list is rebuilt without it.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.P("[UX] User unpaired remote " + Remote.Name);
            MainWindow.ServerWrapper.UnpairRemote(Remote.Id);
            MainWindow.RefreshPairedRemotes();
        }
    }
}
