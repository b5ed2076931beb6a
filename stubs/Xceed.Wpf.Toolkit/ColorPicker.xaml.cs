// Stand-in for the Xceed WPF toolkit's ColorPicker (not served by any registry here): the selected
// colour, its change event and the standard colours the user picks from.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
	public partial class ColorPicker : UserControl
	{
		/// <summary>
		/// This stub offers only these standard colours. The library's picker also shows lists of
		/// available and recent colours and an advanced mode, which are missing here.
		/// </summary>
		private static readonly string[] StandardColorNames = { "Transparent", "White", "Gray", "Black", "Red", "Orange", "Yellow", "Green", "Blue", "Purple" };

		public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
			new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

		public static readonly DependencyProperty StandardColorsProperty = DependencyProperty.Register("StandardColors", typeof(ObservableCollection<ColorItem>), typeof(ColorPicker));

		public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
			typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

		public ColorPicker()
		{
			InitializeComponent();
			// The inner controls bind to this picker; its own DataContext stays the host's.
			LayoutRoot.DataContext = this;
			ObservableCollection<ColorItem> standardColors = new ObservableCollection<ColorItem>();
			foreach (string name in StandardColorNames)
			{
				standardColors.Add(new ColorItem((Color)ColorConverter.ConvertFromString(name), name));
			}
			StandardColors = standardColors;
		}

		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		public ObservableCollection<ColorItem> StandardColors
		{
			get { return (ObservableCollection<ColorItem>)GetValue(StandardColorsProperty); }
			set { SetValue(StandardColorsProperty, value); }
		}

		public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
		{
			add { AddHandler(SelectedColorChangedEvent, value); }
			remove { RemoveHandler(SelectedColorChangedEvent, value); }
		}

		private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ColorPicker picker = (ColorPicker)d;
			picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
		}

		private void StandardColorsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ColorItem item = StandardColorsListBox.SelectedItem as ColorItem;
			if (item == null)
			{
				return;
			}
			SelectedColor = item.Color;
			DropDownButton.IsChecked = false;
			// Cleared so that picking the same colour again still selects it.
			StandardColorsListBox.SelectedItem = null;
		}
	}
}
