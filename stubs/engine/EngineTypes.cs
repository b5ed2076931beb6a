// Stand-in for the native receiver engine's types: the opaque handles of the server, its strings,
// dictionaries and pixel buffers, the two render managers and the capture objects, the native
// enums, and the table of callbacks the wrapper registers. Each handle points at a small native
// block that holds a GCHandle to the engine's managed state.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Declares the engine's types as plain C# structs and enums: each handle is a struct with one
/// pointer-sized field, the pixel buffer keeps its planes as raw byte pointers, and both the render
/// manager's table and the server's callback table are structs of unmanaged function pointers that
/// callers invoke through the named field.
/// </summary>
public struct _RFServer { internal IntPtr state; }
public struct _SQString { internal IntPtr state; }
public struct _SQDictionary { internal IntPtr state; }
public struct _RFD3DRenderManager { internal IntPtr state; }
public struct _RFD3D9Renderer { internal IntPtr state; }
public struct _RFLocalCameraConnection { internal IntPtr state; }
public struct _RFLocalAudioConnection { internal IntPtr state; }
public struct _RFLocalDisplayConnection { internal IntPtr state; }
public struct _SQPixelBufferTransform { internal IntPtr state; }
public struct RFWinAudioInputNotificationClient { internal IntPtr state; }

/// <summary>
/// A decoded frame: its format, size and up to three planes of pixels.
/// </summary>
public unsafe struct _SQPixelBuffer {
	internal SQPixelBufferType type;
	internal uint width;
	internal uint height;
	internal uint numberOfPlanes;
	internal bool preservePlanes;
	internal byte* plane0;
	internal byte* plane1;
	internal byte* plane2;
}

/// <summary>
/// The local connection is the first field of each capture object, as Module1 reads it.
/// </summary>
public unsafe struct _RFWindowsCameraCapture {
	internal _RFLocalCameraConnection* localConnection;
	internal IntPtr state;
}

public unsafe struct _RFWindowsMicrophoneCapture {
	internal _RFLocalAudioConnection* localConnection;
	internal IntPtr state;
}

/// <summary>
/// The Direct3D 11 render manager, driven through its function table.
/// </summary>
public unsafe struct RFDX11RenderManager {
	public RFDX11RenderManagerVtbl vptr;
	internal IntPtr state;
}

public unsafe struct RFDX11RenderManagerVtbl {
	public delegate*<RFDX11RenderManager*, int, uint, uint, uint, uint, uint, int> createMirroringRenderer;
	public delegate*<RFDX11RenderManager*, int, uint, uint, uint, uint, uint, int> createVideoRenderer;
	public delegate*<RFDX11RenderManager*, bool, void> setShowWatermark;
	public delegate*<RFDX11RenderManager*, int, void> destroyRenderer;
	public delegate*<RFDX11RenderManager*, void> dumpDirectX11Data;
	public delegate*<RFDX11RenderManager*, int, void> forceRebuildMirroringRenderer;
	public delegate*<RFDX11RenderManager*, int, void> forceRebuildVideoRenderer;
	public delegate*<RFDX11RenderManager*, int, int> renderMirroringRenderer;
	public delegate*<RFDX11RenderManager*, int, int> renderVideoRenderer;
	public delegate*<RFDX11RenderManager*, int, uint, uint, int> updateMirroringRendererWindowSize;
	public delegate*<RFDX11RenderManager*, int, uint, uint, int> updateVideoRendererWindowSize;
}

/// <summary>
/// The server callbacks the wrapper registers with RFServerSetCallbacks; each is called with the
/// context given there.
/// </summary>
public unsafe struct _RFServerCallbacks {
	public delegate*<_RFServer*, void*, void> serverWillStart;
	public delegate*<_RFServer*, void*, void> serverStarted;
	public delegate*<_RFServer*, void*, void> serverWillStop;
	public delegate*<_RFServer*, void*, void> serverStopped;
	public delegate*<_RFServer*, int, void*, void> clientConnected;
	public delegate*<_RFServer*, int, void*, void> clientDisconnected;
	public delegate*<_RFServer*, int, void*, void> clientVisibilityRequest;
	public delegate*<_RFServer*, sbyte*, void*, void> showOnscreenCode;
	public delegate*<_RFServer*, void*, void> hideOnscreenCode;
	public delegate*<_RFServer*, void*, void> networkListUpdated;
	public delegate*<_RFServer*, byte*, uint, ulong, int, void*, void> audioDataReceived;
	public delegate*<_RFServer*, _AirplayAudioMode, int, int, int, int, int, void*, void> audioClientSetup;
	public delegate*<_RFServer*, int, void*, void> audioClientTeardown;
	public delegate*<_RFServer*, int, _SQString*, _SQString*, _SQString*, void*, void> audioSongInfo;
	public delegate*<_RFServer*, int, int, int, int, int, _RFServerDeviceOrientation, _SQString*, int, void*, void> mirroringSetClientFrame;
	public delegate*<_RFServer*, _SQPixelBuffer*, int, void*, void> mirroringPixelBuffer;
	public delegate*<_RFServer*, int, void*, void> mirroringBlankClient;
	public delegate*<_RFServer*, int, void*, void> mirroringDisableClient;
	public delegate*<_RFServer*, int, int, int, _SQString*, int, void*, void> videoSetClientFrame;
	public delegate*<_RFServer*, _SQPixelBuffer*, int, void*, void> videoPixelBuffer;
	public delegate*<_RFServer*, byte*, ulong, int, void*, void> videoJpeg;
	public delegate*<_RFServer*, int, int, void*, void> videoChangeState;
	public delegate*<_RFServer*, double, int, void*, void> videoSeek;
	public delegate*<_RFServer*, double, double, double, double, int, void*, void> videoProgress;
	public delegate*<_RFServer*, int, void*, void> videoDisableClient;
	public delegate*<_RFServer*, int, void*, double> videoPlaybackDuration;
	public delegate*<_RFServer*, double*, double*, int, void*, void> videoPlaybackLoaded;
	public delegate*<_RFServer*, int, void*, double> videoPlaybackPosition;
	public delegate*<_RFServer*, int, void*, double> videoPlaybackRate;
	public delegate*<_RFServer*, double, int, void*, void> videoPlaybackSetPosition;
	public delegate*<_RFServer*, double, int, void*, void> videoPlaybackSetRate;
	public delegate*<_RFServer*, double, int, void*, void> videoPlaybackSetVolume;
	public delegate*<_RFServer*, int, void*, double> videoPlaybackVolume;
	public delegate*<_RFServer*, _SQString*, double, int, void*, void> videoPlaybackWantsToPlay;
	public delegate*<_RFServer*, int, void*, void> videoPlaybackWantsToStop;
	public delegate*<_RFServer*, _RFRecorderState, _RFRecorderState, void*, void> recorderChangedState;
	public delegate*<_RFServer*, sbyte*, sbyte*, void*, void> recorderFileReady;
	public delegate*<_RFServer*, ulong, ulong, void*, void> recorderProgress;
	public delegate*<_RFServer*, _SQString*, int, void*, void> remoteAuthorization;
	public delegate*<_RFServer*, int, void*, void> remoteDeviceUpdate;
	public delegate*<_RFServer*, _SQString*, int, void*, void> remoteDidConnect;
	public delegate*<_RFServer*, int, void*, void> remoteDidDisconnect;
	public delegate*<_RFServer*, void*, void> remoteLayoutUpdate;
}

public enum SQPixelBufferType {
	kSQPixelBufferType_32ARGB,
	kSQPixelBufferType_BGRA,
	kSQPixelBufferType_RGBA,
	kSQPixelBufferType_RGBX,
	kSQPixelBufferType_YUY2,
	kSQPixelBufferType_NV12,
	kSQPixelBufferType_NV21,
	kSQPixelBufferType_Y420,
	kSQPixelBufferType_YV12,
}

public enum _RFServerDeviceOrientation {
	RFServerDeviceOrientationUnknown,
	RFServerDeviceOrientationPortraitTop,
	RFServerDeviceOrientationPortraitBottom,
	RFServerDeviceOrientationLandscapeLeft,
	RFServerDeviceOrientationLandscapeRight,
}

public enum _RFRecorderState {
	RFRecorderStateStopped,
	RFRecorderStateStarted,
}

public enum _AirplayAudioMode {
	AirplayAudioModeMusic,
	AirplayAudioModeMirroring,
}

public enum _RFDeviceStartupVisibility {
	RFDeviceStartupVisibilityPrompt,
	RFDeviceStartupVisibilityShow,
	RFDeviceStartupVisibilityHide,
	RFDeviceStartupVisibilityIgnore,
}

public enum _RFServerVideoPlaybackMode {
}

public enum _SQLogLevel {
	Error,
	Warning,
	Info,
	Debug,
	Verbose,
}

public enum DebugLogLevel {
	Info,
	Debug,
	Verbose,
}
