using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyTitle("Reflector Teacher")]
[assembly: AssemblyCompany("Zaltefen")]
[assembly: AssemblyProduct("Reflector Teacher")]

// App.xaml.cs reads this at startup; it is this program's own product code, the one it also lists
// among the related products.
[assembly: Guid("1C9E4918-E000-43BD-8839-70FAB2CAE306")]

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
