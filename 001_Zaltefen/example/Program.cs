// The wrapper's example: sets the wrapper up, starts the receiver with the name and password given
// first, connects one simulated device for each further name (it mirrors a frame, then leaves),
// prints each callback the wrapper raises, then stops.
using System;
using System.Threading;
using RFServerWrapper;

/// <summary>
/// Program is the wrapper's only callback object in this example, so every notification the wrapper
/// raises arrives on one of the methods below, and only the first nine of them print anything.
/// </summary>
class Program : IRFServerWrapperCallback {
	/// <summary>
	/// Stays unsignaled until RFServerWrapperDidStart sets it, so Main can block until the receiver
	/// reports that it has started.
	/// </summary>
	readonly ManualResetEvent started = new ManualResetEvent(false);

	static void Main(string[] args) {
		// The receiver name and password are both required. Any further arguments are optional
		// device names.
		if (args.Length < 2) {
			Console.WriteLine("usage: example <receiver name> <password> [device name ...]");
			return;
		}
		Program program = new Program();
		RFServerWrapper.RFServerWrapper wrapper = new RFServerWrapper.RFServerWrapper();
		// The callback is registered before Setup and NativeRun, so the DidStart notification can
		// reach this object and release Main.
		wrapper.SetNativeCallback(program);
		wrapper.Setup(false, false);
		wrapper.RegisterInstance();
		// Custom password mode goes with the password that is passed to NativeRun and then reused
		// for each simulated device.
		wrapper.SetPasswordMode(RFServerWrapperPasswordMode.RFServerWrapperPasswordModeCustom);
		wrapper.SetDeviceStartupVisibilityMode(RFServerWrapperDeviceStartupVisibility.Show);
		// The receiver runs on its own thread until it is stopped, as the program runs it.
		Thread serverThread = new Thread(() => wrapper.NativeRun(args[0], args[1], RFServerWrapperOptimizeMode.RFServerWrapperOptimize1080p));
		serverThread.Start();
		// WaitOne has no timeout, so Main moves on only once RFServerWrapperDidStart has run.
		program.started.WaitOne();
		Console.WriteLine("Broadcasting as \"" + RFEngineSimulator.Browse().Name + "\", quick connect code " + wrapper.GetQuickConnectCode());
		// Starting at 2 skips the name and password, so with exactly two arguments no device
		// connects. The device id includes the argument index, for example "device-2" for the
		// first device name.
		for (int i = 2; i < args.Length; i++) {
			// The returned index identifies this device in the mirroring, send and disconnect
			// calls that follow.
			int index = RFEngineSimulator.ConnectDevice(args[i], RFWinClientDeviceType.DeviceTypeIPad, "device-" + i, args[1]);
			// The mirroring frame is set before a frame is sent, and each device is disconnected
			// before the next one is connected.
			RFEngineSimulator.SetMirroringFrame(index, 1024, 768);
			RFEngineSimulator.SendFrame(index, 0, 128, 255);
			RFEngineSimulator.DisconnectDevice(index);
		}
		// NativeStop makes NativeRun return on the server thread. Join then waits for that thread,
		// so the running state is read after it has ended.
		wrapper.NativeStop();
		serverThread.Join();
		Console.WriteLine("Stopped; running: " + wrapper.GetIsRunning());
	}

	/// <summary>
	/// Setting the event here releases the WaitOne in Main.
	/// </summary>
	public void RFServerWrapperDidStart() { Console.WriteLine("DidStart"); started.Set(); }
	public void RFServerWrapperClientDidConnect(RFWinClientConnection c) { Console.WriteLine("ClientDidConnect: " + c.Index + " \"" + c.Name + "\" " + c.DeviceType); }
	public void RFServerWrapperClientDidDisconnect(Int32 clientIndex) { Console.WriteLine("ClientDidDisconnect: " + clientIndex); }
	/// <summary>
	/// The raw state integer is cast to the streaming enum so that its name is printed instead of
	/// the number.
	/// </summary>
	public void RFServerWrapperClientDidChangeStreamingState(Int32 clientIndex, Int32 state) { Console.WriteLine("ClientDidChangeStreamingState: " + clientIndex + " " + (RFServerWrapperCurrentlyStreaming)state); }
	public void RFServerWrapperMirroringDidSetClientFrame(RFWinClientConnection c) { Console.WriteLine("MirroringDidSetClientFrame: " + c.Index + " " + c.Width + "x" + c.Height); }
	public void RFServerWrapperHasMirroringPixelBuffer(Int32 clientIndex, Boolean has) { Console.WriteLine("HasMirroringPixelBuffer: " + clientIndex + " " + has); }
	public void RFServerWrapperClientWantsVisibilityPermission(RFWinClientConnection c) { Console.WriteLine("ClientWantsVisibilityPermission: " + c.Index); }
	public void RFServerWrapperShowOnScreenCode(String code) { Console.WriteLine("ShowOnScreenCode: " + code); }
	public void RFServerWrapperHideOnScreenCode() { Console.WriteLine("HideOnScreenCode"); }
	/// <summary>
	/// The callbacks from here on have empty bodies. The interface requires them, but the example
	/// does not react to them.
	/// </summary>
	public void RFServerWrapperEnableFullscreen() { }
	public void RFServerWrapperDisableFullscreen() { }
	public void RFServerWrapperShowQuickConnect() { }
	public void RFServerWrapperHideQuickConnect() { }
	public void RFServerWrapperAudioHasSongInfo(Int32 clientIndex, String artist, String album, String trackName) { }
	public void RFServerWrapperUpdatedNetworkList() { }
	public void RFServerWrapperRecorderChangedState(RFServerWrapperRecorderState previousState, RFServerWrapperRecorderState nextState) { }
	public void RFServerWrapperRecorderHasFile(String path, String extension) { }
	public void RFServerWrapperRecorderProgress(UInt64 written, UInt64 total) { }
	/// <summary>
	/// The ref parameters are left unchanged, so the skin data, size, width and height keep
	/// whatever values the caller passed in.
	/// </summary>
	public void RFServerWrapperRecorderNeedsSkinTheme(String skinName, ref Byte[] skinData, ref Int32 skinDataSize, ref Int32 skinWidth, ref Int32 skinHeight) { }
	public void RFServerWrapperRemoteAuthorization(String remoteName, Int32 remoteId) { }
	public void RFServerWrapperRemoteUpdateClientName(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteUpdateVisibility(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteUpdateEmphasize(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteUpdateScale(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteUpdateOrientation(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteUpdateStartupVisibility(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteUpdateFrame(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteUpdateRecording(RFWinClientConnection c) { }
	public void RFServerWrapperRemoteDidConnect(String remoteName, Int32 remoteId) { }
	public void RFServerWrapperRemoteDidDisconnect(Int32 remoteId) { }
	public void RFServerWrapperVideoDidChangeState(Int32 clientIndex, Int32 state) { }
	public void RFServerWrapperVideoDidStop(Int32 clientIndex) { }
	public void RFServerWrapperVideoDidSeek(Int32 clientIndex, Double position) { }
	public void RFServerWrapperVideoDidSetClientFrame(RFWinClientConnection c) { }
	public void RFServerWrapperHasVideoPixelBuffer(Int32 clientIndex, Boolean has) { }
	public void RFServerWrapperVideoProgress(Int32 clientIndex, Double duration, Double position, Double audioLoaded, Double videoLoaded) { }
	public void RFServerWrapperHasVoiceRating(Int32 rating) { }
	public void RFServerWrapperAudioInputDeviceUpdated() { }
	public void RFServerWrapperSystemDeviceStateChanged() { }
	public void RFServerWrapperRefreshVideoBackBuffer(Int32 clientIndex) { }
	public void RFServerWrapperRefreshMirroringBackBuffer(Int32 clientIndex) { }
	public void RFServerWrapperRendererHasRendered(Int32 clientIndex) { }
	public void RFServerWrapperDisplayCaptureToggled(Boolean enabled) { }
}
