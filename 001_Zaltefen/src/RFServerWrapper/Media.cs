/*
 * Mutable data holders for audio input devices, webcams, network interfaces and layout settings.
 * Properties read and write their backing fields with no checks, and the ToString overrides build
 * one-line summaries.
 */
using System;

namespace RFServerWrapper
{
	public class RFWinAudioInputDevice
	{
		private string _Id;

		private string _Name;

		private bool _IsSelected;

		private int _Bus;

		/// <summary>
		/// Neither constructor sets this, so it stays DateTime.MinValue until assigned.
		/// </summary>
		private DateTime _LastUpdated;

		public int Bus
		{
			get
			{
				return this._Bus;
			}
			set
			{
				this._Bus = value;
			}
		}

		public string Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				this._Id = value;
			}
		}

		public bool IsSelected
		{
			get
			{
				return this._IsSelected;
			}
			set
			{
				this._IsSelected = value;
			}
		}

		public DateTime LastUpdated
		{
			get
			{
				return this._LastUpdated;
			}
			set
			{
				this._LastUpdated = value;
			}
		}

		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		public RFWinAudioInputDevice(string id, string name, bool isSelected, int bus)
		{
			this._Id = id;
			this._Name = name;
			this._IsSelected = isSelected;
			this._Bus = bus;
		}

		public RFWinAudioInputDevice()
		{
		}

		public override string ToString()
		{
			// Fields are joined with single spaces, e.g. name Mic, id 7, selected, bus 2 gives
			// "Mic 7 True 2 " followed by the date text; a null name or id becomes empty.
			string str = string.Concat(this._Name, " ", this._Id);
			str = string.Concat(str, " ", this._IsSelected.ToString());
			str = string.Concat(str, " ", this._Bus.ToString());
			str = string.Concat(str, " ", this._LastUpdated.ToString());
			return str;
		}
	}

	/// <summary>
	/// Has only the four-value constructor, so every instance is built with all fields supplied.
	/// </summary>
	public class RFWinNetworkInterface
	{
		private string _Id;

		private bool _IsIncluded;

		private bool _IsPriority;

		private string _Name;

		public bool IsIncluded
		{
			get
			{
				return this._IsIncluded;
			}
			set
			{
				this._IsIncluded = value;
			}
		}

		public bool IsPriority
		{
			get
			{
				return this._IsPriority;
			}
			set
			{
				this._IsPriority = value;
			}
		}

		public string Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				this._Id = value;
			}
		}

		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		public RFWinNetworkInterface(string id, string name, bool isIncluded, bool isPriority)
		{
			this._Id = id;
			this._Name = name;
			this._IsIncluded = isIncluded;
			this._IsPriority = isPriority;
		}

		public override string ToString()
		{
			// Nulls print as [null]; no space separates the id from "Name:", so id eth0 and name
			// LAN give " Id: eth0Name: LAN IsIncluded: True IsPriority: False".
			return string.Concat(" Id: ", this._Id ?? "[null]", "Name: ", this._Name ?? "[null]", " IsIncluded: ", this._IsIncluded.ToString(), " IsPriority: ", this._IsPriority.ToString());
		}
	}

	/// <summary>
	/// Same shape and ToString format as RFWinAudioInputDevice, with LastUpdated likewise left at
	/// DateTime.MinValue by both constructors.
	/// </summary>
	public class RFWinWebcamDevice
	{
		private string _Id;

		private string _Name;

		private bool _IsSelected;

		private int _Bus;

		private DateTime _LastUpdated;

		public int Bus
		{
			get
			{
				return this._Bus;
			}
			set
			{
				this._Bus = value;
			}
		}

		public string Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				this._Id = value;
			}
		}

		public bool IsSelected
		{
			get
			{
				return this._IsSelected;
			}
			set
			{
				this._IsSelected = value;
			}
		}

		public DateTime LastUpdated
		{
			get
			{
				return this._LastUpdated;
			}
			set
			{
				this._LastUpdated = value;
			}
		}

		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}

		public RFWinWebcamDevice(string id, string name, bool isSelected, int bus)
		{
			this._Id = id;
			this._Name = name;
			this._IsSelected = isSelected;
			this._Bus = bus;
		}

		public RFWinWebcamDevice()
		{
		}

		public override string ToString()
		{
			string str = string.Concat(this._Name, " ", this._Id);
			str = string.Concat(str, " ", this._IsSelected.ToString());
			str = string.Concat(str, " ", this._Bus.ToString());
			str = string.Concat(str, " ", this._LastUpdated.ToString());
			return str;
		}
	}

	/// <summary>
	/// Holds only the screen's rectangle, left at its default until assigned.
	/// </summary>
	public class RFWinLayoutScreen
	{
		public RFWinLayoutRect rect;

		public RFWinLayoutScreen()
		{
		}
	}

	/// <summary>
	/// Public fields with no logic; context starts at 0, and the scale mode, factors and rectangles
	/// keep their defaults until assigned.
	/// </summary>
	public class RFWinLayoutDevice
	{
		public int context = 0;

		public RFWinLayoutScreen screen;

		public RFWinLayoutRect bestRect;

		public RFWinLayoutRect desiredRect;

		public RFWinLayoutRect currentRect;

		public RFWinLayoutScaleMode scaleMode;

		public double emphasizeFactor;

		public double fixedScale;

		public double fixedTopSpace;

		public RFWinLayoutDevice()
		{
		}
	}
}
