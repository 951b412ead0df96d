// Stand-in for the maker's controls (S4EMobile.Core.Controls), written from the app's XAML and calls.
// The look (borders, corners, side images) belongs to platform renderers, which this stand-in has not,
// so these controls only carry the properties the pages set.
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace S4EMobile.Core.Controls
{
    public enum ImageAlignment
    {
        Left,
        Right
    }

    /// <summary>An entry with a side image and rounded border.</summary>
    public class S4EImageEntry : Entry
    {
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(S4EImageEntry), 0);
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(S4EImageEntry));
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create(nameof(ImageHeight), typeof(int), typeof(S4EImageEntry), 40);
        public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create(nameof(ImageWidth), typeof(int), typeof(S4EImageEntry), 40);
        public static readonly BindableProperty ImageAlignmentProperty = BindableProperty.Create(nameof(ImageAlignment), typeof(ImageAlignment), typeof(S4EImageEntry), ImageAlignment.Left);

        public int BorderRadius { get => (int)GetValue(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
        public string Image { get => (string)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        public int ImageHeight { get => (int)GetValue(ImageHeightProperty); set => SetValue(ImageHeightProperty, value); }
        public int ImageWidth { get => (int)GetValue(ImageWidthProperty); set => SetValue(ImageWidthProperty, value); }
        public ImageAlignment ImageAlignment { get => (ImageAlignment)GetValue(ImageAlignmentProperty); set => SetValue(ImageAlignmentProperty, value); }
    }

    /// <summary>An entry with a border of its own.</summary>
    public class S4EEntry : Entry
    {
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(S4EEntry), 0);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(S4EEntry), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(S4EEntry), 0);

        public int BorderWidth { get => (int)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    /// <summary>An editor with a border of its own.</summary>
    public class S4EEditor : Editor
    {
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(S4EEditor), 0);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(S4EEditor), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(S4EEditor), 0);

        public int BorderWidth { get => (int)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    /// <summary>A label with rounded corners.</summary>
    public class S4ELabel : Label
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(S4ELabel), 0);

        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    /// <summary>
    /// A stack layout that can be drawn to an image. The platform renderer sets OnDrawing: called with a
    /// callback, it draws the layout and hands the callback the image's bytes.
    /// </summary>
    public class S4EStackLayout : StackLayout
    {
        public Action<Action<byte[]>> OnDrawing { get; set; }
    }

    /// <summary>A web view that shows the PDF file at Uri.</summary>
    public class PdfWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(PdfWebView));

        public string Uri { get => (string)GetValue(UriProperty); set => SetValue(UriProperty, value); }
    }

    /// <summary>Shows a base64 image sent by the server (the operator's banners) as an image source.</summary>
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string base64) || base64.Length == 0)
                return null;
            byte[] bytes = System.Convert.FromBase64String(base64);
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
