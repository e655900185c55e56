/*
 * Builds a horizontal row of three labels whose text and styling are bound to this view's own
 * bindable properties, so a page sets Glyph, Title, MenuCount and styling on the item and the
 * labels follow any later change.
 */
using Xamarin.Forms;

namespace QRMobile.CustomControls
{
    /// <summary>A flyout menu row: the item's glyph, its title and, when there is one, its count.</summary>
    public class NavFlyoutItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NavFlyoutItem));
        public static readonly BindableProperty GlyphProperty = BindableProperty.Create(nameof(Glyph), typeof(string), typeof(NavFlyoutItem));
        public static readonly BindableProperty MenuCountProperty = BindableProperty.Create(nameof(MenuCount), typeof(string), typeof(NavFlyoutItem));
        public static readonly BindableProperty FocusThroughMenuCountProperty = BindableProperty.Create(nameof(FocusThroughMenuCount), typeof(bool), typeof(NavFlyoutItem), false);
        /// <summary>
        /// FontSize defaults to 14 and reaches the title label only; the glyph and count labels
        /// keep their own default sizes.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(NavFlyoutItem), 14.0);
        /// <summary>
        /// FontFamily is bound to the glyph label only, so the glyph can use an icon font while the
        /// title keeps the default font.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(NavFlyoutItem));
        /// <summary>
        /// TextColor reaches the title label only; Color.Default leaves the platform's usual text
        /// colour.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(NavFlyoutItem), Color.Default);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Glyph { get => (string)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public string MenuCount { get => (string)GetValue(MenuCountProperty); set => SetValue(MenuCountProperty, value); }
        public bool FocusThroughMenuCount { get => (bool)GetValue(FocusThroughMenuCountProperty); set => SetValue(FocusThroughMenuCountProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        /// <summary>
        /// All bindings name this view as their source, so they read the item's own properties
        /// rather than its BindingContext; changing BindingContext does not disconnect the labels.
        /// </summary>
        public NavFlyoutItem()
        {
            var glyph = new Label();
            glyph.SetBinding(Label.TextProperty, new Binding(nameof(Glyph), source: this));
            glyph.SetBinding(Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
            var title = new Label();
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            title.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            // The count label shows MenuCount as given, so a null or empty MenuCount leaves it
            // blank while it still takes its place in the row.
            var count = new Label();
            count.SetBinding(Label.TextProperty, new Binding(nameof(MenuCount), source: this));
            // Children appear left to right in the order listed: glyph, title, count.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { glyph, title, count } };
        }
    }
}
