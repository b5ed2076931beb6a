/*
 * Hosts the setup page for a chosen streaming destination. The constructor passes the destination
 * to SetLiveStreamDestinationType, which creates a matching page, shares one LiveStreamData object
 * with it and shows the page in the frame. EndLiveStream and the Closing handler then forward to
 * that page, casting it according to the destination type. YouTube is the only destination with a
 * page; for any other value no page is shown and neither call reaches a page.
 */
using System;
using System.Windows;
using ZaltefenWPFObjects;
using Zaltefen;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for LiveStreamSetupWindow.xaml
    /// </summary>
    public partial class LiveStreamSetupWindow : Window
    {
        #region Fields
        /// <summary>
        /// Lets one close skip the page's check; the Closing handler resets it to false after every
        /// close attempt.
        /// </summary>
        public bool IgnoreCloseWarning;
        public LiveStreamData LiveStreamDataInstance;
        private LiveStreamData.LiveStreamDestinationTypes LiveStreamDestinationType;
        private System.Windows.Controls.Page LiveStreamingSetupPage;
        #endregion

        #region Constructor
        public LiveStreamSetupWindow(LiveStreamData.LiveStreamDestinationTypes liveStreamDestinationType)
        {
            // Load the window definition.
            InitializeComponent();

            // Set the icon.
            Icon = App.GetIcon();

            // Finish setting the live stream destination type and, thus, live stream pages.
            SetLiveStreamDestinationType(liveStreamDestinationType);
        }
        #endregion

        #region Public Methods
        public void EndLiveStream(bool alertServer = true)
        {
            switch (LiveStreamDestinationType)
            {
                case LiveStreamData.LiveStreamDestinationTypes.YouTube:
                    // The cast relies on the page created for YouTube. The call always reports the
                    // stream end as user initiated and passes alertServer through unchanged.
                    YouTubeLiveStreamPage youTubeLiveStreamPage = (YouTubeLiveStreamPage)LiveStreamingSetupPage;
                    youTubeLiveStreamPage.EndLiveStream(userInitiated: true, alertServer: alertServer);
                    break;
            }
        }
        #endregion Public Methods
        
        #region Private Methods
        private void SetLiveStreamDestinationType(LiveStreamData.LiveStreamDestinationTypes liveStreamDestinationType)
        {
            LiveStreamDestinationType = liveStreamDestinationType;

            LiveStreamData.LiveStreamEncodingTypes liveStreamEncodingType = LiveStreamData.LiveStreamEncodingTypes.Unknown;

            // A fresh data object is made on each call, and the page receives this same reference,
            // so values the page writes can be read through LiveStreamDataInstance.
            LiveStreamDataInstance = new LiveStreamData();

            switch (liveStreamDestinationType)
            {
                case LiveStreamData.LiveStreamDestinationTypes.YouTube:
                    liveStreamEncodingType = LiveStreamData.LiveStreamEncodingTypes.RealTime;
                    LiveStreamingSetupPage = new YouTubeLiveStreamPage();
                    ((YouTubeLiveStreamPage)LiveStreamingSetupPage).LiveStreamDataInstance = LiveStreamDataInstance;
                    ((YouTubeLiveStreamPage)LiveStreamingSetupPage).ParentWindow = this;
                    break;
            }

            // For a destination without a page the field stays null, and the frame is neither made
            // visible nor given content here.
            if (LiveStreamingSetupPage != null)
            {
                SetupFrame.Visibility = Visibility.Visible;
                SetupFrame.Content = LiveStreamingSetupPage;
            }

            // These are set after the page is attached. Because the object is shared, the page
            // sees them too, but not while its own constructor runs.
            LiveStreamDataInstance.DestinationType = liveStreamDestinationType;
            LiveStreamDataInstance.EncodingType = liveStreamEncodingType;
        }
        #endregion Private Methods
        
        #region Event Handlers
        private void LiveStreamSetupWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(!IgnoreCloseWarning)
            {
                // Check the live stream page on whether to warn the user or not
                bool shouldWarnUser = true;
                switch (LiveStreamDestinationType)
                {
                    case LiveStreamData.LiveStreamDestinationTypes.YouTube:
                        // Check whether to show the warning prompt or not (user has a live stream currently, etc.)
                        shouldWarnUser = ((YouTubeLiveStreamPage)LiveStreamingSetupPage).WarnAboutClosing();
                        break;
                }

                // A false result from the page cancels the close and keeps the window open. A true
                // result, or any destination without a page, lets it close.
                if (!shouldWarnUser)
                {
                    try
                    {
                        e.Cancel = true;
                    }
                    catch (Exception ex)
                    {
                        ZaltefenCommonLogger.WriteLine("Exception preventing closing of live stream setup window: " + ex.Message);
                    }
                }
            }

            IgnoreCloseWarning = false;
        }
        #endregion Event Handlers
    }
}
