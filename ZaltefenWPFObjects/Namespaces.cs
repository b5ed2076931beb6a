// The program imports these namespaces (MainWindow.5.xaml.cs) without using a type from them.
// A namespace exists only through a type in it, so each holds one empty internal type.

namespace WPFObjects
{
	internal static class NamespaceMarker
	{
	}
}

namespace Zaltefen.Core
{
	internal static class NamespaceMarker
	{
	}
}

namespace Zaltefen.Core.Categories
{
	internal static class NamespaceMarker
	{
	}
}
