/*
 * Lists orders through a search view model, running an initial search on construction and keeping
 * the page busy until the view model reports changed items; tapping an order opens its detail
 * page.
 */
using QRModels.ViewModels;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrdersListPage : ContentPage
    {
        public OrderSearchVM SearchVM { get; set; } = new OrderSearchVM(true);

        public OrdersListPage()
        {
            InitializeComponent();
            IsBusy = true;

            BindingContext = SearchVM;
            // Subscribed before the search starts, so that even a synchronous result clears the
            // busy flag.
            SearchVM.OnItemsChanged += () => IsBusy = false;
            SearchVM.SearchCommand.Execute(null);
        }

        async void CollectionView_SelectionChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            // Passes the first selected item to the detail page.
            var page = new OrderDetailPage(e.CurrentSelection[0] as OrderInfoViewModel);
            await Xamarin.Forms.Shell.Current.Navigation.PushAsync(page);
        }

    }
}
