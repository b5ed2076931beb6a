/*
 * Guides the user through setting up, running and ending a YouTube live broadcast from a WPF page,
 * using the Google YouTube Data API. CreateEvent checks the form and authenticates over OAuth,
 * using a client-secrets file copied out of an embedded resource. SetupLiveStream then inserts a
 * broadcast and a stream and binds them, hands the ingestion address and stream name to
 * MainWindow, and starts a one-second timer. Each tick polls the broadcast's lifecycle status and
 * applies it through ChangeStatus only if it is in ValidStatuses, which ChangeStatus rebuilds for
 * every state. Through this loop the page moves from Ready to the testing, live and complete
 * states, with TransitionToTesting and GoLive sending the transition requests. The InProcessOf and
 * HasBeenTransitioned flags are shared by these async methods, and WarnAboutClosing uses them to
 * decide what closing the window has to undo.
 */
using AppLimit.NetSparkle;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using Newtonsoft.Json;
using ZaltefenWPFControls;
using ZaltefenWPFObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for YouTubeLivestreamPage.xaml
    /// </summary>
    public partial class YouTubeLiveStreamPage : Page
    {
        /// <summary>
        /// Local lifecycle states of the page. GetLiveStreamLifecycleStatusFromString maps API
        /// strings onto Abandoned through Testing. Initial, Preparing and LivePreparing have no API
        /// string, so only ChangeStatus calls made by this page ever set them.
        /// </summary>
        public enum YouTubeLiveStreamLifecycleStatus
        {
            Initial,
            Preparing,
            Abandoned,
            Complete,
            Created,
            Live,
            LivePreparing,
            LiveStarting,
            Ready,
            Reclaimed,
            Revoked,
            TestStarting,
            Testing
        }

        /// <summary>
        /// Passed together with the OAuth credential in the service initializer built at the end of
        /// AuthenticateUser.
        /// </summary>
        private const string SQ_API_KEY = "YOUR_YOUTUBE_API_KEY";

        /// <summary>
        /// Must be assigned by the owner before the user presses Create. GatherSetupInfo,
        /// AuthenticateUser, SetupLiveStream and WarnAboutClosing all dereference it. Only
        /// ChangeStatus(Initial) checks it for null, because the constructor runs that case before
        /// the owner can assign it.
        /// </summary>
        public LiveStreamData LiveStreamDataInstance = null;
        /// <summary>
        /// When set, it becomes the Owner of every MessageWindow this page opens, so the dialogs
        /// stay modal over the setup window.
        /// </summary>
        public LiveStreamSetupWindow ParentWindow = null;

        /// <summary>
        /// Id of the broadcast inserted in SetupLiveStream. Polling, every lifecycle transition
        /// request and the links built in SetHyperlinks all use it, so none of them can run before
        /// the insert succeeds.
        /// </summary>
        private string BroadcastId = null;
        private UserCredential Credential = null;
        /// <summary>
        /// True while the OAuth flow is pending. WarnAboutClosing reads it to decide whether
        /// closing must cancel authentication. ChangeStatus(Initial) clears it along with the other
        /// InProcessOf flags.
        /// </summary>
        private bool InProcessOfAuthenticating = false;
        /// <summary>
        /// Guards TransitionToTesting. While set, a new call returns at once, so Ready polls
        /// arriving every second cannot start overlapping requests.
        /// </summary>
        private bool InProcessOfSwitchingToTesting = false;
        private bool InProcessOfSettingUpLiveStream = false;
        /// <summary>
        /// The three HasBeenTransitioned flags record transitions that have already succeeded, so
        /// repeated polls or clicks return early instead of sending the same request again.
        /// ChangeStatus(Initial) clears all three for the next setup.
        /// </summary>
        private bool HasBeenTransitionedToComplete = false;
        private bool HasBeenTransitionedToLive = false;
        private bool HasBeenTransitionedToTesting = false;
        /// <summary>
        /// Result of the most recent poll. It is null when the request failed, the broadcast was
        /// missing, or the status string was not recognised.
        /// </summary>
        private YouTubeLiveStreamLifecycleStatus? LastPolledLifecycleStatus = null;
        private YouTubeLiveStreamLifecycleStatus LiveStreamLifecycleStatus = YouTubeLiveStreamLifecycleStatus.Initial;
        private DispatcherTimer ProgressCheckTimer = null;
        private YouTubeService Service = null;
        private string StreamId = null;
        /// <summary>
        /// Statuses that the next poll may move to from the current state. ChangeStatus replaces
        /// the list on each call, and PerformStatusCheck ignores any polled status not in it.
        /// Complete adds nothing, so later polls cannot change the state until something calls
        /// ChangeStatus directly.
        /// </summary>
        private List<YouTubeLiveStreamLifecycleStatus> ValidStatuses = null;
        /// <summary>
        /// Set by both cancel paths and cleared at the start of CreateEvent. AuthenticateUser reads
        /// it after its await to find out whether the user gave up while the browser sign-in was
        /// pending.
        /// </summary>
        public bool WasCancelled = false;

        public YouTubeLiveStreamPage()
        {
            InitializeComponent();

            LogoToYouTubeImage.Source = App.GetProductVariantImageSource("YouTube-Main.png");
            LogoImage.Source = App.GetProductVariantImageSource("code-logo.png");
            SuccessImage.Source = App.GetProductVariantImageSource("streaming.png");
            EndLiveStreamButton.Background = (SolidColorBrush)(new BrushConverter().ConvertFrom("#1565FB"));

            // The page has to be hosted before its NavigationService can be obtained, so the
            // navigation block is attached in the Loaded handler rather than here.
            Loaded += YouTubeLiveStreamPage_Loaded;

            PopulateDropdowns();

            // The timer must exist before the ChangeStatus call below, because the Initial case
            // calls ProgressCheckTimer.Stop(). Reversing the order would throw a
            // NullReferenceException.
            ProgressCheckTimer = new DispatcherTimer();
            ProgressCheckTimer.Interval = new TimeSpan(0, 0, 1);
            ProgressCheckTimer.Tick += ProgressCheckTimer_Tick;

            // Puts the page into its setup view with a 1% progress bar, and allows only Preparing.
            // LiveStreamDataInstance is still null here, so the Initial case skips its
            // prepared-flag reset.
            ChangeStatus(YouTubeLiveStreamLifecycleStatus.Initial);
        }

        /// <summary>
        /// Stops the timer on every tick. PerformStatusCheck starts it again only after its poll
        /// finishes, so polls never overlap and the one-second gap is measured from the end of the
        /// previous check.
        /// </summary>
        private void ProgressCheckTimer_Tick(object sender, EventArgs e)
        {
            ProgressCheckTimer.Stop();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                PerformStatusCheck();
            }));
        }

        private void CancelAuthenticationButton_Click(object sender, RoutedEventArgs e)
        {
            ZaltefenCommonLogger.WriteLine("[UX] User cancelled YouTube live streaming authentication");
            CancelAuthentication();
        }

        private void ControlRoomHyperlink_Click(object sender, RoutedEventArgs e)
        {
            ProcessHyperlink(ControlRoomHyperlink.NavigateUri);
        }

        private void ControlRoomHyperlink2_Click(object sender, RoutedEventArgs e)
        {
            ProcessHyperlink(ControlRoomHyperlink2.NavigateUri);
        }

        private void CopyLinkMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Only a MenuItem created in SetHyperlinks carries a Uri in its Tag, so any other
            // sender is ignored.
            if(sender == null || sender.GetType() != typeof(MenuItem))
            {
                return;
            }

            Uri uri = (Uri)((MenuItem)sender).Tag;
            Clipboard.SetText(uri.AbsoluteUri);
        }

        private void CreateEventButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled at once so a second click cannot start a second event. GatherSetupInfo
            // failure re-enables it directly, and ShowSetupControls(true) re-enables it whenever
            // the page returns to Initial.
            CreateEventButton.IsEnabled = false;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                CreateEvent();
            }));
        }

        private void DescriptionTextBox_FocusChange(object sender, RoutedEventArgs e)
        {
            CheckShowHideDescriptionPrompt();
        }

        private void EndLiveStreamButton_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until ShowNowStreamingControls(true) runs or EndLiveStream
            // reaches its null-response path.
            EndLiveStreamButton.IsEnabled = false;
            MainWindow.SetIsLiveStreaming(false, true);
        }

        private void NameTextBox_FocusChange(object sender, RoutedEventArgs e)
        {
            CheckShowHideNamePrompt();
        }

        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            //Prevent YouTube from being allowed to navigate; no navigation at all should occur
            e.Cancel = true;
        }

        /// <summary>
        /// Cancels setup with WasCancelled set, then tells MainWindow that streaming has stopped.
        /// </summary>
        private void ProgressCancelButton_Click(object sender, RoutedEventArgs e)
        {
            ZaltefenCommonLogger.WriteLine("[UX] User cancelled YouTube live streaming setup");
            CancelSetup();
            MainWindow.SetIsLiveStreaming(false, true);
        }

        private void ProgressGoLiveButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so GoLive is requested once per click. GoLive re-enables it when the
            // transition fails, and ChangeStatus(Testing) enables it in the first place.
            ProgressGoLiveButton.IsEnabled = false;
            ZaltefenCommonLogger.WriteLine("[UX] User went live with YouTube live streaming");

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                GoLive();
            }));
        }

        private void ViewPreviewHyperlink_Click(object sender, RoutedEventArgs e)
        {
            ProcessHyperlink(ViewPreviewHyperlink.NavigateUri);
        }

        private void ViewLiveStream_Click(object sender, RoutedEventArgs e)
        {
            ProcessHyperlink(ViewLiveStream.NavigateUri);
        }

        /// <summary>
        /// Signs the user in with GoogleWebAuthorizationBroker and builds Service from the
        /// resulting credential. Every failure shows an error that returns the page to Initial and
        /// leaves IsUserAuthenticated false, and CreateEvent checks that flag to decide whether to
        /// continue.
        /// </summary>
        private async Task AuthenticateUser()
        {
            Stream stream = null;

            ZaltefenCommonLogger.WriteLine("Attempting to authenticate");

            InProcessOfAuthenticating = true;
            LiveStreamDataInstance.IsUserAuthenticated = false;
            ShowAuthenticationMessage(true);

            try
            {
                // GetAPIFilePath(true) first copies the embedded client-secrets resource to disk
                // if it is missing. If that copy failed, this open throws and the catch below
                // reports the authentication error.
                using (stream = new FileStream(GetAPIFilePath(true), FileMode.Open, FileAccess.Read))
                {
                    // The data-store key "user" together with FileDataStore's naming gives the
                    // token file name that GetUserAuthFilePath returns, so the two must stay in
                    // step.
                    Credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(GoogleClientSecrets.Load(stream).Secrets, new[] { YouTubeService.Scope.Youtube }, "user", CancellationToken.None, new FileDataStore(ZaltefenWindowsEnvironment.GetDefaultOutputFileDirectory(ReflectorRegistrySettings.UseRoamingFolder), true));
                }
            }
            catch (Exception ex)
            {
                ZaltefenCommonLogger.WriteLine("Exception while authenticating: " + ex.Message);
                ShowErrorMessage("Unable to authenticate user. Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                return;
            }

            // The user may cancel while the browser sign-in is pending. CancelAuthentication has
            // already reset the page, so the method just returns, and CreateEvent sees the flag
            // and does not go on to setup.
            if (WasCancelled)
            {
                return;
            }

            if (Credential != null)
            {
                LiveStreamDataInstance.IsUserAuthenticated = true;
            }
            else
            {
                ShowErrorMessage("Unable to authenticate user. Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                return;
            }

            ShowAuthenticationMessage(false);

            // Every later API call goes through this Service. It only exists after a successful
            // sign-in, which is why CreateEvent runs SetupLiveStream only after checking
            // IsUserAuthenticated.
            Service = new YouTubeService(new BaseClientService.Initializer
            {
                ApiKey = SQ_API_KEY,
                ApplicationName = ZaltefenSettings.AppName,
                HttpClientInitializer = Credential
            });

            InProcessOfAuthenticating = false;
        }

        /// <summary>
        /// ChangeStatus(Initial) hides the authentication overlay and clears
        /// InProcessOfAuthenticating, while WasCancelled makes the pending AuthenticateUser stop
        /// once its await returns.
        /// </summary>
        private void CancelAuthentication()
        {
            WasCancelled = true;
            ChangeStatus(YouTubeLiveStreamLifecycleStatus.Initial);
        }

        public void CancelSetup()
        {
            WasCancelled = true;
            EndLiveStream(true, true);   //End the live stream, just in case things progressed over to YouTube far enough to actually have a live stream occurring
                                         //YouTube also doesn't provide a clear way to cancel a stream once it's been set up
        }

        /// <summary>
        /// Applies one local state. It sets what is visible and the progress percentage, may queue
        /// follow-up work, and rebuilds ValidStatuses with the statuses a poll may move to next.
        /// Progress runs Initial 1, Preparing 5, Ready 20, TestStarting 40, Testing 50,
        /// LivePreparing 60, LiveStarting 75 and Live 100.
        /// </summary>
        private void ChangeStatus(YouTubeLiveStreamLifecycleStatus status)
        {
            LiveStreamLifecycleStatus = status;
            ValidStatuses = new List<YouTubeLiveStreamLifecycleStatus>();

            switch (LiveStreamLifecycleStatus)
            {
                // Full reset for the next setup. It stops polling, returns to the setup form
                // (whose text boxes ShowSetupControls clears), and clears every progress and
                // transition flag.
                case YouTubeLiveStreamLifecycleStatus.Initial:
                    ProgressCheckTimer.Stop();
                    ShowAuthenticationMessage(false);
                    ShowNowStreamingControls(false);
                    ShowProgressControls(false);
                    SetProgressPercent(1);
                    SetHyperlinks(false);
                    ShowSetupControls(true);
                    InProcessOfAuthenticating = false;
                    InProcessOfSettingUpLiveStream = false;
                    InProcessOfSwitchingToTesting = false;
                    HasBeenTransitionedToTesting = false;
                    HasBeenTransitionedToLive = false;
                    HasBeenTransitionedToComplete = false;
                    if (LiveStreamDataInstance != null)
                    {
                        LiveStreamDataInstance.IsLiveStreamPrepared = false;
                    }

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Preparing);
                    break;
                case YouTubeLiveStreamLifecycleStatus.Preparing:
                    ShowSetupControls(false);
                    ShowProgressControls(true);
                    SetProgressPercent(5);
                    SetHyperlinks(false);

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Ready);
                    break;
                // Reached when a poll reports complete. EndLiveStream runs with userInitiated
                // false, so no transition request is sent. It is queued so this ChangeStatus call
                // finishes before EndLiveStream calls ChangeStatus(Initial).
                case YouTubeLiveStreamLifecycleStatus.Complete:
                    EndLiveStreamButton.IsEnabled = false;
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                        EndLiveStream(false, true);
                    }));
                    break;
                case YouTubeLiveStreamLifecycleStatus.Live:
                    SetProgressPercent(100);

                    InProcessOfSettingUpLiveStream = false;
                    ShowSetupControls(false);
                    ShowProgressControls(false);
                    ShowNowStreamingControls(true);

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Complete);

                    break;
                // Set by GoLive before it sends the live transition. It shows step 3 and accepts
                // whichever of the later statuses the next poll reports.
                case YouTubeLiveStreamLifecycleStatus.LivePreparing:
                    SetProgressPercent(60);
                    ProgressStep3LoadingImage.Visibility = Visibility.Visible;
                    ProgressStep3Text.Visibility = Visibility.Visible;

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.LiveStarting);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Live);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Complete);
                    break;
                case YouTubeLiveStreamLifecycleStatus.LiveStarting:
                    SetProgressPercent(75);

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Live);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Complete);
                    break;
                // By now BroadcastId is set, so the links can be built. Ready stays in the list so
                // that every poll still reporting ready re-enters this case and queues
                // TransitionToTesting again. That is how the stream-active check is retried each
                // second until it succeeds.
                case YouTubeLiveStreamLifecycleStatus.Ready:
                    SetHyperlinks(true);
                    SetProgressPercent(20);

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.TestStarting);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Testing);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Complete);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Ready);    //Allow going back to Ready just in case something's incorrectly reporting Ready back to us

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                        TransitionToTesting();
                    }));
                    break;
                case YouTubeLiveStreamLifecycleStatus.TestStarting:
                    SetProgressPercent(40);

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Testing);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Complete);
                    break;
                // Marks steps 1 and 2 as done and lets the user press Go Live. Testing is not in
                // its own list, so later testing polls leave the page as it is.
                case YouTubeLiveStreamLifecycleStatus.Testing:
                    ProgressStep1SuccessImage.Visibility = Visibility.Visible;
                    ProgressStep2SuccessImage.Visibility = Visibility.Visible;
                    ProgressStep2Text.Visibility = Visibility.Visible;
                    ProgressGoLiveButton.IsEnabled = true;
                    SetProgressPercent(50);

                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.LivePreparing);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.LiveStarting);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Live);
                    ValidStatuses.Add(YouTubeLiveStreamLifecycleStatus.Complete);
                    break;
            }
        }

        private void CheckShowHideDescriptionPrompt()
        {
            // && binds tighter than ||, so the watermark hides when the box is focused, or when
            // its text is non-null and non-empty. It shows only for an unfocused, empty box.
            if (DescriptionTextBox.IsFocused || (DescriptionTextBox.Text != null) && (DescriptionTextBox.Text.Length > 0))
            {
                DescriptionTextBoxWatermark.Visibility = Visibility.Hidden;
            }
            else
            {
                DescriptionTextBoxWatermark.Visibility = Visibility.Visible;
            }
        }

        private void CheckShowHideNamePrompt()
        {
            // Same rule as the description prompt: hidden while focused or non-empty.
            if (NameTextBox.IsFocused || (NameTextBox.Text != null) && (NameTextBox.Text.Length > 0))
            {
                NameTextBoxWatermark.Visibility = Visibility.Hidden;
            }
            else
            {
                NameTextBoxWatermark.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A polled status counts only if the current state's ValidStatuses list contains it.
        /// </summary>
        private bool CheckStatus(YouTubeLiveStreamLifecycleStatus status)
        {
            if (ValidStatuses.Contains(status))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the three setup stages in order: form check, OAuth sign-in, then broadcast and
        /// stream creation. Each stage stops the chain on failure.
        /// </summary>
        private async Task CreateEvent()
        {
            if (!GatherSetupInfo())
            {
                CreateEventButton.IsEnabled = true;
                return;
            }

            ZaltefenCommonLogger.WriteLine("[UX] User setting up YouTube live stream");

            // A cancel during an earlier attempt leaves the flag true, so it is cleared before
            // AuthenticateUser reads it again.
            WasCancelled = false;

            await AuthenticateUser();

            if (!LiveStreamDataInstance.IsUserAuthenticated || WasCancelled)
            {
                ChangeStatus(YouTubeLiveStreamLifecycleStatus.Initial);
                return;
            }

            await SetupLiveStream();
        }

        /// <summary>
        /// userInitiated true sends a Complete transition for BroadcastId first. false is used when
        /// the service already reports complete, and only resets locally. In both cases the page
        /// ends in Initial. Polling is stopped before the request so a tick cannot interleave with
        /// it.
        /// </summary>
        public async Task EndLiveStream(bool userInitiated, bool alertServer)
        {
            ZaltefenCommonLogger.WriteLine("Attempting to switch to complete status");

            if (HasBeenTransitionedToComplete)
            {
                ZaltefenCommonLogger.WriteLine("Has already been transitioned to complete, no need to do it again.");
                return;
            }

            ProgressCheckTimer.Stop();

            if (userInitiated)
            {
                LiveBroadcastsResource.TransitionRequest request = Service.LiveBroadcasts.Transition(LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Complete, BroadcastId, "id,snippet,contentDetails,status");
                LiveBroadcast liveBroadcast = null;

                try
                {
                    liveBroadcast = await request.ExecuteAsync();
                }
                catch (Exception ex)
                {
                    // On an exception the page returns to Initial without setting
                    // HasBeenTransitionedToComplete.
                    ZaltefenCommonLogger.WriteLine("Exception transitioning the status to complete: " + ex.Message);
                    ChangeStatus(YouTubeLiveStreamLifecycleStatus.Initial);
                    return;
                }

                if (liveBroadcast == null)
                {
                    // ShowErrorMessage moves the page to Initial. After that the End button is
                    // re-enabled and polling restarted.
                    ShowErrorMessage("There was an issue marking the YouTube broadcast complete.  Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                    EndLiveStreamButton.IsEnabled = true;
                    ProgressCheckTimer.Start();
                    return;
                }
            }

            HasBeenTransitionedToComplete = true;
            ChangeStatus(YouTubeLiveStreamLifecycleStatus.Initial);
        }

        /// <summary>
        /// Copies name, description and audience from the form into LiveStreamDataInstance and
        /// returns true. If name or description is empty, it shows a dialog, changes no state and
        /// returns false. A whitespace-only name passes, because only null or empty is rejected.
        /// </summary>
        private bool GatherSetupInfo()
        {
            bool valid = false;
            string name = null;
            string description = null;
            LiveStreamData.LiveStreamAudience audience = LiveStreamData.LiveStreamAudience.Public;

            if (string.IsNullOrEmpty(NameTextBox.Text))
            {
                ShowErrorMessage("Please enter a valid Name for the YouTube stream.");
                return false;
            }

            if (string.IsNullOrEmpty(DescriptionTextBox.Text))
            {
                ShowErrorMessage("Please enter a valid Description for the YouTube stream.");
                return false;
            }

            name = NameTextBox.Text;
            description = DescriptionTextBox.Text;
            // The audience enum comes from the Tag that PopulateDropdowns stored on each
            // ComboBoxItem, and Public is preselected.
            audience = (LiveStreamData.LiveStreamAudience)((ComboBoxItem)AudienceComboBox.SelectedItem).Tag;

            valid = true;

            LiveStreamDataInstance.Name = name;
            LiveStreamDataInstance.Description = description;
            LiveStreamDataInstance.Audience = audience;

            return valid;
        }

        /// <summary>
        /// Moves the page to LivePreparing before sending the live transition, so the 60% bar and
        /// the widened ValidStatuses are in place even while the request is pending.
        /// HasBeenTransitionedToLive is set only after the service returns a broadcast.
        /// </summary>
        private async Task GoLive()
        {
            ChangeStatus(YouTubeLiveStreamLifecycleStatus.LivePreparing);

            ZaltefenCommonLogger.WriteLine("Attempting to switch to live status");

            if (HasBeenTransitionedToLive)
            {
                ZaltefenCommonLogger.WriteLine("Has already been transitioned to live, no need to do it again.");
                return;
            }

            LiveBroadcastsResource.TransitionRequest request = Service.LiveBroadcasts.Transition(LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Live, BroadcastId, "id,snippet,contentDetails,status");
            LiveBroadcast liveBroadcast = null;

            try
            {
                liveBroadcast = await request.ExecuteAsync();
            }
            catch (Exception ex)
            {
                // liveBroadcast stays null, so the user is told below and can try again.
                ZaltefenCommonLogger.WriteLine("Exception transitioning the status to live: " + ex.Message);
            }

            if (liveBroadcast == null)
            {
                // ShowErrorMessage returns the page to Initial, and the Go Live button is
                // re-enabled for the next attempt.
                ShowErrorMessage("There was an issue making the YouTube broadcast live.  Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                ProgressGoLiveButton.IsEnabled = true;
                return;
            }

            HasBeenTransitionedToLive = true;
        }

        /// <summary>
        /// One polling round: fetch the status, apply it only if the current state allows it, then
        /// restart the timer. The timer restarts even after a failed poll, so failures are retried.
        /// Because ShowErrorMessage is modal, the next poll waits until the user closes the dialog.
        /// </summary>
        private async Task PerformStatusCheck()
        {
            await PollYouTubeForLiveStreamStatus();

            if (LastPolledLifecycleStatus != null)
            {
                YouTubeLiveStreamLifecycleStatus status = (YouTubeLiveStreamLifecycleStatus)LastPolledLifecycleStatus;

                if (CheckStatus(status))
                {
                    ChangeStatus(status);
                }
            }
            ProgressCheckTimer.Start();
        }

        private async Task PollYouTubeForLiveStreamStatus()
        {
            // Cleared first, so every early return below leaves null and PerformStatusCheck makes
            // no state change.
            LastPolledLifecycleStatus = null;

            LiveBroadcastsResource.ListRequest request = Service.LiveBroadcasts.List("id,status");
            request.Id = BroadcastId;
            LiveBroadcastListResponse response = null;

            try
            {
                response = await request.ExecuteAsync();
            }
            catch (Exception ex)
            {
                ZaltefenCommonLogger.WriteLine("Exception polling live broadcast status: " + ex.Message);
            }

            if (response == null)
            {
                ShowErrorMessage("There was an issue checking the status of the YouTube stream.  If this continues to be a problem, please cancel or end the broadcast and try again.");
                return;
            }

            List<LiveBroadcast> liveBroadcasts = (List<LiveBroadcast>)response.Items;
            LiveBroadcast liveBroadcastFound = null;

            foreach (LiveBroadcast liveBroadcast in liveBroadcasts)
            {
                // Ids are compared after ToUpper, so a response whose id differs only in case
                // still matches BroadcastId.
                if (liveBroadcast.Id.ToUpper() == BroadcastId.ToUpper())
                {
                    liveBroadcastFound = liveBroadcast;
                    break;
                }
            }

            if (liveBroadcastFound == null || liveBroadcastFound.Status == null || string.IsNullOrEmpty(liveBroadcastFound.Status.LifeCycleStatus))
            {
                ZaltefenCommonLogger.WriteLine("Broadcast or broadcast status not returned");
                return;
            }

            // The API's camelCase string is mapped exactly. For example, "testStarting" becomes
            // TestStarting, and any spelling not in the map gives null and the error below.
            LastPolledLifecycleStatus = GetLiveStreamLifecycleStatusFromString(liveBroadcastFound.Status.LifeCycleStatus);

            if (LastPolledLifecycleStatus == null)
            {
                ZaltefenCommonLogger.WriteLine("Unknown YouTube live broadcast status: " + liveBroadcastFound.Status.LifeCycleStatus);
                ShowErrorMessage("There was an issue checking the status of the YouTube stream.  If this continues to be a problem, please cancel or end the broadcast and try again.");
                return;
            }
        }

        private void PopulateDropdowns()
        {
            // Each item's Tag holds the audience enum that GatherSetupInfo reads back. Only the
            // first, Public, is selected by default.
            AudienceComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("Public (Anyone can view)", LiveStreamData.LiveStreamAudience.Public, AudienceComboBox);
            ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("Private (Only you can view)", LiveStreamData.LiveStreamAudience.Private, AudienceComboBox);
            ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("Unlisted (Anyone with the link can view)", LiveStreamData.LiveStreamAudience.Unlisted, AudienceComboBox);
        }

        private void ProcessHyperlink(Uri uri)
        {
            // Process.Start with a URL string hands it to the system's default browser, because
            // WPF Hyperlink clicks inside this page do not navigate.
            Process.Start(uri.AbsoluteUri);
        }

        /// <summary>
        /// Builds the short watch link and the control-room analytics link from BroadcastId, so it
        /// has to be called only after the broadcast exists (the Ready case). The same URIs and
        /// context menus also go to the now-streaming links. The false branch only disables the
        /// first pair and clears their menus.
        /// </summary>
        private void SetHyperlinks(bool enable)
        {
            if (enable)
            {
                Uri viewPreviewUri = new Uri("https://youtu.be/" + BroadcastId);
                Uri controlRoomUri = new Uri("https://www.youtube.com/live_event_analytics?v=" + BroadcastId);

                ViewPreviewHyperlink.NavigateUri = viewPreviewUri;
                ViewLiveStream.NavigateUri = viewPreviewUri;
                ControlRoomHyperlink.NavigateUri = controlRoomUri;
                ControlRoomHyperlink2.NavigateUri = controlRoomUri;

                ViewPreviewHyperlink.IsEnabled = true;
                ControlRoomHyperlink.IsEnabled = true;

                ContextMenu viewLinkContextMenu = new ContextMenu();
                MenuItem viewLinkContextMenuItem = new MenuItem();
                viewLinkContextMenuItem.Header = "Copy Link";
                // The Tag carries the Uri that CopyLinkMenuItem_Click puts on the clipboard.
                viewLinkContextMenuItem.Tag = viewPreviewUri;
                viewLinkContextMenuItem.Click += CopyLinkMenuItem_Click;

                viewLinkContextMenu.Items.Add(viewLinkContextMenuItem);

                ViewPreviewHyperlink.ContextMenu = viewLinkContextMenu;
                ViewLiveStream.ContextMenu = viewLinkContextMenu;

                ContextMenu controlRoomContextMenu = new ContextMenu();
                MenuItem controlRoomContextMenuItem = new MenuItem();
                controlRoomContextMenuItem.Header = "Copy Link";
                controlRoomContextMenuItem.Tag = controlRoomUri;
                controlRoomContextMenuItem.Click += CopyLinkMenuItem_Click;

                controlRoomContextMenu.Items.Add(controlRoomContextMenuItem);

                ControlRoomHyperlink.ContextMenu = controlRoomContextMenu;
                ControlRoomHyperlink2.ContextMenu = controlRoomContextMenu;
            }
            else
            {
                ViewPreviewHyperlink.IsEnabled = false;
                ControlRoomHyperlink.IsEnabled = false;
                ViewPreviewHyperlink.ContextMenu = null;
                ControlRoomHyperlink.ContextMenu = null;
            }
        }

        /// <summary>
        /// Clamps to 0–100 and scales the bar against the border's MaxWidth. For example, with a
        /// MaxWidth of 400, 20% gives a width of 400 × 0.2 = 80. The double cast matters because 20
        /// / 100 in integer arithmetic would give 0.
        /// </summary>
        private void SetProgressPercent(int percent)
        {
            if (percent < 0)
            {
                percent = 0;
            }
            if (percent > 100)
            {
                percent = 100;
            }

            ProgressRectangle.Width = ProgressBorder.MaxWidth * ((double)percent / 100);
        }

        /// <summary>
        /// Creates the broadcast, creates the stream, and binds the stream to the broadcast. It
        /// then passes the ingestion details to MainWindow and starts polling. Any failure shows an
        /// error and returns the page to Initial, so later steps run only once the earlier ones
        /// have succeeded.
        /// </summary>
        private async Task SetupLiveStream()
        {
            LiveBroadcastSnippet liveBroadcastSnippet = null;
            LiveBroadcastStatus liveBroadcastStatus = null;
            LiveBroadcast liveBroadcast = null;
            LiveBroadcastsResource.InsertRequest liveBroadcastInsertRequest = null;
            LiveBroadcast liveBroadcastInserted = null;
            LiveStreamSnippet liveStreamSnippet = null;
            CdnSettings cdnSettings = null;
            LiveStream liveStream = null;
            LiveStreamsResource.InsertRequest liveStreamInsertRequest = null;
            LiveStream liveStreamInserted = null;
            LiveBroadcastsResource.BindRequest liveBroadcastsBindRequest = null;

            InProcessOfSettingUpLiveStream = true;

            LiveStreamDataInstance.IsLiveStreamPrepared = false;

            // The page enters Preparing before the broadcast exists. Until polling starts at the
            // end, only Ready is accepted.
            ChangeStatus(YouTubeLiveStreamLifecycleStatus.Preparing);

            //Insert a live broadcast

            //Set up live broadcast based on the settings gathered
            liveBroadcastSnippet = new LiveBroadcastSnippet();
            liveBroadcastSnippet.Title = LiveStreamDataInstance.Name;
            liveBroadcastSnippet.Description = LiveStreamDataInstance.Description;
            liveBroadcastSnippet.ScheduledStartTime = DateTime.Now;
            // The broadcast is scheduled to start now and end 3600 seconds (one hour) later.
            liveBroadcastSnippet.ScheduledEndTime = DateTime.Now.AddSeconds(3600);

            liveBroadcastStatus = new LiveBroadcastStatus();
            // The audience enum name is lowercased into the API privacy value. For example,
            // Unlisted becomes "unlisted".
            liveBroadcastStatus.PrivacyStatus = LiveStreamDataInstance.Audience.ToString().ToLower();

            liveBroadcast = new LiveBroadcast();
            liveBroadcast.Kind = "youtube#liveBroadcast";
            liveBroadcast.Snippet = liveBroadcastSnippet;
            liveBroadcast.Status = liveBroadcastStatus;

            liveBroadcastInsertRequest = Service.LiveBroadcasts.Insert(liveBroadcast, "snippet,status");
            liveBroadcastInserted = null;

            try
            {
                liveBroadcastInserted = await liveBroadcastInsertRequest.ExecuteAsync();
            }
            catch (Exception ex)
            {
                ZaltefenCommonLogger.WriteLine("Exception inserting live broadcast: " + ex.Message);

                // A 403 request error is detected from the exception text. This branch alone
                // handles the error and returns, while other exceptions fall through to the null
                // check below.
                if (ex.Message.Contains("Google.Apis.Requests.RequestError") && ex.Message.Contains("403"))      //Live streaming not enabled on the account logging in
                {
                    MessageWindow messageWindow = new MessageWindow("To live stream from Reflector Teacher, please enable live streaming in your YouTube account and then retry your broadcast.", "", "OK", "Enable Live Streaming");
                    if (ParentWindow != null)
                    {
                        messageWindow.Owner = ParentWindow;
                    }
                    bool? dialogResult = messageWindow.ShowDialog();
                    // Only a dialog result of false, not true and not a missing result, opens the
                    // help page.
                    if (!dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                    {
                        Process.Start("https://support.google.com/youtube/answer/2474026?hl=en");
                    }

                    ChangeStatus(YouTubeLiveStreamLifecycleStatus.Initial);
                    return;
                }
            }

            if (liveBroadcastInserted == null)
            {
                ShowErrorMessage("There was an issue setting up the YouTube stream.  Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                return;
            }

            // Stored before the stream is inserted, because the bind request and all later polling
            // need it.
            BroadcastId = liveBroadcastInserted.Id;

            //Insert a live stream

            liveStreamSnippet = new LiveStreamSnippet();
            liveStreamSnippet.Title = LiveStreamDataInstance.Name;

            cdnSettings = new CdnSettings();
            cdnSettings.Format = "720p";
            // LiveStreamData converts the chosen encoding type into the ingestion type string the
            // service expects.
            cdnSettings.IngestionType = LiveStreamData.ConvertEncodingTypeToStringForService(LiveStreamDataInstance.EncodingType);

            liveStream = new LiveStream();
            liveStream.Kind = "youtube#liveStream";
            liveStream.Snippet = liveStreamSnippet;
            liveStream.Cdn = cdnSettings;

            liveStreamInsertRequest = Service.LiveStreams.Insert(liveStream, "snippet,cdn");
            liveStreamInserted = null;

            try
            {
                liveStreamInserted = await liveStreamInsertRequest.ExecuteAsync();
            }
            catch (Exception ex)
            {
                ZaltefenCommonLogger.WriteLine("Exception inserting the stream: " + ex.Message);
            }

            if (liveStreamInserted == null)
            {
                ShowErrorMessage("There was an issue setting up the stream.  Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                return;
            }

            StreamId = liveStreamInserted.Id;
            liveBroadcastsBindRequest = Service.LiveBroadcasts.Bind(BroadcastId, "id,contentDetails");
            liveBroadcastsBindRequest.StreamId = StreamId;
            // The variable is reused for the bind result and reset to null first, so a failed bind
            // cannot be mistaken for the earlier insert result.
            liveBroadcastInserted = null;

            try
            {
                liveBroadcastInserted = await liveBroadcastsBindRequest.ExecuteAsync();
            }
            catch (Exception ex)
            {
                ZaltefenCommonLogger.WriteLine("Exception binding the broadcast: " + ex.Message);
            }

            if (liveBroadcastInserted == null)
            {
                ShowErrorMessage("There was an issue setting up the stream.  Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                return;
            }

            // The encoder needs this address and stream name to push video, so they are published
            // only after the bind succeeds.
            LiveStreamDataInstance.StreamEndpoint = liveStreamInserted.Cdn.IngestionInfo.IngestionAddress;
            LiveStreamDataInstance.StreamName = liveStreamInserted.Cdn.IngestionInfo.StreamName;
            LiveStreamDataInstance.IsLiveStreamPrepared = true;

            MainWindow.LiveStreamDataInstance = LiveStreamDataInstance;

            MainWindow.SetIsLiveStreaming(true, true);

            // SetIsLiveStreaming may not have started streaming. In that case nothing is polled,
            // and the page goes back to the form.
            if (!MainWindow.IsLiveStreaming)
            {
                ChangeStatus(YouTubeLiveStreamLifecycleStatus.Initial);
                return;
            }

            ZaltefenCommonLogger.WriteLine("YouTube live stream initial setup complete.  Poll for status changes to proceed with rest of setup.");

            // From here the timer drives the rest of the setup: a ready poll triggers
            // TransitionToTesting, testing enables Go Live, and so on.
            ProgressCheckTimer.Start();
        }

        private void ShowAuthenticationMessage(bool show)
        {
            if (show)
            {
                AuthenticationGrid.Visibility = Visibility.Visible;
            }
            else
            {
                AuthenticationGrid.Visibility = Visibility.Hidden;
            }
        }

        private void ShowErrorMessage(string errorMessage)
        {
            ShowErrorMessage(errorMessage, null);
        }

        /// <summary>
        /// Shows a modal dialog. If a state is given, the page then changes to it. Passing null, as
        /// the single-argument overload does, leaves the state untouched.
        /// </summary>
        private void ShowErrorMessage(string errorMessage, YouTubeLiveStreamLifecycleStatus? state)
        {
            MessageWindow messageWindow = new MessageWindow(errorMessage);
            if (ParentWindow != null)
            {
                messageWindow.Owner = ParentWindow;
            }
            messageWindow.ShowDialog();

            if (state != null)
            {
                ChangeStatus((YouTubeLiveStreamLifecycleStatus)state);
            }
        }

        private void ShowNowStreamingControls(bool show)
        {
            if (show)
            {
                NowStreamingGrid.Visibility = Visibility.Visible;
                // Re-enables End each time the now-streaming view is shown, after an earlier click
                // or failure disabled it.
                EndLiveStreamButton.IsEnabled = true;
            }
            else
            {
                NowStreamingGrid.Visibility = Visibility.Hidden;
            }
        }

        private void ShowProgressControls(bool show)
        {
            if (show)
            {
                // Resets the step indicators each time progress is shown. Step 1's tick is Hidden
                // so it keeps its layout space, while the step 2 and 3 items are Collapsed until
                // ChangeStatus reveals them.
                ProgressGrid.Visibility = Visibility.Visible;
                ProgressStep1SuccessImage.Visibility = Visibility.Hidden;
                ProgressStep2SuccessImage.Visibility = Visibility.Collapsed;
                ProgressStep2Text.Visibility = Visibility.Collapsed;
                ProgressStep3LoadingImage.Visibility = Visibility.Collapsed;
                ProgressStep3Text.Visibility = Visibility.Collapsed;
                ProgressGoLiveButton.IsEnabled = false;
            }
            else
            {
                ProgressGrid.Visibility = Visibility.Hidden;
            }
        }

        private void ShowSetupControls(bool show)
        {
            if (show)
            {
                SetupGrid.Visibility = Visibility.Visible;
                // Clearing here means every return to Initial empties the form, including returns
                // caused by errors.
                NameTextBox.Clear();
                DescriptionTextBox.Clear();
                CreateEventButton.IsEnabled = true;
            }
            else
            {
                SetupGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Switches the broadcast to testing, but only once the bound stream reports active. Each
        /// early return clears InProcessOfSwitchingToTesting, so the next ready poll, which
        /// re-enters the Ready case, tries again. Only a null transition result resets the page.
        /// </summary>
        private async Task TransitionToTesting()
        {
            ZaltefenCommonLogger.WriteLine("Attempting to switch to testing status");

            if (InProcessOfSwitchingToTesting)
            {
                ZaltefenCommonLogger.WriteLine("In process of switching to testing, no need to start it again.");
                return;
            }

            if (HasBeenTransitionedToTesting)
            {
                ZaltefenCommonLogger.WriteLine("Has already been transitioned to testing, no need to do it again.");
                return;
            }

            InProcessOfSwitchingToTesting = true;

            LiveStreamsResource.ListRequest request = Service.LiveStreams.List("id,status");
            request.Id = StreamId;
            LiveStreamListResponse response = null;

            try
            {
                response = await request.ExecuteAsync();
            }
            catch (Exception ex)
            {
                ZaltefenCommonLogger.WriteLine("Exception polling live stream status: " + ex.Message);
            }

            if (response == null)
            {
                ShowErrorMessage("There was an issue checking the stream status of the YouTube stream.  If this continues to be a problem, please cancel or end the broadcast and try again.");
                InProcessOfSwitchingToTesting = false;
                return;
            }

            List<LiveStream> liveStreams = (List<LiveStream>)response.Items;
            LiveStream liveStreamFound = null;

            foreach (LiveStream liveStream in liveStreams)
            {
                if (liveStream.Id.ToUpper() == StreamId.ToUpper())
                {
                    liveStreamFound = liveStream;
                    break;
                }
            }

            if (liveStreamFound == null || liveStreamFound.Status == null || string.IsNullOrEmpty(liveStreamFound.Status.StreamStatus))
            {
                ZaltefenCommonLogger.WriteLine("Stream or stream status not returned");
                InProcessOfSwitchingToTesting = false;
                return;
            }

            // Any stream status other than active, compared case-insensitively, means it is too
            // early. Returning quietly lets the next ready poll retry.
            if (liveStreamFound.Status.StreamStatus.ToUpper() != "ACTIVE")
            {
                ZaltefenCommonLogger.WriteLine("Stream not yet active");
                InProcessOfSwitchingToTesting = false;
                return;
            }

            //Stream is active, transition to testing
            ZaltefenCommonLogger.WriteLine("Stream active, proceed to set status to testing");

            LiveBroadcastsResource.TransitionRequest transitionRequest = Service.LiveBroadcasts.Transition(LiveBroadcastsResource.TransitionRequest.BroadcastStatusEnum.Testing, BroadcastId, "id,snippet,contentDetails,status");
            LiveBroadcast liveBroadcast = null;

            try
            {
                liveBroadcast = await transitionRequest.ExecuteAsync();
            }
            catch (Exception ex)
            {
                // Unlike a null result, an exception here shows no dialog, and the next ready poll
                // simply retries.
                ZaltefenCommonLogger.WriteLine("Exception transitioning the status to testing: " + ex.Message);
                InProcessOfSwitchingToTesting = false;
                return;
            }

            if (liveBroadcast == null)
            {
                ShowErrorMessage("There was an issue setting up the YouTube broadcast.  Please try again.", YouTubeLiveStreamLifecycleStatus.Initial);
                InProcessOfSwitchingToTesting = false;
                return;
            }

            InProcessOfSwitchingToTesting = false;

            HasBeenTransitionedToTesting = true;
        }

        /// <summary>
        /// Returns true if the window may close. Before any sign-in has started or succeeded, it
        /// closes without asking. Otherwise the dialog text says "end" once the stream is prepared
        /// and "cancel setup of" before that. Only an explicit Yes (a true result) tears down the
        /// setup, and any other answer returns false and keeps the window open.
        /// </summary>
        internal bool WarnAboutClosing()
        {
            if (!InProcessOfAuthenticating && !LiveStreamDataInstance.IsUserAuthenticated)
            {
                return true;
            }

            string action = "cancel setup of";

            if (LiveStreamDataInstance.IsLiveStreamPrepared)
            {
                action = "end";
            }

            MessageWindow messageWindow = new MessageWindow("Closing this window will " + action + " the live stream.  Do you wish to continue?", "", "Yes", "No");
            if (ParentWindow != null)
            {
                messageWindow.Owner = ParentWindow;
            }
            bool? dialogResult = messageWindow.ShowDialog();
            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                // MainWindow's streaming state is captured before it is cleared, so the check
                // below still knows whether streaming had actually begun.
                bool wasLiveStreaming = MainWindow.IsLiveStreaming;
                MainWindow.IsLiveStreaming = false;

                if (InProcessOfAuthenticating)
                {
                    CancelAuthentication();
                }

                // Setup is cancelled if it is still in progress or streaming never started.
                if (InProcessOfSettingUpLiveStream || !wasLiveStreaming)
                {
                    CancelSetup();
                    MainWindow.SetIsLiveStreaming(false, false);
                }

                if (LiveStreamDataInstance.IsLiveStreamPrepared)
                {
                    // CancelSetup above has already asked for the end.
                    if (!WasCancelled)
                    {
                        EndLiveStream(true, true);
                    }
                    MainWindow.SetIsLiveStreaming(false, true);
                }

                return true;
            }

            return false;

        }

        /// <summary>
        /// Returns the client-secrets path without creating the file.
        /// </summary>
        internal static string GetAPIFilePath()
        {
            return GetAPIFilePath(false);
        }

        /// <summary>
        /// Resolves client_secrets.json in the output directory. When createFile is true and the
        /// file is absent, it copies the embedded resource there. A failed write is only logged,
        /// and the later FileStream open in AuthenticateUser then fails and reports the error.
        /// </summary>
        private static string GetAPIFilePath(bool createFile)
        {
            string filePath = null;

            filePath = Path.Combine(ZaltefenWindowsEnvironment.GetDefaultOutputFileDirectory(ReflectorRegistrySettings.UseRoamingFolder), "client_secrets.json");

            if (createFile)
            {
                if (!File.Exists(filePath))
                {
                    // The pack URI is built from the executing assembly's name, so the resource
                    // resolves from this assembly whatever it is called.
                    Uri fileUri = new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Google API/client_secrets.json"
                        , UriKind.RelativeOrAbsolute);
                    var resourceStream = Application.GetResourceStream(fileUri);
                    byte[] byteArray = new byte[resourceStream.Stream.Length];

                    resourceStream.Stream.Read(byteArray, 0, byteArray.Length);
                    resourceStream.Stream.Dispose();

                    try
                    {
                        BinaryWriter binaryWriter = new BinaryWriter(File.Create(filePath));
                        binaryWriter.Write(byteArray);
                        binaryWriter.Flush();
                        binaryWriter.Close();
                        ZaltefenCommonLogger.WriteLine("YouTube API client file created");
                    }
                    catch (Exception ex)
                    {
                        ZaltefenCommonLogger.WriteLine("Unable to create YouTube API client file.  Exception: " + ex.Message);
                    }
                }
                else
                {
                    ZaltefenCommonLogger.WriteLine("YouTube API client file already exists");
                }
            }

            return filePath;
        }

        /// <summary>
        /// Exact, case-sensitive match on the API's lifecycle strings. For example, "liveStarting"
        /// maps to LiveStarting, while "LiveStarting" returns null. There is no string for Initial,
        /// Preparing or LivePreparing.
        /// </summary>
        private static YouTubeLiveStreamLifecycleStatus? GetLiveStreamLifecycleStatusFromString(string status)
        {
            switch (status)
            {
                case "abandoned":
                    return YouTubeLiveStreamLifecycleStatus.Abandoned;
                case "complete":
                    return YouTubeLiveStreamLifecycleStatus.Complete;
                case "created":
                    return YouTubeLiveStreamLifecycleStatus.Created;
                case "live":
                    return YouTubeLiveStreamLifecycleStatus.Live;
                case "liveStarting":
                    return YouTubeLiveStreamLifecycleStatus.LiveStarting;
                case "ready":
                    return YouTubeLiveStreamLifecycleStatus.Ready;
                case "reclaimed":
                    return YouTubeLiveStreamLifecycleStatus.Reclaimed;
                case "revoked":
                    return YouTubeLiveStreamLifecycleStatus.Revoked;
                case "testStarting":
                    return YouTubeLiveStreamLifecycleStatus.TestStarting;
                case "testing":
                    return YouTubeLiveStreamLifecycleStatus.Testing;
            }

            return null;
        }

        /// <summary>
        /// Gives display names, with spaces in the two-word states. Preparing and LivePreparing
        /// have no case and return null.
        /// </summary>
        private static string GetStringFromLiveStreamLifecycleStatus(YouTubeLiveStreamLifecycleStatus status)
        {
            switch (status)
            {
                case YouTubeLiveStreamLifecycleStatus.Abandoned:
                    return "Abandoned";
                case YouTubeLiveStreamLifecycleStatus.Complete:
                    return "Complete";
                case YouTubeLiveStreamLifecycleStatus.Created:
                    return "Created";
                case YouTubeLiveStreamLifecycleStatus.Initial:
                    return "Initial";
                case YouTubeLiveStreamLifecycleStatus.Live:
                    return "Live";
                case YouTubeLiveStreamLifecycleStatus.LiveStarting:
                    return "Live Starting";
                case YouTubeLiveStreamLifecycleStatus.Ready:
                    return "Ready";
                case YouTubeLiveStreamLifecycleStatus.Reclaimed:
                    return "Reclaimed";
                case YouTubeLiveStreamLifecycleStatus.Revoked:
                    return "Revoked";
                case YouTubeLiveStreamLifecycleStatus.TestStarting:
                    return "Test Starting";
                case YouTubeLiveStreamLifecycleStatus.Testing:
                    return "Testing";
            }

            return null;
        }

        /// <summary>
        /// Same directory as the data store used in AuthenticateUser. The file name follows
        /// FileDataStore's pattern of the stored type's full name, a dash, and the key "user".
        /// </summary>
        internal static string GetUserAuthFilePath()
        {
            string filePath = null;

            filePath = Path.Combine(ZaltefenWindowsEnvironment.GetDefaultOutputFileDirectory(ReflectorRegistrySettings.UseRoamingFolder), "Google.Apis.Auth.OAuth2.Responses.TokenResponse-user");

            return filePath;
        }

        private void YouTubeLiveStreamPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Every navigation from this page is cancelled by NavigationService_Navigating, so
            // clicked links never replace the page.
            NavigationService.Navigating += NavigationService_Navigating;
        }
    }
}
