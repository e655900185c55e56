/*
 * Builds the flyout row template: a two-column grid with a scaled icon on the left and an italic
 * title on the right, bound to each item's FlyoutIcon and Title. Style and font size are read from
 * the application's resources as each row is built, so those keys must exist.
 */
using QRUtilities;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;
using QRModels;
using Serilog;
using System.Resources;
using QRMobile.CustomControls;
using QRMobile.Resources.Strings;
using QRMobile.Helpers;
using QRMobile.Infrastructure;
using QRMobile.Views;
using LabelHtml.Forms.Plugin.Abstractions;

namespace QRMobile
{
    public partial class UWPApp : Application
    {
        private DataTemplate CreateFlyoutItemTemplate()
        {
            // The factory runs for each rendered item, so every row gets its own grid, image and
            // label.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Style = (Style)Resources["FloutItemStyle"],
                    HeightRequest = 50
                };
                // Star widths split the row one fifth to four fifths, e.g. 60 and 240 on a
                // 300-wide flyout.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });

                var icon = new Image
                {
                    Margin = new Thickness(5),
                    Scale = 0.6,
                    HeightRequest = 25
                };
                icon.SetBinding(Image.SourceProperty, "FlyoutIcon");
                grid.Children.Add(icon);

                var title = new Label
                {
                    FontAttributes = FontAttributes.Italic,
                    FontSize = (double)Resources["ButtonFontSize"],
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Without this the label would sit in column 0, over the icon.
                Grid.SetColumn(title, 1);
                title.SetBinding(Label.TextProperty, "Title");
                grid.Children.Add(title);

                return grid;
            });
        }
    }
}
