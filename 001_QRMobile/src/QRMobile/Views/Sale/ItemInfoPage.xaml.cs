/*
 * Displays one item bound to an ItemInfoViewModel, adds that item to the shopping cart for its
 * article type, then refreshes the cart badge and view model, and hands contact requests to the
 * inherited ContactSales flow.
 */
using System;

using Xamarin.Forms;
#nullable enable
#pragma warning disable SA1600 // Elements should be documented
namespace QRMobile.Views
{
	using QRModels.ViewModels;
	using ObvoRio.ViewModels;
	using Taltevo.CommonTypes;

	public partial class ItemInfoPage : ContentPageBase
	{
		private ItemInfoViewModel VModel { get; set; }

		public ItemInfoPage (ItemInfoViewModel model)
		{
			VModel = model;
			InitializeComponent ();
			BindingContext = VModel;
			CurrentAT = VModel.Model.ItemClassSlim.ArticleType;
		}

		void RadButton_Clicked (System.Object? sender, System.EventArgs e)
		{
			// A separate cart is fetched per article type, so the item lands in the cart matching
			// its own type.
			QR.Instance.Plugins.ShoppingCart.GetCart (VModel.Model.ItemClassSlim.ArticleType).AddItem (VModel.Model);
			UpdateBadge ();
			// Refreshing after the add lets bindings reflect the updated cart.
			VModel.RefreshProperties ();
		}

		void TapGestureRecognizer_Tapped (System.Object sender, System.EventArgs e)
		{

		}

		async void contactSales (System.Object sender, System.EventArgs e)
		{
			await ContactSales(VModel);
		}
	}
}
