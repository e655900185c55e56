/*
 * Serializable coupon template data: a template holds its value settings, amount bounds and
 * application target, plus collections of titles, per-item discounts, article types and dispatch
 * modes it is constrained to. Each per-item entry pairs an item code with its own discount and an
 * enabled flag.
 */
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QRTypes
{
    /// <summary>
    /// Please ensure param combos are checked at service
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.swamypublishers.com")]
    public class CouponTemplateItemMap
    {
        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public decimal Discount { get; set; } // percentage
        [DataMember]
        public bool IsEnabled { get; set; } = true;
    }

    [Serializable]
    [DataContract(Namespace = "http://www.swamypublishers.com")]
    public class CouponTemplateInfo
    {
        [DataMember]
        public long TemplateID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public CouponValueType ValType { get; set; }
        [DataMember]
        public decimal Value { get; set; }
        [DataMember]
        public decimal? LimitToAmount { get; set; }
        [DataMember]
        public decimal? MinAmount { get; set; }
        [DataMember]
        public bool IsInclude { get; set; }
        [DataMember]
        public CouponApplicationType ApplyOn { get; set; }
        [DataMember]
        public bool IsExclusive { get; set; } = true;
        [DataMember]
        public IEnumerable<string> Titles { get; set; } = new List<string>();
        [DataMember]
        public IEnumerable<CouponTemplateItemMap> CouponItemwiseDiscount { get; set; } = new List<CouponTemplateItemMap>();
        [DataMember]
        public IEnumerable<ArticleType> ConstrainedToArticles { get; set; } = new List<ArticleType>();
        [DataMember]
        public IEnumerable<DispatchMode> ConstrainedToDispatchModes { get; set; } = new List<DispatchMode>();
    }
}
