/*
 * Pairs a platform with its purchase access string for data contract transfer. InAppProduct and
 * LocalizedPrice lack DataMember, so they stay local.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class IAPInfo
    {
        [DataMember]
        public string Platform { get; set; }
        [DataMember]
        public string IAPAccess { get; set; }
        public object InAppProduct { get; set; }

        public string LocalizedPrice { get; set; }
    }
}
