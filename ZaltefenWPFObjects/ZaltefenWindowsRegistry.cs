using System;
using Microsoft.Win32;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// String values under a subkey of the current user's or the machine's hive. With
	/// HKEY_LOCAL_MACHINE_OR_CURRENT_USER a read takes the machine's value when there is one, else
	/// the user's, and a write goes to the user's hive.
	/// </summary>
	public class ZaltefenWindowsRegistry
	{
		public enum RegistryRootKeys
		{
			UNKNOWN,
			HKEY_CURRENT_USER,
			HKEY_LOCAL_MACHINE,
			HKEY_LOCAL_MACHINE_OR_CURRENT_USER,
		}

		/// <summary>
		/// A missing key or value gives null.
		/// </summary>
		protected static String Read(RegistryRootKeys rootKey, String subKey, String valueName)
		{
			RegistryRootKeys foundIn;
			return Read(rootKey, subKey, valueName, out foundIn);
		}

		/// <summary>
		/// foundIn names the hive the value came from, or UNKNOWN when none has it.
		/// </summary>
		protected static String Read(RegistryRootKeys rootKey, String subKey, String valueName, out RegistryRootKeys foundIn)
		{
			foundIn = RegistryRootKeys.UNKNOWN;
			String value = null;

			if (rootKey == RegistryRootKeys.HKEY_LOCAL_MACHINE || rootKey == RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER)
			{
				value = ReadValue(Registry.LocalMachine, subKey, valueName);
				if (value != null)
				{
					foundIn = RegistryRootKeys.HKEY_LOCAL_MACHINE;
					return value;
				}
			}

			if (rootKey == RegistryRootKeys.HKEY_CURRENT_USER || rootKey == RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER)
			{
				value = ReadValue(Registry.CurrentUser, subKey, valueName);
				if (value != null)
				{
					foundIn = RegistryRootKeys.HKEY_CURRENT_USER;
				}
			}

			return value;
		}

		protected static void Write(RegistryRootKeys rootKey, String subKey, String valueName, String value)
		{
			RegistryKey hive;
			switch (rootKey)
			{
				case RegistryRootKeys.HKEY_CURRENT_USER:
				case RegistryRootKeys.HKEY_LOCAL_MACHINE_OR_CURRENT_USER:
					hive = Registry.CurrentUser;
					break;
				case RegistryRootKeys.HKEY_LOCAL_MACHINE:
					hive = Registry.LocalMachine;
					break;
				default:
					return;
			}

			try
			{
				using (RegistryKey key = hive.CreateSubKey(subKey))
				{
					key.SetValue(valueName, value ?? String.Empty, RegistryValueKind.String);
				}
			}
			catch (Exception ex)
			{
				ZaltefenCommonLogger.WriteLine("[Registry] Unable to write " + hive.Name + "\\" + subKey + "\\" + valueName + ": " + ex.Message);
			}
		}

		private static String ReadValue(RegistryKey hive, String subKey, String valueName)
		{
			try
			{
				using (RegistryKey key = hive.OpenSubKey(subKey))
				{
					Object value = (key == null ? null : key.GetValue(valueName));
					return (value == null ? null : value.ToString());
				}
			}
			catch (Exception ex)
			{
				ZaltefenCommonLogger.WriteLine("[Registry] Unable to read " + hive.Name + "\\" + subKey + "\\" + valueName + ": " + ex.Message);
				return null;
			}
		}
	}
}
