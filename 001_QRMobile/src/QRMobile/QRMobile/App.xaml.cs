/*
 * Builds the data template for side-menu header items, where each item is a 60-unit-high stack
 * holding a two-column grid with an icon and a bold italic title. The colors come from dynamic
 * resources, so theme changes reach items already shown, and the title's font size is chosen per
 * platform.
 */
using Xamarin.Forms;
using QRMobile.CustomControls;

namespace QRMobile
{
    public partial class App : Application
    {
        #region Templates

        /// <summary>
        /// Template for a header item of the side menu: an icon followed by the item title.
        /// </summary>
        internal static DataTemplate CreateFlyoutHeaderItemTemplate()
        {
            // The factory runs each time the template is realized, so every header item gets its
            // own views.
            return new DataTemplate(() =>
            {
                var headerView = new StackLayout
                {
                    HeightRequest = 60,
                    Spacing = 0,
                    Padding = new Thickness(0)
                };
                headerView.SetDynamicResource(VisualElement.BackgroundColorProperty, "FlyoutHeaderItemBackgroundColor");

                var grid = new Grid();
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "FlyoutHeaderItemBackgroundColor");
                // The star weights split the width one fifth to four fifths; a 300-unit width
                // gives 60 to the icon and 240 to the title.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });

                // With no column set, the icon sits in column 0. A FontSize of 44 at Scale .6
                // draws it at about 26.4 units.
                var icon = new FontAwesomeIcon
                {
                    Text = CustomControls.Icon.TableHeader,
                    FontSize = 44,
                    Scale = .6,
                    Margin = new Thickness(10, 5, 5, 5)
                };
                icon.SetDynamicResource(Label.TextColorProperty, "TextColor");
                grid.Children.Add(icon);

                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
                // "Title" resolves against each item's BindingContext.
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));

                // With no default case, any other platform keeps the Label's default font size.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        titleLabel.FontSize = 17;
                        break;
                    case Device.Android:
                    case Device.UWP:
                        titleLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                        break;
                }

                grid.Children.Add(titleLabel);

                headerView.Children.Add(grid);

                return headerView;
            });
        }

        #endregion
    }
}
