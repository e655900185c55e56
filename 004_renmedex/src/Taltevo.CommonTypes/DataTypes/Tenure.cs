/*
 * One subscription period, given as a duration and a unit, with a list of purchase info that each
 * name a platform. IsEnabled lacks DataMember, so contract serialization does not carry it.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Taltevo.CommonTypes.DataTypes;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class Tenure
    {
        [DataMember]
        public short Duration { get; set; }

        [DataMember]
        public string Unit { get; set; }
        
        [DataMember]
        public IList<IAPInfo> Info { get; set; }
        public bool IsEnabled { get; set; }
    }
}
