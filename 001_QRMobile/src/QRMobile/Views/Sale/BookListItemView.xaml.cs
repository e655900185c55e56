/*
 * Code-behind for a list row bound to an ItemInfoViewModel. Tapping the row opens that item's
 * detail page, and a second handler passes the same model to the shared contact-sales routine.
 */
using System;
using QRMobile.Models;
using QRMobile.Services;
using QRMobile.Utilities;
using QRMobile.Utilities.Extensions;
using QRModels.Md.Settings;
using QRModels.ViewModels;
using QRModels.Util;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookListItemView : ContentView
    {
        public BookListItemView()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The as cast gives null when the binding context is not an ItemInfoViewModel, so the
            // page then receives null.
            var itemInfoPage = new ItemInfoPage(BindingContext as ItemInfoViewModel);
            // Pushes onto the current Shell's navigation stack, so back navigation returns to the
            // list.
            await Shell.Current.Navigation.PushAsync(itemInfoPage);
        }

        async void contactSales(object sender, EventArgs e)
        {
            await ContentPageBase.ContactSales(BindingContext as ItemInfoViewModel);
        }
    }
}
