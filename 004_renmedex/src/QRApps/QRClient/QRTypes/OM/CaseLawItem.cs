/*
 * Defines the case-law contracts. CaseLawItem holds identity, date, subject and chapter, citation
 * data, SN and AN numbering, status flags and references. CaseLawItemDetail extends it with
 * content, a content URL and an update time. CaseLawUpdateInfo is a separate flat payload that
 * repeats only the numbering, the date and the content, plus a ForceUpdate flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace OMTypes
{
    [Serializable]
    [DataContract]
    public class CaseLawItem
    {
        /// <summary>
        /// Nullable, so an item can travel without an ID, while PID is a non-nullable Int64 and
        /// always carries a value.
        /// </summary>
        [DataMember]
        public Int64? ID { get; set; }
        [DataMember]
        public Int64 PID { get; set; }
        [DataMember]
        public DateTime? Dated { get; set; }
        [DataMember]
        public String Title { get; set; }
        [DataMember]
        public Int16 SubjectID { get; set; }
        [DataMember]
        public Int16 ChapterID { get; set; }
        [DataMember]
        public String Citation { get; set; }
        [DataMember]
        public String Parties { get; set; }
        [DataMember]
        public String CitationKey { get; set; }
        /// <summary>
        /// SNIndex and SNYear are required shorts, and the SN month beside them is optional.
        /// </summary>
        [DataMember]
        public Int16 SNIndex { get; set; }
        [DataMember]
        public Int16 SNYear { get; set; }
        [DataMember]
        public Int16? SNMonth { get; set; }
        /// <summary>
        /// ANI and ANYear are nullable, so the AN numbering may be absent as a whole or in part.
        /// </summary>
        [DataMember]
        public Int16? ANI { get; set; }
        [DataMember]
        public Int16? ANYear { get; set; }
        [DataMember]
        public CaseType CaseType { get; set; }
        [DataMember]
        public Boolean IsValidated { get; set; }
        [DataMember]
        public Boolean IsDeleted { get; set; }
        [DataMember]
        public Boolean IsNotified { get; set; }
        /// <summary>
        /// Null until assigned, and any sequence of ReferenceInfo can be set.
        /// </summary>
        [DataMember]
        public IEnumerable<ReferenceInfo> References { get; set; }
    }

    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class CaseLawItemDetail : CaseLawItem
    {
        [DataMember]
        public string Content { get; set; }
        [DataMember]
        public string ContentURL { get; set; }
        [DataMember]
        public DateTime? UpdateUtc { get; set; }
    }

    /// <summary>
    /// Does not derive from CaseLawItem, so it carries no ID or PID, only the numbering, date,
    /// content and file time.
    /// </summary>
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class CaseLawUpdateInfo
    {
        [DataMember]
        public string Content { get; set; }
        
        [DataMember]
        public Int16 SNIndex { get; set; }
        [DataMember]
        public Int16 SNYear { get; set; }
        [DataMember]
        public Int16? ANI { get; set; }
        [DataMember]
        public Int16? ANYear { get; set; }
        /// <summary>
        /// Non-nullable, unlike Dated below, so every update carries a file time.
        /// </summary>
        [DataMember]
        public DateTime FileTimeUtc { get; set; }
        [DataMember]
        public DateTime? Dated { get; set; }
        [DataMember]
        public Boolean ForceUpdate { get; set; }
    }


}
