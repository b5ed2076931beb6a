/*
 * Shows product details for the about box: the constructor sets the icon and title, and the Loaded
 * handler then fills in the version text and loads an embedded acknowledgements page into the web
 * browser control. Two buttons start an update check, which only reports back when nothing new is
 * available, and open the output folder and log file through the shell.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using ZaltefenWPFControls;
using ZaltefenWPFObjects;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        #region Constructor
        public AboutWindow()
        {
            InitializeComponent();

            Icon = App.GetIcon();

            // The localized title carries a "%@" placeholder, and every occurrence is replaced
            // with the product name.
            this.Title = Properties.Resources.AboutReflector.Replace("%@", "Reflector Teacher");

            this.IconImage.Source = App.GetIcon();
            this.VersionProductText.Text = "Reflector Teacher";
        }
        #endregion

        #region Private Methods
        private void AboutWindow_Closed(object sender, EventArgs e)
        { }

        private void AboutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetVersionNumber();
            InitializeAcknowledgements();
        }

        private void CheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            CheckForUpdates();
        }

        private void CheckForUpdates()
        {
            // Perform the update check.
            bool updatesAvailable = App.CheckForUpdates();

            // If no updates are available at this time, show a window to the user informing of such.
            if (!updatesAvailable)
            {
                // Shown only when App.CheckForUpdates returned false, so a true result gets no
                // reply from this window. Setting Owner keeps the dialog over the about box.
                MessageWindow messageWindow = new MessageWindow("No updates available at this time.") { Owner = this };
                messageWindow.ShowDialog();
            }
        }

        private void InitializeAcknowledgements()
        {
            string programName = "Reflector_Teacher";
            // The manifest resource name is the default namespace plus the folder path joined with
            // dots, so renaming or moving the HTML file changes this string.
            // GetManifestResourceStream returns null when no resource matches.
            string resourceString = "Reflector.Resources.Product_Variants." + programName + ".Acknowledgments.html";

            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceString);

            AcknowledgementsWebBrowser.NavigateToStream(stream);
        }

        private void LocateLogFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenLogFileAndFolder();
        }

        private void OpenLogFileAndFolder()
        {
            // Attempt to open the folder(s) and log file.
            try
            {
                // The folder is opened first; if that throws, the log file is not attempted. Any
                // failure is swallowed, so the button then silently does nothing.
                System.Diagnostics.Process.Start(ZaltefenWindowsEnvironment.GetDefaultOutputFileDirectory(ReflectorRegistrySettings.UseRoamingFolder));
                System.Diagnostics.Process.Start(Path.Combine(ZaltefenWindowsEnvironment.GetDefaultOutputFileDirectory(ReflectorRegistrySettings.UseRoamingFolder), "Reflector Teacher.log"));
            }
            catch { }
        }

        private void SetVersionNumber()
        {
            System.Reflection.Assembly assembly = Assembly.GetExecutingAssembly();
            System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);

            string version = " " + fileVersionInfo.FileMajorPart.ToString() + "." +
                             fileVersionInfo.FileMinorPart.ToString() + "." +
                             fileVersionInfo.FileBuildPart.ToString();

            version += " (" + fileVersionInfo.FileVersion + ")";

            VersionText.Text = version;
        }
        #endregion
    }
}
