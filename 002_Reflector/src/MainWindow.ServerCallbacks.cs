/*
 * Implements the callbacks that the server wrapper and the license validator raise for the main
 * window. Most handlers hand their work to the WPF dispatcher before touching shared state: the
 * ConnectedDevices and ConnectedDevicesWaitingOnPrompt dictionaries, the static
 * DeviceWindow.OpenDeviceWindows map, and the single-instance helper windows. Invoke blocks the
 * calling thread until the UI work finishes, while BeginInvoke queues the work and returns at
 * once. Remote-update handlers ignore connections whose own type is Remote and act only while a
 * director is connected; they refresh the Device with UpdateDeviceWithClientInfo and then push the
 * change to that device's window. Recorder callbacks drive the recording progress window from
 * start, through progress and saved files, to stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;
using RFServerWrapper;

using ZaltefenWPFObjects;
using ZaltefenWPFControls;

namespace Reflector
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, RFServerWrapper.IRFServerWrapperCallback, Zaltefen.ISQLicenseValidationCallback
	{
		
		
		#region ServerWrapperCallBack
		/// <summary>
		/// Queued at DataBind priority, so the server thread does not wait. The device window is
		/// created or refreshed only if the client index already belongs to an approved device in
		/// ConnectedDevices.
		/// </summary>
		public void RFServerWrapperHasMirroringPixelBuffer(int clientIndex, bool hasMirroringPixelBuffer)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ConnectedDevices == null || ConnectedDevices.Count < 1  || !ConnectedDevices.ContainsKey(clientIndex))
				{
					return;
				}
				
				Device d = ConnectedDevices[clientIndex];
				if ( d != null)
				{
					CreateOrUpdateDeviceWindow(d);
				}
			}));
		}

		/// <summary>
		/// Same path as the mirroring-buffer callback: once a video buffer exists, the device
		/// window for an approved client is created or refreshed on the UI thread.
		/// </summary>
		public void RFServerWrapperHasVideoPixelBuffer(int clientIndex, bool hasVideoPixelBuffer)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ConnectedDevices == null || ConnectedDevices.Count < 1 || !ConnectedDevices.ContainsKey(clientIndex))
				{
					return;
				}
				
				Device d = ConnectedDevices[clientIndex];
				if (d != null)
				{
					CreateOrUpdateDeviceWindow(d);
				}
			}));
		}
		
		/// <summary>
		/// Invoke blocks the server thread until the on-screen code window has closed. Its Closed
		/// handler, OnScreenWindowInstance_Closed, is attached when the window is created.
		/// </summary>
		public void RFServerWrapperHideOnScreenCode()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				if (OnScreenWindowInstance != null)
				{
					OnScreenWindowInstance.Close();
				}
			}));
		}

		public void RFServerWrapperHideQuickConnect()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				if (QuickConnectWindowInstance != null)
				{
					QuickConnectWindowInstance.Close();
				}
			}));
		}

		/// <summary>
		/// Expires the license in both the registry settings and the license object, in that order,
		/// and closes the import-settings message if it is open.
		/// </summary>
		public void RFServerWrapperInvalidateTrial()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				ReflectorRegistrySettings.ForceExpireLicense();
				ReflectorLicense.ExpireTrial();
				if (ImportSettingsMessageWindow != null)
				{
					ImportSettingsMessageWindow.Close();
				}
			}));
		}

		/// <summary>
		/// Unlike its neighbours, this runs on the calling thread; passing null to ShowErrorMessage
		/// is how the trial window's error text is cleared.
		/// </summary>
		public void RFServerWrapperLicenseClearErrorMessage()
		{
			if (TrialWindowInstance != null)
			{
				TrialWindowInstance.ShowErrorMessage(null);
			}
		}
		
		/// <summary>
		/// The three wrong-key callbacks share one pattern: the message goes into the trial window
		/// when it is open, otherwise into a modal MessageWindow. The modal window is owned by the
		/// main window only while the main window is visible.
		/// </summary>
		public void RFServerWrapperLicenseForWrongOS()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				string message = "The key you entered is for activation on a different operating system.";
				
				if (TrialWindowInstance != null)
				{
					TrialWindowInstance.ShowErrorMessage(message);
				}
				else
				{
					MessageWindow win = new MessageWindow(message);
					if (this.IsVisible == true)
						win.Owner = this;
					win.ShowDialog();
				}
			}));
		}

		public void RFServerWrapperLicenseForWrongProduct()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				string message = "The key you entered is for a different product.";
				
				if (TrialWindowInstance != null)
				{
					TrialWindowInstance.ShowErrorMessage(message);
				}
				else
				{
					MessageWindow win = new MessageWindow(message);
					if (this.IsVisible == true)
						win.Owner = this;
					win.ShowDialog();
				}
			}));
		}

		public void RFServerWrapperLicenseForWrongVersion()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				string message = "The key you entered is for a different version.";
				
				if (TrialWindowInstance != null)
				{
					TrialWindowInstance.ShowErrorMessage(message);
				}
				else
				{
					MessageWindow win = new MessageWindow(message);
					if (this.IsVisible == true)
						win.Owner = this;
					win.ShowDialog();
				}
			}));
		}

		/// <summary>
		/// Connections of the Remote device type are skipped because they are controllers, not
		/// screens to mirror.
		/// </summary>
		public void RFServerWrapperMirroringDidSetClientFrame(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				// UpdateDeviceWithClientInfo is given the Mirroring state. It returns null for a
				// client that is not yet in ConnectedDevices; that case falls through to the
				// prompt check below.
				Device d = UpdateDeviceWithClientInfo(clientConnection, Device.DeviceStates.Mirroring);
				
				 if (d != null)
				{
					// Unknown is upgraded to Mirroring, and any streaming mode already set is left
					// as it is.
					if (d.Client.CurrentlyStreaming == (int)RFServerWrapper.RFServerWrapperCurrentlyStreaming.Unknown)
					{
						d.Client.CurrentlyStreaming = (int)RFServerWrapper.RFServerWrapperCurrentlyStreaming.Mirroring;
					}

					CreateOrUpdateDeviceWindow(d);
				}
				//this device has not shown up yet!
				else if (ConnectedDevicesWaitingOnPrompt.ContainsKey(clientConnection.Index))
				{
					Device tempDevice = ConnectedDevicesWaitingOnPrompt[clientConnection.Index];

					// A device still awaiting the user's approval gets the same
					// Unknown-to-Mirroring update, but no window is created until the prompt is
					// answered.
					if (tempDevice.Client.CurrentlyStreaming == (int)RFServerWrapper.RFServerWrapperCurrentlyStreaming.Unknown)
					{
						tempDevice.Client.CurrentlyStreaming = (int)RFServerWrapper.RFServerWrapperCurrentlyStreaming.Mirroring;
					}
				}
			}));
		}

		/// <summary>
		/// Logs the transition first. Replace removes the enum prefix from the names if ToString
		/// includes it.
		/// </summary>
		public void RFServerWrapperRecorderChangedState(RFServerWrapper.RFServerWrapperRecorderState previousState, RFServerWrapper.RFServerWrapperRecorderState nextState)
		{

			Zaltefen.Logger.P("Recorder " + (IsLiveStreaming ? "(LiveStreaming) " : "") + "changed state: " + previousState.ToString().Replace("RFServerWrapperRecorderState", "") + " --> " + nextState.ToString().Replace("RFServerWrapperRecorderState", ""));
			try
			{
				
				if (nextState == RFServerWrapper.RFServerWrapperRecorderState.Started)
				{
					Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() =>
					{

						// While live streaming, a Started report only ends the stream when no open
						// device window still has IsRecording set. In that case the live-stream
						// state is cleared, the setup window ends the stream, and the record-mode
						// button is re-enabled.
						if (IsLiveStreaming)
						{
							bool isStillRecording = false;
							foreach (DeviceWindow w in DeviceWindow.OpenDeviceWindows.Values)
							{
								if (w.Device.IsRecording)
								{
									isStillRecording = true;
								}
							}
							if (!isStillRecording)
							{
								Zaltefen.Logger.P("Recorder says we're done livestreaming");
								SetIsLiveStreaming(false);
								if (LiveStreamSetupWindowInstance != null)
								{
									
									LiveStreamSetupWindowInstance.EndLiveStream();
									MainWindowInstance.RecordModeButton.IsEnabled = true;
									
								}
							}
						}
						else
						{
							Zaltefen.Logger.V("Setting up recording progress window");
							// The progress window is created once and reused. Its Closed handler,
							// RecordingProgressWindowInstance_Closed, is attached here together
							// with the owner, and the window is then shown, activated and kept on
							// top.
							if (RecordingProgressWindowInstance == null)
							{
								RecordingProgressWindowInstance = new RecordingProgressWindow();
								RecordingProgressWindowInstance.Owner = this;
								RecordingProgressWindowInstance.Closed += RecordingProgressWindowInstance_Closed;

							}

							RecordingProgressWindowInstance.Show();
							RecordingProgressWindowInstance.Activate();
							RecordingProgressWindowInstance.Topmost = true;
						}
					}));
				}
				else if (nextState == RFServerWrapper.RFServerWrapperRecorderState.Stopped)
				{
					// On Stopped the progress window is closed with ForceClose, which is queued
					// rather than awaited.
					Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
					{
						if (RecordingProgressWindowInstance != null)
						{
							RecordingProgressWindowInstance.ForceClose();
						}
					}));
				}
			}
			catch (Exception e)
			{
				Zaltefen.Logger.P("Exception in recording changing state: " + e.Message );
			}
		}

		public void RFServerWrapperRecorderHasAuxiliaryFiles(string[] paths)
		{

			// The null check runs on the server thread before dispatching. Auxiliary files are
			// saved only if a progress window exists at that moment.
			if (RecordingProgressWindowInstance != null)
			{
				Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() =>
				{
					RecordingProgressWindowInstance.SaveAuxiliaryFiles(paths);
				}));
			}

		}

		public void RFServerWrapperRecorderHasFile(string path, string extension)
		{
			Zaltefen.Logger.V("Recording file ready to save");
			// Invoke keeps the server thread waiting until SaveFile returns. If the progress
			// window was already closed, the file is only logged as unsaved.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (RecordingProgressWindowInstance != null)
				{
					RecordingProgressWindowInstance.SaveFile(path, extension);
				}
				else
				{
					Zaltefen.Logger.V("UNABLE TO SAVE: Recording progress window has been closed.");
				}
				
			}));
		}

		/// <summary>
		/// Returns the frame image as raw pixels through the ref parameters. An unknown skin theme
		/// yields null data and all sizes set to zero.
		/// </summary>
		public void RFServerWrapperRecorderNeedsSkinTheme(string skinTheme, ref byte[] data, ref int size, ref int width, ref int height)
		{
			DeviceFrame d = DeviceFrame.GetDeviceFrameFromString(skinTheme);
			
			if (d == null)
			{
				data = null;
				size = 0;
				width = 0;
				height = 0;
				return;
			}

			//Don't delete this line because we need to set the static variables for the encode to get called the first time microsoft does something stupid
			ImageSource imageSource = d.FrameImageSource; 
			
			// The pixels are decoded from the frame's source URI rather than from the ImageSource
			// above.
			BitmapSource bitmapSource = BitmapFrame.Create(d.GetFrameImageSourceUri());	
			
			// Stride is bytes per row. For example, a 400-pixel-wide 32-bit image gives 400 * (32
			// / 8) = 1600 bytes per row; at 300 rows sourceSize = 480000 bytes.
			int stride = bitmapSource.PixelWidth * (bitmapSource.Format.BitsPerPixel / 8);
			int sourceSize = stride * bitmapSource.PixelHeight;
			byte[] ImageDataArray = new byte[sourceSize];
			
			bitmapSource.CopyPixels(ImageDataArray, stride, 0);

			//flip red to blue
			for (int i = 0; i < sourceSize; i += 4)
			{
				byte old = ImageDataArray[i];
				ImageDataArray[i] = ImageDataArray[i + 2];
				ImageDataArray[i + 2] = old;
			}
			
			data = ImageDataArray;
			size = sourceSize;
			width = bitmapSource.PixelWidth;
			height = bitmapSource.PixelHeight;

		}

		/// <summary>
		/// Progress is pushed into the window's progressModel, which the window presumably binds
		/// to. Updates are queued, so several reports can be waiting at once.
		/// </summary>
		public void RFServerWrapperRecorderProgress(UInt64 writtenPackets, UInt64 totalPackets)
		{
			if (RecordingProgressWindowInstance != null)
			{
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
				{
					
					RecordingProgressWindowInstance.progressModel.Written = writtenPackets;
					RecordingProgressWindowInstance.progressModel.Total = totalPackets;

				}));
			}
		}

		/// <summary>
		/// These back-buffer refresh callbacks matter only to the classic renderer; with any other
		/// renderer they return at once without dispatching.
		/// </summary>
		public void RFServerWrapperRefreshMirroringBackBuffer(int clientIndex)
		{
			if (!App.UseClassicRenderer)
			{
				return;
			}

			// Background priority places the refresh below data binding and input work on the UI
			// thread.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				if (DeviceWindow.OpenDeviceWindows == null)
				{
					return;
				}
				DeviceWindow win = DeviceWindow.OpenDeviceWindows[clientIndex];
				if (win != null)
				{
					win.RefreshMirroringBackBuffer();
				}
			}));
		}

		public void RFServerWrapperRefreshVideoBackBuffer(int clientIndex)
		{
			if (!App.UseClassicRenderer)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				if (DeviceWindow.OpenDeviceWindows == null)
				{
					return;
				}
				DeviceWindow win = DeviceWindow.OpenDeviceWindows[clientIndex];
				if (win != null)
				{
					win.RefreshVideoBackBuffer();
				}
			}));
		}
		
		/// <summary>
		/// A remoteId of -1 means the pairing prompt should close. Any other id opens the pairing
		/// window with the name after ConvertSpecialChars.
		/// </summary>
		public void RFServerWrapperRemoteAuthorization(string remoteName, int remoteId)
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				if (remoteId == -1)
				{
					CloseRemotePairingWindow();
				}
				else
				{
					ShowRemotePairingWindow(ZaltefenConversion.ConvertSpecialChars(remoteName), remoteId);
				}
			}));
		}

		/// <summary>
		/// Connects and disconnects both refresh the paired-remote list and the director and
		/// student indicators, in the same order.
		/// </summary>
		public void RFServerWrapperRemoteDidConnect(string remoteName, int remoteIndex)
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				RefreshPairedRemotes();
				RefreshDirectorConnectedIndicator();
				RefreshStudentConnectedIndicator();
			}));
		}

		public void RFServerWrapperRemoteDidDisconnect(int remoteIndex)
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				RefreshPairedRemotes();
				RefreshDirectorConnectedIndicator();
				RefreshStudentConnectedIndicator();
			}));
		}

		/// <summary>
		/// A director can change a device's visibility. The Device is refreshed first so that
		/// ClientIsVisible holds the new value before SetDeviceVisibility applies it.
		/// </summary>
		public void RFServerWrapperRemoteUpdateVisibility(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ServerWrapper.IsDirectorConnected())
				{
					Zaltefen.Logger.P("Remote updated device visibility");
					Device d = UpdateDeviceWithClientInfo(clientConnection);
				
					if (d != null)
					{
						SetDeviceVisibility(d, d.ClientIsVisible, false);
					}
				}
			}));
		}

		public void RFServerWrapperRemoteUpdateEmphasize(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ServerWrapper.IsDirectorConnected())
				{
					Device d = UpdateDeviceWithClientInfo(clientConnection);
				
					if (d != null )
					{
						// Emphasis is a toggle, so it is flipped only when the local flag differs
						// from the connection's. Toggling on every call would undo a repeated
						// update.
						if (d.IsDeviceEmphasized != clientConnection.IsEmphasized)
						{
							ToggleDeviceIsEmphasized(d.ClientIndex, false);
						}
					}
				}
			}));
		}
		
		public void RFServerWrapperRemoteUpdateFrame(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (!ServerWrapper.IsDirectorConnected())
				{
					return;
				}
				Device d = UpdateDeviceWithClientInfo(clientConnection);
				
				// Devices playing local video keep their current frame; only other streams take
				// the frame named by the remote.
				if (d == null || d.ClientCurrentlyStreaming == RFServerWrapper.RFServerWrapperCurrentlyStreaming.LocalVideo)
				{
					return;
				}
				
				SetSelectedDeviceFrame(d, DeviceFrame.GetDeviceFrameFromString(d.ClientDeviceFrameString), false);
			}));
		}

		public void RFServerWrapperRemoteUpdateOrientation(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}
			
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (!ServerWrapper.IsDirectorConnected())
				{
					return;
				}

				Device d = UpdateDeviceWithClientInfo(clientConnection);

				if (d == null || DeviceWindow.OpenDeviceWindows == null || !DeviceWindow.OpenDeviceWindows.ContainsKey(d.ClientIndex))
				{
					return;
				}

				// A forced orientation other than Unknown overrides the reported one and is passed
				// on as forced. For example, a device reporting portrait with forced landscape is
				// shown as landscape with the forced flag set.
				bool forcedOrientationOn = !(d.ClientForcedOrientation == RFServerWrapper.RFServerWrapperDeviceOrientation.Unknown);
				
				var orientation = d.ClientOrientation;
				if (forcedOrientationOn)
				{
					orientation = d.ClientForcedOrientation;

				}
				DeviceWindow.OpenDeviceWindows[d.ClientIndex].SetOrientation(orientation, forcedOrientationOn);
			}));
		}

		public void RFServerWrapperRemoteUpdateScale(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (!ServerWrapper.IsDirectorConnected())
				{
					return;
				}
				Device d = UpdateDeviceWithClientInfo(clientConnection);

				if (d == null || DeviceWindow.OpenDeviceWindows == null || !DeviceWindow.OpenDeviceWindows.ContainsKey(d.ClientIndex))
				{
					return;
				}

				// The client's integer scale mode is cast straight to DeviceScaling.Scalings, so
				// the two numberings must match value for value.
				var scaling = (DeviceScaling.Scalings)d.ClientScaleMode;
				DeviceWindow.OpenDeviceWindows[d.ClientIndex].SetSelectedDeviceScaling(scaling, true);
			}));
		}

		public void RFServerWrapperRemoteUpdateRecording(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (!ServerWrapper.IsDirectorConnected())
				{
					return;
				}
				Device d = UpdateDeviceWithClientInfo(clientConnection);

				if (d == null || DeviceWindow.OpenDeviceWindows == null || !DeviceWindow.OpenDeviceWindows.ContainsKey(d.ClientIndex))
				{
					return;
				}
				
				DeviceWindow.OpenDeviceWindows[d.ClientIndex].SetWantsToBeRecording(clientConnection.WantsToBeRecording);
			}));
		}

		/// <summary>
		/// Lets a director answer the connection prompt for a device still waiting in
		/// ConnectedDevicesWaitingOnPrompt.
		/// </summary>
		public void RFServerWrapperRemoteUpdateStartupVisibility(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (!ServerWrapper.IsDirectorConnected ())
				{
					return;
				}
				Device d = new Device();
				ConnectedDevicesWaitingOnPrompt.TryGetValue(clientConnection.Index, out d);
			
				if (d == null)
				{
					return;
				}

				// Acts only when the local OnConnection setting is Blank and a prompt window is
				// open. Show and Hide startup choices approve the device as shown or hidden; any
				// other value leaves the prompt for the user.
				if (ReflectorSettings.OnConnection == RFServerWrapperDeviceStartupVisibility.Blank && DevicePromptWindowInstance != null)
				{
					switch ((RFServerWrapperDeviceStartupVisibility)clientConnection.ClientDeviceStartupVisibility)
					{
						default:
							break;
						case RFServerWrapperDeviceStartupVisibility.ShowOnScreenThumbnail:
							DevicePromptWindowInstance.SetPromptChoice(d, Device.PromptResults.ApprovedAndShown);
							break;
						case RFServerWrapperDeviceStartupVisibility.HideOnScreenThumbnail:
							DevicePromptWindowInstance.SetPromptChoice(d, Device.PromptResults.ApprovedAndHidden);
							break;
					}
				}
			
			}));
		}

		public void RFServerWrapperRemoteUpdateClientName(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (!ServerWrapper.IsDirectorConnected())
				{
					return;
				}
				Device d = UpdateDeviceWithClientInfo(clientConnection);

				if (d == null || (DeviceWindow.OpenDeviceWindows == null) || (!DeviceWindow.OpenDeviceWindows.ContainsKey(d.ClientIndex)))
				{
					return;
				}

				// Only the window header text changes. The stored Device name comes from
				// UpdateDeviceWithClientInfo above.
				DeviceWindow.OpenDeviceWindows[d.ClientIndex].HeaderDeviceName.Text = clientConnection.Name;
			}));
		}

		public void RFServerWrapperRemoteLayoutUpdate()
		{
			if (!ServerWrapper.IsDirectorConnected())
			{
				return;
			}
		}

		/// <summary>
		/// Classic renderer only. The first frame rendered after a forced-orientation change clears
		/// the window's waiting flag.
		/// </summary>
		public void RFServerWrapperRendererHasRendered(int clientIndex)
		{
			if (!App.UseClassicRenderer)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				if (DeviceWindow.OpenDeviceWindows == null)
				{
					return;
				}
				DeviceWindow win = DeviceWindow.OpenDeviceWindows[clientIndex];
				if (win != null && win.IsWaitingOnNativeForcedOrientation)
				{
					win.IsWaitingOnNativeForcedOrientation = false;
				}
			}));
		}

		/// <summary>
		/// The on-screen code window is a single instance: the first call creates and shows it, and
		/// later calls only replace the code and show it again.
		/// </summary>
		public void RFServerWrapperShowOnScreenCode(string onScreenCode)
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				if (OnScreenWindowInstance == null)
				{
					OnScreenWindowInstance = new OnScreenWindow(onScreenCode);
					if (this.IsVisible)
					{
						OnScreenWindowInstance.Owner = this;
					}
					OnScreenWindowInstance.Closed += OnScreenWindowInstance_Closed;
				}
				else
				{
					OnScreenWindowInstance.SetCode(onScreenCode);
				}
				OnScreenWindowInstance.Show();
			}));
		}

		public void RFServerWrapperShowQuickConnect()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				ShowQuickConnectWindow();
			}));
		}

		public void RFServerWrapperUpdatedNetworkList()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				UpdateQuickConnectCode();
			}));
		}

		/// <summary>
		/// A device that stops video before being approved is removed from both the prompt window
		/// and the waiting dictionary. An approved device has its connection closed, unless it has
		/// switched back to mirroring.
		/// </summary>
		public void RFServerWrapperVideoDidStop(int index)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				if (DevicePromptWindowInstance != null && !ConnectedDevices.ContainsKey(index) && ConnectedDevicesWaitingOnPrompt.ContainsKey(index))
				{
					Device d = new Device();
					ConnectedDevicesWaitingOnPrompt.TryGetValue(index, out d);

					DevicePromptWindowInstance.RemoveDevice(d);
					ConnectedDevicesWaitingOnPrompt.Remove(index);

				}
				else if (ConnectedDevices.ContainsKey(index) && !ConnectedDevicesWaitingOnPrompt.ContainsKey(index))
				{
					Device d = ConnectedDevices[index];
					DeviceWindow dW = null;
					if (DeviceWindow.OpenDeviceWindows.ContainsKey(index))
					{
						dW = DeviceWindow.OpenDeviceWindows[index];
					}
					// Either the device state or the window's streaming state showing Mirroring is
					// enough to keep the connection open, since video can stop while the same
					// client goes on mirroring.
					if (d.DeviceState == Device.DeviceStates.Mirroring || (dW != null && dW.StreamingState == RFServerWrapperCurrentlyStreaming.Mirroring))
					{
						Zaltefen.Logger.V("Video did stop but not closing connection, has switched back to mirrroring");
						return;
					}

					CloseConnection(index);
				}
			}));
		}
		
		/// <summary>
		/// The raw state integer is cast to the AirPlay HTTP video client state and stored on the
		/// Device before the window is updated. The stored state is kept even when no window is
		/// open.
		/// </summary>
		public void RFServerWrapperVideoDidChangeState(int clientIndex, int state)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ConnectedDevices == null || ConnectedDevices.Count < 1 || !ConnectedDevices.ContainsKey(clientIndex))
				{
					return;
				}
				Device d = null;
				bool found = ConnectedDevices.TryGetValue(clientIndex, out d);

				if (found && d != null)
				{
					d.VideoState = (RFServerWrapper.RFServerWrapperAirPlayHTTPVideoClientState)state;

					if (DeviceWindow.OpenDeviceWindows == null)
					{
						return;
					}
					DeviceWindow dW = null;
					bool foundWindow = DeviceWindow.OpenDeviceWindows.TryGetValue(clientIndex, out dW);

					if (foundWindow && dW != null)
					{
						dW.SetVideoState(d.VideoState);
					}
				}
			}));
		}

		public void RFServerWrapperVideoDidSeek(int clientIndex, double position)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ConnectedDevices == null || ConnectedDevices.Count < 1 || !ConnectedDevices.ContainsKey(clientIndex))
				{
					return;
				}
				Device d = null;
				bool found = ConnectedDevices.TryGetValue(clientIndex, out d);

				if (found && d != null)
				{
					if (DeviceWindow.OpenDeviceWindows == null)
					{
						return;
					}
					
					// The position is stored on the Device only if the window map exists. The
					// window is then updated from the stored value.
					d.VideoPosition = position;
					DeviceWindow dW = DeviceWindow.OpenDeviceWindows[clientIndex];
					if (dW != null)
					{
						dW.SetVideoPosition(d.VideoPosition);
					}
				}
			}));
		}
		
		public void RFServerWrapperVideoDidSetClientFrame(RFWinClientConnection clientConnection)
		{
			if (clientConnection.DeviceType == RFServerWrapper.RFServerWrapperDeviceTypes.Remote)
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				Device d = UpdateDeviceWithClientInfo(clientConnection, Device.DeviceStates.StreamingVideo);

				 if (d != null )
				{
					CreateOrUpdateDeviceWindow(d);
				}
			}));
		}

		/// <summary>
		/// Checks that a window exists before dispatching, and checks again with TryGetValue
		/// inside, because the window may close before the queued work runs.
		/// </summary>
		public void RFServerWrapperVideoProgress(int clientIndex, double duration, double position, double audioLoaded, double videoLoaded)
		{
			if (DeviceWindow.OpenDeviceWindows == null || !DeviceWindow.OpenDeviceWindows.ContainsKey(clientIndex))
			{
				return;
			}

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				DeviceWindow win = null;
				bool found = DeviceWindow.OpenDeviceWindows.TryGetValue(clientIndex, out win);

				if (found && win != null)
				{
					win.SetVideoDuration(duration);
					win.SetVideoPosition(position);
				}
			}));
		}

		/// <summary>
		/// The preview bytes are converted to an ImageSource on the UI thread and stored on the
		/// Device. Updates for clients not in ConnectedDevices are dropped.
		/// </summary>
		public void RFServerWrapperHasThumbnailPreview(int clientIndex, byte[] imageData)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (ConnectedDevices == null || ConnectedDevices.Count < 1 || !ConnectedDevices.ContainsKey(clientIndex))
				{
					return;
				}
				Device d = null;
				bool found = ConnectedDevices.TryGetValue(clientIndex, out d);

				if (found && d != null)
				{
					d.PreviewImageSource = ZaltefenConversion.ConvertByteArrayToImageSource(imageData);
				}
			}));
		}
		#endregion

		#region SQLicenseCallback
		/// <summary>
		/// The phone-home result is kept as a registry flag: true after success, false after
		/// failure.
		/// </summary>
		public void SQLicensePhoneHomeDidSucceedCallback()
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				ReflectorRegistrySettings.PhonedHome = true;
			}));
		}
		
		public void SQLicensePhoneHomeDidFailCallback() 
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				ReflectorRegistrySettings.PhonedHome = false;
			}));
		}

		/// <summary>
		/// A blacklisted key expires the license and trial and marks the window as waiting to
		/// continue the trial. The main window is hidden if it is active, or else told not to
		/// appear, and then the trial window is shown.
		/// </summary>
		public void SQLicenseValidateDidSucceedCallback(string key, bool isBlacklisted)
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
			{
				if (isBlacklisted == true)
				{
					ReflectorRegistrySettings.ForceExpireLicense();
					ReflectorLicense.ExpireTrial();
					IsWaitingForContinueTrial = true;
					this.ShowInTaskbar = true;
					if (IsActive)
					{
						Hide();
						HideMenu();
					}
					else
					{
						AbortShowWindow = true;
					}
					ShowTrialWindow(false);
					
				}
				else
				{
					// A valid key is flagged for another blacklist check, and then the license
					// phones home. This window is passed as the callback, so the result comes back
					// through the phone-home handlers above.
					ReflectorRegistrySettings.BLNeedsValidated = true;
					ReflectorLicense phonehome = new ReflectorLicense(); phonehome.PhoneHome(ReflectorRegistrySettings.LicenseKey, this);
				}
			}));
		}

		/// <summary>
		/// A failed validation clears the flag that the success path sets for a valid key.
		/// </summary>
		public void SQLicenseValidateDidFailCallback()
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				ReflectorRegistrySettings.BLNeedsValidated = false;
			}));
		}
		#endregion


	}
}
