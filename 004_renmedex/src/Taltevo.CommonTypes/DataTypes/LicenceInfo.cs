/*
 * Holds one app licence: its key, enabled flag, devices and device limit, expiry, type, parent
 * licence and access control, sent as a data contract. MobileAccessControl has no DataMember, so
 * contract serialization does not carry it. IsActive derives the licence's status from Expiry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract]
    public class LicenceInfo
    {
        [DataMember]
        public string AppID { get; set; }

        [DataMember]
        public string LicenceKey { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Two device lists exist side by side: one of plain strings and one of DeviceInfo entries.
        /// </summary>
        [DataMember]
        public IList<string> Devices { get; set; }
        [DataMember]
        public IList<DeviceInfo> DeviceInfoList { get; set; }

        [DataMember]
        public DateTime CreatedUtc { get; set; }

        [DataMember]
        public DateTime? Expiry { get; set; }
        
        [DataMember]
        public int DeviceLimit { get; set; }
        
        [DataMember]
        public short LicenceType { get; set; }
        
        [DataMember]
        public string InfoJson { get; set; }
        
        [DataMember]
        public SchemeAccessControl AccessControl { get; set; }

        [DataMember]
        public string ParentLicenceKey { get; set; }

        [DataMember]
        public short? ParentLicenceType { get; set; }

        [DataMember]
        public short? MobileAppSchemeID { get; set; }
        public SchemeAccessControl MobileAccessControl
        {
            get;
            set;
        }

        public bool IsActive
        {
            get
            {
                // A null Expiry means the licence has no end. Otherwise it stays active until
                // UtcNow passes Expiry, so Expiry must be in UTC.
                return this.Expiry == null || DateTime.UtcNow < this.Expiry;
            }
        }
    }
}
