/*
 * Wraps a native screen-receiving server engine for managed callers, holding raw pointers to the
 * engine's server, one of two render managers, and its camera, microphone and display capture
 * objects. Setup must run first: it builds the client list, pins this object behind a GCHandle
 * whose pointer is the context for every native callback, creates the server in a per-product data
 * folder, and registers the Module1 callbacks. Most other methods pass the server pointer straight
 * to one native call. Managed strings are copied to ANSI HGlobal memory, often wrapped as engine
 * strings, and released after the call. Each Renderer method branches on useClassicRenderer to
 * pick one render manager. The #define DEBUG here keeps the Debug.WriteLine tracing compiled in.
 */
#define DEBUG
using Zaltefen;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using QRCoder;
using static Module1;

namespace RFServerWrapper {
	public partial class RFServerWrapper {
		/// <summary>
		/// Receiver for wrapper events, set through SetNativeCallback; ToggleDisplayCapture calls
		/// it directly, so it has to be set before that call.
		/// </summary>
		private IRFServerWrapperCallback callback;
		/// <summary>
		/// Null until Setup creates it; GetClientWithIndex treats null the same as a list with no
		/// match.
		/// </summary>
		public List<RFWinClientConnection> clients;
		/// <summary>
		/// Created only when Setup is called with useClassicRenderer true; otherwise it stays null
		/// and renderManager is used instead.
		/// </summary>
		public unsafe _RFD3DRenderManager* classicRenderManager;
		public unsafe _RFWindowsCameraCapture* cameraCaptureMethod;
		/// <summary>
		/// Holds at most one frame string per client index; AddFrameToFrameDictionary replaces an
		/// existing entry rather than adding a second.
		/// </summary>
		public readonly Dictionary<Int32, String> clientFrameDictionary;
		public String broadcastName;
		public Boolean usingSystemName;
		public String broadcastPassword;
		public Boolean DisplayCaptureEnabled;
		public Boolean enableDecodedFrameLogging;
		/// <summary>
		/// Created only when Setup picks the non-classic path; its methods are reached through the
		/// vptr function table, with the manager itself passed as the first argument.
		/// </summary>
		public unsafe RFDX11RenderManager* renderManager;
		/// <summary>
		/// Null before Setup and after NativeDestroy. Only GetQuickConnectCode and
		/// UpdateRemoteDisplayQuickConnectCode test it before use; every other method hands it to
		/// the native call as it is.
		/// </summary>
		public unsafe _RFServer* server;
		public unsafe _RFWindowsMicrophoneCapture* microphoneRecorder;

		/// <summary>
		/// Only SetPRD writes this, setting it to true.
		/// </summary>
		private Boolean prd;
		/// <summary>
		/// Allocated in Setup; its IntPtr value is the context pointer given to the server, the
		/// classic render manager and both capture objects.
		/// </summary>
		private GCHandle voidContextHandle;
		/// <summary>
		/// Chooses which of classicRenderManager and renderManager each Renderer method uses, so it
		/// must match the manager that Setup actually created.
		/// </summary>
		public Boolean useClassicRenderer;
		/// <summary>
		/// Created by Setup and attached to or detached from the server by ToggleDisplayCapture.
		/// </summary>
		private unsafe _RFLocalDisplayConnection* displayCapture;
		private unsafe _APVideoWindowsCapture* videoCapture;
		public unsafe void BeginTransaction() {
			RFServerBeginTransaction(server);
		}
		public unsafe void BringToFront() {
			RFServerBringToFront(server);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean ClassHubGetHideIntroWindow() {
			return RFServerClassHubGetHideIntroWindow(server);
		}
		public unsafe void ClassHubSetHideIntroWindow([MarshalAs(UnmanagedType.I1)] Boolean hide) {
			RFServerClassHubSetHideIntroWindow(server, hide);
		}
		public unsafe void DenyRemotePairing(Int32 remoteId) {
			RFServerDenyRemotePairing(server, remoteId);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean DoesClientHaveMirroringConnection(Int32 clientIndex) {
			return RFServerDoesClientHaveMirroringConnection(server, clientIndex);
		}
		public unsafe void EndTransaction() {
			RFServerEndTransaction(server);
		}
		public unsafe Int32 GetActiveConnections() {
			return RFServerGetActiveConnections(server);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean GetClientEmphasized(Int32 clientIndex) {
			// The native call returns an integer, and only exactly 1 counts as emphasized; any
			// other value gives false.
			return RFServerIsClientEmphasized(server, clientIndex) == 1;
		}
		/// <summary>
		/// Linear search of the managed list. It returns the first client whose Index matches, so
		/// with duplicate indexes the earlier entry wins. It returns null when the list is null or
		/// nothing matches.
		/// </summary>
		public RFWinClientConnection GetClientWithIndex(Int32 clientIndex) {
			RFWinClientConnection found = null;
			if (clients == null)
				return found;
			foreach(RFWinClientConnection client in clients) {
				if (client.Index == clientIndex) {
					found = client;
					break;
				}
			}

			return found;
		}
		/// <summary>
		/// Gives the degrees to add to a client's Rotation so the picture shows in its forced
		/// orientation. The table is read from clientConnection.ForcedOrientation, which
		/// SetClientForcedOrientation stores before calling here, and from the current Orientation.
		/// The debug lines name 1 left, 2 right, 3 bottom and 4 top. Equal current and forced
		/// values, or any value outside 1 to 4, fall through to 0.
		/// </summary>
		public Int32 GetCompensationWithClientAndForcedOrientation(RFWinClientConnection clientConnection, RFServerWrapperDeviceOrientation forcedOrientation) {
			Debug.WriteLine("GetCompensationWithClientAndForcedOrientation");
			Int32 compensation = 0;
			// A forced orientation of 0 means none is forced, so the compensation stays 0.
			if (clientConnection.ForcedOrientation != 0) {
				Int32 currentOrientation = clientConnection.Orientation;
				// Example: current orientation 1 (left) with forced orientation 3 gives 270, while
				// current 3 with forced 1 gives 90. An Orientation of 0 or above 4 matches no case
				// and keeps 0.
				switch(currentOrientation) {
					case 1:
						Debug.WriteLine("\tcurrent orientation: left");
						switch(clientConnection.ForcedOrientation) {
							case 2:
								compensation = 180;
								break;
							case 3:
								compensation = 270;
								break;
							case 4:
								compensation = 90;
								break;
							default:
								compensation = 0;
								break;
						}
						break;
					case 2:
						Debug.WriteLine("\tcurrent orientation: right");
						switch(clientConnection.ForcedOrientation) {
							case 1:
								compensation = 180;
								break;
							case 3:
								compensation = 90;
								break;
							case 4:
								compensation = 270;
								break;
							default:
								compensation = 0;
								break;
						}
						break;
					case 3:
						Debug.WriteLine("\tcurrent orientation: bottom");
						switch(clientConnection.ForcedOrientation) {
							case 1:
								compensation = 90;
								break;
							case 2:
								compensation = 270;
								break;
							case 4:
								compensation = 180;
								break;
							default:
								compensation = 0;
								break;
						}
						break;
					case 4:
						Debug.WriteLine("\tcurrent orientation: top");
						switch(clientConnection.ForcedOrientation) {
							case 1:
								compensation = 270;
								break;
							case 2:
								compensation = 90;
								break;
							case 3:
								compensation = 180;
								break;
							default:
								compensation = 0;
								break;
						}
						break;
				}
			}

			return compensation;
		}
		public unsafe List<RFWinClientConnection> GetDevices() {
			List<RFWinClientConnection> ret = new List<RFWinClientConnection>();
			RFServerGetDevices(server);
			return ret;
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean GetIsActive() {
			return RFServerIsActive(server);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean GetIsMiracastSupported() {
			return RFServerIsMiracastSupported(server);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean GetIsRunning() {
			return RFServerIsRunning(server);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean GetIsPlayingVideo() {
			return RFServerIsPlayingVideo(server);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean GetIsPlayingVideoForClient(Int32 clientIndex) {
			return RFServerIsPlayingVideoForClient(server, clientIndex);
		}
		public unsafe Int32 GetMaxConnections() {
			return RFServerGetMaxConnections(server);
		}
		public IRFServerWrapperCallback GetNativeCallback() {
			return callback;
		}
		public unsafe RFServerWrapperOptimizeMode GetOptimizeMode() {
			return (RFServerWrapperOptimizeMode)RFServerGetOptimizeMode(server);
		}
		/// <summary>
		/// Returns an empty string when there is no server. Otherwise it takes the broadcast IP's C
		/// string form, encodes it with APRFBase30EncodeIP into a new C string, copies that into a
		/// managed string and frees the encoded buffer.
		/// </summary>
		public unsafe String GetQuickConnectCode() {
			if (server == null)
				return "";

			SByte* hostCStr = SQStringCString(RFServerGetBroadcastIP(server));
			SByte* quickConnect = APRFBase30EncodeIP(hostCStr);
			// The managed copy is made before free, because the String constructor reads the bytes
			// up to the null terminator.
			String ret = new String(quickConnect);
			free(quickConnect);
			return ret;
		}
		/// <summary>
		/// The key is turned into an engine string and the engine's answer is turned back into a
		/// managed string. useSecure is passed through to choose the store.
		/// </summary>
		public unsafe String GetValueFromSQKVStore(String key, [MarshalAs(UnmanagedType.I1)] Boolean useSecure) {
			var encodedKey = CreateSqStringFromManaged(key);
			return ConvertSqStringToManaged(RFServerGetValueFromKVStoreAsString(server, encodedKey, useSecure));
		}
		/// <summary>
		/// Only clears the managed pointer and makes no native call. After this the two server null
		/// checks in this class skip their native calls.
		/// </summary>
		public unsafe void NativeDestroy() {
			this.server = null;
		}
		/// <summary>
		/// The password is optional and is passed as a null C string when absent. Both HGlobal
		/// copies are freed once the run returns.
		/// </summary>
		public unsafe void NativeRun(String bonjour, String password, RFServerWrapperOptimizeMode optimizeFor) {
			// Frame logging is switched off on every run, and the name and password are stored so
			// later calls such as RestartBroadcast can reuse them.
			enableDecodedFrameLogging = false;
			broadcastName = bonjour;
			broadcastPassword = password;
			IntPtr cPassword = default(IntPtr);
			SByte* passwordCString = null;
			// With no password, passwordCString stays null, and no HGlobal buffer is allocated or
			// freed for it.
			if (password != null) {
				cPassword = Marshal.StringToHGlobalAnsi(password);
				passwordCString = (SByte*)cPassword.ToPointer();
			}

			IntPtr cBroadcastName = Marshal.StringToHGlobalAnsi(bonjour);
			SByte* bonjourCString = (SByte*)cBroadcastName.ToPointer();
			// The native call reads both C strings during the call, so the buffers can only be
			// freed after it returns.
			RFServerRun(server, bonjourCString, passwordCString, 32, 0, (Int32)optimizeFor);
			if (password != null) {
				Marshal.FreeHGlobal(cPassword);
			}
			Marshal.FreeHGlobal(cBroadcastName);
		}
		/// <summary>
		/// Stores the name and password, turns both into engine strings through temporary HGlobal
		/// copies, starts the server with them and releases both engine strings once RFServerStart
		/// returns.
		/// </summary>
		public unsafe void NativeStart(String bonjour, String password) {
			Debug.WriteLine("Native start");
			Logger.P("Native start");
			broadcastName = bonjour;
			broadcastPassword = password;
			IntPtr cPassword = Marshal.StringToHGlobalAnsi(password);
			void* passwordPtr = cPassword.ToPointer();

			IntPtr cBroadcastName = Marshal.StringToHGlobalAnsi(bonjour);
			_SQString* broadcastNameStr = SQStringWithCString((SByte*)cBroadcastName.ToPointer(), 0u);
			_SQString* broadcastPass = SQStringWithCString((SByte*)passwordPtr, 0u);
			Marshal.FreeHGlobal(cPassword);
			Marshal.FreeHGlobal(cBroadcastName);
			RFServerStart(server, broadcastNameStr, broadcastPass);
			// Both engine strings are released after the start call, because the server has
			// already received them.
			SQObjectRelease(broadcastNameStr);
			SQObjectRelease(broadcastPass);
		}
		public unsafe void NativeStop() {
			Debug.WriteLine("Native stop");
			Logger.P("Native stop");

			RFServerStop(server);
		}
		/// <summary>
		/// The managed flag goes to the engine as a byte, 1 for true and 0 for false.
		/// </summary>
		public unsafe void NativeSetPrd([MarshalAs(UnmanagedType.I1)] Boolean prd, UInt64 value) {
			RFServerSetPRD(server, (Byte)(prd ? 1 : 0), value);
		}
		public unsafe void NativeTrip() {
			RFServerTrip(server);
		}
		public unsafe void PauseVideo() {
			RFServerPauseVideo(server);
		}
		public unsafe void PauseVideoForClient(Int32 clientIndex) {
			RFServerPauseVideoForClient(server, clientIndex);
		}
		public unsafe void PlayVideo() {
			RFServerPlayVideo(server);
		}
		public unsafe void PlayVideoForClient(Int32 clientIndex) {
			RFServerPlayVideoForClient(server, clientIndex);
		}
		public unsafe void RemoveAllConnections() {
			RFServerRemoveAllConnections(server);
		}
		public unsafe void RemoveAllConnectionsForClient(Int32 clientIndex) {
			RFServerRemoveAllConnectionsForClient(server, clientIndex);
		}
		/// <summary>
		/// Re-sends the stored broadcastName through SetBroadcastName, which also sends the current
		/// usingSystemName flag again.
		/// </summary>
		public void RestartBroadcast() {
			Logger.P("Restart broadcast");
			SetBroadcastName(broadcastName);
		}
		public unsafe void SeekVideo(Double time) {
			RFServerSeekVideo(server, time);
		}
		public unsafe void SeekVideoForClient(Double time, Int32 clientIndex) {
			RFServerSeekVideoForClient(server, time, clientIndex);
		}
		/// <summary>
		/// The engine gets the frame first. The managed client's DeviceFrameString is only updated
		/// when a client with that index is in the list, but the native call is made either way.
		/// </summary>
		public unsafe void SendClientFrameSelected(String clientFrame, Int32 clientIndex) {
			IntPtr cFrame = Marshal.StringToHGlobalAnsi(clientFrame);
			_SQString* frame = SQStringWithCString((SByte*)cFrame.ToPointer(), 0u);

			RFServerSetClientDeviceFrame(server, clientIndex, frame);
			SQObjectRelease(frame);
			Marshal.FreeHGlobal(cFrame);

			RFWinClientConnection client = GetClientWithIndex(clientIndex);
			if (client != null)
				client.DeviceFrameString = clientFrame;
		}

		public unsafe void SendRemotePairCode(String remoteCode, Int32 remoteId) {
			IntPtr cCode = Marshal.StringToHGlobalAnsi(remoteCode);
			_SQString* code = SQStringWithCString((SByte*)cCode.ToPointer(), 0u);
			RFServerSendRemotePairCode(server, remoteId, code);
			SQObjectRelease(code);
			Marshal.FreeHGlobal(cCode);
		}
		public unsafe void SendToBack() {
			RFServerSendToBack(server);
		}
		public unsafe void SetBaseAudioPort(Int32 port) {
			RFServerSetBaseAudioPort(server, port);
		}
		/// <summary>
		/// Stores the name. The usingSystemName flag is sent before the name on every call, so a
		/// changed flag takes effect together with the new name.
		/// </summary>
		public unsafe void SetBroadcastName(String name) {
			broadcastName = name;
			IntPtr cName = Marshal.StringToHGlobalAnsi(name);
			SByte* cNameCString = (SByte*)cName.ToPointer();
			RFServerSetUsingSystemName(server, usingSystemName);
			_SQString* nameStr = SQStringWithCString(cNameCString, 0u);
			RFServerSetName(server, nameStr);
			SQObjectRelease(nameStr);
			Marshal.FreeHGlobal(cName);
		}
		/// <summary>
		/// A null device clears the webcam.
		/// </summary>
		public unsafe void SetCameraCaptureDevice(RFWinWebcamDevice device) {
			// StringToHGlobalAnsi returns IntPtr.Zero for null, so a null device sends two null C
			// strings, and FreeHGlobal of IntPtr.Zero does nothing.
			IntPtr cName = Marshal.StringToHGlobalAnsi(device == null ? null : device.Name);
			SByte* cNameCString = (SByte*)cName.ToPointer();
			IntPtr cId = Marshal.StringToHGlobalAnsi(device == null ? null : device.Id);
			SByte* cIdCString = (SByte*)cId.ToPointer();
			RFWindowsCameraCaptureSetDevice(cameraCaptureMethod, cIdCString, cNameCString);
			Marshal.FreeHGlobal(cId);
			Marshal.FreeHGlobal(cName);
		}
		public unsafe void SetClientVisibility(Int32 clientIndex, [MarshalAs(UnmanagedType.I1)] Boolean isVisible) {
			RFServerSetClientVisibility(server, clientIndex, isVisible);
		}
		public unsafe void SetClientEmphasized(Int32 clientIndex, [MarshalAs(UnmanagedType.I1)] Boolean emphasize) {
			RFServerSetClientEmphasized(server, clientIndex, emphasize ? 1 : 0);
		}
		/// <summary>
		/// Returns true only when the client exists and its value actually changed, so callers can
		/// react to changes alone. An unknown index or the same value gives false and changes
		/// nothing.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public Boolean SetClientCurrentlyStreaming(Int32 clientIndex, Int32 currentlyStreaming) {
			RFWinClientConnection client = GetClientWithIndex(clientIndex);
			if (client == null)
				return false;
			if (client.CurrentlyStreaming == currentlyStreaming)
				return false;
			client.CurrentlyStreaming = currentlyStreaming;
			return true;
		}
		/// <summary>
		/// Stores the forced orientation on the client and sends it to the engine. It then computes
		/// the rotation to draw with and creates a mirroring or video renderer for the client at
		/// that rotation, using whichever render manager is active.
		/// </summary>
		public unsafe void SetClientForcedOrientation(RFWinClientConnection clientConnection, RFServerWrapperDeviceOrientation forcedOrientation, RFServerWrapperCurrentlyStreaming currentlyStreaming) {
			Debug.WriteLine("SetClientForcedOrientation " + forcedOrientation);
			clientConnection.ForcedOrientation = (Int32)forcedOrientation;
			RFServerSetClientForcedOrientation(server, clientConnection.Index, clientConnection.ForcedOrientation);
			Debug.WriteLine("\tcurrent rotation: " + clientConnection.Rotation);
			// Without a forced orientation the client's own Rotation is used unchanged.
			Int32 rotation = clientConnection.Rotation;
			if (clientConnection.ForcedOrientation != 0) {
				Int32 compensation = GetCompensationWithClientAndForcedOrientation(clientConnection, forcedOrientation);
				Debug.WriteLine("\tcompenstation: " + compensation);
				// Example: Rotation 180 with a compensation of 270 gives 450, which the next step
				// wraps to 90.
				clientConnection.ForcedRotation = clientConnection.Rotation + compensation;
				// One subtraction brings the sum back below 360 for the sums worked above: 450
				// becomes 90.
				if (clientConnection.ForcedRotation >= 360) {
					clientConnection.ForcedRotation -= 360;
				}
				rotation = clientConnection.ForcedRotation;
			}
			
			HWND__* mirroringRenderHwnd, videoRenderHwnd;
			// Any value other than mirroring takes the video branch.
			if (currentlyStreaming == RFServerWrapperCurrentlyStreaming.RFServerWrapperCurrentlyStreamingMirroring) {
				// On the classic path the manager is told to alert when this client's renderer has
				// rendered. The created renderer's window handle is then kept on the client as
				// MirroringHwnd.
				if (useClassicRenderer) {
					RFD3DRenderManagerSetAlertWhenMirroringRendererRendered(classicRenderManager, clientConnection.Index);
					Debug.WriteLine("\tsending to mirroring renderer: "
							 + "width = " + clientConnection.Width + ", "
							 + "height = " + clientConnection.Height + ", "
							 + "xInset = " + clientConnection.XInset + ", "
							 + "yInset = " + clientConnection.YInset + ", "
							 + "rotation = " + rotation);
					mirroringRenderHwnd = RFD3D9RendererGetHwnd(RFD3DRenderManagerCreateMirroringRenderer(classicRenderManager, clientConnection.Width, clientConnection.Height, clientConnection.XInset, clientConnection.YInset, rotation, clientConnection.Index));
					clientConnection.MirroringHwnd = mirroringRenderHwnd;
				} else {
					// On this path no window handle is read back, and the returned status is not
					// checked.
					renderManager->vptr.createMirroringRenderer(renderManager, clientConnection.Index, (UInt32)clientConnection.Width, (UInt32)clientConnection.Height, (UInt32)clientConnection.XInset, (UInt32)clientConnection.YInset, (UInt32)rotation);
				}
			} else { //  Assume Video.
				if (useClassicRenderer) {
					RFD3DRenderManagerSetAlertWhenVideoRendererRendered(classicRenderManager, clientConnection.Index);
					Debug.WriteLine("\tsending to video renderer: "
						 + "width = " + clientConnection.Width + ", "
						 + "height = " + clientConnection.Height + ", "
						 + "rotation = " + rotation);
					videoRenderHwnd = RFD3D9RendererGetHwnd(RFD3DRenderManagerCreateVideoRenderer(classicRenderManager, clientConnection.Width, clientConnection.Height, rotation, clientConnection.Index));
					clientConnection.VideoHwnd = videoRenderHwnd;
				} else
				{
					// The video renderer takes no insets.
					renderManager->vptr.createVideoRenderer(renderManager, clientConnection.Index, (UInt32)clientConnection.Width, (UInt32)clientConnection.Height, 0, 0, (UInt32)rotation);
				}
			}
		}
		
		/// <summary>
		/// Same change-only pattern as SetClientCurrentlyStreaming: true only when the client
		/// exists and the flag really flips.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public Boolean SetClientHasMirroringPixelBuffer(Int32 clientIndex, [MarshalAs(UnmanagedType.I1)] Boolean hasMirroringPixelBuffer) {
			RFWinClientConnection client = GetClientWithIndex(clientIndex);
			if (client == null)
				return false;
			if (client.MirroringHasPixelBuffer == hasMirroringPixelBuffer)
				return false;
			client.MirroringHasPixelBuffer = hasMirroringPixelBuffer;
			return true;
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public Boolean SetClientHasVideoPixelBuffer(Int32 clientIndex, [MarshalAs(UnmanagedType.I1)] Boolean hasVideoPixelBuffer) {
			RFWinClientConnection client = GetClientWithIndex(clientIndex);
			if (client == null)
				return false;
			if (client.VideoHasPixelBuffer == hasVideoPixelBuffer)
				return false;
			client.VideoHasPixelBuffer = hasVideoPixelBuffer;
			return true;
		}
		/// <summary>
		/// The wrapper enum is cast by value to the native enum, so both must use the same numbers.
		/// </summary>
		public unsafe void SetDeviceStartupVisibility(Int32 clientIndex, RFServerWrapperDeviceStartupVisibility visibility) {
			RFServerSetClientStartupVisibility(server, clientIndex, (_RFDeviceStartupVisibility)visibility);
		}
		public void SetEnableDecodedFrameLogging([MarshalAs(UnmanagedType.I1)] Boolean enable) {
			Debug.WriteLine("SetEnableDecodedFrameLogging");
			enableDecodedFrameLogging = enable;
		}
		public unsafe void SetMaxClients(Int32 maxClients) {
			RFServerSetMaxClients(server, maxClients);
		}
		public void SetNativeCallback(IRFServerWrapperCallback callback) {
			this.callback = callback;
		}
		public unsafe void SetPassword(String password) {
			broadcastPassword = password;
			IntPtr cPassword = Marshal.StringToHGlobalAnsi(password);
			SByte* cPasswordCString = (SByte*)cPassword.ToPointer();
			_SQString* passwordStr = SQStringWithCString(cPasswordCString, 0u);
			RFServerSetPassword(server, passwordStr);
			SQObjectRelease(passwordStr);
			Marshal.FreeHGlobal(cPassword);
		}
		/// <summary>
		/// Turns the on-screen watermark off on whichever render manager is active and clears the
		/// recording watermark with a null image and zero sizes, the same call
		/// DisableRecordingWatermarking makes.
		/// </summary>
		public unsafe void SetPRD() {
			this.prd = true;
			if (useClassicRenderer) {
				RFD3DRenderManagerSetShowWatermark(classicRenderManager, false);
			} else {
				this.renderManager->vptr.setShowWatermark(renderManager, false);
			}
			RFServerRecordingSetWatermark(server, null, 0, 0);
		}
		public unsafe void SetRoundRobin([MarshalAs(UnmanagedType.I1)] Boolean enable) {
			RFServerSetRoundRobin(server, enable);
		}
		public unsafe void SetUseExternalVideoPlayer([MarshalAs(UnmanagedType.I1)] Boolean enable) {
			RFServerSetUseExternalVideoPlayer(server, enable);
		}
		/// <summary>
		/// Key and value become engine strings. useSecure picks the store, and deferPersist is
		/// passed to the engine unchanged.
		/// </summary>
		public unsafe void SetValueInKVStore(String key, String value, [MarshalAs(UnmanagedType.I1)] Boolean useSecure, [MarshalAs(UnmanagedType.I1)] Boolean deferPersist) {
			var encodedKey = CreateSqStringFromManaged(key);
			var encodedValue = CreateSqStringFromManaged(value);
			RFServerStoreValueInKVStore(server, encodedKey, encodedValue, useSecure, deferPersist);
		}
		public unsafe void SetVideoPlaybackMode(RFServerWrapperVideoPlaybackMode mode) {
			RFServerSetVideoPlaybackMode(server, (_RFServerVideoPlaybackMode)mode);
		}
		public unsafe void SetVoiceOverVolume(Double volume) {
			RFWindowsMicrophoneCaptureSetVolume(microphoneRecorder, volume);
		}
		/// <summary>
		/// Selects the microphone by id and then adds the microphone's local connection to the
		/// server as its local audio client. StopRecordingVoiceOver removes it again.
		/// </summary>
		public unsafe void StartRecordingVoiceOver(String id) {
			IntPtr cId = Marshal.StringToHGlobalAnsi(id);
			_SQString* cIdStr = SQStringWithCString((SByte*)cId.ToPointer(), 0u);
			RFWindowsMicrophoneCaptureSetSelectedDevice(microphoneRecorder, cIdStr);
			SQObjectRelease(cIdStr);
			Marshal.FreeHGlobal(cId);
			// The device is chosen before the connection is handed to the server, so the audio
			// client starts on the requested microphone.
			RFServerAddLocalAudioClient(server, RFWindowsMicrophoneCaptureGetLocalConnection(microphoneRecorder));
		}
		public unsafe void StopRecordingVoiceOver() {
			RFServerRemoveLocalAudioClient(server);
		}
		/// <summary>
		/// True attaches the camera capture's local connection as the server's local camera client,
		/// and false removes it.
		/// </summary>
		public unsafe void ToggleCameraRecording([MarshalAs(UnmanagedType.I1)] Boolean enable) {
			if (enable)
				RFServerAddLocalCameraClient(server, RFWindowsCameraCaptureGetLocalConnection(cameraCaptureMethod));
			else
				RFServerRemoveLocalCameraClient(server);
		}
		public unsafe void UpdateRemoteDisplayQuickConnectCode(String quickConnectCode) {
			IntPtr cQuickConnectCode = Marshal.StringToHGlobalAnsi(quickConnectCode);
			_SQString* quickConnectCodeStr = SQStringWithCString((SByte*)cQuickConnectCode.ToPointer(), 0u);
			// Nothing is sent while no native server exists.
			if (server != null)
				RFServerSetRemoteDisplayQuickConnectCode(server, quickConnectCodeStr);
			// The engine string and its HGlobal copy are released whether or not the server
			// received them.
			SQObjectRelease(quickConnectCodeStr);
			Marshal.FreeHGlobal(cQuickConnectCode);
		}
		public unsafe void DisableRecordingWatermarking() {
			RFServerRecordingSetWatermark(server, null, 0, 0);
		}
		/// <summary>
		/// Records with empty strings for encoding type, stream endpoint and stream name.
		/// </summary>
		public void StartRecordingClient(Int32 clientIndex, [MarshalAs(UnmanagedType.I1)] Boolean shouldShowFrame) {
			StartRecordingClientWithUserInfo(clientIndex, shouldShowFrame, "", "", "");
		}
		public unsafe void StopRecordingClient(Int32 clientIndex) {
			RFServerRecordingStopClient(server, true, true, clientIndex);
		}
		public unsafe void UnpairRemote(Int32 remoteId) {
			RFServerUnpairDevice(server, remoteId);
		}
		public unsafe void SetRecordingBackgroundColor(Int32 r, Int32 g, Int32 b) {
			RFServerRecordingSetBackgroundColor(server, r, g, b);
		}
		public unsafe UInt32 validDeviceTypesForClient(Int32 clientIndex) {
			return (UInt32)RFServerGetValidDeviceTypes(server, clientIndex);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean IsDirectorConnected() {
			return RFServerHasDirectorConnection(server);
		}
		public unsafe Int32 NumberOfStudentsConnected() {
			return RFServerUpdateStudentDevicesCount(server);
		}
		/// <summary>
		/// Returns null when the engine has no director name. Otherwise the wide characters are
		/// copied into a temporary malloc buffer, then into a managed string.
		/// </summary>
		public unsafe String GetConnectedDirectorName() {
			_SQString* name = RFServerGetConnectedDirectorName(server);
			String directorName = null;
			if (name != null) {
				// The buffer is sized at four bytes per character of the native string and two more
				// for the terminator, and the copy is told that room in wide characters.
				Char* str = (Char*)malloc((UInt32)(SQStringGetLength(name) * 4 + 2));
				SQStringToWChar(name, str, (Int32)(SQStringGetLength(name) * 2 + 1));
				// The String constructor reads up to the null terminator, so the copy is made
				// before the buffer is freed.
				directorName = new String(str);
				free(str);
			}

			return directorName;
		}
		/// <summary>
		/// Returns an empty list when the engine gives no dictionary. Each value is wrapped as an
		/// RFRemoteDevice, while the keys are only used to find the values.
		/// </summary>
		public unsafe List<RFRemoteDevice> GetPairedRemotesList() {
			List<RFRemoteDevice> list = new List<RFRemoteDevice>();
			_SQDictionary* d = RFServerGetPairedRemotes(server);
			if (d != null) {
				Int32 count = (Int32)SQDictionaryCount(d);
				for (Int32 i = 0; i < count; i++) {
					void* key = SQDictionaryKeyAtIndex(d, (UInt32)i);
					// Each value in the paired-remotes dictionary is read as a dictionary of its
					// own.
					RFRemoteDevice device = new RFRemoteDevice((_SQDictionary*)SQDictionaryObjectForKey(d, key));
					list.Add(device);
				}
			}

			return list;
		}
		/// <summary>
		/// Keeps one frame per client index: a new index is added, and an existing one is removed
		/// and added again with the new frame.
		/// </summary>
		public void AddFrameToFrameDictionary(Int32 clientIndex, String frame) {
			if (!clientFrameDictionary.ContainsKey(clientIndex)) {
				clientFrameDictionary.Add(clientIndex, frame);
			} else {
				clientFrameDictionary.Remove(clientIndex);
				clientFrameDictionary.Add(clientIndex, frame);
			}
		}

		/// <summary>
		/// The classic manager needs two calls, one for the mirroring renderer and one for the
		/// video renderer, while the other manager drops both through one destroyRenderer call.
		/// </summary>
		public unsafe void RendererDestroy(Int32 clientIndex) {
			if (useClassicRenderer) {
				RFD3DRenderManagerDestroyMirroringRenderer(classicRenderManager, clientIndex);
				RFD3DRenderManagerDestroyVideoRenderer(classicRenderManager, clientIndex);
			} else {
				renderManager->vptr.destroyRenderer(renderManager, clientIndex);
			}
		}

		/// <summary>
		/// Only the non-classic manager can dump its DirectX 11 data; with the classic renderer
		/// this does nothing.
		/// </summary>
		public unsafe void RendererDumpDirectX() {
			if (!useClassicRenderer) {
				renderManager->vptr.dumpDirectX11Data(renderManager);
			}
		}

		/// <summary>
		/// Locking and unlocking exist only on the classic manager; with the other manager both
		/// calls do nothing.
		/// </summary>
		public unsafe void RendererLock(RFWinClientConnection clientConnection) {
			if (useClassicRenderer) {
				RFD3DRenderManagerLockRenderer(classicRenderManager, clientConnection.Index);
			}
		}
		/// <summary>
		/// The classic manager has no separate rebuild, so this uses the same UpdateRenderer call
		/// as RendererUpdate and RendererVideoForceRebuild.
		/// </summary>
		public unsafe void RendererMirroringForceRebuild(Int32 clientIndex) {
			if (useClassicRenderer) {
				RFD3DRenderManagerUpdateRenderer(classicRenderManager, clientIndex);
			} else {
				renderManager->vptr.forceRebuildMirroringRenderer(renderManager, clientIndex);
			}
		}
		/// <summary>
		/// Only the classic manager tracks a dirty back buffer; there, exactly 1 means dirty. With
		/// the other manager this is always false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererMirroringGetBackBufferDirty(RFWinClientConnection clientConnection) {
			if (useClassicRenderer) {
				return RFD3DRenderManagerGetMirroringBackBufferDirty(classicRenderManager, clientConnection.Index) == 1;
			}
			return false;
		}
		/// <summary>
		/// Only the non-classic manager renders on request. A non-negative status counts as
		/// success, and with the classic renderer the result is always false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererMirroringRender(Int32 clientIndex) {
			if (!useClassicRenderer) {
				return renderManager->vptr.renderMirroringRenderer(renderManager, clientIndex) >= 0;
			}
			return false;
		}
		public unsafe void RendererMirroringRequestRender(RFWinClientConnection clientConnection) {
			if (useClassicRenderer) {
				RFD3DRenderManagerRequestMirroringRender(classicRenderManager, clientConnection.Index);
			}
		}
		/// <summary>
		/// The classic path creates the renderer without a status to check, so it always returns
		/// true. The other path returns false only for a negative status.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererMirroringSetDimensions(Int32 clientIndex, Int32 width, Int32 height, Int32 xInset, Int32 yInset, Int32 rotation) {
			if (useClassicRenderer) {
				// The returned renderer is not kept, unlike SetClientForcedOrientation, which
				// stores its window handle.
				RFD3DRenderManagerCreateMirroringRenderer(classicRenderManager, width, height, xInset, yInset, rotation, clientIndex);
			} else { 
				if (renderManager->vptr.createMirroringRenderer(renderManager, clientIndex, (UInt32)width, (UInt32)height, (UInt32)xInset, (UInt32)yInset, (UInt32)rotation) < 0) {
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Window sizes can only be updated on the non-classic manager; with the classic one this
		/// returns false without a call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererMirroringSetWindowSize(Int32 clientIndex, Int32 width, Int32 height) {
			if (!useClassicRenderer) {
				return renderManager->vptr.updateMirroringRendererWindowSize(renderManager, clientIndex, (UInt32)width, (UInt32)height) >= 0;
			}
			return false;
		}
		public unsafe void RendererUnlock(RFWinClientConnection clientConnection) {
			if (useClassicRenderer) {
				RFD3DRenderManagerUnlockRenderer(classicRenderManager, clientConnection.Index);
			}
		}
		public unsafe void RendererUpdate(Int32 clientIndex) {
			if (useClassicRenderer) {
				RFD3DRenderManagerUpdateRenderer(classicRenderManager, clientIndex);
			}
		}
		public unsafe void RendererVideoForceRebuild(Int32 clientIndex) {
			if (useClassicRenderer) {
				RFD3DRenderManagerUpdateRenderer(classicRenderManager, clientIndex);
			} else {
				renderManager->vptr.forceRebuildVideoRenderer(renderManager, clientIndex);
			}
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererVideoGetBackBufferDirty(RFWinClientConnection clientConnection) {
			if (useClassicRenderer) {
				return RFD3DRenderManagerGetVideoBackBufferDirty(classicRenderManager, clientConnection.Index) == 1;
			}
			return false;
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererVideoRender(Int32 clientIndex) {
			if (!useClassicRenderer) {
				return renderManager->vptr.renderVideoRenderer(renderManager, clientIndex) >= 0;
			}
			return false;
		}
		public unsafe void RendererVideoRequestRender(RFWinClientConnection clientConnection) {
			if (useClassicRenderer) {
				RFD3DRenderManagerRequestVideoRender(classicRenderManager, clientConnection.Index);
			}
		}
		/// <summary>
		/// Same result rule as RendererMirroringSetDimensions: true on the classic path, false only
		/// for a negative status on the other.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererVideoSetDimensions(Int32 clientIndex, Int32 width, Int32 height, Int32 xInset, Int32 yInset, Int32 rotation) {
			if (useClassicRenderer) {
                // The classic video renderer takes no insets, so xInset and yInset are dropped
                // here.
                RFD3DRenderManagerCreateVideoRenderer(classicRenderManager, width, height, rotation, clientIndex);
            } else {
				if (renderManager->vptr.createVideoRenderer(renderManager, clientIndex, (UInt32)width, (UInt32)height, (UInt32)xInset, (UInt32)yInset, (UInt32)rotation) < 0) {
					return false;
				}
			}

			return true;
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererVideoSetWindowSize(Int32 clientIndex, Int32 width, Int32 height) {
			if (!useClassicRenderer) {
				return renderManager->vptr.updateVideoRendererWindowSize(renderManager, clientIndex, (UInt32)width, (UInt32)height) >= 0;
			}
			return false;
		}
		/// <summary>
		/// Creates the engine's server, which keeps its key-value store and log in the program's
		/// folder of the user's roaming or local application data, the chosen render manager and the capture objects, and registers
		/// the Module1 callbacks with this wrapper as their context.
		/// </summary>
		public unsafe void Setup([MarshalAs(UnmanagedType.I1)] Boolean useRoamingFolder, [MarshalAs(UnmanagedType.I1)] Boolean useClassicRenderer) {
			// The order matters: the context handle must exist before any native object that
			// receives it, and the log path is set before the server is created.
			this.useClassicRenderer = useClassicRenderer;
			clients = new List<RFWinClientConnection>();
			// A normal GCHandle keeps this wrapper from being collected while native code holds
			// its pointer, and ToIntPtr gives the value passed to every native object below.
			voidContextHandle = GCHandle.Alloc(this);
			void* context = GCHandle.ToIntPtr(voidContextHandle).ToPointer();
			// The program's own folder, named after its product, which also holds its log.
			Assembly program = Assembly.GetEntryAssembly() ?? typeof(RFServerWrapper).Assembly;
			AssemblyProductAttribute product = program.GetCustomAttribute<AssemblyProductAttribute>();
			String productName = product != null ? product.Product : program.GetName().Name;
			// The folder is a fixed company folder under the roaming or local application data
			// root, then one named after the product. CreateDirectory does nothing if the folder
			// already exists.
			String folder = Path.Combine(Environment.GetFolderPath(useRoamingFolder ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.LocalApplicationData), "Zaltefen", productName);
			Directory.CreateDirectory(folder);
			// The log file lies in that folder and is named after the product with a .log
			// extension.
			IntPtr cLog = Marshal.StringToHGlobalAnsi(Path.Combine(folder, productName + ".log"));
			SQLogSetPath((SByte*)cLog.ToPointer());
			Marshal.FreeHGlobal(cLog);
			IntPtr cFolder = Marshal.StringToHGlobalAnsi(folder);
			// The server is created with the same folder, which per the summary holds its
			// key-value store. The HGlobal copy of the path is freed once creation returns.
			server = RFServerCreate((SByte*)cFolder.ToPointer());
			Marshal.FreeHGlobal(cFolder);

			// The struct starts zeroed, and each field set below takes the address of a Module1
			// function brought in by the using static directive.
			_RFServerCallbacks callbacks = default(_RFServerCallbacks);
			callbacks.serverWillStart = &OnServerWillStart;
			callbacks.serverStarted = &HandleServerStarted;
			callbacks.serverWillStop = &OnServerWillStop;
			callbacks.serverStopped = &HandleServerStopped;
			callbacks.clientConnected = &HandleClientConnected;
			callbacks.clientDisconnected = &HandleClientDisconnected;
			callbacks.clientVisibilityRequest = &HandleClientVisibilityRequest;
			callbacks.showOnscreenCode = &HandleShowOnscreenCode;
			callbacks.hideOnscreenCode = &HandleHideOnscreenCode;
			callbacks.networkListUpdated = &HandleNetworkListUpdated;
			callbacks.audioDataReceived = &OnAudioDataReceived;
			callbacks.audioClientSetup = &HandleAudioClientSetup;
			callbacks.audioClientTeardown = &HandleAudioClientTeardown;
			callbacks.audioSongInfo = &HandleAudioSongInfo;
			callbacks.mirroringSetClientFrame = &OnMirroringSetClientFrame;
			callbacks.mirroringPixelBuffer = &OnMirroringPixelBuffer;
			callbacks.mirroringBlankClient = &HandleMirroringBlankClient;
			callbacks.mirroringDisableClient = &OnMirroringDisableClient;
			callbacks.videoSetClientFrame = &OnVideoDidSetClientFrame;
			callbacks.videoPixelBuffer = &OnVideoPixelBuffer;
			callbacks.videoJpeg = &OnVideoHasJpegForClient;
			callbacks.videoChangeState = &OnVideoDidChangeState;
			callbacks.videoSeek = &OnVideoDidSeek;
			callbacks.videoProgress = &OnVideoProgress;
			callbacks.videoDisableClient = &OnVideoDidDisableClient;
			callbacks.videoPlaybackDuration = &GetVideoPlaybackDuration;
			callbacks.videoPlaybackLoaded = &OnVideoPlaybackLoaded;
			callbacks.videoPlaybackPosition = &GetVideoPlaybackPosition;
			callbacks.videoPlaybackRate = &GetVideoPlaybackRate;
			callbacks.videoPlaybackSetPosition = &SetVideoPlaybackPosition;
			callbacks.videoPlaybackSetRate = &SetVideoPlaybackRate;
			callbacks.videoPlaybackSetVolume = &SetVideoPlaybackVolume;
			callbacks.videoPlaybackVolume = &GetVideoPlaybackVolume;
			callbacks.videoPlaybackWantsToPlay = &OnVideoPlaybackWantsToPlay;
			callbacks.videoPlaybackWantsToStop = &OnVideoPlaybackWantsToStop;
			callbacks.recorderChangedState = &OnRecorderChangedState;
			callbacks.recorderFileReady = &OnRecorderFileReady;
			callbacks.recorderProgress = &OnRecorderProgress;
			callbacks.remoteAuthorization = &OnRemoteAuthorization;
			callbacks.remoteDeviceUpdate = &OnRemoteDeviceUpdate;
			callbacks.remoteDidConnect = &OnRemoteDidConnect;
			callbacks.remoteDidDisconnect = &OnRemoteDidDisconnect;
			callbacks.remoteLayoutUpdate = &OnRemoteLayoutUpdate;
			// The callback table and the context pointer are registered together, so every
			// callback gets this wrapper's handle back.
			RFServerSetCallbacks(server, &callbacks, context);

			// Only one render manager is created, and the field for the other stays null;
			// useClassicRenderer chooses which one is read from then on.
			if (useClassicRenderer)
				classicRenderManager = RFD3DRenderManagerCreate(&OnBackBufferRefresh, &OnRendererHasRendered, context);
			else
				renderManager = RFD3DWin78RenderManagerCreate();
			// The camera and microphone captures each get their own start, stop and device-change
			// callbacks, plus the same context pointer.
			cameraCaptureMethod = RFWindowsCameraCaptureCreate(&StartCameraCaptureOnConnect, &StopCameraCaptureOnDisconnect, &OnSystemDeviceStateChanged, context);
			microphoneRecorder = RFWindowsMicrophoneCaptureCreate(&RFWindowsLocalAudioConnectionStart, &RFWindowsLocalAudioConnectionStop, &OnAudioInputDeviceUpdated, context);
			// The display capture takes no callbacks and is only attached when
			// ToggleDisplayCapture enables it.
			displayCapture = RFLocalDisplayConnectionCreate();
		}
		/// <summary>
		/// Makes this receiver the one that devices find.
		/// </summary>
		public unsafe void RegisterInstance() {
			RFServerRegisterInstance(server);
		}
		public unsafe void StartRecordingClientWithUserInfo(Int32 clientIndex, [MarshalAs(UnmanagedType.I1)] Boolean shouldShowFrame, String encodingType, String streamEndpoint, String streamName) {
			RFServerRecordingStartClient(server, clientIndex, shouldShowFrame, CreateSqStringFromManaged(encodingType), CreateSqStringFromManaged(streamEndpoint), CreateSqStringFromManaged(streamName));
		}
		public unsafe void SetRecordingProperties(Int32 recordingMode, Int32 recordingQuality, Int32 captureWidth, Int32 captureHeight, Single captureFrameRate, Int32 recordingResolution, Int32 streamingMode, Int32 streamingQuality) {
			RFServerRecordingSetProperties(server, recordingMode, recordingQuality, captureWidth, captureHeight, captureFrameRate, recordingResolution, streamingMode, streamingQuality);
		}
		/// <summary>
		/// Returns the client's last frame as an image file, or null when it has sent none.
		/// </summary>
		public unsafe Byte[] TakeScreenshot(Int32 clientIndex) {
			Byte* data;
			UInt32 size;
			// The engine fills in a buffer pointer and its length. A false result means there is
			// no image, and null is returned.
			if (!RFServerTakeScreenshot(server, clientIndex, &data, &size))
				return null;
			Byte[] image = new Byte[size];
			// The bytes are copied into a managed array before the native buffer is released with
			// free.
			Marshal.Copy(new IntPtr(data), image, 0, (Int32)size);
			free(data);
			return image;
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean ValidateLicenseKey(String license) {
			return RFServerValidateLicenseKey(server, CreateSqStringFromManaged(license));
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean CanMigrateFromRF2() {
			return RFServerCanMigrateFromRF2(server);
		}
		public unsafe void MigrateFromRF2() {
			RFServerMigrateFromRF2(server);
		}
		/// <summary>
		/// Shares this computer's screen with the devices, or stops sharing it.
		/// </summary>
		public unsafe void ToggleDisplayCapture([MarshalAs(UnmanagedType.I1)] Boolean enable) {
			if (enable)
				RFServerAddLocalDisplayClient(server, displayCapture);
			else
				RFServerRemoveLocalDisplayClient(server);
			// The flag is updated after the native change, and the callback then reports the new
			// state, so callback must not be null here.
			DisplayCaptureEnabled = enable;
			callback.RFServerWrapperDisplayCaptureToggled(enable);
		}
		/// <summary>
		/// Places each device window within the given screens; the result is in each bestRect.
		/// </summary>
		public unsafe void ComputeLayouts(List<RFWinLayoutDevice> devices, List<RFWinLayoutScreen> screens, [MarshalAs(UnmanagedType.I1)] Boolean forceArrange) {
			// Copies each managed device into a native layout struct, and each screen's rect into
			// an array, for RFLayoutCompute.
			_RFLayoutDevice[] layout = new _RFLayoutDevice[devices.Count];
			RFWinLayoutRect[] screenRects = new RFWinLayoutRect[screens.Count];
			for (Int32 i = 0; i < screens.Count; i++)
				screenRects[i] = screens[i].rect;
			for (Int32 i = 0; i < devices.Count; i++) {
				layout[i].currentRect = devices[i].currentRect;
				layout[i].desiredRect = devices[i].desiredRect;
				layout[i].bestRect = devices[i].bestRect;
				// A device's screen is stored as its position in the screens list; IndexOf gives
				// -1 when that screen is not in the list.
				layout[i].screen = screens.IndexOf(devices[i].screen);
				layout[i].scaleMode = (Int32)devices[i].scaleMode;
				layout[i].emphasizeFactor = devices[i].emphasizeFactor;
				layout[i].fixedScale = devices[i].fixedScale;
				layout[i].fixedTopSpace = devices[i].fixedTopSpace;
			}
			// Both arrays are pinned for the native call so the garbage collector cannot move them
			// while the engine reads and writes them.
			fixed (_RFLayoutDevice* d = layout)
			fixed (RFWinLayoutRect* s = screenRects)
				RFLayoutCompute(d, layout.Length, s, screenRects.Length, forceArrange);
			// Only bestRect is copied back; the other fields the engine may have changed are not
			// read.
			for (Int32 i = 0; i < devices.Count; i++)
				devices[i].bestRect = layout[i].bestRect;
		}
		/// <summary>
		/// Reads an engine dictionary whose keys are ids and whose values are dictionaries of strings.
		/// </summary>
		internal static unsafe List<KeyValuePair<String, Dictionary<String, String>>> ReadDictionary(_SQDictionary* d) {
			List<KeyValuePair<String, Dictionary<String, String>>> entries = new List<KeyValuePair<String, Dictionary<String, String>>>();
			for (UInt32 i = 0; i < SQDictionaryCount(d); i++) {
				void* key = SQDictionaryKeyAtIndex(d, i);
				_SQDictionary* info = (_SQDictionary*)SQDictionaryObjectForKey(d, key);
				Dictionary<String, String> values = new Dictionary<String, String>();
				for (UInt32 j = 0; j < SQDictionaryCount(info); j++) {
					void* name = SQDictionaryKeyAtIndex(info, j);
					// The indexer is used, so when two inner keys give the same string, the later
					// value wins.
					values[ConvertSqStringToManaged((_SQString*)name)] = ConvertSqStringToManaged((_SQString*)SQDictionaryObjectForKey(info, name));
				}
				entries.Add(new KeyValuePair<String, Dictionary<String, String>>(ConvertSqStringToManaged((_SQString*)key), values));
			}
			SQObjectRelease(d);
			return entries;
		}
		public unsafe List<RFWinAudioInputDevice> GetAudioInputDevices() {
			RFWinAudioInputPopulateTheDevices();
			// The device list is filled in before it is copied. Every entry must have "name" and
			// "selected" keys, or the lookup throws KeyNotFoundException, and only the exact
			// string "1" counts as selected.
			return ReadDictionary(RFWindowsMicrophoneCaptureCopyDevices(microphoneRecorder)).ConvertAll(d => new RFWinAudioInputDevice(d.Key, d.Value["name"], d.Value["selected"] == "1", 0));
		}
		public unsafe List<RFWinWebcamDevice> GetWebcamDevices() {
			// Same reading as the audio devices but with no populate step first; each webcam entry
			// needs "name" and "selected".
			return ReadDictionary(RFWindowsCameraCaptureCopyDevices(cameraCaptureMethod)).ConvertAll(d => new RFWinWebcamDevice(d.Key, d.Value["name"], d.Value["selected"] == "1", 0));
		}
		public unsafe List<RFWinNetworkInterface> GetNetworkInterfaces() {
			// Each interface needs "name", "included" and "priority" keys, and both flags are true
			// only for the exact string "1".
			return ReadDictionary(RFServerCopyNetworkInterfaces(server)).ConvertAll(d => new RFWinNetworkInterface(d.Key, d.Value["name"], d.Value["included"] == "1", d.Value["priority"] == "1"));
		}
		/// <summary>
		/// Either list may be null, which counts as empty.
		/// </summary>
		public unsafe void SetNetworkInterfaces(List<RFWinNetworkInterface> enabledInterfaces, List<RFWinNetworkInterface> preferredInterfaces) {
			// Interface ids are joined with newlines: two ids give one string with a single
			// newline between them, and an empty list gives "", the same as null.
			String enabled = enabledInterfaces == null ? "" : String.Join("\n", enabledInterfaces.ConvertAll(n => n.Id).ToArray());
			String preferred = preferredInterfaces == null ? "" : String.Join("\n", preferredInterfaces.ConvertAll(n => n.Id).ToArray());
			RFServerSetNetworkInterfaces(server, CreateSqStringFromManaged(enabled), CreateSqStringFromManaged(preferred));
		}
		/// <summary>
		/// One dictionary for each client, with its index under "id" and the engine's counts.
		/// </summary>
		public unsafe List<Dictionary<String, Int32>> GetPreCacheStatus() {
			// Int32.Parse runs on every key and value, so any non-numeric text throws
			// FormatException.
			return ReadDictionary(RFServerCopyPreCacheStatus(server)).ConvertAll(d => {
				Dictionary<String, Int32> status = new Dictionary<String, Int32>();
				// The index goes in first, so if the engine also sends an "id" entry, the loop
				// below overwrites it.
				status["id"] = Int32.Parse(d.Key);
				foreach (KeyValuePair<String, String> value in d.Value)
					status[value.Key] = Int32.Parse(value.Value);
				return status;
			});
		}
		/// <summary>
		/// A QR code of the quick connect code, eight pixels a module, as 32-bit BGR pixels.
		/// </summary>
		public void GetQuickConnectQRPixels(ref Byte[] pixels, ref Int32 width, ref Int32 height) {
			// Each QR module becomes an 8 by 8 block of pixels.
			const Int32 scale = 8;
			using (QRCodeGenerator generator = new QRCodeGenerator())
			using (QRCodeData code = generator.CreateQrCode(GetQuickConnectCode(), QRCodeGenerator.ECCLevel.M)) {
				// The image is square: a 29-module matrix gives width and height 232 and a buffer
				// of 232 * 232 * 4 bytes.
				width = height = code.ModuleMatrix.Count * scale;
				pixels = new Byte[width * height * 4];
				for (Int32 i = 0; i < width * height; i++) {
					// i / width is the pixel row and i % width the pixel column, and dividing each
					// by scale gives the module. Example with width 232: i = 2000 is pixel row 8,
					// column 144, so module row 1, column 18. Dark modules are 0 and light ones
					// 255.
					Byte shade = code.ModuleMatrix[i / width / scale][i % width / scale] ? (Byte)0 : (Byte)255;
					// The three colour bytes get the same shade, and the fourth byte of each pixel
					// keeps the array's initial 0.
					pixels[i * 4] = pixels[i * 4 + 1] = pixels[i * 4 + 2] = shade;
				}
			}
		}
		public unsafe void RendererMirroringGetBackBuffer(Int32 clientIndex, ref IntPtr surfaceHandle) {
			// For both managers, false selects the mirroring back buffer and true the video one;
			// the handle is returned through the ref parameter.
			surfaceHandle = useClassicRenderer ? RFD3DRenderManagerGetBackBuffer(classicRenderManager, clientIndex, false) : RFD3DWin78RenderManagerGetBackBuffer(renderManager, clientIndex, false);
		}
		public unsafe void RendererVideoGetBackBuffer(Int32 clientIndex, ref IntPtr surfaceHandle) {
			surfaceHandle = useClassicRenderer ? RFD3DRenderManagerGetBackBuffer(classicRenderManager, clientIndex, true) : RFD3DWin78RenderManagerGetBackBuffer(renderManager, clientIndex, true);
		}
		/// <summary>
		/// Tells the renderer which screen point it is shown at, so it can draw on that screen's
		/// adapter. False when the client has no such renderer.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererMirroringSetAdapterPoint(Int32 clientIndex, Int32 x, Int32 y) {
			return useClassicRenderer ? RFD3DRenderManagerSetAdapterPoint(classicRenderManager, clientIndex, false, x, y) : RFD3DWin78RenderManagerSetAdapterPoint(renderManager, clientIndex, false, x, y);
		}
		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe Boolean RendererVideoSetAdapterPoint(Int32 clientIndex, Int32 x, Int32 y) {
			// Same as the mirroring version, but with true to address the video renderer.
			return useClassicRenderer ? RFD3DRenderManagerSetAdapterPoint(classicRenderManager, clientIndex, true, x, y) : RFD3DWin78RenderManagerSetAdapterPoint(renderManager, clientIndex, true, x, y);
		}
		public unsafe void SetAlwaysOnTop([MarshalAs(UnmanagedType.I1)] Boolean alwaysOnTop) {
			RFServerSetAlwaysOnTop(server, alwaysOnTop);
		}
		public unsafe void SetShowClientName(Int32 showClientName) {
			RFServerSetShowClientName(server, showClientName);
		}
		/// <summary>
		/// Takes the program's scaling choice as its number.
		/// </summary>
		public unsafe void SetDefaultScaling(Enum scaling) {
			// Convert.ToInt32 takes the enum's underlying number, so that number must be the one
			// the engine expects.
			RFServerSetDefaultScaling(server, Convert.ToInt32(scaling));
		}
		public unsafe void SetDefaultIsFullscreen([MarshalAs(UnmanagedType.I1)] Boolean isFullscreen) {
			RFServerSetDefaultIsFullscreen(server, isFullscreen);
		}
		public unsafe void SetShowFrame([MarshalAs(UnmanagedType.I1)] Boolean showFrame) {
			RFServerSetShowFrame(server, showFrame);
		}
		public unsafe void SetUseDesktopForFullscreenBackground([MarshalAs(UnmanagedType.I1)] Boolean useDesktop) {
			RFServerSetUseDesktopForFullscreenBackground(server, useDesktop);
		}
		public unsafe void SetLaunchAtLogin([MarshalAs(UnmanagedType.I1)] Boolean launchAtLogin) {
			RFServerSetLaunchAtLogin(server, launchAtLogin);
		}
		public unsafe void SetShowQuickConnectWindow([MarshalAs(UnmanagedType.I1)] Boolean show) {
			RFServerSetShowQuickConnectWindow(server, show);
		}
		public unsafe void SetDeviceStartupVisibilityMode(RFServerWrapperDeviceStartupVisibility visibility) {
			RFServerSetDeviceStartupVisibilityMode(server, (_RFDeviceStartupVisibility)visibility);
		}
		public unsafe void SetDisableAirPlay([MarshalAs(UnmanagedType.I1)] Boolean disable) {
			RFServerSetDisableAirPlay(server, disable);
		}
		public unsafe void SetDisableChromecast([MarshalAs(UnmanagedType.I1)] Boolean disable) {
			RFServerSetDisableChromecast(server, disable);
		}
		public unsafe void SetDisableMiracast([MarshalAs(UnmanagedType.I1)] Boolean disable) {
			RFServerSetDisableMiracast(server, disable);
		}
		public unsafe void SetEnableReflectorRemoteBroadcast([MarshalAs(UnmanagedType.I1)] Boolean enable) {
			RFServerSetEnableRemoteBroadcast(server, enable);
		}
		public unsafe void SetEnableReflectorStudentBroadcast([MarshalAs(UnmanagedType.I1)] Boolean enable) {
			RFServerSetEnableStudentBroadcast(server, enable);
		}
		public unsafe void SetOptimizeMode(RFServerWrapperOptimizeMode optimizeMode) {
			RFServerSetOptimizeMode(server, (Int32)optimizeMode);
		}
		public unsafe void SetPasswordMode(RFServerWrapperPasswordMode passwordMode) {
			RFServerSetPasswordMode(server, (Int32)passwordMode);
		}
		/// <summary>
		/// The client list stays null until Setup, while the frame dictionary is ready from
		/// construction.
		/// </summary>
		public RFServerWrapper() {
			clients = null;
			clientFrameDictionary = new Dictionary<Int32, String>();
		}
	}
}
