/*
 * Cleanup holders for native copies of managed strings: marshal_context disposes each IDisposable
 * in its list, and the node classes own an ANSI or Unicode native buffer that disposal frees.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
	internal class context_node_base
	{
		public context_node_base()
		{
		}

		public static bool _Needs_Context = true;
	}

	internal class marshal_context : IDisposable
	{
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		private void _clean_up()
		{
			// Runs in insertion order, skips entries that are not IDisposable and leaves the list
			// intact, so a second Dispose disposes each entry again.
			foreach (object o in _clean_up_list)
			{
				IDisposable d = o as IDisposable;
				if (d != null)
					d.Dispose();
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				_clean_up();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	// ANSI string context
	internal class NativePointerHolder : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void ___clean_up_for_deterministic_finalization()
		{
			Module1.DeleteArray(_ptr);
		}

		/// <summary>
		/// Both branches pass _ptr to DeleteArray, so the pointer is released whichever way disposal
		/// arrives.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing_)
		{
			if (disposing_)
				Module1.DeleteArray(_ptr);
			else
				___clean_up_for_deterministic_finalization();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	// Unicode string context
	internal class UnicodeStringMarshaler : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
		{
			// A null string gives IntPtr.Zero, so the caller's slot receives a null pointer;
			// otherwise the slot stays valid until this object is disposed.
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*) _ip.ToPointer();
		}

		private void _clean_up()
		{
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
				// Zeroing the field makes repeated disposal free the buffer only once.
				_ip = IntPtr.Zero;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing_)
		{
			this._clean_up();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
