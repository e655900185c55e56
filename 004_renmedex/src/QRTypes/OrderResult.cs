/*
 * Groups a sale order, its shipping address and its payment gateway details into one serializable
 * data contract.
 */
using Taltevo.CommonTypes;
using System.Runtime.Serialization;

namespace QRTypes
{
    [DataContract]
    public class OrderResult
    {
        [DataMember]
        public OrderInfo SaleOrder { get; set; }
        [DataMember]
        public AddressInfo ShippingAddress { get; set; }
        [DataMember]
        public PaymentGatewayInfo PaymenGatewayInfo { get; set; }
    }
}
