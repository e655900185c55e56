/*
 * Shows a popup list of the objects given to Items and passes a tapped one to OnItemSelected after
 * closing the popup. Items also becomes the binding context, so the popup's bindings read that
 * collection.
 */
using System;
using System.Collections.Generic;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.CustomControls
{
    [Xamarin.Forms.Xaml.XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FabButton : ContentView
    {
        public Action<object> OnItemSelected{ get; set; }

        IList<object> _Items;
        public IList<object> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                BindingContext = value;
            }
        }
        public FabButton()
        {
            InitializeComponent();
            // Items is still null here, so there is no binding context until Items is set.
            BindingContext = Items;


        }

        private void ClosePopup(object sender, System.EventArgs e)
        {
            popup.IsOpen = false;
        }

        private void ShowPopup(object sender, System.EventArgs e)
        {
            popup.IsOpen = true;
        }

        private void RadListView_ItemTapped(object sender, ItemTapEventArgs e)
        {
            popup.IsOpen = false;
            // With no handler set, a tap only closes the popup.
            OnItemSelected?.Invoke(e.Item);
        }

        private void btnClose_Clicked(object sender, EventArgs e)
        {
            popup.IsOpen = false;
        }
    }
}
