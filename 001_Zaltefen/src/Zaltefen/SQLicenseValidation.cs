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

		/// <summary>
		/// Reports the key to the licence service. The outcome reaches the callback.
		/// </summary>
		public unsafe void PhoneHome(String licenseKey, String AppVersion)
		{
			IntPtr key = Marshal.StringToHGlobalAnsi(licenseKey);
			IntPtr version = Marshal.StringToHGlobalAnsi(AppVersion);
			Module1.SQLicensePhoneHome((sbyte*)key.ToPointer(), (sbyte*)version.ToPointer(), &Module1.OnLicensePhoneHomeSucceeded, &Module1.OnLicensePhoneHomeFailed, this.selfContext);
			Marshal.FreeHGlobal(key);
			Marshal.FreeHGlobal(version);
		}

		/// <summary>
		/// Asks the licence service whether the key is valid and not blacklisted. The outcome
		/// reaches the callback.
		/// </summary>
		public unsafe void ValidateBL(String licenseKey, String AppVersion)
		{
			IntPtr key = Marshal.StringToHGlobalAnsi(licenseKey);
			IntPtr version = Marshal.StringToHGlobalAnsi(AppVersion);
			Module1.SQLicenseValidate((sbyte*)key.ToPointer(), (sbyte*)version.ToPointer(), &Module1.OnLicenseValidated, &Module1.OnLicenseValidationFailed, this.selfContext);
			Marshal.FreeHGlobal(key);
			Marshal.FreeHGlobal(version);
		}
	}
}
