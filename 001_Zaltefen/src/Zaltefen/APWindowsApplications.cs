/*
 * Managed records for rectangles, running applications and displays, where applications and
 * displays keep native window, monitor and icon pointers. Disposing an application releases its
 * icon data once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zaltefen
{
	public class APRect
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public APRect(int Left, int Top, int Right, int Bottom)
		{
			this.Left = Left;
			this.Top = Top;
			this.Right = Right;
			this.Bottom = Bottom;
		}

		public APRect()
		{
			Left = 0;
			Top = 0;
			Right = 0;
			Bottom = 0;
		}

		/// <summary>
		/// The edges are not reordered first, so (10, 20, 110, 70) gives width 100 and height 50,
		/// and reversed edges give negative sizes.
		/// </summary>
		public int Width()
		{
			return Right - Left;
		}

		public int Height()
		{
			return Bottom - Top;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsZeroRect()
		{
			// Only a rect whose four edges are all 0 counts; an empty rect elsewhere, like (5, 5,
			// 5, 5), is not zero.
			if (Left == 0 &&
			    Right == 0 &&
			    Top == 0 &&
			    Bottom == 0)
				return true;
			return false;
		}

		public void SetZeroRect()
		{
			Left = 0;
			Top = 0;
			Right = 0;
			Bottom = 0;
		}
	}

	public class APApplication : IDisposable
	{
		public int ProcessID;
		public string Name;
		public string WindowName;
		public List<APApplication> Children;
		public unsafe HWND__* hwnd;

		public unsafe void* icon;

		public APApplication parent;
		public unsafe _SQData* iconData;

		private unsafe void ReleaseIconData()
		{
			if (iconData != null)
			{
				Module1.SQObjectRelease(iconData);
				// Nulling the pointer after release makes a second Dispose skip the release.
				iconData = null;
			}
		}

		public unsafe APApplication()
		{
			ProcessID = 0;
			Name = null;
			WindowName = null;
			Children = null;
			hwnd = null;
			icon = null;
			parent = null;
			iconData = null;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseIconData();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class APDisplay : IDisposable
	{
		public string Name;
		public unsafe HMONITOR__* hMonitor;
		public unsafe HDC__* hDC;
		public unsafe tagRECT* lrect;
		public int DisplayIndex;
		public int ResolutionHeight;
		public int ResolutionWidth;

		public APDisplay()
		{
			Name = null;
		}

		private void ReleaseDisplay()
		{
		}

		public unsafe void SetName(sbyte* name)
		{
			// Copies a null-terminated byte string from native memory into Name.
			Name = new string(name);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseDisplay();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
