/*
 * Holds a payment breakdown as public decimal fields plus a sequence of additional charges.
 * Nothing here derives TotalAmount, TotalDiscount or TotalTax from the other values.
 */
using Taltevo.CommonTypes;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QRModels.Services
{
    [DataContract]
    public class PaymentInfo
    {
        [DataMember]
        public decimal Amount;

        [DataMember]
        public decimal SubscriptionRate;

        [DataMember]
        public decimal TotalAmount;

        [DataMember]
        public decimal ShippingCharges;

        [DataMember]
        public decimal PackingAndForwarding;

        [DataMember]
        public IEnumerable<AdditionalCharge> AdditionalCharges;

        [DataMember]
        public decimal TotalDiscount;

        [DataMember]
        public decimal TotalTax;
    }
}
