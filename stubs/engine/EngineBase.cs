// Stand-in for the native engine's base library (the SQ* strings, dictionaries, pixel buffers and
// log), its quick-connect address encoding and its licence service. Strings and dictionaries are
// native blocks holding a GCHandle of their managed value; memory the caller frees goes through
// Marshal, as the wrapper's malloc/free do. The licence service always refuses.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

internal sealed class EngineString {
	internal string Value;
	internal IntPtr CString;
}

internal sealed class EngineDictionary {
	internal readonly List<IntPtr> Keys = new List<IntPtr>();
	internal readonly Dictionary<string, IntPtr> Objects = new Dictionary<string, IntPtr>();
}

internal sealed class EnginePixelTransform {
	internal IntPtr Input;
	internal SQPixelBufferType OutputType;
	internal int Width, Height, X, Y, Pool;
}

internal unsafe partial class Module1 {
	static _SQLogLevel engineLogLevel = _SQLogLevel.Info;
	static DebugLogLevel engineDebugLogLevel = DebugLogLevel.Info;
	static string engineLogPath;

	internal static _SQString* SQStringCreate(string value) {
		return value == null ? null : EngineHandle<_SQString>(new EngineString { Value = value });
	}

	internal static string SQStringValue(_SQString* s) {
		return s == null ? null : EngineState<EngineString>(s->state).Value;
	}

	internal static _SQString* SQStringWithCString(sbyte* cstr, uint flags) {
		return cstr == null ? null : SQStringCreate(Marshal.PtrToStringAnsi((IntPtr)cstr));
	}

	/// <summary>
	/// The C string stays valid until the string is released.
	/// </summary>
	internal static sbyte* SQStringCString(_SQString* s) {
		if (s == null)
			return null;
		EngineString str = EngineState<EngineString>(s->state);
		if (str.CString == IntPtr.Zero)
			str.CString = Marshal.StringToHGlobalAnsi(str.Value);
		return (sbyte*)str.CString;
	}

	internal static uint SQStringGetLength(_SQString* s) {
		return s == null ? 0u : (uint)SQStringValue(s).Length;
	}

	/// <summary>
	/// Copies at most bufferLength - 1 characters and always ends them with a zero.
	/// </summary>
	internal static void SQStringToWChar(_SQString* s, char* buffer, int bufferLength) {
		string value = SQStringValue(s) ?? "";
		int length = Math.Min(value.Length, bufferLength - 1);
		for (int i = 0; i < length; i++)
			buffer[i] = value[i];
		buffer[length] = '\0';
	}

	internal static void SQObjectRelease(void* obj) {
		if (obj == null)
			return;
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)obj);
		EngineString str = handle.Target as EngineString;
		if (str != null && str.CString != IntPtr.Zero)
			Marshal.FreeHGlobal(str.CString);
		handle.Free();
		Marshal.FreeHGlobal((IntPtr)obj);
	}

	internal static _SQDictionary* SQDictionaryCreate() {
		return EngineHandle<_SQDictionary>(new EngineDictionary());
	}

	internal static void SQDictionarySetObjectForKey(_SQDictionary* d, _SQString* key, void* obj) {
		EngineDictionary dictionary = EngineState<EngineDictionary>(d->state);
		if (!dictionary.Objects.ContainsKey(SQStringValue(key)))
			dictionary.Keys.Add((IntPtr)key);
		dictionary.Objects[SQStringValue(key)] = (IntPtr)obj;
	}

	/// <summary>
	/// A dictionary of strings from alternating keys and values.
	/// </summary>
	internal static _SQDictionary* SQDictionaryWith(params string[] keysAndValues) {
		_SQDictionary* d = SQDictionaryCreate();
		for (int i = 0; i < keysAndValues.Length; i += 2)
			SQDictionarySetObjectForKey(d, SQStringCreate(keysAndValues[i]), SQStringCreate(keysAndValues[i + 1]));
		return d;
	}

	internal static uint SQDictionaryCount(_SQDictionary* d) {
		return (uint)EngineState<EngineDictionary>(d->state).Keys.Count;
	}

	internal static void* SQDictionaryKeyAtIndex(_SQDictionary* d, uint index) {
		return (void*)EngineState<EngineDictionary>(d->state).Keys[(int)index];
	}

	internal static void* SQDictionaryObjectForKey(_SQDictionary* d, void* key) {
		IntPtr obj;
		EngineState<EngineDictionary>(d->state).Objects.TryGetValue(SQStringValue((_SQString*)key), out obj);
		return (void*)obj;
	}

	/// <summary>
	/// A pixel buffer of the given format whose planes are allocated, zeroed, by the engine.
	/// </summary>
	internal static _SQPixelBuffer* SQPixelBufferCreate(SQPixelBufferType type, uint width, uint height) {
		_SQPixelBuffer* pb = (_SQPixelBuffer*)Marshal.AllocHGlobal(sizeof(_SQPixelBuffer));
		*pb = default(_SQPixelBuffer);
		pb->type = type;
		pb->width = width;
		pb->height = height;
		pb->numberOfPlanes = (uint)SQPixelBufferNumberOfPlanesForType(type);
		pb->plane0 = (byte*)Marshal.AllocHGlobal((int)(width * height * 4));
		return pb;
	}

	internal static void SQPixelBufferDestroy(_SQPixelBuffer* pb) {
		for (uint i = 0; i < 3; i++) {
			if (SQPixelBufferGetPlane(pb, i) != null)
				Marshal.FreeHGlobal((IntPtr)SQPixelBufferGetPlane(pb, i));
		}
		Marshal.FreeHGlobal((IntPtr)pb);
	}

	internal static uint SQPixelBufferGetWidth(_SQPixelBuffer* pb) { return pb->width; }
	internal static uint SQPixelBufferGetHeight(_SQPixelBuffer* pb) { return pb->height; }
	internal static uint SQPixelBufferGetNumberOfPlanes(_SQPixelBuffer* pb) { return pb->numberOfPlanes; }
	internal static SQPixelBufferType SQPixelBufferGetType(_SQPixelBuffer* pb) { return pb->type; }
	internal static void SQPixelBufferSetWidth(_SQPixelBuffer* pb, uint width) { pb->width = width; }
	internal static void SQPixelBufferSetHeight(_SQPixelBuffer* pb, uint height) { pb->height = height; }
	internal static void SQPixelBufferSetNumberOfPlanes(_SQPixelBuffer* pb, uint n) { pb->numberOfPlanes = n; }
	internal static void SQPixelBufferSetType(_SQPixelBuffer* pb, SQPixelBufferType type) { pb->type = type; }
	internal static void SQPixelBufferSetPreservePlanes(_SQPixelBuffer* pb, bool preserve) { pb->preservePlanes = preserve; }

	internal static byte* SQPixelBufferGetPlane(_SQPixelBuffer* pb, uint plane) {
		return plane == 0 ? pb->plane0 : plane == 1 ? pb->plane1 : plane == 2 ? pb->plane2 : null;
	}

	internal static void SQPixelBufferSetPlane(_SQPixelBuffer* pb, long data, uint plane) {
		if (plane == 0)
			pb->plane0 = (byte*)data;
		else if (plane == 1)
			pb->plane1 = (byte*)data;
		else if (plane == 2)
			pb->plane2 = (byte*)data;
	}

	internal static _SQPixelBufferTransform* SQPixelBufferPixelTransformCreateExPool(_SQPixelBuffer* input, SQPixelBufferType outputType, int outWidth, int outHeight, int outX, int outY, int pool) {
		return EngineHandle<_SQPixelBufferTransform>(new EnginePixelTransform { Input = (IntPtr)input, OutputType = outputType, Width = outWidth, Height = outHeight, X = outX, Y = outY, Pool = pool });
	}

	internal static void SQLogUpdateLevel(_SQLogLevel level) {
		engineLogLevel = level;
	}

	internal static void LogDebugSetLogLevel(DebugLogLevel level) {
		engineDebugLogLevel = level;
	}

	/// <summary>
	/// The log file the messages are appended to.
	/// </summary>
	internal static void SQLogSetPath(sbyte* path) {
		engineLogPath = new string(path);
	}

	/// <summary>
	/// Messages up to the current level are appended to the log file and go to the trace listeners.
	/// </summary>
	internal static void SQLog(_SQLogLevel level, sbyte* tag, int line, long reserved, sbyte* message, int flags) {
		if (level > engineLogLevel)
			return;
		string entry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + new string(tag) + ": " + new string(message);
		Trace.WriteLine(entry);
		if (engineLogPath != null) {
			lock (Base30Digits)
				File.AppendAllText(engineLogPath, entry + Environment.NewLine);
		}
	}

	const string Base30Digits = "0123456789ABCDEFGHJKMNPRTVWXYZ";

	/// <summary>
	/// Encodes an IPv4 address, as a 32-bit number, in base 30, most significant digit first. The
	/// result is allocated for the caller, who frees it with free.
	/// </summary>
	internal static sbyte* APRFBase30EncodeIP(sbyte* ip) {
		byte[] bytes = IPAddress.Parse(new string(ip)).GetAddressBytes();
		ulong value = ((ulong)bytes[0] << 24) | ((ulong)bytes[1] << 16) | ((ulong)bytes[2] << 8) | bytes[3];
		string code = "";
		do {
			code = Base30Digits[(int)(value % 30)] + code;
			value /= 30;
		} while (value > 0);
		return (sbyte*)Marshal.StringToHGlobalAnsi(code);
	}

	/// <summary>
	/// The licence service: the phone-home always fails.
	/// </summary>
	internal static void SQLicensePhoneHome(sbyte* licenseKey, sbyte* appVersion, delegate*<void*, void> onSucceeded, delegate*<int, void*, void> onFailed, void* context) {
		onFailed(-1, context);
	}

	/// <summary>
	/// The licence service: no key validates.
	/// </summary>
	internal static void SQLicenseValidate(sbyte* licenseKey, sbyte* appVersion, delegate*<_SQString*, int, void*, void> onValidated, delegate*<void*, void> onFailed, void* context) {
		onFailed(context);
	}
}
