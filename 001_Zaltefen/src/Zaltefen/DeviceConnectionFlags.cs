using System;
using RFServerWrapper;

namespace Zaltefen
{
	/// <summary>
	/// The roles a connection can have, as bits of its device type: the teacher's device is the
	/// paired remote.
	/// </summary>
	[Flags]
	public enum DeviceConnectionFlags : long
	{
		Teacher = (long)RFWinClientDeviceType.DeviceTypeRemote,
		Student = (long)RFWinClientDeviceType.DeviceTypeStudent
	}
}
