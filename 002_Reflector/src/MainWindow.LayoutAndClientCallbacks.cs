/*
 * Screenshots, device-list refreshes, connection prompts, window layout and recording settings for
 * connected clients are handled here, with the server wrapper as the source of device data and the
 * sink for settings. The IRFServerWrapperCallback methods receive server events, most of them off
 * the UI thread, and hand the work to the WPF dispatcher, where it reads and changes the shared
 * static dictionaries (ConnectedDevices, ConnectedDevicesWaitingOnPrompt, AudioInputDevices,
 * WebcamDevices, DeviceWindow.OpenDeviceWindows). Audio and webcam lists are reconciled with a
 * timestamp sweep, so entries the server no longer reports are dropped. Layout requests only
 * restart a timer and record a force flag. The real placement happens in
 * UpdateDeviceWindowLayoutDoLayout: it measures screens and windows, passes them to the server
 * layout engine and writes the engine's bestRect values back onto the windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using Reflector;
using RFServerWrapper;
using Zaltefen;
using ZaltefenWPFControls;
using ZaltefenWPFObjects;
using Forms = System.Windows.Forms;
using Res = Reflector.Properties.Resources;

namespace Reflector
{
	public partial class MainWindow : System.Windows.Window, IRFServerWrapperCallback, ISQLicenseValidationCallback
	{
		/// <summary>
		/// Asks the server for the client's screenshot bytes, lets the user choose a path and
		/// writes the image as PNG. A null result from the server ends the method silently.
		/// Failures are shown in a MessageWindow, owned by the device window when it is visible.
		/// </summary>
		internal static void TakeDeviceScreenshot(int clientIndex, DeviceWindow deviceWindow)
		{
			byte[] screenshotData = ServerWrapper.TakeScreenshot(clientIndex);
			if (screenshotData == null)
			{
				return;
			}

			// The cast is needed because PngBitmapEncoder.Frames only accepts BitmapFrame; if the
			// conversion returns another ImageSource type, the cast throws InvalidCastException.
			var screenshot = (BitmapFrame)ZaltefenConversion.ConvertByteArrayToImageSource(screenshotData);

			// Let the user specify where to save the file

			var sfd = new Forms.SaveFileDialog();
			sfd.AddExtension = true;
			sfd.AutoUpgradeEnabled = true;
			sfd.DefaultExt = ".png";
			// With AddExtension and DefaultExt set, a name typed without an extension is saved
			// with ".png" appended.
			sfd.FileName = "Reflector Teacher Screenshot";
			sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			sfd.OverwritePrompt = true;
			sfd.Title = "Save Screenshot";
			sfd.Filter = "PNG File (.png)|*.png";


			// Focus on out windows since the dialog will take focus

			if (deviceWindow != null && deviceWindow.IsVisible)
			{
				// Brings the device window forward before the modal dialog opens, so the dialog
				// appears over the window the screenshot came from; with no visible device window
				// the main menu is shown instead.
				deviceWindow.Show();
				deviceWindow.Activate();
			}
			else
			{
				MainWindowInstance.ShowMenu();
			}


			// ShowDialog blocks here until the user closes the dialog; any result other than OK
			// saves nothing.
			Forms.DialogResult result = sfd.ShowDialog();
			if (result == Forms.DialogResult.OK)
			{
				string filePath = sfd.FileName;

				// Delete file already exists

				if (File.Exists(filePath))
				{
					try
					{
						// The overwrite prompt has already been confirmed at this point; if the
						// delete fails, the method stops and does not try to write.
						File.Delete(filePath);
					}
					catch (Exception ex)
					{
						var messageWindow = new ZaltefenWPFControls.MessageWindow("Could not overwrite the existing file: " + ex.Message);
						if (deviceWindow != null && deviceWindow.IsVisible)
						{
							messageWindow.Owner = deviceWindow;
						}
						messageWindow.ShowDialog();
						return;
					}
				}


				// Save file

				try
				{
					// FileMode.Create creates the file, or truncates it if it exists. The using
					// block closes the stream even when Save throws into the catch below.
					using (var fileStream = new FileStream(filePath, FileMode.Create))
					{
						BitmapEncoder encoder = new PngBitmapEncoder();
						encoder.Frames.Add(screenshot);
						encoder.Save(fileStream);
					}
				}
				catch (Exception ex)
				{
					var messageWindow = new ZaltefenWPFControls.MessageWindow("Unable to save screenshot: " + ex.Message);
					if (deviceWindow != null && deviceWindow.IsVisible)
					{
						messageWindow.Owner = deviceWindow;
					}
					messageWindow.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Reconciles AudioInputDevices with the server's list by stamping. Every reported device
		/// gets LastUpdated = now, and any entry left with an older stamp is removed. Example: the
		/// dictionary holds A and B and the server reports B and C. B is refreshed, C is added, and
		/// A keeps its old stamp and is removed. If A was the selected source, the selection is
		/// cleared through SetSelectedAudioSource(null).
		/// </summary>
		private static void UpdateAudioInputDevices()
		{
			// One timestamp is taken for the whole pass, so the equality test in the sweep below
			// depends on every stamp in this call being exactly this value.
			DateTime now = DateTime.Now;

			List<RFServerWrapper.RFWinAudioInputDevice> updatedAudioInputDevices = ServerWrapper.GetAudioInputDevices();
			if (updatedAudioInputDevices != null && updatedAudioInputDevices.Count > 0)
			{
				foreach (RFWinAudioInputDevice d in updatedAudioInputDevices)
				{
					if (AudioInputDevices.ContainsKey(d.Id) == false)
					{
						// Only newly seen devices get their IsSelected flag set here; entries that
						// already exist keep their object and flag, and only Name, Bus and the
						// stamp are refreshed.
						if (SelectedAudioInputDevice != null && d.Id == SelectedAudioInputDevice.Id)
						{
							d.IsSelected = true;
						}
						else
						{
							d.IsSelected = false;
						}

						d.LastUpdated = now;
						AudioInputDevices.Add(d.Id, d);
					}
					else
					{
						RFWinAudioInputDevice currentAudioInputDevice = AudioInputDevices[d.Id];
						currentAudioInputDevice.Name = d.Name;
						currentAudioInputDevice.Bus = d.Bus;
						currentAudioInputDevice.LastUpdated = now;
					}
				}


				// Stale entries are collected first and removed afterwards, because removing from
				// a Dictionary while enumerating its Values throws InvalidOperationException.
				List<RFWinAudioInputDevice> removedAudioInputDevices = new List<RFWinAudioInputDevice>();
				foreach (RFWinAudioInputDevice d in AudioInputDevices.Values)
				{
					if (d.LastUpdated != now)
					{
						removedAudioInputDevices.Add(d);
					}
				}
				if (removedAudioInputDevices.Count > 0)
				{
					foreach (RFWinAudioInputDevice d in removedAudioInputDevices)
					{
						if (SelectedAudioInputDevice != null && d.Id == SelectedAudioInputDevice.Id)
						{
							SetSelectedAudioSource(null);
						}
						AudioInputDevices.Remove(d.Id);
					}
				}

				if (updatedAudioInputDevices.Count >= 1)
				{
					MainWindowInstance.HeaderAudioSourceSelectionButton.Visibility = Visibility.Visible;
					MainWindowInstance.HeaderAudioSourceSelectionButton.IsEnabled = true;
				}
				else
				{
					MainWindowInstance.HeaderAudioSourceSelectionButton.Visibility = Visibility.Hidden;
					MainWindowInstance.HeaderAudioSourceSelectionButton.IsEnabled = false;
				}

				// When at least one input exists, the voiceover button is enabled and its tooltip
				// is reset from any earlier "no microphone" text.
				MainWindowInstance.HeaderAudioButton.ToolTip = Res.EnableVoiceover;
				MainWindowInstance.HeaderAudioButton.IsEnabled = true;
			}
			else
			{
				// A null or empty list from the server clears every known device and disables both
				// audio header buttons.
				Logger.P("No audio input devices");
				AudioInputDevices.Clear();
				MainWindowInstance.HeaderAudioButton.IsEnabled = false;
				MainWindowInstance.HeaderAudioSourceSelectionButton.Visibility = Visibility.Hidden;
				MainWindowInstance.HeaderAudioSourceSelectionButton.IsEnabled = false;
				MainWindowInstance.HeaderAudioButton.ToolTip = Res.NoMicrophoneDetected;
			}
		}

		// Called after the user accepts or rejects connection to device

		internal static void UpdateDeviceFromPromptWindow(Device d)		
		{
			// The prompt's result decides three things. It sets the server startup visibility,
			// records remembered approvals by IdAlternate, and either shows the device or closes
			// its connection. Only Disconnected and NotYetPrompted close the connection; every
			// other result shows the device.
			bool shouldShowDevice = true;

			if (d.PromptResult == Device.PromptResults.Disconnected || d.PromptResult == Device.PromptResults.NotYetPrompted)
			{
				shouldShowDevice = false;
			}

			// ApprovedAndShown maps to Show and ApprovedAndHidden maps to Ignore. Every other result
			// stays NeedsPrompt.
			RFServerWrapperDeviceStartupVisibility visibility = RFServerWrapperDeviceStartupVisibility.NeedsPrompt;
			if (d.PromptResult == Device.PromptResults.ApprovedAndShown)
			{
				visibility = RFServerWrapperDeviceStartupVisibility.Show;
			}

			if (d.PromptResult == Device.PromptResults.ApprovedAndHidden)
			{
				visibility = RFServerWrapperDeviceStartupVisibility.Ignore;
			}

			// The visibility is applied before the waiting-device lookup below, so it uses the
			// Device instance passed in from the prompt.
			MainWindowInstance.SetDeviceStartupVisibility(d, visibility, true);

			String idAlternate = d.IdAlternate;
			// Approvals are remembered only for a Show or Ignore decision on a device with a
			// non-empty IdAlternate. The remove-then-add replaces an earlier entry, since
			// Dictionary.Add throws on a duplicate key.
			if (visibility != RFServerWrapperDeviceStartupVisibility.NeedsPrompt && !String.IsNullOrEmpty(idAlternate))
			{
				if (MainWindowInstance.DevicesPromptedAndApproved.ContainsKey(idAlternate))
				{
					MainWindowInstance.DevicesPromptedAndApproved.Remove(idAlternate);
				}
				MainWindowInstance.DevicesPromptedAndApproved.Add(d.IdAlternate, d.PromptResult);
			}

			// If the connection is still waiting on the prompt, the result is copied onto that
			// waiting instance, and the rest of the method works on it instead of the prompt's
			// copy. It is then taken out of the waiting list.
			if (MainWindowInstance.ConnectedDevicesWaitingOnPrompt.ContainsKey(d.ClientIndex))
			{
				Device openDevice = MainWindowInstance.ConnectedDevicesWaitingOnPrompt[d.ClientIndex];
				openDevice.PromptResult = d.PromptResult;
				openDevice.IsPromptResultRemembered = d.IsPromptResultRemembered;
				d = openDevice;
                MainWindowInstance.ConnectedDevicesWaitingOnPrompt.Remove(d.ClientIndex);
            }

			if (shouldShowDevice)
			{
				// The device is marked fully connected before its window is created or updated.
				MainWindowInstance.SetDeviceIsFullyConnected(d);

				MainWindowInstance.CreateOrUpdateDeviceWindow(d);
			}
			else
			{

				// A rejected or disconnected prompt tears down the client connection, passing
				// false and the device to CloseConnection.
				MainWindow.CloseConnection(d.ClientIndex, false, d);
			}
		}

		internal static void UpdateDeviceWindowLayout(bool forceArrange)
		{
			// Stopping and restarting the timer resets its interval, so a burst of calls collapses
			// into one pending layout pass.
			UpdateDeviceWindowLayoutTimer.Stop();
			// The force flag is sticky: a call with false never clears a pending true. Example:
			// calls with true and then false still leave it true.
			if (forceArrange) { UpdateDeviceWindowLayoutForceArrange = forceArrange; }
			UpdateDeviceWindowLayoutTimer.Start();
		}

		/// <summary>
		/// Builds the screen list and the device list, lets ServerWrapper.ComputeLayouts choose a
		/// rectangle for each window, then moves and resizes the windows to match. IsUpdatingLayout
		/// is raised for the duration of the pass.
		/// </summary>
		private static void UpdateDeviceWindowLayoutDoLayout(bool forceArrange)
		{
			if (DeviceWindow.OpenDeviceWindows == null || DeviceWindow.OpenDeviceWindows.Count < 1)
			{
				return;
			}


			IsUpdatingLayout = true;


			var rfDeviceLayout = new List<RFWinLayoutDevice>();

			var rfScreenLayout = new List<RFWinLayoutScreen>();
			System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
			if (screens == null) { return; }

			for (int i = 0; i < Forms.Screen.AllScreens.Length; i++)
			{
				var rfSl = new RFWinLayoutScreen();
				// Fullscreen mode lays windows out over the whole monitor; otherwise it uses the
				// working area, which excludes the taskbar.
				System.Drawing.Rectangle r = MainWindowInstance.IsFullScreen ? screens[i].Bounds : screens[i].WorkingArea;
				var hwnd = new HwndSourceParameters();
				// The temporary HwndSource is placed one pixel inside the monitor so that its
				// CompositionTarget reports that monitor's device-to-WPF transform.
				hwnd.SetPosition(r.X + 1, r.Y + 1); // needs to be inside somehow
				var source = new HwndSource(hwnd);
				// TransformFromDevice converts device pixels to device-independent units. Example:
				// at 150% scaling, a 1920x1080 working area becomes 1280x720. The size is
				// transformed as a point, which gives the same result because the transform only
				// scales.
				Point pos = source.CompositionTarget.TransformFromDevice.Transform(new Point(r.X, r.Y));
				Point size = source.CompositionTarget.TransformFromDevice.Transform(new Point(r.Width, r.Height));
				rfSl.rect.x = pos.X;
				rfSl.rect.y = pos.Y;
				rfSl.rect.width = size.X;
				rfSl.rect.height = size.Y;
				// The source exists only to read the transform and is disposed right after.
				source.Dispose();
				rfScreenLayout.Add(rfSl);
			}


			// Add all current open device windows to list of devices into RF engine
			// Need to store keys outside of DeviceWindow.OpenDeviceWindows, since this
			// is accessed by multiple methods

			if (DeviceWindow.OpenDeviceWindows == null || DeviceWindow.OpenDeviceWindows.Count < 1 ||
				DeviceWindow.OpenDeviceWindows.Keys == null || DeviceWindow.OpenDeviceWindows.Keys.Count < 1)
			{
				return;
			}
			// The keys are copied to a list before the loop. If a key has disappeared by the time
			// it is checked, the whole layout pass is abandoned rather than placing a partial set.
			var openDeviceWindowKeys = DeviceWindow.OpenDeviceWindows.Keys.ToList();
			for (int i = 0; i < openDeviceWindowKeys.Count; i++)
			{
				if (DeviceWindow.OpenDeviceWindows.ContainsKey(openDeviceWindowKeys[i]) == false)
				{
					return;
				}

				DeviceWindow dw = DeviceWindow.OpenDeviceWindows[openDeviceWindowKeys[i]];
				// Only visible clients that are not streaming audio alone take part; any other
				// window is left where it is.
				if (dw.Device.ClientIsVisibleAndIsNotStreamingAudioOnly)
				{
					// A window still being moved by an earlier pass aborts this pass completely,
					// so the two passes don't conflict.
					if (dw.InProcessOfManuallySettingValue)
					{
						return;
					}

					var d = new RFWinLayoutDevice();

					// Context is the device client ID. It's what we use to grab 
					// the device later on in UpdateDeviceWindowLayout

					d.context = openDeviceWindowKeys[i];

					d.currentRect.x = dw.Left;
					d.currentRect.y = dw.Top;
					d.currentRect.width = dw.ActualWidth;
					d.currentRect.height = dw.ActualHeight;
					d.desiredRect.x = 0;
					d.desiredRect.y = 0;

					double desiredWidth = 0;
					double desiredHeight = 0;

					desiredWidth = dw.Device.ClientCurrentWidth;
					desiredHeight = dw.Device.ClientCurrentHeight;

					// With a frame shown, desiredHeight grows by the client height divided by the
					// frame's inner extent, and the width then follows from AspectRatio. Example
					// in portrait: client height 1000, frame image height 1200 and insets 200 add
					// 1000/1000 = 1, giving 1001. Landscape uses the frame's width instead.
					if (dw.IsFrameShown && dw.SelectedDeviceFrame != null)
					{
						// With frame, adjust desired height by added frame size
						//   (Neeeds to equal desired layout width)
						if (dw.IsOrientationLandscape)
						{
							desiredHeight = desiredHeight + (dw.Device.ClientCurrentHeight / (dw.SelectedDeviceFrame.FrameImageSource.Width - dw.SelectedDeviceFrame.InsetMarginsTotalWidth));
						}
						else
						{
							desiredHeight = desiredHeight + (dw.Device.ClientCurrentHeight / (dw.SelectedDeviceFrame.FrameImageSource.Height - dw.SelectedDeviceFrame.InsetMarginsTotalHeight));
						}
						desiredWidth = dw.AspectRatio * desiredHeight;
						d.fixedTopSpace = 0;

					}
					else
					{
						// Without frame, we Don't need the added frame size
						//   (Neeeds to equal desired layout width)
						d.fixedTopSpace = dw.HeaderHeight;
					}

					// A positive BoundingSize scales both sides so the larger side equals it,
					// keeping the aspect ratio. Example: 1080x1920 with BoundingSize 960 gives a
					// factor of 0.5 and a result of 540x960.
					if (dw.BoundingSize > 0)
					{
						double biggerSize = Math.Max(desiredHeight, desiredWidth);
						double percentage = dw.BoundingSize / biggerSize;
						desiredHeight = desiredHeight * percentage;
						desiredWidth = desiredWidth * percentage;
					}

					d.desiredRect.height = desiredHeight;
					d.desiredRect.width = desiredWidth;
					
					// bestRect starts as the current rectangle; the loop after ComputeLayouts
					// reads the window's final placement from it.
					d.bestRect = d.currentRect;
					// An emphasized device is given twice the weight of the others in the engine.
					d.emphasizeFactor = (dw.Device.IsDeviceEmphasized) ? 2.0 : 1.0;
                    // This cast depends on the scaling values having the same numbering as
                    // RFWinLayoutScaleMode.
                    d.scaleMode = (RFWinLayoutScaleMode)dw.SelectedDeviceScaling.Scaling;
                    // A NaN FixedScale means no scale has been set, and it is sent as 1.
                    if (double.IsNaN(dw.FixedScale))
					{
						d.fixedScale = 1;
					}
					else
					{
						d.fixedScale = dw.FixedScale;
					}

					// Set the screen it's on.

					System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(dw).Handle);
					d.screen = null;
					// rfScreenLayout was filled in the same order as screens, so index j links the
					// window's monitor to its layout entry. If no monitor matches, d.screen stays
					// null.
					for (int j = 0; j < rfScreenLayout.Count; j++)
					{
						if (screens[j].Equals(screen))
						{
							d.screen = rfScreenLayout[j];
							break;
						}
					}

					rfDeviceLayout.Add(d);			
				}
			}


			// Call RF Server layout engine to produce output that perfectly tiles device windows 
			// without overlap.

			ServerWrapper.ComputeLayouts(rfDeviceLayout, rfScreenLayout, forceArrange);


			// Set Position and Size of XAML DeviceWindows from RF Server layout engine output

			for (int i = 0; i < rfDeviceLayout.Count; i++)
			{
				// context holds the OpenDeviceWindows key that was stored earlier, cast back to
				// int for the lookup.
				var dw = DeviceWindow.OpenDeviceWindows[(int)rfDeviceLayout[i].context];
				if (dw != null && dw.Device.ClientIsVisible)
				{
					try
					{
						// The flag stays raised while code sets the window's position and size,
						// and it is cleared on both the success and the exception path. The check
						// earlier in this method uses it to abandon overlapping passes.
						dw.InProcessOfManuallySettingValue = true;
						dw.Left = rfDeviceLayout[i].bestRect.x;
						dw.Top = rfDeviceLayout[i].bestRect.y;
						dw.Width = rfDeviceLayout[i].bestRect.width;
						dw.Height = rfDeviceLayout[i].bestRect.height;
						dw.UpdateLayout();
						dw.UpdateMinMaxSizes(false);
						dw.InProcessOfManuallySettingValue = false;
					}
					catch (Exception ex) 
					{
						dw.InProcessOfManuallySettingValue = false;
						Zaltefen.Logger.V("Exception while updating device window with layout engine: " + ex.Message);
					}

					// The header is repositioned and a hidden window is faded in even if setting
					// the rectangle threw.
					dw.UpdateHeaderPositionAsync();

					if (dw.IsHiddenForUiUpdate)
					{
						dw.FadeIn();
						dw.IsHiddenForUiUpdate = false;
					}
				}
			}

			IsUpdatingLayout = false;
		}

		/// <summary>
		/// Builds the frame label sent to the server: "TypeName: Color", with " Ratio" inserted
		/// after the type name for cast devices (for example "X R: C"). A missing frame or unknown
		/// type gives "No Frame". The same string is sent to the client and stored in the frame
		/// dictionary.
		/// </summary>
		internal static void UpdateServerWithSelectedFrame(Device device, int clientIndex)
		{
			DeviceFrame.DeviceColors color = (device.Frame != null) ? (DeviceFrame.DeviceColors)device.Frame.DeviceColor : DeviceFrame.DeviceColors.Unknown;
			var deviceType = (device.Frame != null) ? device.Frame.DeviceType : DeviceFrame.DeviceTypes.Unknown;
			String castRatioString = "";
			if (device.Frame != null && DeviceFrame.IsCastDeviceType(device.Frame.DeviceType))
			{
				DeviceFrame.CastDeviceRatio castRatio = DeviceFrame.GetCastDeviceRatioByClientDeviceType(device.ClientConnectionDeviceType);
				string castRatioTemp = DeviceFrame.GetCastRatioString(castRatio);
				if (castRatioTemp != null && castRatioTemp.Length > 0)
				{
					castRatioString = " " + castRatioTemp;
				}
			}
			string result = (deviceType != DeviceFrame.DeviceTypes.Unknown) ? (DeviceFrame.GetDeviceTypeName(deviceType, false) + castRatioString + ": " + DeviceFrame.GetDeviceColorName(color)) : "No Frame";
			ServerWrapper.SendClientFrameSelected(result, clientIndex);
			ServerWrapper.AddFrameToFrameDictionary(clientIndex, result);
		}

		/// <summary>
		/// A non-null wo gives an explicit capture size, with both wo and ho converted by
		/// Convert.ToInt32. A null wo takes the size from the RecordingResolution preset.
		/// Automatic, and any preset not listed, leaves 0x0.
		/// </summary>
		internal static void UpdateServerWithRecordingSettings(object wo, object ho)
		{
			int captureWidth = 0;
			int captureHeight = 0;
			float captureFrameRate = 0;
			bool computeWidthHeight = false;
			if (wo != null)
			{
				captureWidth = Convert.ToInt32(wo);
				captureHeight = Convert.ToInt32(ho);
				computeWidthHeight = false;
			}
			else
			{
				computeWidthHeight = true;
			}
			// The switch runs for every call but writes the size only when no explicit size was
			// given.
			switch (ReflectorSettings.RecordingResolution)
			{
				case ReflectorSettings.RFRecordingResolution.RFRecordingFourEightyP:
					if (computeWidthHeight)
					{
						captureWidth = 640;
						captureHeight = 480;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingFourK:
					if (computeWidthHeight)
					{
						captureWidth = 3840;
						captureHeight = 2160;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingSevenTwentyP:
					if (computeWidthHeight)
					{
						captureWidth = 1280;
						captureHeight = 720;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingTenEightyP:
					if (computeWidthHeight)
					{
						captureWidth = 1920;
						captureHeight = 1080;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingiPhone4s:
					if (computeWidthHeight)
					{
						captureWidth = 640;
						captureHeight = 960;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingiPhone5s:
					if (computeWidthHeight)
					{
						captureWidth = 640;
						captureHeight = 1136;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6:
					if (computeWidthHeight)
					{
						captureWidth = 750;
						captureHeight = 1334;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingiPhone6Plus:
					if (computeWidthHeight)
					{
						captureWidth = 1080;
						captureHeight = 1920;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingiPad:
					if (computeWidthHeight)
					{
						captureWidth = 1024;
						captureHeight = 768;
					}
					break;

				case ReflectorSettings.RFRecordingResolution.RFRecordingAutomatic:
					if (computeWidthHeight)
					{
						captureWidth = 0;
						captureHeight = 0;
					}
					break;
			}


			// A frame-rate setting not listed here is sent as 0.
			switch (ReflectorSettings.RecordingFrameRate)
			{
				case ReflectorSettings.RFRecordingFrameRate.RFRecordingFifteenFramesPerSecond:
					captureFrameRate = 15;
					break;

				case ReflectorSettings.RFRecordingFrameRate.RFRecordingThirtyFramesPerSecond:
					captureFrameRate = 30;
					break;

				case ReflectorSettings.RFRecordingFrameRate.RFRecordingSixtyFramesPerSecond:
					captureFrameRate = 60;
					break;

				case ReflectorSettings.RFRecordingFrameRate.RFRecordingTwentyFourFramesPerSecond:
					captureFrameRate = 24;
					break;

				case ReflectorSettings.RFRecordingFrameRate.RFRecordingTwentyNinePointNineSevenFramesPerSecond:
					captureFrameRate = 29.97f;
					break;
			}


			// Set background color

			Color bgColor = (Color)ColorConverter.ConvertFromString(ReflectorSettings.RecordingBackground);


			// Send to server

			ServerWrapper.SetRecordingProperties((int)ReflectorSettings.RecordingMode,
																	(int)ReflectorSettings.RecordingQuality,
																	captureWidth,
																	captureHeight,
																	captureFrameRate,
																	(int)ReflectorSettings.RecordingResolution,
																	(int)ReflectorSettings.RecordingMode,
																	(int)ReflectorSettings.RecordingQuality);

			// Only the RGB channels are sent; the alpha of the parsed color is not used.
			ServerWrapper.SetRecordingBackgroundColor(bgColor.R, bgColor.G, bgColor.B);
		}

		/// <summary>
		/// The global flag is true if any open window's device is recording, and the record button
		/// text changes only when that flag flips.
		/// </summary>
		private static void UpdateRecordingState()
		{
			bool recordingState = false;
			foreach (var dw in DeviceWindow.OpenDeviceWindows.Values)
			{
				if (dw.Device.IsRecording)
				{
					recordingState = true;
					break;
				}
			}

			if (MainWindow.IsRecording != recordingState)
			{
				MainWindow.IsRecording = recordingState;
				if (MainWindow.IsRecording)
				{
					MainWindowInstance.RecordModeButtonTextBlock.Text = Res.Stop;
				}
				else
				{
					MainWindowInstance.RecordModeButtonTextBlock.Text = Res.Record;
				}
			}
		}

		internal static void UpdateWebcamDevices()
		{
			// Below the required Windows version, every webcam header control is disabled and
			// hidden, and the device list is not touched.
			if (!ZaltefenWindowsEnvironment.CheckOsVersionMeetsMinimum(ZaltefenWindowsEnvironment.WindowsVersions.Windows7, 1))
			{
				MainWindowInstance.HeaderWebcamButton.IsEnabled = false;
				MainWindowInstance.HeaderWebcamButton.Visibility = Visibility.Collapsed;
				MainWindowInstance.HeaderWebcamButtonWebcamOnImage.IsEnabled = false;
				MainWindowInstance.HeaderWebcamButtonWebcamOnImage.Visibility = Visibility.Hidden;
				MainWindowInstance.HeaderWebcamSelectionButton.IsEnabled = false;
				MainWindowInstance.HeaderWebcamSelectionButton.Visibility = Visibility.Collapsed;
				return;
			}

			DateTime now = DateTime.Now;

            List<RFWinWebcamDevice> updatedWebcamDevices = ServerWrapper.GetWebcamDevices();
			if (updatedWebcamDevices != null && updatedWebcamDevices.Count > 0)
			{
				foreach (RFWinWebcamDevice d in updatedWebcamDevices)
				{
					// The webcam list uses the same timestamp sweep as the audio inputs, but
					// without any selection handling.
					if (WebcamDevices.ContainsKey(d.Id) == false)
					{
						d.LastUpdated = now;
						WebcamDevices.Add(d.Id, d);
					}
					else
					{
						RFWinWebcamDevice currentWebcamDevice = WebcamDevices[d.Id];
						currentWebcamDevice.Name = d.Name;
						currentWebcamDevice.Bus = d.Bus;
						currentWebcamDevice.LastUpdated = now;
					}
				}


				List<RFWinWebcamDevice> removedWebcamDevices = new List<RFWinWebcamDevice>();
				foreach (RFWinWebcamDevice d in WebcamDevices.Values)
				{
					if (d.LastUpdated != now)
					{
						removedWebcamDevices.Add(d);
					}
				}
				if (removedWebcamDevices.Count > 0)
				{
					foreach (RFWinWebcamDevice d in removedWebcamDevices)
					{
						WebcamDevices.Remove(d.Id);
					}
				}


				// Control selector button visibility

				if (updatedWebcamDevices != null && updatedWebcamDevices.Count > 0)
				{
					// The selector button only appears when there are two or more cameras to
					// choose from.
					if (updatedWebcamDevices.Count == 1)
					{
						MainWindowInstance.HeaderWebcamSelectionButton.Visibility = Visibility.Collapsed;
					}
					else
					{
						MainWindowInstance.HeaderWebcamSelectionButton.Visibility = Visibility.Visible;
					}
					MainWindowInstance.HeaderWebcamButton.IsEnabled = true;
				}

				MainWindowInstance.HeaderWebcamButton.ToolTip = Res.EnableWebcam;
			}
			else
			{
				// With no cameras reported, the known list is cleared and the webcam button is
				// disabled, with a tooltip saying none was detected.
				Logger.P("No webcam devices");
				WebcamDevices.Clear();
				MainWindowInstance.HeaderWebcamSelectionButton.Visibility = Visibility.Collapsed;
				MainWindowInstance.HeaderWebcamButton.IsEnabled = false;
				MainWindowInstance.HeaderWebcamButton.ToolTip = Res.NoWebcamDetected;
			}
		}

		#region IRFServerWrapperCallback

		public void RFServerWrapperHasVoiceRating(int voiceRating)
		{
			// Server callbacks are moved onto the UI thread. BeginInvoke queues the work at
			// DataBind priority and returns at once. Every open window receives the same rating,
			// with 15 as its second argument.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (DeviceWindow.OpenDeviceWindows != null && DeviceWindow.OpenDeviceWindows.Count() > 0)
				{
					foreach (DeviceWindow dw in DeviceWindow.OpenDeviceWindows.Values)
					{
						dw.SetVolumeLevel(voiceRating, 15);
					}
				}

			}));
		}

		public void RFServerWrapperAudioInputDeviceUpdated()
		{
			// Unlike most callbacks here, this one uses Invoke, so the server's thread waits until
			// the device list has been refreshed.
			this.Dispatcher.Invoke(new Action(() =>
			{
				UpdateAudioInputDevices();
			}));
		}

		public void RFServerWrapperSystemDeviceStateChanged()
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				//
				// Update webcam devices whenever webcams are attached or detached
				//

				UpdateWebcamDevices();

			}));
		}

		public void RFServerWrapperAudioHasSongInfo(int clientIndex, string artist, string album, string trackName)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				// Events for a client index that is not in ConnectedDevices are dropped.
				if (ConnectedDevices == null ||
					ConnectedDevices.Count < 1 ||
					ConnectedDevices.ContainsKey(clientIndex) == false)
				{
					return;
				}

				Device d = ConnectedDevices[clientIndex];
				// All three metadata strings go through ConvertSpecialChars before they are
				// stored, and the list is then refreshed to show them.
				d.AudioArtist = ZaltefenConversion.ConvertSpecialChars(artist, true);
				d.AudioAlbum = ZaltefenConversion.ConvertSpecialChars(album, true);
				d.AudioTrackName = ZaltefenConversion.ConvertSpecialChars(trackName, true);

				RefreshConnectedDevicesList();

			}));
		}

		public void RFServerWrapperAudioHasAlbumArtwork(int clientIndex, byte[] bytes)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ConnectedDevices == null ||
					ConnectedDevices.Count < 1 ||
					ConnectedDevices.ContainsKey(clientIndex) == false)
				{
					return;
				}

				Device d = ConnectedDevices[clientIndex];
				d.AlbumArtworkImageSource = ZaltefenConversion.ConvertByteArrayToImageSource(bytes);

				RefreshConnectedDevicesList();

			}));
		}

		/// <summary>
		/// Skipped entirely, before any dispatch, when ClassHub is disabled. Otherwise the device
		/// is looked up in ConnectedDevices first, then among devices still waiting on the prompt.
		/// </summary>
		public void RFServerWrapperClientHasClassHubPropertiesUpdate(int clientIndex)
		{
			if (!IsClassHubEnabled)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if ((ConnectedDevices == null ||
					ConnectedDevices.Count < 1 ||
					ConnectedDevices.ContainsKey(clientIndex) == false) &&
					(ConnectedDevicesWaitingOnPrompt == null ||
					ConnectedDevicesWaitingOnPrompt.Count < 1 ||
					ConnectedDevicesWaitingOnPrompt.ContainsKey(clientIndex) == false))
				{
					return;
				}

				Device d = null;
				if (ConnectedDevices.ContainsKey(clientIndex))
				{
					d = ConnectedDevices[clientIndex];
				}
				else if (ConnectedDevicesWaitingOnPrompt.ContainsKey(clientIndex))
				{
					d = ConnectedDevicesWaitingOnPrompt[clientIndex];
				}
				if (d != null)
				{
					// The properties flag is derived only from whether a ClassHub user id is
					// present.
					if (!String.IsNullOrEmpty(d.ClassHubUserId))
					{
						d.HasClassHubProperties = true;
					}
					else
					{
						d.HasClassHubProperties = false;
					}
				}

				DeviceWindow.SetClassHubProperties(clientIndex, d);

			}));
		}

		public void RFServerWrapperClientDidChangeStreamingState(int clientIndex, int currentlyStreaming)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ConnectedDevices == null ||
					ConnectedDevices.Count < 1 ||
					ConnectedDevices.ContainsKey(clientIndex) == false)
				{
					return;
				}

				// The integer from the server is cast directly to
				// RFServerWrapperCurrentlyStreaming.
				var newStreamingState = (RFServerWrapperCurrentlyStreaming)currentlyStreaming;

				// If there's no ID, it's likely that we're connected to an older client that doesn't always send this properly
				// Attempt to retrieve the ID again. Worst case we have to show it

				var device = ConnectedDevices[clientIndex];
				if (string.IsNullOrEmpty(device.Id))
				{
					Logger.P("Device doesn't have ID. Attempt to retrieve");
					device.Client.UpdateClientId();
				}

				// Switching to audio-only changes how the device appears in the connected list, so
				// the list is rebuilt before the window's state is updated.
				if (newStreamingState == RFServerWrapperCurrentlyStreaming.AudioOnly)
				{
					RefreshConnectedDevicesList();
				}

				DeviceWindow.SetStreamingState(clientIndex, newStreamingState);

			}));
		}

		public void RFServerWrapperClientDidConnect(RFWinClientConnection clientConnection)
		{
			// Ignore connection if 'Use Built In Screen' is confogured
			if (clientConnection.DeviceType == RFWinClientDeviceType.RFWinClientDeviceLocalCamera)
			{
				// Local-camera connections return here, before anything is queued on the
				// dispatcher.
				return;
			}

            // If there's no ID, it's likely that we're connected to an older client that doesn't send this properly
            // Attempt to retrieve the ID again, and log if still no ID

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
                if (string.IsNullOrEmpty(clientConnection.Id))
                {
                    Logger.P("Device doesn't have ID. Attempt to retrieve");
                    clientConnection.UpdateClientId();
                    if (string.IsNullOrEmpty(clientConnection.Id))
                    {
                        Logger.P("Device still doesn't have ID");
                    }
                }

                // A this point we should have an ID. The idle screen/sleep will automatically refresh with that ID
                RefreshSleepState(true);

				// RefreshSleepState runs first so the idle screen uses the client's id; the
				// connection attempt follows.
				AttemptToConnectDevice(clientConnection);

			}));
		}

		public void RFServerWrapperClientDidDisconnect(int index)
		{
			// Background priority is lower than DataBind, so a disconnect runs after connect and
			// update work already queued at DataBind.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				if (DevicePromptWindowInstance != null && ConnectedDevicesWaitingOnPrompt.ContainsKey(index))
				{
					Device d = new Device();
                    // TryGetValue replaces the placeholder Device with the waiting entry, which is
                    // then removed from the prompt window and from the waiting list.
                    ConnectedDevicesWaitingOnPrompt.TryGetValue(index, out d);
					DevicePromptWindowInstance.RemoveDevice(d);
                    ConnectedDevicesWaitingOnPrompt.Remove(index);
					// A device still awaiting the prompt returns early, so the sleep state and
					// connected list below are not refreshed.
					return;
				}
				else if (ConnectedDevices.ContainsKey(index))
				{
					CloseConnection(index, true);
				}

                // Still need to call a global refresh of connected devices since attached client count might not have changed
                RefreshSleepState(false);
                RefreshConnectedDevicesList();

            }));
		}

		public void RFServerWrapperClientWantsVisibilityPermission(RFWinClientConnection clientConnection)
		{
			// Permission requests are handled only when the connection setting is NeedsPrompt;
			// otherwise the request is ignored.
			if (ReflectorSettings.OnConnection != RFServerWrapperDeviceStartupVisibility.NeedsPrompt)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				CheckDeviceStartupVisibility(clientConnection);

			}));
		}

		public void RFServerWrapperDidStart()
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				// Runs once the server reports it has started, recording the broadcast network
				// interfaces as they are at that point.
				StoreStateOfBroadcastNetworkInterfaces();

			}));
		}
		
		public void RFServerWrapperDisableFullscreen()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				SetFullScreen(false);
			}));
		}

		public void RFServerWrapperDisplayCaptureToggled(bool enabled)
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				// Screen capture toggles the "pushing screen" overlay, and the same flag drives
				// the sleep-state refresh.
				IsCapturingScreen = enabled;
				if (enabled)
				{
					PushingScreenGrid.Visibility = Visibility.Visible;
				}
				else
				{
					PushingScreenGrid.Visibility = Visibility.Collapsed;
				}

				RefreshSleepState(enabled);
			}));
		}

		public void RFServerWrapperEnableFullscreen()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				SetFullScreen(true);
			}));
		}

		public void RFServerAudioInputDeviceUpdated()
		{
			// Runs on the calling thread without dispatching, and it changes UI controls, so it
			// must be called from the UI thread.
			UpdateAudioInputDevices();
		}

		public void RFServerWrapperHasClassHubCommandResponse(string hash, string response)
		{
			Logger.V("[CH] Has command response (native app front-end layer)");

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
			}));
		}

		#endregion
	}	
}
