// Stand-in for the native engine's capture side: the webcam and microphone captures (RFWindows*),
// their local connections to the server, and the audio-input controller. The machine's audio
// inputs and webcams are the ones RFEngineSimulator plugs in; a capture only records whether it
// runs, with which device and at which volume.
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed unsafe class EngineLocalConnection {
	internal IntPtr Self;
	internal delegate*<void*, void*, void> Start, Stop;
	internal void* Context;
}

internal sealed unsafe class EngineCapture {
	internal static readonly SortedDictionary<string, string> AudioInputs = new SortedDictionary<string, string>();
	internal static readonly SortedDictionary<string, string> Webcams = new SortedDictionary<string, string>();
	internal static readonly List<EngineCapture> All = new List<EngineCapture>();

	internal bool Camera, Running;
	internal string DeviceId, DeviceName;
	internal double Volume = 1;
	internal delegate*<void*, void> DevicesChanged;
	internal void* Context;
}

internal unsafe partial class Module1 {
	internal static void* _globalAudioDeviceController;
	internal static void* mDNSServerStartedEvent;

	internal static EngineCapture Capture(IntPtr state) {
		return EngineState<EngineCapture>(state);
	}

	internal static void EngineLocalConnectionStart(IntPtr state) {
		EngineLocalConnection connection = EngineState<EngineLocalConnection>(state);
		connection.Start((void*)connection.Self, connection.Context);
	}

	internal static void EngineLocalConnectionStop(IntPtr state) {
		EngineLocalConnection connection = EngineState<EngineLocalConnection>(state);
		connection.Stop((void*)connection.Self, connection.Context);
	}

	static EngineCapture EngineCaptureCreate(bool camera, IntPtr* localConnection, IntPtr* state, void* self, delegate*<void*, void*, void> start, delegate*<void*, void*, void> stop, delegate*<void*, void> devicesChanged, void* context) {
		EngineCapture capture = new EngineCapture { Camera = camera, DevicesChanged = devicesChanged, Context = context };
		EngineCapture.All.Add(capture);
		IntPtr* connection = EngineHandle<IntPtr>(new EngineLocalConnection { Start = start, Stop = stop, Context = self });
		EngineState<EngineLocalConnection>(*connection).Self = (IntPtr)connection;
		*localConnection = (IntPtr)connection;
		*state = EngineRetain(capture);
		return capture;
	}

	/// <summary>
	/// The capture's local connection calls start and stop, with the capture as their context,
	/// when the server adds or removes it; devicesChanged is called with context when webcams come
	/// or go.
	/// </summary>
	internal static _RFWindowsCameraCapture* RFWindowsCameraCaptureCreate(delegate*<_RFLocalCameraConnection*, void*, void> start, delegate*<_RFLocalCameraConnection*, void*, void> stop, delegate*<void*, void> devicesChanged, void* context) {
		_RFWindowsCameraCapture* c = (_RFWindowsCameraCapture*)EngineAllocate(sizeof(_RFWindowsCameraCapture));
		EngineCaptureCreate(true, (IntPtr*)&c->localConnection, &c->state, c, (delegate*<void*, void*, void>)start, (delegate*<void*, void*, void>)stop, devicesChanged, context);
		return c;
	}

	/// <summary>
	/// As the camera capture; devicesChanged is called when audio inputs come or go.
	/// </summary>
	internal static _RFWindowsMicrophoneCapture* RFWindowsMicrophoneCaptureCreate(delegate*<_RFLocalAudioConnection*, void*, void> start, delegate*<_RFLocalAudioConnection*, void*, void> stop, delegate*<void*, void> devicesChanged, void* context) {
		_RFWindowsMicrophoneCapture* m = (_RFWindowsMicrophoneCapture*)EngineAllocate(sizeof(_RFWindowsMicrophoneCapture));
		EngineCaptureCreate(false, (IntPtr*)&m->localConnection, &m->state, m, (delegate*<void*, void*, void>)start, (delegate*<void*, void*, void>)stop, devicesChanged, context);
		return m;
	}

	static void* EngineAllocate(int size) {
		return (void*)System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
	}

	internal static void RFWindowsCameraCaptureSetDevice(_RFWindowsCameraCapture* c, sbyte* id, sbyte* name) {
		Capture(c->state).DeviceId = id == null ? null : new string(id);
		Capture(c->state).DeviceName = name == null ? null : new string(name);
	}

	internal static void RFWindowsCameraCaptureStart(_RFWindowsCameraCapture* c) { Capture(c->state).Running = true; }
	internal static void RFWindowsCameraCaptureStop(_RFWindowsCameraCapture* c) { Capture(c->state).Running = false; }

	/// <summary>
	/// A running capture whose webcam is gone stops.
	/// </summary>
	internal static void RFWindowsCameraCaptureCheckForLostDevice(_RFWindowsCameraCapture* c) {
		EngineCapture capture = Capture(c->state);
		if (capture.DeviceId != null && !EngineCapture.Webcams.ContainsKey(capture.DeviceId))
			capture.Running = false;
	}

	internal static void RFWindowsMicrophoneCaptureSetVolume(_RFWindowsMicrophoneCapture* m, double volume) { Capture(m->state).Volume = volume; }
	internal static void RFWindowsMicrophoneCaptureSetSelectedDevice(_RFWindowsMicrophoneCapture* m, _SQString* id) { Capture(m->state).DeviceId = SQStringValue(id); }
	internal static void RFWindowsMicrophoneCaptureStart(_RFWindowsMicrophoneCapture* m) { Capture(m->state).Running = true; }
	internal static void RFWindowsMicrophoneCaptureStop(_RFWindowsMicrophoneCapture* m) { Capture(m->state).Running = false; }

	/// <summary>
	/// Each device maps its id to a dictionary of its name and whether the capture has it selected.
	/// </summary>
	internal static _SQDictionary* EngineCopyDevices(IDictionary<string, string> devices, EngineCapture capture) {
		_SQDictionary* d = SQDictionaryCreate();
		foreach (KeyValuePair<string, string> device in devices)
			SQDictionarySetObjectForKey(d, SQStringCreate(device.Key), SQDictionaryWith("name", device.Value, "selected", device.Key == capture.DeviceId ? "1" : "0"));
		return d;
	}

	internal static _SQDictionary* RFWindowsCameraCaptureCopyDevices(_RFWindowsCameraCapture* c) { return EngineCopyDevices(EngineCapture.Webcams, Capture(c->state)); }

	/// <summary>
	/// The audio inputs the controller found.
	/// </summary>
	internal static _SQDictionary* RFWindowsMicrophoneCaptureCopyDevices(_RFWindowsMicrophoneCapture* m) {
		return EngineCopyDevices(EngineState<SortedDictionary<string, string>>(*(IntPtr*)_globalAudioDeviceController), Capture(m->state));
	}

	internal static void RFWinAudioInputControllerCreate() {
		_globalAudioDeviceController = EngineHandle<IntPtr>(EngineCapture.AudioInputs);
	}

	internal static void RFWinAudioInputNotificationClient_dtor(RFWinAudioInputNotificationClient* client) {
	}

	/// <summary>
	/// Tells every capture of that kind that the machine's devices changed.
	/// </summary>
	internal static void EngineDevicesChanged(bool camera) {
		foreach (EngineCapture capture in EngineCapture.All.Where(c => c.Camera == camera).ToList())
			if (capture.DevicesChanged != null)
				capture.DevicesChanged(capture.Context);
	}
}
