/*
 * Defines the secure e-book contracts. A serializable header describes the book and its build, SEB
 * pairs that header with the document bytes in memory, and EBookCreateInfo holds what is needed to
 * create an e-book from an item.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    /// <summary>The header of a secure e-book (SEB) container.</summary>
    [DataContract]
    [Serializable]
    public class SEBHeader
    {
        [DataMember]
        public string Format { get; set; }

        [DataMember]
        public string Publisher { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string BuildNumber { get; set; }

        [DataMember]
        public string CopyrightUrl { get; set; }

        [DataMember]
        public long EBookID { get; set; }

        [DataMember]
        public string PassPhrase { get; set; }

        /// <summary>
        /// Set to "1.0" on construction. DataContractSerializer skips constructors and
        /// initializers, so a payload without Version leaves it null.
        /// </summary>
        [DataMember]
        public string Version { get; set; } = "1.0";
    }

    /// <summary>A decoded secure e-book: its header and the document it carries.</summary>
    public class SEB
    {
        public SEBHeader Header { get; set; }

        /// <summary>
        /// The raw document bytes. SEB has no data-contract attributes, so they are not serialized
        /// with it here.
        /// </summary>
        public byte[] ContentBytes { get; set; }

        /// <summary>
        /// SEB holds a pass phrase of its own, separate from Header.PassPhrase; nothing here keeps
        /// the two in step.
        /// </summary>
        public string PassPhrase { get; set; }
    }

    [DataContract]
    [Serializable]
    public class EBookCreateInfo
    {
        [DataMember]
        public string ItemCode { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public SEBHeader Header { get; set; }
    }
}
