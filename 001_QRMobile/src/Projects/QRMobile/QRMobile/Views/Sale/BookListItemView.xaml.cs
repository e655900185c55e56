/*
 * Code-behind for a Xamarin.Forms view that loads its compiled XAML layout and reads its binding
 * context as an ItemInfo whenever that context changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRUtilities;
using QRModels.Models.Item;
using QRTypes;
using QRTypes.Resources;
using System.Web;
using Taltevo.CommonTypes;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookListItemView : ContentView
    {
        public BookListItemView()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, so the handler runs on each later set or
            // replacement of BindingContext.
            BindingContextChanged += BookListItemView_BindingContextChanged;
        }

        private void BookListItemView_BindingContextChanged(object sender, EventArgs e)
        {
            // BindingContext must be an ItemInfo or null; any other type makes this cast throw.
            var bookProductInfo = (ItemInfo)BindingContext;
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }
    }
}
