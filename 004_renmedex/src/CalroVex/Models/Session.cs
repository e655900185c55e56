/*
 * Defines the serializable models used around login, the signed-in session and device
 * registration. LoginInfoModel and RegistrationModel are empty subclasses that only expose their
 * base types under new contract names. AppSessionInfoModel extends the user details with licences,
 * lists and device flags. DeviceVM wraps DeviceInfo with per-device unregister fields, so a
 * DeviceUnregisterModel can carry a user's devices. A data-contract serializer writes only members
 * marked DataMember; the Serializable attribute matters only to serializers that read it.
 */
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalroVex.Models
{
    [Serializable]
    [DataContract]
    public class LoginInfoModel : UserCredential
    {
    }

    [Serializable]
    [DataContract]
    public class AppSession
    {
        [DataMember]
        public string AuthData { get; set; }

        [DataMember]
        public DateTime LoginTimeUTC { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AppSessionInfoModel : AppUserDetail
    {

        /// <summary>
        /// Starts as an empty list when the object is built in code. A data-contract serializer
        /// does not run initializers, so after deserialization this is null if the payload omits
        /// it. The other lists have no initializer and start null either way.
        /// </summary>
        [DataMember]
        public IList<Taltevo.CommonTypes.DataTypes.LicenceInfo> Licences { get; set; } = new List<Taltevo.CommonTypes.DataTypes.LicenceInfo>();

        [DataMember]
        public AppSession Session { get; set; }

        [DataMember]
        public IList<OMInfo> NewOMList { get; set; }

        [DataMember]
        public bool IsDeviceLimitExceeds { get; set; }

        [DataMember]
        public bool IsDeviceRegRequired { get; set; }

        [DataMember]
        public string UserPass { get; set; }

        [DataMember]
        public long PassID { get; set; }

        [DataMember]
        public IList<SubjectInfo> Subjects { get; set; }

        [DataMember]
        public IList<OMInfo> OfflineOMList { get; set; }

        [DataMember]
        public IList<SubjectwiseCount> SubjectwiseCount { get; set; }

        [DataMember]
        public string[] Consumables { get; set; }

        [DataMember]
        public string MellelixLicenceKey { get; set; }

        [DataMember]
        public Taltevo.CommonTypes.DataTypes.LicenceInfo MellelixLicence { get; set; }
    }

    [Serializable]
    [DataContract]
    public class RegistrationModel : Taltevo.CommonTypes.Registration
    {

    }

    [Serializable]
    [DataContract]
    public class DeviceRegistrationModel : DeviceInfo
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only text, and MinLength(10) rejects shorter
        /// text. Both are enforced only where a data-annotations validator runs; {0} is filled with
        /// the member name and {1} with 10.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "{0} is required")]
        [System.ComponentModel.DataAnnotations.MinLength(10, ErrorMessage = "{0} must have atleast {1} chars.")]
        public string UserEmail { get; set; }
    }

    [Serializable]
    [DataContract]
    public class DeviceVM : DeviceInfo
    {
        public DeviceVM()
        {
        }

        /// <summary>
        /// Copies ten DeviceInfo properties one by one, so any DeviceInfo property not listed here
        /// keeps its default. A null devInfo throws NullReferenceException.
        /// </summary>
        public DeviceVM(DeviceInfo devInfo)
        {
            this.UUID = devInfo.UUID;
            this.Manufacturer = devInfo.Manufacturer;
            this.Model = devInfo.Model;
            this.Platform = devInfo.Platform;
            this.Version = devInfo.Version;
            this.UpdatedUTC = devInfo.UpdatedUTC;
            this.Settings = devInfo.Settings;
            this.IsGCMRegistered = devInfo.IsGCMRegistered;
            this.IsActive = devInfo.IsActive;
            this.IsNewDevice = devInfo.IsNewDevice;
        }

        [DataMember]
        public bool IsSelectedForUnregister { get; set; }

        [DataMember]
        public string UnregisterCode { get; set; }
    }

    [Serializable]
    [DataContract]
    public class DeviceUnregisterModel
    {
        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public IEnumerable<DeviceVM> Devices { get; set; }
    }

}
