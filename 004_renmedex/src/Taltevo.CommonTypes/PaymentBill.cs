/*
 * A payment receipt that groups one or more payment transactions with its amount, discounts,
 * invoice, cancellation and sync details. Several values are derived: the online and challan flags
 * from Payments, success from Status, and the discount totals from AmountInfo, which are cached on
 * first read. Their empty setters let data contract round trips assign them while the incoming
 * value is dropped.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Taltevo.CommonTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class PaymentBill
    {
        public PaymentBill()
        {
            // DataContractSerializer creates instances without running constructors, so after
            // deserialization this value comes from the data or is the enum's default.
            this.TransactionType = TransactionGroup.Subscription;
        }

        public override string ToString()
        {
            // When AmountInfo is null, the amount prints as empty.
            return string.Format("ID:{0} Amount:{1}", this.ReceiptID, this.AmountInfo?.TotalAmount);
        }

        [DataMember]
        public long? ReceiptID { get; set; }

        [DataMember]
        public BranchOffice Branch { get; set; }

        [DataMember]
        public DateTime ReceiptDate { get; set; }

        [DataMember]
        public DateTime StatusUpdate { get; set; }
        
        [DataMember]
        public string CustomerCode { get; set; }
        
        [DataMember]
        public PaymentStatus Status { get; set; }
        
        [DataMember]
        public PaymentAmountInfo AmountInfo { get; set; }
        
        [DataMember]
        public TransactionGroup TransactionType { get; set; }
        
        [DataMember]
        public string Remarks { get; set; }
        
        [DataMember]
        public string Reference { get; set; }
        
        [DataMember]
        public string PaidFor { get; set; }

        [DataMember]
        [Required]
        public IList<PaymentTransaction> Payments { get; set; }
        
        /// <summary>
        /// Caches the discount sum. Once set it is never cleared, so later edits to
        /// AmountInfo.Discounts are not seen.
        /// </summary>
        private decimal? _totalDiscount;
        
        [DataMember]
        public decimal TotalDiscount
        {
            get
            {
                if (this._totalDiscount.HasValue) return this._totalDiscount.Value;
                // A null AmountInfo returns 0 without caching, so the sum is still computed if
                // AmountInfo is set later.
                if (this.AmountInfo == null) return 0m;

                // For discounts of 50 freight and 20 of another type, this yields 70.
                this._totalDiscount = this.AmountInfo.Discounts.Sum(d => d.Amount);
                return this._totalDiscount.Value;
            }
            set
            {
            }
        }

        private decimal? _totalFreightDiscount;
        
        [DataMember]
        public decimal TotalFreightDiscount
        {
            get
            {
                if (this._totalFreightDiscount.HasValue) return this._totalFreightDiscount.Value;
                if (this.AmountInfo == null) return 0m;

                // Only FreightDiscount entries count, so the same 50 and 20 yield 50.
                this._totalFreightDiscount = this.AmountInfo.Discounts.Where(d => d.DiscountType == DiscountType.FreightDiscount).Sum(d => d.Amount);
                return this._totalFreightDiscount.Value;
            }
            set
            {
            }
        }

        [DataMember]
        public decimal TDR { set; get; }
        
        [DataMember]
        public string InvoiceNo { get; set; }
        
        [DataMember]
        public DateTime? InvoiceDate { get; set; }

        [DataMember]
        public string CancelRefNo { get; set; }

        [DataMember]
        public DateTime? CancelRefDate { get; set; }

        [DataMember]
        public bool IsOnline
        {
            // Needs Payments to be set, since Any throws ArgumentNullException on null. It is true
            // if any transaction is online.
            get { return this.Payments.Any(p => p.IsOnline); }
            set { }
        }
        
        [DataMember]
        public bool IsChallanBased
        {
            get { return this.Payments.Any(p => p.Mode == PaymentMode.OnlineChallanBased); }
            set { }
        }
        
        [DataMember]
        public bool CanGenerateInvoice { get; set; }
        
        [DataMember]
        public bool IsLinkedToFA { get; set; }
        
        [DataMember]
        public bool IsFASynced { get; set; }
        
        [DataMember]
        public AddressInfo BillingAddress { get; set; }

        [DataMember]
        public long? CashMemoNo { get; set; }
        
        /// <summary>
        /// Derived from Status; the empty setter drops any incoming value.
        /// </summary>
        [DataMember]
        public bool IsSuccess { get { return this.Status == PaymentStatus.Success; } set { } }

        [DataMember]
        public bool IsSubscriptionDeactivatedReceipt { get; set; }
    }
}
