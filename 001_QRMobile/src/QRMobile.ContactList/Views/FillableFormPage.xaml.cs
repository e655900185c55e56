/*
 * Builds a Xamarin.Forms DataTemplate that renders one date form field as a list cell: a title
 * with a red asterisk, a date picker, and a thin red underline. The title and required flag are
 * read through each item's Model, while the date binds directly on the item.
 */
using QRModels.ViewModels;
using QRUtilities.QRDataTables;
using Xamarin.Forms;
using System.Timers;
using Utilities;
using static Utilities.MappingHelper;
using System.Collections.Immutable;
using QRUtilities.QRWebClients;
using Utilities.SPForm;
using ObvoRio.ViewModels;
using Serilog;
using QRMobile.Services;
using Utilities.Extensions;
using QRMobile.Extensions;
using Utilities.Stateful;

namespace QRMobile.Views
{
    public partial class FillableFormPage : ContentPageBase
    {
        private static DataTemplate CreateDateFieldTemplate()
        {
            // The factory runs once per realized cell, so every row gets its own controls rather
            // than sharing instances.
            return new DataTemplate(() =>
            {
                var titleLabel = new Label();
                // The nameof parts join into the path "Model.Title".
                titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(DateFormFieldViewModel.Model) + "." + nameof(FormField.Title)));

                var requiredMarker = new Label { Text = "*", TextColor = Color.Red };
                // The asterisk and the underline both follow IsRequired, so optional fields show
                // neither.
                requiredMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(DateFormFieldViewModel.Model) + "." + nameof(FormField.IsRequired)));

                var requiredHint = new BoxView { HeightRequest = 1, Color = Color.Red };
                requiredHint.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(DateFormFieldViewModel.Model) + "." + nameof(FormField.IsRequired)));

                var datePicker = new DatePicker();
                // DatePicker's Date binds two-way by default, so a picked date is written back to
                // the item's Date.
                datePicker.SetBinding(DatePicker.DateProperty, new Binding(nameof(DateFormFieldViewModel.Date)));

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { titleLabel, requiredMarker }
                };

                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Children = { header, datePicker, requiredHint }
                    }
                };
            });
        }
    }
}
