/*
 * A serializable designation entry pairing a short ID with a name.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class DesignationType
    {
        [DataMember]
        public short ID { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
