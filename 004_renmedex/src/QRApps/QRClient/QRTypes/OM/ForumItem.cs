/*
 * Defines the forum contracts. ForumItem holds a query with its party, title, subject and chapter,
 * Index, Year and optional AN numbering, and SN month. It also has publication and status flags,
 * an update time and reference keys. ForumItemDetail adds content and a content URL.
 * ForumItemUpdateInfo repeats the numbering, date and publication flag alongside new content.
 */
using System;
using Taltevo.CommonTypes;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace OMTypes
{
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class ForumItem
    {
        [DataMember]
        public Int64 ID { get; set; }
        [DataMember]
        public Int64 PID { get; set; }
        /// <summary>
        /// Nullable, unlike UpdatedUTC further down, which always holds a value.
        /// </summary>
        [DataMember]
        public DateTime? Dated { get; set; }
        [DataMember]
        public string Query { get; set; }
        [DataMember]
        public Boolean IsPublished { get; set; }
        [DataMember]
        public String Party { get; set; }
        [DataMember]
        public String Title { get; set; }
        [DataMember]
        public Int16 SubjectID { get; set; }
        [DataMember]
        public Int16 ChapterID { get; set; }
        [DataMember]
        public Int16 Index { get; set; }
        [DataMember]
        public Int16 Year { get; set; }
        /// <summary>
        /// ANI, ANYear and SNMonth are nullable shorts, so any of them may be absent while Index
        /// and Year are always present.
        /// </summary>
        [DataMember]
        public Int16? ANI { get; set; }
        [DataMember]
        public Int16? ANYear { get; set; }
        [DataMember]
        public Int16? SNMonth { get; set; }
        [DataMember]
        public DateTime UpdatedUTC { get; set; }
        [DataMember]
        public Boolean IsValidated { get; set; }
        [DataMember]
        public Boolean IsDeleted { get; set; }
        [DataMember]
        public Boolean IsNotified { get; set; }
        /// <summary>
        /// Uses the same ReferenceInfo element type as CaseLawItem.References, under a different
        /// member name.
        /// </summary>
        [DataMember]
        public IEnumerable<ReferenceInfo> ReferenceKeys { get; set; }
    }

    /// <summary>
    /// Inherits every ForumItem member and adds the body text and its URL.
    /// </summary>
    public class ForumItemDetail : ForumItem
    {
        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public string ContentURL { get; set; }
    }

    /// <summary>
    /// Does not derive from ForumItem and carries no ID, only the numbering, the date, IsPublished
    /// and the content.
    /// </summary>
    public class ForumItemUpdateInfo
    {
        [DataMember]
        public string Content { get; set; }
        [DataMember]
        public Int16 Index { get; set; }
        [DataMember]
        public Int16 Year { get; set; }
        [DataMember]
        public Int16? ANI { get; set; }
        [DataMember]
        public Int16? ANYear { get; set; }
        [DataMember]
        public Int16? SNMonth { get; set; }
        [DataMember]
        public bool IsPublished { get; set; }
        [DataMember]
        public DateTime FileTimeUtc { get; set; }
        [DataMember]
        public DateTime? Dated { get; set; }
        [DataMember]
        public Boolean ForceUpdate { get; set; }
    }
}
