/*
 * Static helpers for native code: Win32 window and message calls, ATL handles, strings and
 * critical sections, C++ runtime allocators and exceptions, and protobuf Cast channel messages,
 * nearly all working through raw pointers. Many methods either hand their arguments to another
 * Module1 member or read or write the first 8 bytes of the object pointed to, where a pointer,
 * handle or offset is kept. The Try* arithmetic helpers return 0 on success and a fixed negative
 * code on overflow, and in that case they leave the output untouched. Ownership changes hands
 * explicitly: ReleaseBuffer and DetachHandle zero their slot and give the value to the caller, and
 * the Create* message factories allocate with new and, when an arena is given, pass the object to
 * OwnOnArena. The only static field written here is AtlModuleInitialized.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static double hypot(double x, double y)
	{
		// Passes both arguments to _hypot unchanged and returns its result as is.
		return _hypot(x, y);
	}

	/// <summary>
	/// Runs __ExceptionPtrCopy on the pair and returns self, so assignments can be chained.
	/// </summary>
	[SpecialName]
	internal unsafe static std.exception_ptr* CopyExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
	{
		Module1.__ExceptionPtrCopy(self, _Rhs);
		return self;
	}

	internal unsafe static void CopyIteratorBase(std._Iterator_base12* self, std._Container_base12* _Parent)
	{
		// With a null parent, self is left as it was. Otherwise the parent's first 8-byte field is
		// copied into self's first field.
		if (_Parent != null)
		{
			*(long*)self = *(long*)_Parent;
		}
	}

	[SpecialName]
	internal unsafe static std.BiValue* AssignBi(std.BiValue* self, std.BiValue* source)
	{
		return self;
	}

	/// <summary>
	/// Copies the 2-byte half-float bit pattern directly, with no conversion through float.
	/// </summary>
	[SpecialName]
	internal unsafe static D3DXFLOAT16* AssignFloat16(D3DXFLOAT16* self, D3DXFLOAT16* source)
	{
		*(short*)self = *(short*)source;
		return self;
	}

	/// <summary>
	/// Each IsWindows*OrGreater helper passes a fixed major and minor number with a service pack of
	/// 0. Here the values are 6 and 0.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsWindowsVistaOrGreater()
	{
		return Module1.IsWindowsVersionOrGreater(6, 0, 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsWindows8OrGreater()
	{
		return Module1.IsWindowsVersionOrGreater(6, 2, 0);
	}

	/// <summary>
	/// Frees without a null check, unlike SQCaptureStatsDestroy. The pointer must not be used after
	/// this call.
	/// </summary>
	internal unsafe static void APVideoWindowsCaptureDestroy(_APVideoWindowsCapture* self)
	{
		Module1.free(self);
	}

	/// <summary>
	/// Returns null for any method, and the argument is not read.
	/// </summary>
	internal unsafe static _SQArray* GetCaptureArray(_APCaptureMethod* method)
	{
		return null;
	}

	internal unsafe static _SQArray* GetCaptureArrayAlt(_APCaptureMethod* method)
	{
		return null;
	}

	internal unsafe static uint GetCaptureSize(_APCaptureMethod* self, ap_size size)
	{
		return 0U;
	}

	internal unsafe static byte GetCaptureFlag(_APCaptureMethod* self)
	{
		return 0;
	}

	/// <summary>
	/// A null hwnd returns 0, so it does not count as invalid here. For a non-null window, 1 is
	/// returned when style bit 0x20000000 is set, when the style read is 0, or when IsWindow
	/// returns 0.
	/// </summary>
	internal unsafe static int IsMinimizedOrInvalidWindow(HWND__* hwnd)
	{
		int result = 0;
		if (hwnd != null)
		{
			int style = Module1.GetWindowLongW(hwnd, -16);
			if ((style & 536870912) != 0 || style == 0 || Module1.IsWindow(hwnd) == 0)
			{
				result = 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 1 when the OS and app bitness flags agree. As written, Is64BitOS and Is64BitApp both
	/// return 1, so the result is 1.
	/// </summary>
	internal static int IsBitnessMatched()
	{
		int result = 0;
		if ((Module1.Is64BitOS() != 0 && Module1.Is64BitApp() != 0) || (Module1.Is64BitOS() == 0 && Module1.Is64BitApp() == 0))
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// The first 8-byte field of self holds the array from NewArray. FreeBuffer, GetBufferPointer
	/// and ReleaseBuffer all read that same slot.
	/// </summary>
	internal unsafe static msclr.interop.details.bp* AllocateBuffer(msclr.interop.details.bp* self, ulong _size)
	{
		*(long*)self = (long)Module1.NewArray(_size);
		return self;
	}

	internal unsafe static void FreeBuffer(msclr.interop.details.bp* self)
	{
		Module1.DeleteArray(*(long*)self);
	}

	internal unsafe static sbyte* GetBufferPointer(msclr.interop.details.bp* self)
	{
		return (sbyte*)(*(long*)self);
	}

	/// <summary>
	/// Ownership moves to the caller: the slot is zeroed, so a later FreeBuffer on self no longer
	/// reaches this pointer.
	/// </summary>
	internal unsafe static sbyte* ReleaseBuffer(msclr.interop.details.bp* self)
	{
		long result = *(long*)self;
		*(long*)self = 0L;
		return (sbyte*)result;
	}

	/// <summary>
	/// GetObject, GetMessage, DispatchMessage and SendMessage are thin wrappers that call the
	/// wide-character Win32 functions with the same arguments.
	/// </summary>
	internal unsafe static int GetObject(void* h, int c, void* pv)
	{
		return Module1.GetObjectW(h, c, pv);
	}

	internal static int HRESULT_FROM_WIN32(uint x)
	{
		uint result;
		// A zero or negative value, meaning the high bit is set, passes through unchanged. A
		// positive code keeps its low 16 bits under 0x80070000. For example, 5 becomes 0x80070005,
		// which is -2147024891.
		if ((int)x <= 0)
		{
			result = x;
		}
		else
		{
			result = ((x & 65535U) | 2147942400U);
		}
		return (int)result;
	}

	internal unsafe static int GetMessage(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
	{
		return Module1.GetMessageW(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax);
	}

	internal unsafe static long DispatchMessage(tagMSG* lpMsg)
	{
		return Module1.DispatchMessageW(lpMsg);
	}

	/// <summary>
	/// The product is formed in 64 bits, so it cannot wrap before the check. For example, 65536 *
	/// 65536 = 4294967296 exceeds uint.MaxValue, so the failure code is returned and *piResult is
	/// not written.
	/// </summary>
	internal unsafe static int TryMultiplyUInt32(uint* piResult, uint iLeft, uint iRight)
	{
		ulong product = (ulong)iLeft * (ulong)iRight;
		if (product > uint.MaxValue)
		{
			return -2147024362;
		}
		*piResult = (uint)product;
		return 0;
	}

	/// <summary>
	/// Raises the code with no arguments, since the count is 0 and the argument array is null.
	/// </summary>
	internal unsafe static void ThrowRaisedException(uint dwExceptionCode, uint dwExceptionFlags)
	{
		Module1.RaiseException(dwExceptionCode, dwExceptionFlags, 0U, null);
	}

	/// <summary>
	/// One specific HRESULT first goes to AfxThrowMemoryException. Every other value, and that one
	/// too if the first call returns, reaches AfxThrowOleException.
	/// </summary>
	internal static void ThrowOnFailure(int hr)
	{
		if (hr == -2147024882)
		{
			Module1.AfxThrowMemoryException();
		}
		Module1.AfxThrowOleException(hr);
	}

	internal unsafe static void ResetCriticalSection(ATL.CComCriticalSection* self)
	{
	}

	/// <summary>
	/// Despite the name, this initializes the critical section with a spin count and flags of 0. It
	/// returns 0 on success. On failure it converts GetLastError with the same mapping as
	/// HRESULT_FROM_WIN32.
	/// </summary>
	internal unsafe static int TryEnterCriticalSection(ATL.CComCriticalSection* self)
	{
		uint errorCode = 0U;
		int result = 0;
		if (Module1.InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0U, 0U) == 0)
		{
			errorCode = Module1.GetLastError();
			uint hresult;
			if ((int)errorCode <= 0)
			{
				hresult = errorCode;
			}
			else
			{
				hresult = ((errorCode & 65535U) | 2147942400U);
			}
			result = (int)hresult;
		}
		return result;
	}

	internal unsafe static int DestroyCriticalSection(ATL.CComCriticalSection* self)
	{
		Module1.DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
		return 0;
	}

	/// <summary>
	/// A null stored BSTR yields null. Otherwise a new BSTR is allocated with the source's byte
	/// length and contents, so embedded nulls are kept. The caller owns the copy.
	/// </summary>
	internal unsafe static char* CopyBstr(ATL.CComBSTR* self)
	{
		ulong bstr = (ulong)(*(long*)self);
		char* result;
		if (bstr == 0UL)
		{
			result = null;
		}
		else
		{
			if (bstr != 0UL)
			{
				result = Module1.SysAllocStringByteLen(*(long*)self, Module1.SysStringByteLen(bstr));
			}
			else
			{
				result = Module1.SysAllocStringByteLen(null, 0U);
			}
		}
		return result;
	}

	/// <summary>
	/// Only a null pointer counts as empty, so a non-null BSTR of length zero returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsBstrEmpty(ATL.CComBSTR* self)
	{
		return *(long*)self == 0L;
	}

	internal unsafe static int CopyVariant(ATL.CComVariant* self, tagVARIANT* pSrc)
	{
		return Module1.VariantCopy((tagVARIANT*)self, pSrc);
	}

	/// <summary>
	/// Stores the manager pointer in the first slot, with no reference counting.
	/// </summary>
	internal unsafe static void SetStringManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr)
	{
		*(long*)self = (long)pMgr;
	}

	[SpecialName]
	internal unsafe static ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span)
	{
		*(long*)self = *(long*)span;
		return self;
	}

	internal static int _AfxInitManaged()
	{
		return 0;
	}

	/// <summary>
	/// Returns self without copying anything from dcSrc.
	/// </summary>
	[SpecialName]
	internal unsafe static CDumpContext* AssignDumpContext(CDumpContext* self, CDumpContext* dcSrc)
	{
		return self;
	}

	[SpecialName]
	internal unsafe static ATL.CHandle* MoveHandle(ATL.CHandle* self, ATL.CHandle* h)
	{
		// The handle is read before the source is zeroed, so a self-move (self == h) keeps its
		// handle. Zeroing first would lose it. A handle already held by self is closed first.
		if (self != h && *(long*)self != 0L)
		{
			Module1.CloseHandle((void*)(*(long*)self));
		}
		void* handle = (void*)(*(long*)h);
		*(long*)h = 0L;
		*(long*)self = (long)handle;
		return self;
	}

	/// <summary>
	/// Unlike MoveHandle, this makes no CloseHandle call, so a handle already stored must first be
	/// closed or detached by the caller.
	/// </summary>
	internal unsafe static void SetHandleValue(ATL.CHandle* self, void* h)
	{
		*(long*)self = (long)h;
	}

	/// <summary>
	/// Hands the handle to the caller and zeros the slot, so self no longer refers to it.
	/// </summary>
	internal unsafe static void* DetachHandle(ATL.CHandle* self)
	{
		long handle = *(long*)self;
		*(long*)self = 0L;
		return (void*)handle;
	}

	internal unsafe static ATL.CAtlReleaseManagedClassFactories* AssignReleaseFactories(ATL.CAtlReleaseManagedClassFactories* self)
	{
		return self;
	}

	/// <summary>
	/// Registers ExitAtlModule to run at exit through _atexit_m.
	/// </summary>
	internal unsafe static void RegisterAtExit()
	{
		Module1._atexit_m(&Module1.ExitAtlModule);
	}

	internal unsafe static ATL.IAtlStringMgr* CastStringMgr(ATL.CAtlStringMgr* self)
	{
		return (ATL.IAtlStringMgr*)self;
	}

	/// <summary>
	/// Returns true once InitializeAtlModule returns, but unlike MarkAtlInitialized it does not set
	/// AtlModuleInitialized.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool InitializeAtl()
	{
		Module1.InitializeAtlModule();
		return true;
	}

	internal unsafe static void MarkAtlInitialized()
	{
		Module1.InitializeAtlModule();
		// The flag is set only after InitializeAtlModule returns, so it stays false if it throws.
		Module1.AtlModuleInitialized = true;
	}

	/// <summary>
	/// Overflow is tested before adding: if ulong.MaxValue - tLeft &lt; tRight, the sum cannot fit.
	/// For example, tLeft = ulong.MaxValue - 1 and tRight = 2 gives 1 &lt; 2, which fails, and
	/// *ptResult is not written.
	/// </summary>
	internal unsafe static int TryAddUInt64(ulong* ptResult, ulong tLeft, ulong tRight)
	{
		if (unchecked((ulong)-1 - tLeft) < tRight)
		{
			return -2147024362;
		}
		*ptResult = tLeft + tRight;
		return 0;
	}

	/// <summary>
	/// Each CategoryIdentity* method returns self, and the category name is not read.
	/// </summary>
	internal unsafe static ATL.CategoryIe* CategoryIdentityIe(ATL.CategoryIe* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIh* CategoryIdentityIh(ATL.CategoryIh* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIj* CategoryIdentityIj(ATL.CategoryIj* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIl* CategoryIdentityIl(ATL.CategoryIl* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIp* CategoryIdentityIp(ATL.CategoryIp* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIr* CategoryIdentityIr(ATL.CategoryIr* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIu* CategoryIdentityIu(ATL.CategoryIu* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIw* CategoryIdentityIw(ATL.CategoryIw* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryIy* CategoryIdentityIy(ATL.CategoryIy* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJa* CategoryIdentityJa(ATL.CategoryJa* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJc* CategoryIdentityJc(ATL.CategoryJc* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJe* CategoryIdentityJe(ATL.CategoryJe* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJg* CategoryIdentityJg(ATL.CategoryJg* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJi* CategoryIdentityJi(ATL.CategoryJi* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJk* CategoryIdentityJk(ATL.CategoryJk* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJm* CategoryIdentityJm(ATL.CategoryJm* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJo* CategoryIdentityJo(ATL.CategoryJo* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJq* CategoryIdentityJq(ATL.CategoryJq* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJs* CategoryIdentityJs(ATL.CategoryJs* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJu* CategoryIdentityJu(ATL.CategoryJu* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJw* CategoryIdentityJw(ATL.CategoryJw* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryJy* CategoryIdentityJy(ATL.CategoryJy* self, char* pszCategoryName)
	{
		return self;
	}

	internal unsafe static ATL.CategoryKa* CategoryIdentityKa(ATL.CategoryKa* self, char* pszCategoryName)
	{
		return self;
	}

	/// <summary>
	/// A zero left operand is handled first, so the division below never divides by zero. For
	/// example, with tLeft = tRight = 2^32, ulong.MaxValue / 2^32 = 4294967295 &lt; 4294967296, so
	/// the product is rejected.
	/// </summary>
	internal unsafe static int TryMultiplyUInt64(ulong* ptResult, ulong tLeft, ulong tRight)
	{
		if (tLeft == 0UL)
		{
			*ptResult = 0UL;
			return 0;
		}
		if (unchecked((ulong)-1 / tLeft) < tRight)
		{
			return -2147024362;
		}
		*ptResult = tLeft * tRight;
		return 0;
	}

	internal unsafe static int TryAddInt32(int* ptResult, int tLeft, int tRight)
	{
		// Both bounds are tested in long, so no intermediate wraps. For example, 2147483000 + 1000
		// is rejected because the sum exceeds int.MaxValue.
		long sum = (long)tLeft + tRight;
		if (sum > 2147483647L || sum < -2147483648L)
		{
			return -2147024362;
		}
		*ptResult = (int)sum;
		return 0;
	}

	internal unsafe static void ResetGu(ATL.GuValue* self)
	{
		Module1.ResetGuValue(self);
	}

	/// <summary>
	/// Rounds n up using (n + nAlign - 1) &amp; -nAlign, which gives a multiple of nAlign only when
	/// nAlign is a power of two. For example, n = 13 with nAlign = 8 gives 20 &amp; ~7 = 16.
	/// </summary>
	internal static int AlignSize(int n, uint nAlign)
	{
		return (int)((long)n + (long)((ulong)nAlign) - 1L & (long)((ulong)(~(long)nAlign + 1L)));
	}

	/// <summary>
	/// Uses the same pre-add test as TryAddUInt64, in 32 bits. On overflow, *ptResult is left as it
	/// was.
	/// </summary>
	internal unsafe static int TryAddUInt32(uint* ptResult, uint tLeft, uint tRight)
	{
		if (unchecked((uint)-1 - tLeft) < tRight)
		{
			return -2147024362;
		}
		*ptResult = (tLeft + tRight);
		return 0;
	}

	internal unsafe static long SendMessage(HWND__* hWnd, uint Msg, ulong wParam, long lParam)
	{
		return Module1.SendMessageW(hWnd, Msg, wParam, lParam);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsWindows8Point1OrGreater()
	{
		return Module1.IsWindowsVersionOrGreater(6, 3, 0);
	}

	/// <summary>
	/// Returns 0 only when 1 &lt;= cchDest &lt;= cchMax. A zero or too-large destination count
	/// returns the negative failure code.
	/// </summary>
	internal unsafe static int ValidateBufferSize(char* pszDest, ulong cchDest, ulong cchMax)
	{
		int result = 0;
		if (cchDest == 0UL || cchDest > cchMax)
		{
			result = -2147024809;
		}
		return result;
	}

	/// <summary>
	/// Tries SendMessageW with message 127 and wParam 2, then 0, then 1. After that it tries the
	/// class values at -14 and then -34. The first non-null result wins, and null is returned if
	/// every source is empty.
	/// </summary>
	internal unsafe static void* GetAppIcon(HWND__* hwnd)
	{
		void* ptr = (void*)Module1.SendMessageW(hwnd, 127U, 2UL, 0L);
		if (ptr == null)
		{
			ptr = (void*)Module1.SendMessageW(hwnd, 127U, 0UL, 0L);
			if (ptr == null)
			{
				ptr = (void*)Module1.SendMessageW(hwnd, 127U, 1UL, 0L);
				if (ptr == null)
				{
					ptr = (void*)Module1.GetClassLongPtrW(hwnd, -14);
					if (ptr == null)
					{
						ptr = (void*)Module1.GetClassLongPtrW(hwnd, -34);
					}
				}
			}
		}
		return ptr;
	}

	/// <summary>
	/// Uses the same sources as GetAppIcon, but the wParam order is 1, 0, 2, so a different icon is
	/// preferred when several exist.
	/// </summary>
	internal unsafe static void* GetLargeAppIcon(HWND__* hwnd)
	{
		void* ptr = (void*)Module1.SendMessageW(hwnd, 127U, 1UL, 0L);
		if (ptr == null)
		{
			ptr = (void*)Module1.SendMessageW(hwnd, 127U, 0UL, 0L);
			if (ptr == null)
			{
				ptr = (void*)Module1.SendMessageW(hwnd, 127U, 2UL, 0L);
				if (ptr == null)
				{
					ptr = (void*)Module1.GetClassLongPtrW(hwnd, -14);
					if (ptr == null)
					{
						ptr = (void*)Module1.GetClassLongPtrW(hwnd, -34);
					}
				}
			}
		}
		return ptr;
	}

	/// <summary>
	/// A null pointer is ignored here, whereas APVideoWindowsCaptureDestroy frees without a check.
	/// </summary>
	internal unsafe static void SQCaptureStatsDestroy(_SQCaptureStats* self)
	{
		if (self != null)
		{
			Module1.free(self);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsWindows7OrGreater()
	{
		return Module1.IsWindowsVersionOrGreater(6, 1, 0);
	}

	/// <summary>
	/// Returns the constant 1 and queries nothing at run time. Is64BitApp does the same.
	/// </summary>
	internal static int Is64BitOS()
	{
		return 1;
	}

	internal static int Is64BitApp()
	{
		return 1;
	}

	internal unsafe static sbyte* strstr(sbyte* _Str, sbyte* _SubStr)
	{
		return Module1.FindSubstring(_Str, _SubStr);
	}

	/// <summary>
	/// Placement form: returns _Where and allocates nothing, and the size is ignored. The matching
	/// delete does nothing, and the Construct* helpers call it from their finally blocks.
	/// </summary>
	internal unsafe static void* @new(ulong size, void* _Where)
	{
		return _Where;
	}

	internal unsafe static void delete(void* pointer, void* place)
	{
	}

	/// <summary>
	/// With a zero count, memmove is not called and _First1 is returned. Otherwise memmove copies,
	/// and overlapping ranges are allowed.
	/// </summary>
	internal unsafe static sbyte* MoveChars(sbyte* _First1, sbyte* _First2, ulong _Count)
	{
		if (_Count == 0UL)
		{
			return _First1;
		}
		return (sbyte*)Module1.memmove(_First1, _First2, _Count);
	}

	internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}

	/// <summary>
	/// ThrowRuntimeError, ThrowSystemError, ThrowSystemErrorEx and ThrowIosFailure all cast self to
	/// std.exception and throw through ThrowStdException.
	/// </summary>
	internal unsafe static void ThrowRuntimeError(std.runtime_error* self)
	{
		Module1.ThrowStdException((std.exception*)self);
	}

	/// <summary>
	/// Categories compare by address only, so two distinct objects never compare equal, even with
	/// the same contents.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreErrorCategoriesEqual(std.error_category* self, std.error_category* _Right)
	{
		return self == _Right;
	}

	/// <summary>
	/// The error value is the first 4-byte field. GetErrorConditionValue reads the same field of an
	/// error_condition.
	/// </summary>
	internal unsafe static int GetErrorCodeValue(std.error_code* self)
	{
		return *(int*)self;
	}

	internal unsafe static int GetErrorConditionValue(std.error_condition* self)
	{
		return *(int*)self;
	}

	internal unsafe static void ThrowSystemError(std._System_error* self)
	{
		Module1.ThrowStdException((std.exception*)self);
	}

	internal unsafe static void ThrowSystemErrorEx(std.system_error* self)
	{
		Module1.ThrowStdException((std.exception*)self);
	}

	internal unsafe static void ThrowIosFailure(std.ios_base.failure* self)
	{
		Module1.ThrowStdException((std.exception*)self);
	}

	internal unsafe static std._Ignore* ReturnIgnore(std._Ignore* self)
	{
		return self;
	}

	[SpecialName]
	internal unsafe static std.TlValue* AssignTl(std.TlValue* self, std.TlValue* source)
	{
		return self;
	}

	/// <summary>
	/// The first 8-byte field of an ArenaStringPtr is the string pointer. SwapStringPtr,
	/// SetDefaultString and GetStringPtrAddress use the same slot.
	/// </summary>
	internal unsafe static std.OpaqueBlock32* GetStringPtr(google.protobuf.@internal.ArenaStringPtr* self)
	{
		return (std.OpaqueBlock32*)(*(long*)self);
	}

	internal unsafe static void CastMediaAppDestroy(CastMediaAppContext* appContext)
	{
		Module1.free(appContext);
	}

	/// <summary>
	/// Frees the context stored on the session, not appContext, which the close path leaves alone.
	/// CastMediaAppDestroy frees that.
	/// </summary>
	internal unsafe static void CastMediaAppCloseCallback(CastServerApplication* castServerApp, void* appContext, CastServerApplicationSession* appSession)
	{
		Module1.free(CastServerApplicationSessionGetContext(appSession));
	}

	internal unsafe static void ReleaseSz(std.OpaqueBlock32* self)
	{
		Module1.TidyString(self, true, 0UL);
	}

	internal unsafe static std.ValueHandleC* GetAllocatorSelf(std.ValueHandleC* self)
	{
		return self;
	}

	/// <summary>
	/// ReturnVi and AssignVi return value, not self, so the result is the argument's allocator.
	/// </summary>
	internal unsafe static std.ValueHandleB* ReturnVi(std.ValueHandleA* self, std.ValueHandleB* value)
	{
		return value;
	}

	internal unsafe static std.ValueHandleB* AssignVi(std.ValueHandleB* self, std.ValueHandleB* value)
	{
		return value;
	}

	/// <summary>
	/// Returns ulong.MaxValue - 1, one less than the limit that GetMaxSizeVi and GetMaxSizeVg
	/// report.
	/// </summary>
	internal unsafe static ulong GetMaxSize(std.OpaqueBlock32* self)
	{
		return 18446744073709551614UL;
	}

	internal unsafe static std.ValueHandleB* RebindAllocator(std.ValueHandleB* self)
	{
		return self;
	}

	internal unsafe static std.ValueHandleB* RebindAllocator(std.ValueHandleB* self, std.ValueHandleC* _Right)
	{
		return self;
	}

	internal unsafe static void DeallocateVi(std.ValueHandleB* self, sbyte* _Ptr, ulong _Count)
	{
		Module1.delete(_Ptr);
	}

	internal unsafe static std.ValueHandleC* RebindAllocatorVg(std.ValueHandleC* self, std.ValueHandleC* _Al)
	{
		return self;
	}

	internal unsafe static std.ValueHandleC* SelectAllocator(std.ValueHandleC* self, std.ValueHandleC* value)
	{
		return value;
	}

	[SpecialName]
	internal unsafe static std.ValueHandleC* AssignAllocator(std.ValueHandleC* self, std.ValueHandleC* source)
	{
		return self;
	}

	internal unsafe static void DeallocateVg(std.ValueHandleC* self, sbyte* _Ptr, ulong count)
	{
		Module1.delete(_Ptr);
	}

	internal unsafe static sbyte* AllocateVi(std.ValueHandleB* self, ulong _Count)
	{
		void* ptr = null;
		// A zero count returns null without allocating. If new returns null, ThrowBadAlloc is called and
		// null is still returned.
		if (_Count != 0UL)
		{
			ptr = Module1.@new(_Count);
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (sbyte*)ptr;
	}

	internal unsafe static ulong GetMaxSizeVi(std.ValueHandleB* self)
	{
		return ulong.MaxValue;
	}

	[SpecialName]
	internal unsafe static std.AllocatorOwner* AssignVo(std.AllocatorOwner* self, std.AllocatorOwner* source)
	{
		return self;
	}

	/// <summary>
	/// Uses the same pattern as AllocateVi: a zero count gives null, and a failed new calls
	/// ThrowBadAlloc and then returns null.
	/// </summary>
	internal unsafe static sbyte* AllocateVg(std.ValueHandleC* self, ulong _Count)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			ptr = Module1.@new(_Count);
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (sbyte*)ptr;
	}

	internal unsafe static ulong GetMaxSizeVg(std.ValueHandleC* _Al)
	{
		return ulong.MaxValue;
	}

	internal unsafe static ulong GetMaxSizeVgAlt(std.ValueHandleC* self)
	{
		return ulong.MaxValue;
	}

	/// <summary>
	/// When _Ptr is non-null, the 8-byte pointer held at value is copied into *_Ptr. flag is set on
	/// both branches, so the placement delete in finally runs only if an exception leaves the try
	/// block before that point.
	/// </summary>
	internal unsafe static void ConstructVi(std.ValueHandleB* self, sbyte** _Ptr, sbyte** value)
	{
		sbyte** ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				*(long*)_Ptr = *(long*)value;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// The body is empty, so the pointer stored at _Ptr is left as it is.
	/// </summary>
	internal unsafe static void DestroyVi(std.ValueHandleB* self, sbyte** _Ptr)
	{
	}

	internal unsafe static sbyte* ReturnPointer(sbyte* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Behaves like AllocateVi but with no allocator object: a zero count returns null without
	/// calling new.
	/// </summary>
	internal unsafe static sbyte* AllocateChars(ulong _Count, sbyte* hint)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			ptr = Module1.@new(_Count);
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (sbyte*)ptr;
	}

	internal unsafe static sbyte** ReturnPointerArg(sbyte** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ConstructVg(std.ValueHandleC* _Al, sbyte** _Ptr, sbyte** value)
	{
		sbyte** ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				*(long*)_Ptr = *(long*)value;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyVg(std.ValueHandleC* _Al, sbyte** _Ptr)
	{
	}

	internal unsafe static void ConstructVgAlt(std.ValueHandleC* self, sbyte** _Ptr, sbyte** value)
	{
		sbyte** ptr = _Ptr;
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				*(long*)_Ptr = *(long*)value;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyVgAlt(std.ValueHandleC* self, sbyte** _Ptr)
	{
	}

	/// <summary>
	/// Casts GetBitIndex's result, so n = 0 gives (uint)-1 = 4294967295 rather than a bit index.
	/// </summary>
	internal static uint GetLog2Unsigned(uint n)
	{
		return (uint)Module1.GetBitIndex(n);
	}

	/// <summary>
	/// Binary search for the highest set bit: it narrows by 16, 8, 4 and 2 bits, then checks bit 1.
	/// For example, n = 1000: 1000 &gt;&gt; 16 is 0, 1000 &gt;&gt; 8 = 3 adds 8, 3 &gt;&gt; 4 and 3
	/// &gt;&gt; 2 are 0, and 3 &amp; ~1 is non-zero, which adds 1, so the result is 9.
	/// </summary>
	internal static int GetBitIndex(uint n)
	{
		if (n == 0U)
		{
			return -1;
		}
		int index = 0;
		uint original = n;
		uint shifted = n >> 16;
		uint remaining;
		if (shifted != 0U)
		{
			remaining = shifted;
			index = 16;
		}
		else
		{
			remaining = original;
		}
		shifted = (remaining >> 8);
		if (shifted != 0U)
		{
			remaining = shifted;
			index += 8;
		}
		shifted = (remaining >> 4);
		if (shifted != 0U)
		{
			remaining = shifted;
			index += 4;
		}
		shifted = remaining >> 2;
		if (shifted != 0U)
		{
			remaining = shifted;
			index += 2;
		}
		if ((remaining & 4294967294U) != 0U)
		{
			index++;
		}
		return index;
	}

	/// <summary>
	/// Moves the first 8-byte field, a position, by amount, and a negative amount moves it back. No
	/// bounds are checked here.
	/// </summary>
	internal unsafe static void AdvanceStream(google.protobuf.io.CodedInputStream* self, int amount)
	{
		*(long*)self += (long)amount;
	}

	/// <summary>
	/// Rounds up to a multiple of 8: 13 becomes 20 &amp; ~7 = 16, and 16 stays 16.
	/// </summary>
	internal static ulong AlignSize8(ulong n)
	{
		return n + 7UL & 18446744073709551608UL;
	}

	/// <summary>
	/// Exchanges only the two string pointers, so no string contents are copied.
	/// </summary>
	internal unsafe static void SwapStringPtr(google.protobuf.@internal.ArenaStringPtr* self, google.protobuf.@internal.ArenaStringPtr* other)
	{
		std.OpaqueBlock32* ptr = (std.OpaqueBlock32*)(*(long*)self);
		*(long*)self = *(long*)other;
		*(long*)other = (long)ptr;
	}

	internal unsafe static void SetDefaultString(google.protobuf.@internal.ArenaStringPtr* self, std.OpaqueBlock32* default_value)
	{
		*(long*)self = (long)default_value;
	}

	internal unsafe static std.OpaqueBlock32** GetStringPtrAddress(google.protobuf.@internal.ArenaStringPtr* self)
	{
		return (std.OpaqueBlock32**)self;
	}

	/// <summary>
	/// Tidies the string, then deletes the block only when bit 0 of flags is set. self is returned
	/// either way, so with that bit set the caller must not dereference the result.
	/// </summary>
	internal unsafe static void* ReleaseStringOwned(std.OpaqueBlock32* self, uint flags)
	{
		Module1.TidyString(self, true, 0UL);
		if ((flags & 1U) != 0U)
		{
			Module1.delete(self);
		}
		return self;
	}

	/// <summary>
	/// A size above int.MaxValue does not fit in the int result.
	/// </summary>
	internal static int ToInt32Size(ulong size)
	{
		return (int)size;
	}

	/// <summary>
	/// The cast goes through uint, so -1 becomes 4294967295, not ulong.MaxValue.
	/// </summary>
	internal static ulong ToUInt64Size(int size)
	{
		return (uint)size;
	}

	/// <summary>
	/// Returns null for every message, so callers see no arena. GetMessageOwner does the same.
	/// </summary>
	internal unsafe static google.protobuf.Arena* GetMessageArena(google.protobuf.MessageLite* self)
	{
		return null;
	}

	internal unsafe static void* GetMessageOwner(google.protobuf.MessageLite* self)
	{
		return null;
	}

	internal unsafe static void ClearRepeatedPtrField(google.protobuf.@internal.RepeatedPtrFieldBase* self)
	{
	}

	/// <summary>
	/// The arena pointer is the first 8-byte field of the repeated field base.
	/// </summary>
	internal unsafe static google.protobuf.Arena* GetRepeatedArena(google.protobuf.@internal.RepeatedPtrFieldBase* self)
	{
		return (google.protobuf.Arena*)(*(long*)self);
	}

	internal unsafe static std.OpaqueBlock32* CreateStringOnArena(google.protobuf.Arena* arena)
	{
		return Module1.NewArenaString(arena);
	}

	/// <summary>
	/// Uses the same call as CreateStringOnArena, so the result is a new string from
	/// NewArenaString.
	/// </summary>
	internal unsafe static std.OpaqueBlock32* CreateStringOnArenaCopy(std.OpaqueBlock32* source, google.protobuf.Arena* arena)
	{
		return Module1.NewArenaString(arena);
	}

	/// <summary>
	/// A string is destroyed only when no arena owns it. Arena-owned strings are left for the arena
	/// to release, and a null value is ignored.
	/// </summary>
	internal unsafe static void DeleteStringIfUnowned(std.OpaqueBlock32* value, google.protobuf.Arena* arena)
	{
		if (arena == null && value != null)
		{
			Module1.TidyString(value, true, 0UL);
			Module1.delete(value);
		}
	}

	/// <summary>
	/// The order is reversed when passed on: CopyStringIfDistinct takes the destination first, then
	/// the source.
	/// </summary>
	internal unsafe static void CopyStringValue(std.OpaqueBlock32* from, std.OpaqueBlock32* to)
	{
		Module1.CopyStringIfDistinct(to, from);
	}

	/// <summary>
	/// Drops the low three wire-type bits of a protobuf tag. For example, tag 18 (0x12) gives field
	/// number 2.
	/// </summary>
	internal static int GetFieldNumber(uint tag)
	{
		return (int)(tag >> 3);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ParseStringField(google.protobuf.io.CodedInputStream* input, std.OpaqueBlock32* value)
	{
		return Module1.ReadString(input, value);
	}

	internal unsafe static google.protobuf.@internal.AuxillaryParseTableField* ReturnAuxField(google.protobuf.@internal.AuxillaryParseTableField* self)
	{
		return self;
	}

	/// <summary>
	/// Stores the arena pointer in the first slot and returns self.
	/// </summary>
	internal unsafe static google.protobuf.@internal.InternalMetadataWithArenaLite* SetMetadataArena(google.protobuf.@internal.InternalMetadataWithArenaLite* self, google.protobuf.Arena* arena)
	{
		*(long*)self = (long)arena;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsStreamClosed(google.protobuf.io.ZeroCopyOutputStream* self)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsZero(int value)
	{
		return value == 0;
	}

	/// <summary>
	/// The cast to uint turns negative values into large ones, so a single compare rejects them.
	/// For example, -1 becomes 4294967295, which is greater than 1, so the result is false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsZeroOrOne(int value)
	{
		return (uint)value <= 1U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInRangeZeroToTwo(int value)
	{
		return (uint)value <= 2U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsValidEnumTwo(int value)
	{
		return (uint)value <= 2U;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsValidEnumOne(int value)
	{
		return (uint)value <= 1U;
	}

	internal unsafe static void ReleaseMetadata(google.protobuf.@internal.InternalMetadataWithArenaLite* self)
	{
		Module1.DestroyMetadata((google.protobuf.@internal.InternalMetadata*)self);
	}

	internal unsafe static extensions.core_api.cast_channel.CastMessage* CreateCastMessage(extensions.core_api.cast_channel.CastMessage* self, google.protobuf.Arena* arena)
	{
		// The message is always allocated with the heap new, even when an arena is given. The size
		// 72 must match the message layout that ConstructCastMessage constructs into.
		void* ptr = Module1.@new(72UL);
		extensions.core_api.cast_channel.CastMessage* result;
		bool flag = false;
		try
		{
			if (ptr != null)
			{
				result = Module1.ConstructCastMessage((extensions.core_api.cast_channel.CastMessage*)ptr);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr);
			}
		}
		// Only with a non-null arena is the object passed on through OwnOnArena. With a null arena the
		// caller holds the only pointer.
		if (arena != null)
		{
			Module1.OwnOnArena(arena, result);
		}
		return result;
	}

	/// <summary>
	/// from is cast to CastMessage without a type check, so the caller must pass a CastMessage. The
	/// other Merge*From methods follow the same rule for their types.
	/// </summary>
	internal unsafe static void MergeCastMessageFrom(extensions.core_api.cast_channel.CastMessage* self, google.protobuf.MessageLite* from)
	{
		Module1.MergeFrom(self, (extensions.core_api.cast_channel.CastMessage*)from);
	}

	internal unsafe static void SwapCastMessage(extensions.core_api.cast_channel.CastMessage* self, extensions.core_api.cast_channel.CastMessage* other)
	{
		// A self-swap is skipped, so InternalSwap never sees the same message on both sides.
		if (other != self)
		{
			Module1.InternalSwap(self, other);
		}
	}

	/// <summary>
	/// Uses the same pattern as CreateCastMessage with a 40-byte block. The placement of the flag
	/// means the block is deleted only when ConstructAuthChallenge throws.
	/// </summary>
	internal unsafe static extensions.core_api.cast_channel.AuthChallenge* CreateAuthChallenge(extensions.core_api.cast_channel.AuthChallenge* self, google.protobuf.Arena* arena)
	{
		void* ptr = Module1.@new(40UL);
		extensions.core_api.cast_channel.AuthChallenge* result;
		bool flag = false;
		try
		{
			if (ptr != null)
			{
				result = Module1.ConstructAuthChallenge((extensions.core_api.cast_channel.AuthChallenge*)ptr);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr);
			}
		}
		if (arena != null)
		{
			Module1.OwnOnArena(arena, result);
		}
		return result;
	}

	internal unsafe static void MergeAuthChallengeFrom(extensions.core_api.cast_channel.AuthChallenge* self, google.protobuf.MessageLite* from)
	{
		Module1.MergeFrom(self, (extensions.core_api.cast_channel.AuthChallenge*)from);
	}

	/// <summary>
	/// Returns true for any message, and self is not read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsAuthChallengeInitialized(extensions.core_api.cast_channel.AuthChallenge* self)
	{
		return true;
	}

	/// <summary>
	/// Skips a self-swap, as SwapCastMessage does.
	/// </summary>
	internal unsafe static void SwapAuthChallenge(extensions.core_api.cast_channel.AuthChallenge* self, extensions.core_api.cast_channel.AuthChallenge* other)
	{
		if (other != self)
		{
			Module1.InternalSwap(self, other);
		}
	}

	/// <summary>
	/// Uses the same pattern as CreateCastMessage with an 88-byte block for ConstructAuthResponse.
	/// </summary>
	internal unsafe static extensions.core_api.cast_channel.AuthResponse* CreateAuthResponse(extensions.core_api.cast_channel.AuthResponse* self, google.protobuf.Arena* arena)
	{
		void* ptr = Module1.@new(88UL);
		extensions.core_api.cast_channel.AuthResponse* result;
		bool flag = false;
		try
		{
			if (ptr != null)
			{
				result = Module1.ConstructAuthResponse((extensions.core_api.cast_channel.AuthResponse*)ptr);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr);
			}
		}
		if (arena != null)
		{
			Module1.OwnOnArena(arena, result);
		}
		return result;
	}

	internal unsafe static void MergeAuthResponseFrom(extensions.core_api.cast_channel.AuthResponse* self, google.protobuf.MessageLite* from)
	{
		Module1.MergeFrom(self, (extensions.core_api.cast_channel.AuthResponse*)from);
	}

	internal unsafe static void SwapAuthResponse(extensions.core_api.cast_channel.AuthResponse* self, extensions.core_api.cast_channel.AuthResponse* other)
	{
		if (other != self)
		{
			Module1.InternalSwap(self, other);
		}
	}

	internal unsafe static void ClearAuthError(extensions.core_api.cast_channel.AuthError* self)
	{
	}

	/// <summary>
	/// Uses the same pattern as CreateCastMessage with a 32-byte block for ConstructAuthError.
	/// </summary>
	internal unsafe static extensions.core_api.cast_channel.AuthError* CreateAuthError(extensions.core_api.cast_channel.AuthError* self, google.protobuf.Arena* arena)
	{
		void* ptr = Module1.@new(32UL);
		extensions.core_api.cast_channel.AuthError* result;
		bool flag = false;
		try
		{
			if (ptr != null)
			{
				result = Module1.ConstructAuthError((extensions.core_api.cast_channel.AuthError*)ptr);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr);
			}
		}
		if (arena != null)
		{
			Module1.OwnOnArena(arena, result);
		}
		return result;
	}

	internal unsafe static void MergeAuthErrorFrom(extensions.core_api.cast_channel.AuthError* self, google.protobuf.MessageLite* from)
	{
		Module1.MergeFrom(self, (extensions.core_api.cast_channel.AuthError*)from);
	}

	internal unsafe static void SwapAuthError(extensions.core_api.cast_channel.AuthError* self, extensions.core_api.cast_channel.AuthError* other)
	{
		if (other != self)
		{
			Module1.InternalSwap(self, other);
		}
	}

	/// <summary>
	/// Uses the same pattern as CreateCastMessage with a 48-byte block. With a null arena, the
	/// caller owns the returned message.
	/// </summary>
	internal unsafe static extensions.core_api.cast_channel.DeviceAuthMessage* CreateDeviceAuthMessage(extensions.core_api.cast_channel.DeviceAuthMessage* self, google.protobuf.Arena* arena)
	{
		void* ptr = Module1.@new(48UL);
		extensions.core_api.cast_channel.DeviceAuthMessage* result;
		bool flag = false;
		try
		{
			if (ptr != null)
			{
				result = Module1.ConstructDeviceAuthMessage((extensions.core_api.cast_channel.DeviceAuthMessage*)ptr);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr);
			}
		}
		if (arena != null)
		{
			Module1.OwnOnArena(arena, result);
		}
		return result;
	}

	internal unsafe static void MergeDeviceAuthMessageFrom(extensions.core_api.cast_channel.DeviceAuthMessage* self, google.protobuf.MessageLite* from)
	{
		Module1.MergeFrom(self, (extensions.core_api.cast_channel.DeviceAuthMessage*)from);
	}
}
