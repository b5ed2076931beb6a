// Stand-in for the NetSparkle updater library's NetSparkleAppCastItem (not served by any
// registry here): one release listed in an appcast.
using System;

namespace AppLimit.NetSparkle
{
	public class NetSparkleAppCastItem
	{
		internal string Title { get; set; }

		internal Version Version { get; set; }

		internal string DownloadLink { get; set; }
	}
}
