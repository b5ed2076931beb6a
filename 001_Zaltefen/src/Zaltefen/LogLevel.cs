using System;

namespace Zaltefen
{
	/// <summary>
	/// The logging levels. P (production) logs at Info. At LOGOFF the program leaves the level as
	/// it is.
	/// </summary>
	public enum LogLevel
	{
		E,
		W,
		I,
		P,
		D,
		V,
		LOGOFF,
		Production = P,
		Normal = P,
		Debug = D,
		Verbose = V,
		Critical = LOGOFF
	}
}
