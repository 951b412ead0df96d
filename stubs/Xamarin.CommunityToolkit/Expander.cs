// Stand-in for Xamarin.CommunityToolkit, written from the app's calls (not the plug-in's source).
// Expander shows its Header above a body that is visible only while expanded; tapping the Header toggles it.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    // The visual is a private StackLayout kept in the inherited ContentView.Content: Header on top, then the body.
    // The body is this class's own Content property (what XAML sets), so setting it never replaces the Header.
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnHeaderChanged((View)oldValue, (View)newValue));

        public static new readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnBodyChanged((View)oldValue, (View)newValue));

        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).MakeBodyFromTemplate());

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnIsExpandedChanged());

        private readonly StackLayout layout = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();
        private bool bodyMadeFromTemplate;

        public Expander()
        {
            headerTap.Tapped += (sender, e) => IsExpanded = !IsExpanded;
            base.Content = layout;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        // The body shown under the Header while expanded.
        public new View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        private void OnHeaderChanged(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(headerTap);
                layout.Children.Remove(oldHeader);
            }
            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(headerTap);
                layout.Children.Insert(0, newHeader);
            }
        }

        private void OnBodyChanged(View oldBody, View newBody)
        {
            if (oldBody != null)
            {
                layout.Children.Remove(oldBody);
            }
            if (newBody != null)
            {
                newBody.IsVisible = IsExpanded;
                layout.Children.Add(newBody);
            }
        }

        private void OnIsExpandedChanged()
        {
            MakeBodyFromTemplate();
            View body = Content;
            if (body != null)
            {
                body.IsVisible = IsExpanded;
            }
        }

        // Creates the body from ContentTemplate the first time the expander is open.
        private void MakeBodyFromTemplate()
        {
            DataTemplate template = ContentTemplate;
            if (IsExpanded && template != null && !bodyMadeFromTemplate)
            {
                bodyMadeFromTemplate = true;
                Content = (View)template.CreateContent();
            }
        }
    }
}
