/*
 * Two serializable data-contract records: a stakeholder with its code, name, customer type and
 * address, and a stakeholder's user, who refers to a stakeholder only through a StakeholderCode
 * string, not a StakeholderInfo reference.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [Serializable]
    [DataContract]
    public class StakeholderInfo
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public CustomerType CustType { get; set; }

        [DataMember]
        public AddressInfo Address { get; set; }
    }

    [Serializable]
    [DataContract]
    public class StakeholderUserInfo
    {
        [DataMember]
        public string UserID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string StakeholderCode { get; set; }
    }
}
