/*
 * Money-related data contracts for the store: the outcome of applying a coupon, and the discount,
 * tax and charge lines a bill can hold. All four share one contract namespace, so they serialize
 * under the same XML namespace.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [Serializable]
    [DataContract(Namespace = "http://www.contracts.example")]
    public class CouponResult
    {
        [DataMember]
        public string CouponCode { get; set; }

        /// <summary>
        /// Status and Message together report the outcome of checking CouponCode, and Discount is
        /// the amount that goes with it.
        /// </summary>
        [DataMember]
        public CouponStatus Status { get; set; }

        [DataMember]
        public decimal Discount { get; set; }

        [DataMember]
        public string Message { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "http://www.contracts.example")]
    public class Discount
    {
        [DataMember]
        public DiscountType DiscountType { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "http://www.contracts.example")]
    public class TaxTransInfo
    {
        [DataMember]
        public string TaxName { get; set; }

        /// <summary>
        /// Rate and TotalTaxAmount travel side by side; this type does not derive one from the
        /// other.
        /// </summary>
        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public decimal TotalTaxAmount { get; set; }
    }

    /// <summary>
    /// A named extra amount on a bill.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.contracts.example")]
    public class Charge
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
