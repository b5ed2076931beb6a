using System;
using Microsoft.Win32;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// The engine mode of the embedded web browser control, kept per executable in the current
	/// user's FEATURE_BROWSER_EMULATION key.
	/// </summary>
	public class ZaltefenWebBrowserUtility
	{
		private const String BROWSEREMULATIONKEY = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
		private const Int32 EDGEMODEVALUE = 11001;

		/// <summary>
		/// OS_DEFAULT: no entry for the executable. MSEdge_NewChrome: the newest (edge) mode the
		/// control offers. UNKNOWN: any other entry.
		/// </summary>
		public enum WebViewBrowserVersions
		{
			UNKNOWN,
			OS_DEFAULT,
			MSEdge_NewChrome,
		}

		public static WebViewBrowserVersions CheckWebViewBrowserVersion(String moduleName)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BROWSEREMULATIONKEY))
				{
					Object value = (key == null ? null : key.GetValue(moduleName));
					if (value == null)
					{
						return WebViewBrowserVersions.OS_DEFAULT;
					}
					return (value is Int32 && (Int32)value == EDGEMODEVALUE) ? WebViewBrowserVersions.MSEdge_NewChrome : WebViewBrowserVersions.UNKNOWN;
				}
			}
			catch (Exception ex)
			{
				ZaltefenCommonLogger.WriteLine("[Browser] Unable to read the browser version: " + ex.Message);
				return WebViewBrowserVersions.UNKNOWN;
			}
		}

		/// <summary>
		/// OS_DEFAULT removes the entry; MSEdge_NewChrome writes the edge mode. UNKNOWN changes
		/// nothing.
		/// </summary>
		public static void StoreWebViewBrowserVersion(String moduleName, WebViewBrowserVersions version)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BROWSEREMULATIONKEY))
				{
					if (version == WebViewBrowserVersions.OS_DEFAULT)
					{
						key.DeleteValue(moduleName, false);
					}
					else if (version == WebViewBrowserVersions.MSEdge_NewChrome)
					{
						key.SetValue(moduleName, EDGEMODEVALUE, RegistryValueKind.DWord);
					}
				}
			}
			catch (Exception ex)
			{
				ZaltefenCommonLogger.WriteLine("[Browser] Unable to store the browser version: " + ex.Message);
			}
		}
	}
}
