/*
 * Builds the list cell for a yes/no form field as a Xamarin.Forms data template. Each cell is a
 * two-row grid: a header with the title and a required or optional marker, and a checkbox below
 * it. Both markers follow the item's Model.IsRequired flag. The optional marker gets its converter
 * through FindResource, which looks in the page's resources and then the application's.
 */
using System.Linq.Expressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRModels.ViewModels;
using QRMobile.ViewModels;
using MvvmHelpers;
using QRMobile.Helpers;
using Xamarin.CommunityToolkit.Extensions;
using PopupPage = Rg.Plugins.Popup.Pages.PopupPage;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.PdfViewer;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Serilog;


namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FillableFormPage : ContentPageBase
    {
        // Cell layout for a yes/no form field (BooleanFormFieldViewModel).
        private DataTemplate BooleanFieldTemplate => new DataTemplate(() =>
        {
            // Paths starting with "Model." read from the item's Model object, while the checkbox
            // below binds "Checked" on the item itself.
            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, "Model.Title");

            var requiredLabel = new Label
            {
                Text = "* (Required)",
                TextColor = Color.Red,
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            requiredLabel.SetBinding(VisualElement.IsVisibleProperty, "Model.IsRequired");

            var optionalLabel = new Label
            {
                Text = "(Optional)",
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            // Uses the same IsRequired flag as the required label, passed through the converter
            // stored under the "Not" key, so both markers follow one value.
            optionalLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Model.IsRequired", converter: FindResource("Not") as IValueConverter));

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { titleLabel, requiredLabel, optionalLabel }
            };
            // Row 0 holds the header and row 1 holds the checkbox; both rows use default sizing.
            Grid.SetRow(headerLayout, 0);

            var checkBox = new RadCheckBox();
            checkBox.SetBinding(RadCheckBox.IsCheckedProperty, "Checked");

            var valueLayout = new StackLayout
            {
                Children = { checkBox }
            };
            Grid.SetRow(valueLayout, 1);

            var grid = new Grid
            {
                Padding = new Thickness(2),
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition()
                },
                Children = { headerLayout, valueLayout }
            };

            // The getter creates a new DataTemplate on each access, and its factory runs once for
            // each cell it builds.
            return new ListViewTemplateCell { View = grid };
        });

        private object FindResource(string key)
        {
            // Page resources win over application resources with the same key; null comes back
            // when neither has it.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
