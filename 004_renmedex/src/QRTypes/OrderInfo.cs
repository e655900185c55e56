/*
 * Carries one store order as a data contract. It holds header fields, customer details, dispatch
 * and payment choices, line items, the receipt, and barcode and dispatch tracking.
 */
using System;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace QRTypes
{
    [Serializable]
    [DataContract(Namespace = "http://www.bookhouse.example")]
    public class OrderInfo
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public DateTime OrderDate { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string CustName { get; set; }

        [DataMember]
        public StakeholderInfo StkInfo { get; set; }

        [DataMember]
        public DispatchMode DispatchMode { get; set; }

        /// <summary>
        /// Null when no payment mode is set on the order.
        /// </summary>
        [DataMember]
        public PaymentMode? ModeOfPayment { get; set; }

        /// <summary>
        /// Nullable, so an order can be sent with no status value.
        /// </summary>
        [DataMember]
        public OrderStatus2? NewOrderStatus { get; set; }

        [DataMember]
        public decimal TotalAmount { get; set; }

        [DataMember]
        public AddressInfo ShippingAddress { get; set; }

        /// <summary>
        /// TotalAmount is a separate field and is not computed from these items here.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.IList<OrderLineItem> Items { get; set; }

        [DataMember]
        public PaymentBill Receipt { get; set; }

        [DataMember]
        public string BarCode { get; set; }

        [DataMember]
        public bool IsScanned { get; set; }

        [DataMember]
        public DateTime? DispatchedDueDate { get; set; }

        [DataMember]
        public DateTime? DispatchedUTC { get; set; }
    }
}
