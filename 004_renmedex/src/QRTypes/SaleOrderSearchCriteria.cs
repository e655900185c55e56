/*
 * Search filters for sales orders and quotations, sent as data contracts. A shared abstract base
 * holds the filters common to both searches. The order criteria add invoice, payment, barcode,
 * article and subscription filters, a further subclass presets paging, and the quotation criteria
 * add nothing beyond the base. Most filters are nullable, so a caller can leave them unset.
 */
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace QRTypes
{
    /// <summary>
    /// Extends KeywordSearchCriteria, so these shared filters sit beside the members inherited from
    /// that class, including the PagingData that a subclass presets.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class SalesSearchCriteriaBase : KeywordSearchCriteria
    {
        public SalesSearchCriteriaBase() { }

        [Display(Name = "Quotation Code")]
        [DataMember]
        public string QuotationCode { get; set; } // applicable only for RecentSalesQuotations
        [Display(Name = "Order Code")]
        [DataMember]
        public string OrderCode { get; set; } // applicable only for RecentSales
        [DataMember]
        public IEnumerable<string> OrderCodes { get; set; } // applicable only for RecentSales
        [Display(Name = "From Date")]
        [DataMember]
        public DateTime? FromDate { get; set; } // applicable only for RecentSales
        [Display(Name = "To Date")]
        [DataMember]
        public DateTime? ToDate { get; set; } // applicable only for RecentSales
        [DataMember]
        public BranchOffice? Branch { get; set; }
        [DataMember]
        public DepartmentType? Department { get; set; }
        [Display(Name = "Dispatch Mode")]
        [DataMember]
        public DispatchMode? DispatchMode { get; set; }
        [Display(Name = "Status")]
        [DataMember]
        public OrderStatus? Status { get; set; }
        [Display(Name = "Status (New)")]
        [DataMember]
        public OrderStatus2? NewStatus { get; set; }
        [Display(Name = "Payment Mode")]
        [DataMember]
        public CustomerType? StkType { get; set; }
        [Display(Name = "Cust. Code")]
        [DataMember]
        public string CustomerCode { get; set; }
        [Display(Name = "Cust. Name")]
        [DataMember]
        public string Name { get; set; }
        [Display(Name = "Cust. Type")]
        [DataMember]
        public CustomerType? CustType { get; set; }
        [Display(Name = "Address")]
        [DataMember]
        public string Address { get; set; }
        [Display(Name = "Location")]
        [DataMember]
        public string CityOrState { get; set; }
        [Display(Name = "Email")]
        [DataMember]
        public string UserEmail { get; set; }
        [DataMember]
        public int? Pincode { get; set; }
        [Display(Name = "Is Agent")]
        [DataMember]
        public bool? IsAgent { get; set; }
        [Display(Name = "Is For Quotation")]
        [DataMember]
        public bool? IsForQuotation { get; set; }
        [Display(Name = "Item Code")]
        [DataMember]
        public string ItemCode { get; set; }
        [Display(Name = "Dispatch Due Date")]
        [DataMember]
        public DateTime? DispatchDueDate { get; set; }
        [Display(Name = "Dispatch Date")]
        [DataMember]
        public DateTime? DispatchDate { get; set; }
        [Display(Name = "Journal No.")]
        [DataMember]
        public string JournalNumber { get; set; }
        [Display(Name = "Invoice No.")]
        [DataMember]
        public string InvoiceNumber { get; set; }
        [Display(Name = "Search Profile")]
        [DataMember]
        public SaleSearchProfile? Profile { get; set; }
        /// <summary>
        /// Carries no DataMember attribute, so under this data contract it is not serialized; after
        /// deserialization it holds its type's default value.
        /// </summary>
        public SearchResultType ResultType { get; set; }
        [Display(Name = "Is Scanned")]
        [DataMember]
        public bool? IsScanned { get; set; }
    }

    [Serializable]
    [DataContract]
    public class SaleOrderSearchCriteria : SalesSearchCriteriaBase
    {
        /// <summary>
        /// Starts as an empty string on new instances rather than null.
        /// </summary>
        [DataMember]
        public string SearchKeyword { get; set; } = string.Empty;
        /// <summary>
        /// Sets FetchCancmelleLixders to false rather than leaving it null; DataContractSerializer
        /// skips constructors, so a received instance without this member still has null.
        /// </summary>
        public SaleOrderSearchCriteria()
        {
            FetchCancmelleLixders = false;
        }
        [Display(Name = "Invoice No.")]
        [DataMember]
        public string InvoiceNo { get; set; } // applicable only for SaleOrderReport
        [Display(Name = "From Date")]
        [DataMember]
        public DateTime? InvFromDate { get; set; } // applicable only for SaleOrderReport
        [Display(Name = "To Date")]
        [DataMember]
        public DateTime? InvToDate { get; set; } // applicable only for SaleOrderReport
        [Display(Name = "Is Cash Sale")]
        [DataMember]
        public bool? IsCashSale { get; set; }
        [DataMember]
        public string Barcode { get; set; }
        [Display(Name = "Receipt ID")]
        [DataMember]
        public long? ReceiptID { get; set; }
        [Display(Name = "Payment Mode")]
        [DataMember]
        public PaymentMode? PaymentMode { get; set; }
        [Display(Name = "Payment Status")]
        [DataMember]
        public PaymentStatus? PaymentStatus { get; set; }

        [DataMember]
        public bool? FetchCancmelleLixders { get; set; }

        /// <summary>
        /// Independent of the base DispatchMode filter; nothing in these types stops both being set
        /// on one criteria object.
        /// </summary>
        [DataMember]
        public IEnumerable<DispatchMode> ExcludeDispatchModes { get; set; }

        [DataMember]
        public IEnumerable<ArticleType> ArticleTypes { get; set; }

        /// <summary>
        /// A single-value view over ArticleTypes: the getter returns the first entry, or null when
        /// ArticleTypes is null or empty, and the setter replaces the whole collection with one
        /// element, mapping null to Book. For example, setting ArticleType to null and then reading
        /// it yields Book, and any earlier ArticleTypes entries are gone. Both members are
        /// serialized, so on deserialization whichever one is assigned last decides the collection.
        /// </summary>
        [DataMember]
        public ArticleType? ArticleType {
            get { return ArticleTypes?.FirstOrDefault(); }
            set { ArticleTypes = new[] { value ?? Taltevo.CommonTypes.ArticleType.Book }; }
        }

        [DataMember]
        public bool IncludeAmazonOrders { get; set; }

        [DataMember]
        public bool? IsForSubscription { get; set; } // applicable only for Subscription orders tracking
        [DataMember]
        public DateTime? TransferFrom { get; set; } // applicable only for Subscription orders upload
        [DataMember]
        public long? SubscriptionCode { get; set; } // applicable only for Subscription orders upload
        [DataMember]
        public decimal? Amount { get; set; } // applicable for Subscription orders upload on CSV file, it will be used even if amount is negative value also
        [DataMember]
        public bool? FetchFBSOrders { get; set; } // applicable for Amazon orders
        [DataMember]
        public bool? FetchFBDOrders { get; set; } // applicable for Amazon orders
    }

    [Serializable]
    [DataContract]
    public class SalesSearchCriteria : SaleOrderSearchCriteria
    {
        public SalesSearchCriteria()
        {
            // Presets paging to a fetch count of 20 starting at page index 1; callers can
            // overwrite PagingData afterwards.
            PagingData = new Types.PageInfo
            {
                FetchCount = 20,
                PageIndex = 1
            };
        }
    }

    /// <summary>
    /// Derives from the shared base directly, so order-only filters such as invoice, payment and
    /// article types are not part of quotation searches.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SalesQuotationSearchCriteria : SalesSearchCriteriaBase
    {
        public SalesQuotationSearchCriteria() { }
    }
}
