using System;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// A related product: its installer product code (the name of its Uninstall entry), its name
	/// and its short name.
	/// </summary>
	public class InstalledApp
	{
		public InstalledApp(String productCode, String name, String shortName)
		{
			ProductCode = productCode;
			Name = name;
			ShortName = shortName;
		}

		public String Name { get; private set; }

		public String ProductCode { get; private set; }

		public String ShortName { get; private set; }
	}
}
