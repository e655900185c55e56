/*
 * Carries one in-app purchase record as a data contract: transaction and receipt, product, buyer,
 * price, days, platform code, consumable flag and purchase state.
 */
using System.Runtime.Serialization;
using System;

namespace Taltevo.CommonTypes
{
    [DataContract]
    public class IAPPaymentInfo
    {
        [DataMember]
        public string TransactionID { get; set; }

        [DataMember]
        public string Receipt { get; set; }

        [DataMember]
        public string ProductID { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Email { get; set; }

        /// <summary>
        /// Mode is free text here, not a PaymentMode value.
        /// </summary>
        [DataMember]
        public string Mode { get; set; }

        [DataMember]
        public int Days { get; set; }

        [DataMember]
        public decimal Price { get; set; }
        
        /// <summary>
        /// The platform is a short code here, unlike the string Platform on IAPInfo.
        /// </summary>
        [DataMember]
        public short Platform { get; set; }

        [DataMember]
        public bool IsConsumable { get; set; }
        
        [DataMember]
        public string PurchaseContext { get; set; }
        
        [DataMember]
        public string PurchaseState { get; set; }

        [DataMember]
        public DateTime? TransactionDate { get; set; }

        [DataMember]
        public string InAppProductInfo
        {
            // Starts as an empty string, so a new instance carries no null here.
            get; set;
        } = string.Empty;
    }
}
