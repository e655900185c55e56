/*
 * Describes what a subscription plan allows, as data contracts: one access record per app feature.
 * Each record gives switches, viewing limits, date windows, optional per-subject overrides and a
 * magazine period. FeatureAccessDetail nests through SubjectFeatureAccess, so a subject's rules
 * use the same shape as the feature's.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class SchemeAccessControl
    {
        [DataMember]
        public string PlanName { get; set; }

        /// <summary>
        /// Each feature has its own record, so OMAccess can, for example, allow downloads while
        /// CLAccess does not.
        /// </summary>
        [DataMember]
        public FeatureAccessDetail OMAccess { get; set; }

        [DataMember]
        public FeatureAccessDetail CLAccess { get; set; }

        [DataMember]
        public FeatureAccessDetail RFAccess { get; set; }

        [DataMember]
        public FeatureAccessDetail MCQAccess { get; set; }

        [DataMember]
        public FeatureAccessDetail RuleAccess { get; set; }

        [DataMember]
        public FeatureAccessDetail ActsAccess { get; set; }

        [DataMember]
        public FeatureAccessDetail CloudbooksAccess { get; set; }

        [DataMember]
        public FeatureAccessDetail Bookmarks { get; set; }

        [DataMember]
        public FeatureAccessDetail DownloadRequest { get; set; }

        [DataMember]
        public FeatureAccessDetail EntitySearch { get; set; }

        [DataMember]
        public FeatureAccessDetail AskTaltevoAccess { get; set; }
    }

    /// <summary>What a plan allows for one feature: on/off, view count, date window, downloads.</summary>
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class FeatureAccessDetail
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public bool AllowSearch { get; set; }

        [DataMember]
        public bool AllowDownload { get; set; }

        [DataMember]
        public bool AllowPrint { get; set; }

        [DataMember]
        public bool AllowPurchase { get; set; }

        [DataMember]
        public bool InPlanAccess { get; set; }

        [DataMember]
        public bool IsRandomTestEnabled { get; set; }

        /// <summary>
        /// Three-state: true, false or not set.
        /// </summary>
        [DataMember]
        public bool? LimitAccessToSubscription { get; set; }

        /// <summary>Times an item may be viewed; null for no limit.</summary>
        [DataMember]
        public int? Times { get; set; }

        /// <summary>Content dated within the last Days days only; null for no limit.</summary>
        [DataMember]
        public int? Days { get; set; }

        /// <summary>Content dated at least EDays days ago only.</summary>
        [DataMember]
        public int? EDays { get; set; }

        /// <summary>
        /// Per-subject overrides keyed by subject ID. Each is a full FeatureAccessDetail that can
        /// list subjects in turn.
        /// </summary>
        [DataMember]
        public IList<SubjectFeatureAccess> Subjects { get; set; }

        /// <summary>
        /// Optional; when present, it gives the dates of magazine access.
        /// </summary>
        [DataMember]
        public MagSubscription MagSubscription { get; set; }
    }

    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class SubjectFeatureAccess
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public FeatureAccessDetail Access { get; set; }
    }

    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class MagSubscription
    {
        /// <summary>
        /// Non-nullable, so a date missing from the payload deserializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// A feature's name and description, with no access rules attached.
    /// </summary>
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class AppFeature
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
