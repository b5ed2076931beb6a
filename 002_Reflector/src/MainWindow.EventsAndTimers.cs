/*
 * Handles the main window's menu, window and system events, its timer ticks, and the helpers they
 * share: device approval on connection, screen measurement, broadcast-interface checks,
 * saved-settings restore and shutdown. Several timers stop themselves and run their work once, and
 * some restart themselves; the renderer pair chains UpdateRenderersTimer into a bounded series of
 * RefreshRenderersTimer ticks. Devices that need approval wait in ConnectedDevicesWaitingOnPrompt
 * until a prompt result or a settings change lets CheckDeviceStartupVisibility finish connecting
 * them. Licence changes arrive through the trial window closing or through arguments passed from
 * another instance, and both paths validate the stored key before rebuilding the context menu.
 * CloseReflector is the single teardown path, guarded so that it runs at most once even though its
 * own Close() call raises the Closed event again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using Reflector.Properties;
using RFServerWrapper;
using ZaltefenWPFControls;
using ZaltefenWPFObjects;
using File = System.IO.File;
using IWin32Window = System.Windows.Forms.IWin32Window;
using MessageBox = System.Windows.Forms.MessageBox;
using Screen = System.Windows.Forms.Screen;

namespace Reflector {
    public partial class MainWindow : IRFServerWrapperCallback, Zaltefen.ISQLicenseValidationCallback {
        #region Main menu events

        /// <summary>
        /// The button has two roles chosen by RecordingMode. In Record mode it toggles recording
        /// for everything, and while recording is on the mode selector is disabled. In any other
        /// mode it stops a running live stream, or opens live-stream setup with YouTube
        /// preselected.
        /// </summary>
        private void RecordModeButton_Click(object sender, RoutedEventArgs e) {
            if (RecordingMode == RecordMode.Record) {
                Zaltefen.Logger.P("[UX] User clicked Record mode button");
                // IsRecording is read again after RecordAll, so the label follows the state
                // actually reached, not the state that was requested.
                RecordAll(!IsRecording);
                if (IsRecording) {
                    RecordModeButtonTextBlock.Text = Properties.Resources.Stop;
                    RecordModeSelectionViewbox.IsEnabled = false;
                } else {
                    RecordModeButtonTextBlock.Text = "Record All";
                    RecordModeSelectionViewbox.IsEnabled = true;
                }
            } else {
                Zaltefen.Logger.P("[UX] User clicked Broadcast button");
                if (IsLiveStreaming) {
                    SetIsLiveStreaming(false, true);
                } else {
                    ShowLiveStreamSetupWindow(LiveStreamData.LiveStreamDestinationTypes.YouTube);
                }
            }
        }

        private void RecordModeSelectionViewbox_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            Zaltefen.Logger.P("[UX] User clicked Record mode selection button");
            RecordModeSelectionViewbox.ContextMenu.IsOpen = true;
        }

        private void RecordingProgressWindowInstance_Closed(object sender, EventArgs e) {
            Zaltefen.Logger.P("Recording progress window closed");
            RecordingProgressWindowInstance = null;
        }

        /// <summary>
        /// This depends on ShowPreferencesWindow leaving PreferencesWindowInstance set, because the
        /// tab is selected on that instance right afterwards.
        /// </summary>
        private void ReflectorDirectorConnectedViewbox_MouseDown(object sender, MouseButtonEventArgs e) {
            Zaltefen.Logger.P("[UX] User clicked Reflector Director icon");
            ShowPreferencesWindow();
            PreferencesWindowInstance.PreferencesTabControl.SelectedItem =
                                                                    PreferencesWindowInstance.PreferencesTabControlDirectorTab;
        }

        private void ReflectorStudentConnectedViewbox_MouseDown(object sender, MouseButtonEventArgs e) {
            Zaltefen.Logger.P("[UX] User clicked Reflector Student icon");
            ShowPreferencesWindow();
            PreferencesWindowInstance.PreferencesTabControl.SelectedItem =
                                                                    PreferencesWindowInstance.PreferencesTabControlStudentTab;
        }


        private void ReflectorMainWindow_Closed(object sender, EventArgs e) {
            Zaltefen.Logger.P("UX", "Main window closed.  Closing app.");
            CloseReflector();
        }

        /// <summary>
        /// The quit prompt appears only while devices are connected and AllowToClose is still
        /// false. CloseReflector sets AllowToClose first, so closing during shutdown never asks.
        /// </summary>
        private void ReflectorMainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!AllowToClose && ConnectedDevices != null && ConnectedDevices.Count > 0) {
                MessageWindow q = new MessageWindow(
                    "There are devices currently connected.  Are you sure you would like to quit Reflector Teacher?",
                    "Quit Reflector Teacher", "Yes", "Cancel");
                if (IsVisible) {
                    q.Owner = this;
                }

                bool? r = q.ShowDialog();
                // A dialog closed without an answer returns null, and that is treated the same as
                // Cancel.
                if (!r.HasValue || !r.GetValueOrDefault(false)) {
                    e.Cancel = true;
                    return;
                }
            }

            // HideMenu runs only when the close is not cancelled.
            HideMenu();
        }

        /// <summary>
        /// Removing the licence needs two confirmations: the first guards the removal, and the
        /// second only offers an immediate restart, because the change takes effect after a
        /// restart.
        /// </summary>
        private void RemoveLicense_Click(object sender, RoutedEventArgs e) {
            Zaltefen.Logger.P("[UX] User clicked remove license menu item");

            MessageWindow q = new MessageWindow(
                "Are you sure you would like to remove your license?  This may not remove the license for existing users of this machine, but it will prevent activations for any new users.",
                "", "Yes", "No") {
                Owner = this
            };

            bool? r = q.ShowDialog();
            if (!r.HasValue || !r.GetValueOrDefault(false)) {
                return;
            }

            // The literal text "null" is written to both the program-data store and the registry
            // setting, so both places hold the same key afterwards.
            string newLicenseKey = "null";
            ZaltefenProgramData.StoreKey(newLicenseKey);
            ReflectorRegistrySettings.LicenseKey = newLicenseKey;
            ZaltefenProgramData.StoreTrialStart();

            MessageWindow m = new MessageWindow(
                "Removing the license requires that the application restarts before changes take effect.  Would you like to restart now?",
                "", "Yes", "No") {
                Owner = this
            };

            bool? p = m.ShowDialog();
            if (p.HasValue && p.GetValueOrDefault(false)) {
                RestartReflector();
            }
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e) {
            Zaltefen.Logger.P("[UX] User clicked settings button");
            ShowSettingsButtonContextMenu();
        }

        private void ShowHideCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            Zaltefen.Logger.P("Show/Hide command executed");
            // Nothing is toggled when no device has been selected before; otherwise the visibility
            // of the previously selected device is flipped.
            if (MainWindowInstance.PreviouslySelectedDevice == null) {
                return;
            }

            SetDeviceVisibility(PreviouslySelectedDevice, !PreviouslySelectedDevice.ClientIsVisible);
        }

        private void ShowUiOutputMenuItem_Click(object sender, RoutedEventArgs e) {
            // Only an exact MenuItem sender is accepted. Its Tag is the integer key of an open
            // device window, and an unknown key is ignored.
            if (sender == null || sender.GetType() != typeof(MenuItem)) {
                return;
            }

            int idIndex = (int) ((MenuItem) sender).Tag;
            if (DeviceWindow.OpenDeviceWindows == null || DeviceWindow.OpenDeviceWindows.Count < 1 ||
                !DeviceWindow.OpenDeviceWindows.ContainsKey(idIndex)) {
                return;
            }

            DeviceWindow dw = DeviceWindow.OpenDeviceWindows[idIndex];
            dw.OutputUiSizes();
        }

        private void ShowPreferencesMenuItem_Click(object sender, RoutedEventArgs e) {
            Zaltefen.Logger.P("[UX] User clicked show preferences menu item");
            ShowPreferencesWindow();
        }

        /// <summary>
        /// The display count is captured before CheckDisplaySizes overwrites it. Going from 1 to 2
        /// displays passes true to FixRenderers; going from 2 to 1 passes false.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) {
            Zaltefen.Logger.P("[UX] [Screen] Detected screen size/settings change.");

            int originalNumberOfDisplays = NumberOfDisplays;
            CheckDisplaySizes();
            DeviceWindow.GetScreens();

            if (App.UseClassicRenderer) {
                FixRenderers(true, NumberOfDisplays > originalNumberOfDisplays);
            }
        }

        private void ToggleDisplayCapture_Click(object sender, RoutedEventArgs e) {
            ServerWrapper.ToggleDisplayCapture(!ServerWrapper.DisplayCaptureEnabled);
        }

        /// <summary>
        /// When the trial window closes as part of shutdown, IsReflectorClosing is already set and
        /// no licence work happens. Otherwise, if startup is waiting on the trial, a paid key
        /// completes registration, an unexpired trial continues startup, and an expired trial
        /// closes the app.
        /// </summary>
        private void TrialWindowInstance_Closed(object sender, EventArgs e) {
            Zaltefen.Logger.P("[UX] [License] Trial window closed");
            TrialWindowInstance = null;

            if (IsReflectorClosing) {
                return;
            }

            if (IsWaitingForContinueTrial) {
                bool? bIsPaidForLicense = ReflectorLicense.CheckLicenseIsValid(ReflectorRegistrySettings.LicenseKey);
                if (bIsPaidForLicense.HasValue && bIsPaidForLicense.GetValueOrDefault(false)) {
                    // These registry flags are cleared before ValidateBL is called with this
                    // window as the callback.
                    ReflectorRegistrySettings.PhonedHome = false;
                    ReflectorRegistrySettings.BLNeedsValidated = false;
                    ReflectorLicense bl = new ReflectorLicense();
                    bl.ValidateBL(ReflectorRegistrySettings.LicenseKey, this);
                    Zaltefen.Logger.P("[UX] [License] Reflector Teacher registered");

                    ZaltefenProgramData.StoreKey(ReflectorRegistrySettings.LicenseKey);
                    SetValueInKVStore("RegistrationDate",
                                      ZaltefenConversion.ConvertDateTimeToString(DateTime.Now), true, false);
                    CreateMainContextMenu();
                    ServerWrapper.SetPRD();
                    FinalizeStartup();
                } else {
                    if (!ReflectorLicense.IsTrialExpired) {
                        Zaltefen.Logger.P("[UX] [License] Still in trial period. Continue using Reflector Teacher");
                        FinalizeStartup();
                    } else {
                        Zaltefen.Logger.P("[UX] [License] Trial expired. Close Reflector Teacher.");
                        CloseReflector();
                    }
                }

                // The waiting flag is cleared in every branch, so a later close of a trial window
                // does not repeat this decision.
                IsWaitingForContinueTrial = false;
            }
        }

        private void UserSession_Changed(object sender, RoutedEventArgs e) {
            Zaltefen.Logger.P("Another user signon detected.  Closing Reflector to avoid broadcast conflicts");
            CloseReflector();
        }

        private void VoiceOverVolumeSlider_ValueChanged(object sender, EventArgs e) {
            // Changes are ignored until the window is loaded and while
            // InProcessOfManuallySettingValue is set. CheckSavedSettings sets that flag, so values
            // applied from stored settings are not saved straight back.
            if (!IsLoaded || InProcessOfManuallySettingValue) {
                return;
            }

            if (sender == null || sender.GetType() != typeof(Slider)) {
                return;
            }

            Zaltefen.Logger.P("[UX] User changed value on volume slider");

            Slider vxSlider = (Slider) sender;

            InProcessOfManuallySettingValue = true;
            // The slider position is normalised by its maximum: a value of 30 on a slider whose
            // maximum is 60 gives 0.5. That fraction is applied and then saved.
            double newVal = vxSlider.Value/vxSlider.Maximum;
            SetVoiceOverVolume(newVal);
            ReflectorSettings.VoiceOverVolume = newVal;
            ReflectorSettings.SaveSettings();
            InProcessOfManuallySettingValue = false;
        }

        private void WebcamMenuItem_Click(object sender, RoutedEventArgs e) {
            if (sender != null && sender.GetType() == typeof(MenuItem)) {
                MenuItem mi = (MenuItem) sender;
                // A menu item with no Tag stands for "no webcam" and clears the selection;
                // otherwise the Tag carries the webcam device to select.
                if (mi.Tag == null) {
                    SetSelectedWebcamSource(null);
                } else {
                    RFWinWebcamDevice webcamDevice = (RFWinWebcamDevice) mi.Tag;
                    SetSelectedWebcamSource(webcamDevice);
                }
            }
        }

        private void WebWindowInstance_Closed(object sender, EventArgs e) {
            if (sender != null && sender.GetType() == typeof(WebWindow)) {
                WebWindow ww = (WebWindow) sender;
                // WebWindowInstances holds one window per WebWindowType. Removing the entry lets a
                // window of the same type be opened again later.
                if (WebWindowInstances.ContainsKey(ww.WebWindowType)) {
                    WebWindowInstances.Remove(ww.WebWindowType);
                }

                Zaltefen.Logger.P("[UX] Web window closed: " + ww.WebWindowType);
                ww = null;
            } else {
                Zaltefen.Logger.P("[UX] Unknown web window close received.");
            }
        }

        #endregion

        #region Timers

        /// <summary>
        /// PrimaryScreenWorkingArea is refreshed inside CheckDisplaySizes, so after the queued work
        /// runs the comparison matches again until the work area next changes. The work is queued
        /// at Background priority instead of running inside the tick.
        /// </summary>
        private void CheckDisplaySizesTimer_Tick(object sender, EventArgs e) {
            if (PrimaryScreenWorkingArea != Screen.PrimaryScreen.WorkingArea) {
                Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background, (Action) (() => {
                                                               CheckDisplaySizes();
                                                               DeviceWindow.GetScreens();
                                                              })
                );
            }
        }

        /// <summary>
        /// The timer polls for arguments handed over by another instance. It stops while it handles
        /// a batch and is restarted only once the dispatcher reaches ContextIdle, so the next batch
        /// is not read mid-handling.
        /// </summary>
        private void CheckPassedCommandLineArgsTimer_Tick(object sender, EventArgs e) {
            string[] passedArgs = ZaltefenSettings.RetrievePassedCommandLineArgs();
            if (passedArgs != null && passedArgs.Length > 0) {
                CheckPassedCommandLineArgsTimer.Stop();

                Zaltefen.Logger.V("Found input from another instance");

                CmdlnArgs = ZaltefenWindowsEnvironment.ParseCommandlineArguments(passedArgs, "?");

                Zaltefen.Logger.V("Input from another instance processed");

                if (CmdlnArgs != null && CmdlnArgs.Count > 0) {
                    // A REGISTER argument supplies a licence key. The new key is stored only if it
                    // formats to a non-empty value and validates as paid.
                    if (CmdlnArgs.ContainsKey("REGISTER")) {
                        string newLicenseKey = CmdlnArgs["REGISTER"];
                        Zaltefen.Logger.P("Key provided via URI");

                        newLicenseKey = ReflectorLicense.FormatLicense(newLicenseKey);
                        if (!string.IsNullOrEmpty(newLicenseKey)) {
                            bool? bIsPaidForLicense1 = ReflectorLicense.CheckLicenseIsValid(newLicenseKey);
                            if (bIsPaidForLicense1.HasValue && bIsPaidForLicense1.GetValueOrDefault(false)) {
                                ReflectorRegistrySettings.LicenseKey = newLicenseKey;
                                ZaltefenProgramData.StoreKey(newLicenseKey);
                            }
                        }

                        // Validation then uses whatever key is stored now, either the one just
                        // accepted or the earlier one. If that key is paid, the open trial window
                        // is closed and the context menu is rebuilt.
                        bool? bIsPaidForLicense = ReflectorLicense.CheckLicenseIsValid(ReflectorRegistrySettings.LicenseKey);
                        if (bIsPaidForLicense.HasValue && bIsPaidForLicense.GetValueOrDefault(false)) {
                            ReflectorLicense bl = new ReflectorLicense();
                            bl.ValidateBL(ReflectorRegistrySettings.LicenseKey, this);
                            ServerWrapper.SetPRD();
                            if (TrialWindowInstance != null) {
                                TrialWindowInstance.Close();
                            }

                            CreateMainContextMenu();
                        }
                    }
                }

                // When the main window is hidden, every open auxiliary window is activated. The
                // menu is shown only if none of them exists, at most one visible device window is
                // activated, and the menu is never shown in full screen.
                if (!IsVisible) {
                    bool showWindow = true;
                    if (IsFullScreen) {
                        showWindow = false;
                    }

                    if (AboutWindowInstance != null) {
                        AboutWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("About window shown");
                    }

                    if (LiveStreamSetupWindowInstance != null) {
                        LiveStreamSetupWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("Broadcast setup window shown");
                    }

                    if (DevicePromptWindowInstance != null) {
                        DevicePromptWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("Device Prompt window shown");
                    }

                    if (OnScreenWindowInstance != null) {
                        OnScreenWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("On Screen window shown");
                    }

                    if (PreferencesWindowInstance != null) {
                        PreferencesWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("Preferences window shown");
                    }

                    if (QuickConnectWindowInstance != null) {
                        QuickConnectWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("Quick Connect window shown");
                    }

                    if (RecordingProgressWindowInstance != null) {
                        RecordingProgressWindowInstance.Activate();
                        showWindow = false;
                    }

                    if (RemotePairingWindowInstance != null) {
                        RemotePairingWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("Remote pairing window shown");
                    }

                    if (TrialWindowInstance != null) {
                        TrialWindowInstance.Activate();
                        showWindow = false;
                        Zaltefen.Logger.V("Trial window shown");
                    }

                    if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count > 0) {
                        // Only the first device window whose device is visible is activated; the
                        // loop stops there.
                        foreach (DeviceWindow dw in DeviceWindow.OpenDeviceWindows.Values) {
                            if (dw.Device.ClientIsVisible) {
                                dw.Activate();
                                showWindow = false;
                                Zaltefen.Logger.V("Device window shown");
                                break;
                            }
                        }
                    }

                    if (showWindow) {
                        ShowMenu();
                        Zaltefen.Logger.V("Window shown");
                    }
                }

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                                                            (Action) (CheckPassedCommandLineArgsTimer.Start));
            }
        }

        private void DebugTimer_Tick(object sender, EventArgs e) {
        }

        /// <summary>
        /// Each tick is one refresh attempt. Starting from a count of 0, the refresh runs
        /// REFRESHRENDERERSMAXATTEMPTS + 1 times: the counter is raised after each run, and once it
        /// reaches the maximum the run happens but the timer is not restarted.
        /// </summary>
        private void RefreshRenderersTimer_Tick(object sender, EventArgs e) {
            RefreshRenderersTimer.Stop();
            RefreshRenderers();
            if (RefreshRenderersCount < REFRESHRENDERERSMAXATTEMPTS) {
                RefreshRenderersCount++;
                RefreshRenderersTimer.Start();
            }
        }

        /// <summary>
        /// This is a one-shot timer, stopped before restarting the broadcast, so each Start
        /// produces at most one restart.
        /// </summary>
        private void RestartBroadcastTimer_Tick(object sender, EventArgs e) {
            RestartBroadcastTimer.Stop();
            ServerWrapper.RestartBroadcast();
        }

        private void UpdateDeviceWindowLayoutTimer_Tick(object sender, EventArgs e) {
            UpdateDeviceWindowLayoutTimer.Stop();
            // The force flag is read and cleared before the layout runs, so a force request made
            // during the layout stays set for the next tick instead of being lost.
            bool forceArrange = UpdateDeviceWindowLayoutForceArrange;
            UpdateDeviceWindowLayoutForceArrange = false;
            UpdateDeviceWindowLayoutDoLayout(forceArrange);
        }

        /// <summary>
        /// This only does work with the classic renderer. It updates the renderers once, then
        /// resets the retry counter and starts the refresh series in RefreshRenderersTimer_Tick.
        /// </summary>
        private void UpdateRenderersTimer_Tick(object sender, EventArgs e) {
            if (!App.UseClassicRenderer) {
                return;
            }

            UpdateRenderersTimer.Stop();
            UpdateRenderers();
            RefreshRenderersCount = 0;
            RefreshRenderersTimer.Start();
        }

        #endregion

        #region Other

        /// <summary>
        /// Returns true only when the device became fully connected now. A known or pending index
        /// only has its client info updated and returns false. A device held for approval, or
        /// closed by a remembered disconnect, also returns false.
        /// </summary>
        private bool AttemptToConnectDevice(RFWinClientConnection clientConnection) {
            Device d = null;
            if (ConnectedDevices.ContainsKey(clientConnection.Index) ||
                ConnectedDevicesWaitingOnPrompt.ContainsKey(clientConnection.Index)) {
                // already connected/connecting
                UpdateDeviceWithClientInfo(clientConnection);
                return false;
            }

            d = new Device(clientConnection);

            GetRememberedDeviceData(d);

            if (clientConnection.DeviceType == RFServerWrapperDeviceTypes.WinMini) {
                // Mini clients are set to half size after the remembered data is applied, so this
                // overrides any scaling that step may have set.
                d.Scaling = DeviceScaling.Scalings.HalfSize;
            }

            // This check comes after the duplicate test, which keeps
            // ConnectedDevicesWaitingOnPrompt.Add in CheckDeviceSavedStartupVisibility from seeing
            // a repeated index.
            if (!CheckDeviceSavedStartupVisibility(d)) {
                return false;
            }

            SetDeviceIsFullyConnected(d);
            return true;
        }

        private void CheckDisplaySizes() {
            // All the screen extents, taskbar data and the display count are written to fields in
            // one call. The window's maximum height is then limited to three quarters of the work
            // area, so a work area 1000 units tall gives a MaxHeight of 750.
            ZaltefenWindowsEnvironment.CheckDisplaySizes(out MaxScreenTop, out MaxScreenBottom, out MaxScreenLeft,
                                                          out MaxScreenRight, out PrimaryScreenTaskbarPosition, out  PrimaryScreenTaskbarSize,  out NumberOfDisplays);

            PrimaryScreenWorkingArea = Screen.PrimaryScreen.WorkingArea;
            MaxHeight = SystemParameters.WorkArea.Height*.75;

            Zaltefen.Logger.D("[UX] [Screen] Screen size:");
            Zaltefen.Logger.D("[UX] [Screen]   max screen top          = " + MaxScreenTop);
            Zaltefen.Logger.D("[UX] [Screen]   max screen bottom       = " + MaxScreenBottom);
            Zaltefen.Logger.D("[UX] [Screen]   max screen left         = " + MaxScreenLeft);
            Zaltefen.Logger.D("[UX] [Screen]   max screen right        = " + MaxScreenRight);
            Zaltefen.Logger.D("[UX] [Screen] Taskbar position:         " + PrimaryScreenTaskbarPosition);
            Zaltefen.Logger.D("[UX] [Screen] Taskbar size:             " + PrimaryScreenTaskbarSize);
            Zaltefen.Logger.D("[UX] [Screen] Number of displays:       " + NumberOfDisplays);
        }

        /// <summary>
        /// Finishes a device parked in ConnectedDevicesWaitingOnPrompt; other indexes are ignored.
        /// If the setting is still Prompt, the device goes to the approval window. Otherwise its
        /// prompt result picks the visibility, and any result other than approved-shown or
        /// approved-hidden keeps Prompt.
        /// </summary>
        private void CheckDeviceStartupVisibility(RFWinClientConnection clientConnection) {
            if (!ConnectedDevicesWaitingOnPrompt.ContainsKey(clientConnection.Index)) {
                return;
            }

            Device d = ConnectedDevicesWaitingOnPrompt[clientConnection.Index];

            if (ReflectorSettings.OnConnection == RFServerWrapperDeviceStartupVisibility.Prompt) {
                // The device window is told to wait for a pixel buffer before the prompt is shown.
                d.WindowShouldWaitForPixelBuffer = true;
                ShowPromptToApproveWindow(d);
            } else {
                RFServerWrapperDeviceStartupVisibility defaultVisibility =
                    RFServerWrapperDeviceStartupVisibility.Prompt;
                if (d.PromptResult == Device.PromptResults.ApprovedAndShown) {
                    defaultVisibility = RFServerWrapperDeviceStartupVisibility.Show;
                }

                if (d.PromptResult == Device.PromptResults.ApprovedAndHidden) {
                    defaultVisibility = RFServerWrapperDeviceStartupVisibility.Hide;
                }

                SetDeviceStartupVisibility(d, defaultVisibility, true);
                SetDeviceIsFullyConnected(d);
                CreateOrUpdateDeviceWindow(d);
            }
        }

        /// <summary>
        /// Webcams and local displays skip approval. When the connection setting is not Prompt
        /// every device passes. In Prompt mode, a device passes only with a remembered approval; a
        /// remembered disconnect closes it and returns false, and anything else is queued for a
        /// prompt.
        /// </summary>
        private bool CheckDeviceSavedStartupVisibility(Device device) {
            if (device.DeviceCategory == DeviceFrame.DeviceCategories.Webcam ||
                device.DeviceCategory == DeviceFrame.DeviceCategories.LocalDisplay) {
                return true;
            }

            if (ReflectorSettings.OnConnection == RFServerWrapperDeviceStartupVisibility.Prompt) {
                bool display = true;
                RFServerWrapperDeviceStartupVisibility? defaultVisibility = null;
                // A device counts as remembered either by its own flag or by a non-empty alternate
                // id found among devices already approved.
                if (device.IsPromptResultRemembered || (!string.IsNullOrEmpty(device.IdAlternate) &&
                    DevicesPromptedAndApproved.ContainsKey(device.IdAlternate))) {
                    switch (device.PromptResult) {
                        case Device.PromptResults.Disconnected:
                            display = false;
                            CloseConnection(device.ClientIndex, false, device);
                            return display;
                        case Device.PromptResults.ApprovedAndHidden:
                            defaultVisibility = RFServerWrapperDeviceStartupVisibility.Hide;
                            break;
                        case Device.PromptResults.ApprovedAndShown:
                            defaultVisibility = RFServerWrapperDeviceStartupVisibility.Show;
                            break;
                        // A remembered result that is neither a disconnect nor an approval parks
                        // the device without opening a prompt window.
                        default:
                            display = false;
                            ConnectedDevicesWaitingOnPrompt.Add(device.ClientIndex, device);
                            return display;
                    }
                } else {
                    display = false;
                    ConnectedDevicesWaitingOnPrompt.Add(device.ClientIndex, device);
                    // Only one prompt window is open at a time; later devices wait in the
                    // dictionary until that window handles them.
                    if (DevicePromptWindowInstance == null) {
                        ShowPromptToApproveWindow(device);
                    }
                }

                if (defaultVisibility.HasValue) {
                    SetDeviceStartupVisibility(device, defaultVisibility.Value, true);
                }

                return display;
            }

            return true;
        }

        /// <summary>
        /// Returns true when a valid broadcast interface is up now but was not up before, or when
        /// it is missing from the stored snapshot. For example, an adapter stored as Down that now
        /// reports Up gives true. The snapshot is retaken and the scan stops at the first such
        /// change. Without a network or a snapshot, the result is false.
        /// </summary>
        private bool CheckIfRestartBroadcastRequired() {
            bool needToRestartBroadcast = false;
            if (NetworkInterface.GetIsNetworkAvailable() && BroadcastNetworkInterfaceStates != null) {
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in adapters) {
                    if (CheckIfValidBroadcastInterface(adapter)) {
                        if (BroadcastNetworkInterfaceStates.ContainsKey(adapter.Id)) {
                            OperationalStatus oldStatus = BroadcastNetworkInterfaceStates[adapter.Id];
                            if (adapter.OperationalStatus == OperationalStatus.Up && oldStatus != OperationalStatus.Up) {
                                needToRestartBroadcast = true;
                                StoreStateOfBroadcastNetworkInterfaces();
                                break;
                            }
                        } else {
                            needToRestartBroadcast = true;
                            StoreStateOfBroadcastNetworkInterfaces();
                            break;
                        }
                    }
                }
            }

            return needToRestartBroadcast;
        }

        /// <summary>
        /// Only Ethernet and Wi-Fi adapters qualify. An adapter whose IP properties or unicast
        /// addresses throw while being read is rejected.
        /// </summary>
        private bool CheckIfValidBroadcastInterface(NetworkInterface networkInterface) {
            if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet &&
                networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211) {
                return false;
            }

            try {
                IPInterfaceProperties adapterProperties = networkInterface.GetIPProperties();
                foreach (UnicastIPAddressInformation unicastAddress in adapterProperties.UnicastAddresses) {
                    AddressFamily addressFamily = unicastAddress.Address.AddressFamily;
                }
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Settings are loaded only if they are not loaded yet. The whole restore runs with
        /// InProcessOfManuallySettingValue set, so slider handlers ignore the values it applies.
        /// </summary>
        private void CheckSavedSettings() {
            if (!ZaltefenSettings.SettingsLoaded) {
                ReflectorSettings.LoadSettings();
            }

            InProcessOfManuallySettingValue = true;
            // A stored level of Critical leaves the current logging level unchanged.
            if (ReflectorSettings.LoggingLevel != Zaltefen.LogLevel.Critical) {
                SetLoggingLevel(ReflectorSettings.LoggingLevel);
            }

            string lastAudioInputDevice = ReflectorSettings.LastRecordingInputDevice;
            IList<RFWinAudioInputDevice> availableAudioInputDevices = GetAudioInputDevices();
            // The marker "[NULL]" means no audio input was chosen: every device is deselected and
            // the source is cleared. Otherwise the first device whose id matches, ignoring case,
            // is selected. With no match, nothing is changed.
            if (lastAudioInputDevice == "[NULL]") {
                foreach (RFWinAudioInputDevice device in availableAudioInputDevices) {
                    device.IsSelected = false;
                }

                SetSelectedAudioSource(null);
            } else {
                foreach (RFWinAudioInputDevice device in availableAudioInputDevices) {
                    string deviceId = device.Id;
                    bool isMatch = string.Equals(deviceId, lastAudioInputDevice, StringComparison.OrdinalIgnoreCase);
                    if (isMatch) {
                        device.IsSelected = true;
                        SetSelectedAudioSource(device);
                        break;
                    }
                }
            }

            string lastWebcamDevice = ReflectorSettings.LastWebcamDevice;
            IList<RFWinWebcamDevice> webcams = GetWebcamDevices();
            // The same marker for webcams deselects them all; an id that matches, ignoring case,
            // selects and applies the first such webcam.
            if (lastWebcamDevice == "[NULL]") {
                foreach (RFWinWebcamDevice webcam in webcams) {
                    webcam.IsSelected = false;
                }
            } else {
                foreach (RFWinWebcamDevice webcam in webcams) {
                    string webcamId = webcam.Id;
                    bool isMatch = string.Equals(webcamId, lastWebcamDevice, StringComparison.OrdinalIgnoreCase);
                    if (isMatch) {
                        webcam.IsSelected = true;
                        SetSelectedWebcamSource(webcam);
                        break;
                    }
                }
            }

            SetVoiceOverVolume(ReflectorSettings.VoiceOverVolume);
            InProcessOfManuallySettingValue = false;
        }

        /// <summary>
        /// Any stored browser version other than MSEdge_NewChrome, including an unset one, is
        /// replaced by that value and stored back.
        /// </summary>
        private void CheckWebViewBrowserCompatibility() {
            ZaltefenWebBrowserUtility.WebViewBrowserVersions browserVersion = ReflectorRegistrySettings.WebViewBrowserVersion;

            bool needsUpdate = false;

            switch (browserVersion) {
                case ZaltefenWebBrowserUtility.WebViewBrowserVersions.MSEdge_NewChrome:
                    break;
                default:
                    needsUpdate = true;
                    break;
            }

            if (needsUpdate) {
                browserVersion = ZaltefenWebBrowserUtility.WebViewBrowserVersions.MSEdge_NewChrome;
                ReflectorRegistrySettings.StoreWebViewBrowserVersion(browserVersion);
            }
        }

        /// <summary>
        /// Besides clearing the stored list, each connected device's prompt state is reset in
        /// memory, so later checks treat it as never prompted and not remembered.
        /// </summary>
        internal void ClearDeviceCache() {
            ReflectorSettings.ClearRememberedDevices();

            if (ConnectedDevices == null || ConnectedDevices.Count <= 0) {
                return;
            }

            foreach (Device d in ConnectedDevices.Values) {
                d.PromptResult = Device.PromptResults.NotYetPrompted;
                d.IsPromptResultRemembered = false;
                d.RememberedId = null;
            }
        }

        /// <summary>
        /// The lock makes only the first caller proceed. Close() near the end raises Closed, which
        /// calls this method again, and that second call returns at once.
        /// </summary>
        private void CloseReflector() {
            bool doClose;
            lock (IsReflectorClosingLock) {
                if (!IsReflectorClosing) {
                    IsReflectorClosing = true;
                    doClose = true;
                } else {
                    doClose = false;
                }
            }

            if (!doClose) {
                return;
            }

            Zaltefen.Logger.P("Close Reflector Teacher");

            // This is set before any window is closed, so ReflectorMainWindow_Closing lets the
            // close through without asking.
            AllowToClose = true;

            if (OwnedWindows != null && OwnedWindows.Count > 0) {
                foreach (Window w in OwnedWindows) {
                    try {
                        // The inner catch logs the window's type; the outer catch covers failures
                        // where even that information cannot be read, so one bad window does not
                        // stop the others from closing.
                        try {
                            w.Close();
                        } catch (Exception ow) {
                            Zaltefen.Logger.V("UX", "Unable to close child window " + w.GetType() + ". Exception: " + ow.Message);
                        }
                    } catch {
                        Zaltefen.Logger.V("UX", "Unable to close some child window.  Can't get info on it.");
                        continue;
                    }
                }
            }

            if (UserSessionChangedHandlerRegistered) {
                ZaltefenWindowsSystemFunctions.UnregisterSessionChangeHandler(this);
            }

            if (CheckDisplaySizesTimer != null) {
                CheckDisplaySizesTimer.Stop();
            }

            // Shutdown follows a fixed order: stop the live stream, drop the connections, stop and
            // tear down the native server, and only then close the window and the application.
            // Each one-second pause gives the step before it time to settle.
            if (IsLiveStreaming) {
                SetIsLiveStreaming(false, true);
                Thread.Sleep(1000);
            }

            if (ConnectedDevices != null && ConnectedDevices.Count > 0) {
                Zaltefen.Logger.V("   connections still active.  closing connections");
                ServerWrapper.RemoveAllConnections();
                Zaltefen.Logger.V("   connections closed");
                Thread.Sleep(1000);
            }

            // The native server is tripped and its thread interrupted before NativeStop. The
            // thread is aborted and released only after the stop.
            if (ServerThread != null) {
                ServerWrapper.NativeTrip();
                ServerThread.Interrupt();
                Zaltefen.Logger.V("   server thread interrupted");
            }

            ServerWrapper.NativeStop();
            Zaltefen.Logger.V("   server stopped");

            if (ServerThread != null) {
                ServerThread.Abort();
                Zaltefen.Logger.V("   server thread aborted");
                ServerThread = null;
            }

            Thread.Sleep(1000);
            // Each of the final steps is wrapped on its own, so a failure in one still lets the
            // next step run.
            try {
                ServerWrapper.NativeDestroy();
                Zaltefen.Logger.V("   server destroyed");
            } catch {
            }

            try {
                Close();
                Zaltefen.Logger.V("   main window closed");
            } catch {
            }

            try {
                Application.Current.Shutdown();
                Zaltefen.Logger.V("   app shutdown");
            } catch {
            }
        }

        /// <summary>
        /// The reference is cleared after closing, so the next call does nothing until a new
        /// pairing window is assigned.
        /// </summary>
        private void CloseRemotePairingWindow() {
            if (RemotePairingWindowInstance == null) {
                return;
            }

            RemotePairingWindowInstance.Close();
            RemotePairingWindowInstance = null;
        }

        /// <summary>
        /// Orders two status maps by their "id" entries, in ascending order, which fits a
        /// Comparison used for sorting. A map without an "id" key makes the dictionary indexer
        /// throw.
        /// </summary>
        private int ComparePreCacheStatus(Dictionary<string, int> lhs, Dictionary<string, int> rhs) {
            return lhs["id"].CompareTo(rhs["id"]);
        }

        #endregion
    }
}
