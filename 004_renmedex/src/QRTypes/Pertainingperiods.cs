/*
 * Splits years into three periods stored as a short, and the Description attributes give the text
 * of each year range.
 */
using System.ComponentModel;
using System.Runtime.Serialization;


namespace QRTypes
{
    [DataContract]
    public enum Pertainingperiods : short
    {
        [EnumMember]
        [Description("Prior to 2006")]
        Priorto2006 = 1,
        [EnumMember]
        [Description("2006-2015")]
        From2006to2015 = 2,
        [EnumMember]
        [Description("2016-Current")]
        From2016toCurrentYear = 3
    }
}
