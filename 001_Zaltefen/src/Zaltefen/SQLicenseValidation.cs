using System;
using System.Runtime.InteropServices;

namespace Zaltefen
{
	public class SQLicenseValidation
	{
		private ISQLicenseValidationCallback callback;

		private GCHandle voidContextHandle;

		private unsafe void* selfContext;

		/// <summary>
		/// A normal GCHandle keeps this instance reachable while the handle exists. selfContext
		/// holds the handle as a raw pointer that native code can turn back into this object.
		/// </summary>
		public unsafe SQLicenseValidation(ISQLicenseValidationCallback callback)
		{
			this.callback = callback;
			GCHandle gCHandle = GCHandle.Alloc(this);
			this.voidContextHandle = gCHandle;
			IntPtr intPtr = GCHandle.ToIntPtr(this.voidContextHandle);
			this.selfContext = intPtr.ToPointer();
		}

		public ISQLicenseValidationCallback GetNativeCallback()
		{
			return this.callback;
		}
	}
}
