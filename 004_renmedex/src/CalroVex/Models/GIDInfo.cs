/*
 * Plain data contract whose five properties are serialized exactly as set; nothing validates or
 * normalizes them, so DatedUTC keeps whatever DateTime Kind the caller assigns.
 */
using System;
using System.Runtime.Serialization;

namespace CalroVex.Models
{
    [DataContract(Namespace="https://www.swamypublishers.com")]
    public class GIDInfo
    {
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string GI { get; set; }

        [DataMember]
        public DateTime DatedUTC { get; set; }

        [DataMember]
        public string OMKey { get; set; }

        [DataMember]
        public bool IsGSR { get; set; }
    }
}
