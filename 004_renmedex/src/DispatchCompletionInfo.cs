/*
 * Carries the outcome of completing a dispatch for a source transaction: its code, stakeholder,
 * packed weights, per-bundle dispatch lines, optional LRA details, invoice and GIN numbers and the
 * resulting status. Members marked Required and Display carry validation and label metadata for
 * whatever code applies the annotations. The DataMember marks decide what the data contract
 * serializer sends. IsLRA is not stored but worked out from Dispatches.
 */
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace QRTypes
{
    [Serializable]
    [DataContract]
    public class DispatchCompletionInfo
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Required]
        public TransactionMasterType SourceType { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Code")]
        public string SourceCode { get; set; }

        [DataMember]
        public StakeholderInfo StkInfo { get; set; }

        [DataMember]
        public IList<PackedWeightInfo> PackedInfos { get; set; }

        [DataMember]
        public LRAInfo LRA { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "Invoice No.")]
        public string InvoiceNo { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "GIN No.")]
        public string GINNo { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Display(Name = "Status")]
        public OrderStatus2 Status { get; set; }

        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public string Barcode { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "Order Amount")]
        public decimal OrderTotalAmount { get; set; }

        //Only for shipping card, so AP at Ship & SR At Ship orders can be processed earlier.
        [DataMember]
        [System.ComponentModel.DataAnnotations.Display(Name = "Order Amount")]
        public decimal OrderTotalAmountWOPostage { get; set; }

        //For Batch of few selected orders
        public List<String> OrderCodes { get; set; }

        //Used in case of ASNING process to update tender entry after packing slip is delivered
        public BarcodeUpdate BarcodeUpdateDet { get; set; }

        /// <summary>
        /// It is declared as IEnumerable, so IsLRA enumerates it again on every read, and a lazily
        /// built sequence would be run again each time.
        /// </summary>
        [DataMember]
        public IEnumerable<SaleOrderDispatchInfo> Dispatches { get; set; }

        /// <summary>
        /// It is not a data member, so the receiving side recomputes it from Dispatches. It is true
        /// when at least one dispatch goes by Lorry or Rail, and null or empty Dispatches give
        /// false. For example, Courier plus Rail lines give true, and Courier lines alone give
        /// false.
        /// </summary>
        public bool IsLRA
        {
            get
            {
                return Dispatches == null ? false : Dispatches.Any(d =>
                  d.Dispatch == DispatchMode.Lorry || d.Dispatch == DispatchMode.Rail);
            }
        }
    }

}
