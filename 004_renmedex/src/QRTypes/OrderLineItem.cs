using System;
using System.Runtime.Serialization;

namespace QRTypes
{
    /// <summary>One line of an order: the item, its quantity and amounts.</summary>
    [DataContract]
    [Serializable]
    public class OrderLineItem
    {
        [DataMember]
        public string ItemCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Quantity { get; set; }

        [DataMember]
        public decimal Rate { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
