// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: its XAML
// namespace, so that XAML can name the stand-in's controls as it names the library's.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]
