/*
 * Gathers small helpers for the app: a settings class whose static properties each read one
 * appSettings key on first access and cache it, a row type for the pre-cache statistics grid, and
 * a one-way converter that turns a byte count into a readable size. Each setting pairs a loaded
 * flag with a value field. The getter checks the flag, loads the value through the base helpers,
 * sets the flag and returns the cached value, so edits to the config file take effect only after a
 * restart.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Windows.Data;

namespace Reflector
{
    #region Configuration Settings
    public class ReflectorConfigSettings : ZaltefenWPFObjects.ZaltefenConfigSettings
    {
        #region Properties
        // User-visible web-based url to the ClassHub space, for viewing the ClassHub portal.
        public static string ClassHubPortalUrl
        {
            get
            {
                // The flag, not a null check, marks the value as loaded, so whatever the helper
                // returns for a missing key is cached too and never looked up again.
                if (!_ClassHubPortalUrlLoaded)
                {
                    // Unlike the other settings, this calls the base helper with AppSettings
                    // directly instead of going through a private wrapper.
                    _ClassHubPortalUrl = GetConfigValueAsString(ConfigurationManager.AppSettings, "ClassHubPortalUrl");
                    _ClassHubPortalUrlLoaded = true;
                }
                return _ClassHubPortalUrl;
            }
        }
        private static bool _ClassHubPortalUrlLoaded = false;
        private static string _ClassHubPortalUrl = null;

        // The timer interval.
        public static double DebugTimerInterval
        {
            get
            {
                if (!_DebugTimerIntervalLoaded)
                {
                    // The NaN initializer is never returned: the first read replaces it with
                    // whatever the base helper yields for this key.
                    _DebugTimerInterval = GetConfigValueAsDouble("DebugTimerInterval");
                    _DebugTimerIntervalLoaded = true;
                }
                return _DebugTimerInterval;
            }
        }
        private static bool _DebugTimerIntervalLoaded = false;
        private static double _DebugTimerInterval = double.NaN;

        // Enable or disable the debug timer.
        public static bool EnableDebugTimer
        {
            get
            {
                if (!_EnableDebugTimerLoaded)
                {
                    // Bool settings go through the private GetConfigValueAsBool wrapper, which
                    // supplies the fallback value.
                    _EnableDebugTimer = GetConfigValueAsBool("EnableDebugTimer");
                    _EnableDebugTimerLoaded = true;
                }
                return _EnableDebugTimer;
            }
        }
        private static bool _EnableDebugTimerLoaded = false;
        private static bool _EnableDebugTimer = false;

        // Enable or disable the logging of each individual frame.
        public static bool EnableDecodedFrameLogging
        {
            get
            {
                if (!_EnableDecodedFrameLoggingLoaded)
                {
                    _EnableDecodedFrameLogging = GetConfigValueAsBool("EnableDecodedFrameLogging");
                    _EnableDecodedFrameLoggingLoaded = true;
                }
                return _EnableDecodedFrameLogging;
            }
        }
        private static bool _EnableDecodedFrameLoggingLoaded = false;
        private static bool _EnableDecodedFrameLogging = false;

        // Whether to show the console (embedded Chrome dev tools) in the web login window.
        public static bool EnableWebWindowConsole
        {
            get
            {
                if (!_EnableWebWindowConsoleLoaded)
                {
                    _EnableWebWindowConsole = GetConfigValueAsBool("EnableWebWindowConsole");
                    _EnableWebWindowConsoleLoaded = true;
                }
                return _EnableWebWindowConsole;
            }
        }
        private static bool _EnableWebWindowConsoleLoaded = false;
        private static bool _EnableWebWindowConsole = false;

        // Whether to hide scrollbars in the web login window.
        public static bool EnableWebWindowHideScrollbars
        {
            get
            {
                if (!_EnableWebWindowHideScrollbarsLoaded)
                {
                    _EnableWebWindowHideScrollbars = GetConfigValueAsBool("EnableWebWindowHideScrollbars");
                    _EnableWebWindowHideScrollbarsLoaded = true;
                }
                return _EnableWebWindowHideScrollbars;
            }
        }
        private static bool _EnableWebWindowHideScrollbarsLoaded = false;
        private static bool _EnableWebWindowHideScrollbars = false;

        // The string identifying the version of the ClassHub portal web pages to use.
        public static string LocationCode
        {
            get
            {
                if (!_LocationCodeLoaded)
                {
                    // As with DebugTimerInterval, the "en-US" initializer is overwritten on the
                    // first read, so callers never see it.
                    _LocationCode = GetConfigValueAsString("LocationCode");
                    _LocationCodeLoaded = true;
                }
                return _LocationCode;
            }
        }
        private static bool _LocationCodeLoaded = false;
        private static string _LocationCode = "en-US";

        // Log program startup.
        public static bool LogStartup
        {
            get
            {
                if (!_LogStartupLoaded)
                {
                    _LogStartup = GetConfigValueAsBool("LogStartup");
                    _LogStartupLoaded = true;
                }
                return _LogStartup;
            }
        }
        private static bool _LogStartupLoaded = false;
        private static bool _LogStartup = false;

        // Log all call to and from the web-based application.
        public static bool LogWebAppCalls
        {
            get
            {
                if (!_LogWebAppCallsLoaded)
                {
                    _LogWebAppCalls = GetConfigValueAsBool("LogWebAppCalls");
                    _LogWebAppCallsLoaded = true;
                }
                return _LogWebAppCalls;
            }
        }
        private static bool _LogWebAppCallsLoaded = false;
        private static bool _LogWebAppCalls = false;

        // Whether or not to show the debug menu options.
        public static bool ShowDebugMenuOptions
        {
            get
            {
                if (!_ShowDebugMenuOptionsLoaded)
                {
                    _ShowDebugMenuOptions = GetConfigValueAsBool("ShowDebugMenuOptions");
                    _ShowDebugMenuOptionsLoaded = true;
                }
                return _ShowDebugMenuOptions;
            }
        }
        private static bool _ShowDebugMenuOptionsLoaded = false;
        private static bool _ShowDebugMenuOptions = false;
        #endregion

        #region Private Methods
        private static bool GetConfigValueAsBool(string key)
        {
            // Passes false to the base helper as the default value for every bool setting.
            return ZaltefenWPFObjects.ZaltefenConfigSettings.GetConfigValueAsBool(ConfigurationManager.AppSettings, key, false);
        }

        private static double GetConfigValueAsDouble(string key)
        {
            return ZaltefenWPFObjects.ZaltefenConfigSettings.GetConfigValueAsDouble(ConfigurationManager.AppSettings, key);
        }

        private static string GetConfigValueAsString(string key)
        {
            return ZaltefenWPFObjects.ZaltefenConfigSettings.GetConfigValueAsString(ConfigurationManager.AppSettings, key);
        }
        #endregion
    }
    #endregion Configuration Settings
    
    #region Pre-Cache Client
    /// <summary>
    /// One row of the debug statistics grid, which DebugWindow fills from the per-client status
    /// dictionaries.
    /// </summary>
    public class PreCacheClient
    {
        public int ClientId { get; set; }
        public int InboundCount { get; set; }
        public int InboundSize { get; set; }
        public int PreCacheCount { get; set; }
        public int PreCacheSize { get; set; }
        public int DiskCacheCount { get; set; }
        public int DiskCacheSize { get; set; }
        /// <summary>
        /// Sums only the three size fields; the counts are not included.
        /// </summary>
        public int TotalSize { get { return InboundSize + PreCacheSize + DiskCacheSize; } }
    }
    #endregion

    [ValueConversion(sourceType: typeof(int), targetType: typeof(string))]
    public class ByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding source must be a boxed int; any other type makes this cast throw.
            int byteValue = (int)value;

            if (byteValue == 0)
            {
                // Zero gets its own label instead of "0.00 B".
                return "Zero KB";
            }

            int divisions = 0;

            double size = byteValue;

            // Divides by 1024 while the value is above 1000, so the shown number stays under four
            // digits. For example, 1500 becomes 1.46484375 after one step and reads as KB, while
            // exactly 1000 takes no step and reads as bytes. Negative values never enter the loop.
            while (size > 1000)
            {
                size = size / 1024;
                divisions++;
            }

            // The "N" format follows the supplied culture, so 1.4648 shows as "1.46" in en-US and
            // as "1,46" in de-DE.
            string sizeString = size.ToString("N", culture);

            string multipleString = "?";

            // The division count picks the unit: with 1500 the count is 1, giving "1.46 KB".
            switch (divisions)
            {
                case 0:
                    multipleString = "B";
                    break;
                case 1:
                    multipleString = "KB";
                    break;
                case 2:
                    multipleString = "MB";
                    break;
                case 3:
                    multipleString = "GB";
                    break;
                case 4:
                    multipleString = "TB";
                    break;
                case 5:
                    multipleString = "PB";
                    break;
            }

            return sizeString + " " + multipleString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one way; values edited in the target are not converted back.
            return null;
        }
    }
}
