using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// Keeping the system and display awake, and learning when another user signs on.
	/// </summary>
	public class ZaltefenWindowsSystemFunctions
	{
		private const UInt32 ES_CONTINUOUS = 0x80000000;
		private const UInt32 ES_SYSTEM_REQUIRED = 0x00000001;
		private const UInt32 ES_DISPLAY_REQUIRED = 0x00000002;
		private const Int32 NOTIFY_FOR_ALL_SESSIONS = 1;
		private const Int32 WM_WTSSESSION_CHANGE = 0x02B1;
		private const Int32 WTS_SESSION_LOGON = 5;

		private static readonly Dictionary<Window, HwndSourceHook> SessionChangeHooks = new Dictionary<Window, HwndSourceHook>();

		[DllImport("kernel32.dll")]
		private static extern UInt32 SetThreadExecutionState(UInt32 esFlags);

		[DllImport("wtsapi32.dll", SetLastError = true)]
		private static extern Boolean WTSRegisterSessionNotification(IntPtr hWnd, Int32 dwFlags);

		[DllImport("wtsapi32.dll", SetLastError = true)]
		private static extern Boolean WTSUnRegisterSessionNotification(IntPtr hWnd);

		public static Boolean SleepDisabled { get; private set; }

		/// <summary>
		/// Keeps the system and the display awake until EnableSleep. Call both from the same
		/// thread, as the request belongs to the thread that makes it.
		/// </summary>
		public static void DisableSleep()
		{
			if (SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED) != 0)
			{
				SleepDisabled = true;
			}
		}

		public static void EnableSleep()
		{
			if (SetThreadExecutionState(ES_CONTINUOUS) != 0)
			{
				SleepDisabled = false;
			}
		}

		/// <summary>
		/// Calls handler (sender: the window) whenever a user signs on in another session. The
		/// window needs its handle, so register once it has loaded. False when registration fails.
		/// </summary>
		public static Boolean RegisterSessionChangeHandler(Window window, RoutedEventHandler handler)
		{
			if (window == null || handler == null || SessionChangeHooks.ContainsKey(window))
			{
				return false;
			}

			IntPtr hwnd = new WindowInteropHelper(window).EnsureHandle();
			HwndSource source = HwndSource.FromHwnd(hwnd);
			if (source == null || !WTSRegisterSessionNotification(hwnd, NOTIFY_FOR_ALL_SESSIONS))
			{
				return false;
			}

			Int32 ownSessionId = Process.GetCurrentProcess().SessionId;
			HwndSourceHook hook = (IntPtr h, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) =>
			{
				if (msg == WM_WTSSESSION_CHANGE && wParam.ToInt32() == WTS_SESSION_LOGON && lParam.ToInt32() != ownSessionId)
				{
					handler(window, new RoutedEventArgs());
				}
				return IntPtr.Zero;
			};
			source.AddHook(hook);
			SessionChangeHooks[window] = hook;
			return true;
		}

		public static void UnregisterSessionChangeHandler(Window window)
		{
			HwndSourceHook hook;
			if (window == null || !SessionChangeHooks.TryGetValue(window, out hook))
			{
				return;
			}

			SessionChangeHooks.Remove(window);
			IntPtr hwnd = new WindowInteropHelper(window).Handle;
			HwndSource source = HwndSource.FromHwnd(hwnd);
			if (source != null)
			{
				source.RemoveHook(hook);
				WTSUnRegisterSessionNotification(hwnd);
			}
		}
	}
}
