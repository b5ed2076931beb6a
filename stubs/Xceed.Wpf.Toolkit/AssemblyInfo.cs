// Stand-in for the Xceed WPF toolkit (not served by any registry here): maps the toolkit's XAML
// namespace onto this assembly, so XAML that uses it stays as written.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
