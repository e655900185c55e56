/*
 * Records one consumable in-app purchase as a data contract. Its optional expiry decides whether
 * access has lapsed.
 */
using System;
using System.Runtime.Serialization;
using OMTypes;

namespace QRTypes
{
    /// <summary>An in-app purchase of timed access to content, an MCQ pack or a download.</summary>
    [DataContract]
    [Serializable]
    public class ConsumablePurchaseData
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string IAPRef { get; set; }

        [DataMember]
        public long PID { get; set; }

        [DataMember]
        public EntityType Entity { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public DateTime PurchaseDate { get; set; }

        [DataMember]
        public DateTime? Expiry { get; set; }

        [DataMember]
        public string UUID { get; set; }

        [DataMember]
        public string TransactionID { get; set; }

        /// <summary>
        /// A missing Expiry never lapses. Otherwise it is compared with DateTime.UtcNow, so an
        /// expiry stored in local time is off by the zone offset.
        /// </summary>
        public bool IsExpired() => Expiry.HasValue && Expiry.Value < DateTime.UtcNow;
    }
}
