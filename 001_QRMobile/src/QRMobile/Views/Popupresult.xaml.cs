/*
 * Code-behind for a popup page whose cancel handler dismisses it through the Rg.Plugins popup
 * navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popupresult : PopupPage
    {
        public Popupresult()
        {
            InitializeComponent();
        }
        public async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup with animation; async void fits the event-handler signature.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
