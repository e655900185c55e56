/*
 * Models a checkout cart as a private list of CartItem lines plus dispatch, payment, address,
 * coupon and billing settings. Item changes, Clear and ResetDispatchMode raise CartChanged after
 * they take effect. The copy constructor takes settings from another cart but takes its lines from
 * a separate argument.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;
namespace QRModels.Services
{
    [DataContract]
    public class ShoppingCart
    {
        /// <summary>
        /// Backing list that AddItem, RemoveItem and Clear change in place, while UpdateItems
        /// replaces it through the private setter.
        /// </summary>
        private IList<CartItem> _CartItems = new List<CartItem>();
        [DataMember]
        public IEnumerable<CartItem> CartItems { get { return _CartItems; } private set { _CartItems = value.ToList(); } }
        [DataMember]
        public DispatchMode DispatchMode { get; set; }
        [DataMember]
        public PaymentMode PaymentMode { get; set; }
        [DataMember]
        public AddressInfo DispatchAddress { get; set; }
        [DataMember]
        public long ShippingAddressID { get; set; }
        [DataMember]
        public string CouponCode { get; set; }
        [DataMember]
        public string BillingInfoJSON { get; set; }
        [DataMember]
        public string Gateway { get; set; }
        [DataMember]
        public string PaymentRefNumber { get; set; }
        [DataMember]
        public string CustName { get; set; }
        [DataMember]
        public bool FulfilledbyTaltevo { get; set; }
        [DataMember]
        public string Tag { get; set; }

        /// <summary>
        /// Raised with the cart itself. SetAddress and direct property assignments do not raise it.
        /// </summary>
        public event Action<ShoppingCart> CartChanged;

        public ShoppingCart(DispatchMode mode) { 
            DispatchMode = mode;
        }

        //Clone Constructor
        public ShoppingCart(ShoppingCart cart, IEnumerable<CartItem> items=null)
        {
            // Runs before any handler can subscribe, so no event fires here. Lines come from
            // items, not from cart, so a null items argument gives an empty clone and handlers are
            // not copied. A null cart throws NullReferenceException at the next line.
            UpdateItems(items);
            DispatchMode = cart.DispatchMode;
            PaymentMode = cart.PaymentMode;
            DispatchAddress = cart.DispatchAddress;
            ShippingAddressID = cart.ShippingAddressID;
            CouponCode = cart.CouponCode;
            BillingInfoJSON = cart.BillingInfoJSON;
            Gateway = cart.Gateway;
            PaymentRefNumber = cart.PaymentRefNumber;
            CustName = cart.CustName;
            FulfilledbyTaltevo = cart.FulfilledbyTaltevo;
            Tag = cart.Tag;
        }

        public void UpdateItems(IEnumerable<CartItem> items)
        {
            // A null argument becomes an empty list, and any sequence is copied, so the cart never
            // holds the caller's list.
            CartItems = items == null ? new List<CartItem>() : items.ToList();
            if (CartChanged != null) CartChanged(this);
        }

        public void AddItem(ItemInfoSlim item)
        {
            // Matches lines by Item.ID. SingleOrDefault throws InvalidOperationException if two
            // lines share an ID, which UpdateItems can let in but AddItem never adds.
            var cItem = CartItems.SingleOrDefault(i => i.Item.ID == item.ID);
            if (cItem == null)
            {
                // A new line starts at 0 so the shared increment below sets it to 1.
                cItem = new CartItem() { Item = item, Quantity = 0 };
                _CartItems.Add(cItem);
            }
            // For example, a new item goes from 0 to 1 and an existing line goes from 2 to 3. In
            // an unchecked context, 32767 wraps to -32768.
            cItem.Quantity = (short)(cItem.Quantity + 1);
            if (CartChanged != null) CartChanged(this);
        }

        public void RemoveItem(ItemInfoSlim item, bool clear = false)
        {
            var cItem = CartItems.SingleOrDefault(i => i.Item.ID == item.ID);
            // An item not in the cart is ignored and no event is raised.
            if (cItem == null) return;
            // With clear set, the whole line goes regardless of its quantity.
            if (clear)
            {
                _CartItems.Remove(cItem);
                if (CartChanged != null) CartChanged(this);
                return;
            }
            cItem.Quantity = (short)(cItem.Quantity - 1);
            // Only a quantity of exactly zero drops the line. For example, 1 becomes 0 and is
            // removed, while 3 becomes 2 and stays.
            if (cItem.Quantity == 0) _CartItems.Remove(cItem);
            if (CartChanged != null) CartChanged(this);
        }

        public void Clear()
        {
            _CartItems.Clear();
            if (CartChanged != null) CartChanged(this);
        }

        /// <summary>
        /// With no argument, the mode resets to RegisteredPost.
        /// </summary>
        public void ResetDispatchMode(DispatchMode mode = DispatchMode.RegisteredPost)
        {
            DispatchMode = mode;
            if (CartChanged != null) CartChanged(this);
        }

        public void SetAddress(AddressInfo address)
        {
            DispatchAddress = address;
            // A null address throws NullReferenceException after DispatchAddress is already set to
            // null, and no CartChanged is raised either way.
            ShippingAddressID = address.ID;
        }

        /// <summary>
        /// Chains to the mode constructor with the enum value 2, so a parameterless cart starts
        /// with an empty list and that dispatch mode.
        /// </summary>
        public ShoppingCart()
            : this((DispatchMode)2)
        {
        }
    }
}
