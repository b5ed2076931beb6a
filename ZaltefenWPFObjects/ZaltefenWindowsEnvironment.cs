using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// The app's identity, which the app sets at startup, and facts about this Windows session.
	/// </summary>
	public class ZaltefenWindowsEnvironment
	{
		public enum TaskbarPosition
		{
			Unknown,
			Left,
			Top,
			Right,
			Bottom,
		}

		/// <summary>
		/// Vista_or_7 is met from Vista on; Windows7 and Windows_7 are one version.
		/// </summary>
		public enum WindowsVersions
		{
			Vista,
			Vista_or_7 = Vista,
			Windows7,
			Windows_7 = Windows7,
		}

		private const String PASSEDARGSFILENAME = "PassedCommandLineArgs.txt";
		private const Int32 SM_CMONITORS = 80;
		private const String UNINSTALLKEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

		private static Mutex InstanceMutex;

		[DllImport("user32.dll")]
		private static extern Int32 GetSystemMetrics(Int32 nIndex);

		public static List<InstalledApp> AltApps { get; } = new List<InstalledApp>();

		public static Application AppCurrent { get; set; }

		public static String AppGuid { get; set; }

		public static String AppName { get; set; }

		public static String AppVersion { get; set; }

		public static String CurrentDirectory
		{
			get { return Environment.CurrentDirectory; }
		}

		public static Boolean Is64BitOs
		{
			get { return Environment.Is64BitOperatingSystem; }
		}

		public static Boolean Is64BitProcess
		{
			get { return Environment.Is64BitProcess; }
		}

		/// <summary>
		/// While on, log lines written before the app attaches its logger are also appended to
		/// "AppName Startup.log" in the local output folder.
		/// </summary>
		public static Boolean LogStartup { get; set; }

		public static OperatingSystem OsVersion
		{
			get { return Environment.OSVersion; }
		}

		/// <summary>
		/// The product name Windows gives itself, e.g. "Windows 10 Pro", or the version string
		/// when that cannot be read.
		/// </summary>
		public static String OsVersionDescription
		{
			get
			{
				String productName = null;
				try
				{
					using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
					{
						productName = (key == null ? null : key.GetValue("ProductName") as String);
					}
				}
				catch (Exception)
				{
					productName = null;
				}
				return String.IsNullOrEmpty(productName) ? OsVersion.VersionString : productName;
			}
		}

		/// <summary>
		/// True when this app already runs in this Windows session. This start's arguments are
		/// then handed to that instance (ZaltefenSettings.RetrievePassedCommandLineArgs). Call
		/// once, after AppGuid is set; the first instance holds its claim until it exits.
		/// </summary>
		public static Boolean CheckForOtherOpenInstances()
		{
			Boolean createdNew;
			InstanceMutex = new Mutex(true, "Local\\" + (AppGuid ?? AppName ?? "Zaltefen"), out createdNew);

			String path = GetPassedCommandLineArgsPath();
			if (createdNew)
			{
				WriteStartupLog("No other instance open");
				// Arguments left for an instance that has since closed are not applied to this one.
				File.Delete(path);
				return false;
			}

			WriteStartupLog("Another instance is open");
			String[] args = Environment.GetCommandLineArgs();
			if (args.Length > 1)
			{
				String[] passedArgs = new String[args.Length - 1];
				Array.Copy(args, 1, passedArgs, 0, passedArgs.Length);
				try
				{
					// Written aside and moved in, so the other instance never reads half a file.
					String tempPath = path + ".tmp";
					File.WriteAllLines(tempPath, passedArgs);
					File.Delete(path);
					File.Move(tempPath, path);
				}
				catch (Exception ex)
				{
					WriteStartupLog("Unable to pass the arguments on: " + ex.Message);
				}
			}
			return true;
		}

		/// <summary>
		/// E.g. Windows7 with servicePack 1 is met by Windows 7 SP1 and by every later version.
		/// </summary>
		public static Boolean CheckOsVersionMeetsMinimum(WindowsVersions version)
		{
			return CheckOsVersionMeetsMinimum(version, 0);
		}

		public static Boolean CheckOsVersionMeetsMinimum(WindowsVersions version, Int32 servicePack)
		{
			Version minimum = (version == WindowsVersions.Vista ? new Version(6, 0) : new Version(6, 1));
			Version current = new Version(OsVersion.Version.Major, OsVersion.Version.Minor);

			if (current != minimum)
			{
				return current > minimum;
			}

			String servicePackText = OsVersion.ServicePack ?? String.Empty;
			Int32 currentServicePack = 0;
			Int32.TryParse(servicePackText.Replace("Service Pack", String.Empty).Trim(), out currentServicePack);
			return currentServicePack >= servicePack;
		}

		/// <summary>
		/// The bounds of all displays together and the primary display's taskbar, in device
		/// independent units. A hidden taskbar gives Unknown and size 0.
		/// </summary>
		public static void CheckDisplaySizes(out Double maxScreenTop, out Double maxScreenBottom, out Double maxScreenLeft, out Double maxScreenRight, out TaskbarPosition taskbarPosition, out Double taskbarSize, out Int32 numberOfDisplays)
		{
			maxScreenTop = SystemParameters.VirtualScreenTop;
			maxScreenLeft = SystemParameters.VirtualScreenLeft;
			maxScreenBottom = maxScreenTop + SystemParameters.VirtualScreenHeight;
			maxScreenRight = maxScreenLeft + SystemParameters.VirtualScreenWidth;
			numberOfDisplays = GetSystemMetrics(SM_CMONITORS);

			Rect workArea = SystemParameters.WorkArea;
			Double screenWidth = SystemParameters.PrimaryScreenWidth;
			Double screenHeight = SystemParameters.PrimaryScreenHeight;

			if (workArea.Top > 0)
			{
				taskbarPosition = TaskbarPosition.Top;
				taskbarSize = workArea.Top;
			}
			else if (workArea.Left > 0)
			{
				taskbarPosition = TaskbarPosition.Left;
				taskbarSize = workArea.Left;
			}
			else if (workArea.Right < screenWidth)
			{
				taskbarPosition = TaskbarPosition.Right;
				taskbarSize = screenWidth - workArea.Right;
			}
			else if (workArea.Bottom < screenHeight)
			{
				taskbarPosition = TaskbarPosition.Bottom;
				taskbarSize = screenHeight - workArea.Bottom;
			}
			else
			{
				taskbarPosition = TaskbarPosition.Unknown;
				taskbarSize = 0;
			}
		}

		/// <summary>
		/// Starts the startup log afresh when LogStartup is on.
		/// </summary>
		public static void ClearStartupLog()
		{
			if (!LogStartup)
			{
				return;
			}

			try
			{
				File.Delete(GetStartupLogPath());
			}
			catch (Exception)
			{
				// A log in use keeps its lines; new ones are appended.
			}
		}

		/// <summary>
		/// The user's folder for the app's output (logs, sign-in data), created if missing:
		/// %APPDATA%\Zaltefen\AppName when useRoamingFolder, else %LOCALAPPDATA%\Zaltefen\AppName.
		/// </summary>
		public static String GetDefaultOutputFileDirectory(Boolean useRoamingFolder)
		{
			Environment.SpecialFolder root = (useRoamingFolder ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.LocalApplicationData);
			String folder = Path.Combine(Environment.GetFolderPath(root), "Zaltefen", AppName ?? String.Empty);
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// The system profile sent with an update check, or null while the app has not named
		/// itself. InstalledApps lists the AltApps that Windows has installed.
		/// </summary>
		public static Object GetUpdateStats()
		{
			if (String.IsNullOrEmpty(AppName))
			{
				return null;
			}

			List<String> installedApps = new List<String>();
			foreach (InstalledApp app in AltApps)
			{
				if (IsInstalled(app) && !installedApps.Contains(app.Name))
				{
					installedApps.Add(app.Name);
				}
			}

			return new Dictionary<String, Object>
			{
				{ "AppName", AppName },
				{ "AppGuid", AppGuid },
				{ "AppVersion", AppVersion },
				{ "OsVersion", OsVersion.Version.ToString() },
				{ "OsVersionDescription", OsVersionDescription },
				{ "Is64BitOs", Is64BitOs },
				{ "Is64BitProcess", Is64BitProcess },
				{ "Culture", CultureInfo.CurrentCulture.Name },
				{ "InstalledApps", installedApps },
			};
		}

		/// <summary>
		/// Each argument that holds switchIdentifier gives one entry: the text after it up to the
		/// first '=' is the key, in upper case, and the rest is the value. E.g. with "?",
		/// "?register=AB-12" and "app:?REGISTER=AB-12" both give REGISTER = AB-12; "?quiet" gives
		/// QUIET = "". Later arguments replace earlier ones with the same key.
		/// </summary>
		public static Dictionary<String, String> ParseCommandlineArguments(String[] args, String switchIdentifier)
		{
			Dictionary<String, String> result = new Dictionary<String, String>();
			if (args == null || String.IsNullOrEmpty(switchIdentifier))
			{
				return result;
			}

			foreach (String arg in args)
			{
				Int32 start = (arg == null ? -1 : arg.IndexOf(switchIdentifier, StringComparison.Ordinal));
				if (start < 0)
				{
					continue;
				}

				String option = arg.Substring(start + switchIdentifier.Length);
				Int32 separator = option.IndexOf('=');
				String key = (separator < 0 ? option : option.Substring(0, separator)).Trim().ToUpperInvariant();
				if (key.Length > 0)
				{
					result[key] = (separator < 0 ? String.Empty : option.Substring(separator + 1).Trim());
				}
			}
			return result;
		}

		internal static String GetPassedCommandLineArgsPath()
		{
			return Path.Combine(GetDefaultOutputFileDirectory(false), PASSEDARGSFILENAME);
		}

		internal static void WriteStartupLog(String line)
		{
			if (!LogStartup)
			{
				return;
			}

			try
			{
				File.AppendAllText(GetStartupLogPath(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + line + Environment.NewLine);
			}
			catch (Exception)
			{
				// The startup log is best effort and never stops the start.
			}
		}

		private static String GetStartupLogPath()
		{
			return Path.Combine(GetDefaultOutputFileDirectory(false), (AppName ?? "Zaltefen") + " Startup.log");
		}

		/// <summary>
		/// Whether Windows lists the product code as installed, in the 64-bit or the 32-bit view.
		/// </summary>
		private static Boolean IsInstalled(InstalledApp app)
		{
			foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
			{
				try
				{
					using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
					using (RegistryKey key = baseKey.OpenSubKey(UNINSTALLKEY + app.ProductCode))
					{
						if (key != null)
						{
							return true;
						}
					}
				}
				catch (Exception)
				{
					// An unreadable entry counts as not installed.
				}
			}
			return false;
		}
	}
}
