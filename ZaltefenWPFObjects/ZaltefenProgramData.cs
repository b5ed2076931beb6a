using System;
using System.IO;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// Values kept for every user of this machine, one file each in the program's data folder,
	/// %ProgramData%\Zaltefen\AppName: the trial start, the registered key, and the key that a
	/// silent install leaves there (SilentInstallKey.dat, read only). A value that was never
	/// stored reads as null.
	/// </summary>
	public class ZaltefenProgramData
	{
		private const String KEYFILENAME = "Key.dat";
		private const String SILENTINSTALLKEYFILENAME = "SilentInstallKey.dat";
		private const String TRIALSTARTFILENAME = "TrialStart.dat";

		public static String GetSilentInstallKey()
		{
			return ReadValue(SILENTINSTALLKEYFILENAME);
		}

		public static String GetStoredKey()
		{
			return ReadValue(KEYFILENAME);
		}

		public static void StoreKey(String key)
		{
			WriteValue(KEYFILENAME, key);
		}

		/// <summary>
		/// Records now as the trial start when no trial start is stored yet. A stored start, valid
		/// or expired, is kept.
		/// </summary>
		public static void StoreTrialStart()
		{
			if (String.IsNullOrEmpty(GetTrialStart()))
			{
				StoreTrialStart(ZaltefenConversion.ConvertDateTimeToString(DateTime.Now));
			}
		}

		protected static String GetTrialStart()
		{
			return ReadValue(TRIALSTARTFILENAME);
		}

		protected static void StoreTrialStart(String trialStart)
		{
			WriteValue(TRIALSTARTFILENAME, trialStart);
		}

		private static String GetFolder()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zaltefen", ZaltefenWindowsEnvironment.AppName ?? String.Empty);
		}

		private static String ReadValue(String fileName)
		{
			String path = Path.Combine(GetFolder(), fileName);
			try
			{
				return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
			}
			catch (Exception ex)
			{
				ZaltefenCommonLogger.WriteLine("[ProgramData] Unable to read " + path + ": " + ex.Message);
				return null;
			}
		}

		private static void WriteValue(String fileName, String value)
		{
			String folder = GetFolder();
			try
			{
				Directory.CreateDirectory(folder);
				File.WriteAllText(Path.Combine(folder, fileName), value ?? String.Empty);
			}
			catch (Exception ex)
			{
				ZaltefenCommonLogger.WriteLine("[ProgramData] Unable to store " + fileName + " in " + folder + ": " + ex.Message);
			}
		}
	}
}
