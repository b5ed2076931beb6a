// Stand-in for the native receiver engine's server (the RFServer* functions). It keeps the
// receiver's settings, clients, remotes, recorder and key-value store as managed state, and raises
// the callbacks the wrapper registered, with the wrapper's context, as the real engine would.
// Devices and remotes are simulated through RFEngineSimulator. Nothing goes on the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class EngineClient {
	internal int Index;
	internal string Id, Name, Frame;
	internal ulong DeviceType;
	internal bool Visible, AudioSetup, MirroringSetup, VideoSetup, VideoPlaying, WantsToBeRecording;
	internal int Emphasized, ScaleMode, ForcedOrientation, Width, Height;
	internal _RFDeviceStartupVisibility StartupVisibility;
	internal double VideoDuration, VideoPosition;
	internal byte[] LastFrame;
	internal int LastFrameWidth, LastFrameHeight, InboundCount, InboundSize;
}

internal sealed class EngineRemote {
	internal int Id;
	internal string Name, Code;
}

internal sealed unsafe class EngineServer {
	/// <summary>
	/// The receiver that simulated devices find, as devices on a network find the advertised one.
	/// </summary>
	internal static EngineServer Registered;

	internal _RFServer* Handle;
	internal _RFServerCallbacks Callbacks;
	internal void* Context;
	internal readonly object Lock = new object();
	internal string Folder, Name, Password, OnscreenCode, QuickConnectCode;
	internal bool UsingSystemName, Running, Prd, FullScreen, ShowQuickConnectWindow;
	internal bool DisableAirPlay, DisableChromecast, DisableMiracast, RemoteBroadcast, StudentBroadcast;
	internal bool AlwaysOnTop, DefaultIsFullscreen, ShowFrame, UseDesktopForFullscreenBackground, LaunchAtLogin, RoundRobin, UseExternalVideoPlayer;
	internal int OptimizeMode, BaseAudioPort, MaxClients = 32, PasswordMode, ShowClientName, DefaultScaling, Transactions, NextIndex, NextRemoteId = 1;
	internal ulong PrdValue;
	internal _RFDeviceStartupVisibility StartupVisibilityMode;
	internal ManualResetEvent Tripped = new ManualResetEvent(false);
	internal RFEngineAdvertisement Advertisement;
	internal readonly SortedDictionary<int, EngineClient> Clients = new SortedDictionary<int, EngineClient>();
	internal readonly Dictionary<int, EngineRemote> PendingRemotes = new Dictionary<int, EngineRemote>();
	internal readonly SortedDictionary<int, string> PairedRemotes = new SortedDictionary<int, string>();
	internal EngineRemote Director;
	internal readonly Dictionary<string, string>[] Store = { new Dictionary<string, string>(), new Dictionary<string, string>() };
	internal readonly List<string> IncludedInterfaces = new List<string>(), PreferredInterfaces = new List<string>();
	internal EngineRecorder Recorder = new EngineRecorder();
	internal _RFLocalAudioConnection* LocalAudio;
	internal _RFLocalCameraConnection* LocalCamera;
	internal _RFLocalDisplayConnection* LocalDisplay;

	internal EngineClient Client(int index) {
		EngineClient client;
		Clients.TryGetValue(index, out client);
		return client;
	}

	internal string StorePath(bool secure) {
		return Path.Combine(Folder, secure ? "secure.kv" : "settings.kv");
	}

	/// <summary>
	/// Each value is one line: the escaped key, a tab and the escaped value.
	/// </summary>
	internal void LoadStore() {
		for (int i = 0; i < 2; i++) {
			if (!File.Exists(StorePath(i == 1)))
				continue;
			foreach (string line in File.ReadAllLines(StorePath(i == 1))) {
				string[] parts = line.Split('\t');
				if (parts.Length == 2)
					Store[i][Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
			}
		}
	}

	internal void PersistStore() {
		Directory.CreateDirectory(Folder);
		for (int i = 0; i < 2; i++)
			File.WriteAllLines(StorePath(i == 1), Store[i].Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value ?? "")));
	}

	/// <summary>
	/// The engine's own settings, kept in the plain store so that they survive a restart.
	/// </summary>
	internal string Setting(string key) {
		string value;
		lock (Lock)
			Store[0].TryGetValue(key, out value);
		return value;
	}

	internal void KeepSetting(string key, string value) {
		lock (Lock) {
			Store[0][key] = value;
			PersistStore();
		}
	}

	/// <summary>
	/// Takes the ids of the included and the preferred interfaces, each joined with newlines.
	/// </summary>
	internal void SetInterfaces(string included, string preferred) {
		IncludedInterfaces.Clear();
		IncludedInterfaces.AddRange((included ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
		PreferredInterfaces.Clear();
		PreferredInterfaces.AddRange((preferred ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>
	/// What a device sees when it looks for receivers: taken at start and at each restart of the
	/// broadcast, so changed settings show only after a restart.
	/// </summary>
	internal void Advertise() {
		Advertisement = new RFEngineAdvertisement {
			Name = UsingSystemName ? Environment.MachineName : Name,
			PasswordMode = PasswordMode,
			RequiresPassword = PasswordMode != 0,
			OptimizeMode = OptimizeMode,
			BaseAudioPort = BaseAudioPort,
			AirPlay = !DisableAirPlay,
			Chromecast = !DisableChromecast,
			Miracast = !DisableMiracast,
			RemoteBroadcast = RemoteBroadcast,
			StudentBroadcast = StudentBroadcast,
			StartupVisibility = (int)StartupVisibilityMode,
			Address = Module1.EngineBroadcastAddress(this),
		};
	}
}

/// <summary>
/// The recorder: it composes each frame of the recorded client onto a canvas of the capture size
/// filled with the background colour, and writes the frames to a file.
/// </summary>
internal sealed class EngineRecorder {
	internal int Mode, Quality, Width = 1280, Height = 720, Resolution, BackgroundR, BackgroundG, BackgroundB;
	internal float FrameRate = 30;
	internal int ClientIndex = -1;
	internal bool ShowFrame;
	internal string EncodingType, StreamEndpoint, StreamName, Path;
	internal int StreamingMode, StreamingQuality;
	internal ulong Frames;
	internal FileStream File;
}

internal unsafe partial class Module1 {
	internal static IntPtr EngineRetain(object state) {
		return GCHandle.ToIntPtr(GCHandle.Alloc(state));
	}

	internal static T EngineState<T>(IntPtr state) where T : class {
		return (T)GCHandle.FromIntPtr(state).Target;
	}

	/// <summary>
	/// A native block holding only the GCHandle of its managed state.
	/// </summary>
	internal static T* EngineHandle<T>(object state) where T : unmanaged {
		IntPtr* block = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size);
		*block = EngineRetain(state);
		return (T*)block;
	}

	internal static EngineServer Server(_RFServer* s) {
		return EngineState<EngineServer>(s->state);
	}

	/// <summary>
	/// Creates a server that keeps its key-value store in the given folder.
	/// </summary>
	internal static _RFServer* RFServerCreate(sbyte* storageFolder) {
		EngineServer server = new EngineServer { Folder = new string(storageFolder) };
		server.Handle = EngineHandle<_RFServer>(server);
		server.LoadStore();
		server.SetInterfaces(server.Setting("IncludedNetworkInterfaces"), server.Setting("PreferredNetworkInterfaces"));
		return server.Handle;
	}

	internal static void RFServerSetCallbacks(_RFServer* s, _RFServerCallbacks* callbacks, void* context) {
		Server(s).Callbacks = *callbacks;
		Server(s).Context = context;
	}

	internal static void RFServerRegisterInstance(_RFServer* s) {
		EngineServer.Registered = Server(s);
	}

	internal static void EngineStart(EngineServer e, string name, string password) {
		if (e.Callbacks.serverWillStart != null)
			e.Callbacks.serverWillStart(e.Handle, e.Context);
		lock (e.Lock) {
			e.Name = name;
			e.Password = password;
			e.Running = true;
			e.Tripped.Reset();
			e.Advertise();
		}
		e.Callbacks.serverStarted(e.Handle, e.Context);
	}

	/// <summary>
	/// Runs the receiver on the calling thread until it is tripped or stopped.
	/// </summary>
	internal static void RFServerRun(_RFServer* s, sbyte* bonjourName, sbyte* password, int maxClients, int flags, int optimizeMode) {
		EngineServer e = Server(s);
		e.OptimizeMode = optimizeMode;
		e.MaxClients = maxClients;
		EngineStart(e, new string(bonjourName), password == null ? null : new string(password));
		e.Tripped.WaitOne();
	}

	internal static void RFServerStart(_RFServer* s, _SQString* name, _SQString* password) {
		EngineStart(Server(s), SQStringValue(name), SQStringValue(password));
	}

	internal static void RFServerTrip(_RFServer* s) {
		Server(s).Tripped.Set();
	}

	/// <summary>
	/// Drops every connection, persists the store and raises the stop callbacks.
	/// </summary>
	internal static void RFServerStop(_RFServer* s) {
		EngineServer e = Server(s);
		if (!e.Running)
			return;
		if (e.Callbacks.serverWillStop != null)
			e.Callbacks.serverWillStop(s, e.Context);
		RFServerRemoveAllConnections(s);
		lock (e.Lock) {
			e.Running = false;
			e.Advertisement = null;
			e.PersistStore();
		}
		e.Tripped.Set();
		e.Callbacks.serverStopped(s, e.Context);
	}

	internal static bool RFServerIsRunning(_RFServer* s) {
		return Server(s).Running;
	}

	internal static bool RFServerIsActive(_RFServer* s) {
		EngineServer e = Server(s);
		return e.Running && e.Clients.Count > 0;
	}

	internal static void RFServerSetName(_RFServer* s, _SQString* name) {
		EngineServer e = Server(s);
		lock (e.Lock) {
			e.Name = SQStringValue(name);
			if (e.Running)
				e.Advertise();
		}
	}

	internal static void RFServerSetUsingSystemName(_RFServer* s, bool usingSystemName) { Server(s).UsingSystemName = usingSystemName; }
	internal static void RFServerSetPassword(_RFServer* s, _SQString* password) { Server(s).Password = SQStringValue(password); }
	internal static void RFServerSetPasswordMode(_RFServer* s, int mode) { Server(s).PasswordMode = mode; }
	internal static void RFServerSetOptimizeMode(_RFServer* s, int mode) { Server(s).OptimizeMode = mode; }
	internal static int RFServerGetOptimizeMode(_RFServer* s) { return Server(s).OptimizeMode; }
	internal static void RFServerSetBaseAudioPort(_RFServer* s, int port) { Server(s).BaseAudioPort = port; }
	internal static void RFServerSetDisableAirPlay(_RFServer* s, bool disable) { Server(s).DisableAirPlay = disable; }
	internal static void RFServerSetDisableChromecast(_RFServer* s, bool disable) { Server(s).DisableChromecast = disable; }
	internal static void RFServerSetDisableMiracast(_RFServer* s, bool disable) { Server(s).DisableMiracast = disable; }
	internal static void RFServerSetEnableRemoteBroadcast(_RFServer* s, bool enable) { Server(s).RemoteBroadcast = enable; }
	internal static void RFServerSetEnableStudentBroadcast(_RFServer* s, bool enable) { Server(s).StudentBroadcast = enable; }
	internal static void RFServerSetDeviceStartupVisibilityMode(_RFServer* s, _RFDeviceStartupVisibility mode) { Server(s).StartupVisibilityMode = mode; }
	internal static void RFServerSetMaxClients(_RFServer* s, int maxClients) { Server(s).MaxClients = maxClients; }
	internal static int RFServerGetMaxConnections(_RFServer* s) { return Server(s).MaxClients; }
	internal static void RFServerSetRoundRobin(_RFServer* s, bool enable) { Server(s).RoundRobin = enable; }
	internal static void RFServerSetUseExternalVideoPlayer(_RFServer* s, bool enable) { Server(s).UseExternalVideoPlayer = enable; }
	internal static void RFServerSetVideoPlaybackMode(_RFServer* s, _RFServerVideoPlaybackMode mode) { Server(s).UseExternalVideoPlayer = (int)mode != 0; }
	internal static void RFServerSetPRD(_RFServer* s, byte prd, ulong value) { Server(s).Prd = prd != 0; Server(s).PrdValue = value; }
	internal static void RFServerBeginTransaction(_RFServer* s) { Server(s).Transactions++; }
	internal static void RFServerEndTransaction(_RFServer* s) { Server(s).Transactions--; }
	internal static void RFServerBringToFront(_RFServer* s) { Server(s).AlwaysOnTop = true; }
	internal static void RFServerSendToBack(_RFServer* s) { Server(s).AlwaysOnTop = false; }
	internal static void RFServerSetAlwaysOnTop(_RFServer* s, bool value) { Server(s).AlwaysOnTop = value; }
	internal static void RFServerSetShowClientName(_RFServer* s, int value) { Server(s).ShowClientName = value; }
	internal static void RFServerSetDefaultScaling(_RFServer* s, int value) { Server(s).DefaultScaling = value; }
	internal static void RFServerSetDefaultIsFullscreen(_RFServer* s, bool value) { Server(s).DefaultIsFullscreen = value; }
	internal static void RFServerSetShowFrame(_RFServer* s, bool value) { Server(s).ShowFrame = value; }
	internal static void RFServerSetUseDesktopForFullscreenBackground(_RFServer* s, bool value) { Server(s).UseDesktopForFullscreenBackground = value; }
	internal static void RFServerSetLaunchAtLogin(_RFServer* s, bool value) { Server(s).LaunchAtLogin = value; }
	internal static void RFServerSetShowQuickConnectWindow(_RFServer* s, bool value) { Server(s).ShowQuickConnectWindow = value; }
	internal static bool RFServerGetShowQuickConnectWindow(_RFServer* s) { return Server(s).ShowQuickConnectWindow; }
	internal static bool RFServerGetFullScreen(_RFServer* s) { return Server(s).FullScreen; }
	internal static bool RFServerClassHubGetHideIntroWindow(_RFServer* s) { return Server(s).Setting("ClassHubHideIntroWindow") == "1"; }
	internal static void RFServerClassHubSetHideIntroWindow(_RFServer* s, bool hide) { Server(s).KeepSetting("ClassHubHideIntroWindow", hide ? "1" : "0"); }
	internal static void RFServerSetRemoteDisplayQuickConnectCode(_RFServer* s, _SQString* code) { Server(s).QuickConnectCode = SQStringValue(code); }

	/// <summary>
	/// Only this stand-in engine's own store can be read; there is no earlier version's store on
	/// this machine to migrate from.
	/// </summary>
	internal static bool RFServerCanMigrateFromRF2(_RFServer* s) { return false; }
	internal static void RFServerMigrateFromRF2(_RFServer* s) { }

	/// <summary>
	/// Returns a new string the caller owns, or null when the key has no value.
	/// </summary>
	internal static _SQString* RFServerGetValueFromKVStoreAsString(_RFServer* s, _SQString* key, bool useSecure) {
		EngineServer e = Server(s);
		string value;
		lock (e.Lock) {
			if (!e.Store[useSecure ? 1 : 0].TryGetValue(SQStringValue(key), out value))
				return null;
		}
		return SQStringCreate(value);
	}

	/// <summary>
	/// A deferred value is written to the file with the next value that is not deferred, or at
	/// stop.
	/// </summary>
	internal static void RFServerStoreValueInKVStore(_RFServer* s, _SQString* key, _SQString* value, bool useSecure, bool deferPersist) {
		EngineServer e = Server(s);
		lock (e.Lock) {
			e.Store[useSecure ? 1 : 0][SQStringValue(key)] = SQStringValue(value);
			if (!deferPersist)
				e.PersistStore();
		}
	}

	/// <summary>
	/// The receiver's address: the first IPv4 address of the preferred interfaces, else of the
	/// included ones, else of any interface that is up.
	/// </summary>
	internal static string EngineBroadcastAddress(EngineServer e) {
		IEnumerable<NetworkInterface> up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
		foreach (IEnumerable<NetworkInterface> candidates in new[] { up.Where(n => e.PreferredInterfaces.Contains(n.Id)), up.Where(n => e.IncludedInterfaces.Contains(n.Id)), up, NetworkInterface.GetAllNetworkInterfaces() }) {
			foreach (NetworkInterface n in candidates)
				foreach (UnicastIPAddressInformation address in n.GetIPProperties().UnicastAddresses)
					if (address.Address.AddressFamily == AddressFamily.InterNetwork)
						return address.Address.ToString();
		}
		return "0.0.0.0";
	}

	internal static _SQString* RFServerGetBroadcastIP(_RFServer* s) {
		return SQStringCreate(EngineBroadcastAddress(Server(s)));
	}

	/// <summary>
	/// Each interface maps its id to a dictionary of its name and whether it is included and
	/// preferred.
	/// </summary>
	internal static _SQDictionary* RFServerCopyNetworkInterfaces(_RFServer* s) {
		EngineServer e = Server(s);
		_SQDictionary* interfaces = SQDictionaryCreate();
		foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces()) {
			if (n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
				continue;
			SQDictionarySetObjectForKey(interfaces, SQStringCreate(n.Id), SQDictionaryWith(
				"name", n.Name,
				"included", (e.IncludedInterfaces.Count == 0 || e.IncludedInterfaces.Contains(n.Id)) ? "1" : "0",
				"priority", e.PreferredInterfaces.Contains(n.Id) ? "1" : "0"));
		}
		return interfaces;
	}

	/// <summary>
	/// An empty included list includes every interface. The choice is kept for the next start.
	/// </summary>
	internal static void RFServerSetNetworkInterfaces(_RFServer* s, _SQString* included, _SQString* preferred) {
		EngineServer e = Server(s);
		e.SetInterfaces(SQStringValue(included), SQStringValue(preferred));
		e.KeepSetting("IncludedNetworkInterfaces", SQStringValue(included) ?? "");
		e.KeepSetting("PreferredNetworkInterfaces", SQStringValue(preferred) ?? "");
		if (e.Callbacks.networkListUpdated != null)
			e.Callbacks.networkListUpdated(s, e.Context);
	}

	/// <summary>
	/// What the engine has cached for each client: the frames it received and their bytes. This
	/// engine keeps no pre-cache or disk cache.
	/// </summary>
	internal static _SQDictionary* RFServerCopyPreCacheStatus(_RFServer* s) {
		EngineServer e = Server(s);
		_SQDictionary* status = SQDictionaryCreate();
		lock (e.Lock) {
			foreach (EngineClient c in e.Clients.Values)
				SQDictionarySetObjectForKey(status, SQStringCreate(c.Index.ToString()), SQDictionaryWith(
					"inboundCount", c.InboundCount.ToString(), "inboundSize", c.InboundSize.ToString(),
					"preCacheCount", "0", "preCacheSize", "0", "diskCacheCount", "0", "diskCacheSize", "0"));
		}
		return status;
	}

	internal static void RFServerGetDevices(_RFServer* s) {
	}

	internal static int RFServerGetActiveConnections(_RFServer* s) {
		return Server(s).Clients.Count;
	}

	internal static bool RFServerDoesClientHaveMirroringConnection(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c != null && c.MirroringSetup;
	}

	internal static ulong RFServerGetDeviceType(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null ? 0 : c.DeviceType;
	}

	/// <summary>
	/// This engine has one frame for each device type, so a client's valid frames are its own type.
	/// </summary>
	internal static ulong RFServerGetValidDeviceTypes(_RFServer* s, int clientIndex) {
		return RFServerGetDeviceType(s, clientIndex);
	}

	internal static _SQString* RFServerGetDeviceName(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null || c.Name == null ? null : SQStringCreate(c.Name);
	}

	internal static _SQString* RFServerGetDeviceId(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null || c.Id == null ? null : SQStringCreate(c.Id);
	}

	internal static int RFServerIsClientVisibile(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c != null && c.Visible ? 1 : 0;
	}

	/// <summary>
	/// Tells the wrapper that a client's state is new, as the engine does when the client connects
	/// and whenever its visibility, emphasis, startup visibility, forced orientation, frame, scale
	/// or recording wish changes, here or from a director.
	/// </summary>
	internal static void EngineClientUpdated(EngineServer e, EngineClient c) {
		e.Callbacks.remoteDeviceUpdate(e.Handle, c.Index, e.Context);
	}

	internal static void RFServerSetClientVisibility(_RFServer* s, int clientIndex, bool visible) {
		EngineClient c = Server(s).Client(clientIndex);
		if (c != null && c.Visible != visible) {
			c.Visible = visible;
			EngineClientUpdated(Server(s), c);
		}
	}

	internal static int RFServerIsClientEmphasized(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null ? 0 : c.Emphasized;
	}

	internal static void RFServerSetClientEmphasized(_RFServer* s, int clientIndex, int emphasized) {
		EngineClient c = Server(s).Client(clientIndex);
		if (c != null && c.Emphasized != emphasized) {
			c.Emphasized = emphasized;
			EngineClientUpdated(Server(s), c);
		}
	}

	internal static int RFServerGetClientForcedOrientation(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null ? 0 : c.ForcedOrientation;
	}

	internal static void RFServerSetClientForcedOrientation(_RFServer* s, int clientIndex, int forcedOrientation) {
		EngineClient c = Server(s).Client(clientIndex);
		if (c != null && c.ForcedOrientation != forcedOrientation) {
			c.ForcedOrientation = forcedOrientation;
			EngineClientUpdated(Server(s), c);
		}
	}

	internal static _RFDeviceStartupVisibility RFServerGetClientStartupVisibility(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null ? 0 : c.StartupVisibility;
	}

	/// <summary>
	/// Deciding a client's startup visibility also shows or hides it.
	/// </summary>
	internal static void RFServerSetClientStartupVisibility(_RFServer* s, int clientIndex, _RFDeviceStartupVisibility visibility) {
		EngineClient c = Server(s).Client(clientIndex);
		if (c == null)
			return;
		bool visible = c.Visible;
		if (visibility != _RFDeviceStartupVisibility.RFDeviceStartupVisibilityPrompt)
			c.Visible = visibility == _RFDeviceStartupVisibility.RFDeviceStartupVisibilityShow;
		if (c.StartupVisibility != visibility || c.Visible != visible) {
			c.StartupVisibility = visibility;
			EngineClientUpdated(Server(s), c);
		}
	}

	internal static _SQString* RFServerGetClientDeviceFrame(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null || c.Frame == null ? null : SQStringCreate(c.Frame);
	}

	internal static void RFServerSetClientDeviceFrame(_RFServer* s, int clientIndex, _SQString* frame) {
		EngineClient c = Server(s).Client(clientIndex);
		if (c != null && c.Frame != SQStringValue(frame)) {
			c.Frame = SQStringValue(frame);
			EngineClientUpdated(Server(s), c);
		}
	}

	internal static int RFServerGetClientScaleMode(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c == null ? 0 : c.ScaleMode;
	}

	internal static int RFServerGetClientWantsToBeRecording(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c != null && c.WantsToBeRecording ? 1 : 0;
	}

	/// <summary>
	/// Tears down what the client streams, then drops the connection.
	/// </summary>
	internal static void RFServerRemoveAllConnectionsForClient(_RFServer* s, int clientIndex) {
		EngineServer e = Server(s);
		EngineClient c = e.Client(clientIndex);
		if (c == null)
			return;
		if (e.Recorder.ClientIndex == clientIndex)
			RFServerRecordingStopClient(s, true, true, clientIndex);
		if (c.VideoSetup) {
			c.VideoSetup = false;
			e.Callbacks.videoDisableClient(s, clientIndex, e.Context);
		}
		if (c.MirroringSetup) {
			c.MirroringSetup = false;
			e.Callbacks.mirroringDisableClient(s, clientIndex, e.Context);
		}
		if (c.AudioSetup) {
			c.AudioSetup = false;
			e.Callbacks.audioClientTeardown(s, clientIndex, e.Context);
		}
		lock (e.Lock)
			e.Clients.Remove(clientIndex);
		e.Callbacks.clientDisconnected(s, clientIndex, e.Context);
	}

	internal static void RFServerRemoveAllConnections(_RFServer* s) {
		foreach (int index in Server(s).Clients.Keys.ToList())
			RFServerRemoveAllConnectionsForClient(s, index);
	}

	internal static bool RFServerIsPlayingVideoForClient(_RFServer* s, int clientIndex) {
		EngineClient c = Server(s).Client(clientIndex);
		return c != null && c.VideoPlaying;
	}

	internal static bool RFServerIsPlayingVideo(_RFServer* s) {
		return Server(s).Clients.Values.Any(c => c.VideoPlaying);
	}

	/// <summary>
	/// Video states as the engine reports them: 0 stopped, 1 playing, 2 paused.
	/// </summary>
	internal static void EngineSetVideoPlaying(_RFServer* s, EngineClient c, bool playing) {
		EngineServer e = Server(s);
		if (c == null || !c.VideoSetup)
			return;
		c.VideoPlaying = playing;
		e.Callbacks.videoChangeState(s, playing ? 1 : 2, c.Index, e.Context);
	}

	internal static void RFServerPlayVideoForClient(_RFServer* s, int clientIndex) { EngineSetVideoPlaying(s, Server(s).Client(clientIndex), true); }
	internal static void RFServerPauseVideoForClient(_RFServer* s, int clientIndex) { EngineSetVideoPlaying(s, Server(s).Client(clientIndex), false); }

	internal static void RFServerPlayVideo(_RFServer* s) {
		foreach (EngineClient c in Server(s).Clients.Values.ToList())
			EngineSetVideoPlaying(s, c, true);
	}

	internal static void RFServerPauseVideo(_RFServer* s) {
		foreach (EngineClient c in Server(s).Clients.Values.ToList())
			EngineSetVideoPlaying(s, c, false);
	}

	internal static void RFServerSeekVideoForClient(_RFServer* s, double time, int clientIndex) {
		EngineServer e = Server(s);
		EngineClient c = e.Client(clientIndex);
		if (c == null || !c.VideoSetup)
			return;
		c.VideoPosition = Math.Max(0, Math.Min(time, c.VideoDuration));
		e.Callbacks.videoSeek(s, c.VideoPosition, clientIndex, e.Context);
		e.Callbacks.videoProgress(s, c.VideoDuration, c.VideoPosition, c.VideoDuration, c.VideoDuration, clientIndex, e.Context);
	}

	internal static void RFServerSeekVideo(_RFServer* s, double time) {
		foreach (EngineClient c in Server(s).Clients.Values.ToList())
			RFServerSeekVideoForClient(s, time, c.Index);
	}

	internal static void RFServerAddLocalAudioClient(_RFServer* s, _RFLocalAudioConnection* connection) {
		Server(s).LocalAudio = connection;
		EngineLocalConnectionStart(connection->state);
	}

	internal static void RFServerRemoveLocalAudioClient(_RFServer* s) {
		EngineServer e = Server(s);
		if (e.LocalAudio != null)
			EngineLocalConnectionStop(e.LocalAudio->state);
		e.LocalAudio = null;
	}

	internal static void RFServerAddLocalCameraClient(_RFServer* s, _RFLocalCameraConnection* connection) {
		Server(s).LocalCamera = connection;
		EngineLocalConnectionStart(connection->state);
	}

	internal static void RFServerRemoveLocalCameraClient(_RFServer* s) {
		EngineServer e = Server(s);
		if (e.LocalCamera != null)
			EngineLocalConnectionStop(e.LocalCamera->state);
		e.LocalCamera = null;
	}

	/// <summary>
	/// The connection that shares this computer's screen with the devices.
	/// </summary>
	internal static _RFLocalDisplayConnection* RFLocalDisplayConnectionCreate() {
		return EngineHandle<_RFLocalDisplayConnection>(new object());
	}

	internal static void RFServerAddLocalDisplayClient(_RFServer* s, _RFLocalDisplayConnection* connection) { Server(s).LocalDisplay = connection; }
	internal static void RFServerRemoveLocalDisplayClient(_RFServer* s) { Server(s).LocalDisplay = null; }

	/// <summary>
	/// Ends a remote's pairing request: the authorization callback with the id -1 says so.
	/// </summary>
	internal static void EngineEndPairing(EngineServer e, EngineRemote remote) {
		e.PendingRemotes.Remove(remote.Id);
		_SQString* name = SQStringCreate(remote.Name);
		e.Callbacks.remoteAuthorization(e.Handle, name, -1, e.Context);
		SQObjectRelease(name);
	}

	/// <summary>
	/// The code must be the one the remote shows. A wrong code leaves the request pending.
	/// </summary>
	internal static void RFServerSendRemotePairCode(_RFServer* s, int remoteId, _SQString* code) {
		EngineServer e = Server(s);
		EngineRemote remote;
		if (!e.PendingRemotes.TryGetValue(remoteId, out remote) || remote.Code != SQStringValue(code))
			return;
		EngineEndPairing(e, remote);
		e.PairedRemotes[remoteId] = remote.Name;
		e.Director = remote;
		e.Callbacks.remoteDidConnect(s, SQStringCreate(remote.Name), remoteId, e.Context);
	}

	internal static void RFServerDenyRemotePairing(_RFServer* s, int remoteId) {
		EngineRemote remote;
		if (Server(s).PendingRemotes.TryGetValue(remoteId, out remote))
			EngineEndPairing(Server(s), remote);
	}

	internal static void RFServerUnpairDevice(_RFServer* s, int remoteId) {
		EngineServer e = Server(s);
		e.PairedRemotes.Remove(remoteId);
		if (e.Director != null && e.Director.Id == remoteId) {
			e.Director = null;
			e.Callbacks.remoteDidDisconnect(s, remoteId, e.Context);
		}
	}

	/// <summary>
	/// Each paired remote maps its id to a dictionary of its id and name.
	/// </summary>
	internal static _SQDictionary* RFServerGetPairedRemotes(_RFServer* s) {
		_SQDictionary* remotes = SQDictionaryCreate();
		foreach (KeyValuePair<int, string> remote in Server(s).PairedRemotes)
			SQDictionarySetObjectForKey(remotes, SQStringCreate(remote.Key.ToString()), SQDictionaryWith("id", remote.Key.ToString(), "name", remote.Value));
		return remotes;
	}

	internal static bool RFServerHasDirectorConnection(_RFServer* s) {
		return Server(s).Director != null;
	}

	internal static _SQString* RFServerGetConnectedDirectorName(_RFServer* s) {
		EngineRemote director = Server(s).Director;
		return director == null ? null : SQStringCreate(director.Name);
	}

	internal static int RFServerUpdateStudentDevicesCount(_RFServer* s) {
		return Server(s).Clients.Count;
	}

	/// <summary>
	/// Miracast needs a wireless adapter that this engine does not drive.
	/// </summary>
	internal static bool RFServerIsMiracastSupported(_RFServer* s) {
		return false;
	}

	/// <summary>
	/// A cast session keeps the context it was opened with in its first field.
	/// </summary>
	internal static void* CastServerApplicationSessionGetContext(CastServerApplicationSession* session) {
		return *(void**)session;
	}

	/// <summary>
	/// The licence service refuses every key.
	/// </summary>
	internal static bool RFServerValidateLicenseKey(_RFServer* s, _SQString* key) {
		return false;
	}
}
