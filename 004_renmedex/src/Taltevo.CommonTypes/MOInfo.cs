/*
 * Describes one MO payment record for display and transfer: the customer, order and invoice
 * details, MO number, date and amount, and remitter information. The Display attributes give each
 * column its heading, and their Order values set the column sequence rather than the declaration
 * order.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    [Serializable]
    public class MOInfo
    {
        [DataMember]
        [Display(Name = "ID", Order = 2)]
        public long? PaymentID { get; set; }
        [DataMember]
        [Display(Name = "C.Code", Order = 3)]
        public string CustomerCode { get; set; }
        [DataMember]
        [Display(Name = "C.Name", Order = 4)]
        public string CustomerName { get; set; }
        [DataMember]
        [Display(Name = "Pincode", Order = 5)]
        public string Pincode { get; set; }
        [DataMember]
        [Display(Name = "Order Date", Order = 6)]
        [DisplayFormat(DataFormatString = "dd-MMM-yyyy")]
        public DateTime? OrderDate { get; set; }
        [DataMember]
        [Display(Name = "Invoice #", Order = 7)]
        public string InvoiceNo { get; set; }
        /// <summary>
        /// Shown under the "File No." heading, whatever the property name says.
        /// </summary>
        [DataMember]
        [Display(Name = "File No.", Order = 10)]
        public string CorrelationKey { get; set; }
        [DataMember]
        [Display(Name = "PO Name", Order = 14)]
        public string POName { get; set; }
        [DataMember]
        [Display(Name = "Audit Name", Order = 18)]
        public string AuditName { get; set; }
        [DataMember]
        [Display(Name = "MO Number", Order = 22)]
        public string MONumber { get; set; }
        [DataMember]
        [Display(Name = "MO Date", Order = 26)]
        [DisplayFormat(DataFormatString = "dd-MMM-yyyy")]
        public DateTime? MODate { get; set; }
        /// <summary>
        /// Nullable, so a missing amount stays null rather than zero.
        /// </summary>
        [DataMember]
        [Display(Name = "Amount", Order = 30)]
        public decimal? MOAmount { get; set; }
        [DataMember]
        [Display(Name = "Remitter Info", Order = 34)]
        public string RemitterDetail { get; set; }
        /// <summary>
        /// Shown under the "POJ" heading as the last column, with Order 38.
        /// </summary>
        [DataMember]
        [Display(Name = "POJ", Order = 38)]
        public string POJ { get; set; }
    }
}
