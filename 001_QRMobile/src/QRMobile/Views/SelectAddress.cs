/*
 * Lets the customer pick one of the addresses fetched from the server, or add a new one. The
 * choice is reported through OnSelectAddress, with a flag that tells a new address from an
 * existing one. The list is reloaded each time the page appears. Adding goes through a modal page,
 * which is closed before the callback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>Lists the customer's addresses to choose one, or adds a new one (isNew is then true).</summary>
    public class SelectAddress : ContentPageBase
    {
        /// <summary>
        /// Kept as a field so that OnAppearing can replace its items after the fetch.
        /// </summary>
        readonly CollectionView list = new CollectionView();

        public Action<AddressInfo, bool> OnSelectAddress { get; set; }

        public SelectAddress()
        {
            Title = "Select Address";
            list.ItemTemplate = new DataTemplate(() =>
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding(".", converter: new AddressText()));
                return label;
            });
            list.SelectionMode = SelectionMode.Single;
            // Selections that are not an AddressInfo, such as a cleared selection, are ignored. An
            // existing address is reported with isNew set to false.
            list.SelectionChanged += (s, e) => { if (e.CurrentSelection.FirstOrDefault() is AddressInfo a) OnSelectAddress?.Invoke(a, false); };
            var add = new Button { Text = "Add a new address" };
            // The modal is popped before OnSelectAddress runs, so the caller's handler runs with
            // this page back on top.
            add.Clicked += async (s, e) => await Navigation.PushModalAsync(new NewAddressPage
            {
                OnAddressAdded = async address => { await Navigation.PopModalAsync(); OnSelectAddress?.Invoke(address, true); }
            });
            Content = new StackLayout { Children = { list, add } };
        }

        /// <summary>
        /// The method is async void, so no caller can observe its exceptions. That is why every
        /// error from the fetch is caught here and shown as an alert.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                IsBusy = true;
                // A null reply gives an empty list. AccountInfo must be set; otherwise the
                // dereference throws and ends in the error alert.
                list.ItemsSource = await Services.Web.GetCustomerAddress(SessionManager.Instance.AccountInfo.CustomerCode) ?? new List<AddressInfo>();
            }
            catch (Exception ex)
            {
                Plugins.Alert.Error("Error", ex.Message);
            }
            finally
            {
                // Reset in finally so the busy indicator clears after a failure too.
                IsBusy = false;
            }
        }

        class AddressText : IValueConverter
        {
            /// <summary>
            /// Each row shows the address on a single line with its parts joined by commas.
            /// ConvertBack is not supported because the label binding only reads.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => (value as AddressInfo)?.ToMultiLine(", ");
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
        }
    }
}
