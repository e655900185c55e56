/*
 * Builds the Xamarin.Forms flyout header template: a 60-unit stack holding a two-column grid with
 * an icon and a bold italic title bound to "Title". Every color is looked up through
 * GetResourceColor as a light/dark key pair and applied with SetAppThemeColor, so the header
 * follows the app theme.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRMobile.CustomControls;
using QRMobile.Helpers;


namespace QRMobile
{
    public partial class UWPApp : Xamarin.Forms.Application
    {


        #region Constructor

        #endregion

        #region Override Methods 

        #endregion

        #region Events

        #endregion

        #region Public and internal methods

        #endregion

        #region Private methods

        /// <summary>
        /// The lambda runs each time the template is realized, so every header gets its own view
        /// tree, and its title comes from that item's binding context.
        /// </summary>
        private DataTemplate CreateFlyoutHeaderItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLayout = new StackLayout
                {
                    HeightRequest = 60d,
                    Spacing = 0d,
                    Padding = new Thickness(0d)
                };
                headerLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                    GetResourceColor("LightFlyoutHeaderItemBackgroundColor"),
                    GetResourceColor("DarkFlyoutHeaderItemBackgroundColor"));

                var headerGrid = new Grid();
                // The grid repeats the layout's theme colors, so the whole header area shows one
                // background in either theme.
                headerGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                    GetResourceColor("LightFlyoutHeaderItemBackgroundColor"),
                    GetResourceColor("DarkFlyoutHeaderItemBackgroundColor"));
                // Star widths 0.2 and 0.8 split the width 1:4; for example, 300 units wide gives
                // 60 to the icon and 240 to the title.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });

                // Scale is applied at render time, so the 44-point glyph looks about 26 points (44
                // × 0.6) while keeping its full layout size.
                var headerIcon = new FontAwesomeIcon
                {
                    Text = Icon.TableHeader,
                    FontSize = 44d,
                    Scale = 0.6,
                    Margin = new Thickness(10d, 5d, 5d, 5d)
                };
                headerIcon.SetAppThemeColor(Label.TextColorProperty,
                    GetResourceColor("LightTextColor"),
                    GetResourceColor("DarkTextColor"));
                // No column is set, so the icon lands in column 0.
                headerGrid.Children.Add(headerIcon);

                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                    FontSize = Device.RuntimePlatform == Device.iOS
                        ? 17d
                        : Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetAppThemeColor(Label.TextColorProperty,
                    GetResourceColor("LightTextColor"),
                    GetResourceColor("DarkTextColor"));
                titleLabel.SetBinding(Label.TextProperty, "Title");
                headerGrid.Children.Add(titleLabel);

                headerLayout.Children.Add(headerGrid);
                return headerLayout;
            });
        }

        /// <summary>
        /// The indexer throws if the key is missing, and the cast throws if the resource is not a
        /// Color.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            return (Color)Resources[key];
        }

        #endregion

        #region Nested types

        #endregion
    }
}
