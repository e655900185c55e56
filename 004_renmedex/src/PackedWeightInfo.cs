/*
 * Records the packed bundle count and weight in grams for one dispatch mode and optional article
 * type, next to the calculated figures, plus whether a gap between them was approved.
 */
using System;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace QRTypes
{
    [Serializable]
    [DataContract]
    public class PackedWeightInfo
    {
        [DataMember]
        public Int64 SummaryID { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "Dispatch Mode")]
        public DispatchMode Dispatch { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "Article")]
        public Nullable<ArticleType> Article { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "Bundles")]
        public Int16 TotalBundles { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "Total Weight (in gms)")]
        public decimal TotalWeight { get; set; }

        /// <summary>
        /// These are the calculated counterparts of TotalBundles and TotalWeight. This class only
        /// keeps both pairs side by side and does not compare them.
        /// </summary>
        [DataMember]
        public short TotalCalculatedBundles { get; set; }

        [DataMember]
        public decimal TotalCalculatedWeight { get; set; }

        /// <summary>
        /// If the difference between estimated amount and actual amount is manually confirmed from merchant / dispatchpartner
        /// </summary>
        [DataMember]
        public bool IsDifferenceApproved { get; set; }
    }
}
