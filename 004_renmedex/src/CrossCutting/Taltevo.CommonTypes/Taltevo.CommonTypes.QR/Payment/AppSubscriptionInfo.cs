/*
 * Carries one app subscription booking across a data contract, and derives its expiry and validity
 * from BookingDate instead of storing them.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract(Namespace = "https://www.contracts.example")]
    [Serializable]
    public class AppSubscriptionBookingInfo
    {
        [DataMember]
        public string BookingCode { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string UserEmail { get; set; }
        [DataMember]
        public AppSchemeType Scheme { get; set; }
        [DataMember]
        public DateTime BookingDate { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public long? ReceiptID { get; set; }

        [DataMember]
        public bool IsExpired
        {
            // An unprepaid booking lapses once more than 48 hours have passed since BookingDate.
            // The check uses UtcNow, so BookingDate must be UTC. For example, an unprepaid booking
            // made 50 hours ago gives true, and a prepaid booking never does.
            get
            {
                return !this.IsPrepaid && (DateTime.UtcNow - this.BookingDate).TotalHours > 48;
            }
        }

        [DataMember]
        public DateTime ValidUntil
        {
            // One calendar year after BookingDate; a leap-day booking lands on the last day of
            // February.
            get
            {
                return this.BookingDate.AddYears(1);
            }
        }
        [DataMember]
        public bool IsPrepaid { get; set; }

        [DataMember]  
        public bool IsActivated { get; set; }
    }
}
