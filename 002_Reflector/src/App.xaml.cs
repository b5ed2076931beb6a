/*
 * Sets up the WPF application and handles its crashes and update checks. The constructor picks the
 * resource culture and builds the branding brush. The startup handler records the app's identity
 * and related installed apps, hooks the domain crash handler, and records whether another instance
 * is already open. Unhandled exceptions from the domain or the dispatcher both go through
 * GracefullyHandleException, which appends the exception chain to a timestamped log, shows a
 * topmost message window and then lets the caller shut down. CheckForUpdates creates one shared
 * Sparkle updater on first use, shows the update prompt when one is required, and posts system
 * stats as JSON on a first run or when an update is found.
 */
using AppLimit.NetSparkle;
using Newtonsoft.Json;
using ZaltefenWPFControls;
using ZaltefenWPFObjects;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace Reflector
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Caps how many error windows may be pending at once; GracefullyHandleException returns
        /// early once OpenExceptionMessageCount reaches this value, so a burst of failures shows at
        /// most three windows at a time.
        /// </summary>
        private const int MAXOPENEXCEPTIONMESSAGECOUNT = 3;
        private const string HELPURL = "http://support.example/reflector/teacher/support/source/in-app";
        internal const string APPNAME = "Reflector Teacher";
        internal const string APPSHORTNAME = "ReflectorTeacher";
        internal const string BRANDINGCOLOR = "#188CF9";
        internal const string REGSUBDIR = @"Software\Zaltefen\Reflector Teacher";

        /// <summary>
        /// Created on the first CheckForUpdates call and reused after that; UpdaterInitialized
        /// guards the creation.
        /// </summary>
        private static Sparkle SparkleInstance;

        /// <summary>
        /// Filled by the first GetIcon call so the icon resource is decoded only once.
        /// </summary>
        private static ImageSource CachedIcon = null;

        private static int OpenExceptionMessageCount = 0;

        private static bool UpdaterInitialized = false;

        internal static System.Windows.Media.SolidColorBrush BrandingBrush;

        /// <summary>
        /// Starts true and becomes false at startup when the environment check reports another open
        /// instance.
        /// </summary>
        internal static bool AllowToOpen = true;
        internal static bool UseClassicRenderer = false;

        public App()
        {
            // The ShowDebugMenuOptions app setting decides how the culture is chosen; a missing or
            // unparsable value counts as false.
            bool isDebugMenuEnabled = false;
            string lookupValue = ConfigurationManager.AppSettings.Get("ShowDebugMenuOptions");
            if (!ZaltefenWPFObjects.ZaltefenWPFExtendedFunctionality.TryParseBool(lookupValue, out isDebugMenuEnabled))
            {
                isDebugMenuEnabled = false;
            }

            if (isDebugMenuEnabled)
            {
                ZaltefenSettings.AppName = APPNAME;

                // In debug mode the culture comes from the configured location code; an invalid
                // code makes the CultureInfo constructor throw, and the catch leaves the resources
                // on their current culture.
                if (!String.IsNullOrEmpty(ReflectorConfigSettings.LocationCode))
                {
                    try
                    {
                        Reflector.Properties.Resources.Culture = new CultureInfo(ReflectorConfigSettings.LocationCode);
                    }
                    catch (Exception ex)
                    {
                        //keep default
                    }
                }
            }
            else
            {
                // Otherwise the registry setting decides between the user's current culture and
                // fixed en-US.
                if (ReflectorRegistrySettings.UseLocalization)
                {
                    Reflector.Properties.Resources.Culture = CultureInfo.CurrentCulture;
                }
                else
                {
                    Reflector.Properties.Resources.Culture = new CultureInfo("en-US");
                }
            }

            // Runs after the culture is set so the shared OK button text comes out in the chosen
            // language.
            MessageWindow.OkButtonDefaultText = Reflector.Properties.Resources.Ok;
            // Parses the hex branding color once into a shared brush; #188CF9 gives red 24, green
            // 140, blue 249.
            BrandingBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(BRANDINGCOLOR));
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Hooked first so that a failure in the rest of startup is also logged and reported.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            ZaltefenWPFObjects.ZaltefenSettings.AppName = APPNAME;

            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AppCurrent = Current;
            // Takes the first GuidAttribute declared on the executing assembly as the app's GUID.
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AppGuid = ((GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AppName = APPNAME;
			ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			ZaltefenWPFObjects.ZaltefenWindowsEnvironment.LogStartup = ReflectorConfigSettings.LogStartup;
			// Registers other apps by install GUID, display name and short name; one GUID is
			// listed both bare and in braces, so both spellings are registered, and this app is
			// also in the list.
			ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AltApps.Add(new ZaltefenWPFObjects.InstalledApp("7FDECF70-A30E-4736-9819-586B35F28652", "Reflector 2", "Reflector2"));
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AltApps.Add(new ZaltefenWPFObjects.InstalledApp("{7FDECF70-A30E-4736-9819-586B35F28652}", "Reflector 2", "Reflector2"));
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AltApps.Add(new ZaltefenWPFObjects.InstalledApp("{E79BB2CD-7644-4543-A180-117F91C2441D}", "Reflector 2", "Reflector2"));
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AltApps.Add(new ZaltefenWPFObjects.InstalledApp("72C37D03-61B4-4927-9405-BD71CBFDAF45", "Reflector 3", "Reflector3"));
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AltApps.Add(new ZaltefenWPFObjects.InstalledApp("1C9E4918-E000-43BD-8839-70FAB2CAE306", App.APPNAME, App.APPSHORTNAME));
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.AltApps.Add(new ZaltefenWPFObjects.InstalledApp("27877461-1C7F-4B41-A844-21DDC4183B3D", "ClassHub Teacher", "ClassHubTeacher"));
            // Called after the environment fields, including LogStartup, are set.
            ZaltefenWPFObjects.ZaltefenWindowsEnvironment.ClearStartupLog();

            // The return value is not used here; the outcome is kept in AllowToOpen.
            CheckForOtherOpenInstances();
        }

        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // Raised when the Windows session ends through logoff or shutdown; the main window is
            // asked to close for that reason.
            ZaltefenCommonLogger.WriteLine("[UX] [App] Detected application session ending.  Closing.");
            Reflector.MainWindow.CloseBecauseOfAppSessionEnding();
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and may not be an Exception, so a generic
            // exception is created to keep the logging and message path the same.
            Exception exception = e.ExceptionObject as Exception;
            if (exception == null)
            {
                exception = new Exception("UNHANDLED EXCEPTION FROM CURRENT DOMAIN");
            }
            // This runs on the thread that failed; the message window and the shutdown need the
            // application's thread.
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                GracefullyHandleException(exception);

                App.Current.Shutdown();
            }));
        }

        /// <summary>
        /// Handles exceptions raised on the UI thread; setting Handled stops WPF's default crash,
        /// and the app shuts itself down after the message window closes, because ShowDialog blocks
        /// until then.
        /// </summary>
        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception exception = e.Exception;
            if (exception == null)
            {
                exception = new Exception("UNHANDLED EXCEPTION FROM DISPATCHER");
            }
            GracefullyHandleException(exception);
            e.Handled = true;
            App.Current.Shutdown();
        }

        void GracefullyHandleException(Exception exception)
        {
            #region error logging

            // A null exception or a call over the cap returns before any file is written, so the
            // caller still shuts down but nothing is logged or shown.
            if (exception == null)
            {
                return;
            }

            if (OpenExceptionMessageCount >= App.MAXOPENEXCEPTIONMESSAGECOUNT)
            {
                return;
            }

            DateTime errorTime = DateTime.Now;
            // The name has one-second resolution; two errors in the same second share one file,
            // and append mode keeps both entries.
            string outputFilename = "ReflectorTeacherError_" + errorTime.ToString("yyyyMMddHHmmss") + ".log";

            // The registry setting decides whether the log goes under the roaming or the default
            // output folder.
            string outputFileDirectory = ZaltefenWPFObjects.ZaltefenWindowsEnvironment.GetDefaultOutputFileDirectory(ReflectorRegistrySettings.UseRoamingFolder);

            string finalOutputPath = System.IO.Path.Combine(outputFileDirectory, outputFilename);
            using (TextWriter tw = new StreamWriter(finalOutputPath, true))
            {
                tw.WriteLine("The error time: " + errorTime.ToShortDateString() + " " + errorTime.ToShortTimeString());
                // Walks the InnerException chain, writing one line per level until it reaches
                // null.
                while (exception != null)
                {
                    tw.WriteLine("Exception: " + exception.ToString());
                    exception = exception.InnerException;
                }
            }
            #endregion

            MessageWindow window = new MessageWindow("Reflector Teacher has encountered an error and must now close. A log has been created at " + finalOutputPath);
            
            App currentApp = (App)(App.Current);
            // A main window of this app's MainWindow type becomes the owner only when it is
            // visible; otherwise the window stays unowned.
            if (currentApp.MainWindow != null && currentApp.MainWindow.GetType() == typeof(MainWindow))
            {
                MainWindow mw = (MainWindow)currentApp.MainWindow;
                if (mw != null)
                {
                    if (mw.IsVisible)
                    {
                        window.Owner = mw;
                    }
                    else if (mw.OwnedWindows != null && mw.OwnedWindows.Count > 0)
                    {
                        foreach (Window ow in mw.OwnedWindows)
                        {
                            Window owWindowImage = (Window)ow;
                        }
                    }
                }

            }

            // An unowned window centers on the screen; an owned one needs its owner shown and
            // active so the dialog appears above it.
            if (window.Owner == null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                Window owner = window.Owner;
                if (!owner.IsVisible)
                {
                    owner.Show();
                }

                if (!owner.IsActive)
                {
                    owner.Activate();
                }
            }


            // Counted before ShowDialog so handlers running while the dialog is open see it; the
            // count drops only when ShowDialog returns normally, and an exception from it is
            // swallowed with the slot still counted.
            OpenExceptionMessageCount++;
            try
            {
                // Topmost keeps the error window above other windows even when it has no owner.
                window.Topmost = true;
                window.ShowDialog();
                OpenExceptionMessageCount--;
            }
            catch
            {
                //do not handle
            }

        }

        /// <summary>
        /// Returns true when another instance is open; AllowToOpen holds the inverse.
        /// </summary>
        bool CheckForOtherOpenInstances()
        {
            AllowToOpen = !(ZaltefenWindowsEnvironment.CheckForOtherOpenInstances());
            return !AllowToOpen;
        }

        internal static bool CheckForUpdates()
        {
            #region check for update
            // The appcast feed is chosen by OS bitness, and the updater is built only once per
            // process.
            if (!UpdaterInitialized)
            {
                string url = null;
                if (ZaltefenWindowsEnvironment.Is64BitOs)
                {
                    url = "https://updates.example/ReflectorTeacher/Windows/ReflectorTeacher-64.xml";
                }
                else
                {
                    url = "https://updates.example/ReflectorTeacher/Windows/ReflectorTeacher-32.xml";
                }
                App.SparkleInstance = new Sparkle(url);
                App.UpdaterInitialized = true;
            }

            bool retVal = false;
            bool sendStats = false;
            try
            {
                NetSparkleAppCastItem update = null;
                // A config whose DidRunOnce is false marks a first run, which sends stats even
                // when no update is found.
                NetSparkleConfiguration userSettings = App.SparkleInstance.GetApplicationConfig();
                if (!userSettings.DidRunOnce)
                {
                    sendStats = true;
                }

                // When an update is required, the updater's prompt is shown and the method reports
                // true.
                if (App.SparkleInstance.IsUpdateRequired(userSettings, out update))
                {
                    App.SparkleInstance.ShowUpdateNeededUI(update);
                    retVal = true;
                    sendStats = true;
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the config or checking is logged and reported as no
                // update; sendStats keeps any value set before the throw.
                Zaltefen.Logger.P("Unable to check for update. Exception: " + ex.Message);
                retVal = false;
            }

            // Stats are sent after the check, both on a first run and when an update was found.
            if (sendStats) { SendUpdateStats(); }

            return retVal;
            #endregion
        }

        internal static string GetHelpUrl()
        {
            return App.HELPURL;
        }

        internal static ImageSource GetIcon()
        {
            if (CachedIcon == null)
            {
                CachedIcon = App.GetProductVariantImageSource("Icon.ico");
            }
            return CachedIcon;
        }

        internal static ImageSource GetProductVariantImageSource(string path)
        {
            if (String.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            // Builds a pack URI into this assembly's resources under the Reflector Teacher
            // product-variant folder; for example, Icon.ico resolves to
            // Resources/Product-Variants/Reflector Teacher/Icon.ico inside the component.
            BitmapFrame frame = BitmapFrame.Create(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Product-Variants/Reflector Teacher/" + path, UriKind.RelativeOrAbsolute));
            return frame;
        }

        private static void SendUpdateStats()
        {
            //get update url
            string updateUrl = null;
            // The stats endpoint is chosen by OS bitness, matching the appcast feed choice in
            // CheckForUpdates.
            if (ZaltefenWindowsEnvironment.Is64BitOs)
            {
                updateUrl = "https://updates.example/ReflectorTeacher/Windows/updateCheck64";
            }
            else
            {
                updateUrl = "https://updates.example/ReflectorTeacher/Windows/updateCheck32";
            }

            if (updateUrl == null)
            {
                return;
            }
            //encode updatestats
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(updateUrl));
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            // When no stats are available, the request is built but never sent.
            var stats = ZaltefenWindowsEnvironment.GetUpdateStats();
            if (stats != null)
            {
                // ContentLength is set from the UTF-8 byte count, not the string length, because
                // non-ASCII characters take more than one byte.
                string updateJson = JsonConvert.SerializeObject(stats);

                UTF8Encoding encoding = new UTF8Encoding();
                Byte[] updateBytes = encoding.GetBytes(updateJson);
                httpWebRequest.ContentLength = updateBytes.Length;

                try
                {
                    //get request stream and send the json
                    using (var requestStream = httpWebRequest.GetRequestStream())
                    {
                        requestStream.Write(updateBytes, 0, updateBytes.Length);
                    }

                    //receive the response
                    var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    // HttpWebRequest throws WebException for error statuses, which the catch logs;
                    // this branch logs 200 as success and any other non-error status with its code
                    // and description.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        ZaltefenCommonLogger.WriteLine("[UX] [Updates] Successfully sent system profile", ZaltefenCommonLogger.ZaltefenCommonLoggingLevel.VERBOSE);
                    }
                    else
                    {
                        ZaltefenCommonLogger.WriteLine("[UX] [Updates] Error sending system profile", ZaltefenCommonLogger.ZaltefenCommonLoggingLevel.SIMPLE);
                        ZaltefenCommonLogger.WriteLine("[UX] [Updates]    status code: " + httpResponse.StatusCode, ZaltefenCommonLogger.ZaltefenCommonLoggingLevel.SIMPLE);
                        ZaltefenCommonLogger.WriteLine("[UX] [Updates]    status desc: " + httpResponse.StatusDescription, ZaltefenCommonLogger.ZaltefenCommonLoggingLevel.SIMPLE);
                    }
                    // Closing the response releases the underlying connection.
                    httpResponse.Close();
                }
                catch (Exception ex)
                {
                    ZaltefenCommonLogger.WriteLine("[UX] [Updates] Exception sending system profile: " + ex.Message, ZaltefenCommonLogger.ZaltefenCommonLoggingLevel.SIMPLE);
                }
            }
        }
    }
}
