// Stand-in for Xamarin.CommunityToolkit, written from the app's calls (not the plug-in's source).
// Maps the toolkit's XAML namespace to the stand-in's CLR namespaces.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
