/*
 * Provides the harness the device tests share. Callbacks implements both callback interfaces and
 * turns each call into a line of text in Events. Receiver builds a wrapper, hands it that recorder
 * and runs it on a thread of its own. Tests build a Receiver in a using block, drive the engine
 * simulator, then look events up with Has or scan Events. The constructor blocks until DidStart
 * arrives, and Dispose stops the wrapper and joins its thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RFServerWrapper;

// The engine stand-in keeps one registered receiver for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Records each callback the wrapper raises, with its values.
/// </summary>
public class Callbacks : IRFServerWrapperCallback, Zaltefen.ISQLicenseValidationCallback {
	/// <summary>
	/// One text line per callback, in arrival order. Callbacks can come from the wrapper's thread,
	/// so Add and Has lock on this list.
	/// </summary>
	public readonly List<string> Events = new List<string>();
	/// <summary>
	/// Set by DidStart, and the Receiver constructor waits on it.
	/// </summary>
	public readonly ManualResetEventSlim Started = new ManualResetEventSlim();
	/// <summary>
	/// The latest connection passed to any callback. Callbacks that pass only an index leave it
	/// unchanged, because Add keeps the old value when given null.
	/// </summary>
	public RFWinClientConnection Last;

	void Add(string e, RFWinClientConnection c = null) { lock (Events) { Events.Add(e); Last = c ?? Last; } }
	public bool Has(string e) { lock (Events) return Events.Contains(e); }

	public void RFServerWrapperDidStart() { Add("DidStart"); Started.Set(); }
	public void RFServerWrapperClientDidConnect(RFWinClientConnection c) { Add($"ClientDidConnect {c.Index} {c.Name} {(ulong)c.DeviceType}", c); }
	public void RFServerWrapperClientDidDisconnect(int clientIndex) { Add($"ClientDidDisconnect {clientIndex}"); }
	public void RFServerWrapperClientDidChangeStreamingState(int clientIndex, int state) { Add($"StreamingState {clientIndex} {state}"); }
	public void RFServerWrapperMirroringDidSetClientFrame(RFWinClientConnection c) { Add($"MirroringDidSetClientFrame {c.Index} {c.Width}x{c.Height}", c); }
	public void RFServerWrapperHasMirroringPixelBuffer(int clientIndex, bool has) { Add($"HasMirroringPixelBuffer {clientIndex} {has}"); }
	public void RFServerWrapperClientWantsVisibilityPermission(RFWinClientConnection c) { Add($"ClientWantsVisibilityPermission {c.Index}", c); }
	public void RFServerWrapperShowOnScreenCode(string code) { Add($"ShowOnScreenCode {code}"); }
	public void RFServerWrapperHideOnScreenCode() { Add("HideOnScreenCode"); }
	public void RFServerWrapperEnableFullscreen() { Add("EnableFullscreen"); }
	public void RFServerWrapperDisableFullscreen() { Add("DisableFullscreen"); }
	public void RFServerWrapperShowQuickConnect() { Add("ShowQuickConnect"); }
	public void RFServerWrapperHideQuickConnect() { Add("HideQuickConnect"); }
	public void RFServerWrapperAudioHasSongInfo(int clientIndex, string artist, string album, string trackName) { Add($"AudioHasSongInfo {clientIndex} {artist}/{album}/{trackName}"); }
	public void RFServerWrapperUpdatedNetworkList() { Add("UpdatedNetworkList"); }
	public void RFServerWrapperRecorderChangedState(RFServerWrapperRecorderState previousState, RFServerWrapperRecorderState nextState) { Add($"RecorderChangedState {previousState} {nextState}"); }
	public void RFServerWrapperRecorderHasFile(string path, string extension) { Add($"RecorderHasFile {extension}"); RecordedFile = path; }
	public void RFServerWrapperRecorderProgress(ulong written, ulong total) { Add($"RecorderProgress {written}/{total}"); }
	/// <summary>
	/// Records the request only. The ref outputs stay as the wrapper passed them, so no skin is
	/// supplied.
	/// </summary>
	public void RFServerWrapperRecorderNeedsSkinTheme(string skinName, ref byte[] skinData, ref int skinDataSize, ref int skinWidth, ref int skinHeight) { Add($"RecorderNeedsSkinTheme {skinName}"); }
	public void RFServerWrapperRemoteAuthorization(string remoteName, int remoteId) { Add($"RemoteAuthorization {remoteName} {remoteId}"); }
	public void RFServerWrapperRemoteUpdateClientName(RFWinClientConnection c) { Add($"RemoteUpdateClientName {c.Index}", c); }
	public void RFServerWrapperRemoteUpdateVisibility(RFWinClientConnection c) { Add($"RemoteUpdateVisibility {c.Index}", c); }
	public void RFServerWrapperRemoteUpdateEmphasize(RFWinClientConnection c) { Add($"RemoteUpdateEmphasize {c.Index}", c); }
	public void RFServerWrapperRemoteUpdateScale(RFWinClientConnection c) { Add($"RemoteUpdateScale {c.Index}", c); }
	public void RFServerWrapperRemoteUpdateOrientation(RFWinClientConnection c) { Add($"RemoteUpdateOrientation {c.Index}", c); }
	public void RFServerWrapperRemoteUpdateStartupVisibility(RFWinClientConnection c) { Add($"RemoteUpdateStartupVisibility {c.Index}", c); }
	public void RFServerWrapperRemoteUpdateFrame(RFWinClientConnection c) { Add($"RemoteUpdateFrame {c.Index}", c); }
	public void RFServerWrapperRemoteUpdateRecording(RFWinClientConnection c) { Add($"RemoteUpdateRecording {c.Index}", c); }
	public void RFServerWrapperRemoteDidConnect(string remoteName, int remoteId) { Add($"RemoteDidConnect {remoteName} {remoteId}"); }
	public void RFServerWrapperRemoteDidDisconnect(int remoteId) { Add($"RemoteDidDisconnect {remoteId}"); }
	public void RFServerWrapperVideoDidChangeState(int clientIndex, int state) { Add($"VideoDidChangeState {clientIndex} {state}"); }
	public void RFServerWrapperVideoDidStop(int clientIndex) { Add($"VideoDidStop {clientIndex}"); }
	public void RFServerWrapperVideoDidSeek(int clientIndex, double position) { Add($"VideoDidSeek {clientIndex} {position}"); }
	public void RFServerWrapperVideoDidSetClientFrame(RFWinClientConnection c) { Add($"VideoDidSetClientFrame {c.Index} {c.Width}x{c.Height}", c); }
	public void RFServerWrapperHasVideoPixelBuffer(int clientIndex, bool has) { Add($"HasVideoPixelBuffer {clientIndex} {has}"); }
	/// <summary>
	/// Only position and duration go into the text, as position/duration, and the loaded amounts
	/// are dropped.
	/// </summary>
	public void RFServerWrapperVideoProgress(int clientIndex, double duration, double position, double audioLoaded, double videoLoaded) { Add($"VideoProgress {clientIndex} {position}/{duration}"); }
	public void RFServerWrapperHasVoiceRating(int rating) { Add($"HasVoiceRating {rating}"); }
	public void RFServerWrapperAudioInputDeviceUpdated() { Add("AudioInputDeviceUpdated"); }
	public void RFServerWrapperSystemDeviceStateChanged() { Add("SystemDeviceStateChanged"); }
	public void RFServerWrapperRefreshVideoBackBuffer(int clientIndex) { Add($"RefreshVideoBackBuffer {clientIndex}"); }
	public void RFServerWrapperRefreshMirroringBackBuffer(int clientIndex) { Add($"RefreshMirroringBackBuffer {clientIndex}"); }
	public void RFServerWrapperRendererHasRendered(int clientIndex) { Add($"RendererHasRendered {clientIndex}"); }
	public void RFServerWrapperDisplayCaptureToggled(bool enabled) { Add($"DisplayCaptureToggled {enabled}"); }
	public void SQLicensePhoneHomeDidSucceedCallback() { Add("PhoneHomeDidSucceed"); }
	public void SQLicensePhoneHomeDidFailCallback() { Add("PhoneHomeDidFail"); }
	public void SQLicenseValidateDidSucceedCallback(string key, bool isBlackListed) { Add($"ValidateDidSucceed {key} {isBlackListed}"); }
	public void SQLicenseValidateDidFailCallback() { Add("ValidateDidFail"); }

	/// <summary>
	/// Path from the latest RecorderHasFile, and each new file replaces it.
	/// </summary>
	public string RecordedFile;
}

/// <summary>
/// A wrapper set up and run as the program runs it: Setup, RegisterInstance, then NativeRun on its
/// own thread until it has started. Disposing stops it. The application-data folders point at a
/// folder of the tests' own.
/// </summary>
public sealed class Receiver : IDisposable {
	/// <summary>
	/// One folder per test process under the temp folder, told apart by the process id.
	/// </summary>
	public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "zaltefen-tests-" + Environment.ProcessId);
	public readonly Callbacks Callbacks = new Callbacks();
	public readonly RFServerWrapper.RFServerWrapper Wrapper = new RFServerWrapper.RFServerWrapper();
	Thread thread;

	/// <summary>
	/// A static constructor runs once, before the first Receiver is built, so both variables are
	/// set before any wrapper's Setup.
	/// </summary>
	static Receiver() {
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
	}

	/// <summary>
	/// The callback is set before Setup so callbacks from Setup onward reach the recorder. Show is
	/// set before the before hook so a test can replace it, and all of it is done before NativeRun
	/// starts.
	/// </summary>
	public Receiver(string name = "Room 12", string password = null, bool classicRenderer = false, Action<RFServerWrapper.RFServerWrapper> before = null) {
		Wrapper.SetNativeCallback(Callbacks);
		Wrapper.Setup(false, classicRenderer);
		Wrapper.RegisterInstance();
		Wrapper.SetDeviceStartupVisibilityMode(RFServerWrapperDeviceStartupVisibility.Show);
		before?.Invoke(Wrapper);
		// NativeRun returns only once stopped, as Dispose's join relies on, so it gets a thread of
		// its own.
		thread = new Thread(() => Wrapper.NativeRun(name, password, RFServerWrapperOptimizeMode.RFServerWrapperOptimize1080p));
		thread.Start();
		// Fails the test if DidStart does not arrive within 5000 ms.
		Assert.True(Callbacks.Started.Wait(5000));
	}

	/// <summary>
	/// A device connects and starts mirroring a frame of the given size.
	/// </summary>
	public int Mirror(string name, int width = 1024, int height = 768, string password = null) {
		// Always connects an iPad, with the id "id-" followed by the name.
		int index = RFEngineSimulator.ConnectDevice(name, RFWinClientDeviceType.DeviceTypeIPad, "id-" + name, password);
		RFEngineSimulator.SetMirroringFrame(index, width, height);
		return index;
	}

	public void Dispose() {
		Wrapper.NativeStop();
		thread.Join();
	}
}
