/*
 * Links an app UID, a licence key and a device UUID for a product registration.
 */
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract]
    public class ProductRegistrationInfo
    {
        [DataMember]
        public string AppUID { get; set; }

        [DataMember]
        public string LicenceKey { get; set; }
        [DataMember]
        public string DeviceUUID { get; set; }
    }
}
