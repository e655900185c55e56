/*
 * Defines the announcement contracts, all in the same XML namespace. AnnouncementInfo is the
 * summary row, and AnnouncementDetailInfo adds the body and a content URL. AnnouncementUpdateInfo
 * carries an announcement's new content, year and timestamps.
 */
using Taltevo.CommonTypes;
using System;
using System.Runtime.Serialization;

namespace OMTypes
{
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class AnnouncementInfo
    {
        [DataMember]
        public long ID { get; set; }
		[DataMember]
		public long PID { get; set; }
		[DataMember]
		public String Title { get; set; }
		[DataMember]
		public DateTime Date { get; set; }
		[DataMember]
		public String Source { get; set; }

		[DataMember]
		public DateTime UpdatedUtc { get; set; }
		[DataMember]
		public Int64 UpdatedFileTimeUtc { get; set; }
		[DataMember]
		public bool IsValidated { get; set; }
		[DataMember]
		public bool IsSynchronized { get; set; }
    }

    /// <summary>
    /// Inherits every AnnouncementInfo member, so a detail serializes the summary fields followed
    /// by Content and ContentURL.
    /// </summary>
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class AnnouncementDetailInfo : AnnouncementInfo
    {
        [DataMember]
        public string Content { get; set; }
        [DataMember]
        public string ContentURL { get; set; }
    }

    /// <summary>
    /// Stands alone rather than deriving from AnnouncementInfo, and it keys the update by ID and
    /// Year.
    /// </summary>
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class AnnouncementUpdateInfo
    {
        [DataMember]
        public long ID { get; set; }
        [DataMember]
        public short Year { get; set; }
        [DataMember]
        public string Content { get; set; }
        /// <summary>
        /// Nullable, so an update can leave the date unset, whereas FileTimeUtc always carries a
        /// value.
        /// </summary>
        [DataMember]
        public DateTime? Date { get; set; }
        [DataMember]
        public DateTime FileTimeUtc { get; set; }
        [DataMember]
        public bool ForceUpdate { get; set; }
    }
}
