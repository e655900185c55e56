using Xamarin.Forms;

namespace QRMobile.CustomControls
{
    /// <summary>A table whose group headers and dividers take the theme's colours (the platform renderers draw them).</summary>
    public class ColoredTableView : TableView
    {
        public static readonly BindableProperty GroupHeaderColorProperty = BindableProperty.Create(nameof(GroupHeaderColor), typeof(Color), typeof(ColoredTableView), Color.Default);
        public static readonly BindableProperty DividerColorProperty = BindableProperty.Create(nameof(DividerColor), typeof(Color), typeof(ColoredTableView), Color.Default);

        public Color GroupHeaderColor { get => (Color)GetValue(GroupHeaderColorProperty); set => SetValue(GroupHeaderColorProperty, value); }
        public Color DividerColor { get => (Color)GetValue(DividerColorProperty); set => SetValue(DividerColorProperty, value); }
    }
}
