using Xamarin.Forms;

namespace QRMobile.CustomControls
{
    /// <summary>An entry that tells the platform what it holds (user name, password) for autofill.</summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty CustomIdTypeProperty =
            BindableProperty.Create(nameof(CustomIdType), typeof(CustomIdType), typeof(CustomEntry), default(CustomIdType));

        public CustomIdType CustomIdType
        {
            get => (CustomIdType)GetValue(CustomIdTypeProperty);
            set => SetValue(CustomIdTypeProperty, value);
        }
    }

    /// <summary>The web view that shows an item's HTML content.</summary>
    public class EntityWebView : WebView
    {
    }
}
