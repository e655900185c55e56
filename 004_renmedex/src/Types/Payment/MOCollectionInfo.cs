/*
 * One MO collection record, adding a collection ID, date, user email, voucher code, payment count
 * and required amount to the inherited base payment fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    [Serializable]
    public class MOCollectionInfo : PaymentBaseInfo
    {
        [DataMember]
        public long? MOCollectionID { get; set; }

        [DataMember]
        public DateTime? CollectionDate { get; set; }

        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public string VoucherCode { get; set; }

        [DataMember]
        public int TotalPayments { get; set; }

        [DataMember]
        public decimal RequiredAmount { get; set; }
    }
}
