/*
 * Defines how a coupon's amount is expressed, as a fixed value or a percentage, and which part of
 * an order it is applied to: product amount, shipping charge or total.
 */
using OMTypes;
using Taltevo.CommonTypes;
using Types;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace QRTypes {
    [DataContract]
    public enum CouponValueType : int {
        [EnumMember]
        Value = 1,
        [EnumMember]
        Percentage = 2
    }
    [DataContract]
    public enum CouponApplicationType : int {
        [EnumMember]
        ProductAmount = 1,
        [EnumMember]
        ShippingCharge = 2,
        [EnumMember]
        Total = 3
    }
}
