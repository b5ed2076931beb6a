/*
 * Keeps the application's settings in the Windows registry and reads them through static
 * properties. Most properties cache their value in a static field guarded by a Loaded flag. The
 * matching Check method sets that flag, reads through the combined local-machine-or-current-user
 * lookup, and falls back to the field's current value. Setters and Store methods write under the
 * current user and clear the flag, so the next get reads the registry again. BLNeedsValidated,
 * PhonedHome and the mass-deployment key skip the cache and read the registry on each access.
 * LogSettings reads every cached property, which loads all of them.
 */
using System;
using System.Reflection;

using ZaltefenWPFObjects;

namespace Reflector
{
    public class ReflectorRegistrySettings : ZaltefenWindowsRegistry
    {
        /// <summary>
        /// Returns true when the "blv" value is missing, decodes to text that does not parse as a
        /// date, or holds a stamp more than three days old. For example, a stamp written four days
        /// ago gives true and one written two days ago gives false. Nothing is cached.
        /// </summary>
        public static bool BLNeedsValidated
        {
            get
            {
                String bl = Read(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "blv");
                Zaltefen.Logger.P("[UX] blv value string was [" + bl + "]");

                if (String.IsNullOrEmpty(bl))
                {
                    return true;
                }

                // The setter writes DateTime.Now.ToString() and this TryParse reads it back, both
                // in the current culture, so the round trip depends on that culture. A parse
                // failure counts as needing validation.
                bl = ZaltefenEncryption.DecodeFromBase64(bl);
                DateTime lastUpdate;
                if (!DateTime.TryParse(bl, out lastUpdate))
                {
                    return true;
                }

                if (DateTime.Now > lastUpdate.AddDays(3))
                {
                    return true;
                }

                return false;
            }
            set
            {
                // Setting true stamps the current local time. Setting false writes an empty
                // string, which the getter reads as needing validation, so the next read returns
                // true.
                if (value == true)
                {
                    Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "blv", ZaltefenEncryption.EncodeToBase64(DateTime.Now.ToString()));
                }
                else
                {
                    Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "blv", "");
                }
            }
        }

        static bool DisableAutoUpdatesLoaded = false;
        static bool _DisableAutoUpdates = false;
        /// <summary>
        /// There is no setter, so the value comes only from the registry and is loaded once per
        /// process.
        /// </summary>
        public static bool DisableAutoUpdates
        {
            get
            {
                if (DisableAutoUpdatesLoaded == false)
                {
                    _DisableAutoUpdates = CheckDisableAutoUpdates();
                }

                return _DisableAutoUpdates;
            }
        }

        static bool LaunchAtLoginLoaded = false;
        static bool _LaunchAtLogin = false;
        /// <summary>
        /// The setter assigns the field, writes the Run entry and clears the Loaded flag. The next
        /// get therefore re-derives the value from the registry rather than keeping the assigned
        /// value.
        /// </summary>
        public static bool LaunchAtLogin
        {
            get
            {
                if (LaunchAtLoginLoaded == false)
                {
                    _LaunchAtLogin = CheckLaunchAtLogin();
                }

                return _LaunchAtLogin;
            }

            set
            {
                _LaunchAtLogin = value;
                StoreLaunchAtLogin(_LaunchAtLogin);
            }
        }

        /// <summary>
        /// Only CheckLaunchAtLogin assigns this, and only to true, when the Run entry came from the
        /// local-machine root. Once true, it stays true for the rest of the process.
        /// </summary>
        static bool _LaunchAtLoginSetInLocalMachine = false;

        /// <summary>
        /// Calls CheckLaunchAtLogin for its side effect of filling the local-machine flag. It
        /// returns that flag, not the launch setting.
        /// </summary>
        public static bool LaunchAtLoginSetInLocalMachine
        {
            get {
                if (LaunchAtLoginLoaded == false)
                {
                    _LaunchAtLogin = CheckLaunchAtLogin();
                }

                return _LaunchAtLoginSetInLocalMachine;
            }
        }

        static bool LicenseKeyLoaded = false;
        static string _LicenseKey;
        static bool LastKeyCheckTimeLoaded = false;
        static DateTime? _LastKeyCheckTime = null;
        /// <summary>
        /// The setter ignores null and empty values, so it cannot clear the key; ForceExpireLicense
        /// does that. A non-empty key is stored encrypted with a timestamp, and the cache flag is
        /// cleared.
        /// </summary>
        public static string LicenseKey
        {
            get
            {
                if (LicenseKeyLoaded == false)
                {
                    _LicenseKey = CheckLicenseKey();
                }

                return _LicenseKey;
            }
            set
            {
                if (String.IsNullOrEmpty(value) == false)
                {
                    _LicenseKey = value;
                    StoreLicenseKey(_LicenseKey);
                }
            }
        }

        /// <summary>
        /// Calls CheckLicenseKey, which sets both Loaded flags. The value returned is the field
        /// that only the setter assigns, which is null until it is set.
        /// </summary>
        public static DateTime? LastKeyCheckTime
        {
            get
            {
                if (LastKeyCheckTimeLoaded == false)
                {
                    CheckLicenseKey();
                }

                return _LastKeyCheckTime;
            }
            set
            {
                _LastKeyCheckTime = value;
            }
        }

        static bool OpenMenuAtStartupLoaded = false;
        static bool _OpenMenuAtStartup = true;
        /// <summary>
        /// Defaults to true, unlike the other startup flags, so the registry can only turn it off
        /// (see CheckOpenMenuAtStartup).
        /// </summary>
        public static bool OpenMenuAtStartup
        {
            get
            {
                if (OpenMenuAtStartupLoaded == false)
                {
                    _OpenMenuAtStartup = CheckOpenMenuAtStartup();
                }

                return _OpenMenuAtStartup;
            }
        }

        static bool ShowQuickConnectAtStartupLoaded = false;
        static bool _ShowQuickConnectAtStartup = false;
        /// <summary>
        /// Backed by the "AutoDisplayQuickConnect" value and defaults to false.
        /// </summary>
        public static bool ShowQuickConnectAtStartup
        {
            get
            {
                if (ShowQuickConnectAtStartupLoaded == false)
                {
                    _ShowQuickConnectAtStartup = CheckShowQuickConnectAtStartup();
                }

                return _ShowQuickConnectAtStartup;
            }
        }

        /// <summary>
        /// Nothing is cached. Only a value that parses as true gives true. The setter writes
        /// bool.ToString(), which is "True" or "False".
        /// </summary>
        public static bool PhonedHome
        {
            get
            {
                string phoned = Read(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "ph");
                bool _phoned = false;
                if (ZaltefenWPFExtendedFunctionality.TryParseBool(phoned, out _phoned) == false || _phoned == false)
                {
                    return false;
                }

                return _phoned;
            }
            set
            {
                Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "ph", value.ToString());
            }
        }

        static bool UseClassicRendererLoaded = false;
        static bool _UseClassicRenderer = false;
        static bool _UseClassicRendererSetInLocalMachine = false;
        /// <summary>
        /// Follows the same write-then-reload pattern as LaunchAtLogin. After a set, if the
        /// registry value is false or does not parse, the next read falls back to the assigned
        /// field.
        /// </summary>
        public static bool UseClassicRenderer
        {
            get
            {
                if (UseClassicRendererLoaded == false)
                {
                    _UseClassicRenderer = CheckUseClassicRenderer();
                }

                return _UseClassicRenderer;
            }
            set
            {
                _UseClassicRenderer = value;
                StoreUseClassicRenderer(_UseClassicRenderer);
            }
        }

        /// <summary>
        /// Calls CheckUseClassicRenderer for its side effect of filling the local-machine flag,
        /// then returns that flag.
        /// </summary>
        public static bool UseClassicRendererSetInLocalMachine
        {
            get {
                if (UseClassicRendererLoaded == false)
                {
                    _UseClassicRenderer = CheckUseClassicRenderer();
                }

                return _UseClassicRendererSetInLocalMachine;
            }
        }

        static bool UseLocalizationLoaded = false;
        static bool _UseLocalization = true;
        static bool _UseLocalizationSetInLocalMachine = false;
        public static bool UseLocalization
        {
            get
            {
                if(UseLocalizationLoaded == false)
                {
                    _UseLocalization = CheckUseLocalization();
                }

                return _UseLocalization;
            }
            set
            {
                _UseLocalization = value;
                StoreUseLocalization(_UseLocalization);
            }
        }

        /// <summary>
        /// Calls CheckUseLocalization for its side effect of filling the local-machine flag, then
        /// returns that flag.
        /// </summary>
        public static bool UseLocalizationSetInLocalMachine
        {
            get {
                if (UseLocalizationLoaded == false)
                {
                    _UseLocalization = CheckUseLocalization();
                }

                return _UseLocalizationSetInLocalMachine;
            }
        }


        /// <summary>
        /// This is the fallback for UseRoamingFolder. With no setter, only a registry value that
        /// parses as true changes it.
        /// </summary>
        const bool UseRoamingFolderDefault = false;
        static bool UseRoamingFolderLoaded = false;
        static bool _UseRoamingFolder = UseRoamingFolderDefault;
        public static bool UseRoamingFolder
        {
            get
            {
                if (UseRoamingFolderLoaded == false)
                {
                    _UseRoamingFolder = CheckUseRoamingFolder();
                }

                return _UseRoamingFolder;
            }
        }

        /// <summary>
        /// Holds the value before the first load. CheckWebViewBrowserVersion then replaces it with
        /// whatever the utility reports.
        /// </summary>
        const ZaltefenWebBrowserUtility.WebViewBrowserVersions WebViewBrowserVersionDefault = ZaltefenWebBrowserUtility.WebViewBrowserVersions.OS_DEFAULT;
        static bool WebViewBrowserVersionLoaded = false;
        static ZaltefenWebBrowserUtility.WebViewBrowserVersions _WebViewBrowserVersion = WebViewBrowserVersionDefault;
        public static ZaltefenWebBrowserUtility.WebViewBrowserVersions WebViewBrowserVersion
        {
            get
            {
                if (WebViewBrowserVersionLoaded == false)
                {
                    _WebViewBrowserVersion = CheckWebViewBrowserVersion();
                }

                return _WebViewBrowserVersion;
            }
        }

        public enum WebViewBrowserVersions : uint
        {
            UNKNOWN = 0,
            OS_DEFAULT = 1,
            IE9 = 9000,
            IE10 = 10000,
            IE11 = 11001,
        }





        /// <summary>
        /// Marks the value as loaded before reading, so the registry is read once per process. If
        /// the value fails to parse or parses as false, the current field (false) is returned, so
        /// only an explicit true enables the setting.
        /// </summary>
        private static bool CheckDisableAutoUpdates()
        {
            DisableAutoUpdatesLoaded = true;
            string disableAutoUpdates = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "DisableAutoUpdates");

            bool _disableAutoUpdates = false;
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(disableAutoUpdates, out _disableAutoUpdates) == false
                || _disableAutoUpdates == false)
            {
                return _DisableAutoUpdates;
            }

            return _disableAutoUpdates;
        }


        /// <summary>
        /// Looks up the Run entry named after the assembly name (for example "MyApp" for MyApp.exe)
        /// and notes which root supplied it. The setting counts as enabled only when the entry
        /// equals this assembly's file path, compared case-insensitively through ToUpper. An entry
        /// that points at another copy of the program reads as false.
        /// </summary>
        private static bool CheckLaunchAtLogin()
        {
            LaunchAtLoginLoaded = true;

            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            var name = thisExe.GetName().Name;

            RegistryRootKeys key = RegistryRootKeys.UNKNOWN;
            string value = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", name, out key);

            // The flag is recorded even when the value is empty or does not match, because it
            // describes where the entry was found, not whether it matched.
            if (key == RegistryRootKeys.HKEY_LOCAL_MACHINE)
            {
                _LaunchAtLoginSetInLocalMachine = true;
            }

            if (String.IsNullOrEmpty(value))
            {
                return false;
            }

            if (value.ToUpper() == thisExe.Location.ToUpper())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both Loaded flags are set first, so an empty or bad read is cached as null. It is not
        /// retried until StoreLicenseKey clears LicenseKeyLoaded.
        /// </summary>
        private static string CheckLicenseKey()
        {
            LicenseKeyLoaded = true;
            LastKeyCheckTimeLoaded = true;

            string license = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "KH");
            if (String.IsNullOrEmpty(license))
            {
                return null;
            }

            license = ZaltefenEncryption.DecryptString(license);

            // The decrypted form is "key|timestamp", as StoreLicenseKey writes it. For example,
            // "ABC-123|<stamp>" splits into ["ABC-123", "<stamp>"].
            string[] keyComponents = license.Split('|');

            // A string with no '|' gives one component, so reading index 1 throws and the catch
            // returns null. A second part that is not a date also returns null.
            try
            {
                DateTime? lastUpdate = null;
                if (ZaltefenWPFExtendedFunctionality.TryParseDateTime(keyComponents[1], out lastUpdate) == false || lastUpdate.HasValue == false)
                {
                    Zaltefen.Logger.V("[UX] [License] Bad license data stored. (Failed previous check)");
                    return null;
                }
            }
            catch (Exception e)
            {
                Zaltefen.Logger.V("[UX] [License] Bad license data stored. Exception: " + e.Message);
                return null;
            }

            // Only the text before the first '|' is the key. Any components after the timestamp
            // are ignored.
            return keyComponents[0];
        }

        /// <summary>
        /// This check works the opposite way to the others. If the value does not parse or parses
        /// as true, it returns the field (true by default), so only an explicit false turns the
        /// setting off.
        /// </summary>
        private static bool CheckOpenMenuAtStartup()
        {
            OpenMenuAtStartupLoaded = true;
            string openMenuAtStartup = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "OpenMenuAtStartup");

            bool _openMenuAtStartup = false;
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(openMenuAtStartup, out _openMenuAtStartup) == false
                || _openMenuAtStartup == true)
            {
                return _OpenMenuAtStartup;
            }

            return _openMenuAtStartup;
        }

        /// <summary>
        /// Defaults to false, so only an explicit true enables it. A false or unparseable value
        /// returns the field.
        /// </summary>
        private static bool CheckShowQuickConnectAtStartup()
        {
            ShowQuickConnectAtStartupLoaded = true;
            string openMenuAtStartup = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "AutoDisplayQuickConnect");

            bool _showQuickConnectAtStartup = false;
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(openMenuAtStartup, out _showQuickConnectAtStartup) == false
                || _showQuickConnectAtStartup == false)
            {
                return _ShowQuickConnectAtStartup;
            }

            return _showQuickConnectAtStartup;
        }

        /// <summary>
        /// Records whether the value came from the local-machine root before parsing, so the
        /// companion flag is set even when the value is false or invalid.
        /// </summary>
        private static bool CheckUseClassicRenderer()
        {
            UseClassicRendererLoaded = true;
            RegistryRootKeys rootKey = RegistryRootKeys.UNKNOWN;
            string useClassicRenderer = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "UseClassicRenderer", out rootKey);

            bool _useClassicRenderer = false;

            if (rootKey == RegistryRootKeys.HKEY_LOCAL_MACHINE)
            {
                _UseClassicRendererSetInLocalMachine = true;
            }

            if (ZaltefenWPFExtendedFunctionality.TryParseBool(useClassicRenderer, out _useClassicRenderer) == false
                || _useClassicRenderer == false)
            {
                return _UseClassicRenderer;
            }

            return _useClassicRenderer;
        }

        private static bool CheckUseLocalization()
        {
            UseLocalizationLoaded = true;
            RegistryRootKeys rootKey = RegistryRootKeys.UNKNOWN;
            string useLocalization = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "UseLocalization", out rootKey);

            if (rootKey == RegistryRootKeys.HKEY_LOCAL_MACHINE)
            {
                _UseLocalizationSetInLocalMachine = true;
            }

            bool _useLocalization = false;
            // Uses the TryParseBool overload that also takes the current field, and falls back to
            // that field when parsing fails. Unlike most checks here, a parsed false is returned
            // as is, so the registry can turn localization off.
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(useLocalization, _UseLocalization, out _useLocalization) == false)
            {
                return _UseLocalization;
            }

            return _useLocalization;
        }

        /// <summary>
        /// Follows the same true-only pattern as CheckDisableAutoUpdates, with
        /// UseRoamingFolderDefault as the fallback.
        /// </summary>
        private static bool CheckUseRoamingFolder()
        {
            UseRoamingFolderLoaded = true;
            string useAppdata = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "UseRoamingFolder");

            bool _useRoamingFolder = false;
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(useAppdata, out _useRoamingFolder) == false
                || _useRoamingFolder == false)
            {
                return _UseRoamingFolder;
            }

            return _useRoamingFolder;
        }

        /// <summary>
        /// The lookup is keyed by the manifest module's file name (for example "MyApp.exe"), the
        /// same key that StoreWebViewBrowserVersion writes under.
        /// </summary>
        private static ZaltefenWebBrowserUtility.WebViewBrowserVersions CheckWebViewBrowserVersion()
        {
            WebViewBrowserVersionLoaded = true;

            Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            var moduleName = executingAssembly.ManifestModule.Name;

            return ZaltefenWebBrowserUtility.CheckWebViewBrowserVersion(moduleName);
        }






        /// <summary>
        /// Nulls the cached key and empties "KH", so LicenseKey returns null whether or not it was
        /// already loaded. Setting BLNeedsValidated to false writes an empty stamp, so its next
        /// read is true. It also resets PhonedHome, writes an "installedHash" stamp ten days ahead
        /// of now, and empties the key held in program data.
        /// </summary>
        internal static void ForceExpireLicense()
        {
            _LicenseKey = null;
            Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "KH", "");
            BLNeedsValidated = false;
            PhonedHome = false;
            Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "installedHash", ZaltefenEncryption.EncodeToBase64(DateTime.Now.AddDays(10).ToString()));

            ZaltefenProgramData.StoreKey("");
        }

        /// <summary>
        /// Returns the raw "Key" value through the machine-or-user lookup. It does no decryption
        /// and no caching, and it does not touch the "KH" value.
        /// </summary>
        internal static string GetMassDeploymentLicenseKey()
        {
            Zaltefen.Logger.D("[UX] [License] Check if key was provided via registry entry");

            string license = Read(RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "Key");
            return license;
        }

        /// <summary>
        /// Reading each property triggers its lazy load, so calling this loads every cached
        /// setting. Each companion flag is logged right after the setting whose check fills it.
        /// </summary>
        internal static void LogSettings()
        {
            Zaltefen.Logger.V("[UX] [SETTINGS] DisableAutoUpdates                    " + DisableAutoUpdates.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] LaunchAtLogin                         " + LaunchAtLogin.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] LaunchAtLoginSetInLocalMachine        " + LaunchAtLoginSetInLocalMachine.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] OpenMenuAtStartup                     " + OpenMenuAtStartup.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] ShowQuickConnectAtStartup             " + ShowQuickConnectAtStartup.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] UseClassicRenderer                    " + UseClassicRenderer.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] UseClassicRendererSetInLocalMachine   " + UseClassicRendererSetInLocalMachine.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] UseLocalization                       " + UseLocalization.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] UseLocalizationSetInLocalMachine      " + UseLocalizationSetInLocalMachine.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] UseRoamingFolder                      " + UseRoamingFolder.ToString());
            Zaltefen.Logger.V("[UX] [SETTINGS] WebViewBrowserVersion                 " + WebViewBrowserVersion.ToString());
        }

        /// <summary>
        /// Enabling writes this assembly's full path under the current user's Run key. Disabling
        /// writes an empty string instead of deleting the entry, and CheckLaunchAtLogin reads an
        /// empty entry as false. Clearing the flag makes the next get check again.
        /// </summary>
        private static void StoreLaunchAtLogin(bool launchAtLogin)
        {
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                var name = thisExe.GetName().Name;

                string launchValue = String.Empty;
                if (launchAtLogin)
                {
                    launchValue = thisExe.Location;
                }

                Write(RegistryRootKeys.HKEY_CURRENT_USER, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", name, launchValue);
                LaunchAtLoginLoaded = false;
        }

        /// <summary>
        /// Clears the Loaded flag after storing, so the next WebViewBrowserVersion read asks the
        /// utility again.
        /// </summary>
        internal static void StoreWebViewBrowserVersion(ZaltefenWebBrowserUtility.WebViewBrowserVersions browserVersion)
        {
            Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            var moduleName = executingAssembly.ManifestModule.Name;

            ZaltefenWebBrowserUtility.StoreWebViewBrowserVersion(moduleName, browserVersion);
            WebViewBrowserVersionLoaded = false;
        }

        /// <summary>
        /// Joins the key and the current UTC time, converted by ConvertDateTimeToString, with '|'
        /// and then encrypts the result. CheckLicenseKey requires that second part to parse as a
        /// date.
        /// </summary>
        private static void StoreLicenseKey(string license)
        {
            Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "KH", ZaltefenEncryption.EncryptString(license + "|" + ZaltefenConversion.ConvertDateTimeToString(DateTime.UtcNow)));
            LicenseKeyLoaded = false;
        }

        /// <summary>
        /// Writes "True" or "False" under the current user, then clears the flag so the next read
        /// goes through the machine-or-user lookup again.
        /// </summary>
        private static void StoreUseClassicRenderer(bool useClassicRenderer)
        {
            string useClassicRendererStr = useClassicRenderer.ToString();
            Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "UseClassicRenderer", useClassicRendererStr);
            UseClassicRendererLoaded = false;
        }

        /// <summary>
        /// Follows the same pattern as StoreUseClassicRenderer. The next read goes through
        /// CheckUseLocalization, which can also refresh the local-machine flag.
        /// </summary>
        private static void StoreUseLocalization(bool useLocalization)
        {
            string useLocalizationStr = useLocalization.ToString();
            Write(RegistryRootKeys.HKEY_CURRENT_USER, "Software\\Zaltefen\\Reflector Teacher", "UseLocalization", useLocalizationStr);
            UseLocalizationLoaded = false;
        }
    }
}
