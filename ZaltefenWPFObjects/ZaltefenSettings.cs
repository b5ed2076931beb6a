using System;
using System.IO;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// Base of the app's settings class, which loads and saves the settings themselves.
	/// </summary>
	public class ZaltefenSettings
	{
		public static String AppName { get; set; }

		/// <summary>
		/// Set by a subclass that has removed its settings file, so the app writes its settings
		/// anew. This library keeps no settings file, so it leaves the value false.
		/// </summary>
		public static Boolean DidDeleteSettingsFile { get; protected set; }

		public static Boolean SettingsLoaded { get; protected set; }

		/// <summary>
		/// The arguments that a second start of the app handed over
		/// (ZaltefenWindowsEnvironment.CheckForOtherOpenInstances), or null when there are none.
		/// Each set is returned once.
		/// </summary>
		public static String[] RetrievePassedCommandLineArgs()
		{
			String path = ZaltefenWindowsEnvironment.GetPassedCommandLineArgsPath();
			if (!File.Exists(path))
			{
				return null;
			}

			try
			{
				String[] args = File.ReadAllLines(path);
				File.Delete(path);
				return args;
			}
			catch (IOException)
			{
				// Still being written: the next call reads it.
				return null;
			}
		}
	}
}
