/*
 * A serializable record of one access to a named app feature, giving who accessed it, when in UTC,
 * and the content involved.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [Serializable]
    [DataContract]
    public class AppFeatrureAccessRequest
    {
        [DataMember]
        public string FeatureName { get; set; }
        [DataMember]
        public DateTime AccessUtc { get; set; }
        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public string FeatureContent { get; set; }
    }
}
