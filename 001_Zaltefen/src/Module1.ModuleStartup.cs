/*
 * Startup and shutdown plumbing for a C++ module loaded into managed code, alongside small float
 * math helpers and forwarders for microphone capture. LoadNativeModule writes a failure message
 * into a GC handle cell, takes a reference in LoadReferences and calls InitializeModule; on
 * failure it releases the reference and rethrows with whatever message the cell holds.
 * OnUnloadEvent, registered through RegisterUnloadEvents, runs the app exit callback and calls
 * CleanupModule once the last reference goes. A counted lock built on LockReferences and a stored
 * lock object guards creation of the exit lists in _initatexit_m and _initatexit_app_domain. All
 * these methods work on shared static fields.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1
{
  internal static float fabsf(float _X)
  {
    return Math.Abs(_X);
  }

  internal static float fabs(float _X)
  {
    return Math.Abs(_X);
  }

  internal static float log10(float _X)
  {
    return log10f(_X);
  }

  /// <summary>
  /// A null capture is ignored; otherwise the whole block is passed to free, so self must not be
  /// used afterwards.
  /// </summary>
  internal static unsafe void RFWindowsMicrophoneCaptureDestroy(_RFWindowsMicrophoneCapture* self)
  {
    if (self == null)
      return;
    free(self);
  }

  /// <summary>
  /// The connection pointer is read from the first pointer-sized field of the capture block; self
  /// is dereferenced directly, so it must point to a live capture.
  /// </summary>
  internal static unsafe _RFLocalAudioConnection* RFWindowsMicrophoneCaptureGetLocalConnection(_RFWindowsMicrophoneCapture* self)
  {
    return *(_RFLocalAudioConnection**) self;
  }

  /// <summary>
  /// self is ignored; context must be the capture that owns this connection, since it is cast back
  /// and started. The Stop method below works the same way.
  /// </summary>
  internal static unsafe void RFWindowsLocalAudioConnectionStart(_RFLocalAudioConnection* self, void* context)
  {
    RFWindowsMicrophoneCaptureStart((_RFWindowsMicrophoneCapture*) context);
  }

  internal static unsafe void RFWindowsLocalAudioConnectionStop(_RFLocalAudioConnection* self, void* context)
  {
    RFWindowsMicrophoneCaptureStop((_RFWindowsMicrophoneCapture*) context);
  }

  /// <summary>
  /// Divides logf(n) by logf(2); when logf is a logarithm of any base, the base cancels and gives
  /// the base-2 log, so n = 8 gives 3.
  /// </summary>
  internal static float Log2f(float n)
  {
    return (float) ((double) logf(n) / (double) logf(2.0f));
  }

  /// <summary>
  /// Sums the squares in double and narrows to float once, e.g. (3, 4) gives 25.
  /// </summary>
  internal static float MagnitudeSquared(float x, float y)
  {
    return (float) ((double) y * (double) y + (double) x * (double) x);
  }

  /// <summary>
  /// Squared magnitude divided by len, e.g. (3, 4, 5) gives 5; len 0 yields infinity, or NaN when x
  /// and y are also 0.
  /// </summary>
  internal static float Amplitude(float x, float y, float len)
  {
    float squared = (float) ((double) y * (double) y + (double) x * (double) x);
    return (float) ((double) squared / (double) len);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool HasDllMainReason()
  {
    // uint.MaxValue marks that no DllMain reason has been recorded; 1 and 0 are process attach and
    // detach, the Windows DLL_PROCESS_ATTACH and DLL_PROCESS_DETACH values.
    return __native_dllmain_reason != uint.MaxValue;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsProcessAttach()
  {
    return __native_dllmain_reason == 1U;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsProcessDetach()
  {
    return __native_dllmain_reason == 0U;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsUnknownDllReason()
  {
    // Also true for the unset marker, and for any recorded value other than attach or detach, such
    // as 2 or 3.
    if (__native_dllmain_reason == uint.MaxValue)
      return true;
    return __native_dllmain_reason != 1U && __native_dllmain_reason != 0U;
  }

  /// <summary>
  /// Never returns: the primary failure and the one raised while handling it are both carried in
  /// the thrown exception.
  /// </summary>
  internal static void ThrowHandlerFailure(Exception innerException, Exception nestedException)
  {
    throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
  }

  internal static void ThrowModuleLoadFailure(string errorMessage)
  {
    throw new ModuleLoadException(errorMessage);
  }

  internal static void ThrowModuleLoadFailure(string errorMessage, Exception innerException)
  {
    throw new ModuleLoadException(errorMessage, innerException);
  }

  internal static void AddUninitializeHandler(EventHandler handler)
  {
    ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
  }

  [SecuritySafeCritical]
  internal static unsafe int NoOpCookieCallback(void* cookie)
  {
    GC.KeepAlive(int.MaxValue);
    return 0;
  }

  /// <summary>
  /// True when HasPerProcessInitializers() holds and PerProcessInitialized is unset, or when
  /// HasNativeInitializers() holds, NativeInitialized is unset and native startup is still
  /// uninitialized.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  [SecuritySafeCritical]
  internal static unsafe bool IsStartupPending()
  {
    return (HasPerProcessInitializers() && !PerProcessInitialized) || (HasNativeInitializers() && !NativeInitialized && __native_startup_state == __enative_startup_state.uninitialized);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDsuFlagSet()
  {
    return dsu;
  }

  /// <summary>
  /// Clears ModuleLoaded. While it is 0, OnUnloadEvent returns without doing anything.
  /// </summary>
  internal static unsafe void ResetModuleLoaded()
  {
    ModuleLoaded = 0;
  }

  /// <summary>
  /// Clears UnloadStarted, so the exchange in OnUnloadEvent can succeed once more.
  /// </summary>
  internal static unsafe void ResetUnloadStarted()
  {
    UnloadStarted = 0;
  }

  internal static unsafe void ClearProgressActive()
  {
    IsProgressActive = false;
  }

  /// <summary>
  /// This reset and its neighbours each overwrite a stored Progress.State with its default value,
  /// discarding whatever progress was recorded.
  /// </summary>
  internal static unsafe void ResetCurrentProgressState()
  {
    CurrentProgressState = default(Progress.State);
  }

  internal static unsafe void ResetTargetProgressState()
  {
    TargetProgressState = default(Progress.State);
  }

  internal static unsafe void ResetDstState()
  {
    dst = default(Progress.State);
  }

  internal static unsafe void ResetPreviousProgressState()
  {
    PreviousProgressState = default(Progress.State);
  }

  /// <summary>
  /// The failure message is stored before InitializeDefaultAppDomain runs, so a caller that reads
  /// the handle after an exception gets this step's text.
  /// </summary>
  [SecurityCritical]
  internal static unsafe void RegisterDefaultAppDomain(LanguageSupport* a)
  {
    SetHandleTarget((NativeHandleCell*) a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    InitializeDefaultAppDomain();
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void RegisterUnloadEvents(LanguageSupport* a)
  {
    SetHandleTarget((NativeHandleCell*) a, "The C++ module failed to load during registration for the unload events.\n");
    // Once registered, the ModuleLoaded and UnloadStarted checks in OnUnloadEvent decide whether a
    // raised event does any work.
    AddUninitializeHandler(new EventHandler(OnUnloadEvent));
  }

  [SecurityCritical]
  internal static void RunAppExitCallback()
  {
    _app_exit_callback();
  }

  /// <summary>
  /// PerProcessInitialized and NativeInitialized are cleared on every call. _cexit runs and startup
  /// state returns to uninitialized only while NativeExitPending is set, and NativeExitPending is
  /// then cleared so that part runs once.
  /// </summary>
  [SecurityCritical]
  internal static unsafe int ExitCleanupCallback(void* cookie)
  {
    // _exit_callback runs first, before any flag changes; the method returns 0 on every path.
    _exit_callback();
    PerProcessInitialized = false;
    if (NativeExitPending)
    {
      _cexit();
      __native_startup_state = __enative_startup_state.uninitialized;
      NativeExitPending = false;
    }
    NativeInitialized = false;
    return 0;
  }

  [PrePrepareMethod]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [SecurityCritical]
  internal static void OnUnloadEvent(object source, EventArgs arguments)
  {
    // The exchange sets UnloadStarted to 1, so only the first call after a reset gets past here.
    if (ModuleLoaded == 0 || Interlocked.Exchange(ref UnloadStarted, 1) != 0)
      return;
    // CleanupModule runs only when this dropped the last load reference in LoadReferences. The app
    // exit callback runs either way.
    bool lastReference = Interlocked.Decrement(ref LoadReferences) == 0;
    RunAppExitCallback();
    if (!lastReference)
      return;
    CleanupModule();
  }

  /// <summary>
  /// Undoes the LoadReferences increment made by LoadNativeModule. Any exception raised here is
  /// rethrown wrapped together with innerException, the load failure that led here.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static unsafe void ReleaseLoadReference(LanguageSupport* a, Exception innerException)
  {
    try
    {
      bool lastReference = Interlocked.Decrement(ref LoadReferences) == 0;
      RunAppExitCallback();
      if (!lastReference)
        return;
      CleanupModule();
    }
    catch (Exception ex)
    {
      // A failure of type Exception becomes the nested exception; the bare catch below handles
      // anything not caught as Exception and passes null instead.
      ThrowHandlerFailure(innerException, ex);
    }
    catch
    {
      ThrowHandlerFailure(innerException, null);
    }
  }

  [SecurityCritical]
  internal static unsafe LanguageSupport* AllocateNativeSlot(LanguageSupport* a)
  {
    // Returns the same pointer, so allocation can sit inside another call's argument.
    AllocateGcHandle((NativeHandleCell*) a);
    return a;
  }

  [SecurityCritical]
  internal static unsafe void FreeNativeSlot(LanguageSupport* a)
  {
    FreeGcHandle((NativeHandleCell*) a);
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static unsafe void LoadNativeModule(LanguageSupport* a)
  {
    bool referenceTaken = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      // Sets the generic message first; a later SetHandleTarget call, such as the one in
      // RegisterDefaultAppDomain, replaces it, so the text names the last step that set one.
      SetHandleTarget((NativeHandleCell*) a, "The C++ module failed to load.\n");
      // The increment sits in a finally block of a constrained region, so a thread abort cannot
      // fall between the increment and setting referenceTaken. The catch blocks rely on it to know
      // whether to undo it.
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        Interlocked.Increment(ref LoadReferences);
        referenceTaken = true;
      }
      InitializeModule(a);
    }
    catch (Exception ex)
    {
      // The reference is returned before rethrowing, and the new ModuleLoadException takes the
      // message the handle holds at this point. If ReleaseLoadReference itself fails, its
      // ModuleLoadExceptionHandlerException escapes instead and this throw is not reached.
      if (referenceTaken)
        ReleaseLoadReference(a, ex);
      ThrowModuleLoadFailure(GetHandleTarget((NativeHandleCell*) a), ex);
    }
    catch
    {
      if (referenceTaken)
        ReleaseLoadReference(a, null);
      ThrowModuleLoadFailure(GetHandleTarget((NativeHandleCell*) a), null);
    }
  }

  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe NativeHandleCell* AllocateGcHandle(NativeHandleCell* a)
  {
    // A normal handle with a null target; its raw value is stored in the cell's first pointer
    // slot, where SetHandleTarget, GetHandleTarget and FreeGcHandle read it back.
    IntPtr handle = (IntPtr) GCHandle.Alloc(null);
    *(void**) a = handle.ToPointer();
    return a;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeGcHandle(NativeHandleCell* a)
  {
    // The cell must hold a live handle from AllocateGcHandle; after freeing, the slot is zeroed.
    GCHandle handle = (GCHandle) new IntPtr(*(long*) a);
    handle.Free();
    *(long*) a = 0L;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe NativeHandleCell* SetHandleTarget(NativeHandleCell* a, string t)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) a);
    // Replaces the handle's target with the string, which stays reachable through the handle until
    // it is replaced or the handle is freed.
    handle.Target = t;
    return a;
  }

  [SecuritySafeCritical]
  internal static unsafe string GetHandleTarget(NativeHandleCell* a)
  {
    GCHandle handle = (GCHandle) new IntPtr(*(long*) a);
    // Returns null when no target has been set, since the handle is allocated with a null target.
    return (string) handle.Target;
  }

  /// <summary>
  /// Returns the GCHandle boxed, or null when LockHandle is unset.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe ValueType GetStoredValue()
  {
    if (LockHandle != null)
    {
      return GCHandle.FromIntPtr(new IntPtr(LockHandle));
    }
    return null;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void SetStoredValue(object value)
  {
    LockHandle = null;
    ConstructLock(value);
  }

  [SecuritySafeCritical]
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool HasLockObject()
  {
    return GetLockObject() != null;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void AcquireLockCount()
  {
    // With no lock object, a new one is created and the count is reset to 0 before the increment,
    // so the first acquire leaves 1 and a second leaves 2.
    if (!HasLockObject())
    {
      SetStoredValue(new object());
      LockReferences = 0;
    }
    LockReferences = LockReferences + 1;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void ReleaseLockCount()
  {
    // DestroyLock runs only when the count falls back to 0.
    LockReferences = LockReferences - 1;
    // E.g. a count of 2 drops to 1 and keeps the lock; a count of 1 drops to 0 and destroys it.
    if (LockReferences != 0)
      return;
    DestroyLock();
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void EnterLockMonitor()
  {
    Monitor.Enter(GetLockObject());
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static void ExitLockMonitor()
  {
    Monitor.Exit(GetLockObject());
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryEnterLock()
  {
    // Enters the monitor only when a lock object exists and reports whether it did, so a caller
    // should call TryExitLock only after a true result.
    bool entered = false;
    if (HasLockObject())
    {
      EnterLockMonitor();
      entered = true;
    }
    return entered;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryExitLock()
  {
    bool exited = false;
    if (HasLockObject())
    {
      ExitLockMonitor();
      exited = true;
    }
    return exited;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool BeginLockScope()
  {
    // The count rises even when no lock object results, so every call needs a matching
    // EndLockScope whatever value is returned.
    AcquireLockCount();
    return HasLockObject();
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static void EndLockScope()
  {
    ReleaseLockCount();
  }

  /// <summary>
  /// 256 bytes give 32 slots of 8 bytes, matching __exit_list_size = 32. Begin equal to end means
  /// the list is empty. Returns 1 only when the list was set up, and 0 otherwise.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe int _initatexit_m()
  {
    int result = 0;
    if (BeginLockScope())
    {
      IntPtr list = Marshal.AllocHGlobal(256);
      // The begin pointer is stored in the form EncodePointer returns, and end is copied from it,
      // so both fields hold the encoded value.
      __onexitbegin_m = (delegate*<void>*) EncodePointer(list.ToPointer());
      __onexitend_m = __onexitbegin_m;
      __exit_list_size = 32UL;
      result = 1;
    }
    return result;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe int _initatexit_app_domain()
  {
    if (BeginLockScope())
    {
      IntPtr list = Marshal.AllocHGlobal(256);
      __onexitbegin_app_domain = (delegate*<void>*) EncodePointer(list.ToPointer());
      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32UL;
    }
    // Unlike _initatexit_m, this returns 1 even when BeginLockScope fails and no list is
    // allocated.
    return 1;
  }

  [DebuggerStepThrough]
  internal static ModuleHandle GetThisModuleHandle()
  {
    // The handle of the module that defines ThisModule, against which ResolveMethodPointer
    // resolves tokens.
    return typeof (ThisModule).Module.ModuleHandle;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
  {
    ModuleHandle moduleHandle = Module1.GetThisModuleHandle();
    // The pointer value is used as a metadata method token: it is widened to long and cut to int,
    // so only its low 32 bits count.
    RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int) (long) methodToken);
    IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
    // The returned pointer is the resolved method's native entry point.
    return (delegate*<void*>) functionPointer.ToPointer();
  }
}
