/*
 * Bootstraps the main window and reacts to its menus, buttons and child windows. The constructor
 * runs startup in a fixed order: native server wrapper, settings, logging, license resolution,
 * update check, display and device lists, timers, menus, and finally either startup completion or
 * a wait on the trial window. The static ServerWrapper and MainWindowInstance fields are assigned
 * once in the constructor and shared across the program, and the wrapper receives this window as
 * its native callback. Connected devices are kept in dictionaries keyed by the integer client id
 * that per-device buttons carry in their Tag, which each handler casts back before acting. Child
 * windows live in instance fields that their Closed handlers reset to null.
 */
using ZaltefenWPFControls;
using ZaltefenWPFObjects;
using Reflector.Properties;
using RFServerWrapper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;

using System.Diagnostics;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Grid = System.Windows.Controls.Grid;
using ListBox = System.Windows.Controls.ListBox;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, RFServerWrapper.IRFServerWrapperCallback, Zaltefen.ISQLicenseValidationCallback
    {
        #region Constants
        private const string CLASSHUBPORTALURL = "https://app.portal.example";
        private const double CONTEXTMENUTASKBARSPACING = 10.0; //space between taskbar and context menu
        private const int REFRESHRENDERERSMAXATTEMPTS = 3;
        #endregion
        #region Enums
        /// <summary>
        /// Selects what the record-mode button does. RecordAllMenuItem_Click and BroadcastAll_Click
        /// set it and swap the matching icon and label.
        /// </summary>
        public enum RecordMode
        {
            Record,
            Broadcast
        }
        #endregion
        #region Shared Properties
        /// <summary>
        /// Audio inputs keyed by a string. The constructor creates the dictionary before
        /// UpdateAudioInputDevices runs, so that call always has a dictionary to work with.
        /// </summary>
        internal static Dictionary<string, RFServerWrapper.RFWinAudioInputDevice> AudioInputDevices;
        /// <summary>
        /// Set to this in the constructor, but only after the App.AllowToOpen check passes, so
        /// other code can reach the live window statically.
        /// </summary>
        internal static MainWindow MainWindowInstance;
        internal static double PrimaryScreenTaskbarSize;
        internal static ZaltefenWindowsEnvironment.TaskbarPosition PrimaryScreenTaskbarPosition;
        internal static System.Drawing.Rectangle PrimaryScreenWorkingArea;
        /// <summary>
        /// Created and set up once in the constructor, which also hands it to ReflectorLicense as
        /// its native instance before any license check runs.
        /// </summary>
        internal static RFServerWrapper.RFServerWrapper ServerWrapper;
        internal static DispatcherTimer UpdateDeviceWindowLayoutTimer;
        /// <summary>
        /// Webcams keyed by a string. Like AudioInputDevices, it is created just before
        /// UpdateWebcamDevices fills it.
        /// </summary>
        internal static Dictionary<string, RFServerWrapper.RFWinWebcamDevice> WebcamDevices;
        #endregion
        #region Properties
        internal MainWindow ReflectorMainWindow;
        //page specific
        internal bool IsFullScreen;
        /// <summary>
        /// Set when startup has to wait for the trial window, either because the constructor found
        /// no valid license or because the user chose to enter a license.
        /// </summary>
        internal bool IsWaitingForContinueTrial;
        internal double MaxScreenBottom;
        internal double MaxScreenLeft;
        internal double MaxScreenRight;
        internal double MaxScreenTop;
        internal int NumberOfDisplays;
        internal Device PreviouslySelectedDevice;
        private bool AbortShowWindow;
        private AboutWindow AboutWindowInstance;
        private bool AllowToClose;
        private Dictionary<string, OperationalStatus> BroadcastNetworkInterfaceStates;
        private DispatcherTimer CheckDisplaySizesTimer;
        private DispatcherTimer CheckPassedCommandLineArgsTimer;
        private ClassHubIntroWindow ClassHubIntroWindowInstance;
        private Dictionary<string, string> CmdlnArgs;
        /// <summary>
        /// Keyed by the client id that per-device buttons and grids store in their Tag, so click
        /// handlers look devices up with (int)Tag.
        /// </summary>
        private Dictionary<int, Device> ConnectedDevices;
        private Dictionary<int, Device> ConnectedDevicesWaitingOnPrompt;
        private DispatcherTimer DebugTimer;
        private DevicePromptWindow DevicePromptWindowInstance;
        private Dictionary<string, Device.PromptResults> DevicesPromptedAndApproved;
        private FullScreenBackgroundWindow FullScreenBackgroundWindowInstance;
        private bool HasBeenActivated;
        private bool InProcessOfManuallySettingValue;
        private bool IsCurrentlyRefreshingConnectedDevicesList;
        private bool IsCapturingScreen;
        private bool IsReflectorClosing;
        /// <summary>
        /// Lock object that guards reads and writes of IsReflectorClosing.
        /// </summary>
        private object IsReflectorClosingLock = new object();
        private LiveStreamSetupWindow LiveStreamSetupWindowInstance;
        private ContextMenu MainContextMenu;
        private MessageWindow ImportSettingsMessageWindow;
        private OnScreenWindow OnScreenWindowInstance;
        private PreferencesWindow PreferencesWindowInstance;
        private string QuickConnectCode;
        private QuickConnectWindow QuickConnectWindowInstance;
        /// <summary>
        /// Changed only by the record-mode menu handlers; it starts as Record, the first enum
        /// member.
        /// </summary>
        private RecordMode RecordingMode;
        private RecordingProgressWindow RecordingProgressWindowInstance;
        private int RefreshRenderersCount;
        private DispatcherTimer RefreshRenderersTimer;
        private RemotePairingWindow RemotePairingWindowInstance;
        private DispatcherTimer RestartBroadcastTimer;
        private Thread ServerThread;
        private TrialWindow TrialWindowInstance;
        private DispatcherTimer UpdateRenderersTimer;
        private bool UserSessionChangedHandlerRegistered;
        private Dictionary<WebWindow.WebWindowTypes, WebWindow> WebWindowInstances;
        #endregion
        #region Constructors
        /// <summary>
        /// Startup order matters. The wrapper must exist before ReflectorLicense gets it, settings
        /// must load before the logging level is read, and the device dictionaries must exist
        /// before RefreshPairedRemotes and the indicator refreshes run.
        /// </summary>
        public MainWindow()
        {
            // When the app may not open, the window and the application are shut down, and any
            // exception from doing so is ignored. The early return skips InitializeComponent, so
            // none of the named elements or fields below are set for this instance.
            if (!App.AllowToOpen)
            {
                try
                {
                    Close();
                    Application.Current.Shutdown();
                }
                catch { }
                return;
            }

            // Must run before Title, Icon, Hide and HideMenu, which work on the elements and
            // window loaded here.
            InitializeComponent();

            //main window properties
            Title = "Reflector Teacher";
            Icon = App.GetIcon();
            Hide();
            HideMenu();


            //event handling
            Loaded += MainWindow_Loaded;
            Activated += MainWindow_Activated;
            MainWindowInstance = this;

            // Parse command line arguments into CmdlnArgs, use '?' as the switch identifier
            CmdlnArgs = ZaltefenWindowsEnvironment.ParseCommandlineArguments(Environment.GetCommandLineArgs(), "?");

            //init renderer preference
            App.UseClassicRenderer = ReflectorRegistrySettings.UseClassicRenderer;

            // The callback is registered before Setup and RegisterInstance, so this window is
            // already in place to receive calls the wrapper makes during them.
            ServerWrapper = new RFServerWrapper.RFServerWrapper();
            ServerWrapper.SetNativeCallback(this);
            ServerWrapper.Setup(ReflectorRegistrySettings.UseRoamingFolder, App.UseClassicRenderer);
            ServerWrapper.RegisterInstance();

            // Settings are loaded only if nothing has loaded them yet, so settings already in
            // memory are not overwritten.
            if (!ZaltefenSettings.SettingsLoaded)
            {
                ReflectorSettings.LoadSettings();
            }

            // With LOGOFF, SetLoggingLevel is never called and the logger keeps whatever level it
            // already had.
            if (ReflectorSettings.LoggingLevel != Zaltefen.LogLevel.LOGOFF)
            {
                SetLoggingLevel(ReflectorSettings.LoggingLevel);
            }


            Zaltefen.Logger.P("[UX] [Startup] Reflector Teacher startup " + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            Zaltefen.Logger.P("[UX] [Startup]  Environment settings");

            Zaltefen.Logger.P("[UX] [Startup]    OsVersion: " + ZaltefenWindowsEnvironment.OsVersion.ToString() + " (" + ZaltefenWindowsEnvironment.OsVersionDescription + ")");
            Zaltefen.Logger.P("[UX] [Startup]    Service Pack: " + ZaltefenWindowsEnvironment.OsVersion.ServicePack);
            Zaltefen.Logger.P("[UX] [Startup]    Is 64-bit OS: " + ZaltefenWindowsEnvironment.Is64BitOs);
            Zaltefen.Logger.P("[UX] [Startup]    Is 64-bit Process: " + ZaltefenWindowsEnvironment.Is64BitProcess);
            Zaltefen.Logger.P("[UX] [Startup]    CurrentDirectory: " + ZaltefenWindowsEnvironment.CurrentDirectory);
            Zaltefen.Logger.P("[UX] [Startup]    CurrentCulture: " + System.Globalization.CultureInfo.CurrentCulture);
            //init renderer preference
            if (App.UseClassicRenderer)
            {
                Zaltefen.Logger.P("[UX] [Startup] [SETTINGS] [Renderer] Using classic renderer");
            }
            else
            {
                RendererDumpDirectX();
            }

            ReflectorLicense.ReflectorNativeInstance = ServerWrapper;

            // Below Vista, a modal message is shown, then CloseReflector runs and the constructor
            // returns. No license, devices, timers or menus are set up in that case.
            if (!ZaltefenWindowsEnvironment.CheckOsVersionMeetsMinimum(ZaltefenWindowsEnvironment.WindowsVersions.Vista))
            {
                MessageWindow windowMessage = new MessageWindow("[UX] [Startup] This version of Windows is not supported.")
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                windowMessage.ShowDialog();

                CloseReflector();
                return;
            }

            //license UI
            if (ReflectorLicense.CheckLicenseIsValid(ReflectorRegistrySettings.LicenseKey) is false)
            {
                string registerKeyFromCommandLine = null;
                string registerKeyFromRegistrationHistoryFile = null;

                // Despite the variable names, a stored key fills both variables.
                // registerKeyFromRegistrationHistoryFile is set only on this branch, which later
                // stops the key from being stored again.
                var storedKey = ZaltefenProgramData.GetStoredKey();

                if (!String.IsNullOrEmpty(storedKey))
                {
                    registerKeyFromRegistrationHistoryFile = storedKey;
                    registerKeyFromCommandLine = storedKey;
                    Zaltefen.Logger.P("[UX] [Startup] [License] Key provided by previous registration on this machine");
                }

                else if (CmdlnArgs != null && CmdlnArgs.Count > 0 && CmdlnArgs.ContainsKey("REGISTER"))
                {
                    registerKeyFromCommandLine = CmdlnArgs["REGISTER"];
                    Zaltefen.Logger.P("[UX] [Startup] [License] Key provided via command-line");
                }

                else if (!String.IsNullOrEmpty(ReflectorRegistrySettings.GetMassDeploymentLicenseKey()))
                {
                    registerKeyFromCommandLine = ReflectorRegistrySettings.GetMassDeploymentLicenseKey();
                    Zaltefen.Logger.P("[UX] [Startup] [License] Key provided via registry");
                }
                else // try to retrieve the registration key from the uninstall data store - in the case that Reflector was silently installed
                {
                    var key = ZaltefenProgramData.GetSilentInstallKey();

                    if (!String.IsNullOrEmpty(key))
                    {
                        registerKeyFromCommandLine = key;
                        Zaltefen.Logger.P("[UX] [Startup] [License] Key provided by silent install");
                    }
                }

                // registerKeyFromCommandLine is still null when none of the four sources gave a
                // key. The formatted result is applied only if it is non-empty and passes
                // validation.
                var formattedKey = ReflectorLicense.FormatLicense(registerKeyFromCommandLine);

                if (!String.IsNullOrEmpty(formattedKey) && ReflectorLicense.CheckLicenseIsValid(formattedKey) is true)
                {
                    ReflectorRegistrySettings.LicenseKey = formattedKey;
                    // Only a key from a source other than the registration history is written to
                    // program data and given a registration date. A key that came from the history
                    // file is not stored again and does not reset its date.
                    if (String.IsNullOrEmpty(registerKeyFromRegistrationHistoryFile))
                    {
                        ZaltefenProgramData.StoreKey((string)formattedKey);
                        SetValueInKVStore("RegistrationDate", ZaltefenConversion.ConvertDateTimeToString(DateTime.Now), true/* restricted */, false);
                    }
                }
            }

            // Checked again because the block above may have just written a valid key into the
            // registry settings.
            if (ReflectorLicense.CheckLicenseIsValid(ReflectorRegistrySettings.LicenseKey) is false)
            {
                //show trial window
                ShowTrialWindow(false);
            }
            else // do session initiation
            {
                // With a valid key, the license object gets this window as its validation
                // callback, and the wrapper's SetPRD call follows right after ValidateBL returns.
                var l = new ReflectorLicense();
                l.ValidateBL(ReflectorRegistrySettings.LicenseKey, this);
                ServerWrapper.SetPRD();
            }

            //attach logger

            ReflectorCommonLogger.AttachCommonLoggingInstance();

            //settings logging

            if (ZaltefenSettings.DidDeleteSettingsFile)
            {
                // If the settings file was deleted during loading, the in-memory settings are
                // saved right away so a settings file exists again before they are logged.
                ReflectorSettings.SaveSettings();
            }
            ReflectorSettings.LogSettings();


            ReflectorRegistrySettings.LogSettings();

            //startup checks
            if (!ReflectorRegistrySettings.DisableAutoUpdates)
            {
                Zaltefen.Logger.P("[UX] [Startup] [UPDATES] Checking for updates");
                App.CheckForUpdates();
            }

            CheckDisplaySizes();

            // Subscribed after the first CheckDisplaySizes call, so the display sizes are already
            // set when a display-settings change first arrives.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            AudioInputDevices = new Dictionary<string, RFServerWrapper.RFWinAudioInputDevice>();
            UpdateAudioInputDevices();

            WebcamDevices = new Dictionary<string, RFServerWrapper.RFWinWebcamDevice>();
            UpdateWebcamDevices();

            // Created here and not at declaration, because the early-return paths above never
            // reach this point.
            WebWindowInstances = new Dictionary<WebWindow.WebWindowTypes, WebWindow>();

            //set timers
            SetTimers();

            // update UI from Preference settings
            CheckSavedSettings();

            //get ready to display
            CreateMainContextMenu();
            CreateRecordModeSelectionContextMenu();

            // These dictionaries are created after the menus are built but before any
            // paired-remote or connection indicator refresh, which may read them.
            ConnectedDevices = new Dictionary<int, Device>();
            ConnectedDevicesWaitingOnPrompt = new Dictionary<int, Device>();
            DevicesPromptedAndApproved = new Dictionary<string, Device.PromptResults>();

            RefreshPairedRemotes();
            RefreshDirectorConnectedIndicator();
            RefreshStudentConnectedIndicator();

            CheckWebViewBrowserCompatibility();

            // If the license path opened a trial window, startup finishing is put off and
            // IsWaitingForContinueTrial marks it as pending. Otherwise FinalizeStartup runs now.
            if (TrialWindowInstance == null)
            {
                FinalizeStartup();
            }
            else
            {
                IsWaitingForContinueTrial = true;
            }

            //send initial recording settings
            UpdateServerWithRecordingSettings(null, null);

            //non-supported environments
            if (!ZaltefenWindowsEnvironment.CheckOsVersionMeetsMinimum(ZaltefenWindowsEnvironment.WindowsVersions.Windows_7))
            {
                Device.OSREQUIRESLISTBOXSPACER = true;
            }
        }
        #endregion
        #region Private Functions

        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked About menu item");
            ShowAboutWindow();
        }

        private void AboutWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("About window closed");
            AboutWindowInstance = null;
        }

        private void AudioMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked audio menu item");

            // Checks the exact runtime type, so a subclass of MenuItem would be ignored. A null
            // Tag stands for the voice-over-off entry, and any other Tag is cast to an audio input
            // device.
            if (sender != null && sender.GetType() == typeof(MenuItem))//notification menu item clicked
            {
                var menuItem = (MenuItem)sender;

                if (menuItem.Tag == null)//voice over off clicked
                {
                    SetSelectedAudioSource(null);
                }
                else//audio, not VO
                {
                    var audioInputDevice = (RFServerWrapper.RFWinAudioInputDevice)menuItem.Tag;
                    SetSelectedAudioSource(audioInputDevice);
                }
            }
        }

        private void BroadcastAll_Click(object sender, RoutedEventArgs e)
        {
            // The record icon is hidden with Visibility.Hidden rather than Collapsed, so the
            // button keeps its layout size when the icons are swapped.
            RecordingMode = RecordMode.Broadcast;
            RecordModeRecordIcon.Visibility = Visibility.Hidden;
            RecordModeBroadcastIconViewbox.Visibility = Visibility.Visible;
            RecordModeButtonTextBlock.Text = Properties.Resources.Broadcast;
        }

        private void CheckForUpdatesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked check for updates menu item");

            // A message is shown only when no updates are found. When updates exist,
            // App.CheckForUpdates handles what happens next.
            bool updatesAvailable = App.CheckForUpdates();

            if (updatesAvailable is false)
            {
                MessageWindow window = new MessageWindow("No updates available at this time.")
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                window.ShowDialog();
            }
        }

        private void CheckProcesses_Click(object sender, RoutedEventArgs e)
        {
            // Lists every process sharing this process's name in the log, then notes whether more
            // than one is running. The process list is read a second time for the count.
            var processName = Process.GetCurrentProcess().ProcessName;
            Zaltefen.Logger.V("Getting processes with name " + processName);

            var processes = Process.GetProcessesByName(processName);
            foreach (var process in processes)
            {
                Zaltefen.Logger.V(process.ProcessName);
            }

            if (Process.GetProcessesByName(processName).Length > 1)
            {
                Zaltefen.Logger.V("   another process with same name running: " + processName);
            }
        }

        private void ClassHubIntroWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("[UX] ClassHub intro window closed");
            // DoNotShowAgain is read before the field is cleared, because the handler reads it
            // from the field rather than from sender.
            if (ClassHubIntroWindowInstance.DoNotShowAgain)
            {
                ServerWrapper.ClassHubSetHideIntroWindow(true);
            }

            ClassHubIntroWindowInstance = null;
            // The menu is shown again once the intro window is gone.
            ShowMenu();
        }

        private void ClearYouTubeAuth_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked Clear YouTube Auth menu item");

            ClearYouTubeAuth(this);
        }

        private void ConnectedDeviceEjectButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked device disconnect button");
            if (sender != null && sender.GetType() == typeof(Button))
            {
                var button = (Button)sender;
                if (button.Tag != null)
                {
                    // Tag holds the boxed client id. The false argument is passed to
                    // CloseConnection for this user-initiated disconnect.
                    var clientId = (int)button.Tag;
                    CloseConnection(clientId, false);
                }
            }
        }

        private void ConnectedDeviceIsDeviceEmphasizedButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked emphasize device button");

            if (sender != null && sender.GetType() == typeof(Button))
            {
                var button = (Button)sender;
                if (button.Tag != null)
                {
                    var clientId = (int)button.Tag;
                    ToggleDeviceIsEmphasized(clientId, updateServer: true);
                }
            }
        }

        private void ConnectedDeviceIsDeviceVisibleButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked device visibility button");

            if (sender != null && sender.GetType() == typeof(Button))
            {
                var button = (Button)sender;
                if (button.Tag != null)
                {
                    var clientId = (int)button.Tag;

                    // Does nothing if the client id is no longer connected or maps to null.
                    // Otherwise it flips the device's current visibility.
                    if (ConnectedDevices.ContainsKey(clientId))
                    {
                        var device = ConnectedDevices[clientId];

                        if (device != null)
                        {
                            SetDeviceVisibility(device, !device.ClientIsVisible);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Two paths share this handler. A right-click with debug options on opens a one-item
        /// context menu whose item carries the client id, and the method returns. Any other click
        /// brings that device's window forward.
        /// </summary>
        private void ConnectedDeviceListBoxNameGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // this is attached to the name grid restore button.
            // we are doing stuff here just in case these buttons get disabled, then we will get no events

            //make sure necessary objects are present, then the right place was clicked
            if (sender == null || sender.GetType() != typeof(Grid)) { return; }
            var button = (Grid)sender;
            // Tag must be a boxed int, and at least one device window must be open. Otherwise the
            // click is ignored before any lookup.
            if (button.Tag == null || button.Tag.GetType() != typeof(int) || DeviceWindow.OpenDeviceWindows == null || DeviceWindow.OpenDeviceWindows.Count < 1) { return; }
            var clientId = (int)button.Tag;

            // Show debug menu
            if (ReflectorConfigSettings.ShowDebugMenuOptions && e.ChangedButton == MouseButton.Right)
            {
                var contextMenu = new ContextMenu();
                var menuItem = new MenuItem();

                menuItem.IsCheckable = false;

                menuItem.Tag = clientId;
                menuItem.Header = "Log device/window data";
                menuItem.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                menuItem.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                menuItem.Click += new RoutedEventHandler(this.ShowUiOutputMenuItem_Click);

                contextMenu.Items.Add(menuItem);
                // The menu is assigned to the grid and opened in code, so it shows on this click
                // without waiting for WPF's own context-menu gesture.
                button.ContextMenu = contextMenu;
                button.ContextMenu.IsOpen = true;

                return;
            }


            // see if there is am open DeviceWindow and advanced to the window for it

            DeviceWindow deviceWindow = (DeviceWindow.OpenDeviceWindows[clientId]);

            // The window is activated only when its device is visible and not streaming audio
            // only, because an audio-only stream has nothing on screen to bring forward.
            if (deviceWindow != null && deviceWindow.Device.ClientIsVisibleAndIsNotStreamingAudioOnly)
            {
                deviceWindow.Activate();
            }
        }


        private void Debug_Click(object sender, RoutedEventArgs e)
        {
            new DebugWindow { Owner = this }.Show();
        }



        private void DeviceFrameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked device frame menu item");

            if (sender != null && sender.GetType() == typeof(MenuItem))
            {
                var menuItem = (MenuItem)sender;
                // Tag must be exactly a KeyValuePair of device and frame. The frame is selected
                // first and then shown only if the device had no frame on screen, so choosing a
                // frame also turns framing on.
                if (menuItem.Tag != null && menuItem.Tag.GetType() == typeof(KeyValuePair<Device, DeviceFrame>))
                {
                    var deviceKvp = ((KeyValuePair<Device, DeviceFrame>)menuItem.Tag);
                    Device device = deviceKvp.Key;
                    var deviceFrame = deviceKvp.Value;

                    SetSelectedDeviceFrame(device, deviceFrame, true);
                    if (!device.IsFrameShown)
                    {
                        ShowFrame(device, true, true);
                    }
                }
            }
        }

        private void DeviceFrameIcon_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked device frame button");


            if (sender != null && sender.GetType() == typeof(Button))
            {
                var button = ((Button)sender);
                if (button.Tag != null)
                {
                    var clientId = (int)button.Tag;
                    // The button itself is passed along, apparently so the frame menu can be
                    // positioned against it.
                    ShowSelectFrameContextMenu(clientId, button);
                }
            }
        }

        private void DevicePromptWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("Device prompt window closed");
            DevicePromptWindowInstance = null;
        }

        private void DeviceWindow_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("Device window closed");


            if (sender != null && sender.GetType() == typeof(DeviceWindow))
            {
                // Only a closing DeviceWindow forces the remaining device windows to be
                // rearranged.
                UpdateDeviceWindowLayout(forceArrange: true);
            }


        }

        private void EnterLicenseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked enter license menu item");

            // Set before the trial window opens, so startup is marked as waiting while a license
            // is entered from the menu.
            IsWaitingForContinueTrial = true;
            ShowTrialWindow(true);
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked exit menu item");

            CloseReflector();
        }

        private void FullScreenBackgroundWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("Full screen background window closed");
            FullScreenBackgroundWindowInstance = null;
        }

        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked fullscreen button");
            // The button and the fullscreen command both just flip IsFullScreen through
            // SetFullScreen, so they always agree.
            SetFullScreen(!IsFullScreen);
        }

        private void FullScreenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Zaltefen.Logger.P("Fullscreen command executed");
            SetFullScreen(!IsFullScreen);
        }

        private void HeaderAudioButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked header audio button");
            SetIsVoiceOverOn(!IsVoiceOverOn);
        }

        private void HeaderAudioSourceSelectionButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked header audio source button");
            // The button is disabled only while the context menu is being built and shown, then
            // enabled again once that call returns.
            HeaderAudioSourceSelectionButton.IsEnabled = false;
            ShowHeaderAudioButtonContextMenu();
            HeaderAudioSourceSelectionButton.IsEnabled = true;
        }

        private void HeaderEditNameButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPreferencesWindow();
            // Opens preferences on the General tab, unchecks the system-name option so a custom
            // name can be typed, and puts the caret after the existing name. HeaderText_MouseDown
            // does the same.
            PreferencesWindowInstance.PreferencesTabControl.SelectedItem = PreferencesWindowInstance.PreferencesTabControlGeneralTab;
            PreferencesWindowInstance.UseSystemNameCheckBox.IsChecked = false;
            PreferencesWindowInstance.BroadcastNameTextBox.Focus();
            PreferencesWindowInstance.BroadcastNameTextBox.CaretIndex = PreferencesWindowInstance.BroadcastNameTextBox.Text.Length;
        }
        private void HeaderText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowPreferencesWindow();
            PreferencesWindowInstance.PreferencesTabControl.SelectedItem = PreferencesWindowInstance.PreferencesTabControlGeneralTab;
            PreferencesWindowInstance.UseSystemNameCheckBox.IsChecked = false;
            PreferencesWindowInstance.BroadcastNameTextBox.Focus();
            PreferencesWindowInstance.BroadcastNameTextBox.CaretIndex = PreferencesWindowInstance.BroadcastNameTextBox.Text.Length;
        }
        private void HeaderWebcamButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked header webcam button");

            // The webcam button is disabled while the webcam state toggles, which stops a second
            // click from starting another toggle before the first one finishes.
            HeaderWebcamButton.IsEnabled = false;
            SetIsWebcamOn(!IsWebcamOn);
            HeaderWebcamButton.IsEnabled = true;
        }

        private void HeaderWebcamSelectionButton_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked header webcam selection button");
            ShowHeaderWebcamButtonContextMenu();
        }

        private void HelpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked help menu item");
            ShowHelp();
        }

        private void LiveStreamSetupWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("Live stream setup window closed");
            // The null check leaves the field as it was when it is already null.
            if (LiveStreamSetupWindowInstance != null)
            {
                LiveStreamSetupWindowInstance = null;
            }
        }

        private void MainWindow_Activated(object sender, EventArgs e)
        {
            Zaltefen.Logger.V("Main window activated");
            // Records that the window has been activated at least once.
            HasBeenActivated = true;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.V("Main window loaded");

            // The result is kept, so later code can tell whether the session-change handler was
            // actually registered.
            UserSessionChangedHandlerRegistered = ZaltefenWindowsSystemFunctions.RegisterSessionChangeHandler(this, new RoutedEventHandler(UserSession_Changed));
        }

        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            Zaltefen.Logger.V("Network address change detected");

            // The broadcast is restarted only when the check finds it necessary, so unrelated
            // address changes leave it running.
            if (CheckIfRestartBroadcastRequired() is true)
            {
                RestartBroadcast();
            }
        }

        private void NoFrameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked No Frame menu item");
            if (sender != null && sender.GetType() == typeof(MenuItem))
            {
                var menuItem = (MenuItem)sender;
                if (menuItem.Tag != null && menuItem.Tag.GetType() == typeof(KeyValuePair<Device, DeviceFrame>))
                {
                    var deviceKvp = ((KeyValuePair<Device, DeviceFrame>)menuItem.Tag);
                    Device device = deviceKvp.Key;

                    // Only the device from the Tag pair is used. Its frame is hidden, and the
                    // selected frame value is ignored.
                    ShowFrame(device, false, true);
                }
            }
        }

        private void OnScreenWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("On screen code window closed");
            OnScreenWindowInstance = null;
        }

        private void PreferencesWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("Preferences window closed");
            PreferencesWindowInstance = null;
        }

        private void QuickConnectGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Zaltefen.Logger.P("[UX] User clicked Quick Connect");
            ShowQuickConnectWindow();
        }

        private void QuickConnectWindowInstance_Closed(object sender, EventArgs e)
        {
            Zaltefen.Logger.P("Quick Connect window closed");
            QuickConnectWindowInstance = null;
            // Closing the window also tells the server to stop showing Quick Connect, keeping the
            // server's flag in step with the UI.
            ServerWrapper.SetShowQuickConnectWindow(false);
        }

        /// <summary>
        /// A pairing window the user closed is forgotten, so it is not closed again.
        /// </summary>
        private void RemotePairingWindowInstance_Closed(object sender, EventArgs e)
        {
            // A newer pairing window may have replaced this one in the field. Clearing the field
            // only when sender matches stops an old window from wiping out the reference to a
            // newer one.
            if (sender == RemotePairingWindowInstance)
            {
                RemotePairingWindowInstance = null;
            }
        }

        private void RecordAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RecordingMode = RecordMode.Record;
            RecordModeRecordIcon.Visibility = Visibility.Visible;
            RecordModeBroadcastIconViewbox.Visibility = Visibility.Hidden;
            // Unlike the broadcast label, which comes from resources, this label is set as literal
            // text.
            RecordModeButtonTextBlock.Text = "Record All";
        }
        #endregion
    }
}
