using System;
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

namespace Reflector {

    public partial class WebWindow : System.Windows.Window {

        /*
         * The minimum version of Internet Explorer that will work with the web app.
         */
        private const int MINIEVERSION = 11;
        /// <summary>
        /// Retries allowed after the first try, so one URL gets at most four tries. The count is
        /// shared by every URL this window loads.
        /// </summary>
        private const int MAXLOADURLINBACKGROUNDATTEMPTS = 3;

        internal string CurrentUrl;

        /// <summary>
        /// Indicates whether or not to hide script errors in the browser component of the web
        /// window.
        /// </summary>
        internal bool DisableScriptWarnings;
        internal string Url;
        internal string UrlToCloseAfterLoading;
        internal string UrlToLoadNext;
        private WebWindowTypes _WebWindowType;
        private int LoadUrlInBackgroundAttempt;
        private System.Windows.Threading.DispatcherTimer ClassHubWindowTrackingTimer;
        private ObjectForScriptingHelper ScriptingHelper;

        internal WebWindowTypes WebWindowType {
            get {
                return _WebWindowType;
            }
            set {
                // Setting the same type again does nothing; only a real change calls
                // RefreshWebWindowType.
                if (_WebWindowType != value) {
                    _WebWindowType = value;
                    RefreshWebWindowType();
                }
            }
        }

        /// <summary>
        /// Parameterless constructor for compatibility in XAML.
        /// </summary>
        public WebWindow()
        {
            //Note: Please include the following text in all new web window instances that will be calling LoadURL():
            //     InitializeComponent();
            //     InitializeWebWindow(false);
            InitializeComponent();
            InitializeWebWindow(false);
        }

        public WebWindow(bool disableScriptWarnings)
        {
            InitializeComponent();
            InitializeWebWindow(disableScriptWarnings);
        }
        
        /// <summary>
        /// Add event handlers to the web window, specifically to the browser.
        /// </summary>
        /// <param name="disableScriptWarnings">If true, suppress most script warnings.</param>
        private void InitializeWebWindow(bool disableScriptWarnings)
        {
            DisableScriptWarnings = disableScriptWarnings;
            this.Loaded += new System.Windows.RoutedEventHandler(Window_Loaded);
            // Set before any LoadURL call, so every page this window shows can reach runCommand
            // through window.external.
            ScriptingHelper = new ObjectForScriptingHelper(this);
            Browser.ObjectForScripting = ScriptingHelper;
            Browser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(Browser_LoadCompleted);
            Browser.Loaded += new System.Windows.RoutedEventHandler(Browser_Loaded);
            Browser.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(Browser_Navigating);
            Browser.Navigated += new System.Windows.Navigation.NavigatedEventHandler(Browser_Navigated);
        }
        
        private void Browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (ReflectorConfigSettings.EnableWebWindowHideScrollbars) {
                HideScrollbars();
            }

            // LoadURL only queues the navigation, so clearing afterwards still runs first; without
            // clearing, every later LoadCompleted would load this URL again.
            if (!string.IsNullOrEmpty(UrlToLoadNext)) {
                LoadURL(UrlToLoadNext);
                UrlToLoadNext = null;
            }
        }
        
        
        private void Browser_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Url set before the control loaded is loaded here; empty or null loads nothing.
            if (!string.IsNullOrEmpty(Url)) {
                LoadURL(Url);
            }
        }
        
        
        private void Browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Navigations without a Uri keep the last CurrentUrl.
            if (e != null && e.Uri != null) {
                CurrentUrl = e.Uri.AbsoluteUri;
            }
            
            if (!string.IsNullOrEmpty(UrlToCloseAfterLoading) && e != null && e.Uri != null && e.Uri.AbsoluteUri.ToUpper() == UrlToCloseAfterLoading.ToUpper()) {
                Close();
            }
            else {
                // Applied again after each navigation that keeps the window open.
                if (DisableScriptWarnings) {
                    HideScriptErrors();
                }
            }
        }
        
        private void Browser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            
        }
        
        private void BrowserUpdateHyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // open the Microsoft website so the browser can be updated
            System.Diagnostics.Process.Start("http://microsoft.com");
        }
        
        private void DebugButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Checks whether the installed Internet Explorer meets the minimum version.
        /// </summary>
        private bool CheckBrowserVersion()
        {
            int majorVersion = 0;
            // Reads the major version of the installed Internet Explorer engine from a short-lived
            // Windows Forms control, disposed at once. Version 10 fails and 11 passes.
            using (System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser()) {
                majorVersion = browser.Version.Major;
            }

            if (majorVersion < MINIEVERSION) {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Hides script errors raised in the web browser control.
        /// </summary>
        private void HideScriptErrors()
        {
            try {
                // ActiveXInstance is non-public on the WPF control, so it is read by reflection.
                // Silent on the COM browser stops script error dialogs. Any failure is only
                // logged.
                object activeXInstance = Browser.GetType().InvokeMember("ActiveXInstance", 
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, Browser, new object[] {});
                ((dynamic)activeXInstance).Silent = true;
            } catch (Exception ex) {
                Zaltefen.Logger.P("[UX] [WebWindow] ERROR: Unable to hide script errors.  Exception: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Hides the scrollbars in the web window.  Isn't always necessary, but helpful when the webapp doesn't have a great
        /// responsive design yet.
        /// </summary>
        private void HideScrollbars()
        {
            Zaltefen.Logger.V("[UX] Hiding scrollbars on web window");
            // Only the body's overflow changes: content wider or taller than the window is
            // clipped, not scrolled.
            mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)this.Browser.Document;
            doc.body.style.overflow = "hidden";
        }
        
        /// <summary>
        /// Loads the url specified in a task on the UI thread so it can be called from
        /// a nonUI thread; such a call is handed to the UI thread before the version check.
        /// </summary>
        internal void LoadURL(string url) {
            if (!this.Dispatcher.CheckAccess()) {
                this.Dispatcher.BeginInvoke(new Action(() => LoadURL(url)));
                return;
            }

            // Empty or null URLs are ignored and use no retry.
            if (string.IsNullOrEmpty(url)) {
                return;
            }

            // A failed version check shows the warning and never retries.
            if (!this.CheckBrowserVersion()) {
                this.ShowBrowserVersionWarning(true);
                return;
            }

            // Background priority runs after input and layout work, giving the window and control
            // time to finish loading.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                if (!this.IsLoaded || !Browser.IsLoaded) {
                    Zaltefen.Logger.P("ERROR: WebWindow not loaded yet, cannot load URL.  Retrying.");
                    // Once the retries are spent the counter is reset, so a later LoadURL call
                    // gets its full retries again.
                    if (!ReloadUrl(url)) {
                        Zaltefen.Logger.P("ERROR: WebWindow still not loaded after max number of attempts.  Aborting request to load URL.");
                        LoadUrlInBackgroundAttempt = 0;
                    }
                } else {
                    // Shown again in case the version warning hid it.
                    Browser.Visibility = System.Windows.Visibility.Visible;

                    try {
                        Browser.Navigate(url);
                        // A successful navigate resets the count for the next URL.
                        LoadUrlInBackgroundAttempt = 0;
                    } catch (Exception ex) {
                        Zaltefen.Logger.P("ERROR: WebWindow was not able to navigate to the URL. Retrying. Exception: " + ex.Message);
                        ReloadUrl(url);
                    }
                }
            }));
        }
        
        /// <summary>
        /// Logs web app calls when enabled in the config settings, shortening long lines.
        /// </summary>
        private void LogWebAppCalls(string line)
        {
            if (string.IsNullOrEmpty(line)) {
                return;
            }
            
            // A 1500-character line keeps its first 1020 characters plus "...", 1023 in all.
            if (line.Length > 1024) {
                line = line.Substring(0, 1020) + "...";
            }

            // With the setting off nothing is written, though the line is still shortened.
            if (ReflectorConfigSettings.LogWebAppCalls) {
                Zaltefen.Logger.V("[UX] [WEBAPP] " + line);
            }
        }
        
        /// <summary>
        /// Called by an external class, receives a response from the web app when a call was made via the JS "external" object.
        /// </summary>
        internal void ReceiveJson(string hash, string json)
        {
            LogWebAppCalls("Received json command from web app");
            LogWebAppCalls("     hash: " + (hash == null ? "(null)" : hash));
            LogWebAppCalls("     json: " + (json == null ? "(null)" : json));
            
            // An empty hash or json is only logged; nothing is thrown back to the page.
            if (string.IsNullOrEmpty(hash) || string.IsNullOrEmpty(json)) {
                string message = "ERROR: Received invalid command and/or response key from web app.";
                Zaltefen.Logger.P(message);
            }
        }
        
        /// <summary>
        /// Retries the url load action up to a maximum number of attempts.
        /// </summary>
        private bool ReloadUrl(string url) {
	    // Counts 0, 1 and 2 each queue a retry; at 3 this returns false.
	    if( LoadUrlInBackgroundAttempt < MAXLOADURLINBACKGROUNDATTEMPTS) {
	                LoadUrlInBackgroundAttempt++;
	                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate {
	                    // A slight delay in the retry attempt will hopefully give the load time to finish
	                    // or cancel before trying again.
	                    System.Threading.Thread.Sleep(100);
	                    // Re-runs the whole LoadURL, including the version check and the loaded
	                    // test.
	                    LoadURL(url);
	                }));
	                return true;
	        } else {
			Zaltefen.Logger.P("[UX] ERROR: The maximum number of attempts to load the URL have been made.  Will not be retrying.");
			return false;
		}

        }
        
        private void RefreshWebWindowType() {
        }
        
        /// <summary>
        /// Called by other classes to send a response to the web app.
        /// </summary>
        internal void SendResponse(string hash, string response) {
            Zaltefen.Logger.V("[CH] Web window sending response");
            LogWebAppCalls("Sending response to web app");
            LogWebAppCalls("     hash: " + (hash == null ? "(null)" : hash));
            LogWebAppCalls("     response: " + (response == null ? "(null)" : response));

            try {
                // The page must define a global processResponse(hash, response). A missing
                // function or no loaded document makes this throw; the response is then logged and
                // dropped.
                Browser.InvokeScript("processResponse", new object[] { hash, response });
            } catch (Exception ex) {
                string message = "[CH] ERROR: Unable to send response to web app. Exception: " + ex.Message;
                Zaltefen.Logger.P(message);
            }
        }
        
        /// <summary>
        /// Shows or hides the error warning for incompatible versions of IE.  Also adjusts which panels are
        /// visible.
        /// </summary>
        private void ShowBrowserVersionWarning(bool show)
        {
            // Exactly one of the browser and the warning grid is visible at a time.
            if (show) {
                Browser.Visibility = System.Windows.Visibility.Collapsed;
                BrowserCompatibilityWarningGrid.Visibility = System.Windows.Visibility.Visible;
            } else {
                Browser.Visibility = System.Windows.Visibility.Visible;
                BrowserCompatibilityWarningGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// WebWindow types include default types and urls of web app instances known to the launcher.
        /// </summary>
        internal enum WebWindowTypes {
            
            /// <summary>
            /// Generic web window type.  Meant for cases where the web app doesn't need trust from the launcher.
            /// </summary>
            Generic = 0,
            
            /// <summary>
            /// Class Hub classroom ops portal.
            /// </summary>
            ClassHubClassroomOpsPortal = 1,
        }
    }
}
