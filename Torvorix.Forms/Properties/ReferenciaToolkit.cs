namespace Torvorix.Forms.Properties
{
    /// <summary>
    /// The compiled XAML finds the toolkit's XAML namespace (http://xamarin.com/schemas/2020/toolkit)
    /// only among the assemblies this one references from code, and no code here uses the toolkit;
    /// naming one of its types keeps that reference.
    /// </summary>
    internal static class ReferenciaToolkit
    {
        internal static readonly System.Type Expander = typeof(Xamarin.CommunityToolkit.UI.Views.Expander);
    }
}
