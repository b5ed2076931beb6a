// Stand-in for the NetSparkle updater library's NetSparkleConfiguration (not served by any
// registry here): the updater's per-user settings, kept in a small text file in the user's
// application-data folder.
using System;
using System.IO;

namespace AppLimit.NetSparkle
{
	public class NetSparkleConfiguration
	{
		private const string DidRunOnceKey = "DidRunOnce";

		private readonly string filePath;

		internal NetSparkleConfiguration(string filePath)
		{
			this.filePath = filePath;
			if (File.Exists(filePath))
			{
				foreach (string line in File.ReadAllLines(filePath))
				{
					string[] parts = line.Split(new[] { '=' }, 2);
					bool value;
					if (parts.Length == 2 && parts[0].Trim() == DidRunOnceKey && bool.TryParse(parts[1].Trim(), out value))
					{
						DidRunOnce = value;
					}
				}
			}
		}

		/// <summary>
		/// True once the program has read its updater settings on an earlier run.
		/// </summary>
		public bool DidRunOnce { get; set; }

		/// <summary>
		/// Stores that the program has run once, for the next run to read; this instance keeps its value.
		/// </summary>
		internal void StoreDidRunOnce()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(filePath));
			File.WriteAllText(filePath, DidRunOnceKey + "=" + true + Environment.NewLine);
		}
	}
}
