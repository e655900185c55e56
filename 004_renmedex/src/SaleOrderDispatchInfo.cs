/*
 * Describes one bundle of a sale order's dispatch: its article, mode, bundle number, expected and
 * actual weights, postage and packing charges, journal and barcode, dispatch state and the items
 * scanned into it. DispatchCompletionInfo holds a sequence of these, and its IsLRA check reads the
 * Dispatch of each line.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace QRTypes
{
    [Serializable]
    [DataContract(Namespace = "http://www.bookhouse.example")]
    public class SaleOrderDispatchInfo
    {
        [DataMember]
        public Int64? ID { get; set; }

        [DataMember]
        public Int64? SummaryID { get; set; }

        [DataMember]
        public ArticleType ArticleType { get; set; }

        [DataMember]
        public String ArticleClass { get; set; }

        [DataMember]
        public DispatchMode Dispatch { get; set; }

        [DataMember]
        public short BundleNo { get; set; }

        [DataMember]
        public Decimal ExpectedWeight { get; set; }

        [DataMember]
        public Decimal ExpectedPackingWeight { get; set; }

        [DataMember]
        public Decimal PostageAmount { get; set; }
        [DataMember]
        public Decimal PackingAmount { get; set; }
        [DataMember]
        public Charge PackingCharge { get; set; }

        [DataMember]
        public string JournalNo { get; set; }

        [DataMember]
        public string Barcode { get; set; }

        [DataMember]
        public bool IsDispatched { get; set; }

        [DataMember]
        public DateTime? DispatchedUTC { get; set; }

        [DataMember]
        public decimal ActualWeight { get; set; }

        /// <summary>
        /// It is an empty list rather than null when created with new. Objects built by the data
        /// contract serializer skip this initializer, so a payload without the member leaves it
        /// null.
        /// </summary>
        [DataMember]
        public List<string> ScannedItem { get; set; } = new List<string>();

        [DataMember]
        public DateTime? PostalRequestSentOn { get; set; }

        [DataMember]
        public string SaleOrderCode { get; set; }

        [DataMember]
        public string StakeholderCode { get; set; }
    }
}
