/*
 * A serializable bank entry with a short ID, a name and free-text account details, sent as a data
 * contract.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class Bank
    {
        [DataMember]
        public short ID { get; set; }
        
        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public string AccountDetails { get; set; }        
    }
}
