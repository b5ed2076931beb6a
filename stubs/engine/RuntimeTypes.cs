// Stand-in for the native types of the C++ runtime, ATL, MFC, protobuf, the Cast channel, the
// C++/CLI module start-up, Windows and its media APIs, and the renderer and capture structs that
// Module1 handles through pointers. A struct is sized where the code allocates it or reads its
// first bytes (the Windows ones at their x64 sizes); the rest are opaque. The enum values are
// those of the public FFmpeg, DXGI and Direct3D 9 headers.
using System;
using System.Runtime.InteropServices;

namespace std {
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct exception_ptr { }

	/// <summary>
	/// A function table pointer, then the what message.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct exception { }

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct runtime_error { }

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct _System_error { }

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct system_error { }

	internal struct ios_base {
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct failure { }
	}

	internal struct error_category { }

	/// <summary>
	/// The value, then the category.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct error_code { }

	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct error_condition { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct _Iterator_base12 { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct _Container_base12 { }

	internal struct _Ignore { }
	internal struct BiValue { }
	internal struct TlValue { }
	internal struct ValueHandleA { }
	internal struct ValueHandleB { }
	internal struct ValueHandleC { }
	internal struct AllocatorOwner { }
}

namespace msclr.interop.details {
	/// <summary>
	/// The buffer pointer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct bp { }
}

namespace ATL {
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	internal struct CComCriticalSection { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CComBSTR { }

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct CComVariant { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CNilStringData { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CFileTimeSpan { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct CHandle { }

	internal struct IAtlStringMgr { }
	internal struct CAtlStringMgr { }
	internal struct CAtlReleaseManagedClassFactories { }
	internal struct GuValue { }
	internal struct CategoryIe { }
	internal struct CategoryIh { }
	internal struct CategoryIj { }
	internal struct CategoryIl { }
	internal struct CategoryIp { }
	internal struct CategoryIr { }
	internal struct CategoryIu { }
	internal struct CategoryIw { }
	internal struct CategoryIy { }
	internal struct CategoryJa { }
	internal struct CategoryJc { }
	internal struct CategoryJe { }
	internal struct CategoryJg { }
	internal struct CategoryJi { }
	internal struct CategoryJk { }
	internal struct CategoryJm { }
	internal struct CategoryJo { }
	internal struct CategoryJq { }
	internal struct CategoryJs { }
	internal struct CategoryJu { }
	internal struct CategoryJw { }
	internal struct CategoryJy { }
	internal struct CategoryKa { }
}

namespace google.protobuf {
	internal struct Arena { }
	internal struct MessageLite { }
}

namespace google.protobuf.@internal {
	/// <summary>
	/// The string pointer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct ArenaStringPtr { }

	/// <summary>
	/// The arena.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct InternalMetadata { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct InternalMetadataWithArenaLite { }

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct RepeatedPtrFieldBase { }

	internal struct AuxillaryParseTableField { }
}

namespace google.protobuf.io {
	/// <summary>
	/// The read position, then the end of the buffer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct CodedInputStream { }

	internal struct ZeroCopyOutputStream { }
}

namespace extensions.core_api.cast_channel {
	[StructLayout(LayoutKind.Sequential, Size = 72)]
	internal struct CastMessage { }

	[StructLayout(LayoutKind.Sequential, Size = 40)]
	internal struct AuthChallenge { }

	[StructLayout(LayoutKind.Sequential, Size = 88)]
	internal struct AuthResponse { }

	[StructLayout(LayoutKind.Sequential, Size = 32)]
	internal struct AuthError { }

	[StructLayout(LayoutKind.Sequential, Size = 48)]
	internal struct DeviceAuthMessage { }
}

/// <summary>
/// Only the first state is declared in this stub, while the C runtime's enum also has initializing
/// and initialized states after it.
/// </summary>
internal enum __enative_startup_state {
	uninitialized,
}

internal static class Progress {
	internal enum State { }
}

internal static class ThisModule { }

internal class ModuleLoadException : Exception {
	public ModuleLoadException(string message) : base(message) { }

	public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
}

internal class ModuleLoadExceptionHandlerException : ModuleLoadException {
	public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException) {
		NestedException = nestedException;
	}

	public Exception NestedException { get; }
}

/// <summary>
/// Runs the module's unload handlers when its app domain unloads, or at process exit in the
/// default domain.
/// </summary>
internal class ModuleUninitializer {
	internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

	internal void AddHandler(EventHandler handler) {
		if (AppDomain.CurrentDomain.IsDefaultAppDomain())
			AppDomain.CurrentDomain.ProcessExit += handler;
		else
			AppDomain.CurrentDomain.DomainUnload += handler;
	}
}

/// <summary>
/// A GCHandle, as NativeHandleCell.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct LanguageSupport { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct NativeHandleCell { }

internal struct CDumpContext { }

public struct HWND__ { }
public struct HMONITOR__ { }
public struct HDC__ { }
public struct tagRECT { }

[StructLayout(LayoutKind.Sequential, Size = 48)]
public struct tagMSG { }

[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct tagVARIANT { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct _GUID { }

[StructLayout(LayoutKind.Sequential, Size = 20)]
public struct _tagpropertykey { }

[StructLayout(LayoutKind.Sequential, Size = 40)]
public struct _RTL_CRITICAL_SECTION { }

public struct IUnknown { }
public struct IMMNotificationClient { }
public struct IMFSourceReaderCallback { }
public struct IMFMediaEvent { }

[StructLayout(LayoutKind.Sequential, Size = 2)]
public struct D3DXFLOAT16 { }

public struct _SQData { }
public struct _SQArray { }
public struct _SQCaptureStats { }

[StructLayout(LayoutKind.Sequential, Size = 160)]
public struct DirectX11RendererWrapper { }

public struct DirectX11Renderer { }
public struct DirectX11LogoRenderer { }
public struct _APVideoWindowsCapture { }
public struct _APCaptureMethod { }
public struct ap_size { }
public struct CastServerApplication { }
public struct CastServerApplicationSession { }
public struct CastMediaAppContext { }
public struct RFCameraCaptureSourceReader { }

/// <summary>
/// Only these formats are named in this stub, while the FFmpeg enum has many more, so any other
/// value has no name here.
/// </summary>
public enum AVPixelFormat {
	AV_PIX_FMT_NONE = -1,
	AV_PIX_FMT_YUV420P = 0,
	AV_PIX_FMT_YUYV422 = 1,
	AV_PIX_FMT_RGB24 = 2,
	AV_PIX_FMT_NV12 = 23,
	AV_PIX_FMT_NV21 = 24,
	AV_PIX_FMT_ARGB = 25,
	AV_PIX_FMT_RGBA = 26,
	AV_PIX_FMT_BGRA = 28,
	AV_PIX_FMT_RGB0 = 121,
}

/// <summary>
/// A subset of the DXGI formats: other values have no name in this stub.
/// </summary>
public enum DXGI_FORMAT {
	DXGI_FORMAT_R8G8B8A8_UNORM = 28,
	DXGI_FORMAT_R8G8B8A8_UNORM_SRGB = 29,
	DXGI_FORMAT_B8G8R8A8_UNORM = 87,
	DXGI_FORMAT_B8G8R8X8_UNORM = 88,
	DXGI_FORMAT_B8G8R8A8_UNORM_SRGB = 91,
}

/// <summary>
/// A subset of the Direct3D 9 formats, unlike the full header enum.
/// </summary>
public enum _D3DFORMAT {
	D3DFMT_UNKNOWN = 0,
	D3DFMT_A8R8G8B8 = 21,
	D3DFMT_X8R8G8B8 = 22,
	D3DFMT_A8B8G8R8 = 32,
}

/// <summary>
/// Empty in this stub, unlike the Windows Core Audio header, which names eRender, eCapture and
/// eAll.
/// </summary>
public enum EDataFlow { }

/// <summary>
/// Empty in this stub, unlike the Windows Core Audio header, which names eConsole, eMultimedia and
/// eCommunications.
/// </summary>
public enum ERole { }
