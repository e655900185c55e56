/*
 * Pairs an item text with its expected dispatch date, serialized as a data contract in the default
 * contract namespace.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;


namespace Taltevo.CommonTypes
{
    [Serializable]
    [DataContract]
    public class OOSItem
    {
        [DataMember]
        [Display(Name = "Item")]
        public String Item { get; set; }
        [DataMember]
        [Display(Name = "Expected Dispatch Date")]
        public DateTime DispatchDate { get; set; }
    }
}
