/*
 * Builds WPF context menus for choosing a device frame and an audio input. It also forwards
 * recording, live-stream, voice-over, webcam, renderer and key-value store requests to the shared
 * ServerWrapper or to MainWindowInstance. The menu builders take click handlers from the caller
 * and store the device, the frame or the audio device in each item's Tag, which is how a click is
 * traced back to what it selects. The setter methods share the static flags IsLiveStreaming,
 * IsVoiceOverOn and IsWebcamOn, the selected audio and webcam devices, and
 * DeviceWindow.OpenDeviceWindows; they typically update a flag, then header UI, then the server,
 * and the selection setters finish by persisting through SaveSettings. Renderer calls that take an
 * RFWinClientConnection do nothing unless App.UseClassicRenderer is set, while those taking a
 * client index always pass through.
 */
using RFServerWrapper;
using Zaltefen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using static Reflector.ReflectorSettings;
using static ZaltefenWPFObjects.ZaltefenWindowsEnvironment;

namespace Reflector
{
    //------------------------------------------------------------------------------------+
    public partial class MainWindow : IRFServerWrapperCallback
    {
        //--------------------------------------------------------------------------------+
        internal static List<MenuItem> GenerateFrameSelectionContextMenu(
            Device device,
            RoutedEventHandler frameSelectionClickEventHandler,
            RoutedEventHandler noFrameSelectionClickEventHandler)
        {
            // Returns null rather than an empty list when there is no device or no frame can be
            // resolved, so callers must handle a missing menu separately from a menu with no
            // entries.
            if (device == null) { return null; }
            DeviceFrame deviceFrame = device.Frame;
            if (deviceFrame == null)
            {
                // A device without its own frame falls back to the default frame for the default
                // device type of its category; if even that yields null, the method returns null
                // below.
                deviceFrame = DeviceFrame.GetDefaultDeviceFrame(
                    DeviceFrame.GetDefaultDeviceTypeByCategory(device.DeviceCategory));
            }
            if (deviceFrame == null) { return null; }

            //--------------------------------------------------------------------+
            // Get a list of device types to process and sort them based on their index
            List<DeviceFrame.DeviceTypes> deviceTypes = new List<DeviceFrame.DeviceTypes>();
            // Collects distinct device types in first-seen order after sorting alternates by
            // DeviceTypeOrderingIndex; e.g. alternates with (index 2, type B), (1, A), (1, A) give
            // [A, B]. The count of this list decides below whether frames are shown flat or
            // grouped under one submenu per type; the iPod branch does not use it.
            foreach (DeviceFrame alternateDeviceFrame in
                deviceFrame.AlternateDeviceFrames.OrderBy(f => f.DeviceTypeOrderingIndex))
            {
                if (!deviceTypes.Contains(alternateDeviceFrame.DeviceType))
                {
                    deviceTypes.Add(alternateDeviceFrame.DeviceType);
                }
            }

            //--------------------------------------------------------------------+
            List<MenuItem> frameSelectionMenuItems = new List<MenuItem>();

            //--------------------------------------------------------------------+
            // No Frame
            if (noFrameSelectionClickEventHandler != null)
            {
                // The "No Frame" entry exists only when a handler for it is supplied, and it is
                // always first in the returned list.
                MenuItem noFrameMenuItem = new MenuItem();
                noFrameMenuItem.Header = "No Frame";
                // Its Tag uses the same KeyValuePair<Device, DeviceFrame> shape as the frame
                // entries, but with a null frame.
                noFrameMenuItem.Tag = new KeyValuePair<Device, DeviceFrame>(
                    device, null);
                noFrameMenuItem.IsCheckable = true;
                // Checked state comes only from IsFrameShown; the frame entries below never set
                // IsChecked.
                if (!device.IsFrameShown)
                {
                    noFrameMenuItem.IsChecked = true;
                }
                noFrameMenuItem.Click += noFrameSelectionClickEventHandler;
                frameSelectionMenuItems.Add(noFrameMenuItem);
            }

            //--------------------------------------------------------------------+
            // CHECK FOR IPOD
            if (device.DeviceCategory == DeviceFrame.DeviceCategories.iPod)
            {
                // iPod devices list only their iPod-type alternates, as flat entries sorted by
                // ordering index and then by name, with headers like the iPod type name, ": " and
                // the colour name.
                IEnumerable<DeviceFrame> iPodDeviceFrames = deviceFrame.AlternateDeviceFrames.Where(
                    dvcFrm => dvcFrm.DeviceType == DeviceFrame.DeviceTypes.iPod);
                if ((iPodDeviceFrames != null) && (iPodDeviceFrames.Any())) 
                {
                    foreach (DeviceFrame alternateDeviceFrame in 
                        iPodDeviceFrames.OrderBy(f => f.DeviceTypeOrderingIndex).ThenBy(t => t.Name))
                    {
                        MenuItem alternateDeviceMenuItem = new MenuItem();

                        Image alternateDeviceFrameMenuItemImage = new Image();
                        alternateDeviceFrameMenuItemImage.Source = alternateDeviceFrame.IconSource;
                        // Icon size depends on the OS check: 17x17 when
                        // CheckOsVersionMeetsMinimum(Vista_or_7) is true, otherwise 25x25. The
                        // same rule is repeated in the two branches below.
                        if (CheckOsVersionMeetsMinimum(WindowsVersions.Vista_or_7))
                        {
                            alternateDeviceFrameMenuItemImage.Height = 17;
                            alternateDeviceFrameMenuItemImage.Width = 17;
                        }
                        else
                        {
                            alternateDeviceFrameMenuItemImage.Height = 25;
                            alternateDeviceFrameMenuItemImage.Width = 25;
                        }
                        alternateDeviceMenuItem.Icon = alternateDeviceFrameMenuItemImage;
                        alternateDeviceMenuItem.Header = 
                            DeviceFrame.GetDeviceTypeName(DeviceFrame.DeviceTypes.iPod) + ": " + 
                            DeviceFrame.GetDeviceColorName(alternateDeviceFrame.DeviceColor);
                        // The Tag pairs the device with the chosen alternate frame; it is the only
                        // data on the item that links a click back to both.
                        alternateDeviceMenuItem.Tag = new KeyValuePair<Device, DeviceFrame>(
                            device, alternateDeviceFrame);
                        alternateDeviceMenuItem.Click += frameSelectionClickEventHandler;
                        frameSelectionMenuItems.Add(alternateDeviceMenuItem);
                    }

                }
            }

            //--------------------------------------------------------------------+
            // CHECK FOR PHONE / NON-IPOD
            else 
            {
                // castRatioString stays empty unless the resolved frame's own type is a cast type,
                // in which case the ratio is looked up from the device's client connection type.
                // It is computed once from deviceFrame and reused for every cast type listed
                // below.
                String castRatioString = "";
                if (DeviceFrame.IsCastDeviceType(deviceFrame.DeviceType))
                {
                    DeviceFrame.CastDeviceRatio castDeviceRatio = DeviceFrame.GetCastDeviceRatioByClientDeviceType(
                        device.ClientConnectionDeviceType);

                    castRatioString = DeviceFrame.GetCastRatioString(castDeviceRatio);
                }

                //-------------------------------------------------------+
                // Multiple device types
                if (deviceTypes.Count > 1)
                {
                    foreach (DeviceFrame.DeviceTypes deviceType in deviceTypes)
                    {
                        // Get the menu to top out the list
                        MenuItem alternateDeviceTypeMenuItem = new MenuItem();
                        // Cast types get the ratio appended to the parent header, as the type
                        // name, a space, then castRatioString.
                        if (DeviceFrame.IsCastDeviceType(deviceType))
                        {
                            alternateDeviceTypeMenuItem.Header = ( 
                                DeviceFrame.GetDeviceTypeName(deviceType) + " " + castRatioString);
                        }
                        else
                        {
                            alternateDeviceTypeMenuItem.Header = 
                                DeviceFrame.GetDeviceTypeName(deviceType);
                        }

                        List<MenuItem> deviceFrameMenuItems = new List<MenuItem>();
                        IEnumerable<DeviceFrame> alternateDeviceFrames = 
                            deviceFrame.AlternateDeviceFrames.Where(
                                dvcFrm => dvcFrm.DeviceType == deviceType);
                        // A parent item is added only when its type has frames; every entry in
                        // deviceTypes was taken from an alternate frame, so this is true for each
                        // type.
                        if ((alternateDeviceFrames != null) && (alternateDeviceFrames.Any()))
                        {
                            foreach (DeviceFrame alternateDeviceFrame in 
                                alternateDeviceFrames.OrderBy(f => f.Name))
                            {
                                MenuItem alternateDeviceFrameMenuItem = new MenuItem();

                                Image alternateDeviceFrameMenuItemImage = new Image();
                                alternateDeviceFrameMenuItemImage.Source = alternateDeviceFrame.IconSource;
                                if (CheckOsVersionMeetsMinimum(WindowsVersions.Vista_or_7))
                                {
                                    alternateDeviceFrameMenuItemImage.Height = 17;
                                    alternateDeviceFrameMenuItemImage.Width = 17;
                                }
                                else
                                {
                                    alternateDeviceFrameMenuItemImage.Height = 25;
                                    alternateDeviceFrameMenuItemImage.Width = 25;
                                }
                                alternateDeviceFrameMenuItem.Icon = alternateDeviceFrameMenuItemImage;
                                if (DeviceFrame.IsCastDeviceType(deviceType))
                                {
                                    // Leaf headers for cast types read type name, space, ratio, ":
                                    // ", colour name; non-cast headers omit the ratio part.
                                    alternateDeviceFrameMenuItem.Header =
                                        DeviceFrame.GetDeviceTypeName(deviceType) + " " + castRatioString + ": " +
                                        DeviceFrame.GetDeviceColorName(alternateDeviceFrame.DeviceColor);
                                }
                                else
                                {
                                    alternateDeviceFrameMenuItem.Header =
                                        DeviceFrame.GetDeviceTypeName(deviceType) + ": " +
                                        DeviceFrame.GetDeviceColorName(alternateDeviceFrame.DeviceColor);
                                }
                                alternateDeviceFrameMenuItem.Tag = new KeyValuePair<Device,
                                    DeviceFrame>(device, alternateDeviceFrame);
                                alternateDeviceFrameMenuItem.Click += frameSelectionClickEventHandler;
                                deviceFrameMenuItems.Add(alternateDeviceFrameMenuItem);
                            }

                            // Children are attached through ItemsSource; the parent item has no
                            // Tag or Click handler, so only the leaf entries carry a selection.
                            alternateDeviceTypeMenuItem.ItemsSource = deviceFrameMenuItems;

                            frameSelectionMenuItems.Add(alternateDeviceTypeMenuItem);
                        }
                    }
                }
                
                //-------------------------------------------------------+
                // One device type
                else 
                {
                    // Here deviceTypes has at most one entry; taking the first assumes the frame
                    // has at least one alternate frame.
                    DeviceFrame.DeviceTypes deviceType = deviceTypes[0];

                    IEnumerable<DeviceFrame> alternateDeviceFrames =
                        deviceFrame.AlternateDeviceFrames.Where(
                            dvcFrm => dvcFrm.DeviceType == deviceType);
                    if ((alternateDeviceFrames != null) && (alternateDeviceFrames.Any()))
                    {
                        foreach (DeviceFrame alternateDeviceFrame in 
                            alternateDeviceFrames.OrderBy(f => f.Name))
                        {
                            MenuItem alternateDeviceFrameMenuItem = new MenuItem();

                            Image alternateDeviceFrameMenuItemImage = new Image();
                            alternateDeviceFrameMenuItemImage.Source = alternateDeviceFrame.IconSource;
                            if (CheckOsVersionMeetsMinimum(WindowsVersions.Vista_or_7))
                            {
                                alternateDeviceFrameMenuItemImage.Height = 17;
                                alternateDeviceFrameMenuItemImage.Width = 17;
                            }
                            else
                            {
                                alternateDeviceFrameMenuItemImage.Height = 25;
                                alternateDeviceFrameMenuItemImage.Width = 25;
                            }
                            alternateDeviceFrameMenuItem.Icon = alternateDeviceFrameMenuItemImage;
                            if (DeviceFrame.IsCastDeviceType(deviceType))
                            {
                                alternateDeviceFrameMenuItem.Header =
                                    DeviceFrame.GetDeviceTypeName(deviceType) + " " + castRatioString + ": " + 
                                    DeviceFrame.GetDeviceColorName(alternateDeviceFrame.DeviceColor);
                            }
                            else
                            {
                                alternateDeviceFrameMenuItem.Header =
                                    DeviceFrame.GetDeviceTypeName(deviceType) + ": " +
                                    DeviceFrame.GetDeviceColorName(alternateDeviceFrame.DeviceColor);
                            }
                            alternateDeviceFrameMenuItem.Tag = new KeyValuePair<Device,
                                DeviceFrame>(
                                device, alternateDeviceFrame);
                            alternateDeviceFrameMenuItem.Click += frameSelectionClickEventHandler;
                            // Flat entries go straight into the returned list, after the optional
                            // "No Frame" item.
                            frameSelectionMenuItems.Add(alternateDeviceFrameMenuItem);
                        }
                    }

                }
            }

            //--------------------------------------------------------------------+
            return frameSelectionMenuItems;
        }

        /// <summary>
        /// Builds the header audio menu in a fixed order: a volume slider item, a separator, a
        /// "None" item, then one checkable item per audio input device, sorted by name. The None
        /// item and every device item share audioMenuItemClickEventHandler; device items carry
        /// their RFWinAudioInputDevice in Tag, while the None item has no Tag.
        /// </summary>
        internal static ContextMenu GenerateHeaderAudioContextMenu(
            RoutedEventHandler audioMenuItemClickEventHandler,
            RoutedPropertyChangedEventHandler<double> voiceOverVolumeSliderValueChangedEventHandler)
        {
            ContextMenu mnuRecording = new ContextMenu();

            // Voice Volume Menu Item
            Uri audioResourceUri = new Uri(
                "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name +
                ";component/" + "Resources/Menu/volume-up.png",
                UriKind.RelativeOrAbsolute);

            // The pack URI names this assembly by its own name, so the icon is read from the
            // executing assembly's Resources/Menu folder.
            BitmapImage audioResourceBitmapImage = new BitmapImage(audioResourceUri);

            Image voiceOverVolumeIconImage = new Image();
            voiceOverVolumeIconImage.Source = audioResourceBitmapImage;
            voiceOverVolumeIconImage.Width = 20;
            voiceOverVolumeIconImage.Height = 20;

            Slider mnuHeaderAudioMenuItemVoiceOverVolumeSlider = new Slider();
            mnuHeaderAudioMenuItemVoiceOverVolumeSlider.Width = 150;
            mnuHeaderAudioMenuItemVoiceOverVolumeSlider.Maximum = 100.0;
            mnuHeaderAudioMenuItemVoiceOverVolumeSlider.Minimum = 0.0;
            // VoiceOverVolume is treated as a 0–1 fraction and scaled to the slider's 0–100 range,
            // e.g. 0.35 shows as 35; a NaN setting falls back to 50.
            if (!Double.IsNaN(ReflectorSettings.VoiceOverVolume))
            {
                mnuHeaderAudioMenuItemVoiceOverVolumeSlider.Value = ReflectorSettings.VoiceOverVolume * 
                    100.0;
            }
            else
            {
                mnuHeaderAudioMenuItemVoiceOverVolumeSlider.Value = 50.0;
            }
            // The handler is attached after the initial Value is set, so building the menu does
            // not raise ValueChanged.
            mnuHeaderAudioMenuItemVoiceOverVolumeSlider.ValueChanged += 
                voiceOverVolumeSliderValueChangedEventHandler;

            MenuItem mnuHeaderAudioMenuItemVoiceOverVolume = new MenuItem();
            mnuHeaderAudioMenuItemVoiceOverVolume.Icon = voiceOverVolumeIconImage;
            // The slider itself is the item's header, and StaysOpenOnClick keeps the menu open
            // while the user works the slider.
            mnuHeaderAudioMenuItemVoiceOverVolume.Header = mnuHeaderAudioMenuItemVoiceOverVolumeSlider;
            mnuHeaderAudioMenuItemVoiceOverVolume.IsCheckable = false;
            mnuHeaderAudioMenuItemVoiceOverVolume.StaysOpenOnClick = true;
            mnuRecording.Items.Add(mnuHeaderAudioMenuItemVoiceOverVolume);

            mnuRecording.Items.Add(new Separator());

            // None Audio
            MenuItem mnuNone = new MenuItem();
            mnuNone.IsCheckable = true;
            mnuNone.Header = Properties.Resources.None;
            mnuNone.Click += audioMenuItemClickEventHandler;
            mnuRecording.Items.Add(mnuNone);

            // Get Audio Devices and Menu Items for each
            List<RFWinAudioInputDevice> audioDevicesList = GetAudioInputDevices();
            bool hasAudioInputDevice = false;
            if ((audioDevicesList != null) && (audioDevicesList.Count > 0))
            {
                MenuItem mnuRecordingDevice;
                foreach (RFWinAudioInputDevice audioInputDevice in audioDevicesList)
                {
                    mnuRecordingDevice = new MenuItem();
                    mnuRecordingDevice.IsCheckable = true;
                    // Each item's check mark comes from the device's IsSelected flag, which
                    // SetSelectedAudioSource keeps to one device or none.
                    mnuRecordingDevice.IsChecked = audioInputDevice.IsSelected;
                    mnuRecordingDevice.Header = audioInputDevice.Name;
                    mnuRecordingDevice.Tag = audioInputDevice;
                    mnuRecordingDevice.Click += audioMenuItemClickEventHandler;
                    mnuRecording.Items.Add(mnuRecordingDevice);

                    if (audioInputDevice.IsSelected) { hasAudioInputDevice = true; }
                }
            }
            // None is checked only when no listed device reports IsSelected; a null or empty
            // device list therefore leaves None checked.
            mnuNone.IsChecked = !hasAudioInputDevice;

            return mnuRecording;
        }

        /// <summary>
        /// Refreshes AudioInputDevices through UpdateAudioInputDevices, then returns a new list of
        /// its values ordered by Name.
        /// </summary>
        internal static List<RFWinAudioInputDevice> GetAudioInputDevices()
        {
            UpdateAudioInputDevices();
            return AudioInputDevices.Values.OrderBy(f => f.Name).ToList();
        }

        /// <summary>
        /// Returns null for a null or empty key or while ServerWrapper is not set; otherwise the
        /// lookup and the useSecure flag go to the wrapper unchanged.
        /// </summary>
        internal static String GetKVStoreValue(String key, Boolean useSecure = false)
        {
            if (String.IsNullOrEmpty(key)) { return null; }
            if (ServerWrapper == null) { return null; }

            return ServerWrapper.GetValueFromSQKVStore(key, useSecure);
        }

        /// <summary>
        /// Forwards to the main window instance and returns its result as is.
        /// </summary>
        internal static List<Dictionary<String, Int32>> PreCacheStatus()
        {
            return MainWindowInstance.GetPreCacheStatus();
        }

        /// <summary>
        /// Same pattern as GetAudioInputDevices: refresh WebcamDevices first, then return a new
        /// list ordered by Name.
        /// </summary>
        internal static List<RFWinWebcamDevice> GetWebcamDevices()
        {
            UpdateWebcamDevices();
            return WebcamDevices.Values.OrderBy(f => f.Name).ToList();
        }

        /// <summary>
        /// Pause, play and seek all forward to MainWindowInstance with the device unchanged.
        /// </summary>
        internal static void PauseVideo(Device device)
        {
            MainWindowInstance.PauseVideoForDevice(device);
        }

        internal static void PlayVideo(Device device)
        {
            MainWindowInstance.PlayVideoForDevice(device);
        }

        /// <summary>
        /// Only windows that are mirroring and whose IsRecording differs from the request are
        /// switched, so calling RecordAll(true) twice starts each window once; with no open windows
        /// it returns immediately.
        /// </summary>
        private static void RecordAll(Boolean record)
        {
            if ((DeviceWindow.OpenDeviceWindows == null) || 
                (DeviceWindow.OpenDeviceWindows.Count <= 0))
            {
                return;
            }

            foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
            {
                if ((deviceWindow.Device.IsRecording != record) && 
                    (deviceWindow.StreamingState == RFServerWrapperCurrentlyStreaming.Mirroring))
                { 
                    deviceWindow.SetRecording(record);
                }
            }
        }

        internal static void RefreshPairedRemotes()
        {
            // Posted to the dispatcher at Background priority, so this can be called from any
            // thread and runs after pending higher-priority UI work. The null check on the
            // preferences window happens when the action runs, not when it is queued.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, 
                new Action(() =>
                {
                    if (MainWindowInstance.PreferencesWindowInstance != null)
                    {
                        MainWindowInstance.PreferencesWindowInstance.RefreshPairedRemotes();
                    }
                }));
        }

        /// <summary>
        /// Index-based renderer calls such as this one go to the wrapper unconditionally.
        /// </summary>
        internal static void RendererDestroy(int clientIndex)
        {
            ServerWrapper.RendererDestroy(clientIndex);
        }

        internal static void RendererDumpDirectX()
        {
            // Does nothing unless App.UseClassicRenderer is set; the same guard applies to every
            // renderer method that takes an RFWinClientConnection.
            if (!App.UseClassicRenderer) { return; }

            ServerWrapper.RendererDumpDirectX();
        }

        internal static void RendererLock(RFWinClientConnection client)
        {
            if (!App.UseClassicRenderer) { return; }

            ServerWrapper.RendererLock(client);
        }

        internal static void RendererMirroringForceRebuild(int clientIndex)
        {
            ServerWrapper.RendererMirroringForceRebuild(clientIndex);
        }

        internal static IntPtr RendererMirroringGetBackBuffer(int clientIndex)
        {
            // The wrapper fills surfaceHandle by ref; if it leaves it unchanged the caller
            // receives IntPtr.Zero.
            IntPtr surfaceHandle = IntPtr.Zero;
            ServerWrapper.RendererMirroringGetBackBuffer(clientIndex, ref surfaceHandle);
            return surfaceHandle;
        }

        /// <summary>
        /// Reports false, meaning not dirty, when the classic renderer is off, so polling callers
        /// skip redrawing.
        /// </summary>
        internal static Boolean RendererMirroringGetBackBufferDirty(RFWinClientConnection client)
        {
            if (!App.UseClassicRenderer) { return false; }

            return ServerWrapper.RendererMirroringGetBackBufferDirty(client);
        }

        internal static Boolean RendererMirroringRender(int clientIndex)
        {
            return ServerWrapper.RendererMirroringRender(clientIndex);
        }

        internal static void RendererMirroringRequestRender(RFWinClientConnection client)
        {
            if (!App.UseClassicRenderer) { return; }

            ServerWrapper.RendererMirroringRequestRender(client);
        }

        internal static Boolean RendererMirroringSetAdapterPoint(int clientIndex, int xPoint, int yPoint)
        {
            return ServerWrapper.RendererMirroringSetAdapterPoint(clientIndex, xPoint, yPoint);
        }

        /// <summary>
        /// Maps onto the wrapper's RendererMirroringSetWindowSize, and its Boolean result is
        /// returned unchanged.
        /// </summary>
        internal static Boolean RendererMirroringSetSize(int clientIndex, int width, int height)
        {
            return ServerWrapper.RendererMirroringSetWindowSize(clientIndex, width, height);
        }

        internal static void RendererUnlock(RFWinClientConnection client)
        {
            if (!App.UseClassicRenderer) { return; }

            ServerWrapper.RendererUnlock(client);
        }

        internal static void RendererVideoForceRebuild(int clientIndex)
        {
            ServerWrapper.RendererVideoForceRebuild(clientIndex);
        }

        internal static IntPtr RendererVideoGetBackBuffer(int clientIndex)
        {
            // Same by-ref pattern as the mirroring back buffer: IntPtr.Zero is returned unless the
            // wrapper writes a handle.
            IntPtr surfaceHandle = IntPtr.Zero;
            ServerWrapper.RendererVideoGetBackBuffer(clientIndex, ref surfaceHandle);
            return surfaceHandle;
        }

        internal static Boolean RendererVideoGetBackBufferDirty(RFWinClientConnection client)
        {
            if (!App.UseClassicRenderer) { return false; }

            // Like the mirroring variant, this returns false when the classic renderer is off.
            return ServerWrapper.RendererVideoGetBackBufferDirty(client);
        }

        internal static Boolean RendererVideoRender(int clientIndex)
        {
            return ServerWrapper.RendererVideoRender(clientIndex);
        }

        internal static void RendererVideoRequestRender(RFWinClientConnection client)
        {
            if (!App.UseClassicRenderer) { return; }

            ServerWrapper.RendererVideoRequestRender(client);
        }

        internal static Boolean RendererVideoSetAdapterPoint(int clientIndex, int xPoint, int yPoint)
        {
            return ServerWrapper.RendererVideoSetAdapterPoint(clientIndex, xPoint, yPoint);
        }

        internal static Boolean RendererVideoSetSize(int clientIndex, int width, int height)
        {
            // Maps onto RendererVideoSetWindowSize, mirroring the mirroring-size call above.
            return ServerWrapper.RendererVideoSetWindowSize(clientIndex, width, height);
        }

        internal static void SeekVideo(Device device, double time)
        {
            MainWindowInstance.SeekVideoForDevice(device, time);
        }

        internal static void SetForcedOrientation(
            Device device, RFServerWrapperDeviceOrientation forcedOrientation,
            RFServerWrapperCurrentlyStreaming currentlyStreaming)
        {
            // Passes the device's Client with the requested orientation and the streaming mode it
            // applies to.
            ServerWrapper.SetClientForcedOrientation(device.Client, forcedOrientation, currentlyStreaming);
        }

        /// <summary>
        /// Every call sets RecordingMode to Broadcast, whether live streaming is being turned on or
        /// off. The alertRecordingEngine flag decides whether the per-window recordings are
        /// actually started or stopped; without it, only the flag and the UI change.
        /// </summary>
        internal static void SetIsLiveStreaming(Boolean isLiveStreaming, Boolean alertRecordingEngine = false)
        {
            MainWindowInstance.RecordingMode = RecordMode.Broadcast;

            // Turn Live Streaming On
            if (isLiveStreaming)
            {
                IsLiveStreaming = isLiveStreaming;

                if (alertRecordingEngine)
                {
                    StartLiveStream();
                    // RecordModeButton is disabled only when the engine was alerted; otherwise its
                    // enabled state is left as it was.
                    MainWindowInstance.RecordModeButton.IsEnabled = false;
                }

                MainWindowInstance.RecordModeBroadcastIconOnImage.Visibility = Visibility.Visible;
                MainWindowInstance.RecordModeButtonTextBlock.Text = Properties.Resources.Stop;
                MainWindowInstance.RecordModeSelectionViewbox.IsEnabled = false;

                // While broadcasting, each open window's record button is disabled and collapsed
                // so no window can start its own recording.
                if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count > 0)
                {
                    foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
                    {
                        deviceWindow.HeaderRecordButton.IsEnabled = false;
                        deviceWindow.HeaderRecordButton.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // Turn Live Streaming Off
            else
            {
                IsLiveStreaming = isLiveStreaming;

                // Turning off restores the header controls to their non-broadcast state whether or
                // not the engine is alerted.
                MainWindowInstance.RecordModeButton.IsEnabled = true;
                MainWindowInstance.RecordModeBroadcastIconOnImage.Visibility = Visibility.Hidden;
                MainWindowInstance.RecordModeButtonTextBlock.Text = Properties.Resources.Broadcast;
                MainWindowInstance.RecordModeSelectionViewbox.IsEnabled = true;

                if (MainWindowInstance.LiveStreamSetupWindowInstance != null)
                {
                    // The setup window, if open, is told to end its stream before any engine-side
                    // cleanup below.
                    MainWindowInstance.LiveStreamSetupWindowInstance.EndLiveStream(true);
                }

                if (alertRecordingEngine)
                {
                    IsLiveStreaming = false;

                    if (DeviceWindow.OpenDeviceWindows != null)
                    {
                        // Undoes what StartLiveStream set up: the timer is zeroed and stopped,
                        // IsRecording is cleared, mirroring controls are hidden and record
                        // controls are shown again. The server is told to stop only for clients
                        // with ClientIsVisible, the same condition used when starting.
                        foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
                        {
                            deviceWindow.RecordingRunningTime = 0;
                            deviceWindow.RecordingTimer.Stop();
                            deviceWindow.Device.IsRecording = false;
                            deviceWindow.HeaderMirroringControlsGrid.Visibility = Visibility.Collapsed;
                            deviceWindow.HeaderRecordGrid.Visibility = Visibility.Visible;
                            deviceWindow.HeaderRecordButton.Visibility = Visibility.Visible;
                            deviceWindow.HeaderRecordButton.IsEnabled = true;

                            if (deviceWindow.Device.ClientIsVisible)
                            {
                                ServerWrapper.StopRecordingClient(deviceWindow.Device.ClientIndex);
                            }
                        }
                    }
                }
            }
        }

        internal static void SetIsVoiceOverOn(Boolean isVoiceOverOn)
        {
            // The flag is set before the UI and server calls, so the device-window refresh at the
            // end sees the new value.
            IsVoiceOverOn = isVoiceOverOn;

            // Turn Voice Over On
            if (isVoiceOverOn)
            {
                MainWindowInstance.HeaderAudioButtonAudioOnImage.Visibility = Visibility.Visible;
                MainWindowInstance.HeaderAudioButtonAudioOnImage.ToolTip = 
                    Properties.Resources.DisableVoiceover;
                // If no audio device is selected, StartRecordingVoiceOver stops voice-over
                // recording instead, while the flag stays true.
                StartRecordingVoiceOver();
            }

            // Turn Voice Over Off
            else
            {
                MainWindowInstance.HeaderAudioButtonAudioOnImage.Visibility = Visibility.Hidden;
                MainWindowInstance.HeaderAudioButtonAudioOnImage.ToolTip = 
                    Properties.Resources.EnableVoiceover;
                StopRecordingVoiceOver();
            }

            // Update Device Windows
            if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count > 0)
            {
                // Each open window refreshes its voice recording display after the server has been
                // told to start or stop.
                foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
                {
                    deviceWindow.RefreshVoiceRecordingState();
                }
            }
        }

        internal static void SetIsWebcamOn(Boolean isWebcamOn)
        {
            // Unlike voice-over, switching the webcam updates only the header icon, its tooltip
            // and the camera capture; open device windows are not refreshed.
            IsWebcamOn = isWebcamOn;

            // Turn Webcam On
            if (isWebcamOn)
            {
                MainWindowInstance.HeaderWebcamButtonWebcamOnImage.Visibility = Visibility.Visible;
                StartWebcam();
                MainWindowInstance.HeaderWebcamButtonWebcamOnImage.ToolTip = Properties.Resources.DisableWebcam;
            }

            // Turn Webcam Off
            else
            {
                MainWindowInstance.HeaderWebcamButtonWebcamOnImage.Visibility = Visibility.Hidden;
                StopWebcam();
                MainWindowInstance.HeaderWebcamButtonWebcamOnImage.ToolTip = Properties.Resources.EnableWebcam;
            }
        }

        internal static void SetSelectedAudioSource(RFWinAudioInputDevice audioSource)
        {
            // Builds the message text with "null" when no source is given, so it never
            // dereferences a null source.
            Logger.P("Audio source selected: " + (audioSource == null ? "null" : audioSource.Name));

            // The selection is stored before IsSelected flags are changed, and the menu built by
            // GenerateHeaderAudioContextMenu reads those flags for its check marks.
            MainWindow.SelectedAudioInputDevice = audioSource;

            if (audioSource == null)
            {
                // Clearing the source also turns voice-over off, which stops voice-over recording
                // and refreshes every open window.
                SetIsVoiceOverOn(false);

                foreach (RFWinAudioInputDevice a in AudioInputDevices.Values) { a.IsSelected = false; }
            }
            else
            {
                audioSource.IsSelected = true;

                foreach (RFWinAudioInputDevice a in AudioInputDevices.Values)
                {
                    // Matching is by Id, so entries with the chosen Id keep their current
                    // IsSelected value and only differing Ids are cleared.
                    if (a.Id != audioSource.Id) { a.IsSelected = false; }
                }

                // Choosing a device does not switch voice-over on; when it is already on, the
                // header icon is simply shown again.
                if (IsVoiceOverOn)
                {
                    MainWindowInstance.HeaderAudioButtonAudioOnImage.Visibility = Visibility.Visible;
                }
            }

            if(audioSource == null)
            {
                // "[NULL]" records an explicit choice of no device, as distinct from storing the
                // source's Id.
                ReflectorSettings.LastRecordingInputDevice = "[NULL]";
            }
            else
            {
                ReflectorSettings.LastRecordingInputDevice = audioSource.Id;
            }
            SaveSettings();
        }

        internal static void SetSelectedWebcamSource(RFWinWebcamDevice webcamSource)
        {
            // Compares by reference: passing the current selection again skips the server call and
            // SaveSettings entirely.
            if (SelectedWebcamDevice == webcamSource) { return; }

            SelectedWebcamDevice = webcamSource;
            // The wrapper is told about every change, including a null source, before the
            // IsSelected flags are updated.
            ServerWrapper.SetCameraCaptureDevice(webcamSource);

            if (webcamSource == null)
            {
                // A null source turns the webcam off, which calls StopWebcam and hides the header
                // icon.
                SetIsWebcamOn(false);

                foreach (RFWinWebcamDevice w in WebcamDevices.Values) { w.IsSelected = false; }
            }
            else
            {
                webcamSource.IsSelected = true;

                foreach (RFWinWebcamDevice w in WebcamDevices.Values)
                {
                    // As with audio, only entries whose Id differs from the chosen source are
                    // cleared.
                    if (w.Id != webcamSource.Id) { w.IsSelected = false; }
                }

                if (IsWebcamOn)
                {
                    MainWindowInstance.HeaderWebcamButtonWebcamOnImage.Visibility = Visibility.Visible;
                }
            }

            if (webcamSource == null)
            {
                // Uses the same "[NULL]" marker as the audio setting for an explicit choice of no
                // webcam.
                ReflectorSettings.LastWebcamDevice = "[NULL]";
            }
            else
            {
                ReflectorSettings.LastWebcamDevice = webcamSource.Id;
            }
            SaveSettings();
        }

        internal static void SetValueInKVStore(String key, String value, Boolean useSecure = false, Boolean deferPersist = false)
        {
            // Ignored for a null or empty key or when ServerWrapper is not set; a null value is
            // stored as an empty string. useSecure and deferPersist pass to the wrapper unchanged.
            if (String.IsNullOrEmpty(key)) { return; }
            if (ServerWrapper == null) { return; }
            if (value == null) { value = ""; }

            ServerWrapper.SetValueInKVStore(key, value, useSecure, deferPersist);
        }

        private static void StartLiveStream()
        {
            // Runs only when SetIsLiveStreaming turns streaming on with alertRecordingEngine set.
            foreach (DeviceWindow deviceWindow in DeviceWindow.OpenDeviceWindows.Values)
            {
                // Visibility is set to Collapsed and then back to Visible before the window's
                // other settings are changed.
                deviceWindow.Visibility = Visibility.Collapsed;
                deviceWindow.Visibility = Visibility.Visible;
                deviceWindow.MinWidth = 190;
                deviceWindow.RecordingRunningTime = 0;
                // The timer is started and IsRecording is set for every open window, but the
                // server starts recording only for clients whose ClientIsVisible is true.
                deviceWindow.RecordingTimer.Start();
                deviceWindow.HeaderMirroringControlsGrid.Visibility = Visibility.Visible;
                deviceWindow.Device.IsRecording = true;

                if (deviceWindow.Device.ClientIsVisible)
                {
                    // The Boolean argument is true for every recording mode except
                    // RFRecordingModeBestForAppStore; encoding type, endpoint and stream name come
                    // from LiveStreamDataInstance.
                    ServerWrapper.StartRecordingClientWithUserInfo(deviceWindow.Device.ClientIndex,
                        ReflectorSettings.RecordingMode != ReflectorSettings.RFRecordingMode.RFRecordingModeBestForAppStore,
                        LiveStreamDataInstance.EncodingType.ToString(),
                        LiveStreamDataInstance.StreamEndpoint,
                        LiveStreamDataInstance.StreamName);
                }
            }
        }

        internal static void StartRecordingClient(int clientIndex)
        {
            // Voice-over capture starts before the client recording, and only when a device is
            // selected and IsVoiceOverOn is true.
            if (SelectedAudioInputDevice != null && IsVoiceOverOn)
            {
                ServerWrapper.StartRecordingVoiceOver(SelectedAudioInputDevice.Id);
            }
            // Uses the same mode rule as live streaming: true unless RecordingMode is
            // RFRecordingModeBestForAppStore; UpdateRecordingState runs afterwards.
            ServerWrapper.StartRecordingClient(clientIndex, ReflectorSettings.RecordingMode != ReflectorSettings.RFRecordingMode.RFRecordingModeBestForAppStore);
            UpdateRecordingState();
        }

        internal static void StartRecordingVoiceOver()
        {
            // With no audio device selected, voice-over recording is stopped rather than started,
            // and the method returns.
            if (SelectedAudioInputDevice == null)
            {
                ServerWrapper.StopRecordingVoiceOver();
                return;
            }

            ServerWrapper.StartRecordingVoiceOver(SelectedAudioInputDevice.Id);
        }

        private static void StartWebcam()
        {
            // Starting and stopping the webcam both go through ToggleCameraRecording, with true or
            // false.
            ServerWrapper.ToggleCameraRecording(true);
        }

        public static void StopLiveStream() { }

        internal static void StopRecordingClient(int clientIndex, DeviceWindow deviceWindow)
        {
            // The window is recorded in DeviceWindowThatStoppedRecording before the server is told
            // to stop.
            DeviceWindowThatStoppedRecording = deviceWindow;
            ServerWrapper.StopRecordingClient(clientIndex);

            Boolean heardAnotherDeviceRecording = false;
            if (DeviceWindow.OpenDeviceWindows != null)
            {
                // Looks for any other open window whose device still reports IsRecording; the
                // stopping window is excluded even if its own flag is still set.
                foreach (DeviceWindow d in DeviceWindow.OpenDeviceWindows.Values)
                {
                    if (d != deviceWindow)
                    {
                        if (d.Device.IsRecording)
                        {
                            heardAnotherDeviceRecording = true;
                            break;
                        }
                    }
                }
            }

            if(!heardAnotherDeviceRecording)
            {
                // Voice-over capture is stopped only when no other window is recording, so a
                // shared voice-over keeps running for the remaining recordings.
                ServerWrapper.StopRecordingVoiceOver();
            }

            if (!IsLiveStreaming)
            {
                // While live streaming, UpdateRecordingState is skipped, leaving the broadcast
                // header state set by SetIsLiveStreaming in place.
                UpdateRecordingState();
            }
        }

        internal static void StopRecordingVoiceOver()
        {
            // Stops voice-over recording without checking the selection or other windows, unlike
            // the check in StopRecordingClient.
            ServerWrapper.StopRecordingVoiceOver();
        }

        private static void StopWebcam()
        {
            ServerWrapper.ToggleCameraRecording(false);
        }
    }
}
