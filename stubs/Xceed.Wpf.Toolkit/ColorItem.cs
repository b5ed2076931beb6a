// Stand-in for the Xceed WPF toolkit's ColorItem (not served by any registry here): one named
// colour that a ColorPicker offers.
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
	public class ColorItem
	{
		public ColorItem(Color color, string name)
		{
			Color = color;
			Name = name;
		}

		public Color Color { get; set; }

		public string Name { get; set; }
	}
}
