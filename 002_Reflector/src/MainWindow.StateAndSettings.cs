using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Zaltefen;
using ZaltefenWPFObjects;

namespace Reflector
{
    public partial class MainWindow : Window, RFServerWrapper.IRFServerWrapperCallback, Zaltefen.ISQLicenseValidationCallback
    {
        /// <summary>
        /// Creates a Device Window if one doesn't already exist
        /// Updates the properties of an existing Device Window
        /// </summary>
        /// <param name="device">A Device object to create/update a window for</param>
        private void CreateOrUpdateDeviceWindow(Device device)
        {
            // Only windows for devices that are actually mirroring or playing video are handled
            // here, and teacher connections never get a device window. Every later step relies on
            // this filter.
            if ((device.DeviceState != Device.DeviceStates.Mirroring && device.DeviceState != Device.DeviceStates.StreamingVideo) || ((long)device.ClientConnectionDeviceType) == ((long)DeviceConnectionFlags.Teacher))
            {
                // ignore/don't attempt to create a window at this time, since the device
                // isn't currently streaming yet or it is a teacher's device
                return;
            }

            // create a new window if one doesn't exist
            bool shouldCreateNewDeviceWindow = false;
            // A null window table means no device window has been opened yet, so a new window is
            // needed.
            if (DeviceWindow.OpenDeviceWindows == null)
            {
                shouldCreateNewDeviceWindow = true;
            }
            else if (!DeviceWindow.OpenDeviceWindows.ContainsKey(device.ClientIndex))
            {
                shouldCreateNewDeviceWindow = true;
            }

            DeviceWindow dw = null;
            if (shouldCreateNewDeviceWindow)
            {
                // Windows are keyed by ClientIndex, so a client keeps one window across repeated
                // state updates.
                dw = new DeviceWindow(device);
                dw.Closed += new EventHandler(DeviceWindow_Closed);

                // The window is never shown on this path. Setting WindowShouldWaitForPixelBuffer
                // lets the update branch show it later, once the device is visible and has a
                // frame.
                if ((device.PromptResult == Device.PromptResults.ApprovedAndHidden) || ReflectorSettings.OnConnection == RFServerWrapper.RFServerWrapperDeviceStartupVisibility.Hidden)
                {
                    device.WindowShouldWaitForPixelBuffer = true;
                    SetDeviceVisibility(dw.Device, false);
                    // This returns before the full-screen check below, so a hidden device never
                    // pushes the screen into full screen.
                    return;
                }
                else if (device.WindowShouldWaitForPixelBuffer)
                {
                    // With no pixel buffer yet, the window is left unshown. A later update shows
                    // it once a buffer arrives.
                    if (device.ClientHasMirroringPixelBuffer || device.ClientHasVideoPixelBuffer)
                    {
                        dw.Show();
                        dw.FadeIn();
                    }
                }
                else
                {
                    dw.Show();

                    // The classic renderer needs an explicit render request after Show, or the
                    // window can stay blank until the next frame triggers a draw.
                    if (App.UseClassicRenderer)
                    {
                        if (device.DeviceState == Device.DeviceStates.Mirroring)
                        {
                            RendererMirroringRequestRender(device.Client);
                        }
                        else
                        {
                            RendererVideoRequestRender(device.Client);
                        }
                    }

                    dw.FadeIn();
                }
            }
            else
            {
                // update existing window
                dw = DeviceWindow.OpenDeviceWindows[device.ClientIndex];

                if (dw.SelectedOrientation != device.ClientOrientation)
                {
                    dw.SetOrientation(device.ClientOrientation, null);
                }

                // A window that is not loaded was never shown. It is shown here only when the
                // device asked to wait for a buffer, is visible, and now has one.
                if (!dw.IsLoaded && device.WindowShouldWaitForPixelBuffer && device.ClientIsVisible)
                {
                    if (device.ClientHasMirroringPixelBuffer || device.ClientHasVideoPixelBuffer)
                    {
                        dw.Show();
                        dw.FadeIn();
                    }
                }
                else
                {
                    // The else branch also covers windows that are already loaded, so classic
                    // rendering gets a render request on every update.
                    if (App.UseClassicRenderer)
                    {
                        if (device.DeviceState == Device.DeviceStates.Mirroring)
                        {
                            RendererMirroringRequestRender(device.Client);
                        }
                        else
                        {
                            RendererVideoRequestRender(device.Client);
                        }
                    }
                }

                // The frame is reapplied only when it differs, because SetSelectedDeviceFrame also
                // informs the server (true).
                if (dw.IsFrameShown && device.Frame != null)
                {
                    if (dw.SelectedDeviceFrame == null || !dw.SelectedDeviceFrame.Equals(device.Frame))
                    {
                        dw.SetSelectedDeviceFrame(device.Frame, true);
                    }
                }

                // SwitchForFrameLessContent is a one-shot request. true hides the frame and
                // remembers whether it was showing, and false restores it only if it was showing.
                // It is cleared afterwards so each request is applied once.
                if (device.SwitchForFrameLessContent.HasValue)
                {
                    if (device.SwitchForFrameLessContent == true)
                    {
                        dw.WasFrameShownBefore = dw.IsFrameShown;

                        if (dw.IsFrameShown)
                        {
                            dw.ShowFrame(false, true);
                        }
                    }
                    else if (dw.WasFrameShownBefore == true)
                    {
                        // Clearing WasFrameShownBefore stops a second restore request from forcing
                        // the frame back on.
                        dw.WasFrameShownBefore = null;
                        dw.ShowFrame(true, true);
                    }

                    device.SwitchForFrameLessContent = null;
                }

                dw.SetBounds();
            }

            // This is posted at Background priority so full screen is applied after the window's
            // Show and layout work has been processed.
            if (ReflectorSettings.DisplayFullscreen || IsFullScreen)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate ()
                {
                    SetFullScreen(true);
                }));
            }
        }

        /// <summary>
        /// Sets up the main context menu where it is the primary menu Reflector Teacher has
        /// </summary>
        private void CreateMainContextMenu()
        {
            // The menu is built once. Items that depend on state, such as Register, reflect the
            // license only at build time.
            MainContextMenu = new ContextMenu();

            if (ReflectorConfigSettings.ShowDebugMenuOptions)
            {
                Logger.P("Showing debug menu options");

                MenuItem removeLicenseMenuItem = new MenuItem
                {
                    Header = "Remove License"
                };
                removeLicenseMenuItem.Click += RemoveLicense_Click;
                MainContextMenu.Items.Add(removeLicenseMenuItem);

                MenuItem clearYouTubeAuthMenuItem = new MenuItem()
                {
                    Header = "Clear YouTube Auth",
                };
                clearYouTubeAuthMenuItem.Click += ClearYouTubeAuth_Click;
                MainContextMenu.Items.Add(clearYouTubeAuthMenuItem);

                MenuItem checkProcessesMenuItem = new MenuItem()
                {
                    Header = "Check Processes"
                };
                checkProcessesMenuItem.Click += CheckProcesses_Click;
                MainContextMenu.Items.Add(checkProcessesMenuItem);

                MenuItem toggleDisplayCaptureMenuItem = new MenuItem()
                {
                    Header = "Toggle Display Capture"
                };
                toggleDisplayCaptureMenuItem.Click += ToggleDisplayCapture_Click;
                MainContextMenu.Items.Add(toggleDisplayCaptureMenuItem);

                MainContextMenu.Items.Add(new Separator());
            }

            MenuItem preferencesMenuItem = new MenuItem
            {
                Header = Properties.Resources.Preferences + "..."
            };
            preferencesMenuItem.Click += ShowPreferencesMenuItem_Click;
            MainContextMenu.Items.Add(preferencesMenuItem);

            MenuItem checkForUpdatesMenuItem = new MenuItem
            {
                Header = Properties.Resources.CheckForUpdates + "..."
            };
            checkForUpdatesMenuItem.Click += CheckForUpdatesMenuItem_Click;
            MainContextMenu.Items.Add(checkForUpdatesMenuItem);

            MenuItem aboutMenuItem = new MenuItem
            {
                Header = Properties.Resources.AboutReflector.Replace("%@", "Reflector Teacher") + "..."
            };
            aboutMenuItem.Click += AboutMenuItem_Click;
            MainContextMenu.Items.Add(aboutMenuItem);

            MenuItem helpMenuItem = new MenuItem
            {
                Header = Properties.Resources.HelpAndSupport
            };
            helpMenuItem.Click += HelpMenuItem_Click;
            MainContextMenu.Items.Add(helpMenuItem);

            // Register is offered only while the stored license key fails validation.
            if (ReflectorLicense.CheckLicenseIsValid(ReflectorRegistrySettings.LicenseKey) == false)
            {
                MenuItem registerMenuItem = new MenuItem
                {
                    Header = Properties.Resources.Register
                };
                registerMenuItem.Click += EnterLicenseMenuItem_Click;
                MainContextMenu.Items.Add(registerMenuItem);
            }

            MainContextMenu.Items.Add(new Separator());

            MenuItem quitMenuItem = new MenuItem
            {
                Header = Properties.Resources.QuitReflector.Replace("%@", "Reflector Teacher")
            };
            quitMenuItem.Click += ExitMenuItem_Click;
            MainContextMenu.Items.Add(quitMenuItem);

            SettingsButton.ContextMenu = MainContextMenu;
        }

        /// <summary>
        /// Sets up a context menu when the Record Button is right-clicked where we specify the Record All/Broadcast mode
        /// </summary>
        private void CreateRecordModeSelectionContextMenu()
        {
            ContextMenu broadcastSelectionContextMenu = new ContextMenu();

            MenuItem recordAllMenuItem = new MenuItem
            {
                Header = "Record All"
            };
            recordAllMenuItem.Click += RecordAllMenuItem_Click;
            broadcastSelectionContextMenu.Items.Add(recordAllMenuItem);

            MenuItem broadcastAllMenuItem = new MenuItem
            {
                Header = Properties.Resources.Broadcast
            };
            broadcastAllMenuItem.Click += BroadcastAll_Click;
            broadcastSelectionContextMenu.Items.Add(broadcastAllMenuItem);

            // The menu is attached to RecordModeSelectionViewbox, so these options appear only
            // from that element.
            RecordModeSelectionViewbox.ContextMenu = broadcastSelectionContextMenu;
        }

        /// <summary>
        /// Denies a remote pairing request from a device
        /// </summary>
        /// <param name="deviceId">The ClientIndex/DeviceID of the device this is intended for</param>
        public void DenyRemotePairing(int deviceId)
        {
            ServerWrapper.DenyRemotePairing(deviceId);
        }

        /// <summary>
        /// Prompts the user to discover ClassHub
        /// </summary>
        internal void DiscoverClassHub()
        {
            // The preferences window is shown first so that PreferencesWindowInstance exists
            // before its tab is selected.
            ShowPreferencesWindow();
            PreferencesWindowInstance.PreferencesTabControl.SelectedItem = PreferencesWindowInstance.ClassHubTabItem;
        }

        /// <summary>
        /// Using to do whatever calculations we need to while debugging.
        /// Called by a debug timer IF it is enabled
        /// </summary>
        private void DoDebugStuff()
        {
            ObservableCollection<Device> connectedDevices = (ObservableCollection<Device>)ConnectedDeviceListBox.ItemsSource;

            foreach (Device device in connectedDevices)
            {
                string dString = device.ToString();
            }
        }

        private void FinalizeStartup()
        {
            if (ServerWrapper.CanMigrateFromRF2())
            {
                // A stored "true" means the user already picked Start Fresh. A missing or
                // unparseable value leaves the flag false, so the question is asked.
                string declinedRF2SettingsImport = GetKVStoreValue("DeclinedRF2SettingsImport", true);
                bool hasDeclinedRF2SettingsImport = false;
                bool declinedRF2SettingsImportBool;
                if (ZaltefenWPFObjects.ZaltefenWPFExtendedFunctionality.TryParseBool(declinedRF2SettingsImport, out declinedRF2SettingsImportBool))
                {
                    hasDeclinedRF2SettingsImport = declinedRF2SettingsImportBool;
                }

                // The prompt appears only while no refusal is stored, so choosing Start Fresh
                // stops it for good. Importing stores nothing, so the prompt can return while
                // migration is still possible.
                if (!hasDeclinedRF2SettingsImport)
                {
                    ImportSettingsMessageWindow = new ZaltefenWPFControls.MessageWindow("You previously used Reflector 2 on this computer. Do you want to import your previous settings?", "Import Settings", "Import", "Start Fresh");
                    ImportSettingsMessageWindow.ShowDialog();

                    bool? dialogResult = ImportSettingsMessageWindow.DialogResult;

                    if (dialogResult == true)
                    {
                        // Settings are reloaded after migration so the imported values replace
                        // what was loaded earlier, before they are applied.
                        ServerWrapper.MigrateFromRF2();
                        ReflectorSettings.LoadSettings();

                        SettingsDidChange(false);
                    }
                    else
                    {
                        // Only a refusal is persisted. Closing the dialog without choosing also
                        // counts as a refusal, because DialogResult is then not true.
                        SetValueInKVStore("DeclinedRF2SettingsImport", "true", true, false);
                    }
                }
            }

            // Current settings are applied before the server thread starts, so the server begins
            // with them.
            SettingsDidChange(false);

            // the streaming server must be started on a separate thread from the main UI context
            ServerThread = new Thread(StartupServerThread);
            // This runs the server off the UI thread so startup does not block the window.
            ServerThread.Start();

            UpdateQuickConnectCode();

            ShowInTaskbar = true;

            // If the IPAddress changes, we want to update the Quick Connect window
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);

            // Posted at Background priority so these windows open after the main window has
            // finished its pending startup work.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate ()
            {
                // showing the quick connect window is controlled by application settings
                if (ReflectorSettings.ShowQuickConnectWindowOnStartup || ReflectorRegistrySettings.ShowQuickConnectAtStartup)
                {
                    ShowQuickConnectWindow();
                }

                // Windows' own Project to this PC receiver competes with ours for Miracast.
                if (!ReflectorSettings.DisableMiracast && !ReflectorSettings.DontRemindProjectTo && IsMiracastProjectToEnabled())
                {
                    MiracastWarningWindow miracastWarningWindow = new MiracastWarningWindow();
                    if (this.IsLoaded && this.HasBeenActivated)
                    {
                        miracastWarningWindow.Owner = this;
                    }
                    miracastWarningWindow.Show();
                }

                // maybe show class hub intro window
                if (ReflectorLicense.CheckLicenseIsValid(ReflectorRegistrySettings.LicenseKey) == true)
                {
                    if (IsClassHubEnabled == false)
                    {
                        // check if we should show the ClassHub intro window
                        if (ServerWrapper.ClassHubGetHideIntroWindow() == false)
                        {
                            string registrationDateString = GetKVStoreValue("RegistrationDate", true);
                            if (!String.IsNullOrWhiteSpace(registrationDateString))
                            {
                                DateTime? registrationDateNullable = null;

                                // A value that is stored but unparseable skips the intro without
                                // error.
                                if (ZaltefenWPFObjects.ZaltefenWPFExtendedFunctionality.TryParseDateTime(registrationDateString, out registrationDateNullable) && registrationDateNullable.HasValue)
                                {
                                    DateTime registrationDate = (DateTime)registrationDateNullable;
                                    TimeSpan registrationTimeSpan = DateTime.Now.Subtract(registrationDate);

                                    // Whole or fractional days since registration. For example,
                                    // registered 14.5 days ago gives 14.5, which is at least 14,
                                    // so the intro is shown. At 13.9 days it is not.
                                    if (registrationTimeSpan.TotalDays >= 14)
                                    {
                                        ShowClassHubIntroWindow();
                                    }
                                }
                            }
                        }
                    }
                }

                // open the menu if we need to
                ShowMenu(!ReflectorRegistrySettings.OpenMenuAtStartup);

                if (ReflectorConfigSettings.EnableDecodedFrameLogging)
                {
                    Logger.V("Enabling decoded frame logging");
                    ServerWrapper.SetEnableDecodedFrameLogging(true);
                }
            }));
        }

        /// <summary>
        /// Checks each device window we have open and makes sure the render
        /// points are going to where we would expect
        /// </summary>
        public void FixRenderers(bool updateRendererContext, bool includeInitialDelay)
        {
            // Only the classic renderer needs its render targets repaired. UpdateRenderersTimer
            // exists only in that mode.
            if (App.UseClassicRenderer == false)
            {
                return;
            }

            if (DeviceWindow.OpenDeviceWindows == null || DeviceWindow.OpenDeviceWindows.Count < 1)
            {
                return;
            }

            Logger.V("Fixing renderers");

            // we need to find and fix video stuff after a short delay
            if (updateRendererContext)
            {
                // A 3 s delay gives renderers more time to settle than the usual 1 s. The timer
                // Tick handler does the actual work.
                if (includeInitialDelay)
                {
                    UpdateRenderersTimer.Interval = new TimeSpan(0, 0, 3);
                }
                else
                {
                    UpdateRenderersTimer.Interval = new TimeSpan(0, 0, 1);
                }

                UpdateRenderersTimer.Start();
            }
            else
            {
                // The counter is reset before the timer restarts so each fix starts its own run of
                // refreshes.
                RefreshRenderersCount = 0;
                RefreshRenderersTimer.Start();
            }
        }

        private string GetClassHubPortalUrl()
        {
            // A non-empty configured URL overrides CLASSHUBPORTALURL. An empty or missing one
            // falls back to the built-in value.
            string result = CLASSHUBPORTALURL;

            if (String.IsNullOrEmpty(ReflectorConfigSettings.ClassHubPortalUrl) != true)
            {
                result = ReflectorConfigSettings.ClassHubPortalUrl;
            }

            return result;
        }

        private WebWindow GetClassHubPortalWebWindow()
        {
            WebWindow result = null;

            // Returns null when no portal window has been registered, so callers must check.
            if (WebWindowInstances.ContainsKey(WebWindow.WebWindowTypes.ClassHubClassroomOpsPortal))
            {
                result = WebWindowInstances[WebWindow.WebWindowTypes.ClassHubClassroomOpsPortal];
            }

            return result;
        }

        public string GetIPAddress()
        {
            // "?" is returned when the host has no IPv4 address.
            string result = "?";

            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                // Only IPv4 addresses are considered. With several, the last one in AddressList is
                // returned.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    result = ip.ToString();
                }
            }

            return result;
        }

        private List<Dictionary<string, int>> GetPreCacheStatus()
        {
            List<Dictionary<string, int>> preCacheStatus = ServerWrapper.GetPreCacheStatus();
            // The list is sorted in place with ComparePreCacheStatus before it is returned.
            preCacheStatus.Sort(ComparePreCacheStatus);

            return preCacheStatus;
        }

        /// <summary>
        /// Loads previously remembered data from memory (long-term) for a device, specified by a device ID
        /// </summary>
        /// <param name="device">A device to retrieve remembered data from memory (long-term) for</param>
        private void GetRememberedDeviceData(Device device)
        {
            // If the device has no Id, the remembered-settings lookup is skipped but the
            // IdAlternate lookup below still runs.
            if (device == null) return;

            if (String.IsNullOrEmpty(device.Id))
            {
                Logger.V("Cannot retrieve remembered data (long-term) for device " + device.Name + " without a device ID");
            }
            else
            {
                Device deviceInfo = ReflectorSettings.GetRememberedDeviceWithDeviceId(device.Id);
                if (deviceInfo != null)
                {
                    device.IsPromptResultRemembered = deviceInfo.IsPromptResultRemembered;
                    device.PromptResult = deviceInfo.PromptResult;
                    // Note: We do not want to remember anymore if the device has "Hide Frame By Default"
                    // actually set or not. This is becuase we don't want it to remember it when we took
                    // the frame away by hovering over that widget, only when they have it on must it
                    // not be shown.

                    // verify the devices are the same type before we assign them because remembered devices
                    // may not match what we have seen before
                    if ((deviceInfo.Frame != null) && (deviceInfo.Frame.DeviceCategory == device.DeviceCategory))
                    {
                        device.Frame = deviceInfo.Frame;
                    }
                    // Remembered scaling is not applied to student connections, which keep their
                    // current scaling.
                    if (((long)device.ClientConnectionDeviceType) != ((long)DeviceConnectionFlags.Student))
                    {
                        device.Scaling = deviceInfo.Scaling;
                    }

                    // NaN marks a position that was never remembered. Both coordinates must be
                    // set, or the window position is left alone.
                    if (!Double.IsNaN(deviceInfo.RememberedDeviceWindowLeft) && !Double.IsNaN(deviceInfo.RememberedDeviceWindowTop))
                    {
                        device.RememberedDeviceWindowLeft = deviceInfo.RememberedDeviceWindowLeft;
                        device.RememberedDeviceWindowTop = deviceInfo.RememberedDeviceWindowTop;
                    }

                }
            }

            // An approval stored under IdAlternate in this session overrides any remembered
            // PromptResult.
            string idAlternate = device.IdAlternate;
            if (!String.IsNullOrEmpty(idAlternate))
            {
                if (DevicesPromptedAndApproved.ContainsKey(idAlternate))
                {
                    device.PromptResult = DevicesPromptedAndApproved[idAlternate];
                }
            }
        }

        /// <summary>
        /// Called whenever Reflector is going to close the main window introduced by Reflector 3
        /// </summary>
        private void HideMenu()
        {
            // Already hidden, so there is nothing to minimize and no log entry is written.
            if (this.Visibility == Visibility.Hidden)
            {
                return;
            }

            Logger.P("Main window closed");

            // The main window is minimized rather than hidden, so it stays in the taskbar.
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Opens the vendor website in the default browser
        /// </summary>
        private void OpenZaltefenSite()
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/");
        }

        /// <summary>
        /// Pauses video for a specific device
        /// </summary>
        /// <param name="device">A device to pause video for</param>
        private void PauseVideoForDevice(Device device)
        {
            ServerWrapper.PauseVideoForClient(device.ClientIndex);
        }

        /// <summary>
        /// Plays video for a specific device
        /// </summary>
        /// <param name="device">A device to play video for</param>
        private void PlayVideoForDevice(Device device)
        {
            ServerWrapper.PlayVideoForClient(device.ClientIndex);
        }

        /// <summary>
        /// Brings Reflector to the top as part of one call
        /// </summary>
        private void ReapplyWindowContext()
        {
            this.Activate();
            this.Topmost = true;
        }

        /// <summary>
        /// Displays all device Windows, using fade in animations if desired.
        /// Useful if we need to redisplay all device windows with a 1 line call
        /// </summary>
        public void RedisplayDeviceWindows()
        {
            // Visible devices get Show, FadeIn and Activate in full screen. Outside full screen
            // only the always-on-top setting is reapplied, and hidden windows are not shown. Every
            // window refreshes its full-screen button.
            if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count > 0)
            {
                // loop needs to be forward order
                foreach (DeviceWindow dw in DeviceWindow.OpenDeviceWindows.Values)
                {
                    if (dw.Device.ClientIsVisible)
                    {
                        if (IsFullScreen)
                        {
                            dw.Topmost = true;
                            dw.Show();
                            dw.FadeIn();
                            dw.Activate();
                        }
                        else
                        {
                            dw.Topmost = ReflectorSettings.AlwaysOnTop;
                            dw.UpdateSettingsAlwaysOnTopButtonState();
                        }
                    }
                    dw.UpdateSettingsDisplayFullscreenButtonState();
                }
            }
        }

        /// <summary>
        /// Updates the list of Connected Devices, cycling through what we know internally about the list and updating the UI with it
        /// </summary>
        private void RefreshConnectedDevicesList()
        {
            // This guard stops a nested call from rebuilding the list while a rebuild is already
            // in progress.
            if (IsCurrentlyRefreshingConnectedDevicesList)
            {
                return;
            }
            else
            {
                IsCurrentlyRefreshingConnectedDevicesList = true;
            }

            // A fresh collection is assigned instead of editing the bound one, so the ListBox
            // rebinds to a complete snapshot of ConnectedDevices.
            ObservableCollection<Device> connectedDevices = new ObservableCollection<Device>();

            foreach (Device device in ConnectedDevices.Values)
            {
                connectedDevices.Add(device);
            }

            ConnectedDeviceListBox.ItemsSource = connectedDevices;

            IsCurrentlyRefreshingConnectedDevicesList = false;
        }

        /// <summary>
        /// We can light up a button if a Reflector Director is connected that would let us know
        /// </summary>
        private void RefreshDirectorConnectedIndicator()
        {
            string directorName = Properties.Resources.NotConnected;

            bool isDirectorConnected = ServerWrapper.IsDirectorConnected();
            if (isDirectorConnected)
            {
                string connectedDirectorName = ServerWrapper.GetConnectedDirectorName();
                // A null name keeps the "Not connected" text even while a director is reported as
                // connected.
                if (connectedDirectorName != null)
                {
                    directorName = connectedDirectorName;
                }
            }

            if (isDirectorConnected)
            {
                ReflectorDirectorConnectedViewbox.Visibility = Visibility.Visible;
            }
            else
            {
                ReflectorDirectorConnectedViewbox.Visibility = Visibility.Collapsed;
            }

            string toolTip = "Reflector Director: " + directorName;
            ReflectorDirectorConnectedViewbox.ToolTip = toolTip;
        }

        /// <summary>
        /// Lets us know if there are students connected to the showcase phone via the showcase menu
        /// </summary>
        private void RefreshStudentConnectedIndicator()
        {
            int studentConnectedCount = ServerWrapper.NumberOfStudentsConnected();

            if (studentConnectedCount > 0)
            {
                ReflectorStudentConnectedViewbox.Visibility = Visibility.Visible;
            }
            else
            {
                ReflectorStudentConnectedViewbox.Visibility = Visibility.Collapsed;
            }

            // The wording depends on the count. For example, 0 gives NoDevicesConnected, 1 gives
            // "1 Device Connected", and 3 gives "3 Devices Connected".
            string numberConnected = Properties.Resources.NoDevicesConnected;

            if (studentConnectedCount > 0)
            {
                if (studentConnectedCount == 1)
                {
                    numberConnected = "1 Device Connected";
                }
                else
                {
                    numberConnected = studentConnectedCount.ToString() + " Devices Connected";
                }
            }

            string toolTip = "Reflector Student: " + numberConnected;
            ReflectorStudentConnectedViewbox.ToolTip = toolTip;
        }

        /// <summary>
        /// Makes changes to the renderers so we can ensure that the render backbuffer is in the position we expect
        /// </summary>
        private void RefreshRenderers()
        {
            // Posted at Background priority so back buffers are repositioned after pending layout.
            // Any exception, including one from a null window table, is logged instead of escaping
            // to the dispatcher.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate ()
            {
                try
                {
                    foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
                    {
                        // A window's streaming state decides between the video and mirroring
                        // buffer. Anything other than video is treated as mirroring.
                        if (deviceWindow.StreamingState == RFServerWrapper.RFServerWrapperCurrentlyStreaming.StreamingVideo)
                        {
                            if (App.UseClassicRenderer)
                            {
                                // The classic renderer also refreshes the buffer after moving its
                                // points. The other renderer only sets the points.
                                deviceWindow.SetVideoBackBufferPoints(true);
                                deviceWindow.RefreshVideoBackBuffer();
                            }
                            else
                            {
                                deviceWindow.SetVideoBackBufferPoints();
                            }
                        }
                        else
                        {
                            if (App.UseClassicRenderer)
                            {
                                deviceWindow.SetMirroringBackBufferPoints(true);
                                deviceWindow.RefreshMirroringBackBuffer();
                            }
                            else
                            {
                                deviceWindow.SetMirroringBackBufferPoints();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.P("Exception refreshing renderers: " + ex.Message);
                }
            }));
        }

        /// <summary>
        /// Keeps the computer from automatically falling asleep or going to an idle state if Reflector Teacher is running
        /// </summary>
        /// <param name="shouldDisable">true if the computer should remain forced awake, false if sleep should be enabled</param>
        private void RefreshSleepState(bool shouldDisable)
        {
            // Lots of opinions on whether to use 'ThreadExecutionState' as used in SetThreadExecutionState
            // https://stackoverflow.com/questions/6302507/what-causes-set-thread-execution-state-to-fail
            // https://www.codeproject.com/Articles/7761/Windows-Power-A-Tale-of-Standby-and-Hibernation
            // https://learn.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-setthreadexecutionstate
            Logger.V("[UX] Checking sleep state. Intend to disable? " + shouldDisable.ToString());

            // Disabling sleep is idempotent. It is skipped when already disabled.
            if (shouldDisable)
            {
                if (ZaltefenWindowsSystemFunctions.SleepDisabled)
                {
                    Logger.V("[UX] Sleep already disabled.");
                }
                else
                {
                    Logger.P("[UX] Disabling sleep");
                    ZaltefenWindowsSystemFunctions.DisableSleep();
                }
            }
            else
            {
                if (ZaltefenWindowsSystemFunctions.SleepDisabled)
                {
                    // check what state we should consider. do we have devices? is it on yet

                    if (IsCapturingScreen || (ConnectedDevices != null && ConnectedDevices.Count > 0) || (ConnectedDevicesWaitingOnPrompt != null && ConnectedDevicesWaitingOnPrompt.Count > 0))
                    {
                        Logger.V("[UX] Devices still connected (or screen being captured). Not enabling.");
                    }
                    else
                    {
                        Logger.P("[UX] Re-enabling sleep");
                        ZaltefenWindowsSystemFunctions.EnableSleep();
                    }
                }
                else
                {
                    Logger.V("[UX] Sleep not disabled. No need to enable.");
                }
            }
        }

        /// <summary>
        /// Uses a timer to trigger a broadcast restart two seconds after being called
        /// </summary>
        private void RestartBroadcast()
        {
            // Stop followed by Start resets the countdown. Repeated calls within 2 s collapse into
            // one restart, 2 s after the last call.
            RestartBroadcastTimer.Stop();
            RestartBroadcastTimer.Start();
        }

        /// <summary>
        /// Relaunches Reflector
        /// </summary>
        private void RestartReflector()
        {
            // The new instance is started before this one closes, so the executable path is still
            // valid when it launches.
            System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
            CloseReflector();
        }

        private void SeekVideoForDevice(Device device, double time)
        {
            ServerWrapper.SeekVideoForClient(time, device.ClientIndex);
        }

        private void SetBroadcastName(string broadcastName)
        {
            // The system-name flag is passed before the name so the server sees the current
            // UseSystemName when it applies the name.
            ServerWrapper.usingSystemName = ReflectorSettings.UseSystemName;
            ServerWrapper.SetBroadcastName(broadcastName);
        }

        private void SetCustomBaseAudioPort(int? port)
        {
            if (port.HasValue)
            {
                ServerWrapper.SetBaseAudioPort((int)port);

            }
            else
            {
                // A null port is sent as 0.
                ServerWrapper.SetBaseAudioPort(0);
            }
        }

        private void SetDefaultResolution(RFServerWrapper.RFServerWrapperOptimizeMode rfServerOptimizeMode)
        {
            ServerWrapper.SetOptimizeMode(rfServerOptimizeMode);
        }

        private void SetDeviceIsFullyConnected(Device device)
        {
            // Only a device not yet fully connected is promoted. Other states, such as Mirroring,
            // are kept.
            if (device.DeviceState == Device.DeviceStates.NotFullyConnected)
            {
                device.DeviceState = Device.DeviceStates.FullyConnected;
            }

            ConnectedDevices.Add(device.ClientIndex, device);

            // lets officially allow the instructor to start recording a class now that a device has connected
            if (ConnectedDevices.Count > 0)
            {
                RecordModeButton.IsEnabled = true;
            }
            else
            {
                RecordModeButton.IsEnabled = false;
            }

            RefreshConnectedDevicesList();
        }

        private void SetDeviceStartupVisibility(Device device, RFServerWrapper.RFServerWrapperDeviceStartupVisibility rfServerWrapperDeviceStartupVisibility, bool shouldNotifyServer)
        {
            // When shouldNotifyServer is false this does nothing.
            if (shouldNotifyServer)
            {
                ServerWrapper.SetDeviceStartupVisibility(device.ClientIndex, rfServerWrapperDeviceStartupVisibility);
            }
        }

        private void SetDeviceStartupVisibilityMode(RFServerWrapper.RFServerWrapperDeviceStartupVisibility rfServerWrapperDeviceStartupVisibility)
        {
            ServerWrapper.SetDeviceStartupVisibilityMode(rfServerWrapperDeviceStartupVisibility);
        }

        /// <summary>
        /// Called by Device Window when it wants to modify a device's visibility
        /// </summary>
        /// <param name="device">The device we want to set visibility for</param>
        /// <param name="isVisible">Whether the device window should be visible</param>
        public void SetDeviceVisibility(Device device, bool isVisible)
        {
            SetDeviceVisibility(device, isVisible, true);
        }

        public void SetDeviceVisibility(Device device, bool isVisible, bool alertServerOfChange)
        {
            // Audio-only streams have no window, so window visibility and approval tracking are
            // skipped for them. The server is still told below.
            if (device.ClientCurrentlyStreaming != RFServerWrapper.RFServerWrapperCurrentlyStreaming.StreamingAudio)
            {
                // set DeviceWindow
                DeviceWindow.SetWindowIsVisible(device.ClientIndex, isVisible);

                // if we're using a frame-less device, we need to set our "DevicesPromptedAndApproved" list appropriately
                string idAlt = device.IdAlternate;
                if (!String.IsNullOrEmpty(idAlt))
                {
                    // Only an ApprovedAndHidden entry is changed. Making the device visible turns
                    // it into ApprovedAndShown, so a reconnect is not hidden again.
                    if (DevicesPromptedAndApproved.ContainsKey(idAlt) && DevicesPromptedAndApproved[idAlt] == Device.PromptResults.ApprovedAndHidden)
                    {
                        // The entry is removed before Add so Add does not meet an existing key.
                        DevicesPromptedAndApproved.Remove(idAlt);
                        DevicesPromptedAndApproved.Add(device.IdAlternate, Device.PromptResults.ApprovedAndShown);
                    }
                }
            }

            if (alertServerOfChange)
            {
                ServerWrapper.SetClientVisibility(device.ClientIndex, isVisible);
            }

            RefreshConnectedDevicesList();

            // While the main window is hidden, if no other connected device is visible, the menu
            // is shown so the user is not left with no window on screen.
            if (device.ClientCurrentlyStreaming != RFServerWrapper.RFServerWrapperCurrentlyStreaming.StreamingAudio && !IsVisible)
            {
                bool listContainsShownDevice = false;

                foreach (Device d in ConnectedDevices.Values)
                {
                    if (d != device)
                    {
                        if (d.ClientIsVisible)
                        {
                            listContainsShownDevice = true;
                        }
                    }
                }

                if (!listContainsShownDevice)
                {
                    ShowMenu();
                }
            }

            // Only showing a device re-applies full screen. Hiding one never leaves it.
            if (isVisible == true)
            {
                if (ReflectorSettings.DisplayFullscreen || IsFullScreen == true)
                {
                    SetFullScreen(true);
                }
            }
        }

        private void SetDisableAirPlay(bool disable)
        {
            ServerWrapper.SetDisableAirPlay(disable);
        }

        private void SetDisableChromecast(bool disable)
        {
            ServerWrapper.SetDisableChromecast(disable);
        }

        private void SetDisableMiracast(bool disable)
        {
            ServerWrapper.SetDisableMiracast(disable);
        }

        private void SetEnableReflectorRemoteBroadcast(bool enable)
        {
            ServerWrapper.SetEnableReflectorRemoteBroadcast(enable);
        }

        private void SetEnableReflectorStudentBroadcast(bool enable)
        {
            ServerWrapper.SetEnableReflectorStudentBroadcast(enable);
        }

        /// <summary>
        /// Engages or disengages a "full screen" effect
        /// </summary>
        /// <param name="isFullScreen">@TRUE if we should engage the mode, @FALSE otherwise</param>
        internal void SetFullScreen(bool isFullScreen)
        {
            // The flag is stored before the empty-device check. Entering full screen with no
            // devices leaves IsFullScreen set, and CreateOrUpdateDeviceWindow re-applies it when a
            // device window appears.
            IsFullScreen = isFullScreen;

            if (IsFullScreen)
            {
                FullScreenImage.Visibility = Visibility.Visible;
            }
            else
            {
                FullScreenImage.Visibility = Visibility.Hidden;
            }

            if (IsFullScreen)
            {
                if (ConnectedDevices == null || ConnectedDevices.Count < 1)
                {
                    return;
                }
            }

            bool devicesAreShowing = true;

            // When leaving full screen, devicesAreShowing stays true so the exit always runs. When
            // entering, at least one device must be visible.
            if (isFullScreen)
            {
                devicesAreShowing = false;
                foreach (Device device in ConnectedDevices.Values)
                {
                    if (device.ClientIsVisible)
                    {
                        devicesAreShowing = true;
                        break;
                    }
                }
            }

            if (devicesAreShowing)
            {
                SetFullScreenIsOpen(IsFullScreen);
            }
        }

        // open == true if opening fullscreen content
        // open == false if closing fullscreen content
        private void SetFullScreenIsOpen(bool openFullScreen)
        {
            if (openFullScreen)
            {
                // stretch the device windows to fit while in full screen
                if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count > 0)
                {
                    foreach (DeviceWindow dw in DeviceWindow.OpenDeviceWindows.Values)
                    {
                        // Each device's scaling is saved before stretching so that leaving full
                        // screen can restore it.
                        dw.Device.PreFullScreenClientScaleMode = (int)dw.Device.Scaling;
                        dw.SetSelectedDeviceScaling(DeviceScaling.Scalings.StretchToFit, false);
                    }
                }

                if (FullScreenBackgroundWindowInstance == null)
                {
                    FullScreenBackgroundWindowInstance = new FullScreenBackgroundWindow();
                    FullScreenBackgroundWindowInstance.Closed += new EventHandler(FullScreenBackgroundWindowInstance_Closed);
                }

                // The background window is reused if it already exists. Its Closed handler is
                // attached only when it is created.
                FullScreenBackgroundWindowInstance.Show();

                // The menu is hidden only when it is visible, so a hidden menu is not minimized
                // again.
                if (IsVisible)
                {
                    HideMenu();
                }
            }
            else
            {
                if (FullScreenBackgroundWindowInstance != null)
                {
                    // must close because we're re-showing some windows that may not be top-most
                    FullScreenBackgroundWindowInstance.Close();
                }

                // restore the scaling the device windows had before full screen
                if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count > 0)
                {
                    for (int windowIndex = 0; windowIndex < DeviceWindow.OpenDeviceWindows.Count; windowIndex++)
                    {
                        // Windows are walked by key index. Each one is restored from
                        // PreFullScreenClientScaleMode, which was saved when full screen was
                        // entered.
                        int key = DeviceWindow.OpenDeviceWindows.Keys.ElementAt(windowIndex);
                        DeviceWindow dw = DeviceWindow.OpenDeviceWindows[key];
                        dw.SetSelectedDeviceScaling((DeviceScaling.Scalings)dw.Device.PreFullScreenClientScaleMode, false);
                    }
                }
            }

            // Both directions end by re-showing windows and re-laying them out for the new mode.
            RedisplayDeviceWindows();

            UpdateDeviceWindowLayout(true);
        }

        /// <summary>
        /// Set's the Reflector logging level to a specified value
        /// </summary>
        /// <param name="logLevel">The desired Zaltefen.LogLevel value</param>
        private void SetLoggingLevel(Zaltefen.LogLevel logLevel)
        {
            // The level is set before the message is logged, so the message passes the new filter.
            // Each message is logged at the level it announces.
            Logger.SetLoggingLevel(logLevel);

            switch (logLevel)
            {
                case Zaltefen.LogLevel.Debug:
                    Logger.D("[UX] [Settings] Logging level switched to Debug");
                    break;

                case Zaltefen.LogLevel.Verbose:
                    Logger.V("[UX] [Settings] Logging level switched to Verbose");
                    break;

                case Zaltefen.LogLevel.Production:
                default:
                    Logger.P("[UX] [Settings] Logging level switched to Production");
                    break;
            }
        }

        /// <summary>
        /// Called when the password is being changed in Reflector Teacher
        /// </summary>
        /// <param name="password">The password that was typed in, if any</param>
        private void SetPassword(string password)
        {
            if (String.IsNullOrEmpty(password))
            {
                // An empty or null password is ignored, so the current password stays in place.
                return; // do not allow wiping out the password in this manner
            }

            ServerWrapper.SetPassword(password);
        }

        /// <summary>
        /// Called by Preferences Window when there is a pass-word related mode change
        /// </summary>
        /// <param name="rfPasswordMode">The RFPasswordMode that we are changing the server to</param>
        private void SetPasswordMode(RFServerWrapper.RFServerWrapperPasswordMode rfPasswordMode)
        {
            ServerWrapper.SetPasswordMode(rfPasswordMode);
        }

        /// <summary>
        /// Called when the user has selected a particular frame to be made active in a Device Window
        /// </summary>
        /// <param name="device">The device we are going to apply that frame to</param>
        /// <param name="deviceFrame">The device frame we want to mask the device window with</param>
        private void SetSelectedDeviceFrame(Device device, DeviceFrame deviceFrame, bool shouldInformServer)
        {
            // The device keeps the frame even without an open window, so a window created later
            // picks it up.
            device.Frame = deviceFrame;

            if (DeviceWindow.OpenDeviceWindows.ContainsKey(device.ClientIndex))
            {
                DeviceWindow dw = DeviceWindow.OpenDeviceWindows[device.ClientIndex];
                dw.SetSelectedDeviceFrame(deviceFrame, shouldInformServer);
            }

        }

        /// <summary>
        /// Sets up the timers we use, including the one for checking the common size of all displays
        /// </summary>
        private void SetTimers()
        {
            // These two timers run all the time. The others below are only created here and are
            // started on demand.
            CheckDisplaySizesTimer = new System.Windows.Threading.DispatcherTimer();
            CheckDisplaySizesTimer.Interval = new TimeSpan(0, 0, 5);
            CheckDisplaySizesTimer.Tick += CheckDisplaySizesTimer_Tick;
            CheckDisplaySizesTimer.Start();

            CheckPassedCommandLineArgsTimer = new System.Windows.Threading.DispatcherTimer();
            // Command-line arguments are checked every 250 ms.
            CheckPassedCommandLineArgsTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            CheckPassedCommandLineArgsTimer.Tick += CheckPassedCommandLineArgsTimer_Tick;
            CheckPassedCommandLineArgsTimer.Start();

            // in nearly all cases, we need to refresh the back buffer after it has changed
            // because the closing content ring buffers need re-padding
            RefreshRenderersTimer = new System.Windows.Threading.DispatcherTimer();
            RefreshRenderersTimer.Interval = new TimeSpan(0, 0, 1);
            RefreshRenderersTimer.Tick += RefreshRenderersTimer_Tick;

            // This 2 s interval is the restart delay used by RestartBroadcast.
            RestartBroadcastTimer = new System.Windows.Threading.DispatcherTimer();
            RestartBroadcastTimer.Interval = new TimeSpan(0, 0, 2);
            RestartBroadcastTimer.Tick += RestartBroadcastTimer_Tick;

            // UpdateRenderersTimer exists only with the classic renderer. FixRenderers returns
            // early otherwise, so it never touches a null timer.
            if (App.UseClassicRenderer)
            {
                // we need to fix renderers every once in a while as devices come and go,
                // particluarly classic renderers on older versions of Windows
                UpdateRenderersTimer = new System.Windows.Threading.DispatcherTimer();
                UpdateRenderersTimer.Interval = new TimeSpan(0, 0, 1);
                UpdateRenderersTimer.Tick += UpdateRenderersTimer_Tick;
            }

            UpdateDeviceWindowLayoutTimer = new System.Windows.Threading.DispatcherTimer();
            // The 75 ms interval is the delay used before layout updates run.
            UpdateDeviceWindowLayoutTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
            UpdateDeviceWindowLayoutTimer.Tick += UpdateDeviceWindowLayoutTimer_Tick;

            bool enableDebugTimer = ReflectorConfigSettings.EnableDebugTimer;
            if (enableDebugTimer)
            {
                Logger.P("Enable debug timer");
                double debugTimerInterval = ReflectorConfigSettings.DebugTimerInterval;
                // A NaN interval falls back to CONTEXTMENUTASKBARSPACING.
                if (Double.IsNaN(debugTimerInterval))
                {
                    debugTimerInterval = CONTEXTMENUTASKBARSPACING;
                }

                DebugTimer = new System.Windows.Threading.DispatcherTimer();
                // The configured interval is in seconds and is converted to milliseconds. For
                // example, 2.5 becomes 2500 ms. The fraction of a millisecond is truncated.
                DebugTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)(debugTimerInterval * 1000.0));
                DebugTimer.Tick += DebugTimer_Tick;
                DebugTimer.Start();
            }
        }

        /// <summary>
        /// Generic call used in case anything changes and we need to save the settings file
        /// </summary>
        internal void SettingsDidChange()
        {
            // The no-argument call passes true. Internal calls that only apply settings pass false
            // explicitly.
            SettingsDidChange(true);
        }
    }
}
