using System;

namespace Zaltefen
{
	/// <summary>
	/// What the licence service reports back to the program, through the Module1 OnLicense*
	/// callbacks.
	/// </summary>
	public interface ISQLicenseValidationCallback
	{
		void SQLicensePhoneHomeDidSucceedCallback();

		void SQLicensePhoneHomeDidFailCallback();

		void SQLicenseValidateDidSucceedCallback(String key, Boolean isBlackListed);

		void SQLicenseValidateDidFailCallback();
	}
}
