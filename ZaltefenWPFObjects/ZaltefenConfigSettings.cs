using System;
using System.Collections.Specialized;
using System.Globalization;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// Typed reads of app settings. A missing key gives null, the default, or NaN.
	/// </summary>
	public class ZaltefenConfigSettings
	{
		protected static Boolean GetConfigValueAsBool(NameValueCollection settings, String key, Boolean defaultValue)
		{
			Boolean result;
			ZaltefenWPFExtendedFunctionality.TryParseBool(GetConfigValueAsString(settings, key), defaultValue, out result);
			return result;
		}

		/// <summary>
		/// The value is read with the invariant culture, so 2.5 is written with a point.
		/// </summary>
		protected static Double GetConfigValueAsDouble(NameValueCollection settings, String key)
		{
			Double result;
			if (Double.TryParse(GetConfigValueAsString(settings, key), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return Double.NaN;
		}

		protected static String GetConfigValueAsString(NameValueCollection settings, String key)
		{
			if (settings == null)
			{
				return null;
			}
			return settings[key];
		}
	}
}
