/*
 * Holds the bill and freight details of an LRA: branch, bill number and date, transporter, route,
 * bundle count, actual and charged weight and freight, postage, bank and net amounts, the shipping
 * address, and how the related documents were sent and tracked. The amount fields are plain
 * values, and this class does no arithmetic between them. IsCourier is the only derived member and
 * reads DocumentDispatchedMode.
 */
using Taltevo.CommonTypes;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace QRTypes
{
    [Serializable]
    [DataContract]
    public class LRAInfo
    {
        [DataMember]
        public long? LRAID { get; set; }

        [DataMember]
        public BranchOffice Branch { get; set; }

        [DataMember]
        [Display(Name = "Bill No.")]
        public string BillNumber { get; set; }

        [DataMember]
        [Display(Name = "Date")]
        public DateTime BillDate { get; set; }

        [DataMember]
        public string Transporter { get; set; }

        [DataMember]
        [Display(Name = "Source")]
        public string SourcePlace { get; set; }

        [DataMember]
        [Display(Name = "Destination")]
        public string DestinationPlace { get; set; }

        /// <summary>
        /// It starts at 1 when built with new, and a byte limits the count to 0 through 255. The
        /// data contract serializer creates instances without running initializers, so if this
        /// member is missing from incoming data it stays 0.
        /// </summary>
        [DataMember]
        [Display(Name = "Bundles")]
        public byte TotalBundles { get; set; } = 1;

        [DataMember]
        [Display(Name = "Actual Wt. (in gms)")]
        public decimal ActualWeight { get; set; }
        
        [DataMember]
        [Display(Name = "Wt. Charged (in gms)")]
        public decimal WeightCharged { get; set; }

        [DataMember]
        [Display(Name = "Actual Freight")]
        public decimal ActualFreight { get; set; }
        
        [DataMember]
        [Display(Name = "Freight Charged")]
        public decimal FreightCharged { get; set; }

        [DataMember]
        [Display(Name = "Calculate Tax")]
        public bool IncludeImplicitTax { get; set; }

        [DataMember]
        [Display(Name = "Postage")]
        public decimal Postage { get; set; }

        [DataMember]
        [Display(Name = "Bank Amount")]
        public decimal BankAmount { get; set; }

        [DataMember]
        [Display(Name = "Net Amount")]
        public decimal NetAmount { get; set; }

        [DataMember]
        [Display(Name = "Is Journal Required")]
        public bool IsJournalRequired { get; set; }

        [DataMember]
        [Display(Name = "To Be Paid")]
        public bool ToBePaid { get; set; }

        /// <summary>
        /// It defaults to 150 on construction. The same rule as for TotalBundles applies on
        /// deserialization: if the member is absent, the value is 0 rather than 150.
        /// </summary>
        [DataMember]
        public decimal PackingAndForwardingPerBundle { get; set; } = 150;

        [DataMember]
        [Required]
        public AddressInfo ShippingAddress { get; set; }

        /// <summary>
        /// This is query/transaction set-up value. If Document Dispatch Mode is Null then that means no postal request is placed.
        /// But if postal request is placed with LRA then this should NOT be null, or will have value.
        /// </summary>
        [DataMember]
        public DispatchMode? DocumentDispatchedMode { get; set; }

        /// <summary>
        /// It is not serialized. It is true only when DocumentDispatchedMode is set and equals
        /// Courier, so null gives false.
        /// </summary>
        public bool IsCourier
            => DocumentDispatchedMode.HasValue && DocumentDispatchedMode == DispatchMode.Courier;

        [DataMember]
        public string CourierProvider { get; set; }

        [DataMember]
        public string DocumentTrackingID { get; set; }
    }
}
