using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ZaltefenWPFObjects;
using Zaltefen;
using ZaltefenWPFControls;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for ClassHubIntroWindow.xaml
    /// </summary>
    public partial class ClassHubIntroWindow : Window
    {
        #region Fields
        /// <summary>
        /// The caller reads this after the window closes. It is true only if the box was checked at
        /// the moment of closing.
        /// </summary>
        internal bool DoNotShowAgain;
        #endregion

        #region Constructor
        public ClassHubIntroWindow()
        {
            // Load the window definition.
            InitializeComponent();

            // Set the icon.
            Icon = App.GetIcon();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Closing fires for both buttons and for the title-bar close, so the checkbox is honoured
        /// however the window is dismissed.
        /// </summary>
        private void ClassHubIntroWindow_Closing(object sender, CancelEventArgs e)
        {
            // IsChecked is a nullable bool. Only an explicit true counts, so an indeterminate box
            // leaves the flag false.
            if(DoNotShowWindowAgainCheckBox.IsChecked == true && DoNotShowWindowAgainCheckBox.IsChecked.HasValue)
            {
                DoNotShowAgain = true;
            }
        }

        private void DiscoverClassHubButton_Click(object sender, RoutedEventArgs e)
        {
            // The window is disabled before the browser starts, so a second click cannot launch
            // another page while Process.Start runs.
            IsEnabled = false;

            // Log the button pressing.
            Logger.V("[UX] User clicked Discover ClassHub button.");

            // Transfer the user to the ClassHub page.
            Process.Start("http://vendor.example/classhub/source/rft-mrkt-cta-discover-btn/");

            Close();
        }

        private void EmailMeDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;

            // Log the button pressing.
            Logger.V("[UX] User clicked Email Me [ClassHub] Details button.");

            // Transfer the user to the ClassHub page.
            Process.Start("http://vendor.example/classhub/source/rft-mrkt-cta-busy-email/");

            Close();
        }
        #endregion
    }
}
