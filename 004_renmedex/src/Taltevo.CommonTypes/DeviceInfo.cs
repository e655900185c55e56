/*
 * Describes one device running the app as a data contract: its identity, hardware and OS, app
 * version, settings and registration flags. It is sent with sign-in, registration and password
 * requests.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [Serializable]
    [DataContract]
    public class DeviceInfo
    {
        /// <summary>
        /// AppAuthInfo, AppDownloadRequest and ConsumablePurchaseData also carry a UUID field.
        /// </summary>
        [DataMember]
        public string UUID { get; set; }

        [DataMember]
        public string Manufacturer { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember]
        public string AppVersion { get; set; }

        [DataMember]
        public string Platform { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public DateTime UpdatedUTC { get; set; }

        /// <summary>
        /// Settings travel as a single string rather than a structured type.
        /// </summary>
        [DataMember]
        public string Settings { get; set; }

        [DataMember]
        public bool IsGCMRegistered { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public bool IsNewDevice { get; set; }
    }
}
