/*
 * Runs the checkout summary screen for a shopping cart. The static entry point fetches a cart
 * summary from the cart service and pushes this page at most once. The constructor then loads
 * dispatch modes in the background and binds the summary view model. User actions (clearing,
 * changing address, picking a dispatch mode, applying a coupon, toggling the fulfilment checkbox)
 * write into the shared Cart and then ask the view model to recalculate. Payment hands the view
 * model to a modal gateway page, whose completion callback either opens the placed order's details
 * or pops back.
 */
using Microsoft.Extensions.DependencyInjection;
using Taltevo.CommonTypes;
using Types;
using QRModels.Services;
using QRModels.ViewModels;
using QRTypes;
using ObvoRio.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Telerik.XamarinForms.Primitives.CheckBox;
using Utilities;
using ObvoRio.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CartSummaryPage : Xamarin.Forms.ContentPage
{
	private ShoppingCart Cart { get; set; }
	public ObservableCollection<EnumItem> DispatchModes { get; } = new ObservableCollection<EnumItem>();
	private EnumItem _currentShippingMethod;



    public EnumItem CurrentShippingMethod
	{
		get { return _currentShippingMethod; }
		set { _currentShippingMethod = value; OnPropertyChanged(nameof(CurrentShippingMethod)); }
	}

	private CartSummaryViewModel summary { get; set; }


	public CartSummaryPage(ShoppingCart cart, CartSummaryViewModel summary)
	{
		Cart = cart;
        InitializeComponent();
		this.summary = summary;
		// The page shows as busy until InitSummary finishes binding on the main thread.
		IsBusy = true;

		// Initialization runs off the constructor so the page can appear while dispatch modes
		// load.
		Task.Factory.StartNew(async () => { await InitSummary(); });
	}

public static async Task ShowSummaryPage(ShoppingCart cart)
{
    // Skips the summary request entirely if a summary page is already on the stack.
    if (Shell.Current.Navigation.NavigationStack.Any(p => p is CartSummaryPage))
    {
        return;
    }

    try
    {
        CartSummary cartSummary = await QR.Instance.Plugins.Services.ShoppingCart.Summary(cart);
        CartSummaryViewModel summaryVm = new CartSummaryViewModel(cart, cartSummary);

        // Check again to avoid race condition
        if (Shell.Current.Navigation.NavigationStack.Any(p => p is CartSummaryPage))
        {
            return;
        }

        CartSummaryPage summaryPage = new CartSummaryPage(cart, summaryVm);
        await Shell.Current.Navigation.PushAsync(summaryPage);
    }
    catch (Exception ex) when (ex.Message.Contains("Insufficient quantity"))
    {
        QR.Instance.Logger.Error(ex, ex.Message);
        QR.Instance.Alert.LongToast("Error", ex.Message);
        cart.Clear();
    }
    catch (Exception ex)
    {
        QR.Instance.Logger.Error(ex, ex.Message);
        QR.Instance.Alert.Error("Error", ex.Message);
        cart.ResetDispatchMode();
    }
}


    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        // Paired with the removal in OnDisappearing, so the cart references this page only while
        // it is visible.
        Cart.CartChanged += Cart_CartChanged;
    }

    private void Cart_CartChanged(ShoppingCart obj)
    {
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Cart.CartChanged -= Cart_CartChanged;
    }

    async Task InitSummary()
    {

        try
        {
            var vm = summary;

            // Commands are attached before the view model becomes the BindingContext, so bound
            // buttons find them as soon as binding happens.
            vm!.ChangeAddressCommand = new QRDelegateCommand(ChangeAddress);
            vm.ClearCartCommand = new QRDelegateCommand(ClearCart);
            vm.MakePaymentCommand = new QRDelegateCommand(MakePayment);

            var dispatchModes = await QR.Instance.Plugins.Services.ShoppingCart.GetDispatchModesFor(Cart);
            // Collection and control updates are marshalled to the main thread because this method
            // runs on a background task.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                DispatchModes.Clear();
                // DispatchMode.None is never offered as a choice.
                foreach (var m in dispatchModes.Where(dm => dm != DispatchMode.None))
                {
                    DispatchModes.Add(new EnumItem
                    {
                        Description = EnumUtils.Enum2Description(m),
                        Value = m
                    });
                }

                this.BindingContext = vm;
                this.IsBusy = false;
                // Preselects the cart's current mode. If no offered mode matches, this is null and
                // IndexOf gives -1, leaving the picker without a selection.
                CurrentShippingMethod = DispatchModes.FirstOrDefault(d => (DispatchMode)d.Value == Cart.DispatchMode);
                shippingMethod.SelectedIndex = DispatchModes.IndexOf(CurrentShippingMethod);
            });

        }
        catch (Exception)
        {
            // If the view model is missing or loading fails, the page removes itself instead of
            // staying busy.
            await MainThread.InvokeOnMainThreadAsync(async () => await Shell.Current.Navigation.PopAsync());
        }
    }


    private async void ClearCart(object obj)
    {
        // Reads the view model from BindingContext, which is only set once InitSummary has
        // completed.
        var smry = this.BindingContext as CartSummaryViewModel;

        try
        {
            Cart.Clear();
            // Both the cart and the view model's displayed items are emptied before leaving the
            // page.
            smry!.Items.Clear();
            await Shell.Current.Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            QR.Instance.Logger.Error(ex, ex.Message);
        }


    }

    private async void MakePayment(object obj)
    {

        var smry = this.BindingContext as CartSummaryViewModel;

        // Payment is refused with the view model's own error text when it reports it cannot pay.
        if (!smry!.CanPay)
        {
            QR.Instance.Alert.Error("Cart Error", smry.CartError);
            return;
        }

        // A cancelled or failed mobile verification ends payment silently; otherwise the verified
        // number is copied onto the view model.
        var verified = await SessionManager.Instance.VerifyMobile();

        if (!verified) return;
	    smry.Mobile =SessionManager.Instance.AccountInfo.Mobile;

        await QR.Instance.LogFeatureAccess(this.Title, new FeatureContext
        {
            Title = Title,
            Entity = "Sale",
            CurrentPlan = SubscriptionManager.Instance.Scheme.ToString(),
        });

        var gatewayPage = new GatewayTransferPage(smry)
        {
            OnCompleted = async (status, saleResult) =>
            {
                switch (status)
                {
                    case "success":
                        try
                        {
                            IsBusy = true;
                            var cartService = QR.Instance.Plugins.Services.ShoppingCart;
                            var orderSearchResult = await cartService.SearchOrders(new SalesSearchCriteria
                            {
                                OrderCode = saleResult.OrderCode
                            });
                            // Uses the first order found for the returned code. An empty result
                            // throws and ends in the error alert below.
                            var orderInfo = new OrderInfoViewModel(orderSearchResult.Result.First());
                            QR.Instance.Alert.LongToast("Success", "Order was successfuly placed");
                            await MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                // ClearCart also pops this summary page, so the order details are
                                // pushed in its place.
                                ClearCart(null);
                            });

                            var orderDetailPage = new OrderDetailPage(new OrderInfoViewModel(await cartService.GetOrderInfo(orderInfo.Code)));
                            await Shell.Current.Navigation.PushAsync(orderDetailPage);
                            // Returning here skips the break; the finally block still clears
                            // IsBusy.
                            return;
                        }
                        catch (Exception ex)
                        {
                            QR.Instance.Logger.Error(ex, ex.Message);
                            QR.Instance.Alert.Error("Error", ex.Message);
                        }
                        finally
                        {
                            IsBusy = false;

                        }
                        break;
                    case "failed":
                    case "cancelled":
                        QR.Instance.Alert.LongToast("Failed", "Order could not be completed");
                        // On failure or cancellation the page pops, while the cart contents are
                        // left intact.
                        await Shell.Current.Navigation.PopAsync();
                        break;
                }
            }
        };

        await Shell.Current.Navigation.PushModalAsync(gatewayPage);
        return;


    }

    private async void ChangeAddress(object obj)
    {
        var selectAddressPage = new SelectAddress()
        {
            OnSelectAddress = async (address, selected) =>
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.Navigation.PopModalAsync();
                });
                // Picking the address the cart already uses closes the picker without
                // recalculating.
                if (Cart.ShippingAddressID != address.ID)
                {
                    Cart.SetAddress(address);
                    await (this.BindingContext as CartSummaryViewModel).ReCalcSummary();

                }
            }
        };
        await Shell.Current.Navigation.PushModalAsync(selectAddressPage);
    }

    private async void Picker_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        var selection = shippingMethod.SelectedItem as EnumItem;

        // The picker's items are EnumItems whose Value holds a DispatchMode. The cart is updated
        // before the recalculation that depends on it.
        Cart.DispatchMode = (DispatchMode)selection.Value;
        await  (this.BindingContext as CartSummaryViewModel).ReCalcSummary();
    }

    private async void couponBtn_Clicked(object sender, System.EventArgs e)
    {
        // The coupon button only triggers a recalculation, which presumably reads the coupon from
        // the view model.
        await (this.BindingContext as CartSummaryViewModel).ReCalcSummary();
    }

    private async void chkFbs_IsCheckedChanged(object sender, IsCheckedChangedEventArgs e)
    {
        
        var vm = BindingContext as CartSummaryViewModel;
        // Checking the box without a customer name is rejected, and the box is unchecked again
        // through the view model.
        if (e.NewValue.GetValueOrDefault() && string.IsNullOrEmpty(vm.CustomerName))
        {
            QR.Instance.Alert.Error("Input Required", "Customer Name must be specified first");
            vm.FulfilledByTaltevo = false;
            return;
        }
        else if (e.NewValue.GetValueOrDefault() && Cart.ShippingAddressID == SessionManager.Instance.AccountInfo.DefaultAddress.ID )
        {
            SelectAddress selectAddressPage = new() 
            { 
                OnSelectAddress = async (address, isNew) =>
                {
                    // Unlike ChangeAddress, this sets the dispatch address and ID directly and
                    // always recalculates, even if the same address is picked.
                    Cart.DispatchAddress = address;
                    Cart.ShippingAddressID = address.ID;
                    await Shell.Current.Navigation.PopModalAsync();
                    await vm.ReCalcSummary();
                } 
            };

            await Shell.Current.Navigation.PushModalAsync(selectAddressPage);
        }
    }
}
