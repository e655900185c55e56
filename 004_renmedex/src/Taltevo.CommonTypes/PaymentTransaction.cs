/*
 * One payment transaction within a receipt. It adds receipt links, online gateway fields, challan,
 * voucher and MO details to the inherited base payment fields. Its flags are computed from the
 * inherited Mode, Status and DepositBankID and from VoucherCode, so they change as those values
 * are set.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class PaymentTransaction : PaymentBaseInfo
    {
        [DataMember]
        public long? PaymentID { get; set; }

        [DataMember]
        public string BankAddress { get; set; }
        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public bool IsOnline
        {
            get
            {
                // Four modes count as online, the challan-based one included, so IsChallanBased
                // implies IsOnline.
                return this.Mode == PaymentMode.Online || this.Mode == PaymentMode.OnlineChallanBased || this.Mode == PaymentMode.PayTM || this.Mode == PaymentMode.Paynimo;
            }
        }

        [DataMember]
        public bool IsBankMode { get { return PaymentModes.BankModes.Contains(this.Mode); } }
        
        /// <summary>
        /// A null ID and an ID of 4 both count as having no deposit bank.
        /// </summary>
        [DataMember]
        public bool HasDepositBank { get { return this.DepositBankID.HasValue && this.DepositBankID != 4; } }

        /// <summary>
        /// Without DataMember, this flag is not sent by contract serialization.
        /// </summary>
        public bool IsCashOnDelivery { get { return this.Mode == PaymentMode.CashOnDelivery; } }

        [DataMember]
        public bool IsChallanBased { get { return this.Mode == PaymentMode.OnlineChallanBased; } }

        [DataMember]
        public bool IsSuccess { get { return this.Status == PaymentStatus.Success; } }

        [DataMember]
        public bool HasVoucher
        {
            get
            {
                // Null and empty voucher codes both count as no voucher.
                return !string.IsNullOrEmpty(this.VoucherCode);
            }
        }

        [DataMember]
        public string CustomerCode { get; set; }
        [DataMember]
        public string Reference { get; set; }
        [DataMember]
        public long? ReceiptID { get; set; }

        /// <summary>
        /// Status of the linked receipt, kept apart from the transaction's own Status.
        /// </summary>
        [DataMember]
        public PaymentStatus ReceiptStatus { get; set; }
        
        [DataMember]
        public bool IsLinkedToFA { get; set; }
        [DataMember]
        public bool IsFASynced { get; set; }

        [DataMember]
        public TransactionGroup? TransactionSourceHint { get; set; }

        [DataMember]
        public long? LinkedPaymentID { get; set; }

        [DataMember]
        public DateTime? ReceivedOn { get; set; }

        [DataMember]
        public DateTime? ExpiresOn { get; set; }

        [DataMember]
        public long? EBSPaymentID { get; set; }
        [DataMember]
        public string EBSPaymentStatus { get; set; }
        [DataMember]
        public string ChallanNo { get; set; }
        [DataMember]
        public string VoucherCode { get; set; }
        /// <summary>
        /// Nullable here, while PaymentBill.TDR is not.
        /// </summary>
        [DataMember]
        public decimal? TDR { get; set; }

        [DataMember]
        public decimal? TenderedAmount { get; set; }
        [DataMember]
        public MOInfo MOInfo { get; set; }
        [DataMember]
        public string SellerInfo { get; set; }
    }
}
