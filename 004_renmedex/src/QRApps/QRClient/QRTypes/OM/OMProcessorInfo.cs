/*
 * Locates an OM in source material by its OMNumber, page number, book page number and GI, and
 * renders them as one line.
 */
using Taltevo.CommonTypes;
using System.Runtime.Serialization;

namespace OMTypes
{
    /// <summary>
    /// Represents OM Processor info
    /// </summary>
    public class OMProcessorInfo
    {
        [DataMember]
        public OMNumber OM { get; set; }
        [DataMember]
        public short PageNumber { get; set; }
        [DataMember]
        public int BookPageNumber { get; set; }
        [DataMember]
        public string GI { get; set; }

        public override string ToString()
        {
            // For example, PageNumber 3, BookPageNumber 120 and GI "A" give "<OM>, pg-3, bpg-120,
            // GI-A", where the OM text comes from OMNumber's own formatting.
            return string.Format("{0}, pg-{1}, bpg-{2}, GI-{3}", this.OM, this.PageNumber, this.BookPageNumber, this.GI);
        }
    }
}
