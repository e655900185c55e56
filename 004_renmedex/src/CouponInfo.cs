/*
 * Extends the coupon template data with one issued coupon's code, validity window, usage state,
 * enablement and shipping discount, all sent as data contract members under the bookhouse
 * namespace.
 */
using System;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace QRTypes
{
    [Serializable]
    [DataContract(Namespace = "http://www.bookhouse.example")]
    public class CouponInfo: CouponTemplateInfo
    {
        [DataMember]
        public string CouponCode { get; set; }

        [DataMember]
        public DateTime ValidFrom { get; set; }

        [DataMember]
        public DateTime ValidUntil { get; set; }

        [DataMember]
        public bool IsUsed { get; set; }

        /// <summary>
        /// It is still a data member, so it travels in the serialized contract even though it is
        /// marked obsolete.
        /// </summary>
        [DataMember]
        [Obsolete]
        public string SaleCode { get; set; }

        [DataMember]
        public long ReceiptID { get; set; }

        /// <summary>
        /// It is nullable, so a coupon can be carried with no transaction group set.
        /// </summary>
        [DataMember]
        public Nullable<TransactionGroup> Transaction { get; set; }

        [DataMember]
        public DateTime UsedOn { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }
        [DataMember]
        public DateTime? EnableOn { get; set; }
        [DataMember]
        public decimal ShippingDiscount { get; set; }
    }
}
