/*
 * Shows a preferences dialog that loads the application's stored settings into its controls,
 * tracks user edits and writes the edits back. On Loaded, the combo boxes are first filled with
 * items whose Tag carries a setting value. LoadPreferences then selects the item whose Tag equals
 * each stored value. Both steps run with InProcessOfManuallySettingValue raised, so the change
 * handlers ignore programmatic edits. After loading, edits go through SetApplyButtonIsEnabled,
 * which enables Apply and sets SettingsNeedSaved. Apply and OK call SavePreferences, which
 * validates the broadcast name, reads the controls, flags and stores changed settings, pushes
 * network and recording settings to the server wrapper and notifies an owning MainWindow.
 */
using Reflector;
using RFServerWrapper;
using Zaltefen;
using ZaltefenWPFControls;
using ZaltefenWPFObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Reflector
{
	/// <summary>
	/// Interaction logic for PreferencesWindow.xaml
	/// </summary>
	public partial class PreferencesWindow : Window
	{
		/// <summary>
		/// Upper bound given to the custom base audio port box. LoadPreferences shows a stored port
		/// only when it is at or below this; 65535 is the largest TCP or UDP port number.
		/// </summary>
		private const int MAXBASEPORT = 65535;
		/// <summary>
		/// Lower bound for the custom base audio port, one above the well-known port range 0 to
		/// 1023. A stored port below it is not shown in the box.
		/// </summary>
		private const int MINBASEPORT = 1024;
		/// <summary>
		/// Raised while code fills or selects control values, so handlers that check it return
		/// before marking settings dirty. The constructor raises it around InitializeComponent, and
		/// it stays raised through the whole of InitializeComboBoxOptions and LoadPreferences.
		/// </summary>
		private bool InProcessOfManuallySettingValue;
		/// <summary>
		/// Interface rows keyed by Id and built by RefreshNetworkInterfaces. The grid rows bind to
		/// these same objects, so the row checkboxes edit them in place and SaveNetworkInterfaces
		/// reads the edits back. It stays null if the server never reports an interface.
		/// </summary>
		private Dictionary<string, RFNetworkInterface> NetworkInterfaces;
		/// <summary>
		/// Becomes true only as the last step of LoadPreferences. Until then
		/// SetApplyButtonIsEnabled and the renderer and localization handlers do nothing, so values
		/// set during construction and loading cannot enable Apply or show restart prompts.
		/// </summary>
		private bool PreferencesLoaded;
		/// <summary>
		/// Set by any counted edit after loading. OK saves only when it is true, and a successful
		/// SavePreferences clears it.
		/// </summary>
		private bool SettingsNeedSaved;
		/// <summary>
		/// Set when the renderer choice differs from App.UseClassicRenderer, the renderer the
		/// running process uses. It is only written in this class and never reset. Being internal,
		/// other code in the assembly can read it.
		/// </summary>
		internal bool RestartRequired = false;


		/// <summary>
		/// Builds the controls, sets the port bounds and applies machine-level locks before the
		/// Loaded event fills and loads the combo boxes. Removes the transparent swatch from the
		/// recording color picker and forces several tabs and controls visible.
		/// </summary>
		public PreferencesWindow()
		{
			// Events raised while InitializeComponent applies the XAML values reach handlers that
			// check this flag, and those handlers return early instead of marking settings dirty.
			InProcessOfManuallySettingValue = true;
			InitializeComponent();
			InProcessOfManuallySettingValue = false;
			Icon = App.GetIcon();
			ClassHubAboutText.Text = "ClassHub is a new technology from the creators of Reflector Teacher® that manages common classroom devices.  It works great with the Reflector software already deployed in more than 100,000 classrooms.";
			// The box is limited to 1024 through 65535. SavePreferences still turns an empty or
			// unparsable box into 0, so 0 is the value stored for no custom port.
			CustomBaseAudioPortTextBox.MaxValue = MAXBASEPORT;
			CustomBaseAudioPortTextBox.MinValue = MINBASEPORT;
			// Runs in the constructor, before IsLoaded and PreferencesLoaded are true. Setting
			// UseClassicRendererCheckBox here therefore returns early in its handler, so no
			// restart prompt appears.
			CheckPreferenceOverrides();
			var standardColors = RecordingColorPicker.StandardColors;
			Xceed.Wpf.Toolkit.ColorItem colorItemToRemove = null;
			// The match is case-insensitive through ToUpper and stops at the first hit, so at most
			// one entry is removed. If none matches, colorItemToRemove stays null when passed to
			// Remove.
			foreach (var item in standardColors)
			{
				if (item.Name.ToUpper() == "TRANSPARENT")
				{
					colorItemToRemove = item;
					break;
				}
			}
			standardColors.Remove(colorItemToRemove);
			RecordingColorPicker.StandardColors = standardColors;
			// These tabs and controls are made visible in code whatever visibility the XAML gives
			// them.
			PreferencesTabControlDirectorTab.Visibility = Visibility.Visible;
			PreferencesTabControlStudentTab.Visibility = Visibility.Visible;
			YouTubeAccountLabel.Visibility = Visibility.Visible;
			YouTubeSignOutButton.Visibility = Visibility.Visible;
			ClassHubTabItem.Visibility = Visibility.Visible;

		}

		/// <summary>
		/// Saves without closing. A failed save, which only happens for an empty broadcast name,
		/// returns before touching Apply, so the user can correct the name and retry.
		/// </summary>
		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			var saveSucceeded = SavePreferences();
			if (!saveSucceeded)
			{
				return;
			}
			// Once loaded, SetApplyButtonIsEnabled also sets SettingsNeedSaved, so this call sets
			// it back to true right after SavePreferences cleared it. A later OK therefore saves
			// again even with no further edits.
			SetApplyButtonIsEnabled(false);
		}

		/// <summary>
		/// Closes without saving. Anything already written by Apply stays written, and pending
		/// control edits are dropped because nothing else reads the controls.
		/// </summary>
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void ClearDeviceCacheButton_Click(object sender, RoutedEventArgs e)
		{
			// ClearDeviceCache asks for confirmation first and only acts when the owner is a
			// MainWindow.
			ClearDeviceCache();
		}

		private void DebugButton_Click(object sender, RoutedEventArgs e)
		{
			Logger.P("[UX] User clicked Debug preferences button.");
			// Opened modeless with this window as its WPF owner, so it stays above the preferences
			// window and closes with it.
			new DebugWindow { Owner = this }.Show();
		}

		private void DiscoverClassHubButton_Click(object sender, RoutedEventArgs e)
		{
			Logger.V("[UX] User clicked Discover ClassHub preferences button.");
			// The button is disabled and re-enabled within the same handler call, around the
			// Process.Start call that hands the address to the shell.
			DiscoverClassHubButton.IsEnabled = false;
			Process.Start("http://vendor.example/classhub/source/rft-prefs/");
			DiscoverClassHubButton.IsEnabled = true;
		}

		/// <summary>
		/// Walks the default resolution items and re-runs the name test used by
		/// SetRecordingResolutionOption, without its Automatic exception, on the currently selected
		/// pair each time. While the pair fails, it selects the item being visited and hides the
		/// warning, so it stops moving at the first item that matches. Example: with default 720p
		/// and recording iPad it selects 1080p, 720p, 4K, 43 and then iPad, and every later pass
		/// sees iPad against iPad and changes nothing.
		/// </summary>
		private void FixResolutionIssue_Click(object sender, RoutedEventArgs e)
		{
			foreach (ComboBoxItem item in DefaultResolutionComboBox.Items)
			{
				// Read from the current selection, not from item, so each pass tests whatever the
				// previous pass selected.
				var resType = (RFServerWrapperOptimizeMode)((ComboBoxItem)DefaultResolutionComboBox.SelectedItem).Tag;
				var aspectRatio = (ReflectorSettings.RFRecordingResolution)((ComboBoxItem)ResolutionComboBox.SelectedItem).Tag;
				var optimizeModeName = resType.ToString().Replace("RFServerWrapperOptimize", "");
				var resolutionName = aspectRatio.ToString().Replace("RFRecording", "");
				// Enum names lose their prefixes before comparing, so RFServerWrapperOptimizeiPad
				// becomes iPad and RFRecordingiPad becomes iPad, which match. The explicit
				// exclusion is needed because iPhone6Plus contains iPhone6, and that pair would
				// otherwise pass the Contains test.
				var goodAspectRatio = !(((resType == RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone6Plus) && (aspectRatio == ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6)) || ((resType == RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone6) && (aspectRatio == ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6Plus))) && optimizeModeName.ToLower().Contains(resolutionName.ToLower());
				if (!goodAspectRatio)
				{
					DefaultResolutionComboBox.SelectedItem = item;
					ResolutionWarning.Visibility = Visibility.Collapsed;
				}

			}
		}
		private void LearnMoreButton_Click(object sender, RoutedEventArgs e)
		{
			Logger.V("[UX] User clicked Reflector Director Learn More preferences button.");
			Process.Start("http://www.vendor.example/reflector/director/source/rft-prefs");
		}

		private void LogOutOfClassHubButton_Click(object sender, RoutedEventArgs e)
		{
			Logger.V("[UX] User clicked Disable ClassHub preferences button.");
		}

		/// <summary>
		/// Handles Checked and Unchecked for the enable checkbox in a grid row. Senders and
		/// DataContexts are checked by exact type, so anything else is ignored. The row object is
		/// the same RFNetworkInterface held in NetworkInterfaces, so the change is seen at save
		/// time.
		/// </summary>
		private void NetworkInterfaceEnabledCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (sender == null || sender.GetType() != typeof(CheckBox))
			{
				return;
			}

			var cb = (CheckBox)sender;
			if (cb.DataContext == null || cb.DataContext.GetType() != typeof(RFNetworkInterface))
			{
				return;
			}

			var affectedNetworkInterface = (RFNetworkInterface)cb.DataContext;
			// IsChecked is a nullable bool, so comparing it with true maps both unchecked and the
			// indeterminate null to false.
			affectedNetworkInterface.IsEnabled = cb.IsChecked == true;
			SetApplyButtonIsEnabled(true);
		}

		/// <summary>
		/// Handles Checked and Unchecked for the preferred checkbox in a grid row, with the same
		/// sender and DataContext checks. Checking one row clears IsPreferred on every other entry,
		/// so this handler leaves at most one preferred interface. Unchecking clears only the row
		/// itself.
		/// </summary>
		private void NetworkInterfacePreferredCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (sender == null || sender.GetType() != typeof(CheckBox))
			{
				return;
			}

			var cb = (CheckBox)sender;
			if (cb.DataContext == null || cb.DataContext.GetType() != typeof(RFNetworkInterface))
			{
				return;
			}

			var affectedNetworkInterface = (RFNetworkInterface)cb.DataContext;
			affectedNetworkInterface.IsPreferred = cb.IsChecked == true;

			if (affectedNetworkInterface.IsPreferred)
			{
				// Rows can only exist after RefreshNetworkInterfaces has created this dictionary
				// and bound its values to the grid, so it is non-null whenever this runs.
				foreach (RFNetworkInterface networkInterface in NetworkInterfaces.Values)
				{
					// Entries are compared by Id, so the row just checked keeps its flag while all
					// others lose theirs.
					if (networkInterface.Id != affectedNetworkInterface.Id)
					{
						networkInterface.IsPreferred = false;
					}
				}
			}
			SetApplyButtonIsEnabled(true);
		}

		/// <summary>
		/// The selected Tag is the UseSpecificNetworkInterfaces value: false for all interfaces,
		/// true for specific ones. The interface grid is editable only for true. A selection that
		/// is not a ComboBoxItem with a bool Tag still marks settings dirty but leaves the grid as
		/// it was.
		/// </summary>
		private void NetworkOptionsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			if (NetworkOptionsComboBox.SelectedItem != null && NetworkOptionsComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)NetworkOptionsComboBox.SelectedItem).Tag != null && ((ComboBoxItem)NetworkOptionsComboBox.SelectedItem).Tag.GetType() == typeof(bool))
			{
				var setting = (bool)((ComboBoxItem)NetworkOptionsComboBox.SelectedItem).Tag;
				NetworkInterfacesDataGrid.IsEnabled = setting;
			}
			SetApplyButtonIsEnabled(true);
		}

		/// <summary>
		/// Saves only when an edit set SettingsNeedSaved. If the save fails, the window stays open
		/// so the user can fix the broadcast name.
		/// </summary>
		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			if (SettingsNeedSaved)
			{
				var saveSucceeded = SavePreferences();
				if (!saveSucceeded)
				{
					return;
				}
			}
			Close();
		}

		/// <summary>
		/// The watermark is updated before the flag check, so the placeholder tracks the box even
		/// when LoadPreferences fills in the stored password. Only the dirty marking is skipped.
		/// </summary>
		private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			if (((PasswordBox)sender).Password.Length > 0)
			{
				PasswordWatermark.Visibility = Visibility.Collapsed;
			}
			else
			{
				PasswordWatermark.Visibility = Visibility.Visible;
			}
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			SetApplyButtonIsEnabled(true);
		}

		private void PreferencesWindow_Closed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Order matters: the combo items must exist before LoadPreferences can select the one
		/// whose Tag equals each stored value.
		/// </summary>
		private void PreferencesWindow_Loaded(object sender, RoutedEventArgs e)
		{
			InitializeComboBoxOptions();
			LoadPreferences();
		}

		/// <summary>
		/// The resolution list is rebuilt before the flag check, so it follows the mode during
		/// loading too. The cast requires a selected ComboBoxItem whose Tag is an RFRecordingMode.
		/// </summary>
		private void RecordingModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var recordingMode = (ReflectorSettings.RFRecordingMode)((ComboBoxItem)RecordingModeComboBox.SelectedItem).Tag;
			SetRecordingModeOption(recordingMode);
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			SetApplyButtonIsEnabled(true);
		}

		/// <summary>
		/// There is no flag check here. SetApplyButtonIsEnabled applies its own flag and loaded
		/// checks, and SetRecordingResolutionOption marks dirty only when the flag is down. A null
		/// selection, as after SetRecordingModeOption clears the list, skips the warning test.
		/// </summary>
		private void ResolutionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SetRecordingResolutionOption();
			SetApplyButtonIsEnabled(true);
		}

		/// <summary>
		/// During loading this returns at once, so LoadPreferences handles the password grid
		/// itself. Afterwards, SetSecurityOption enables the password box and the grid is shown
		/// only for the custom password mode.
		/// </summary>
		private void SecurityComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			if (SecurityComboBox.SelectedItem != null && SecurityComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)SecurityComboBox.SelectedItem).Tag != null && ((ComboBoxItem)SecurityComboBox.SelectedItem).Tag.GetType() == typeof(RFServerWrapperPasswordMode))
			{
				var option = (RFServerWrapperPasswordMode)((ComboBoxItem)SecurityComboBox.SelectedItem).Tag;
				SetSecurityOption(option);
				if (option == RFServerWrapperPasswordMode.RFServerWrapperPasswordModeCustom)
				{
					PasswordGrid.Visibility = Visibility.Visible;
				}
				else
				{
					PasswordGrid.Visibility = Visibility.Collapsed;
				}
			}
			SetApplyButtonIsEnabled(true);
		}

		/// <summary>
		/// Shared handler for controls that need no extra logic: it only marks settings dirty once
		/// loading is over. The SelectionChanged, Click and TextChanged variants below do the same.
		/// </summary>
		private void Settings_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			SetApplyButtonIsEnabled(true);
		}

		private void Settings_Click(object sender, RoutedEventArgs e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			SetApplyButtonIsEnabled(true);
		}

		private void Settings_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			SetApplyButtonIsEnabled(true);
		}

		private void Settings_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			SetApplyButtonIsEnabled(true);
		}

		private void SignInToClassHubButton_Click(object sender, RoutedEventArgs e)
		{
			Logger.V("[UX] User clicked Sign in to ClassHub preferences button.");
		}

		/// <summary>
		/// The flag check stops LoadPreferences' assignment of the saved fullscreen color from
		/// counting as an edit.
		/// </summary>
		private void SolidColorColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			SetApplyButtonIsEnabled(true);
		}

		private void StudentButton_Click(object sender, RoutedEventArgs e)
		{
			Process.Start("http://www.vendor.example/reflector/student/source/rft-prefs");
		}

		/// <summary>
		/// Compares against App.UseClassicRenderer, the renderer the running process uses, not the
		/// stored value. Moving the box away from it shows a modal restart prompt and sets
		/// RestartRequired. Moving it back shows nothing and leaves RestartRequired as it was.
		/// </summary>
		private void UseClassicRendererCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			// IsLoaded and PreferencesLoaded keep the prompt from appearing when
			// CheckPreferenceOverrides or LoadPreferences set the checkbox.
			if (!IsLoaded || !PreferencesLoaded || InProcessOfManuallySettingValue)
			{
				return;
			}
			var newValue = UseClassicRendererCheckBox.IsChecked.Value;
			var oldValue = App.UseClassicRenderer;
			if (oldValue != newValue)
			{
				RestartRequired = true;
				// Every %@ placeholder in the resource title and message is replaced with the same
				// fixed name before the dialog is shown.
				new MessageWindow(Properties.Resources.RestartReflectorMessage.Replace("%@", "Reflector Teacher"), Properties.Resources.RestartReflectorTitle.Replace("%@", "Reflector Teacher"), Properties.Resources.Ok.ToUpper())
				{
					Owner = this
				}.ShowDialog();
				SetApplyButtonIsEnabled(true);
			}
		}

		/// <summary>
		/// Works like the renderer handler but compares against the stored registry value and sets
		/// no RestartRequired. The new value is written only when SavePreferences runs.
		/// </summary>
		private void UseLocalizationCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (!IsLoaded || !PreferencesLoaded || InProcessOfManuallySettingValue)
			{
				return;
			}
			var newValue = UseLocalizationCheckBox.IsChecked.Value;
			var oldValue = ReflectorRegistrySettings.UseLocalization;
			if (oldValue != newValue)
			{
				new MessageWindow(Properties.Resources.RestartReflectorMessage.Replace("%@", "Reflector Teacher"), Properties.Resources.RestartReflectorTitle.Replace("%@", "Reflector Teacher"), Properties.Resources.Ok.ToUpper())
				{
					Owner = this
				}.ShowDialog();
				SetApplyButtonIsEnabled(true);
			}
		}

		/// <summary>
		/// Checking the box copies the machine name into the broadcast name box. Unchecking leaves
		/// the text as it is. During loading nothing runs, so the stored broadcast name is not
		/// overwritten.
		/// </summary>
		private void UseSystemNameCheckBox_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (InProcessOfManuallySettingValue)
			{
				return;
			}
			if (UseSystemNameCheckBox.IsChecked == true)
			{
				SetComputerName();
			}
			SetApplyButtonIsEnabled(true);
		}

		private void YouTubeSignOutButton_Click(object sender, RoutedEventArgs e)
		{
			Logger.P("[UX] User clicked Sign Out of YouTube button.");
			// The clearing is done by a static MainWindow method that receives this window.
			MainWindow.ClearYouTubeAuth(this);
		}

		/// <summary>
		/// A machine-level value fixes these checkboxes and disables them. LoadPreferences later
		/// reassigns their IsChecked to the same fixed values.
		/// </summary>
		private void CheckPreferenceOverrides()
		{
			if (ReflectorRegistrySettings.UseClassicRendererSetInLocalMachine)
			{
				UseClassicRendererCheckBox.IsChecked = ReflectorRegistrySettings.UseClassicRenderer;
				UseClassicRendererCheckBox.IsEnabled = false;
			}
			// This setting has no separate machine-level check here. A true value alone forces the
			// box on and locks it.
			if (ReflectorRegistrySettings.ShowQuickConnectAtStartup)
			{
				ShowQuickConnectWindowCheckBox.IsChecked = true;
				ShowQuickConnectWindowCheckBox.IsEnabled = false;
			}
			// The box is locked only when the machine-level value exists and is true. A
			// machine-level false leaves it editable.
			if (ReflectorRegistrySettings.LaunchAtLoginSetInLocalMachine)
			{
				if (ReflectorRegistrySettings.LaunchAtLogin)
				{
					LaunchAtLoginCheckBox.IsChecked = true;
					LaunchAtLoginCheckBox.IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// Shows a modal confirmation. The cache is cleared only when the dialog returns true and
		/// the owner is exactly a MainWindow. Otherwise nothing happens.
		/// </summary>
		private void ClearDeviceCache()
		{
			MessageWindow messageWindow = new MessageWindow(Properties.Resources.ClearDeviceCachePrompt, "", Properties.Resources.ClearDeviceCache, Properties.Resources.Cancel);
			messageWindow.Owner = this;
			messageWindow.ShowDialog();
			if (messageWindow.DialogResult == true && Owner != null && Owner.GetType() == typeof(MainWindow))
			{
				var owner = (MainWindow)Owner;
				owner.ClearDeviceCache();
			}
		}

		/// <summary>
		/// Each call passes display text, the Tag value that LoadPreferences matches against and
		/// SavePreferences reads, and the target box. The returned item is used as the box's
		/// default selection. These defaults remain whenever LoadPreferences finds no item equal to
		/// the stored value.
		/// </summary>
		private void InitializeComboBoxOptions()
		{
			// Keeps the default selections below from counting as edits. SetRecordingModeOption
			// still runs when the recording mode is selected, because its call comes before the
			// flag check.
			InProcessOfManuallySettingValue = true;
			ShowClientNameComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Always.Trim('\"'), DeviceWindow.ShowClientNameOptions.Always, ShowClientNameComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Off, DeviceWindow.ShowClientNameOptions.Off, ShowClientNameComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.OnHover, DeviceWindow.ShowClientNameOptions.OnHover, ShowClientNameComboBox);
			DefaultResolutionComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("1080p - 1920x1080 (Recommended)", RFServerWrapperOptimizeMode.RFServerWrapperOptimize1080p, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("720p - 1280x720", RFServerWrapperOptimizeMode.RFServerWrapperOptimize720p, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("4k - 3840x2160", RFServerWrapperOptimizeMode.RFServerWrapperOptimize4K, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("4:3 - 1024x768", RFServerWrapperOptimizeMode.RFServerWrapperOptimize43, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPad - 1200x900", RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPad, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 4s - 640x960", RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone4s, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 5/5s - 640x1136", RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone5s, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 6-8 - 750x1334", RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone6, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 6-8 Plus - 1080x1920", RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone6Plus, DefaultResolutionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone X - 1125x2436", RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhoneX, DefaultResolutionComboBox);
			DefaultScaleComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.FillScreen.Trim('\"'), DeviceScaling.Scalings.StretchToFit, DefaultScaleComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.DefaultSize, DeviceScaling.Scalings.ActualSize, DefaultScaleComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.BestForRetina, DeviceScaling.Scalings.HalfSize, DefaultScaleComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.OnscreenCode, RFServerWrapperPasswordMode.RFServerWrapperPasswordModeNumericCode, SecurityComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Password, RFServerWrapperPasswordMode.RFServerWrapperPasswordModeCustom, SecurityComboBox);
			SecurityComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.None, RFServerWrapperPasswordMode.RFServerWrapperPasswordModeNone, SecurityComboBox);
			OnConnectionComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.ConnectAndShowDevice.Trim('\"'), RFServerWrapperDeviceStartupVisibility.RFServerWrapperDeviceStartupVisibilityVisible, OnConnectionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.ConnectAndHideDevice, RFServerWrapperDeviceStartupVisibility.RFServerWrapperDeviceStartupVisibilityHidden, OnConnectionComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.PromptToApprove, RFServerWrapperDeviceStartupVisibility.RFServerWrapperDeviceStartupVisibilityPending, OnConnectionComboBox);
			// The frame box Tag is the ShowFrame value: true means Automatically and false means
			// None.
			ShowFrameComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Automatically, true, ShowFrameComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.None, false, ShowFrameComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Verbose, LogLevel.Verbose, LoggingLevelComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Debug, LogLevel.Debug, LoggingLevelComboBox);
			LoggingLevelComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Normal, LogLevel.Normal, LoggingLevelComboBox);
			// For the three casting boxes the Tag is the stored disable flag, not an enable flag.
			// Enabled carries false and Disabled carries true, matching DisableAirPlay,
			// DisableChromecast and DisableMiracast.
			AirPlayEnabledComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Enabled, false, AirPlayEnabledComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Disabled, true, AirPlayEnabledComboBox);
			CastEnabledComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Enabled, false, CastEnabledComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Disabled, true, CastEnabledComboBox);
			MiracastEnabledComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Enabled, false, MiracastEnabledComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Disabled, true, MiracastEnabledComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.BestForAppStore, ReflectorSettings.RFRecordingMode.RFRecordingModeBestForAppStore, RecordingModeComboBox);
			RecordingModeComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.BestForSingleDevice, ReflectorSettings.RFRecordingMode.RFRecordingModeBestForSingleDevice, RecordingModeComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.AllConnectedDevices, ReflectorSettings.RFRecordingMode.RFRecordingModeAllConnectedDevices, RecordingModeComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("15", ReflectorSettings.RFRecordingFrameRate.RFRecordingFifteenFramesPerSecond, RecordingFpsComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("24", ReflectorSettings.RFRecordingFrameRate.RFRecordingTwentyFourFramesPerSecond, RecordingFpsComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("29.97", ReflectorSettings.RFRecordingFrameRate.RFRecordingTwentyNinePointNineSevenFramesPerSecond, RecordingFpsComboBox);
			RecordingFpsComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("30", ReflectorSettings.RFRecordingFrameRate.RFRecordingThirtyFramesPerSecond, RecordingFpsComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("60", ReflectorSettings.RFRecordingFrameRate.RFRecordingSixtyFramesPerSecond, RecordingFpsComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.VeryHigh, ReflectorSettings.RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityVeryHigh, RecordingQualityComboBox);
			RecordingQualityComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.High, ReflectorSettings.RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityHigh, RecordingQualityComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Medium, ReflectorSettings.RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityMedium, RecordingQualityComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.Low, ReflectorSettings.RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityLow, RecordingQualityComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem(Properties.Resources.VeryLow, ReflectorSettings.RFRecorderOutputVideoQuality.RFRecorderOutputVideoQualityVeryLow, RecordingQualityComboBox);
			// The Tag is the UseSpecificNetworkInterfaces value, so the default all-interfaces
			// item carries false.
			NetworkOptionsComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("Use All Available Interfaces", false, NetworkOptionsComboBox);
			ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("Use Specific Interfaces", true, NetworkOptionsComboBox);
			InProcessOfManuallySettingValue = false;
		}

		/// <summary>
		/// For each combo box, it walks the items and selects the first one whose Tag equals the
		/// stored setting, then stops. If nothing matches, the default from
		/// InitializeComboBoxOptions remains. Checkboxes, text and colors are assigned directly.
		/// The method ends by refreshing the remotes, casting support and network interfaces,
		/// lowering the flag and setting PreferencesLoaded.
		/// </summary>
		private void LoadPreferences()
		{
			InProcessOfManuallySettingValue = true;
			// Items whose Tag is null or not a bool are skipped rather than cast.
			foreach (ComboBoxItem item in AirPlayEnabledComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(bool))
				{
					var b = (bool)item.Tag;
					if (b == ReflectorSettings.DisableAirPlay)
					{
						AirPlayEnabledComboBox.SelectedItem = item;
						break;
					}
				}
			}
			AllowReflectorRemoteDiscoveryCheckBox.IsChecked = ReflectorSettings.AllowReflectorRemoteDiscovery;
			AllowReflectorStudentDiscoveryCheckBox.IsChecked = ReflectorSettings.AllowReflectorStudentDiscovery;
			AlwaysOnTopCheckBox.IsChecked = ReflectorSettings.AlwaysOnTop;
			BroadcastNameTextBox.Text = ReflectorSettings.BroadcastName;
			foreach (ComboBoxItem item in CastEnabledComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(bool))
				{
					var b = (bool)item.Tag;
					if (b == ReflectorSettings.DisableChromecast)
					{
						CastEnabledComboBox.SelectedItem = item;
						break;
					}
				}
			}
			// This loop reads Tag without a null check. Every item added to this box in
			// InitializeComboBoxOptions has a bool Tag.
			foreach (ComboBoxItem item in MiracastEnabledComboBox.Items)
			{
				if (item.Tag.GetType() == typeof(bool))
				{
					var b = (bool)item.Tag;
					if (b == ReflectorSettings.DisableMiracast)
					{
						MiracastEnabledComboBox.SelectedItem = item;
						break;
					}
				}
			}
			// Only a value the box allows, 1024 to 65535, is shown, so a stored 0 leaves the box
			// empty. An empty box is saved as 0, so leaving it untouched keeps 0.
			if (ReflectorSettings.CustomBaseAudioPort <= MAXBASEPORT && ReflectorSettings.CustomBaseAudioPort >= MINBASEPORT)
			{
				CustomBaseAudioPortTextBox.Text = ReflectorSettings.CustomBaseAudioPort.ToString();
			}
			foreach (ComboBoxItem item in DefaultResolutionComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(RFServerWrapperOptimizeMode))
				{
					var r = (RFServerWrapperOptimizeMode)item.Tag;
					if (r == ReflectorSettings.DefaultResolution)
					{
						DefaultResolutionComboBox.SelectedItem = item;
						break;
					}
				}
			}
			foreach (ComboBoxItem item in DefaultScaleComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(DeviceScaling.Scalings))
				{
					var t = (DeviceScaling.Scalings)item.Tag;
					if (t == ReflectorSettings.DefaultScale)
					{
						DefaultScaleComboBox.SelectedItem = item;
						break;
					}
				}
			}
			DisplayFullscreenCheckBox.IsChecked = ReflectorSettings.DisplayFullscreen;
			// An empty stored background leaves the picker at its XAML color. A string
			// ColorConverter cannot parse is logged and the picker is left unchanged.
			if (!(string.IsNullOrEmpty(ReflectorSettings.FullscreenBackground)))
			{
				try
				{
					// ConvertFromString accepts forms such as #FF000000 or a named color such as
					// Black. SavePreferences writes Color.ToString(), which produces the #AARRGGBB
					// form, for example #FF000000.
					SolidColorColorPicker.SelectedColor = (Color)ColorConverter.ConvertFromString(ReflectorSettings.FullscreenBackground);
				}
				catch (Exception ex)
				{
					Logger.P("Unable to set saved color " + ReflectorSettings.FullscreenBackground + ". Exception: " + ex.Message);
				}
			}
			foreach (ComboBoxItem item in LoggingLevelComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(LogLevel))
				{
					var l = (LogLevel)item.Tag;
					if (l == ReflectorSettings.LoggingLevel)
					{
						LoggingLevelComboBox.SelectedItem = item;
						break;
					}
				}
			}
			foreach (ComboBoxItem item in OnConnectionComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(RFServerWrapperDeviceStartupVisibility))
				{
					var v = (RFServerWrapperDeviceStartupVisibility)item.Tag;
					if (v == ReflectorSettings.OnConnection)
					{
						OnConnectionComboBox.SelectedItem = item;
						break;
					}
				}
			}
			foreach (ComboBoxItem item in ShowFrameComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(bool))
				{
					var b = (bool)item.Tag;
					if (b == ReflectorSettings.ShowFrame)
					{
						ShowFrameComboBox.SelectedItem = item;
						break;
					}
				}
			}
			foreach (ComboBoxItem item in SecurityComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(RFServerWrapperPasswordMode))
				{
					var p = (RFServerWrapperPasswordMode)item.Tag;
					if (p == ReflectorSettings.Security)
					{
						SecurityComboBox.SelectedItem = item;
						break;
					}
				}
			}
			// The security handler returned early during loading, so this block does its work for
			// the custom mode: it fills the password, enables the box, shows the grid and sets the
			// watermark. Other modes leave these controls as the XAML set them.
			if (ReflectorSettings.Security == RFServerWrapperPasswordMode.RFServerWrapperPasswordModeCustom)
			{
				PasswordTextBox.Password = ReflectorSettings.Password;
				PasswordTextBox.IsEnabled = true;
				PasswordGrid.Visibility = Visibility.Visible;
				if (PasswordTextBox.Password.Length > 0)
				{
					PasswordWatermark.Visibility = Visibility.Collapsed;
				}
				else
				{
					PasswordWatermark.Visibility = Visibility.Visible;
				}
			}
			foreach (ComboBoxItem item in ShowClientNameComboBox.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(DeviceWindow.ShowClientNameOptions))
				{
					var n = (DeviceWindow.ShowClientNameOptions)item.Tag;
					if (n == ReflectorSettings.ShowClientName)
					{
						ShowClientNameComboBox.SelectedItem = item;
						break;
					}
				}
			}
			// Rebuilds the paired remote views from the server wrapper.
			RefreshPairedRemotes();
			LaunchAtLoginCheckBox.IsChecked = ReflectorRegistrySettings.LaunchAtLogin;
			// Unlike the loops above, the Tag is cast without a type check. Calling
			// SetRecordingModeOption here rebuilds ResolutionComboBox for the stored mode, which
			// must happen before the resolution search below.
			foreach (ComboBoxItem item in RecordingModeComboBox.Items)
			{
				if (item != null && item.Tag != null)
				{
					var m = (ReflectorSettings.RFRecordingMode)item.Tag;
					if (m == ReflectorSettings.RecordingMode)
					{
						RecordingModeComboBox.SelectedItem = item;
						SetRecordingModeOption(m);
						break;
					}
				}
			}
			// Parsed without a try block, so RecordingBackground must hold a valid color string,
			// such as the #AARRGGBB text SavePreferences writes.
			RecordingColorPicker.SelectedColor = (Color)ColorConverter.ConvertFromString(ReflectorSettings.RecordingBackground);
			// Searches only the list built for the stored mode. A stored resolution from the other
			// mode's list finds no match, leaving that mode's default selected: Automatic for the
			// device modes, 1080p for all connected devices.
			foreach (ComboBoxItem item in ResolutionComboBox.Items)
			{
				if ((ReflectorSettings.RFRecordingResolution)item.Tag == ReflectorSettings.RecordingResolution)
				{
					ResolutionComboBox.SelectedItem = item;
					break;
				}
			}
			foreach (ComboBoxItem item in RecordingFpsComboBox.Items)
			{
				if ((ReflectorSettings.RFRecordingFrameRate)item.Tag == ReflectorSettings.RecordingFrameRate)
				{
					RecordingFpsComboBox.SelectedItem = item;
					break;
				}
			}
			foreach (ComboBoxItem item in RecordingQualityComboBox.Items)
			{
				if ((ReflectorSettings.RFRecorderOutputVideoQuality)item.Tag == ReflectorSettings.RecordingQuality)
				{
					RecordingQualityComboBox.SelectedItem = item;
					break;
				}
			}
			// The box is checked when either the user setting or the registry value asks for it.
			// CheckPreferenceOverrides has already locked it in the registry case.
			ShowQuickConnectWindowCheckBox.IsChecked = ReflectorSettings.ShowQuickConnectWindowOnStartup || ReflectorRegistrySettings.ShowQuickConnectAtStartup;
			DesktopBackgroundRadioButton.IsChecked = ReflectorSettings.UseDesktopBackground;
			// The renderer handler returns early here because PreferencesLoaded is still false.
			UseClassicRendererCheckBox.IsChecked = ReflectorRegistrySettings.UseClassicRenderer;

			UseLocalizationCheckBox.IsChecked = ReflectorRegistrySettings.UseLocalization;
			// The machine-level lock for localization is applied here rather than in
			// CheckPreferenceOverrides.
			if (ReflectorRegistrySettings.UseLocalizationSetInLocalMachine) { 
				UseLocalizationCheckBox.IsEnabled = false;
			}

			UseSystemNameCheckBox.IsChecked = ReflectorSettings.UseSystemName;
			foreach (ComboBoxItem item in NetworkOptionsComboBox.Items)
			{
				// The Tag is cast without a check; both network option items carry bool Tags.
				if (((bool)item.Tag) == ReflectorSettings.UseSpecificNetworkInterfaces)
				{
					NetworkOptionsComboBox.SelectedItem = item;
					break;
				}
			}
			// The selection handler returned early during loading, so the grid is disabled here
			// directly when all interfaces are in use.
			if (!ReflectorSettings.UseSpecificNetworkInterfaces)
			{
				NetworkInterfacesDataGrid.IsEnabled = false;
			}
			// Casting support and the interface list both come from the server wrapper. The
			// Miracast box stays enabled only when support is reported.
			RefreshMiracastSupport();
			RefreshNetworkInterfaces();
			// The flag drops before PreferencesLoaded is set, and from then on user edits count.
			InProcessOfManuallySettingValue = false;
			PreferencesLoaded = true;
		}

		private void RefreshMiracastSupport()
		{
			var isMiracastSupported = MainWindow.ServerWrapper.GetIsMiracastSupported();
			MiracastEnabledComboBox.IsEnabled = isMiracastSupported;
		}

		/// <summary>
		/// Empties the grid first. If the server returns null or no interfaces, the grid stays
		/// empty and NetworkInterfaces keeps what it held before, which is null on the first call.
		/// Rows are sorted by Name. Dictionary.Add throws ArgumentException if two wrappers share
		/// an Id.
		/// </summary>
		private void RefreshNetworkInterfaces()
		{
			NetworkInterfacesDataGrid.ItemsSource = null;
			var interfaceList = MainWindow.ServerWrapper.GetNetworkInterfaces();
			if (interfaceList == null || interfaceList.Count < 1)
			{
				return;
			}
			NetworkInterfaces = new Dictionary<string, RFNetworkInterface>();
			foreach (RFWinNetworkInterface networkInterface in interfaceList.OrderBy(f => f.Name))
			{
				var prefInterface = new RFNetworkInterface(networkInterface);
				// In all-interfaces mode every row is shown enabled, whatever the wrapper holds.
				if (!ReflectorSettings.UseSpecificNetworkInterfaces)
				{
					prefInterface.IsEnabled = true;
				}
				NetworkInterfaces.Add(prefInterface.Id, prefInterface);
			}
			NetworkInterfacesDataGrid.ItemsSource = NetworkInterfaces.Values;
		}

		/// <summary>
		/// Internal, so other code in the assembly can refresh the panel. The panel is cleared
		/// first, so a null list from the server leaves it empty. Each paired remote gets one
		/// RemoteViewUserControl.
		/// </summary>
		internal void RefreshPairedRemotes()
		{
			ReflectorRemoteWrapPanel.Children.Clear();
			var pairRemotes = MainWindow.ServerWrapper.GetPairedRemotesList();
			if (pairRemotes == null)
			{
				return;
			}
			foreach (var remote in pairRemotes)
			{
				RemoteViewUserControl newRemoteView = new RemoteViewUserControl(remote);
				ReflectorRemoteWrapPanel.Children.Add(newRemoteView);
			}
		}

		/// <summary>
		/// Reads ReflectorSettings.UseSpecificNetworkInterfaces, which SavePreferences has already
		/// updated by the time it calls this. A list stays null when all interfaces are used, when
		/// none were loaded, or when no entry carries that flag. Example: A enabled and preferred,
		/// B enabled, C off gives enabled [A, B] and preferred [A].
		/// </summary>
		private void SaveNetworkInterfaces()
		{
			List<RFWinNetworkInterface> enabledInterfaces = null;
			List<RFWinNetworkInterface> preferredInterfaces = null;
			if (ReflectorSettings.UseSpecificNetworkInterfaces && NetworkInterfaces != null && NetworkInterfaces.Count > 0)
			{
				foreach (RFNetworkInterface networkInterface in NetworkInterfaces.Values)
				{
					if (networkInterface.IsEnabled)
					{
						if (enabledInterfaces == null)
						{
							enabledInterfaces = new List<RFWinNetworkInterface>();
						}
						enabledInterfaces.Add(networkInterface.NativeInterface);
					}
					if (networkInterface.IsPreferred)
					{
						if (preferredInterfaces == null)
						{
							preferredInterfaces = new List<RFWinNetworkInterface>();
						}
						preferredInterfaces.Add(networkInterface.NativeInterface);
					}
				}
			}
			MainWindow.ServerWrapper.SetNetworkInterfaces(enabledInterfaces, preferredInterfaces);
		}

		private bool SavePreferences()
		{
			// An empty name stops the save before anything is written and shows a modal message.
			// This is the only path that returns false.
			if (String.IsNullOrEmpty(BroadcastNameTextBox.Text))
			{
				new MessageWindow("Please enter a value for Broadcast Name.")
				{
					Owner = this
				}.ShowDialog();
				return false;
			}
			// IsChecked.Value requires a non-null IsChecked, so these checkboxes must not be left
			// in the indeterminate state.
			var allowDirector = AllowReflectorRemoteDiscoveryCheckBox.IsChecked.Value;
			var allowStudent = AllowReflectorStudentDiscoveryCheckBox.IsChecked.Value;
			var alwaysOnTop = AlwaysOnTopCheckBox.IsChecked.Value;
			var broadcastName = BroadcastNameTextBox.Text;
			// Blank text keeps basePort at 0, and failed parsing resets it to 0. So blank and abc
			// both save 0, and 5000 saves 5000 when TryParseInt accepts it.
			var basePort = 0;
			if (!string.IsNullOrEmpty(CustomBaseAudioPortTextBox.Text) && !ZaltefenWPFExtendedFunctionality.TryParseInt(CustomBaseAudioPortTextBox.Text, 0, out basePort))
			{
				basePort = 0;
			}
			// Each guarded box starts from the stored value and replaces it only when the
			// selection is a ComboBoxItem with a Tag of exactly the expected type. Otherwise the
			// setting is saved unchanged.
			var resolution = ReflectorSettings.DefaultResolution;
			if (DefaultResolutionComboBox.SelectedItem != null && DefaultResolutionComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)DefaultResolutionComboBox.SelectedItem).Tag != null && ((ComboBoxItem)DefaultResolutionComboBox.SelectedItem).Tag.GetType() == typeof(RFServerWrapperOptimizeMode))
			{
				resolution = (RFServerWrapperOptimizeMode)((ComboBoxItem)DefaultResolutionComboBox.SelectedItem).Tag;
			}
			var scale = ReflectorSettings.DefaultScale;
			if (DefaultScaleComboBox.SelectedItem != null && DefaultScaleComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)DefaultScaleComboBox.SelectedItem).Tag != null && ((ComboBoxItem)DefaultScaleComboBox.SelectedItem).Tag.GetType() == typeof(DeviceScaling.Scalings))
			{
				scale = (DeviceScaling.Scalings)((ComboBoxItem)DefaultScaleComboBox.SelectedItem).Tag;
			}
			// These three casts have no guard. Each box needs a selection with a bool Tag, which
			// InitializeComboBoxOptions gives it.
			var disableAirPlay = (bool)((ComboBoxItem)AirPlayEnabledComboBox.SelectedItem).Tag;
			var disableChromecast = (bool)((ComboBoxItem)CastEnabledComboBox.SelectedItem).Tag;
			var disableMiracast = (bool)((ComboBoxItem)MiracastEnabledComboBox.SelectedItem).Tag;
			var fullscreen = DisplayFullscreenCheckBox.IsChecked.Value;
			// Color.ToString gives the #AARRGGBB form. It is compared as text below, so a stored
			// name such as Black differs from #FF000000 and sets FullscreenBackgroundValueChanged.
			var fullscreenBackground = SolidColorColorPicker.SelectedColor.ToString();
			var loggingLevel = ReflectorSettings.LoggingLevel;
			if (LoggingLevelComboBox.SelectedItem != null && LoggingLevelComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)LoggingLevelComboBox.SelectedItem).Tag != null && ((ComboBoxItem)LoggingLevelComboBox.SelectedItem).Tag.GetType() == typeof(LogLevel))
			{
				loggingLevel = (LogLevel)((ComboBoxItem)LoggingLevelComboBox.SelectedItem).Tag;
			}
			var onConnection = ReflectorSettings.OnConnection;
			if (OnConnectionComboBox.SelectedItem != null && OnConnectionComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)OnConnectionComboBox.SelectedItem).Tag != null && ((ComboBoxItem)OnConnectionComboBox.SelectedItem).Tag.GetType() == typeof(RFServerWrapperDeviceStartupVisibility))
			{
				onConnection = (RFServerWrapperDeviceStartupVisibility)((ComboBoxItem)OnConnectionComboBox.SelectedItem).Tag;
			}
			var showFrame = ReflectorSettings.ShowFrame;
			if (ShowFrameComboBox.SelectedItem != null && ShowFrameComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)ShowFrameComboBox.SelectedItem).Tag != null && ((ComboBoxItem)ShowFrameComboBox.SelectedItem).Tag.GetType() == typeof(bool))
			{
				showFrame = (bool)((ComboBoxItem)ShowFrameComboBox.SelectedItem).Tag;
			}
			var security = ReflectorSettings.Security;
			if (SecurityComboBox.SelectedItem != null && SecurityComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)SecurityComboBox.SelectedItem).Tag != null && ((ComboBoxItem)SecurityComboBox.SelectedItem).Tag.GetType() == typeof(RFServerWrapperPasswordMode))
			{
				security = (RFServerWrapperPasswordMode)((ComboBoxItem)SecurityComboBox.SelectedItem).Tag;
			}
			// A password is kept only in custom mode, and an empty box becomes null. Leaving
			// custom mode or clearing the box stores null and flags a change if a password was
			// stored.
			string password = null;
			if (security == RFServerWrapperPasswordMode.RFServerWrapperPasswordModeCustom)
			{
				password = PasswordTextBox.Password;
				if (string.IsNullOrEmpty(password))
				{
					password = null;
				}
			}
			var showClientName = ReflectorSettings.ShowClientName;
			if (ShowClientNameComboBox.SelectedItem != null && ShowClientNameComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)ShowClientNameComboBox.SelectedItem).Tag != null && ((ComboBoxItem)ShowClientNameComboBox.SelectedItem).Tag.GetType() == typeof(DeviceWindow.ShowClientNameOptions))
			{
				showClientName = (DeviceWindow.ShowClientNameOptions)((ComboBoxItem)ShowClientNameComboBox.SelectedItem).Tag;
			}
			var showQuickConnectWindow = ShowQuickConnectWindowCheckBox.IsChecked.Value;
			var useDesktopBackground = DesktopBackgroundRadioButton.IsChecked.Value;
			var useSpecificInterfaces = ReflectorSettings.UseSpecificNetworkInterfaces;
			if (NetworkOptionsComboBox.SelectedItem != null && NetworkOptionsComboBox.SelectedItem.GetType() == typeof(ComboBoxItem) && ((ComboBoxItem)NetworkOptionsComboBox.SelectedItem).Tag != null && ((ComboBoxItem)NetworkOptionsComboBox.SelectedItem).Tag.GetType() == typeof(bool))
			{
				useSpecificInterfaces = (bool)((ComboBoxItem)NetworkOptionsComboBox.SelectedItem).Tag;
			}
			var useSystemName = UseSystemNameCheckBox.IsChecked.Value;
			// Each comparison uses the old stored value, so all of them must run before the
			// assignments below. The ValueChanged flags are only ever set to true here, never
			// cleared.
			if (ReflectorSettings.AllowReflectorRemoteDiscovery != allowDirector)
			{
				ReflectorSettings.AllowReflectorRemoteDiscoveryValueChanged = true;
			}
			if (ReflectorSettings.AllowReflectorStudentDiscovery != allowStudent)
			{
				ReflectorSettings.AllowReflectorStudentDiscoveryValueChanged = true;
			}
			if (ReflectorSettings.AlwaysOnTop != alwaysOnTop)
			{
				ReflectorSettings.AlwaysOnTopValueChanged = true;
			}
			if (ReflectorSettings.BroadcastName != broadcastName)
			{
				ReflectorSettings.BroadcastNameValueChanged = true;
			}
			if (ReflectorSettings.CustomBaseAudioPort != basePort)
			{
				ReflectorSettings.CustomBaseAudioPortValueChanged = true;
			}
			if (ReflectorSettings.DefaultResolution != resolution)
			{
				ReflectorSettings.DefaultResolutionValueChanged = true;
			}
			if (ReflectorSettings.DefaultScale != scale)
			{
				ReflectorSettings.DefaultScaleValueChanged = true;
			}
			if (ReflectorSettings.DisableAirPlay != disableAirPlay)
			{
				ReflectorSettings.DisableAirPlayValueChanged = true;
			}
			if (ReflectorSettings.DisableChromecast != disableChromecast)
			{
				ReflectorSettings.DisableChromecastValueChanged = true;
			}
			if (ReflectorSettings.DisableMiracast != disableMiracast)
			{
				ReflectorSettings.DisableMiracastValueChanged = true;
			}
			if (ReflectorSettings.DisplayFullscreen != fullscreen)
			{
				ReflectorSettings.DisplayFullscreenValueChanged = true;
			}
			if (ReflectorSettings.FullscreenBackground != fullscreenBackground)
			{
				ReflectorSettings.FullscreenBackgroundValueChanged = true;
			}
			if (ReflectorSettings.LoggingLevel != loggingLevel)
			{
				ReflectorSettings.LoggingLevelValueChanged = true;
			}
			if (ReflectorSettings.OnConnection != onConnection)
			{
				ReflectorSettings.OnConnectionValueChanged = true;
			}
			if (ReflectorSettings.ShowFrame != showFrame)
			{
				ReflectorSettings.ShowFrameValueChanged = true;
			}
			if (ReflectorSettings.Password != password)
			{
				ReflectorSettings.PasswordValueChanged = true;
			}
			if (ReflectorSettings.Security != security)
			{
				ReflectorSettings.SecurityValueChanged = true;
			}
			if (ReflectorSettings.ShowClientName != showClientName)
			{
				ReflectorSettings.ShowClientNameValueChanged = true;
			}
			if (ReflectorSettings.ShowQuickConnectWindowOnStartup != showQuickConnectWindow)
			{
				ReflectorSettings.ShowQuickConnectWindowOnStartupValueChanged = true;
			}
			if (ReflectorSettings.UseDesktopBackground != useDesktopBackground)
			{
				ReflectorSettings.UseDesktopBackgroundValueChanged = true;
			}
			if (ReflectorSettings.UseSpecificNetworkInterfaces != useSpecificInterfaces)
			{
				ReflectorSettings.UseSpecificNetworkInterfacesValueChanged = true;
			}
			if (ReflectorSettings.UseSystemName != useSystemName)
			{
				ReflectorSettings.UseSystemNameValueChanged = true;
			}
			// With the flags set, every setting is now overwritten, whether it changed or not.
			ReflectorSettings.AllowReflectorRemoteDiscovery = allowDirector;
			ReflectorSettings.AllowReflectorStudentDiscovery = allowStudent;
			ReflectorSettings.AlwaysOnTop = alwaysOnTop;
			ReflectorSettings.BroadcastName = broadcastName;
			ReflectorSettings.CustomBaseAudioPort = basePort;
			ReflectorSettings.DefaultResolution = resolution;
			ReflectorSettings.DefaultScale = scale;
			ReflectorSettings.DisableAirPlay = disableAirPlay;
			ReflectorSettings.DisableChromecast = disableChromecast;
			ReflectorSettings.DisableMiracast = disableMiracast;
			ReflectorSettings.DisplayFullscreen = fullscreen;
			ReflectorSettings.FullscreenBackground = fullscreenBackground;
			ReflectorSettings.LoggingLevel = loggingLevel;
			ReflectorSettings.OnConnection = onConnection;
			ReflectorSettings.ShowFrame = showFrame;
			ReflectorSettings.Password = password;
			ReflectorSettings.Security = security;
			ReflectorSettings.ShowClientName = showClientName;
			ReflectorSettings.ShowQuickConnectWindowOnStartup = showQuickConnectWindow;
			ReflectorSettings.UseDesktopBackground = useDesktopBackground;
			ReflectorSettings.UseSpecificNetworkInterfaces = useSpecificInterfaces;
			ReflectorSettings.UseSystemName = useSystemName;
			// The recording settings get no ValueChanged flags. Each cast requires its box to have
			// a selected ComboBoxItem with a matching Tag.
			ReflectorSettings.RecordingMode = (ReflectorSettings.RFRecordingMode)((ComboBoxItem)RecordingModeComboBox.SelectedItem).Tag;
			ReflectorSettings.RecordingBackground = RecordingColorPicker.SelectedColor.ToString();
			ReflectorSettings.RecordingResolution = (ReflectorSettings.RFRecordingResolution)((ComboBoxItem)ResolutionComboBox.SelectedItem).Tag;
			ReflectorSettings.RecordingFrameRate = (ReflectorSettings.RFRecordingFrameRate)((ComboBoxItem)RecordingFpsComboBox.SelectedItem).Tag;
			ReflectorSettings.RecordingQuality = (ReflectorSettings.RFRecorderOutputVideoQuality)((ComboBoxItem)RecordingQualityComboBox.SelectedItem).Tag;
			// Called once all ReflectorSettings values are assigned. The registry-backed settings
			// below are written separately afterwards.
			ReflectorSettings.SaveSettings();
			// Written straight from the checkboxes. A locked box holds the machine-level value
			// that CheckPreferenceOverrides or LoadPreferences gave it.
			ReflectorRegistrySettings.LaunchAtLogin = LaunchAtLoginCheckBox.IsChecked.Value;
			ReflectorRegistrySettings.UseLocalization = UseLocalizationCheckBox.IsChecked.Value;

			// When no machine-level value locks the renderer, RestartRequired is set when the
			// checkbox differs from the running renderer.
			if (!ReflectorRegistrySettings.UseClassicRendererSetInLocalMachine)
			{
				ReflectorRegistrySettings.UseClassicRenderer = UseClassicRendererCheckBox.IsChecked.Value;
				if (UseClassicRendererCheckBox.IsChecked.Value != App.UseClassicRenderer)
				{
					RestartRequired = true;
				}
			}
			// Cleared before the network, recording and owner steps, none of which can make this
			// method return false.
			SettingsNeedSaved = false;
			// Must follow the settings assignments so that SaveNetworkInterfaces sees the new
			// UseSpecificNetworkInterfaces value.
			SaveNetworkInterfaces();
			UpdateRecordingPreferences();
			// Only an owner whose exact type is MainWindow is told that settings changed.
			if (Owner != null && Owner.GetType() == typeof(MainWindow))
			{
				var owner = (MainWindow)Owner;
				owner.SettingsDidChange();
			}
			return true;
		}

		/// <summary>
		/// Does nothing until the window is loaded, preferences are loaded and no programmatic set
		/// is under way. Past those checks, SettingsNeedSaved becomes true even when isEnabled is
		/// false.
		/// </summary>
		private void SetApplyButtonIsEnabled(bool isEnabled)
		{
			if (!IsLoaded || !PreferencesLoaded || InProcessOfManuallySettingValue)
			{
				return;
			}
			if (ApplyButton != null)
			{
				ApplyButton.IsEnabled = isEnabled;
			}
			SettingsNeedSaved = true;
		}

		private void SetComputerName()
		{
			// Environment.MachineName is the local computer's NetBIOS name.
			BroadcastNameTextBox.Text = Environment.MachineName;
		}

		/// <summary>
		/// Enables the password box only for the custom password mode. Showing or hiding its grid
		/// is left to the caller.
		/// </summary>
		private void SetSecurityOption(RFServerWrapperPasswordMode securityOption)
		{
			if (securityOption == RFServerWrapperPasswordMode.RFServerWrapperPasswordModeCustom)
			{
				PasswordTextBox.IsEnabled = true;
			}
			else
			{
				PasswordTextBox.IsEnabled = false;
			}
		}

		/// <summary>
		/// Rebuilds the resolution list for the mode. App Store and single-device modes get the
		/// device list with Automatic selected; all-devices mode gets 4K to 480p with 1080p
		/// selected. The mode then decides whether the frame rate box and color picker are enabled
		/// and whether the list is visible. Single-device mode builds the list but hides it.
		/// </summary>
		private void SetRecordingModeOption(ReflectorSettings.RFRecordingMode rm)
		{
			// Clearing discards the previous resolution choice whenever the mode changes.
			// LoadPreferences reselects the stored resolution after calling this.
			ResolutionComboBox.Items.Clear();
			if (rm == ReflectorSettings.RFRecordingMode.RFRecordingModeBestForAppStore || rm == ReflectorSettings.RFRecordingMode.RFRecordingModeBestForSingleDevice)
			{
				ResolutionComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("Automatic", ReflectorSettings.RFRecordingResolution.RFRecordingAutomatic, ResolutionComboBox);
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPad", ReflectorSettings.RFRecordingResolution.RFRecordingiPad, ResolutionComboBox);
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 4s", ReflectorSettings.RFRecordingResolution.RFRecordingiPhone4s, ResolutionComboBox);
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 5/5s", ReflectorSettings.RFRecordingResolution.RFRecordingiPhone5s, ResolutionComboBox);
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 6/6s", ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6, ResolutionComboBox);
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("iPhone 6/6s Plus", ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6Plus, ResolutionComboBox);
			}
			else
			{
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("4K", ReflectorSettings.RFRecordingResolution.RFRecordingFourK, ResolutionComboBox); 
				ResolutionComboBox.SelectedItem = ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("1080p", ReflectorSettings.RFRecordingResolution.RFRecordingTenEightyP, ResolutionComboBox);
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("720p", ReflectorSettings.RFRecordingResolution.RFRecordingSevenTwentyP, ResolutionComboBox);
				ZaltefenWPFExtendedFunctionality.CreateComboBoxItem("480p", ReflectorSettings.RFRecordingResolution.RFRecordingFourEightyP, ResolutionComboBox);
			}
			switch (rm)
			{
				case ReflectorSettings.RFRecordingMode.RFRecordingModeBestForAppStore:
					RecordingFpsComboBox.IsEnabled = false;
					RecordingColorPicker.IsEnabled = false;
					ResolutionComboBox.Visibility = Visibility.Visible;
					break;
				case ReflectorSettings.RFRecordingMode.RFRecordingModeBestForSingleDevice:
					RecordingFpsComboBox.IsEnabled = true;
					RecordingColorPicker.IsEnabled = true;
					ResolutionComboBox.Visibility = Visibility.Collapsed;
					break;
				case ReflectorSettings.RFRecordingMode.RFRecordingModeAllConnectedDevices:
					RecordingFpsComboBox.IsEnabled = true;
					RecordingColorPicker.IsEnabled = true;
					ResolutionComboBox.Visibility = Visibility.Visible;
					break;
			}
			if (rm == ReflectorSettings.RFRecordingMode.RFRecordingModeBestForAppStore)
			{
				// App Store mode forces 29.97 fps, and the frame rate box is disabled above so it
				// cannot be changed. This relies on InitializeComboBoxOptions having filled the
				// frame rate items.
				foreach (ComboBoxItem item in RecordingFpsComboBox.Items)
				{
					if ((ReflectorSettings.RFRecordingFrameRate)item.Tag == ReflectorSettings.RFRecordingFrameRate.RFRecordingTwentyNinePointNineSevenFramesPerSecond)
					{
						RecordingFpsComboBox.SelectedItem = item;
						break;
					}
				}
			}
			if (rm == ReflectorSettings.RFRecordingMode.RFRecordingModeAllConnectedDevices)
			{
				// The name test in SetRecordingResolutionOption only covers the device modes, so
				// all-devices mode hides any warning left from before.
				ResolutionWarning.Visibility = Visibility.Collapsed;
			}
			// Sets SettingsNeedSaved directly, without the PreferencesLoaded check and without
			// enabling Apply.
			if (!InProcessOfManuallySettingValue)
			{
				SettingsNeedSaved = true;
			}
		}

		/// <summary>
		/// Only the device modes are tested. The warning shows unless the recording choice is
		/// Automatic or its stripped name appears in the default resolution's stripped name, with
		/// the 6 and 6 Plus pairs excluded. Examples: iPad against iPad hides it; iPad against
		/// 1080p shows it, because 1080p does not contain ipad; iPhone6 against iPhone6Plus shows
		/// it through the exclusion.
		/// </summary>
		private void SetRecordingResolutionOption()
		{
			if (ResolutionComboBox.SelectedItem != null)
			{
				// Both casts require a selection whose Tag has the expected type in
				// RecordingModeComboBox and DefaultResolutionComboBox.
				var recordingMode = (ReflectorSettings.RFRecordingMode)((ComboBoxItem)RecordingModeComboBox.SelectedItem).Tag;
				if (recordingMode == ReflectorSettings.RFRecordingMode.RFRecordingModeBestForAppStore || recordingMode == ReflectorSettings.RFRecordingMode.RFRecordingModeBestForSingleDevice)
				{
					var resType = (RFServerWrapperOptimizeMode)((ComboBoxItem)DefaultResolutionComboBox.SelectedItem).Tag;
					var aspectRatio = (ReflectorSettings.RFRecordingResolution)((ComboBoxItem)ResolutionComboBox.SelectedItem).Tag;
					var optimizeModeName = resType.ToString().Replace("RFServerWrapperOptimize", "");
					var resolutionName = aspectRatio.ToString().Replace("RFRecording", "");
					var goodAspectRatio = (!(((resType == RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone6Plus) && (aspectRatio == ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6)) || ((resType == RFServerWrapperOptimizeMode.RFServerWrapperOptimizeiPhone6) && (aspectRatio == ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6Plus))) && optimizeModeName.ToLower().Contains(resolutionName.ToLower())) || (aspectRatio == ReflectorSettings.RFRecordingResolution.RFRecordingAutomatic);
					if (!goodAspectRatio)
					{
						ResolutionWarning.Visibility = Visibility.Visible;
					}
					else
					{
						ResolutionWarning.Visibility = Visibility.Collapsed;
					}
				}
			}
			if (!InProcessOfManuallySettingValue)
			{
				SettingsNeedSaved = true;
			}
		}

		private void UpdateRecordingPreferences()
		{
			// Both arguments are passed as null to the static MainWindow method.
			MainWindow.UpdateServerWithRecordingSettings(null, null);
		}
	}
}
