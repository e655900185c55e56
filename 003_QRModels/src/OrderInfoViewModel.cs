/*
 * Presents one sales order for display. Most properties format fields of the wrapped OrderInfo:
 * dates as dd-MMM-yyyy, amounts as currency and enums through their descriptions. CanTrack,
 * CanCancel and CanChangeAddress work out the allowed actions from the order status and dispatch
 * mode each time they are read. GetDispatches loads dispatch records lazily from the shopping-cart
 * service and caches them in Dispatches, which raises change notification when set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;


using QRTypes;
using ObvoRio.Infrastructure;
using Taltevo.CommonTypes;
using Utilities;
using QRModels.Helpers;
using System.Threading.Tasks;
using ObvoRio.ViewModels;
using ViewModels;
using Humanizer;

namespace QRModels.ViewModels
{
    public partial class OrderInfoViewModel : InfoViewModel<OrderInfo, OrderInfoViewModel>
    {
        /// <summary>
        /// CanTrack calls Contains on this array for dispatched or delivered orders, so it must be
        /// non-null by then.
        /// </summary>
        DispatchMode[] TrackableModes;
        IList<SaleOrderDispatchInfo> _dispatches;


        public string Code => this.Model.Code;
        public string Title => "Order - " + this.Model.Code;
        /// <summary>
        /// CustName wins when present, and CustomerName is the fallback.
        /// </summary>
        public string CustomerName => this.Model.CustName ?? this.Model.CustomerName;
        public string OrderDate => this.Model.OrderDate.ToString("dd-MMM-yyyy");
        public string ShippingMode => this.Model.DispatchMode.Enum2Description();
        public string TotalAmount => this.Model.TotalAmount.ToCurrency();
        public string ModeOfPayment => this.Model.ModeOfPayment.Enum2Description();

        /// <summary>
        /// Value throws InvalidOperationException when NewOrderStatus has no value.
        /// </summary>
        public string Status => this.Model.NewOrderStatus.Value.Enum2Description();
        public string ModeOfDispatch => this.Model.DispatchMode.Enum2Description();
        public IEnumerable<string> Parcels { get; set; }
        public string TrakingIDs => this.Model.BarCode;

        public string ShippingAddress => this.Model.ShippingAddress.ToMultiLine("<br/>");

        /// <summary>
        /// Falls back to an empty list when there is no receipt or amount info, so this property
        /// never returns null.
        /// </summary>
        public IList<PaySummary> PaymentSummary
            => this.Model.Receipt?.AmountInfo?.ToSummary() ?? new List<PaySummary>();

        public string DispatchDueDate => this.Model.DispatchedDueDate?.ToString("dd-MMM-yyyy");

        public string DispatchedOn => this.Model.DispatchedUTC?.ToString("dd-MMM-yyyy");

        /// <summary>
        /// Humanizer renders the order date as relative text.
        /// </summary>
        public string DaysAgo => this.Model.OrderDate.Humanize();
        /// <summary>
        /// Joins the dispatch mode description and the status description with a slash between
        /// them.
        /// </summary>
        public string DispatchDetails => ModeOfDispatch + " / " + Status;

        public ObservableCollection<OrderLineItem> Items { get; private set; } 

        public bool IsSubmitted { get; set; }

        public bool IsScanned => this.Model.IsScanned;


        public bool CanTrack
        {
            get
            {
                // Only dispatched or delivered orders are trackable, and then only with a mode
                // listed in TrackableModes.
                if (this.Model.NewOrderStatus == OrderStatus2.Dispatched
                        || this.Model.NewOrderStatus == OrderStatus2.Delivered)
                    return this.TrackableModes.Contains(this.Model.DispatchMode);
                return false;
            }
        }

        public bool CanCancel
        {
            get
            {
                // A dispatched, cancelled or completed order, or one with Direct dispatch, cannot
                // be cancelled; any other combination returns true.
                var NonCancelableStatus = new List<OrderStatus2>()
                {
                    OrderStatus2.Dispatched,
                }.ToList();
                if (NonCancelableStatus.Contains(this.Model.NewOrderStatus.Value))
                    return false;
                if(this.Model.NewOrderStatus == OrderStatus2.Cancelled 
                        || this.Model.NewOrderStatus == OrderStatus2.Completed)
                    return false;
                if (this.Model.DispatchMode == DispatchMode.Direct)
                    return false;
                return true;
            }
        }

        public bool CanChangeAddress
        {
            get
            {
                // Cancelled, Closed and PendingDispatch orders block address changes. Otherwise
                // the mode must be Courier, Electronic, RegisteredPost or SpeedPost.
                if (this.Model.NewOrderStatus == OrderStatus2.Cancelled)
                    return false;
                if (this.Model.NewOrderStatus == OrderStatus2.Closed)
                    return false;
                if (this.Model.NewOrderStatus == OrderStatus2.PendingDispatch)
                    return false;
                
                var Modes = new List<DispatchMode>()
                {
                    DispatchMode.Courier,
                    DispatchMode.Electronic,
                    DispatchMode.Courier,
                    DispatchMode.RegisteredPost,
                    DispatchMode.SpeedPost
                }.ToList();
                return Modes.Contains(this.Model.DispatchMode);
            }
        }

        public IList<SaleOrderDispatchInfo> Dispatches
        {
            get => _dispatches;
            set => SetProperty(ref _dispatches, value);
        }

        public async Task<IEnumerable<SaleOrderDispatchInfo>> GetDispatches()
        {
            // A cached list, even an empty one, is returned without another service call; only
            // null triggers a fetch.
            if (_dispatches != null)
                return _dispatches;
            // Assigning through the property raises change notification before the list is
            // returned.
            Dispatches = (await this.Services.ShoppingCart.GetDispatchInfo(this.Code)).ToList();
            return Dispatches;
        }
    }
}
