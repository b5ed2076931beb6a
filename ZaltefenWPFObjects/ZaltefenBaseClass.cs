using System;
using System.ComponentModel;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// Base of the bindable objects: subclasses raise PropertyChanged through NotifyPropertyChanged.
	/// </summary>
	public class ZaltefenBaseClass : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(String propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
