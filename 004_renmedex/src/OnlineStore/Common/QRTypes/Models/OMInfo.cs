/*
 * Data contracts for OMInfo, RuleInfo and GIDInfo. All three share one explicit DataContract
 * namespace, so the serialized XML element names depend on it, and peers must use the same
 * namespace to read these types. OMInfo carries an OMNumber, its content or content URL,
 * short-typed index and year fields, status flags, and collections of OMReference and
 * ArtifactInfo. RuleInfo holds a rule's number, key, version and content, and lists GIDInfo
 * entries. Each GIDInfo links a title and GI to an OMKey.
 */
using OMTypes;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    /// <summary>
    /// Changing this Namespace value changes the wire contract for every member below.
    /// </summary>
    [DataContract(Namespace = "https://www.swamypublishers.com")]
    public class OMInfo
    {
        #region Properties

        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public long PID { get; set; }

        [DataMember]
        public OMNumber OM { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string GI { get; set; }

        [DataMember]
        public string ContentURL { get; set; }

        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// These ids and year/month parts are short?, so each must fit in -32768 to 32767, and null
        /// leaves the value unset.
        /// </summary>
        [DataMember]
        public short? SubjectID { get; set; }

        [DataMember]
        public short? ChapterID { get; set; }

        [DataMember]
        public short? OMI { get; set; }

        [DataMember]
        public short? SNI { get; set; }

        [DataMember]
        public short? SNYear { get; set; }

        [DataMember]
        public short? SNMonth { get; set; }

        [DataMember]
        public short? ANI { get; set; }

        [DataMember]
        public short? ANYear { get; set; }

        [DataMember]
        public bool IsSynchronized { get; set; }

        [DataMember]
        public bool IsValidated { get; set; }

        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public bool IsNotified { get; set; }

        [DataMember]
        public string GSRKey { get; set; }

        /// <summary>
        /// The update time is held twice: as a nullable DateTime and as a nullable long. This class
        /// never keeps the two in step.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedUTC { get; set; }

        [DataMember]
        public long? UpdatedFileTimeUTC { get; set; }

        /// <summary>
        /// These are typed as IEnumerable, so what a caller receives depends on the serializer or
        /// query that filled them. A caller may need to materialize them before enumerating more
        /// than once.
        /// </summary>
        [DataMember]
        public IEnumerable<OMReference> References { get; set; }

        [DataMember]
        public IEnumerable<ArtifactInfo> Artifacts { get; set; }

        [DataMember]
        public bool HasDownload { get; set; }

        #endregion Properties
    }

    [DataContract(Namespace = "https://www.swamypublishers.com")]
    public class RuleInfo
    {
        #region Properties

        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public long PID { get; set; }

        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// The property initializer makes each new RuleInfo start as RuleType.Rule, and it keeps
        /// that value unless it is assigned or serialized with a different one.
        /// </summary>
        [DataMember]
        public RuleType RuleType { get; set; } = RuleType.Rule;

        [DataMember]
        public string RuleNo { get; set; }

        [DataMember]
        public string RuleKey { get; set; }

        /// <summary>
        /// Non-nullable short, so every rule carries a version, 0 when unset.
        /// </summary>
        [DataMember]
        public short Version { get; set; }

        [DataMember]
        public string ContentURL { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public short? SubjectID { get; set; }

        [DataMember]
        public bool IsSynchronized { get; set; }

        [DataMember]
        public bool IsValidated { get; set; }

        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public DateTime? UpdatedUTC { get; set; }

        [DataMember]
        public DateTime? CreatedUTC { get; set; }

        [DataMember]
        public long? UpdatedFileTimeUTC { get; set; }

        /// <summary>
        /// A string, so ordering by it is textual, and "10" sorts before "9" unless the values are
        /// padded.
        /// </summary>
        [DataMember]
        public string Sort { get; set; }

        [DataMember]
        public bool IsSysGenerated { get; set; }

        [DataMember]
        public string SubTitle { get; set; }

        /// <summary>
        /// IList, unlike OMInfo's IEnumerable members, so the entries can be indexed and added to
        /// in place.
        /// </summary>
        [DataMember]
        public IList<GIDInfo> GIDList { get; set; }

        #endregion Properties
    }

    [DataContract(Namespace = "https://www.swamypublishers.com")]
    public class GIDInfo
    {
        #region Properties

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string GI { get; set; }

        [DataMember]
        public string OMKey { get; set; }

        [DataMember]
        public bool IsGSR { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value serializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime DatedUTC { get; set; }

        #endregion Properties
    }
}
