/*
 * Builds in code the view for one subscription row: a bold italic name above a grid holding the
 * description and a check or cross icon. Each label and icon binds to Name, Description or
 * IsEnabled on the row's binding context, and styling resources come from FindResource, which
 * checks the page dictionary before the application one.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using HydraLib.Tools.LanguageSupport;

using QRMobile.CustomControls;

namespace QRMobile.Views
{
    /// <summary>
    /// Page for the subscription modules.
    /// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionPage : ContentPageBase
    {
        #region Views
        /// <summary>
        /// Looks a resource up in the page resources first, then in the application resources.
        /// </summary>
        private object FindResource(string key)
        {
            // Page Resources can be null when the page defines none, so it is tested before
            // lookup.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            // There is no check here, so a key missing from both dictionaries is not handled by
            // this method.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Template view for one subscription in the list.
        /// </summary>
        private View CreateFeatureItem()
        {
            Label nameLabel = new Label
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Italic | FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            // The cast requires the ShortTitleFontSize resource to be stored as a double.
            Label descriptionLabel = new Label
            {
                FontSize = (double)FindResource("ShortTitleFontSize"),
                Margin = new Thickness(2),
                Padding = new Thickness(2),
                FontAttributes = FontAttributes.Italic
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            FontAwesomeIcon enabledIcon = new FontAwesomeIcon
            {
                Text = FAIcons.Check,
                Padding = new Thickness(2),
                TextColor = Color.Green,
                FontSize = 16
            };
            // The check icon shows directly from IsEnabled.
            enabledIcon.SetBinding(VisualElement.IsVisibleProperty, "IsEnabled");

            FontAwesomeIcon disabledIcon = new FontAwesomeIcon
            {
                Text = FAIcons.Times,
                Padding = new Thickness(2),
                TextColor = Color.IndianRed,
                FontSize = 16
            };
            // The cross icon sits in the same grid cell as the check icon, and its visibility
            // comes from IsEnabled passed through the converter stored under the key "Not".
            disabledIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", converter: (IValueConverter)FindResource("Not")));

            // The star column takes the remaining width, so in a 300-unit row the description gets
            // 275 and the icons 25.
            StackLayout DataTemplate = new StackLayout
            {
                Children = {
                    nameLabel,
                    new Grid
                    {
                        ColumnDefinitions = {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = 25 }
                        },
                        Children = {
                            { descriptionLabel, 0, 0 },
                            { enabledIcon, 1, 0 },
                            { disabledIcon, 1, 0 }
                        }
                    }
                }
            };
            // Each call returns a new layout, so every row gets its own controls.
            return DataTemplate;
        }
        #endregion
    }
}
