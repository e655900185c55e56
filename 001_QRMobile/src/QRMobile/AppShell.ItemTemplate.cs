/*
 * Builds a data template whose every instance is a two-column grid, with an icon in the narrow
 * left column and a large italic label in the wide right column. Both views bind by name to the
 * item's Icon and Text properties, and the same top margin is applied to each.
 */
using QRMobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QRMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Star widths 0.2 and 0.8 split the grid's width 1:4, so on a 300-unit-wide row
                // the icon column gets 60 and the text column 240.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });

                var image = new Image
                {
                    Margin = new Thickness(0, 100, 0, 0),
                    HeightRequest = 20,
                };
                // The path is resolved against each item's BindingContext when the template is
                // instantiated, so any item type with an Icon property works here.
                image.SetBinding(Image.SourceProperty, "Icon");
                grid.Children.Add(image);

                var label = new Label
                {
                    Margin = new Thickness(0, 100, 0, 0),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    FontAttributes = FontAttributes.Italic,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                label.SetBinding(Label.TextProperty, "Text");
                // Without this the label would stay in the default column 0 and sit on top of the
                // image.
                Grid.SetColumn(label, 1);
                grid.Children.Add(label);

                return grid;
            });
        }
    }
}
