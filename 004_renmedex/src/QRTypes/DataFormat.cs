/*
 * Names the formats a text body can be held in, stored as a byte. Zero, the value of an unset
 * field, names no format.
 */
using OMTypes;
using Taltevo.CommonTypes;
using Types;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace QRTypes
{
    [DataContract]
    public enum DataFormat : byte
    {
        [EnumMember]
        PlainText = 1,
        [EnumMember]
        Html = 2,
        [EnumMember]
        Docx = 3,
        [EnumMember]
        PDF = 4,
        [EnumMember]
        RTF = 5
    }
}
