/*
 * Adds an optional per-bundle rate to the LRA bill details.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace QRTypes
{
    [DataContract]
    public class ShippingInfo : LRAInfo
    {
        [DataMember]
        public decimal? RatePerBundle { get; set; }
    }
}
