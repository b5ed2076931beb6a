// Stand-in for the NetSparkle updater library's Sparkle class (not served by any registry
// here): reads an appcast (RSS whose enclosures carry sparkle:version), compares its newest
// release with the running program's version and offers the download.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace AppLimit.NetSparkle
{
	public class Sparkle
	{
		private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

		private readonly string appcastUrl;

		public Sparkle(string appcastUrl)
		{
			this.appcastUrl = appcastUrl;
		}

		/// <summary>
		/// Returns the settings as this run found them, and records that the program has now run once.
		/// </summary>
		public NetSparkleConfiguration GetApplicationConfig()
		{
			string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			NetSparkleConfiguration config = new NetSparkleConfiguration(Path.Combine(appData, GetApplicationName(), "NetSparkle.config"));
			if (!config.DidRunOnce)
			{
				config.StoreDidRunOnce();
			}
			return config;
		}

		/// <summary>
		/// Reads the appcast and gives its newest release; true when that is newer than the running program.
		/// The configuration holds nothing that this check uses.
		/// </summary>
		public bool IsUpdateRequired(NetSparkleConfiguration config, out NetSparkleAppCastItem latestVersion)
		{
			latestVersion = null;
			XDocument appcast = XDocument.Load(appcastUrl);
			foreach (XElement item in appcast.Descendants("item"))
			{
				XElement enclosure = item.Element("enclosure");
				Version version;
				if (enclosure == null || !Version.TryParse((string)enclosure.Attribute(SparkleNamespace + "version"), out version))
				{
					continue;
				}
				if (latestVersion == null || version > latestVersion.Version)
				{
					latestVersion = new NetSparkleAppCastItem
					{
						Title = (string)item.Element("title"),
						Version = version,
						DownloadLink = (string)enclosure.Attribute("url")
					};
				}
			}
			return latestVersion != null && latestVersion.Version > GetApplicationVersion();
		}

		/// <summary>
		/// Tells the user of the new release and opens its download link if they accept.
		/// </summary>
		public void ShowUpdateNeededUI(NetSparkleAppCastItem item)
		{
			string message = string.Format("A new version ({0}) is available. You have version {1}.\n\nDownload it now?", item.Version, GetApplicationVersion());
			if (MessageBox.Show(message, item.Title ?? "Software Update", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes && !string.IsNullOrEmpty(item.DownloadLink))
			{
				Process.Start(item.DownloadLink);
			}
		}

		private static Assembly GetApplicationAssembly()
		{
			return Assembly.GetEntryAssembly() ?? typeof(Sparkle).Assembly;
		}

		private static string GetApplicationName()
		{
			return GetApplicationAssembly().GetName().Name;
		}

		private static Version GetApplicationVersion()
		{
			return GetApplicationAssembly().GetName().Version;
		}
	}
}
