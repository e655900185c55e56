/*
 * Summarises a cart for checkout: its lines, due items, payment breakdown, coupon result, bundle
 * count and branch, mixing properties with public fields.
 */
using Taltevo.CommonTypes;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QRModels.Services
{
    [DataContract]
    public class CartSummary
    {
        [DataMember]
        public IList<CartItem> CartItems { get; set; }

        [DataMember]
        public IList<OOSItem> DueItems { get; set; }

        /// <summary>
        /// Public fields marked DataMember serialize just as the properties above do.
        /// </summary>
        [DataMember]
        public PaymentInfo Payment;

        [DataMember]
        public bool IsPaymentNeeded;

        [DataMember]
        public CouponResult Coupon;

        [DataMember]
        public int BundleCount;

        [DataMember]
        public BranchOffice Branch;
    }
}
