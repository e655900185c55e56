/*
 * Code-behind for a second popup page that, like the result popup, builds its XAML and closes on
 * cancel.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popupvalidate : PopupPage
    {
        public Popupvalidate()
        {
            InitializeComponent();
        }

        public async void Cancel_Clicked(object sender, EventArgs e)
        {
            // PopAsync(true) removes whichever popup is on top, with animation, so this closes
            // only when this page is topmost.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
