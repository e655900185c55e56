/*
 * Serializable sales summary shapes: an abstract summary holds a list of per-article-group
 * summaries plus a forms flag, bundle counts per dispatch mode, amount details and a
 * payment-needed flag. Each group summary carries bundle counts, expected weights, freight
 * discount figures, a dispatch mode, a list of dispatch records and its own amount details.
 */
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QRTypes
{
    [Serializable]
    [DataContract(Namespace = "http://www.swamypublishers.com")]
    public class SaleOrderSummaryForArticleGroup
    {
        /// <summary>
        /// Gives new instances an empty dispatch list so callers can add to it at once.
        /// </summary>
        public SaleOrderSummaryForArticleGroup()
        {
            Dispatches = new List<SaleOrderDispatchInfo>();
        }
        [DataMember]
        public long? ID { get; set; }
        [DataMember]
        public ArticleType? Article { get; set; }
        [DataMember]
        public DepartmentType? StockDept { get; set; }
        [DataMember]
        public int TotalBundleCount { get; set; }
        [DataMember]
        public decimal TotalExpectedWeight { get; set; }
        [DataMember]
        public decimal TotalExpectedPackingWeight { get; set; }
        [DataMember]
        public decimal FreightDiscountPercentage { get; set; }
        [DataMember]
        public decimal FreightDiscountAmount { get; set; }
        [DataMember]
        public DispatchMode? Dispatch { get; set; }
        [DataMember]
        public List<SaleOrderDispatchInfo> Dispatches { get; set; }
        [DataMember]
        public PaymentAmountInfo AmountInfo { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "http://www.swamypublishers.com")]
    public abstract class SalesSummaryBase
    {
        public SalesSummaryBase()
        {
            OrderSummaryForArticleGroups = new List<SaleOrderSummaryForArticleGroup>();
        }

        [DataMember]
        public IList<SaleOrderSummaryForArticleGroup> OrderSummaryForArticleGroups { get; set; }
        [DataMember]
        public bool HasForms { get; set; }
        /// <summary>
        /// Not initialized by the constructor, unlike the group list, so it stays null until
        /// assigned.
        /// </summary>
        [DataMember]
        public IDictionary<DispatchMode, int> Bundles { get; set; }
        [DataMember]
        public PaymentAmountInfo AmountInfo { get; set; }
        [DataMember]
        public bool IsPaymentNeeded { get; set; }
    }
}
