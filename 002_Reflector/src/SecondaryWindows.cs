/*
 * Shows a prompt listing the devices that are waiting to connect and records the user's choice for
 * each one, plus a small warning dialog whose checkbox is saved to settings. Pending devices sit
 * in a dictionary keyed by client index, and every list change rebuilds the list box. Each choice,
 * whether made per device, for all devices or on close, goes through SetPromptChoice. That method
 * stores the result, may save it, tells the main window and removes the device. Removing the last
 * device closes the prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;

using System.Windows.Resources;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for DevicePromptWindow.xaml
    /// </summary>
    public partial class DevicePromptWindow : Window
    {
        /// <summary>
        /// Pending devices keyed by ClientIndex, so the same client is never listed twice.
        /// </summary>
        private Dictionary<int, Device> DevicesToApprove;

        public DevicePromptWindow(Device device)
        {
            InitializeComponent();

            this.Icon = App.GetIcon();

            // The dictionary has to exist before AddDevice runs below.
            if (DevicesToApprove == null)
                DevicesToApprove = new Dictionary<int, Device>();

            AddDevice(device);

            this.Loaded += DevicePromptWindow_Loaded;
        }

        private void DevicePromptWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void AllowAndDisplayButton_Click(object sender, RoutedEventArgs e)
        {
            SetPromptChoiceForAll(Device.PromptResults.ApprovedAndShown);
        }

        private void AllowAndHideButton_Click(object sender, RoutedEventArgs e)
        {
            SetPromptChoiceForAll(Device.PromptResults.ApprovedAndHidden);
        }

        private void DisconnectAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetPromptChoiceForAll(Device.PromptResults.Disconnected);
        }

        private void AllowAndDisplayForDevice_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                // The button's Tag must hold a boxed int, used as the ClientIndex key to find the
                // device in DevicesToApprove.
                int deviceIndex = (int)((Button)sender).Tag;

                Device device = new Device();
                DevicesToApprove.TryGetValue(deviceIndex, out device);

                SetPromptChoice(device, Device.PromptResults.ApprovedAndShown);
            }
        }

        private void AllowAndHideForDevice_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                int deviceIndex = (int)((Button)sender).Tag;

                Device device = new Device();
                DevicesToApprove.TryGetValue(deviceIndex, out device);

                SetPromptChoice(device, Device.PromptResults.ApprovedAndHidden);
            }
        }

        private void DisconnectDevice_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                int deviceIndex = (int)((Button)sender).Tag;

                Device device = new Device();
                DevicesToApprove.TryGetValue(deviceIndex, out device);

                SetPromptChoice(device, Device.PromptResults.Disconnected);
            }
        }

        private void RememberSettingForDevice_Checked(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                int deviceIndex = (int)((CheckBox)sender).Tag;

                Device device = new Device();
                DevicesToApprove.TryGetValue(deviceIndex, out device);

                // This flag is only read when a choice is made, so ticking it has to happen before
                // pressing a per-device button.
                device.IsPromptResultRemembered = true;
            }
        }

        private void RememberSettingForDevice_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                int deviceIndex = (int)((CheckBox)sender).Tag;

                Device device = new Device();
                DevicesToApprove.TryGetValue(deviceIndex, out device);

                device.IsPromptResultRemembered = false;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window with devices still pending counts as disconnecting each of them.
            if (DevicesToApprove.Count > 0)
            {
                // The values are copied first because SetPromptChoice removes entries from
                // DevicesToApprove, and changing a dictionary while enumerating it throws.
                List<Device> devicesToDisconnect = new List<Device>();
                foreach (Device deviceToDisconnect in DevicesToApprove.Values)
                {
                    devicesToDisconnect.Add(deviceToDisconnect);
                }
                foreach (Device deviceToDisconnect in devicesToDisconnect)
                {
                    SetPromptChoice(deviceToDisconnect, Device.PromptResults.Disconnected);
                }
            }
                
        }

        public void AddDevice(Device device)
        {
            // A repeated ClientIndex is ignored, so adding the same device twice leaves one entry.
            if (DevicesToApprove.ContainsKey(device.ClientIndex))
                return;

            DevicesToApprove.Add(device.ClientIndex, device);
            RefreshConnectedDevicesList();
        }

        public void RemoveDevice(Device device)
        {
            if (!DevicesToApprove.ContainsKey(device.ClientIndex))
                return;

            DevicesToApprove.Remove(device.ClientIndex);

            // Once the last pending device is removed, the prompt has nothing left to show and
            // closes itself.
            if (DevicesToApprove.Count < 1)
            {
                Close();
                return;
            }

            RefreshConnectedDevicesList();
        }

        public void SetPromptChoice(Device device, Device.PromptResults promptResults)
        {
            // NotYetPrompted is not a decision, so the device is left untouched and stays listed.
            if (promptResults == Device.PromptResults.NotYetPrompted)
                return;

            device.PromptResult = promptResults;

            // A disconnect is never remembered, even if the checkbox was ticked, so only approvals
            // get saved.
            if (device.PromptResult == Device.PromptResults.Disconnected)
                device.IsPromptResultRemembered = false;

            if (device.IsPromptResultRemembered)
            {
                ReflectorSettings.AddRememberedDevice(device);
                ReflectorSettings.SaveSettings();
            }
            // The main window is updated before removal, so it gets the device with its final
            // PromptResult and remember flag.
            MainWindow.UpdateDeviceFromPromptWindow(device);

            // This is the last step, because removing the final device can close the window.
            RemoveDevice(device);
        }

        private void SetPromptChoiceForAll(Device.PromptResults promptResults)
        {
            // As in Window_Closed, the values are copied because each SetPromptChoice call removes
            // its device from the dictionary being walked.
            List<Device> devicesToApprove = new List<Device>();

            foreach (Device deviceToApprove in DevicesToApprove.Values)
            {
                devicesToApprove.Add(deviceToApprove);
            }

            if (devicesToApprove.Count > 0)
            {
                foreach (Device deviceToApprove in devicesToApprove)
                {
                    SetPromptChoice(deviceToApprove, promptResults);
                }
            }
        }

        private void RefreshConnectedDevicesList()
        {
            // Builds a fresh collection from the dictionary's current values on every call.
            // Reassigning ItemsSource replaces the whole list instead of editing it.
            ObservableCollection<Device> devicesToApprove = new ObservableCollection<Device>();

            foreach (Device deviceToApprove in DevicesToApprove.Values)
            {
                devicesToApprove.Add(deviceToApprove);
            }

            WaitingToConnectDevicesListBox.ItemsSource = devicesToApprove;
        }
    }

    public partial class MiracastWarningWindow : Window
    {
        public MiracastWarningWindow()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox gives a null IsChecked, which is stored as false. The
            // value is saved at once, before the dialog closes.
            ReflectorSettings.DontRemindProjectTo = DontRemindMeCheckBox.IsChecked.GetValueOrDefault(false);
            ReflectorSettings.SaveSettings();

            Close();
        }
    }
}
