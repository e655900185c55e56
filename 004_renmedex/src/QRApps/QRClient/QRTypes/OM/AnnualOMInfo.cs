/*
 * Carries one OM entry: serial number, OMNumber, subject, GI, text references, page number and
 * content text, as a data contract in the shared namespace.
 */
using Taltevo.CommonTypes;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace OMTypes
{
    /// <summary>
    /// Represents OM info
    /// </summary>
    [DataContract(Namespace = "https://www.bookhouse.example")]
    public class AnnualOMInfo
    {
        [DataMember]
        public short SRNO { get; set; }
        [DataMember]
        public OMNumber OM { get; set; }
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string GI { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so any sequence can be assigned; it is null until set.
        /// </summary>
        [DataMember]
        public IEnumerable<OMTextReferenceInfo> References { get; set; }
        [DataMember]
        public int PageNumber { get; set; }
        [DataMember]
        public string ContentText { get; set; }
    }
}
