// Stand-in for the C++ runtime that Module1 calls: operator new and delete, the standard library's
// string and exception helpers, the ATL and MFC helpers, the protobuf helpers of the Cast channel
// messages, and the C++/CLI module start-up and exit functions with their static fields. Memory
// goes through Marshal, as malloc and free do; a standard string is the 32-byte block of
// std.OpaqueBlock32 (16 bytes of characters or a heap pointer, then the size, then the capacity).
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1 {
	internal static bool AtlModuleInitialized;
	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;
	internal static bool PerProcessInitialized, NativeInitialized, dsu, NativeExitPending;
	internal static int LoadReferences;
	internal static int ModuleLoaded, UnloadStarted, LockReferences;
	internal static bool IsProgressActive;
	internal static Progress.State CurrentProgressState, TargetProgressState, PreviousProgressState, dst;
	internal static void* LockHandle;
	internal static delegate*<void>* __onexitbegin_m, __onexitend_m, __onexitbegin_app_domain, __onexitend_app_domain;
	internal static ulong __exit_list_size, __exit_list_size_app_domain;

	/// <summary>
	/// operator new: a zeroed block of size bytes.
	/// </summary>
	internal static void* @new(ulong size) {
		byte* block = (byte*)Marshal.AllocHGlobal((IntPtr)(long)size);
		for (ulong i = 0; i < size; i++)
			block[i] = 0;
		return block;
	}

	internal static void delete(void* p) {
		Marshal.FreeHGlobal((IntPtr)p);
	}

	internal static void __ExceptionPtrCopy(void* dst, void* src) {
		*(std.exception_ptr*)dst = *(std.exception_ptr*)src;
	}

	internal static void AfxThrowMemoryException() {
		throw new OutOfMemoryException();
	}

	internal static void AfxThrowOleException(int hr) {
		throw new COMException(null, hr);
	}

	/// <summary>
	/// Runs f when the process exits.
	/// </summary>
	internal static int _atexit_m(delegate*<void> f) {
		IntPtr function = (IntPtr)f;
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)function.ToPointer())();
		return 0;
	}

	/// <summary>
	/// ATL's exit and start-up steps and its reset of a GuValue: the stand-in ATL keeps no state.
	/// </summary>
	internal static void ExitAtlModule() {
	}

	internal static void InitializeAtlModule() {
	}

	internal static void ResetGuValue(ATL.GuValue* self) {
	}

	/// <summary>
	/// Frees the string's heap buffer when built is set and the string has one, keeping its first
	/// newSize characters (fewer than 16), and leaves the block a short string of newSize
	/// characters.
	/// </summary>
	internal static void TidyString(std.OpaqueBlock32* self, bool built, ulong newSize) {
		ulong* words = (ulong*)self;
		if (built && words[3] >= 16) {
			sbyte* heap = (sbyte*)words[0];
			memmove(self, heap, newSize);
			delete(heap);
		}
		words[3] = 15;
		words[2] = newSize;
		((sbyte*)self)[newSize] = 0;
	}

	static void AssignString(std.OpaqueBlock32* to, sbyte* chars, ulong count) {
		TidyString(to, true, 0UL);
		ulong* words = (ulong*)to;
		sbyte* target = (sbyte*)to;
		if (count >= 16) {
			target = (sbyte*)@new(count + 1);
			words[0] = (ulong)target;
			words[3] = count;
		}
		memmove(target, chars, count);
		target[count] = 0;
		words[2] = count;
	}

	internal static void* NewArray(ulong size) {
		return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
	}

	internal static void DeleteArray(void* p) {
		Marshal.FreeHGlobal((IntPtr)p);
	}

	internal static void DeleteArray(long p) {
		Marshal.FreeHGlobal((IntPtr)p);
	}

	[DllImport("kernel32.dll", SetLastError = true)]
	internal static extern int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* cs, uint spinCount, uint flags);

	/// <summary>
	/// Throws the standard exception, with the message its what pointer holds.
	/// </summary>
	internal static void ThrowStdException(std.exception* e) {
		sbyte* what = ((sbyte**)e)[1];
		throw new SEHException(what != null ? new string(what) : "Unknown exception");
	}

	/// <summary>
	/// The allocator's failure: throws as a failed operator new does.
	/// </summary>
	internal static void ThrowBadAlloc() {
		throw new OutOfMemoryException();
	}

	/// <summary>
	/// strstr: the first place sub occurs in s, or null.
	/// </summary>
	internal static sbyte* FindSubstring(sbyte* s, sbyte* sub) {
		for (; ; s++) {
			int i = 0;
			while (sub[i] != 0 && s[i] == sub[i])
				i++;
			if (sub[i] == 0)
				return s;
			if (*s == 0)
				return null;
		}
	}

	/// <summary>
	/// A new empty string. The stand-in arena owns nothing, so the string is on the heap.
	/// </summary>
	internal static std.OpaqueBlock32* NewArenaString(google.protobuf.Arena* arena) {
		std.OpaqueBlock32* value = (std.OpaqueBlock32*)@new((ulong)sizeof(std.OpaqueBlock32));
		std.OpaqueBlock32.InitializeBlock(value);
		return value;
	}

	internal static void CopyStringIfDistinct(std.OpaqueBlock32* to, std.OpaqueBlock32* from) {
		if (to == from)
			return;
		ulong* words = (ulong*)from;
		AssignString(to, words[3] >= 16 ? (sbyte*)words[0] : (sbyte*)from, words[2]);
	}

	/// <summary>
	/// Reads a length-delimited string field: a varint length, then that many bytes, into value.
	/// False when the input ends early.
	/// </summary>
	internal static bool ReadString(google.protobuf.io.CodedInputStream* input, std.OpaqueBlock32* value) {
		byte** stream = (byte**)input;
		byte* p = stream[0];
		ulong length = 0;
		for (int shift = 0; ; shift += 7) {
			if (p == stream[1] || shift > 28)
				return false;
			byte b = *p++;
			length |= (ulong)(b & 0x7F) << shift;
			if ((b & 0x80) == 0)
				break;
		}
		if (length > (ulong)(stream[1] - p))
			return false;
		AssignString(value, (sbyte*)p, length);
		stream[0] = p + length;
		return true;
	}

	/// <summary>
	/// The metadata holds no unknown fields here, so there is nothing to release.
	/// </summary>
	internal static void DestroyMetadata(google.protobuf.@internal.InternalMetadata* m) {
	}

	// The Cast channel messages: the wrapper sets none of their fields, so a zeroed block is a
	// constructed message, a merge has nothing to copy, and the stand-in arena takes no ownership.
	internal static extensions.core_api.cast_channel.CastMessage* ConstructCastMessage(extensions.core_api.cast_channel.CastMessage* p) {
		return p;
	}

	internal static void OwnOnArena(google.protobuf.Arena* a, extensions.core_api.cast_channel.CastMessage* p) {
	}

	internal static void MergeFrom(extensions.core_api.cast_channel.CastMessage* a, extensions.core_api.cast_channel.CastMessage* b) {
	}

	internal static void InternalSwap(extensions.core_api.cast_channel.CastMessage* a, extensions.core_api.cast_channel.CastMessage* b) {
		extensions.core_api.cast_channel.CastMessage t = *a;
		*a = *b;
		*b = t;
	}

	internal static extensions.core_api.cast_channel.AuthChallenge* ConstructAuthChallenge(extensions.core_api.cast_channel.AuthChallenge* p) {
		return p;
	}

	internal static void OwnOnArena(google.protobuf.Arena* a, extensions.core_api.cast_channel.AuthChallenge* p) {
	}

	internal static void MergeFrom(extensions.core_api.cast_channel.AuthChallenge* a, extensions.core_api.cast_channel.AuthChallenge* b) {
	}

	internal static void InternalSwap(extensions.core_api.cast_channel.AuthChallenge* a, extensions.core_api.cast_channel.AuthChallenge* b) {
		extensions.core_api.cast_channel.AuthChallenge t = *a;
		*a = *b;
		*b = t;
	}

	internal static extensions.core_api.cast_channel.AuthResponse* ConstructAuthResponse(extensions.core_api.cast_channel.AuthResponse* p) {
		return p;
	}

	internal static void OwnOnArena(google.protobuf.Arena* a, extensions.core_api.cast_channel.AuthResponse* p) {
	}

	internal static void MergeFrom(extensions.core_api.cast_channel.AuthResponse* a, extensions.core_api.cast_channel.AuthResponse* b) {
	}

	internal static void InternalSwap(extensions.core_api.cast_channel.AuthResponse* a, extensions.core_api.cast_channel.AuthResponse* b) {
		extensions.core_api.cast_channel.AuthResponse t = *a;
		*a = *b;
		*b = t;
	}

	internal static extensions.core_api.cast_channel.AuthError* ConstructAuthError(extensions.core_api.cast_channel.AuthError* p) {
		return p;
	}

	internal static void OwnOnArena(google.protobuf.Arena* a, extensions.core_api.cast_channel.AuthError* p) {
	}

	internal static void MergeFrom(extensions.core_api.cast_channel.AuthError* a, extensions.core_api.cast_channel.AuthError* b) {
	}

	internal static void InternalSwap(extensions.core_api.cast_channel.AuthError* a, extensions.core_api.cast_channel.AuthError* b) {
		extensions.core_api.cast_channel.AuthError t = *a;
		*a = *b;
		*b = t;
	}

	internal static extensions.core_api.cast_channel.DeviceAuthMessage* ConstructDeviceAuthMessage(extensions.core_api.cast_channel.DeviceAuthMessage* p) {
		return p;
	}

	internal static void OwnOnArena(google.protobuf.Arena* a, extensions.core_api.cast_channel.DeviceAuthMessage* p) {
	}

	internal static void MergeFrom(extensions.core_api.cast_channel.DeviceAuthMessage* a, extensions.core_api.cast_channel.DeviceAuthMessage* b) {
	}

	// The C++/CLI module start-up and exit. This module has no native or per-process
	// initializers, so only the app domain's set-up and unload registration run.
	internal static bool HasPerProcessInitializers() {
		return false;
	}

	internal static bool HasNativeInitializers() {
		return false;
	}

	internal static void InitializeDefaultAppDomain() {
	}

	/// <summary>
	/// The module load's steps after the load reference is taken; once they pass, OnUnloadEvent
	/// acts.
	/// </summary>
	internal static void InitializeModule(LanguageSupport* a) {
		RegisterDefaultAppDomain(a);
		RegisterUnloadEvents(a);
		ModuleLoaded = 1;
	}

	/// <summary>
	/// The last load reference is gone: the module's exit clean-up runs.
	/// </summary>
	internal static void CleanupModule() {
		ExitCleanupCallback(null);
	}

	/// <summary>
	/// Keeps o as the lock object, in a GCHandle held by LockHandle.
	/// </summary>
	internal static void ConstructLock(object o) {
		LockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(o)).ToPointer();
	}

	internal static object GetLockObject() {
		return LockHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(LockHandle)).Target;
	}

	internal static void DestroyLock() {
		if (LockHandle == null)
			return;
		GCHandle.FromIntPtr(new IntPtr(LockHandle)).Free();
		LockHandle = null;
	}

	/// <summary>
	/// The functions given to _atexit_m run at process exit, so no exit list is left to run here.
	/// </summary>
	internal static void _app_exit_callback() {
	}

	internal static void _exit_callback() {
	}
}
