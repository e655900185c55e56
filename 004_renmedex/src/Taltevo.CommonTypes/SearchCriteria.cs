/*
 * Holds the search filters each content kind sends to the backend, all built on
 * KeywordSearchCriteria. It also holds small contracts for CGHS hospital listings, named short-ID
 * items and app configuration. Every optional filter is a nullable value or a string, so one left
 * unset is sent as null.
 */
using System;
using System.Runtime.Serialization;
using OMTypes;

namespace Taltevo.CommonTypes
{
    [DataContract]
    [Serializable]
    public class OMSearchCriteria : KeywordSearchCriteria
    {
        /// <summary>
        /// A subject can be given by ID, by name or both; the two fields are independent and
        /// nothing ties them together.
        /// </summary>
        [DataMember]
        public long? SubjectID { get; set; }

        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// Three-state: null means no value was given.
        /// </summary>
        [DataMember]
        public bool? IsGSR { get; set; }

        /// <summary>
        /// A short, which holds years up to 32767.
        /// </summary>
        [DataMember]
        public short? Year { get; set; }
    }

    [DataContract]
    [Serializable]
    public class CaseLawSearchCriteria : KeywordSearchCriteria
    {
        [DataMember]
        public long? SubjectID { get; set; }

        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// Optional PID filter, left null when not used.
        /// </summary>
        [DataMember]
        public long? PID { get; set; }
    }

    [DataContract]
    [Serializable]
    public class ForumSearchCriteria : KeywordSearchCriteria
    {
        [DataMember]
        public long? SubjectID { get; set; }

        [DataMember]
        public string Subject { get; set; }
    }

    [DataContract]
    [Serializable]
    public class RuleSearchCriteria : KeywordSearchCriteria
    {
        [DataMember]
        public long? SubjectID { get; set; }

        /// <summary>The rule type's description (R, S, F, ...).</summary>
        [DataMember]
        public string RuleType { get; set; }

        [DataMember]
        public string SearchText { get; set; }
    }

    [DataContract]
    [Serializable]
    public class EBookSearchCriteria : KeywordSearchCriteria
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Edition { get; set; }

        [DataMember]
        public BookCategory? Category { get; set; }

        /// <summary>
        /// Null means no value was given for whether the book is free.
        /// </summary>
        [DataMember]
        public bool? IsFree { get; set; }

        [DataMember]
        public string UserEmail { get; set; }
    }

    [DataContract]
    [Serializable]
    public class CGHSSearchCriteria : KeywordSearchCriteria
    {
        /// <summary>
        /// Nullable like CGHSLocation.CGHSLocationID, so a search can leave the location unset.
        /// </summary>
        [DataMember]
        public long? CGHSLocationID { get; set; }
    }

    [DataContract]
    [Serializable]
    public class CGHSLocation
    {
        [DataMember]
        public long? CGHSLocationID { get; set; }

        [DataMember]
        public string LocationName { get; set; }

        [DataMember]
        public int TotalHospitals { get; set; }
    }

    [DataContract]
    [Serializable]
    public class CGHSInfo
    {
        [DataMember]
        public long ID { get; set; }

        /// <summary>
        /// Non-nullable here, unlike the location id on CGHSLocation and CGHSSearchCriteria.
        /// </summary>
        [DataMember]
        public long CGHSLocationID { get; set; }

        [DataMember]
        public string Hospital { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string Specialities { get; set; }

        [DataMember]
        public string Procedures { get; set; }

        [DataMember]
        public string Url { get; set; }
    }

    /// <summary>A named item with a short id, such as an MCQ chapter.</summary>
    [DataContract]
    [Serializable]
    public class Info
    {
        [DataMember]
        public short ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Returns Name, so the item shows by name wherever it is turned into text, such as in a
        /// list. A null Name gives null.
        /// </summary>
        public override string ToString() => Name;
    }

    /// <summary>Settings the backend hands to the app.</summary>
    [DataContract]
    [Serializable]
    public class ConfigurationInfo
    {
        [DataMember]
        public string HPValidationText { get; set; }

        [DataMember]
        public string SupportEmail { get; set; }

        [DataMember]
        public string SupportPhone { get; set; }

        [DataMember]
        public bool DisplayMarquee { get; set; }

        /// <summary>
        /// DisplayMarquee and MarqueeText are sent as separate fields, and the text is passed even
        /// when the flag is false.
        /// </summary>
        [DataMember]
        public string MarqueeText { get; set; }
    }
}
