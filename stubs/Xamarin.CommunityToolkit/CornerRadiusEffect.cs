// Stand-in for Xamarin.CommunityToolkit, written from the app's calls (not the plug-in's source).
// CornerRadiusEffect only stores the attached CornerRadius value; nothing is drawn.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject view)
        {
            return (CornerRadius)view.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(BindableObject view, CornerRadius value)
        {
            view.SetValue(CornerRadiusProperty, value);
        }
    }
}
