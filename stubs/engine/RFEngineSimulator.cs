// Stand-in for the devices, remotes and capture hardware around the native engine. A test or the
// example plays a device through these entry points; the engine then raises the same callbacks the
// real engine raises when a device on the network does the same. They act on the receiver that
// the wrapper registered with RegisterInstance.
using System;
using System.Runtime.InteropServices;
using RFServerWrapper;

/// <summary>
/// What a device sees of the receiver when it looks for one on the network.
/// </summary>
public class RFEngineAdvertisement {
	public string Name, Address;
	public bool RequiresPassword, AirPlay, Chromecast, Miracast, RemoteBroadcast, StudentBroadcast;
	public int PasswordMode, OptimizeMode, BaseAudioPort, StartupVisibility;
}

public static unsafe class RFEngineSimulator {
	static EngineServer Receiver {
		get { return EngineServer.Registered; }
	}

	/// <summary>
	/// The registered receiver as a device finds it: null when it is not running.
	/// </summary>
	public static RFEngineAdvertisement Browse() {
		return Receiver == null ? null : Receiver.Advertisement;
	}

	/// <summary>
	/// A device connects, with the password or on-screen code it was given. It is refused (-1) when
	/// the receiver is not running or full, or when the password is wrong; with the on-screen code
	/// mode a refused device makes the receiver show a new code. On success it gets the client index,
	/// and the receiver's startup visibility mode decides whether it is shown, hidden or waits for the
	/// teacher.
	/// </summary>
	public static int ConnectDevice(string name, RFWinClientDeviceType type, string id = null, string password = null) {
		EngineServer e = Receiver;
		EngineClient c;
		lock (e.Lock) {
			if (!e.Running || e.Clients.Count >= e.MaxClients)
				return -1;
			if (e.PasswordMode == 1 && password != e.Password)
				return -1;
			if (e.PasswordMode == 2 && (e.OnscreenCode == null || password != e.OnscreenCode)) {
				e.OnscreenCode = new Random().Next(0, 10000).ToString("D4");
				IntPtr code = Marshal.StringToHGlobalAnsi(e.OnscreenCode);
				e.Callbacks.showOnscreenCode(e.Handle, (sbyte*)code, e.Context);
				Marshal.FreeHGlobal(code);
				return -1;
			}
			c = new EngineClient { Index = e.NextIndex++, Id = id, Name = name, DeviceType = (ulong)type, StartupVisibility = e.StartupVisibilityMode };
			c.Visible = c.StartupVisibility == _RFDeviceStartupVisibility.RFDeviceStartupVisibilityShow;
			e.Clients[c.Index] = c;
		}
		if (e.OnscreenCode != null) {
			e.OnscreenCode = null;
			e.Callbacks.hideOnscreenCode(e.Handle, e.Context);
		}
		e.Callbacks.clientConnected(e.Handle, c.Index, e.Context);
		Module1.EngineClientUpdated(e, c);
		if (c.StartupVisibility == _RFDeviceStartupVisibility.RFDeviceStartupVisibilityPrompt)
			e.Callbacks.clientVisibilityRequest(e.Handle, c.Index, e.Context);
		return c.Index;
	}

	/// <summary>
	/// The device starts mirroring, or turns: it sets the size of its screen and its rotation.
	/// </summary>
	public static void SetMirroringFrame(int clientIndex, int width, int height, int rotation = 0) {
		EngineServer e = Receiver;
		EngineClient c = e.Client(clientIndex);
		c.MirroringSetup = true;
		c.Width = width;
		c.Height = height;
		_SQString* name = Module1.SQStringCreate(c.Name);
		e.Callbacks.mirroringSetClientFrame(e.Handle, width, height, 0, 0, rotation, _RFServerDeviceOrientation.RFServerDeviceOrientationUnknown, name, clientIndex, e.Context);
		Module1.SQObjectRelease(name);
	}

	/// <summary>
	/// The device sends a frame of its screen, in one colour, mirrored or as video.
	/// </summary>
	public static void SendFrame(int clientIndex, byte red, byte green, byte blue, bool video = false) {
		EngineServer e = Receiver;
		EngineClient c = e.Client(clientIndex);
		_SQPixelBuffer* pb = Module1.SQPixelBufferCreate(SQPixelBufferType.kSQPixelBufferType_BGRA, (uint)c.Width, (uint)c.Height);
		byte[] pixels = new byte[c.Width * c.Height * 4];
		for (int i = 0; i < pixels.Length; i += 4) {
			pixels[i] = blue;
			pixels[i + 1] = green;
			pixels[i + 2] = red;
			pixels[i + 3] = 255;
		}
		Marshal.Copy(pixels, 0, (IntPtr)pb->plane0, pixels.Length);
		lock (e.Lock) {
			c.LastFrame = pixels;
			c.LastFrameWidth = c.Width;
			c.LastFrameHeight = c.Height;
			c.InboundCount++;
			c.InboundSize += pixels.Length;
		}
		Module1.EngineRecordFrame(e, c);
		if (video)
			e.Callbacks.videoPixelBuffer(e.Handle, pb, clientIndex, e.Context);
		else
			e.Callbacks.mirroringPixelBuffer(e.Handle, pb, clientIndex, e.Context);
		Module1.SQPixelBufferDestroy(pb);
	}

	/// <summary>
	/// The device sends a video of the given size and length and starts playing it.
	/// </summary>
	public static void PlayVideo(int clientIndex, int width, int height, double duration) {
		EngineServer e = Receiver;
		EngineClient c = e.Client(clientIndex);
		c.VideoSetup = true;
		c.Width = width;
		c.Height = height;
		c.VideoDuration = duration;
		c.VideoPosition = 0;
		e.Callbacks.videoSetClientFrame(e.Handle, width, height, 0, null, clientIndex, e.Context);
		Module1.RFServerPlayVideoForClient(e.Handle, clientIndex);
		e.Callbacks.videoProgress(e.Handle, duration, 0, duration, duration, clientIndex, e.Context);
	}

	/// <summary>
	/// The device stops its video.
	/// </summary>
	public static void StopVideo(int clientIndex) {
		EngineServer e = Receiver;
		EngineClient c = e.Client(clientIndex);
		c.VideoPlaying = false;
		c.VideoSetup = false;
		e.Callbacks.videoChangeState(e.Handle, 0, clientIndex, e.Context);
		e.Callbacks.videoDisableClient(e.Handle, clientIndex, e.Context);
	}

	/// <summary>
	/// The device streams audio and tells what is playing.
	/// </summary>
	public static void StreamAudio(int clientIndex, string artist, string album, string track) {
		EngineServer e = Receiver;
		e.Client(clientIndex).AudioSetup = true;
		e.Callbacks.audioClientSetup(e.Handle, _AirplayAudioMode.AirplayAudioModeMusic, 44100, 2, 352, 11025, clientIndex, e.Context);
		_SQString* a = Module1.SQStringCreate(artist), b = Module1.SQStringCreate(album), t = Module1.SQStringCreate(track);
		e.Callbacks.audioSongInfo(e.Handle, clientIndex, a, b, t, e.Context);
		Module1.SQObjectRelease(a);
		Module1.SQObjectRelease(b);
		Module1.SQObjectRelease(t);
	}

	/// <summary>
	/// The device disconnects.
	/// </summary>
	public static void DisconnectDevice(int clientIndex) {
		Module1.RFServerRemoveAllConnectionsForClient(Receiver.Handle, clientIndex);
	}

	/// <summary>
	/// A remote asks to pair, showing the code the teacher must enter. Returns its id.
	/// </summary>
	public static int RequestRemotePairing(string name, string code) {
		EngineServer e = Receiver;
		EngineRemote remote = new EngineRemote { Id = e.NextRemoteId++, Name = name, Code = code };
		e.PendingRemotes[remote.Id] = remote;
		_SQString* remoteName = Module1.SQStringCreate(name);
		e.Callbacks.remoteAuthorization(e.Handle, remoteName, remote.Id, e.Context);
		Module1.SQObjectRelease(remoteName);
		return remote.Id;
	}

	/// <summary>
	/// The connected director sends a client's state from its app: shown or hidden, emphasized or
	/// not, its scale mode and whether it wants to be recorded. Any other remote changes nothing.
	/// </summary>
	public static void DirectorUpdateClient(int remoteId, int clientIndex, bool visible, bool emphasized, int scaleMode, bool wantsToBeRecording) {
		EngineServer e = Receiver;
		EngineClient c = e.Client(clientIndex);
		if (e.Director == null || e.Director.Id != remoteId || c == null)
			return;
		c.Visible = visible;
		c.Emphasized = emphasized ? 1 : 0;
		c.ScaleMode = scaleMode;
		c.WantsToBeRecording = wantsToBeRecording;
		Module1.EngineClientUpdated(e, c);
	}

	/// <summary>
	/// Whether a remote's pairing request is still waiting for an answer.
	/// </summary>
	public static bool IsRemotePairingPending(int remoteId) {
		return Receiver.PendingRemotes.ContainsKey(remoteId);
	}

	/// <summary>
	/// An audio input or a webcam is plugged in (name given) or out (name null).
	/// </summary>
	public static void PlugDevice(bool webcam, string id, string name) {
		var devices = webcam ? EngineCapture.Webcams : EngineCapture.AudioInputs;
		if (name == null)
			devices.Remove(id);
		else
			devices[id] = name;
		Module1.EngineDevicesChanged(webcam);
	}

	/// <summary>
	/// Whether the registered receiver's webcam or microphone capture runs, and with which device.
	/// </summary>
	public static bool IsCapturing(bool webcam, out string deviceId) {
		EngineCapture capture = EngineCapture.All.FindLast(c => c.Camera == webcam);
		deviceId = capture == null ? null : capture.DeviceId;
		return capture != null && capture.Running;
	}
}
