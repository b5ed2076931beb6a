/*
 * Holds the application's persistent settings as static fields behind properties that load on
 * first read, and moves them to and from a string key-value store through
 * MainWindow.GetKVStoreValue and MainWindow.SetValueInKVStore. The first read of any property
 * calls LoadSettings. LoadSettings does nothing until MainWindow.ServerWrapper exists and only
 * then sets SettingsLoaded, so reads before that see the field defaults and keep retrying.
 * LoadSettings turns stored text back into bools, numbers, enums and a table of remembered devices
 * kept in numbered slots, and SaveSettings writes each value in the text form that LoadSettings
 * matches. Changes made through AddRememberedDevice or the setters reach the store only on the
 * next SaveSettings.
 */
using Zaltefen;
using RFServerWrapper;
using ZaltefenWPFObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Reflector
{
    /// <summary>
    /// Every member is static, so the whole process shares one set of values. The SettingsLoaded
    /// flag that every getter tests is not declared in this class and comes from the
    /// ZaltefenSettings base. Callers may read any property at any time, but values only reflect
    /// the store once LoadSettings has run with a server wrapper present.
    /// </summary>
    public class ReflectorSettings : ZaltefenSettings
    {
        #region Constants

        /// <summary>
        /// Upper bound on the slots LoadSettings scans, RD0 through RD1023. SaveSettings writes one
        /// slot per dictionary entry with no such limit, so entries past the 1024th are written to
        /// the store but never read back on the next load.
        /// </summary>
        private const int MAXREMEMBEREDDEVICES = 1024;
        /// <summary>
        /// Prefix of every remembered-device key. The slot index and a field suffix are appended to
        /// it, so slot 3 keeps its identifier under RD3_Id, its name under RD3_Name and its scaling
        /// under RD3_Scaling.
        /// </summary>
        private const string REMEMBEREDDEVICEKEYBASE = "RD";

        #endregion

        #region Public Enums

        /// <summary>
        /// Recording output quality. SaveSettings stores the member name with the
        /// RFRecorderOutputVideoQuality prefix removed and upper-cased, so VeryHigh is written as
        /// VERYHIGH, and LoadSettings matches those words. The numbers 1 to 5 are therefore not
        /// what is persisted, and renaming a member changes the stored text.
        /// </summary>
        public enum RFRecorderOutputVideoQuality
        {
            RFRecorderOutputVideoQualityVeryLow = 1,
            RFRecorderOutputVideoQualityLow = 2,
            RFRecorderOutputVideoQualityMedium = 3,
            RFRecorderOutputVideoQualityHigh = 4,
            RFRecorderOutputVideoQualityVeryHigh = 5
        }

        /// <summary>
        /// Recording frame rate, persisted as the member name with RFRecording removed and
        /// upper-cased; RFRecordingSixtyFramesPerSecond is stored as SIXTYFRAMESPERSECOND. The
        /// field below starts at ThirtyFramesPerSecond, which is also value 0.
        /// </summary>
        public enum RFRecordingFrameRate
        {
            RFRecordingThirtyFramesPerSecond = 0,
            RFRecordingFifteenFramesPerSecond = 1,
            RFRecordingTwentyFourFramesPerSecond = 2,
            RFRecordingTwentyNinePointNineSevenFramesPerSecond = 3,
            RFRecordingSixtyFramesPerSecond = 4
        }

        /// <summary>
        /// Recording mode. The members are not declared in numeric order. SaveSettings strips the
        /// RFRecordingMode prefix from the name and stores words such as BESTFORAPPSTORE, so
        /// reordering or renumbering the members does not change stored data, but renaming one
        /// does.
        /// </summary>
        public enum RFRecordingMode
        {
            RFRecordingModeBestForSingleDevice = 2,
            RFRecordingModeAllConnectedDevices = 0,
            RFRecordingModeBestForAppStore = 1,
        }

        /// <summary>
        /// Recording resolution, persisted as the member name with RFRecording removed and
        /// upper-cased; RFRecordingTenEightyP becomes TENEIGHTYP. Several members share a number,
        /// as noted below.
        /// </summary>
        public enum RFRecordingResolution
        {
            RFRecordingTenEightyP = 1,
            RFRecordingFourK = 0,
            RFRecordingSevenTwentyP = 2,
            RFRecordingFourEightyP = 3,
            RFRecordingAutomatic = 4,
            RFRecordingiPhone4s = 5,
            /// <summary>
            /// iPhone5s, iPhone5c and iPodTouch all have the value 6, so at run time they are one
            /// value. Enum.ToString for 6 yields one of the three names, and SaveSettings may write
            /// IPHONE5S, IPHONE5C or IPODTOUCH. LoadSettings maps all three back to 6, so the round
            /// trip holds whichever name is written.
            /// </summary>
            RFRecordingiPhone5s = 6,
            RFRecordingiPhone5c = 6,
            RFRecordingiPodTouch = 6,
            RFRecordingiPhone6 = 7,
            RFRecordingiPhone6Plus = 8,
            RFRecordingiPad = 9
        }

        #endregion 

        #region Public Properties

        /// <summary>
        /// Every setting below has the same shape: a private static field that holds the built-in
        /// default, and a property whose getter first calls LoadSettings while SettingsLoaded is
        /// false. The setter only assigns the field. It neither marks the value as loaded nor saves
        /// it. A value assigned before the first successful load is replaced by the stored value
        /// when a later read triggers LoadSettings, if the store holds a usable one.
        /// </summary>
        private static bool _AllowReflectorRemoteDiscovery = true;
        public static bool AllowReflectorRemoteDiscovery
        {
            get
            {
                if (!SettingsLoaded)
                {
                    // When MainWindow.ServerWrapper is still null, LoadSettings returns without
                    // setting SettingsLoaded. This read then returns the current field value, and
                    // the next read of any property tries the load again.
                    LoadSettings();
                }
                return _AllowReflectorRemoteDiscovery;
            }
            set
            {
                _AllowReflectorRemoteDiscovery = value;
            }
        }

        /// <summary>
        /// Companion flag for the setting above. Nothing in this class reads or assigns any of the
        /// ValueChanged flags; each starts false. Not every setting has one:
        /// LastRecordingInputDevice, LastWebcamDevice, RecordingBackground, the four Recording enum
        /// settings and VoiceOverVolume have none.
        /// </summary>
        public static bool AllowReflectorRemoteDiscoveryValueChanged = false;


        /// <summary>
        /// Boolean settings are written with bool.ToString, giving True or False, and read back
        /// through ZaltefenWPFExtendedFunctionality.TryParseBool. Stored text that the parser
        /// rejects leaves the field as it was, so a missing key keeps the default shown here.
        /// </summary>
        private static bool _AllowReflectorStudentDiscovery = true;
        public static bool AllowReflectorStudentDiscovery
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _AllowReflectorStudentDiscovery;
            }
            set
            {
                _AllowReflectorStudentDiscovery = value;
            }
        }

        public static bool AllowReflectorStudentDiscoveryValueChanged = false;


        /// <summary>
        /// Starts true, so a store without an AlwaysOnTop key leaves the setting on after a load.
        /// </summary>
        private static bool _AlwaysOnTop = true;
        public static bool AlwaysOnTop
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _AlwaysOnTop;
            }
            set
            {
                _AlwaysOnTop = value;
            }
        }

        public static bool AlwaysOnTopValueChanged = false;


        /// <summary>
        /// Starts as the machine name. LoadSettings replaces it only when the store returns a
        /// non-null string, so a stored empty string does become the name, while an absent key
        /// keeps the machine name. SaveSettings writes the text unchanged.
        /// </summary>
        private static string _BroadcastName = Environment.MachineName;
        public static string BroadcastName
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _BroadcastName;
            }
            set
            {
                _BroadcastName = value;
            }
        }

        public static bool BroadcastNameValueChanged = false;


        /// <summary>
        /// Zero is the default. LoadSettings keeps the current value unless TryParseInt succeeds on
        /// the stored text. SaveSettings writes int.ToString of the value under the
        /// CustomBaseAudioPort key.
        /// </summary>
        private static int _CustomeBaseAudioPort = 0;
        public static int CustomBaseAudioPort
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _CustomeBaseAudioPort;
            }
            set
            {
                _CustomeBaseAudioPort = value;
            }
        }

        public static bool CustomBaseAudioPortValueChanged = false;


        /// <summary>
        /// Persisted as one of the fixed words in the SaveSettings table, such as HIRES, 720P or
        /// 4K, not as the enum name. LoadSettings maps those words back and also accepts MANUAL and
        /// DEFAULT, both of which set DefaultResolution. Any other word is ignored.
        /// </summary>
        private static RFServerWrapperOptimizeMode _DefaultResolution = RFServerWrapperOptimizeMode.DefaultResolution;
        public static RFServerWrapperOptimizeMode DefaultResolution
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _DefaultResolution;
            }
            set
            {
                _DefaultResolution = value;
            }
        }

        public static bool DefaultResolutionValueChanged = false;


        /// <summary>
        /// Stored as the upper-cased Scalings name: ACTUALSIZE, STRETCHTOFIT or HALFSIZE. Any other
        /// stored word leaves the current value. GetDefaultScaling reads this field directly,
        /// without the load this getter performs.
        /// </summary>
        private static DeviceScaling.Scalings _DefaultScale = DeviceScaling.Scalings.StretchToFit;
        public static DeviceScaling.Scalings DefaultScale
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _DefaultScale;
            }
            set
            {
                _DefaultScale = value;
            }
        }

        public static bool DefaultScaleValueChanged = false;


        /// <summary>
        /// DisableAirPlay, DisableChromecast and DisableMiracast each start false and are read and
        /// written under their own keys, independently of one another.
        /// </summary>
        private static bool _DisableAirPlay = false;
        public static bool DisableAirPlay
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _DisableAirPlay;
            }
            set
            {
                _DisableAirPlay = value;
            }
        }

        public static bool DisableAirPlayValueChanged = false;


        private static bool _DisableChromecast = false;
        public static bool DisableChromecast
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _DisableChromecast;
            }
            set
            {
                _DisableChromecast = value;
            }
        }

        public static bool DisableChromecastValueChanged = false;


        private static bool _DisableMiracast = false;
        public static bool DisableMiracast
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _DisableMiracast;
            }
            set
            {
                _DisableMiracast = value;
            }
        }

        public static bool DisableMiracastValueChanged = false;


        /// <summary>
        /// Starts false. Loaded and saved like the other boolean settings, under the
        /// DisplayFullscreen key.
        /// </summary>
        private static bool _DisplayFullscreen = false;
        public static bool DisplayFullscreen
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _DisplayFullscreen;
            }
            set
            {
                _DisplayFullscreen = value;
            }
        }

        public static bool DisplayFullscreenValueChanged = false;


        /// <summary>
        /// Starts false. Stored as True or False under the DontRemindProjectTo key.
        /// </summary>
        private static bool _DontRemindProjectTo = false;
        public static bool DontRemindProjectTo
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _DontRemindProjectTo;
            }
            set
            {
                _DontRemindProjectTo = value;
            }
        }

        public static bool DontRemindProjectToValueChanged = false;


        /// <summary>
        /// Starts as the text #000000. LoadSettings accepts any non-null stored string without
        /// checking its format, and RecordingBackground is handled the same way.
        /// </summary>
        private static string _FullscreenBackground = "#000000";
        public static string FullscreenBackground
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _FullscreenBackground;
            }
            set
            {
                _FullscreenBackground = value;
            }
        }

        public static bool FullscreenBackgroundValueChanged = false;


        /// <summary>
        /// Null until a value is assigned. It is loaded with ??, so an absent key keeps the current
        /// value. SaveSettings passes the value to SetValueInKVStore even when it is null.
        /// LastWebcamDevice below is handled the same way.
        /// </summary>
        private static string _LastRecordingInputDevice = null;
        public static string LastRecordingInputDevice
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _LastRecordingInputDevice;
            }
            set
            {
                _LastRecordingInputDevice = value;
            }
        }


        private static string _LastWebcamDevice = null;
        public static string LastWebcamDevice
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _LastWebcamDevice;
            }
            set
            {
                _LastWebcamDevice = value;
            }
        }


        /// <summary>
        /// Persisted as one letter: V for Verbose, D for Debug, and P for any other level.
        /// LoadSettings upper-cases the text, so v, d and p are accepted too, and it ignores
        /// anything else. A level other than these three therefore comes back as Production after a
        /// save and reload.
        /// </summary>
        private static LogLevel _LoggingLevel = LogLevel.Production;
        public static LogLevel LoggingLevel
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _LoggingLevel;
            }
            set
            {
                _LoggingLevel = value;
            }
        }

        public static bool LoggingLevelValueChanged = false;


        /// <summary>
        /// Persisted as CONNECTANDSHOW, CONNECTANDHIDE or PROMPT, where CONNECTANDHIDE stands for
        /// ConnectAndHideIfNotPreviouslyApproved. SaveSettings writes PROMPT for every value other
        /// than the first two, so any further member of the wrapper enum reloads as
        /// PromptUserIfNecessary.
        /// </summary>
        private static RFServerWrapperDeviceStartupVisibility _OnConnection = RFServerWrapperDeviceStartupVisibility.PromptUserIfNecessary;
        public static RFServerWrapperDeviceStartupVisibility OnConnection
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _OnConnection;
            }
            set
            {
                _OnConnection = value;
            }
        }

        public static bool OnConnectionValueChanged = false;


        /// <summary>
        /// Kept as plain text in memory. SaveSettings passes it through
        /// ZaltefenEncryption.EncryptString and LoadSettings through DecryptString, both with the
        /// extra true argument on the store call. Unlike most settings, the field is assigned from
        /// the decrypt result even when the key is absent.
        /// </summary>
        private static string _Password = null;
        public static string Password
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }

        public static bool PasswordValueChanged = false;


        /// <summary>
        /// Starts as #000000. It is loaded with ?? from the RecordingBackground key and written
        /// back as is.
        /// </summary>
        private static string _RecordingBackground = "#000000";
        public static string RecordingBackground
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _RecordingBackground;
            }
            set
            {
                _RecordingBackground = value;
            }
        }


        /// <summary>
        /// Persisted as the frame-rate word, for example FIFTEENFRAMESPERSECOND. Unmatched text
        /// keeps the current value.
        /// </summary>
        private static RFRecordingFrameRate _RecordingFrameRate = RFRecordingFrameRate.RFRecordingThirtyFramesPerSecond;
        public static RFRecordingFrameRate RecordingFrameRate
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _RecordingFrameRate;
            }
            set
            {
                _RecordingFrameRate = value;
            }
        }


        /// <summary>
        /// Starts as BestForSingleDevice, which has the value 2. It is stored as
        /// BESTFORSINGLEDEVICE.
        /// </summary>
        private static RFRecordingMode _RecordingMode = RFRecordingMode.RFRecordingModeBestForSingleDevice;
        public static RFRecordingMode RecordingMode
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _RecordingMode;
            }
            set
            {
                _RecordingMode = value;
            }
        }


        /// <summary>
        /// Starts as High, which has the value 4. It is stored as HIGH.
        /// </summary>
        private static RFRecorderOutputVideoQuality _RecordingQuality = RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityHigh;
        public static RFRecorderOutputVideoQuality RecordingQuality
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _RecordingQuality;
            }
            set
            {
                _RecordingQuality = value;
            }
        }


        /// <summary>
        /// Starts as Automatic and is stored as AUTOMATIC. Unmatched stored text keeps the current
        /// value.
        /// </summary>
        private static RFRecordingResolution _RecordingResolution = RFRecordingResolution.RFRecordingAutomatic;
        public static RFRecordingResolution RecordingResolution
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _RecordingResolution;
            }
            set
            {
                _RecordingResolution = value;
            }
        }


        /// <summary>
        /// Remembered devices keyed by device Id. It stays null until LoadSettings or
        /// AddRememberedDevice creates it. LoadSettings replaces it with a new dictionary on every
        /// full run, which drops entries added but not yet saved. No property exposes it: access
        /// goes through AddRememberedDevice, GetRememberedDeviceWithDeviceId,
        /// ClearRememberedDevices and SaveSettings.
        /// </summary>
        private static Dictionary<string, Device> _RememberedDevices = null;


        /// <summary>
        /// Persisted as NONE, STRING or ONSCREEN, with ONSCREEN standing for KeypadPassword.
        /// SaveSettings writes NONE for any member other than StringPassword and KeypadPassword.
        /// </summary>
        private static RFServerWrapperPasswordMode _Security = RFServerWrapperPasswordMode.NoPassword;
        public static RFServerWrapperPasswordMode Security
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _Security;
            }
            set
            {
                _Security = value;
            }
        }

        public static bool SecurityValueChanged = false;


        /// <summary>
        /// Saved with plain ToString, so the text is mixed case, such as OnHover. LoadSettings
        /// upper-cases before matching OFF, ALWAYS and ONHOVER, so the round trip still works.
        /// </summary>
        private static DeviceWindow.ShowClientNameOptions _ShowClientName = DeviceWindow.ShowClientNameOptions.Always;
        public static DeviceWindow.ShowClientNameOptions ShowClientName
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _ShowClientName;
            }
            set
            {
                _ShowClientName = value;
            }
        }

        public static bool ShowClientNameValueChanged = false;


        /// <summary>
        /// Starts true. Stored as True or False under the ShowFrame key.
        /// </summary>
        private static bool _ShowFrame = true;
        public static bool ShowFrame
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _ShowFrame;
            }
            set
            {
                _ShowFrame = value;
            }
        }

        public static bool ShowFrameValueChanged = false;


        /// <summary>
        /// Starts false. Stored as True or False under its own key.
        /// </summary>
        private static bool _ShowQuickConnectWindowOnStartup = false;
        public static bool ShowQuickConnectWindowOnStartup
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _ShowQuickConnectWindowOnStartup;
            }
            set
            {
                _ShowQuickConnectWindowOnStartup = value;
            }
        }

        public static bool ShowQuickConnectWindowOnStartupValueChanged = false;


        /// <summary>
        /// Starts true. LoadSettings reads it with an explicit false flag and parses it only when
        /// the store returns non-null. SaveSettings writes it with the two-argument call.
        /// </summary>
        private static bool _UseDesktopBackground = true;
        public static bool UseDesktopBackground
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _UseDesktopBackground;
            }
            set
            {
                _UseDesktopBackground = value;
            }
        }

        public static bool UseDesktopBackgroundValueChanged = false;


        /// <summary>
        /// Read and written with the true flag, unlike the other top-level boolean settings, which
        /// use the plain call.
        /// </summary>
        private static bool _UseSpecificNetworkInterfaces = false;
        public static bool UseSpecificNetworkInterfaces
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _UseSpecificNetworkInterfaces;
            }
            set
            {
                _UseSpecificNetworkInterfaces = value;
            }
        }

        public static bool UseSpecificNetworkInterfacesValueChanged = false;


        /// <summary>
        /// Starts true. Loaded and saved as a boolean under the UseSystemName key.
        /// </summary>
        private static bool _UseSystemName = true;
        public static bool UseSystemName
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _UseSystemName;
            }
            set
            {
                _UseSystemName = value;
            }
        }

        public static bool UseSystemNameValueChanged = false;


        /// <summary>
        /// Starts at 0.5. LoadSettings assigns whatever number TryParseDouble returns from the
        /// stored text, with no fallback argument and no clamping.
        /// </summary>
        private static double _VoiceOverVolume = 0.5;
        public static double VoiceOverVolume
        {
            get
            {
                if (!SettingsLoaded)
                {
                    LoadSettings();
                }
                return _VoiceOverVolume;
            }
            set
            {
                _VoiceOverVolume = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts or replaces the entry for device.Id in memory only; nothing is saved until
        /// SaveSettings runs. A null device, or one whose Id is null or empty, is ignored. It does
        /// not trigger LoadSettings, so an entry added before the first load is lost when
        /// LoadSettings later builds a new dictionary.
        /// </summary>
        public static void AddRememberedDevice(Device device)
        {
            if (device == null || string.IsNullOrEmpty(device.Id))
            {
                return;
            }
            if (_RememberedDevices == null)
            {
                _RememberedDevices = new Dictionary<string, Device>();
            }
            // Removing the old entry before Add turns this into a replace, because Dictionary.Add
            // would throw ArgumentException for a key that is already present.
            Device existing = null;
            if (_RememberedDevices.ContainsKey(device.Id))
            {
                existing = _RememberedDevices[device.Id];
            }
            if (existing != null)
            {
                _RememberedDevices.Remove(existing.Id);
            }
            _RememberedDevices.Add(device.Id, device);
        }


        /// <summary>
        /// Empties the table and saves at once. SaveSettings then writes no device slots and blanks
        /// RD0_Id, so the next load finds none. The same save also writes every other setting. When
        /// the table was never created, the method returns without saving.
        /// </summary>
        public static void ClearRememberedDevices()
        {
            if (_RememberedDevices == null)
            {
                return;
            }
            _RememberedDevices.Clear();
            SaveSettings();
        }


        /// <summary>
        /// Returns the field directly, skipping the load that the DefaultScale getter performs.
        /// Before the first load it gives StretchToFit, or whatever a setter assigned.
        /// </summary>
        internal static DeviceScaling.Scalings GetDefaultScaling()
        {
            return _DefaultScale;
        }


        /// <summary>
        /// Uses an exact key lookup with the dictionary's default string comparison, which is
        /// case-sensitive. It returns null for a null or empty id, a missing or empty table, or an
        /// id with no entry. It does not load settings first.
        /// </summary>
        public static Device GetRememberedDeviceWithDeviceId(string id)
        {
            if (_RememberedDevices == null || _RememberedDevices.Count < 1 || string.IsNullOrEmpty(id))
            {
                return null;
            }

            Device result = null;
            if (_RememberedDevices.ContainsKey(id))
            {
                result = _RememberedDevices[id];
            }

            return result;
        }


        /// <summary>
        /// Reads every setting from the store and overwrites the fields. A key that is absent, or
        /// holds unrecognised text, leaves that field's current value, except Password, which
        /// always takes the decrypt result. Text matches ignore case because each value is
        /// upper-cased before its switch. Calling this again re-reads everything, discards unsaved
        /// in-memory changes and builds a new device table.
        /// </summary>
        public static void LoadSettings()
        {
            // Without the server wrapper nothing is read and SettingsLoaded stays false. This
            // return comes before the device table is touched, so an existing in-memory table
            // survives the call.
            if (MainWindow.ServerWrapper == null)
            {
                return;
            }

            // Scratch values shared by every parse below. Each parsed value is copied to its field
            // only when the matching TryParse call reports success.
            bool boolResult = false;
            double doubleResult = double.NaN;
            int intResult = 0;
            string result = null;

            result = MainWindow.GetKVStoreValue("AllowReflectorStudentDiscovery");
            // TryParseBool also receives the field's current value as an argument. The field
            // changes only when the call returns true.
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _AllowReflectorStudentDiscovery, out boolResult))
            {
                _AllowReflectorStudentDiscovery = boolResult;
            }

            result = MainWindow.GetKVStoreValue("AllowReflectorRemoteDiscovery");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _AllowReflectorRemoteDiscovery, out boolResult))
            {
                _AllowReflectorRemoteDiscovery = boolResult;
            }

            result = MainWindow.GetKVStoreValue("AlwaysOnTop");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _AlwaysOnTop, out boolResult))
            {
                _AlwaysOnTop = boolResult;
            }

            result = MainWindow.GetKVStoreValue("BroadcastName");
            // ?? keeps the current name when the key is missing. A stored empty string is still
            // assigned.
            _BroadcastName = result ?? _BroadcastName;

            result = MainWindow.GetKVStoreValue("CustomBaseAudioPort");
            // The port is replaced only when the stored text parses as an int. A missing key or
            // non-numeric text keeps the current value.
            if (ZaltefenWPFExtendedFunctionality.TryParseInt(result, _CustomeBaseAudioPort, out intResult))
            {
                _CustomeBaseAudioPort = intResult;
            }

            result = MainWindow.GetKVStoreValue("DefaultResolution");
            if (!string.IsNullOrEmpty(result))
            {
                // The word is upper-cased before the switch, so stored 720p becomes 720P and
                // selects RFServerWrapperOptimize720p. Any word not listed falls through every
                // case and leaves the current value.
                result = result.ToUpper();
                switch (result)
                {
                    case "HIRES":
                        _DefaultResolution = RFServerWrapperOptimizeMode.HiRes;
                        break;
                    case "IPAD2":
                        _DefaultResolution = RFServerWrapperOptimizeMode.iPad2;
                        break;
                    case "IPHONE4":
                        _DefaultResolution = RFServerWrapperOptimizeMode.iPhone4;
                        break;
                    case "IPHONE5":
                        _DefaultResolution = RFServerWrapperOptimizeMode.iPhone5;
                        break;
                    case "IPHONE6":
                        _DefaultResolution = RFServerWrapperOptimizeMode.iPhone6;
                        break;
                    case "IPHONE6PLUS":
                        _DefaultResolution = RFServerWrapperOptimizeMode.iPhone6Plus;
                        break;
                    case "IPHONEX":
                        _DefaultResolution = RFServerWrapperOptimizeMode.iPhoneX;
                        break;
                    case "4K":
                        _DefaultResolution = RFServerWrapperOptimizeMode.FourK;
                        break;
                    case "4X3":
                        _DefaultResolution = RFServerWrapperOptimizeMode.Ratio4x3;
                        break;
                    case "720P":
                        _DefaultResolution = RFServerWrapperOptimizeMode.RFServerWrapperOptimize720p;
                        break;
                    case "MANUAL":
                    case "DEFAULT":
                        _DefaultResolution = RFServerWrapperOptimizeMode.DefaultResolution;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("DefaultScale");
            if (!string.IsNullOrEmpty(result))
            {
                // Matches the same three words that SaveSettings writes for DefaultScale. Stored
                // text such as Halfsize becomes HALFSIZE and selects HalfSize.
                result = result.ToUpper();
                switch (result)
                {
                    case "ACTUALSIZE":
                        _DefaultScale = DeviceScaling.Scalings.ActualSize;
                        break;
                    case "STRETCHTOFIT":
                        _DefaultScale = DeviceScaling.Scalings.StretchToFit;
                        break;
                    case "HALFSIZE":
                        _DefaultScale = DeviceScaling.Scalings.HalfSize;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("DisableAirPlay");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _DisableAirPlay, out boolResult))
            {
                _DisableAirPlay = boolResult;
            }

            result = MainWindow.GetKVStoreValue("DisableChromecast");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _DisableChromecast, out boolResult))
            {
                _DisableChromecast = boolResult;
            }

            result = MainWindow.GetKVStoreValue("DisableMiracast");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _DisableMiracast, out boolResult))
            {
                _DisableMiracast = boolResult;
            }

            result = MainWindow.GetKVStoreValue("DisplayFullscreen");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _DisplayFullscreen, out boolResult))
            {
                _DisplayFullscreen = boolResult;
            }

            result = MainWindow.GetKVStoreValue("DontRemindProjectTo");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _DontRemindProjectTo, out boolResult))
            {
                _DontRemindProjectTo = boolResult;
            }

            result = MainWindow.GetKVStoreValue("FullscreenBackground");
            _FullscreenBackground = result ?? _FullscreenBackground;

            result = MainWindow.GetKVStoreValue("LastRecordingInputDevice");
            _LastRecordingInputDevice = result ?? _LastRecordingInputDevice;

            result = MainWindow.GetKVStoreValue("LastWebcamDevice");
            _LastWebcamDevice = result ?? _LastWebcamDevice;

            result = MainWindow.GetKVStoreValue("LoggingLevel");
            if (!string.IsNullOrEmpty(result))
            {
                // v, d and p are accepted after upper-casing. Any other letter or word leaves the
                // level unchanged.
                result = result.ToUpper();
                switch (result)
                {
                    case "V":
                        _LoggingLevel = LogLevel.Verbose;
                        break;
                    case "D":
                        _LoggingLevel = LogLevel.Debug;
                        break;
                    case "P":
                        _LoggingLevel = LogLevel.Production;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("OnConnection");
            if (!string.IsNullOrEmpty(result))
            {
                // PROMPT selects PromptUserIfNecessary, which is also the field's starting value.
                result = result.ToUpper();
                switch (result)
                {
                    case "CONNECTANDSHOW":
                        _OnConnection = RFServerWrapperDeviceStartupVisibility.ConnectAndShow;
                        break;
                    case "CONNECTANDHIDE":
                        _OnConnection = RFServerWrapperDeviceStartupVisibility.ConnectAndHideIfNotPreviouslyApproved;
                        break;
                    case "PROMPT":
                        _OnConnection = RFServerWrapperDeviceStartupVisibility.PromptUserIfNecessary;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("Password", true);
            // Assigned without a null check, so this field takes the decrypt result for every
            // stored value, including an absent one.
            _Password = ZaltefenEncryption.DecryptString(result);

            result = MainWindow.GetKVStoreValue("RecordingBackground");
            _RecordingBackground = result ?? _RecordingBackground;

            result = MainWindow.GetKVStoreValue("RecordingFrameRate");
            // These recording switches test IsNullOrWhiteSpace rather than IsNullOrEmpty.
            // Whitespace-only text would match no case anyway, so both forms leave the field
            // unchanged.
            if (!string.IsNullOrWhiteSpace(result))
            {
                result = result.ToUpper();
                switch (result)
                {
                    case "THIRTYFRAMESPERSECOND":
                        _RecordingFrameRate = RFRecordingFrameRate.RFRecordingThirtyFramesPerSecond;
                        break;
                    case "FIFTEENFRAMESPERSECOND":
                        _RecordingFrameRate = RFRecordingFrameRate.RFRecordingFifteenFramesPerSecond;
                        break;
                    case "TWENTYFOURFRAMESPERSECOND":
                        _RecordingFrameRate = RFRecordingFrameRate.RFRecordingTwentyFourFramesPerSecond;
                        break;
                    case "TWENTYNINEPOINTNINESEVENFRAMESPERSECOND":
                        _RecordingFrameRate = RFRecordingFrameRate.RFRecordingTwentyNinePointNineSevenFramesPerSecond;
                        break;
                    case "SIXTYFRAMESPERSECOND":
                        _RecordingFrameRate = RFRecordingFrameRate.RFRecordingSixtyFramesPerSecond;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("RecordingMode");
            if (!string.IsNullOrWhiteSpace(result))
            {
                result = result.ToUpper();
                switch (result)
                {
                    case "ALLCONNECTEDDEVICES":
                        _RecordingMode = RFRecordingMode.RFRecordingModeAllConnectedDevices;
                        break;
                    case "BESTFORAPPSTORE":
                        _RecordingMode = RFRecordingMode.RFRecordingModeBestForAppStore;
                        break;
                    case "BESTFORSINGLEDEVICE":
                        _RecordingMode = RFRecordingMode.RFRecordingModeBestForSingleDevice;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("RecordingQuality");
            if (!string.IsNullOrWhiteSpace(result))
            {
                result = result.ToUpper();
                switch (result)
                {
                    case "VERYLOW":
                        _RecordingQuality = RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityVeryLow;
                        break;
                    case "LOW":
                        _RecordingQuality = RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityLow;
                        break;
                    case "MEDIUM":
                        _RecordingQuality = RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityMedium;
                        break;
                    case "HIGH":
                        _RecordingQuality = RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityHigh;
                        break;
                    case "VERYHIGH":
                        _RecordingQuality = RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityVeryHigh;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("RecordingResolution");
            if (!string.IsNullOrWhiteSpace(result))
            {
                // Stored IPHONE5C, IPHONE5S and IPODTOUCH all yield the value 6, so any of the
                // names SaveSettings may write for that value reloads correctly.
                result = result.ToUpper();
                switch (result)
                {
                    case "TENEIGHTYP":
                        _RecordingResolution = RFRecordingResolution.RFRecordingTenEightyP;
                        break;
                    case "FOURK":
                        _RecordingResolution = RFRecordingResolution.RFRecordingFourK;
                        break;
                    case "SEVENTWENTYP":
                        _RecordingResolution = RFRecordingResolution.RFRecordingSevenTwentyP;
                        break;
                    case "FOUREIGHTYP":
                        _RecordingResolution = RFRecordingResolution.RFRecordingFourEightyP;
                        break;
                    case "AUTOMATIC":
                        _RecordingResolution = RFRecordingResolution.RFRecordingAutomatic;
                        break;
                    case "IPHONE4S":
                        _RecordingResolution = RFRecordingResolution.RFRecordingiPhone4s;
                        break;
                    case "IPHONE5S":
                        _RecordingResolution = RFRecordingResolution.RFRecordingiPhone5s;
                        break;
                    case "IPHONE5C":
                        _RecordingResolution = RFRecordingResolution.RFRecordingiPhone5c;
                        break;
                    case "IPODTOUCH":
                        _RecordingResolution = RFRecordingResolution.RFRecordingiPodTouch;
                        break;
                    case "IPHONE6":
                        _RecordingResolution = RFRecordingResolution.RFRecordingiPhone6;
                        break;
                    case "IPHONE6PLUS":
                        _RecordingResolution = RFRecordingResolution.RFRecordingiPhone6Plus;
                        break;
                    case "IPAD":
                        _RecordingResolution = RFRecordingResolution.RFRecordingiPad;
                        break;
                }
            }

            // Create the dictionary.
            _RememberedDevices = new Dictionary<string, Device>();

            // Loop through the indexed device keys to add back the one that should be remembered.
            for (int i = 0; i < MAXREMEMBEREDDEVICES; i++)
            {
                // Slot i uses keys built from RD and i, so i = 12 gives RD12_Id, RD12_Name and so
                // on. The scan stops at the first slot whose _Id is null or empty, which is how
                // SaveSettings marks the end of the list, or after 1024 slots. Every device key is
                // read with the true flag.
                string key = REMEMBEREDDEVICEKEYBASE + i.ToString();
                string idKeyResult = MainWindow.GetKVStoreValue(key + "_Id", true);
                if (string.IsNullOrEmpty(idKeyResult))
                {
                    break;
                }
                // A new Device is built from each slot. The stored id goes into RememberedId and
                // the stored name into RememberedName, and the dictionary key used at the end of
                // the loop is read from device.Id.
                Device device = new Device();
                device.RememberedId = idKeyResult;
                device.RememberedName = MainWindow.GetKVStoreValue(key + "_Name", true);
                // The saved prompt flag is parsed with false as its fallback.
                // IsPromptResultRemembered is assigned only when the parse succeeds; otherwise the
                // Device keeps whatever value it was constructed with.
                boolResult = false;
                string isPromptResultRememberedResult = MainWindow.GetKVStoreValue(key + "_IsPromptResultRemembered", true);
                if (ZaltefenWPFExtendedFunctionality.TryParseBool(isPromptResultRememberedResult, false, out boolResult))
                {
                    device.IsPromptResultRemembered = boolResult;
                }

                // The prompt result is read only for devices flagged as remembering it. Missing or
                // unrecognised text reaches the default case, which sets NotYetPrompted and clears
                // the flag, so this path never leaves a device flagged without a recognised
                // result.
                if (device.IsPromptResultRemembered)
                {
                    string promptResultResult = MainWindow.GetKVStoreValue(key + "_PromptResult", true);
                    if (!string.IsNullOrEmpty(promptResultResult))
                    {
                        // Upper-casing is skipped for null. A null string matches no case in the
                        // switch, so it goes to the default branch.
                        promptResultResult = promptResultResult.ToUpper();
                    }
                    switch (promptResultResult)
                    {
                        case "APPROVEDANDSHOWN":
                            device.PromptResult = Device.PromptResults.ApprovedAndShown;
                            break;
                        case "APPROVEDANDHIDDEN":
                            device.PromptResult = Device.PromptResults.ApprovedAndHidden;
                            break;
                        case "DISCONNECTED":
                            device.PromptResult = Device.PromptResults.Disconnected;
                            break;
                        default:
                            device.PromptResult = Device.PromptResults.NotYetPrompted;
                            device.IsPromptResultRemembered = false;
                            break;
                    }
                }

                // These start as Unknown, so a missing or unrecognised stored word leaves that
                // part unknown. The three values are combined only after all of them have been
                // read.
                DeviceFrame.DeviceTypes rememberedDeviceType = DeviceFrame.DeviceTypes.Unknown;
                DeviceFrame.DeviceColors rememberedDeviceColor = DeviceFrame.DeviceColors.Unknown;
                DeviceFrame.CastDeviceRatio rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatioUnknown;

                string rememberedDeviceTypeResult = MainWindow.GetKVStoreValue(key + "_FrameDeviceType", true);
                if (!string.IsNullOrEmpty(rememberedDeviceTypeResult))
                {
                    rememberedDeviceTypeResult = rememberedDeviceTypeResult.ToUpper();
                }
                // The stored words are the DeviceTypes names upper-cased by SaveSettings;
                // iPadPro9_7 is written and matched as IPADPRO9_7. Text that matches no case
                // leaves the type Unknown.
                switch (rememberedDeviceTypeResult)
                {
                    case "IPHONE6S":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone6s;
                        break;
                    case "IPHONE6SPLUS":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone6sPlus;
                        break;
                    case "IPHONE6":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone6;
                        break;
                    case "IPHONE6PLUS":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone6Plus;
                        break;
                    case "IPHONE7":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone7;
                        break;
                    case "IPHONE7PLUS":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone7Plus;
                        break;
                    case "IPHONE8":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone8;
                        break;
                    case "IPHONE8PLUS":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone8Plus;
                        break;
                    case "IPHONEX":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhoneX;
                        break;
                    case "IPHONESE":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhoneSe;
                        break;
                    case "IPHONE5S":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone5s;
                        break;
                    case "IPHONE5C":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone5c;
                        break;
                    case "IPHONE5":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone5;
                        break;
                    case "IPHONE4S":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPhone4s;
                        break;
                    case "IPAD":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPad;
                        break;
                    case "IPADAIR":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPadAir;
                        break;
                    case "IPADMINI":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPadmini;
                        break;
                    case "IPADPRO":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPadPro;
                        break;
                    case "IPADPRO9_7":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPadPro9_7;
                        break;
                    case "IPADPRO10_5":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPadPro10_5;
                        break;
                    case "IPOD":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.iPod;
                        break;
                    case "MACDESKTOP":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.MacDesktop;
                        break;
                    case "PCDESKTOP":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.PCDesktop;
                        break;
                    case "GALAXYPHONE":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.GalaxyPhone;
                        break;
                    case "GALAXYS8":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.GalaxyS8;
                        break;
                    case "GALAXYTAB":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.GalaxyTab;
                        break;
                    case "NEXUSPHONE":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.NexusPhone;
                        break;
                    case "PIXEL":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.Pixel;
                        break;
                    case "PIXEL2":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.Pixel2;
                        break;
                    case "PIXEL2XL":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.Pixel2XL;
                        break;
                    case "PIXELC":
                        rememberedDeviceType = DeviceFrame.DeviceTypes.PixelC;
                        break;
                }

                string rememberedDeviceColorValue = MainWindow.GetKVStoreValue(key + "_FrameDeviceColor", true);
                if (!string.IsNullOrEmpty(rememberedDeviceColorValue))
                {
                    rememberedDeviceColorValue = rememberedDeviceColorValue.ToUpper();
                }
                // The colour words are the upper-cased DeviceColors names, so RoseGold is stored
                // as ROSEGOLD. Anything else leaves the colour Unknown.
                switch (rememberedDeviceColorValue)
                {
                    case "BLACK":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Black;
                        break;
                    case "BLUE":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Blue;
                        break;
                    case "GOLD":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Gold;
                        break;
                    case "GREEN":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Green;
                        break;
                    case "PINK":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Pink;
                        break;
                    case "RED":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Red;
                        break;
                    case "ROSEGOLD":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.RoseGold;
                        break;
                    case "SILVER":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Silver;
                        break;
                    case "SPACEGRAY":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.SpaceGray;
                        break;
                    case "WHITE":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.White;
                        break;
                    case "YELLOW":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.Yellow;
                        break;
                    case "ROSEPINK":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.RosePink;
                        break;
                    case "ORCHIDGRAY":
                        rememberedDeviceColor = DeviceFrame.DeviceColors.OrchidGray;
                        break;
                }

                string rememberedCastDeviceRatioValue = MainWindow.GetKVStoreValue(key + "_FrameCastDeviceRatio", true);
                if (!string.IsNullOrEmpty(rememberedCastDeviceRatioValue))
                {
                    rememberedCastDeviceRatioValue = rememberedCastDeviceRatioValue.ToUpper();
                }
                // The stored text is the full member name upper-cased, so RFCastDeviceRatio16_9 is
                // saved and matched as RFCASTDEVICERATIO16_9. An empty stored ratio matches
                // nothing and leaves RFCastDeviceRatioUnknown.
                switch (rememberedCastDeviceRatioValue)
                {
                    case "RFCASTDEVICERATIO18_5_9":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio18_5_9;
                        break;
                    case "RFCASTDEVICERATIO18_9":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio18_9;
                        break;
                    case "RFCASTDEVICERATIO64_45":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio64_45;
                        break;
                    case "RFCASTDEVICERATIO16_9":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio16_9;
                        break;
                    case "RFCASTDEVICERATIO16_10":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio16_10;
                        break;
                    case "RFCASTDEVICERATIO5_3":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio5_3;
                        break;
                    case "RFCASTDEVICERATIO4_3":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio4_3;
                        break;
                    case "RFCASTDEVICERATIO3_2":
                        rememberedCastDeviceRatio = DeviceFrame.CastDeviceRatio.RFCastDeviceRatio3_2;
                        break;
                }

                // A frame is built only when the device type is known. With no known colour,
                // GetDefaultDeviceFrame works from the type and ratio alone; otherwise
                // GetDeviceFrame uses all three. With an unknown type, device.Frame is left as the
                // constructor set it, and the colour and ratio read above go unused.
                if (rememberedDeviceType != DeviceFrame.DeviceTypes.Unknown)
                {
                    if (rememberedDeviceColor == DeviceFrame.DeviceColors.Unknown)
                    {
                        device.Frame = DeviceFrame.GetDefaultDeviceFrame(rememberedDeviceType, rememberedCastDeviceRatio);
                    }
                    else
                    {
                        device.Frame = DeviceFrame.GetDeviceFrame(rememberedDeviceType, rememberedDeviceColor, rememberedCastDeviceRatio);
                    }
                }

                string rememberedScalingValue = MainWindow.GetKVStoreValue(key + "_Scaling", true);
                if (!string.IsNullOrEmpty(rememberedScalingValue))
                {
                    rememberedScalingValue = rememberedScalingValue.ToUpper();
                }
                // Missing or unrecognised text leaves the Device's own scaling value in place.
                switch (rememberedScalingValue)
                {
                    case "ACTUALSIZE":
                        device.Scaling = DeviceScaling.Scalings.ActualSize;
                        break;
                    case "STRETCHTOFIT":
                        device.Scaling = DeviceScaling.Scalings.StretchToFit;
                        break;
                    case "HALFSIZE":
                        device.Scaling = DeviceScaling.Scalings.HalfSize;
                        break;
                }

                // Left and top are parsed separately, and each is assigned only on a successful
                // parse, so one can be set while the other keeps the Device's value. SaveSettings
                // always writes both coordinates or blanks both.
                doubleResult = double.NaN;
                string deviceWindowLeftResult = MainWindow.GetKVStoreValue(key + "_DeviceWindowLeft", true);
                if (ZaltefenWPFExtendedFunctionality.TryParseDouble(deviceWindowLeftResult, out doubleResult))
                {
                    device.RememberedDeviceWindowLeft = doubleResult;
                }
                doubleResult = double.NaN;
                string deviceWindowTopResult = MainWindow.GetKVStoreValue(key + "_DeviceWindowTop", true);
                if (ZaltefenWPFExtendedFunctionality.TryParseDouble(deviceWindowTopResult, out doubleResult))
                {
                    device.RememberedDeviceWindowTop = doubleResult;
                }

                // Dictionary.Add throws ArgumentException if two slots produce the same device.Id,
                // and ArgumentNullException if device.Id is null.
                _RememberedDevices.Add(device.Id, device);
            }

            result = MainWindow.GetKVStoreValue("Security");
            if (!string.IsNullOrEmpty(result))
            {
                // ONSCREEN maps to KeypadPassword, matching the word SaveSettings writes for that
                // mode.
                result = result.ToUpper();
                switch (result)
                {
                    case "NONE":
                        _Security = RFServerWrapperPasswordMode.NoPassword;
                        break;
                    case "STRING":
                        _Security = RFServerWrapperPasswordMode.StringPassword;
                        break;
                    case "ONSCREEN":
                        _Security = RFServerWrapperPasswordMode.KeypadPassword;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("ShowClientName");
            if (!string.IsNullOrEmpty(result))
            {
                // SaveSettings writes this value in mixed case, which upper-casing here turns into
                // OFF, ALWAYS or ONHOVER.
                result = result.ToUpper();
                switch (result)
                {
                    case "OFF":
                        _ShowClientName = DeviceWindow.ShowClientNameOptions.Off;
                        break;
                    case "ALWAYS":
                        _ShowClientName = DeviceWindow.ShowClientNameOptions.Always;
                        break;
                    case "ONHOVER":
                        _ShowClientName = DeviceWindow.ShowClientNameOptions.OnHover;
                        break;
                }
            }

            result = MainWindow.GetKVStoreValue("ShowFrame");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _ShowFrame, out boolResult))
            {
                _ShowFrame = boolResult;
            }

            result = MainWindow.GetKVStoreValue("ShowQuickConnectWindowOnStartup");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _ShowQuickConnectWindowOnStartup, out boolResult))
            {
                _ShowQuickConnectWindowOnStartup = boolResult;
            }

            // Parsed only when the store returns a non-null string. The explicit false flag on
            // this read differs from the true flag used for UseSpecificNetworkInterfaces just
            // below.
            result = MainWindow.GetKVStoreValue("UseDesktopBackground", false);
            if (result != null)
            {
                if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _UseDesktopBackground, out boolResult))
                {
                    _UseDesktopBackground = boolResult;
                }
            }

            result = MainWindow.GetKVStoreValue("UseSpecificNetworkInterfaces", true);
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _UseSpecificNetworkInterfaces, out boolResult))
            {
                _UseSpecificNetworkInterfaces = boolResult;
            }

            result = MainWindow.GetKVStoreValue("UseSystemName");
            if (ZaltefenWPFExtendedFunctionality.TryParseBool(result, _UseSystemName, out boolResult))
            {
                _UseSystemName = boolResult;
            }

            // No current value is passed as a fallback here. The volume changes only when
            // TryParseDouble succeeds.
            result = MainWindow.GetKVStoreValue("VoiceOverVolume");
            if (ZaltefenWPFExtendedFunctionality.TryParseDouble(result, out doubleResult))
            {
                _VoiceOverVolume = doubleResult;
            }

            // Set only after every key has been read. If any step above throws, the flag stays
            // false and the next property read runs the whole load again.
            SettingsLoaded = true;
        }

        /// <summary>
        /// Writes each setting at verbose level through Logger.V, one line per setting, in
        /// alphabetical order. It reads through the public properties, so the first call can
        /// trigger LoadSettings. Password and the device table are not logged.
        /// </summary>
        internal static void LogSettings()
        {
            Logger.V("[UX] [SETTINGS] AllowReflectorRemoteDiscovery " + AllowReflectorRemoteDiscovery.ToString());
            Logger.V("[UX] [SETTINGS] AllowReflectorStudentDiscovery " + AllowReflectorStudentDiscovery.ToString());
            Logger.V("[UX] [SETTINGS] AlwaysOnTop " + AlwaysOnTop.ToString());
            Logger.V("[UX] [SETTINGS] BroadcastName " + BroadcastName);
            Logger.V("[UX] [SETTINGS] CustomBaseAudioPort " + CustomBaseAudioPort.ToString());
            // Strips the wrapper prefix from the enum name, so RFServerWrapperOptimize720p is
            // logged as Optimize720p. OnConnection and Security are shortened the same way with
            // their own prefixes.
            Logger.V("[UX] [SETTINGS] DefaultResolution " + DefaultResolution.ToString().Replace("RFServerWrapper", ""));
            Logger.V("[UX] [SETTINGS] DefaultScale " + DefaultScale.ToString());
            Logger.V("[UX] [SETTINGS] DisableAirPlay " + DisableAirPlay.ToString());
            Logger.V("[UX] [SETTINGS] DisableChromecast " + DisableChromecast.ToString());
            Logger.V("[UX] [SETTINGS] DisableMiracast " + DisableMiracast.ToString());
            Logger.V("[UX] [SETTINGS] DisplayFullscreen " + DisplayFullscreen.ToString());
            Logger.V("[UX] [SETTINGS] DontRemindProjectTo " + DontRemindProjectTo.ToString());
            Logger.V("[UX] [SETTINGS] FullscreenBackground " + FullscreenBackground);
            Logger.V("[UX] [SETTINGS] LastRecordingInputDevice " + LastRecordingInputDevice);
            Logger.V("[UX] [SETTINGS] LastWebcamDevice " + LastWebcamDevice);
            Logger.V("[UX] [SETTINGS] LoggingLevel " + LoggingLevel.ToString().ToString());
            Logger.V("[UX] [SETTINGS] OnConnection " + OnConnection.ToString().Replace("RFServerWrapperDeviceStartupVisibility", ""));
            Logger.V("[UX] [SETTINGS] RecordingBackground " + RecordingBackground);
            Logger.V("[UX] [SETTINGS] RecordingFrameRate " + RecordingFrameRate.ToString());
            Logger.V("[UX] [SETTINGS] RecordingMode " + RecordingMode.ToString());
            Logger.V("[UX] [SETTINGS] RecordingQuality " + RecordingQuality.ToString());
            Logger.V("[UX] [SETTINGS] RecordingResolution " + RecordingResolution.ToString());
            Logger.V("[UX] [SETTINGS] Security " + Security.ToString().Replace("RFServerWrapperPasswordMode", ""));
            Logger.V("[UX] [SETTINGS] ShowClientName " + ShowClientName.ToString());
            Logger.V("[UX] [SETTINGS] ShowFrame " + ShowFrame.ToString());
            Logger.V("[UX] [SETTINGS] ShowQuickConnectWindowOnStartup " + ShowQuickConnectWindowOnStartup.ToString());
            Logger.V("[UX] [SETTINGS] UseDesktopBackground " + UseDesktopBackground.ToString());
            Logger.V("[UX] [SETTINGS] UseSpecificNetworkInterfaces " + UseSpecificNetworkInterfaces.ToString());
            Logger.V("[UX] [SETTINGS] UseSystemName " + UseSystemName.ToString());
            Logger.V("[UX] [SETTINGS] VoiceOverVolume " + VoiceOverVolume.ToString());
        }

        /// <summary>
        /// Writes every setting in the text form that LoadSettings parses. Values come through the
        /// public getters, so when nothing has been loaded yet the first getter reads the store
        /// first, and values assigned earlier through setters may be replaced before they are
        /// written. The device table is written as slots 0 to n-1 followed by an empty terminator,
        /// and two SettingSaved timestamps are written last.
        /// </summary>
        public static void SaveSettings()
        {
            MainWindow.SetValueInKVStore("AllowReflectorRemoteDiscovery", AllowReflectorRemoteDiscovery.ToString());
            MainWindow.SetValueInKVStore("AllowReflectorStudentDiscovery", AllowReflectorStudentDiscovery.ToString());
            MainWindow.SetValueInKVStore("AlwaysOnTop", AlwaysOnTop.ToString());
            MainWindow.SetValueInKVStore("BroadcastName", BroadcastName);
            MainWindow.SetValueInKVStore("CustomBaseAudioPort", CustomBaseAudioPort.ToString());
            // The wrapper's enums give one value several names, so ToString can't be relied on:
            // these settings are written under the names LoadSettings matches.
            MainWindow.SetValueInKVStore("DefaultResolution", new[] { "HIRES", "720P", "4K", "4X3", "IPAD2", "IPHONE4", "IPHONE5", "IPHONE6", "IPHONE6PLUS", "IPHONEX" }[(int)DefaultResolution]);
            // Scalings names upper-cased, so StretchToFit is written as STRETCHTOFIT, which the
            // DefaultScale switch in LoadSettings matches.
            MainWindow.SetValueInKVStore("DefaultScale", DefaultScale.ToString().ToUpper());
            MainWindow.SetValueInKVStore("DisableAirPlay", DisableAirPlay.ToString());
            MainWindow.SetValueInKVStore("DisableChromecast", DisableChromecast.ToString());
            MainWindow.SetValueInKVStore("DisableMiracast", DisableMiracast.ToString());
            MainWindow.SetValueInKVStore("DisplayFullscreen", DisplayFullscreen.ToString());
            MainWindow.SetValueInKVStore("DontRemindProjectTo", DontRemindProjectTo.ToString());
            MainWindow.SetValueInKVStore("FullscreenBackground", FullscreenBackground);
            MainWindow.SetValueInKVStore("LastRecordingInputDevice", LastRecordingInputDevice);
            MainWindow.SetValueInKVStore("LastWebcamDevice", LastWebcamDevice);
            // V, D or P, with every level other than Verbose and Debug collapsing to P.
            MainWindow.SetValueInKVStore("LoggingLevel", LoggingLevel == LogLevel.Verbose ? "V" : LoggingLevel == LogLevel.Debug ? "D" : "P");
            MainWindow.SetValueInKVStore("OnConnection", OnConnection == RFServerWrapperDeviceStartupVisibility.ConnectAndShow ? "CONNECTANDSHOW" : OnConnection == RFServerWrapperDeviceStartupVisibility.ConnectAndHideIfNotPreviouslyApproved ? "CONNECTANDHIDE" : "PROMPT");
            MainWindow.SetValueInKVStore("Password", ZaltefenEncryption.EncryptString(Password), true);
            MainWindow.SetValueInKVStore("RecordingBackground", RecordingBackground);
            // RFRecording is removed from the name, so
            // RFRecordingTwentyNinePointNineSevenFramesPerSecond is written as
            // TWENTYNINEPOINTNINESEVENFRAMESPERSECOND.
            MainWindow.SetValueInKVStore("RecordingFrameRate", RecordingFrameRate.ToString().Replace("RFRecording", "").ToUpper());
            MainWindow.SetValueInKVStore("RecordingMode", RecordingMode.ToString().Replace("RFRecordingMode", "").ToUpper());
            MainWindow.SetValueInKVStore("RecordingQuality", RecordingQuality.ToString().Replace("RFRecorderOutputVideoQuality", "").ToUpper());
            // RFRecording is removed first, so RFRecordingiPhone6Plus becomes IPHONE6PLUS,
            // matching the load switch.
            MainWindow.SetValueInKVStore("RecordingResolution", RecordingResolution.ToString().Replace("RFRecording", "").ToUpper());

            // When the table was never created, no slot keys are written at all, and whatever
            // slots the store already holds stay as they are.
            if (_RememberedDevices != null)
            {
                int i = 0;
                // Slot numbers follow the dictionary's enumeration order, so a device's slot index
                // is not fixed across saves; only the sequence from RD0 onward matters to
                // LoadSettings.
                foreach (Device device in _RememberedDevices.Values)
                {
                    // RememberedId on the live Device is updated to the Id being written, so it
                    // matches the stored _Id.
                    device.RememberedId = device.Id;
                    string key = REMEMBEREDDEVICEKEYBASE + i.ToString();
                    MainWindow.SetValueInKVStore(key + "_Id", device.Id, true);
                    // The name written here is device.Name, while LoadSettings fills
                    // RememberedName from this key.
                    MainWindow.SetValueInKVStore(key + "_Name", device.Name, true);
                    MainWindow.SetValueInKVStore(key + "_IsPromptResultRemembered", device.IsPromptResultRemembered.ToString(), true);
                    // _PromptResult is written only when the result is remembered. A value left
                    // from an earlier save stays in the store, but LoadSettings reads it only when
                    // _IsPromptResultRemembered parses as true.
                    if (device.IsPromptResultRemembered)
                    {
                        // PromptResults names upper-cased, so ApprovedAndHidden is written as
                        // APPROVEDANDHIDDEN.
                        MainWindow.SetValueInKVStore(key + "_PromptResult", device.PromptResult.ToString().ToUpper(), true);
                    }

                    if (device.Frame != null)
                    {
                        // Type and colour are written as upper-cased member names, including an
                        // Unknown colour. On load, a colour that matches no case leads to
                        // GetDefaultDeviceFrame.
                        MainWindow.SetValueInKVStore(key + "_FrameDeviceType", device.Frame.DeviceType.ToString().ToUpper(), true);
                        MainWindow.SetValueInKVStore(key + "_FrameDeviceColor", device.Frame.DeviceColor.ToString().ToUpper(), true);
                        // An unknown ratio is written empty. On load the empty key leaves
                        // RFCastDeviceRatioUnknown, which is passed on to the frame lookup.
                        if (device.Frame.CastRatio != DeviceFrame.CastDeviceRatio.RFCastDeviceRatioUnknown)
                        {
                            MainWindow.SetValueInKVStore(key + "_FrameCastDeviceRatio", device.Frame.CastRatio.ToString().ToUpper(), true);
                        }
                        else
                        {
                            MainWindow.SetValueInKVStore(key + "_FrameCastDeviceRatio", "", true);
                        }
                    }
                    else
                    {
                        // Empty keys stop a frame saved earlier in this slot from loading onto
                        // this device.
                        MainWindow.SetValueInKVStore(key + "_FrameDeviceType", "", true);
                    }

                    // Scaling is always written, upper-cased, so the scaling switch in
                    // LoadSettings can match it.
                    MainWindow.SetValueInKVStore(key + "_Scaling", device.Scaling.ToString().ToUpper(), true);

                    // The position is kept only as a pair. If either coordinate is NaN, both keys
                    // are blanked, so no position left by another device that used this slot
                    // earlier survives.
                    if (!double.IsNaN(device.RememberedDeviceWindowLeft) && !double.IsNaN(device.RememberedDeviceWindowTop))
                    {
                        MainWindow.SetValueInKVStore(key + "_DeviceWindowLeft", device.RememberedDeviceWindowLeft.ToString(), true);
                        MainWindow.SetValueInKVStore(key + "_DeviceWindowTop", device.RememberedDeviceWindowTop.ToString(), true);
                    }
                    else
                    {
                        MainWindow.SetValueInKVStore(key + "_DeviceWindowLeft", "", true);
                        MainWindow.SetValueInKVStore(key + "_DeviceWindowTop", "", true);
                    }

                    i++;
                }
                // An empty _Id ends the saved list, so LoadSettings does not read back the slots of
                // devices that were cleared or forgotten.
                MainWindow.SetValueInKVStore(REMEMBEREDDEVICEKEYBASE + i.ToString() + "_Id", "", true);
            }

            // Written as STRING, ONSCREEN or NONE, the same three words the Security switch in
            // LoadSettings accepts.
            MainWindow.SetValueInKVStore("Security", Security == RFServerWrapperPasswordMode.StringPassword ? "STRING" : Security == RFServerWrapperPasswordMode.KeypadPassword ? "ONSCREEN" : "NONE");
            // Written in mixed case, such as OnHover. LoadSettings upper-cases it before matching.
            MainWindow.SetValueInKVStore("ShowClientName", ShowClientName.ToString());
            MainWindow.SetValueInKVStore("ShowFrame", ShowFrame.ToString());
            MainWindow.SetValueInKVStore("ShowQuickConnectWindowOnStartup", ShowQuickConnectWindowOnStartup.ToString());
            MainWindow.SetValueInKVStore("UseDesktopBackground", UseDesktopBackground.ToString());
            MainWindow.SetValueInKVStore("UseSpecificNetworkInterfaces", UseSpecificNetworkInterfaces.ToString(), true);
            MainWindow.SetValueInKVStore("UseSystemName", UseSystemName.ToString());
            MainWindow.SetValueInKVStore("VoiceOverVolume", VoiceOverVolume.ToString());
            // The same key is written once with the third argument false and once with it true.
            // LoadSettings never reads it.
            MainWindow.SetValueInKVStore("SettingSaved", DateTime.Now.ToString(), false, false);
            MainWindow.SetValueInKVStore("SettingSaved", DateTime.Now.ToString(), true, false);
        }

        #endregion


    }
}
