/*
 * Applies user settings to the native server wrapper, opens and reuses the app's secondary
 * windows, and keeps the maps of connected devices and device windows in step with client
 * connections. SettingsDidChange batches its server calls between BeginTransaction and
 * EndTransaction, and clears each setting's changed flag once that setting has been applied. Most
 * Show methods follow one pattern: create the window into a field only when that field is null,
 * hook its Closed handler, set an Owner if the main window is ready, then Show and Activate.
 * Devices are keyed by client index in ConnectedDevices, ConnectedDevicesWaitingOnPrompt,
 * DeviceWindow.OpenDeviceWindows and DeviceWindow.WebcamWindows. UpdateDeviceWithClientInfo merges
 * a client connection into these maps, and the static CloseConnection removes an index from all of
 * them through MainWindowInstance before updating full screen, recording and live stream state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows.Threading;
using RFServerWrapper;
using System.Windows.Interop;
using System.Diagnostics;
using System.Timers;
using Newtonsoft.Json;
using Google.Apis.YouTube.v3.Data;
using ZaltefenWPFControls;
using ZaltefenWPFObjects;
using Zaltefen;
using Microsoft.Win32;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IRFServerWrapperCallback, ISQLicenseValidationCallback
    {
        #region CONTROL METHODS

        /// <summary>
        /// Pushes settings to the server. With checkForChanges false, every setting below is
        /// applied. With true, only settings whose ValueChanged flag is set are applied, and each
        /// flag is reset afterwards so a later call skips it. The window options near the end are
        /// sent on every call either way.
        /// </summary>
        internal void SettingsDidChange(bool checkForChanges)
        {
            // Every setter call in this method runs between this call and the EndTransaction call
            // at the end.
            ServerWrapper.BeginTransaction();

            //If I restart the server with a different broadcast name, it won't be able to find the previous reflector.name
            //entry in the registry to kill it, so we have to do this before killing the server and killing the advertiser
            if (!checkForChanges || ReflectorSettings.BroadcastNameValueChanged)
            {
                SetBroadcastName(ReflectorSettings.BroadcastName);
                ReflectorSettings.BroadcastNameValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.DefaultResolutionValueChanged)
            {
                SetDefaultResolution(ReflectorSettings.DefaultResolution);
                ReflectorSettings.DefaultResolutionValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.DisableAirPlayValueChanged)
            {
                SetDisableAirPlay(ReflectorSettings.DisableAirPlay);
                ReflectorSettings.DisableAirPlayValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.DisableChromecastValueChanged)
            {
                SetDisableChromecast(ReflectorSettings.DisableChromecast);
                ReflectorSettings.DisableChromecastValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.DisableMiracastValueChanged)
            {
                SetDisableMiracast(ReflectorSettings.DisableMiracast);
                ReflectorSettings.DisableMiracastValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.AllowReflectorRemoteDiscoveryValueChanged) 
            {
                SetEnableReflectorRemoteBroadcast(ReflectorSettings.AllowReflectorRemoteDiscovery);
                ReflectorSettings.AllowReflectorRemoteDiscoveryValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.AllowReflectorStudentDiscoveryValueChanged)
            {
                SetEnableReflectorStudentBroadcast(ReflectorSettings.AllowReflectorStudentDiscovery);
                ReflectorSettings.AllowReflectorStudentDiscoveryValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.LoggingLevelValueChanged)
            {
                SetLoggingLevel(ReflectorSettings.LoggingLevel);
                ReflectorSettings.LoggingLevelValueChanged = false;
            }

            if (!checkForChanges || ReflectorSettings.OnConnectionValueChanged)
            {
                SetDeviceStartupVisibilityMode(ReflectorSettings.OnConnection);
                ReflectorSettings.OnConnectionValueChanged = false;
            }

            // Security mode and password share one block, so a change to either re-applies the
            // mode. The password is sent only in Simple mode with a non-empty password. For
            // example, Simple mode with an empty password applies the mode and makes no
            // SetPassword call.
            if (!checkForChanges || ReflectorSettings.SecurityValueChanged || ReflectorSettings.PasswordValueChanged)
            {
                SetPasswordMode(ReflectorSettings.Security);
                if ((ReflectorSettings.Security == RFServerWrapperPasswordMode.RFServerWrapperPasswordModeSimple) && !String.IsNullOrEmpty(ReflectorSettings.Password))
                {
                    SetPassword(ReflectorSettings.Password);
                }
                // Both flags are cleared even when no password was sent, so the same change is not
                // applied again on the next checked call.
                ReflectorSettings.SecurityValueChanged = false;
                ReflectorSettings.PasswordValueChanged = false;

            }

            if (!checkForChanges || ReflectorSettings.CustomBaseAudioPortValueChanged)
            {
                SetCustomBaseAudioPort(ReflectorSettings.CustomBaseAudioPort);
                ReflectorSettings.CustomBaseAudioPortValueChanged = false;
            }

            #region EXTRA

            //Extra/Hidden/Local Settings

            if (ReflectorSettings.UseSystemName)
            {
                // This block runs after SetBroadcastName above. In this call it only changes the
                // stored name and, further down, the header text. Settings are saved only when the
                // machine name differs from the stored name, so repeated calls do not rewrite the
                // settings each time.
                bool settingsNeedSaved = false;

                if (ReflectorSettings.BroadcastName != Environment.MachineName)
                {
                    settingsNeedSaved = true;

                }

                ReflectorSettings.BroadcastName = Environment.MachineName;

                if (settingsNeedSaved)
                {
                    ReflectorSettings.SaveSettings();
                }
            }

            #endregion //EXTRA

            // The header shows the name as it stands after the system-name override above.
            HeaderText.Text = ReflectorSettings.BroadcastName;

            #region UPDATE DEVICE WINDOW SETTINGS

            // Each open device window gets the current always-on-top and client-name options. The
            // null and count checks skip this step when no device windows exist.
            if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count > 0)
            {
                foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
                {
                    deviceWindow.Topmost = ReflectorSettings.AlwaysOnTop;
                    deviceWindow.UpdateShowClientNameOption(ReflectorSettings.ShowClientName);
                }
            }

            #endregion //UPDATE DEVICE WINDOW SETTINGS

            // Unlike the flagged settings above, these values are sent on every call, whether
            // checkForChanges is true or false.
            ServerWrapper.SetAlwaysOnTop(ReflectorSettings.AlwaysOnTop);
            ServerWrapper.SetShowClientName((int)ReflectorSettings.ShowClientName);
            ServerWrapper.SetDefaultScaling(ReflectorSettings.DefaultScale);
            ServerWrapper.SetDefaultIsFullscreen(ReflectorSettings.DisplayFullscreen);
            ServerWrapper.SetShowFrame(ReflectorSettings.ShowFrame);
            ServerWrapper.SetUseDesktopForFullscreenBackground(ReflectorSettings.UseDesktopBackground);
            ServerWrapper.SetLaunchAtLogin(ReflectorRegistrySettings.LaunchAtLogin);

            // The full-screen background is redrawn only while full screen is active and its
            // window exists, so a background setting change shows at once.
            if (IsFullScreen && FullScreenBackgroundWindowInstance != null)
            {
                FullScreenBackgroundWindowInstance.ApplyBackground();
            }

            ServerWrapper.EndTransaction();
        }
        internal void SetVoiceOverVolume(double volume)
        {
            ServerWrapper.SetVoiceOverVolume(volume);
        }
        
        /// <summary>
        /// Creates the About window only when the field is null. Later calls reuse and re-show the
        /// same instance, and its Owner is set on every call.
        /// </summary>
        private void ShowAboutWindow()
        {
            Logger.P("About window opened");
            if (AboutWindowInstance == null)
            {
                AboutWindowInstance = new AboutWindow();
                AboutWindowInstance.Closed += AboutWindowInstance_Closed;
            }
            AboutWindowInstance.Owner = this;
            AboutWindowInstance.Show();
            AboutWindowInstance.Activate();
        }
        /// <summary>
        /// Owner is assigned only at creation, and only once the main window is loaded and has been
        /// activated. An intro window created earlier than that stays without an owner.
        /// </summary>
        private void ShowClassHubIntroWindow()
        {
            if (ClassHubIntroWindowInstance == null)
            {
                ClassHubIntroWindowInstance = new ClassHubIntroWindow();

                if (this.IsLoaded && this.HasBeenActivated)
                {
                    ClassHubIntroWindowInstance.Owner = this;
                }

                ClassHubIntroWindowInstance.Closed += ClassHubIntroWindowInstance_Closed;
            }
            ClassHubIntroWindowInstance.Show();
            ClassHubIntroWindowInstance.Activate();
        }
        /// <summary>
        /// Forwards to the device's open window. Nothing happens when no window is open for that
        /// client index.
        /// </summary>
        private void ShowFrame(Device device, bool showFrame, bool sendUpdateToServer)
        {
            if (DeviceWindow.OpenDeviceWindows.ContainsKey(device.ClientIndex))
            {
                DeviceWindow deviceWindow = DeviceWindow.OpenDeviceWindows[device.ClientIndex];
                deviceWindow.ExecuteShowFrameCommand(showFrame, sendUpdateToServer);
            }
        }
        /// <summary>
        /// Clears any menu on the audio button. It then builds a fresh menu on every call and
        /// attaches it to the source selection button, so the items reflect the current audio state
        /// when the menu opens.
        /// </summary>
        private void ShowHeaderAudioButtonContextMenu()
        {
            if (HeaderAudioButton.ContextMenu != null)
            {
                HeaderAudioButton.ContextMenu = null;
            }
            ContextMenu contextMenu = GenerateHeaderAudioContextMenu(AudioMenuItem_Click, VoiceOverVolumeSlider_ValueChanged);
            HeaderAudioSourceSelectionButton.ContextMenu = contextMenu;
            HeaderAudioSourceSelectionButton.ContextMenu.IsOpen = true;
        }
        /// <summary>
        /// Rebuilds the webcam menu on every call. The menu starts with a separator, followed by
        /// one checkable item per device, checked when that device is selected. Each item's Tag
        /// holds its device for the click handler. A null or empty device list still opens an empty
        /// menu.
        /// </summary>
        private void ShowHeaderWebcamButtonContextMenu()
        {
            if (HeaderWebcamButton.ContextMenu != null)
            {
                HeaderWebcamButton.ContextMenu = null;
            }

            ContextMenu contextMenu = new ContextMenu();
            List<RFWinWebcamDevice> webcamDevices = GetWebcamDevices();

            if (webcamDevices != null)
            {
                if (webcamDevices.Count > 0)
                {
                    Separator contextMenuSeparator = new Separator();
                    contextMenu.Items.Add(contextMenuSeparator);

                    foreach (RFWinWebcamDevice webcamDevice in webcamDevices)
                    {
                        MenuItem item = new MenuItem();
                        item.IsCheckable = true;
                        item.IsChecked = webcamDevice.IsSelected;
                        item.Header = webcamDevice.Name;
                        item.Tag = webcamDevice;
                        item.Click += new RoutedEventHandler(WebcamMenuItem_Click);
           
                        contextMenu.Items.Add(item);
                    }
                }
            }
            HeaderWebcamSelectionButton.ContextMenu = contextMenu;
            HeaderWebcamSelectionButton.ContextMenu.IsOpen = true;
        }
        /// <summary>
        /// Opens the help URL through the shell by passing it to Process.Start.
        /// </summary>
        private void ShowHelp()
        {
            System.Diagnostics.Process.Start(App.GetHelpUrl());
        }
        /// <summary>
        /// The destination type is passed to the constructor only on creation. If a setup window
        /// already exists, a different type is only logged, and the existing window is shown with
        /// its original type.
        /// </summary>
        private void ShowLiveStreamSetupWindow(LiveStreamData.LiveStreamDestinationTypes streamDestinationType)
        {
            Logger.P("Live stream (" + streamDestinationType.ToString() + ") window opened");
            if (LiveStreamSetupWindowInstance == null)
            {
                LiveStreamSetupWindowInstance = new LiveStreamSetupWindow(streamDestinationType);
                LiveStreamSetupWindowInstance.Closed += LiveStreamSetupWindowInstance_Closed;
            }
            if (this.IsVisible)
            {
                LiveStreamSetupWindowInstance.Owner = this;
            }
            LiveStreamSetupWindowInstance.Show();
            LiveStreamSetupWindowInstance.Activate();
        }
        private void ShowMenu()
        {
            ShowMenu(false);
        }
        /// <summary>
        /// AbortShowWindow is a one-shot request. The first call that sees it consumes and resets
        /// it without showing the window, and the next call shows the window normally.
        /// </summary>
        private void ShowMenu(bool keepMinimized)
        {
            if (AbortShowWindow)
            {
                Logger.P("Aborted showing main window");
                AbortShowWindow = false;
                return;
            }

            Logger.P("Main window opened");

            // The quick connect code is refreshed and the device list rebuilt before the window is
            // shown, so it never appears with stale values.
            UpdateQuickConnectCode();
            this.Visibility = Visibility.Visible;
            RefreshConnectedDevicesList();

            try
            {
                this.Show();
                // keepMinimized shows the window but leaves it minimized without activating it.
                // Otherwise the window is activated and restored to Normal.
                if (keepMinimized)
                {
                    this.WindowState = System.Windows.WindowState.Minimized;
                }
                else
                {
                    this.Activate();
                    this.WindowState = System.Windows.WindowState.Normal;
                }
            }
            catch (Exception ex)
            {
                // A failure in Show or in the state change is logged and not rethrown. Topmost is
                // still applied below.
                Logger.P("Unable to show main window.  Exception: " + ex.Message);
            }

            {
                this.Topmost = ReflectorSettings.AlwaysOnTop;
            }
        }
        private void ShowPreferencesWindow()
        {
            if (PreferencesWindowInstance == null)
            {
                PreferencesWindowInstance = new PreferencesWindow();
                PreferencesWindowInstance.Closed += PreferencesWindowInstance_Closed;
            }
            if (this.IsVisible)
            {
                PreferencesWindowInstance.Owner = this;
            }
            PreferencesWindowInstance.Show();
            PreferencesWindowInstance.Activate();
        }
        /// <summary>
        /// On creation, the window gets the passed device through its constructor and then every
        /// device in ConnectedDevicesWaitingOnPrompt. Once the window exists, later calls add only
        /// the passed device.
        /// </summary>
        private void ShowPromptToApproveWindow(Device device)
        {
            if (DevicePromptWindowInstance == null)
            {
                DevicePromptWindowInstance = new DevicePromptWindow(device);
                DevicePromptWindowInstance.Owner = this;

                foreach (KeyValuePair<int, Device> keyValuePair in ConnectedDevicesWaitingOnPrompt)
                {
                    DevicePromptWindowInstance.AddDevice(keyValuePair.Value);
                }

                DevicePromptWindowInstance.Closed += DevicePromptWindowInstance_Closed;
            }
            else
            {
                DevicePromptWindowInstance.AddDevice(device);
            }

            DevicePromptWindowInstance.Show();
            DevicePromptWindowInstance.Activate();
        }
        /// <summary>
        /// Does nothing when no network is available. Otherwise it refreshes the code and builds
        /// the QR image from raw pixels returned by the server.
        /// </summary>
        private void ShowQuickConnectWindow()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return;
            }

            UpdateQuickConnectCode();

            string quickConnectCode = QuickConnectCode;

            byte[] quickConnectQRPixelBuffer = null;
            int quickConnectQRPixelWidth = 0;
            int quickConnectQRPixelHeight = 0;
            ServerWrapper.GetQuickConnectQRPixels(ref quickConnectQRPixelBuffer, ref quickConnectQRPixelWidth, ref quickConnectQRPixelHeight);
            // Bgr32 uses 4 bytes per pixel, so the stride passed below is 4 * width. For example,
            // a QR image 200 pixels wide has rows of 800 bytes, and the buffer holds 800 * height
            // bytes.
            WriteableBitmap quickConnectQRCode = new WriteableBitmap(quickConnectQRPixelWidth, quickConnectQRPixelHeight, 96, 96, PixelFormats.Bgr32, null);
            quickConnectQRCode.WritePixels(
                new Int32Rect(0, 0, quickConnectQRPixelWidth, quickConnectQRPixelHeight),
                quickConnectQRPixelBuffer,
                4 * quickConnectQRPixelWidth,
                0);

            // The window is topmost and gets its owner only at creation. The code and QR image are
            // updated on every call, so re-showing it picks up a new code.
            if (QuickConnectWindowInstance == null)
            {
                QuickConnectWindowInstance = new QuickConnectWindow();

                if (this.IsLoaded && this.HasBeenActivated)
                {
                    QuickConnectWindowInstance.Owner = this;
                }

                QuickConnectWindowInstance.Topmost = true;
                QuickConnectWindowInstance.Closed += QuickConnectWindowInstance_Closed;
            }
            QuickConnectWindowInstance.SetQuickConnectCode(quickConnectCode);
            QuickConnectWindowInstance.SetQRCodeImageSource(quickConnectQRCode);
            QuickConnectWindowInstance.Show();

            // Tells the server the quick connect window is shown, after the window has been
            // displayed.
            ServerWrapper.SetShowQuickConnectWindow(true);
        }
        /// <summary>
        /// A null device name is ignored. Otherwise any existing pairing window is closed and a new
        /// one is always created, so at most one pairing window is open at a time.
        /// </summary>
        private void ShowRemotePairingWindow(string device, int deviceId)
        {
            if (device == null)
            {
                return;
            }

            CloseRemotePairingWindow();

            RemotePairingWindowInstance = new RemotePairingWindow(ZaltefenConversion.ConvertSpecialChars(device), deviceId);
            RemotePairingWindowInstance.Closed += RemotePairingWindowInstance_Closed;

            if (this.IsVisible)
            {
                RemotePairingWindowInstance.Owner = this;
            }

            RemotePairingWindowInstance.Show();
        }
        /// <summary>
        /// Returns without opening a menu when the index is not among the connected devices, or
        /// when the generated item list is null or empty.
        /// </summary>
        private void ShowSelectFrameContextMenu(int index, Button button)
        {
            ContextMenu contextMenu = new ContextMenu();
            Device device = null;
            if (ConnectedDevices.ContainsKey(index))
            {
                device = ConnectedDevices[index];
            }
            if (device == null)
            {
                return;
            }

            List<MenuItem> menuItems = GenerateFrameSelectionContextMenu(device, DeviceFrameMenuItem_Click, NoFrameMenuItem_Click);

            if (menuItems == null || menuItems.Count < 1)
            {
                return;
            }

            foreach (MenuItem menuItem in menuItems)
            {
                contextMenu.Items.Add(menuItem);
            }

            button.ContextMenu = contextMenu;
            button.ContextMenu.IsOpen = true;

            Logger.P("Showing device (" + device.Name + ") frame selection menu");
        }
        /// <summary>
        /// Opens the settings menu only if it is not already open. The button's ContextMenu is used
        /// directly, without a null check.
        /// </summary>
        private void ShowSettingsButtonContextMenu()
        {
            if (!SettingsButton.ContextMenu.IsOpen)
            {
                SettingsButton.ContextMenu.IsOpen = true;
            }
        }
        /// <summary>
        /// Reuses the trial window when one exists. showEnterLicense switches it to the license key
        /// entry view before it is shown.
        /// </summary>
        private void ShowTrialWindow(bool showEnterLicense)
        {
            if (TrialWindowInstance == null)
            {
                TrialWindowInstance = new TrialWindow();
                TrialWindowInstance.Closed += TrialWindowInstance_Closed;
            }
            if (showEnterLicense)
            {
                TrialWindowInstance.ShowEnterLicenseKey(true);
            }

            TrialWindowInstance.Show();
            TrialWindowInstance.Activate();
        }
        private WebWindow ShowWebWindow(string url)
        {
            return ShowWebWindow(url, WebWindow.WebWindowTypes.Generic);
        }
        /// <summary>
        /// Keeps one window per window type in WebWindowInstances. The URL, title and message
        /// handler setting are applied only at creation. A later call with a different URL re-shows
        /// the existing window of that type without changing its Url.
        /// </summary>
        private WebWindow ShowWebWindow(string url, WebWindow.WebWindowTypes webWindowType)
        {
            WebWindow instance = null;

            if (WebWindowInstances.ContainsKey(webWindowType))
            {
                instance = WebWindowInstances[webWindowType];
            }

            if (instance == null)
            {
                bool disableMessageHandler = false;
                // The ClassHub portal window is created with its message handler disabled. Its
                // title gets the configured portal URL appended, as in "ClassHub - " followed by
                // the URL, when one is set.
                if (webWindowType == WebWindow.WebWindowTypes.ClassHubClassroomOpsPortal)
                {
                    disableMessageHandler = true;
                }

                instance = new WebWindow(disableMessageHandler);
                instance.Url = url;
                instance.WebWindowType = webWindowType;

                if (webWindowType == WebWindow.WebWindowTypes.ClassHubClassroomOpsPortal)
                {
                    instance.Title = "ClassHub";
                    if (!String.IsNullOrEmpty(ReflectorConfigSettings.ClassHubPortalUrl))
                    {
                        instance.Title += " - " + ReflectorConfigSettings.ClassHubPortalUrl;
                    }
                }

                instance.Closed += WebWindowInstance_Closed;
                
                WebWindowInstances.Add(webWindowType, instance);
            }

            instance.Show();
            instance.Activate();

            return instance;
        }
        /// <summary>
        /// Starts the native server with the stored broadcast name, password and default
        /// resolution.
        /// </summary>
        private void StartupServerThread()
        {
            Logger.V("Startup server thread");
            ServerWrapper.NativeRun(ReflectorSettings.BroadcastName, ReflectorSettings.Password, ReflectorSettings.DefaultResolution);
        }
        /// <summary>
        /// Replaces the snapshot on every call. It stays empty when no network is available. Only
        /// interfaces that pass CheckIfValidBroadcastInterface are recorded, keyed by interface Id.
        /// A repeated Id replaces the earlier entry, so the last status seen is kept.
        /// </summary>
        private void StoreStateOfBroadcastNetworkInterfaces()
        {
            BroadcastNetworkInterfaceStates = new Dictionary<string, OperationalStatus>();
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                NetworkInterface[] allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface networkInterface in allInterfaces)
                {
                    if (CheckIfValidBroadcastInterface(networkInterface))
                    {
                        if (BroadcastNetworkInterfaceStates.ContainsKey(networkInterface.Id))
                        {
                            BroadcastNetworkInterfaceStates.Remove(networkInterface.Id);
                        }
                        BroadcastNetworkInterfaceStates.Add(networkInterface.Id, networkInterface.OperationalStatus);
                    }
                }
            }
        }
        /// <summary>
        /// At most one device stays emphasized. The target device's flag flips, and every other
        /// device is cleared.
        /// </summary>
        private void ToggleDeviceIsEmphasized(int index, bool updateServer)
        {
            foreach (Device device in ConnectedDevices.Values)
            {
                if (device.ClientIndex == index)
                {
                    device.IsDeviceEmphasized = !device.IsDeviceEmphasized;
                }
                else
                {
                    device.IsDeviceEmphasized = false;
                }
            }

            UpdateDeviceWindowLayout(true);

            if (updateServer)
            {
                // The server's flag is flipped from the server's own current value for this
                // client, not copied from the local device's flag.
                bool isEmphasized = !ServerWrapper.GetClientEmphasized(index);
                ServerWrapper.SetClientEmphasized(index, isEmphasized);
            }
        }
        /// <summary>
        /// Merges a client connection into the device maps and returns the device only when it is
        /// not waiting on the approval prompt. A device waiting on the prompt gets its Client
        /// updated and returns null. A device not yet connected goes through
        /// AttemptToConnectDevice, and a failure returns null. An already connected device is
        /// updated and returned.
        /// </summary>
        private Device UpdateDeviceWithClientInfo(RFWinClientConnection clientConnection, Device.DeviceStates? deviceState = null)
        {
            Device returnDevice = null;
            bool isNewDevice = true;

            if (ConnectedDevicesWaitingOnPrompt.ContainsKey(clientConnection.Index))
            {
                Device promptDevice = ConnectedDevicesWaitingOnPrompt[clientConnection.Index];
                promptDevice.Client = clientConnection;

                returnDevice = promptDevice;
                isNewDevice = false;
            }
            else if (!ConnectedDevices.ContainsKey(clientConnection.Index))
            {
                if (!AttemptToConnectDevice(clientConnection))
                {
                    return null;
                }
            }
            
            //Attempt to connect (above) doesn't actually add the device to ConnectedDevices list, so we have to re-check if it's available now
            if (returnDevice == null)
            {
                returnDevice = ConnectedDevices[clientConnection.Index];
                returnDevice.Client = clientConnection;
            }

            // A device without an Id asks its connection to fetch the client Id when that is
            // missing too. A device of unknown category takes its connection type name as
            // RememberedId, and its remembered data is then looked up by that Id.
            if (String.IsNullOrEmpty(returnDevice.Id))
            {
                if (String.IsNullOrEmpty(clientConnection.Id))
                {
                    Logger.P("Device doesn't have ID. Attempt to retrieve");
                    clientConnection.UpdateClientId();
                }

                if (returnDevice.DeviceCategory == DeviceFrame.DeviceCategories.Unknown)
                {
                    returnDevice.RememberedId = returnDevice.ClientConnectionDeviceType.ToString();
                    GetRememberedDeviceData(returnDevice);
                }
            }

            // The state is changed only when a value is passed. The default null leaves the
            // device's current state as it is.
            if (deviceState != null)
            {
                returnDevice.DeviceState = deviceState.Value;
            }

            //Catch to change frame type if device changed device types
            //First check old vs current client device type for FrameLessContent since it's a MacOsX device type.  We
            //have to switch the frame to a default frame when going from MacOsX types to non-MacOSX types
            if (returnDevice.Client.OldDeviceType != returnDevice.Client.DeviceType) //check for mirrorless change
            {
                if ((returnDevice.Client.DeviceType == DeviceFrame.DeviceClientConnectionType.DeviceClientConnectionTypeFrameLessContent) || (returnDevice.Client.OldDeviceType == DeviceFrame.DeviceClientConnectionType.DeviceClientConnectionTypeFrameLessContent))
                {
                    if (returnDevice.Client.DeviceType == DeviceFrame.DeviceClientConnectionType.DeviceClientConnectionTypeFrameLessContent)
                    {
                        returnDevice.SwitchForFrameLessContent = true;
                    }
                    else
                    {
                        returnDevice.SwitchForFrameLessContent = false;
                    }
                }
                else if (returnDevice.Frame != null)
                {
                    returnDevice.Frame = DeviceFrame.GetDeviceFrame(returnDevice.Frame.DeviceType, returnDevice.Frame.DeviceColor, DeviceFrame.GetCastDeviceRatioByClientDeviceType(returnDevice.ClientConnectionDeviceType));
                }

                // Records the current type so the change is handled once and not again on the next
                // update.
                returnDevice.Client.OldDeviceType = returnDevice.Client.DeviceType;
            }
            // Any device still without a frame gets the default frame for its connection type.
            if (returnDevice.Frame == null)
            {
                returnDevice.Frame = DeviceFrame.GetDefaultDeviceFrame(returnDevice.ClientConnectionDeviceType);
            }

            RefreshConnectedDevicesList();

            if (isNewDevice)
            {
                return returnDevice;
            }

            return null;
        }
        /// <summary>
        /// With a network, the code is fetched from the server and also pushed to the remote
        /// display. Without one, the quick connect area is disabled and shows a placeholder text.
        /// The visible text is updated in both cases.
        /// </summary>
        private void UpdateQuickConnectCode()
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                QuickConnectGrid.IsEnabled = true;
                QuickConnectCode = ServerWrapper.GetQuickConnectCode();
                ServerWrapper.UpdateRemoteDisplayQuickConnectCode(QuickConnectCode);
            }
            else
            {
                QuickConnectGrid.IsEnabled = false;
                QuickConnectCode = "Network Disconnected";
            }
            QuickConnectText.Text = QuickConnectCode;
        }
        /// <summary>
        /// Does nothing unless the classic renderer is in use. The update is queued at Background
        /// priority, so it runs after this method returns. An exception stops the remaining windows
        /// in that pass and is logged.
        /// </summary>
        private void UpdateRenderers()
        {
            if (!App.UseClassicRenderer)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                delegate
                {
                    try
                    {
                        foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
                        {
                            ServerWrapper.RendererUpdate(deviceWindow.Device.ClientIndex);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.P("Exception updating renderers: " + ex.Message);
                    }
                }
            ));
        }
        /// <summary>
        /// Accepts only a code of exactly four characters. For example, "123" or "12345" returns
        /// false with nothing sent. True means only that the code was passed to the server for that
        /// device Id, not that pairing succeeded.
        /// </summary>
        internal bool VerifyRemoteDevicePairing(string device, string code, int deviceId)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            if (code.Length > 4 || code.Length < 4)
            {
                return false;
            }

            ServerWrapper.SendRemotePairCode(code, deviceId);

            return true;
        }

        /// <summary>
        /// Reads the Miracast receiver setting from HKLM. The result is true only when the value is
        /// stored as an int equal to 1. A missing key, a missing value, a non-int value or any
        /// exception gives false, and an exception is also logged.
        /// </summary>
        public bool IsMiracastProjectToEnabled()
        {
            bool result = false;

            try
            {
                RegistryKey modernSettingsRegistry = Registry.LocalMachine.OpenSubKey(MiracastPlayToReceiverKey);
                object receiverKeyValue = null;

                if (modernSettingsRegistry != null)
                {
                    receiverKeyValue = modernSettingsRegistry.GetValue(MiracastPlayToReceiverAutoEnabledValue);
                    modernSettingsRegistry.Dispose();
                }

                if (receiverKeyValue != null && receiverKeyValue is int)
                {
                    int enabledValue = (int) receiverKeyValue;
                    result = (enabledValue == 1);
                }
            }
            catch (Exception ex)
            {
                Zaltefen.Logger.E("Failed to read Miracast Project To settings: " + ex);
            }

            return result;
        }
        /// <summary>
        /// Asks for confirmation first. A dialog closed without an answer returns null, which is
        /// treated like "No". The API file is deleted before the user auth file. If the first
        /// delete fails, an error is shown and the second file is left in place.
        /// </summary>
        internal static void ClearYouTubeAuth(Window promptMessageOwner)
        {
            MessageWindow promptMessage = new MessageWindow("Are you sure you would like to clear your YouTube authorization?", null, "Yes", "No");
            promptMessage.Owner = promptMessageOwner;
            bool? confirmClearKey = promptMessage.ShowDialog();
            if (!confirmClearKey.HasValue || !confirmClearKey.Value)
            {
                return;
            }

            string apiPath = YouTubeLiveStreamPage.GetAPIFilePath();
            if (File.Exists(apiPath))
            {
                try
                {
                    File.Delete(apiPath);
                }
                catch (Exception ex)
                {
                    MessageWindow errorMessage = new MessageWindow("Unable to clear YouTube authorization API info.  Please try again.");
                    errorMessage.Owner = promptMessageOwner;
                    errorMessage.ShowDialog();
                    Logger.P("Exception: " + ex.Message);
                    return;
                }
            }

            string userAuthPath = YouTubeLiveStreamPage.GetUserAuthFilePath();
            if (File.Exists(userAuthPath))
            {
                try
                {
                    File.Delete(userAuthPath);
                }
                catch (Exception ex)
                {
                    MessageWindow errorMessage = new MessageWindow("Unable to clear YouTube authorization user data.  Please try again.");
                    errorMessage.Owner = promptMessageOwner;
                    errorMessage.ShowDialog();
                    Logger.P("Exception: " + ex.Message);
                    return;
                }
            }
        }
        internal static void CloseConnection(int index, bool disconnectCameFromCore)
        {
            CloseConnection(index, disconnectCameFromCore, null, null);
        }
        /// <summary>
        /// Removes a client index from every device map and window map. It closes the device's
        /// window, informs the server unless the disconnect came from the core, and then updates
        /// full screen, recording and live stream state. A missing device or window is resolved
        /// from whichever map still holds that index.
        /// </summary>
        internal static void CloseConnection(int index, bool disconnectCameFromCore = false, Device device = null, DeviceWindow deviceWindow = null)
        {
            Logger.P("Closed connection " + index + (device == null ? "" : ": " + device.Name));

            bool reopenDeviceWindowsAndRemoveEmbedded = false;
            if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.ContainsKey(index))
            {
                if (deviceWindow == null)
                {
                    deviceWindow = DeviceWindow.OpenDeviceWindows[index];
                }
                if (device == null)
                {
                    device = deviceWindow.Device;
                }
                if (device != null && device.Client.DeviceType == DeviceFrame.DeviceClientConnectionType.DeviceClientConnectionTypeHardCast)
                {
                    MainWindowInstance.HeaderWebcamButtonWebcamOnImage.Visibility = System.Windows.Visibility.Hidden;
                }

                // Closing a visible window while other device windows remain open marks the layout
                // for rebuilding near the end of this method.
                if (deviceWindow.IsVisible && DeviceWindow.OpenDeviceWindows.Count > 1)
                {
                    reopenDeviceWindowsAndRemoveEmbedded = true;
                }

                // The window is taken out of OpenDeviceWindows before its own CloseConnection
                // runs.
                DeviceWindow.OpenDeviceWindows.Remove(index);
            }
            // Webcam windows are tracked in a separate map. The device window is taken from there
            // only when none was found above.
            if (device != null && device.DeviceCategory == DeviceFrame.DeviceCategories.Webcam)
            {
                if (DeviceWindow.WebcamWindows != null && DeviceWindow.WebcamWindows.ContainsKey(index))
                {
                    if (deviceWindow == null)
                    {
                        deviceWindow = DeviceWindow.WebcamWindows[index];
                    }

                    DeviceWindow.WebcamWindows.Remove(index);
                }
            }

            if (deviceWindow != null)
            {
                deviceWindow.CloseConnection();
                deviceWindow = null;
            }

            // The device is also resolved from the connected map and from the prompt map before
            // removal, so the server and approval steps below still have it.
            if (MainWindowInstance.ConnectedDevices != null && MainWindowInstance.ConnectedDevices.ContainsKey(index))
            {
                if (device == null)
                {
                    device = MainWindowInstance.ConnectedDevices[index];
                }
                MainWindowInstance.ConnectedDevices.Remove(index);
            }

            if (MainWindowInstance.ConnectedDevicesWaitingOnPrompt != null && MainWindowInstance.ConnectedDevicesWaitingOnPrompt.ContainsKey(index))
            {
                if (device == null)
                {
                    device = MainWindowInstance.ConnectedDevicesWaitingOnPrompt[index];
                }
                MainWindowInstance.ConnectedDevicesWaitingOnPrompt.Remove(index);
            }

            // A disconnect that came from the core skips telling the server and keeps the approval
            // entry. Debug devices also skip both steps.
            if (!disconnectCameFromCore)
            {
                if (device == null || !device.IsDebugDevice)
                {
                    bool disconnectOnServer = true;

                    // The closing flag is read under its lock. While the app is closing, the
                    // server is not asked to drop the client's connections.
                    lock (MainWindowInstance.IsReflectorClosingLock)
                    {
                        if (MainWindowInstance.IsReflectorClosing)
                        {
                            disconnectOnServer = false;
                        }
                    }

                    if (disconnectOnServer)
                    {
                        ServerWrapper.RemoveAllConnectionsForClient(index);
                    }

                    // Drops the device's entry from DevicesPromptedAndApproved by its alternate
                    // Id. A device without an alternate Id has nothing removed.
                    string deviceIdAlternate = device != null ? device.IdAlternate : null;
                    if (!String.IsNullOrEmpty(deviceIdAlternate))
                    {
                        if (MainWindowInstance.DevicesPromptedAndApproved.ContainsKey(deviceIdAlternate))
                        {
                            MainWindowInstance.DevicesPromptedAndApproved.Remove(deviceIdAlternate);
                        }
                    }
                }
            }

            if (MainWindowInstance.PreviouslySelectedDevice != null)
            {
                // The previous selection is cleared when it is the same object or has the same
                // client index.
                if ((MainWindowInstance.PreviouslySelectedDevice == device) || (device != null && MainWindowInstance.PreviouslySelectedDevice.ClientIndex == device.ClientIndex))
                {
                    MainWindowInstance.PreviouslySelectedDevice = null;
                }
            }

            device = null;

            // Full screen is turned off once no connected devices remain.
            if (MainWindowInstance.IsFullScreen && (MainWindowInstance.ConnectedDevices.Count < 1))
            {
                MainWindowInstance.SetFullScreenIsOpen(false);
            }

            if (reopenDeviceWindowsAndRemoveEmbedded)
            {
                UpdateDeviceWindowLayout(true);
            }

            // Recording stays enabled only while at least one device is connected. At zero
            // devices, any live stream setup window is closed without its warning, and live
            // streaming is stopped.
            if (MainWindowInstance.ConnectedDevices.Count > 0)
            {
                MainWindowInstance.RecordModeButton.IsEnabled = true;
            }
            else
            {
                MainWindowInstance.RecordModeButton.IsEnabled = false;
                if (MainWindowInstance.LiveStreamSetupWindowInstance != null)
                {
                    MainWindowInstance.LiveStreamSetupWindowInstance.IgnoreCloseWarning = true;
                    MainWindowInstance.LiveStreamSetupWindowInstance.Close();
                }

                if (IsLiveStreaming)
                {
                    SetIsLiveStreaming(false, true);
                }
            }

            MainWindowInstance.RefreshConnectedDevicesList();
        }
        internal static void CloseBecauseOfAppSessionEnding()
        {
            //Fast shutdown so when the user logs out, the app closes quickly enough so that the system doesn't
            //kill the app because it didn't respond quickly enough
            MainWindowInstance.CloseReflector();
        }
        #endregion //CONTROL METHODS
    }
}
