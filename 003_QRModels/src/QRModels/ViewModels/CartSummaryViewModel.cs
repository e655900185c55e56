/*
 * Drives a checkout screen built from a ShoppingCart and its server-computed CartSummary.
 * RefreshModel merges each summary into one CartItemViewModel per item ID, the Model fields, the
 * cart's item list and coupon, and PaymentSummary. When any item's Quantity changes,
 * Vm_PropertyChanged removes zero-quantity lines and, after a short pause that absorbs further
 * changes, calls ReCalcSummary. ReCalcSummary requests a new summary and feeds it back into
 * RefreshModel. ProceedToPayment picks the payment mode from the dispatch mode, places the order
 * and, when payment is due, returns an HTML form for the gateway. ClearCartCommand is invoked by
 * ReCalcSummary once the cart is empty, so it must be assigned before quantities change.
 */
using Newtonsoft.Json;
using Plugins;
using QRModels.Helpers;
using QRModels.Properties;
using QRModels.Services;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace QRModels.ViewModels
{
    public class CartSummaryViewModel : InfoViewModel<QRModels.Services.CartSummary, CartSummaryViewModel>
    {

        string _CouponCode;
        CouponResult _result;
        private bool _fbs;
        private string _custName;
        private string _mobile;
        private string _cartError;
        private bool _canChangeAddress;
        /// <summary>
        /// Holds one entry per item ID, because RefreshModel matches existing entries by ID before
        /// adding new ones.
        /// </summary>
        public ObservableCollection<CartItemViewModel> Items { get; } = new ObservableCollection<CartItemViewModel>();

        /// <summary>
        /// RefreshModel replaces this with a new collection on each refresh, so views learn of it
        /// through the PaymentSummary notice raised in RefreshProperties.
        /// </summary>
        public ObservableCollection<PaySummary> PaymentSummary { get; set; } = new ObservableCollection<PaySummary>();

        public CartSummaryViewModel():base(null)
        {

        }


        public override void Dispose()
        {            
            base.Dispose();
        }

        /// <summary>
        /// Serves both as the order that gets placed and as the base that ReCalcSummary copies into
        /// each recalculation request.
        /// </summary>
        QRModels.Services.ShoppingCart Cart { get; set; }

     

        public string CouponCode
        {
            get
            {
                return _CouponCode;
            }
            set
            {
                SetProperty(ref _CouponCode, value);
                // Clears the previous server verdict so it is not shown against a newly typed
                // code.
                CouponResult = null;
            }
        }
    

    public CouponResult CouponResult { 
      get { return _result; }
      set { SetProperty(ref _result, value); } 
    }  

    public bool CanShowCoupon { 
      get
            {
                return !SessionManager.Instance.AccountInfo.IsAgent;
            } 
    }


    public bool CanShowFBS
        {
      get
            {
                return SessionManager.Instance.AccountInfo.FulfilledByTaltevo;
            }
    }

    /// <summary>
    /// When DueItems is null, the null-conditional comparison yields false.
    /// </summary>
    public bool HasDueItems { 
            get
            {
                return Model.DueItems?.Count > 0;
            }
        }

        public IList<OOSItem> DueItems
        {
            get
            {
                // Builds a new list sorted by dispatch date on each read.
                return Model.DueItems.OrderBy(d => d.DispatchDate).ToList();
            }
        }
       

    public bool FulfilledByTaltevo { get {
        return _fbs;
      } set {
        SetProperty(ref _fbs, value);
        // Turning fulfilment off puts the cart back on the account's default address and its ID.
        // This happens after every write of false, even if the value was already false.
        if(!value)
        {
                    Cart.DispatchAddress = SessionManager.Instance.AccountInfo.DefaultAddress;
                    Cart.ShippingAddressID = SessionManager.Instance.AccountInfo.DefaultAddress.ID;
                }
        // CanChangeAddress depends on this flag, so its notice is raised on every write.
        OnPropertyChanged("CanChangeAddress");
      } 
    }

    public string CustomerName
        {
            get
            {
                return _custName;
            }
            set
            {
                SetProperty(ref _custName, value);
                // Clearing the name also switches fulfilment off, which resets the dispatch
                // address.
                if (string.IsNullOrEmpty(value))
                    FulfilledByTaltevo = false;
            }
        }

        public string Mobile { get {
                return _mobile;
            }
        set {
                SetProperty(ref _mobile, value);
            } }


        public string CartError
        {
            get
            {
                return _cartError;
            }
            set
            {
                SetProperty(ref _cartError, value);
            }
        }

        public bool CanPay
        {
            get
            {
                // Any non-empty CartError blocks payment. RefreshModel sets one for a rejected
                // coupon, and ReCalcSummary sets one when recalculation fails.
                return string.IsNullOrEmpty(CartError);
            }
        }

        public bool CanChangeAddress
        {
            get
            {
                // Non-agents can always change the address; agents can only when the order is
                // fulfilled by Taltevo.
                return !SessionManager.Instance.AccountInfo.IsAgent || FulfilledByTaltevo;
            }
        }

        public CartSummaryViewModel(QRModels.Services.ShoppingCart cart, QRModels.Services.CartSummary model):base(model)
        {
            Cart = cart;

            //add all items initally 
            RefreshModel(model);
            // The dispatch mode is set after RefreshModel has populated the cart; with no
            // preferred mode on the account it falls back to DispatchLater.
            Cart.DispatchMode = SessionManager.Instance.AccountInfo.PreferredDispatchMode ?? DispatchMode.DispatchLater;

            Mobile = SessionManager.Instance.AccountInfo.Mobile;
        }

        /// <summary>
        /// Store collection uses PaymentMode.Other with no gateway. Every other dispatch mode goes
        /// online through the Paynimo gateway, with the mobile number sent as billing JSON. The
        /// tuple carries the HTML to post, whether it must be processed, and the sale result.
        /// </summary>
        public async Task<(string ResponseString, bool RequiresProcessing, SaleResult Result)> ProceedToPayment()
        {
            try
            {
                if (Cart.DispatchMode == DispatchMode.StoreCollection)
                {
                    Cart.PaymentMode = PaymentMode.Other;

                }
                else
                {
                    Cart.PaymentMode = PaymentMode.Online;
                    Cart.Gateway = "Paynimo";

                    Cart.BillingInfoJSON = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "MobileNumber", Mobile }
                });
                }

                    var res = await Services.ShoppingCart.PlaceOnlineOrder(Cart);

                    // The transfer form is built only when the summary says payment is needed and
                    // the order reply includes gateway details.
                    if (Model.IsPaymentNeeded && res.GatewayInfo != null)
                    {
                        var x = Resources.xfer;
                        x = Resources.xfer.Replace("{gatewayUrl}", res.GatewayInfo.GatewayURL);

                        var sb = new StringBuilder();
                        foreach (var field in res.GatewayInfo.PostParameters)
                        {
                            Plugins.Logger.Info("key: " + field.Key);
                            // Each post parameter becomes a hidden input, e.g. key amount with
                            // value 500 gives an input with id and name amount and value 500.
                            sb.Append("<input type='hidden' id='" + field.Key + "' name='" + field.Key + "' value='" + field.Value + "' />");
                        }

                        // Resources.xfer is a template whose {gatewayUrl} and {fields}
                        // placeholders are filled in here.
                        x = x.Replace("{fields}", sb.ToString());


                        return (x,true,res);
                    }

                    // The order went through but no payment step is needed, so there is no HTML to
                    // post.
                    return (string.Empty, false, res);

                }
                catch (Exception ex)
                {
                    // Errors are logged and shown to the user, and the method then returns a null
                    // Result, so callers must test for it.
                    Logger.Error(ex, ex.Message);
                    QR.Instance.Alert.Error("Error", ex.Message);
                }

            return (string.Empty,false,null);

        }

        public System.Windows.Input.ICommand ChangeAddressCommand { get; set; }

        public System.Windows.Input.ICommand MakePaymentCommand { get; set; }

        public System.Windows.Input.ICommand ClearCartCommand { get; set; }

        public Action<string> OnTransferToGateway { get; set; }    


        /// <summary>
        /// Entries already present keep their view model and quantity and only receive the fresh
        /// ItemExtraJson. New items get a view model wired to Vm_PropertyChanged. Entries missing
        /// from the new summary are not removed here. SingleOrDefault throws if two entries share
        /// an item ID.
        /// </summary>
        private void RefreshModel(QRModels.Services.CartSummary model)
        {
            //add all items initally 
            foreach (var smItem in model.CartItems)
            {
                var existingItem = Items.SingleOrDefault(i => i.Model.Item.ID == smItem.Item.ID);
                if (existingItem == null)
                {
                    var vm = new CartItemViewModel(smItem);
                    vm.PropertyChanged += Vm_PropertyChanged;
                    Items.Add(vm);
                }
                else
                {
                    existingItem.Model.Item.ItemExtraJson = smItem.Item.ItemExtraJson;
                }

            }

            // Fields are copied into the existing Model object, so bindings to Model keep the same
            // instance.
            Model.Payment = model.Payment;
            Model.IsPaymentNeeded = model.IsPaymentNeeded;
            Model.BundleCount = model.BundleCount;
            Model.Branch = model.Branch;
            Model.DueItems = model.DueItems;
            Model.CartItems = model.CartItems;
            // The cart is rebuilt from the view models' models, so it includes lines kept from
            // before as well as new ones.
            Cart.UpdateItems(Items.Select(i => i.Model).ToList());
            CouponResult = model.Coupon;
            // The cart keeps a coupon code only when the server accepted it; any other status
            // leaves the cart without one.
            Cart.CouponCode = model.Coupon?.Status == CouponStatus.Accepted ? model.Coupon.CouponCode : null;
            // A typed code that came back not accepted becomes a CartError, which turns CanPay
            // off.
            if(!string.IsNullOrEmpty(CouponCode) && model.Coupon?.Status != CouponStatus.Accepted)
            {
                CartError = "Invalid Coupon Code";
            }

            PaymentSummary.Clear();
            PaymentSummary = new ObservableCollection<PaySummary>(Model.Payment.ToSummary());


        }

        /// <summary>
        /// The queue is static, so it is shared by every instance; only its count matters, since
        /// the queued values are never read.
        /// </summary>
        static ConcurrentQueue<int> refreshReq = new ConcurrentQueue<int>();

        /// <summary>
        /// Debounces quantity edits. Example: three taps within 1.8 seconds raise the count to 1, 2
        /// and 3. Only the first handler passes the count check and waits; the other two return.
        /// After the wait the first handler drains the queue and recalculates once. A line set to
        /// zero is removed immediately, before the debounce check.
        /// </summary>
        private async void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CartItemViewModel.Quantity))
            {
                refreshReq.Enqueue(1);

                if(sender is CartItemViewModel vm && vm.Quantity == 0)
                {
                    Items.Remove(vm);
                    RefreshProperties();
                }

                if (refreshReq.Count > 1) return;

                IsBusy = true;

                await Task.Delay(1800);

                // The queue can already be empty here if another handler drained it during the
                // delay, in which case that handler does the recalculation.
                if (refreshReq.Count == 0) return;
               
                while (refreshReq.Count > 0)
                {
                    refreshReq.TryDequeue(out var res);
                }

                await ReCalcSummary();
            }
        }

        /// <summary>
        /// CartError is cleared first, so an old error does not outlive a successful refresh. The
        /// request is a copy of Cart holding only lines with a positive quantity, plus the current
        /// coupon, fulfilment flag and customer name. An empty cart goes to ClearCartCommand
        /// instead. On failure the dispatch mode is reset to DispatchLater and the message becomes
        /// CartError. IsBusy is cleared in every case, including the early return.
        /// </summary>
        public async Task ReCalcSummary()
        {
            try
            {
                CartError = null;
                var validItems = Items.Where(i => i.Quantity > 0).Select(i => i.Model);

                if (validItems.Any())
                {
                    var x = new QRModels.Services.ShoppingCart(Cart, validItems)
                    {
                        CouponCode = CouponCode,
                        FulfilledbyTaltevo = FulfilledByTaltevo,
                        CustName = CustomerName,
                    };

                    var summary = await Services.ShoppingCart.Summary(x);
                    RefreshModel(summary);
                }
                else
                {
                    ClearCartCommand.Execute(null);
                    return;
                }

                RefreshProperties();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
                QR.Instance.Alert.Error("Error", ex.Message);
                Cart.ResetDispatchMode(DispatchMode.DispatchLater);
                CartError = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Raises notices for values read from Model, Cart or Items that have no setter of their
        /// own.
        /// </summary>
        private void RefreshProperties()
        {
            OnPropertyChanged(nameof(Model));
            OnPropertyChanged(nameof(FormattedAmount));
            OnPropertyChanged(nameof(Items));
            OnPropertyChanged(nameof(TotalShipping));
            OnPropertyChanged(nameof(PaymentSummary));
            OnPropertyChanged(nameof(DeliveryAddress));
            OnPropertyChanged(nameof(DeliveryPincode));
            OnPropertyChanged(nameof(TotalItems));
            OnPropertyChanged(nameof(DueItems));
        }

        public string FormattedAmount
        {
            get
            {
                // Each of these string getters falls back to an empty string when the formatter or
                // address returns null.
                return Model.Payment.TotalAmount.ToCurrency() ?? "";
            }
        }

        public string DeliveryPincode
        {
            get
            {
                return Cart.DispatchAddress.Pincode ?? "";
            }
        }

        public string DeliveryAddress
        {
            get
            {
                return Cart.DispatchAddress.ToMultiLine("<br/>") ?? "";
            }
        }


        public string TotalShipping
        {
            get
            {
                return Model.Payment.ShippingCharges.ToCurrency() ?? "";
            }
        }

        public int TotalItems
        {
            get
            {
                // Adds up the short quantities, e.g. lines of 2 and 3 give 5.
                return Items.Sum(i => i.Quantity);
            }
        }
    }
}
