// Stand-in for the Windows API and C runtime functions that Module1 calls. The C runtime's memory
// goes through Marshal (malloc and free are AllocHGlobal and FreeHGlobal, the pair the engine
// stand-in uses too) and its math through Math. The Win32 calls are the real APIs, imported from
// their DLLs, so they work on Windows; IsWindowsVersionOrGreater and IsEqualGUID are header-only
// helpers in Windows and are written here.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1 {
	internal static void* malloc(uint size) {
		return Marshal.AllocHGlobal((int)size).ToPointer();
	}

	internal static void free(void* p) {
		Marshal.FreeHGlobal((IntPtr)p);
	}

	internal static void* memmove(void* dst, void* src, ulong count) {
		Buffer.MemoryCopy(src, dst, count, count);
		return dst;
	}

	internal static double _hypot(double x, double y) {
		return Math.Sqrt(x * x + y * y);
	}

	internal static float logf(float x) {
		return (float)Math.Log(x);
	}

	internal static float log10f(float x) {
		return (float)Math.Log10(x);
	}

	/// <summary>
	/// The C runtime's own exit cleanup; the stand-in runtime holds nothing to clean up.
	/// </summary>
	internal static void _cexit() {
	}

	[DllImport("user32.dll")]
	internal static extern int GetWindowLongW(HWND__* hwnd, int index);

	[DllImport("user32.dll")]
	internal static extern int IsWindow(HWND__* hwnd);

	[DllImport("user32.dll")]
	internal static extern long SendMessageW(HWND__* hwnd, uint msg, ulong wParam, long lParam);

	[DllImport("user32.dll")]
	internal static extern ulong GetClassLongPtrW(HWND__* hwnd, int index);

	[DllImport("gdi32.dll")]
	internal static extern int GetObjectW(void* h, int c, void* pv);

	[DllImport("user32.dll")]
	internal static extern int GetMessageW(tagMSG* msg, HWND__* hwnd, uint min, uint max);

	[DllImport("user32.dll")]
	internal static extern long DispatchMessageW(tagMSG* msg);

	[DllImport("kernel32.dll")]
	internal static extern void RaiseException(uint code, uint flags, uint nArgs, ulong* args);

	/// <summary>
	/// The last error of the latest imported call made with SetLastError, as the runtime keeps it.
	/// </summary>
	internal static uint GetLastError() {
		return (uint)Marshal.GetLastWin32Error();
	}

	[DllImport("kernel32.dll")]
	internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* cs);

	[DllImport("kernel32.dll")]
	internal static extern int CloseHandle(void* handle);

	[DllImport("oleaut32.dll")]
	internal static extern char* SysAllocStringByteLen(long psz, uint len);

	[DllImport("oleaut32.dll")]
	internal static extern char* SysAllocStringByteLen(sbyte* psz, uint len);

	[DllImport("oleaut32.dll")]
	internal static extern uint SysStringByteLen(ulong bstr);

	[DllImport("oleaut32.dll")]
	internal static extern int VariantCopy(tagVARIANT* dst, tagVARIANT* src);

	/// <summary>
	/// True when the running Windows is at least major.minor with the given service pack.
	/// </summary>
	internal static bool IsWindowsVersionOrGreater(ushort major, ushort minor, ushort servicePackMajor) {
		Version version = Environment.OSVersion.Version;
		if (version.Major != major)
			return version.Major > major;
		if (version.Minor != minor)
			return version.Minor > minor;
		string[] words = Environment.OSVersion.ServicePack.Split(' ');
		int servicePack;
		int.TryParse(words[words.Length - 1], out servicePack);
		return servicePack >= servicePackMajor;
	}

	[DllImport("kernel32.dll")]
	internal static extern void* CreateEventW(void* attrs, int manualReset, int initialState, char* name);

	[DllImport("kernel32.dll")]
	internal static extern void* EncodePointer(void* p);

	internal static int IsEqualGUID(_GUID* a, _GUID* b) {
		long* x = (long*)a;
		long* y = (long*)b;
		return x[0] == y[0] && x[1] == y[1] ? 1 : 0;
	}
}
