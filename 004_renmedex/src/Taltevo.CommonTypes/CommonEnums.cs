/*
 * Holds the shared enums of the common types namespace: app schemes, features, platforms and
 * content, access levels, campaign and coupon states, article and customer kinds, sales report
 * kinds, consolidation steps and branches. Most are data contracts under one namespace string, but
 * a few use its https form, and DataContractSerializer treats that form as a different contract
 * namespace. Members marked EnumMember are written by name, so a rename changes the wire form.
 * Backing types differ from enum to enum (byte, short, int), and this limits the values each can
 * hold.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes {
    /// <summary>
    /// Number 8 is skipped, so a stored 8 is an unnamed value.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum AppSchemeType : short {
        [EnumMember]
        Basic = 1,
        [EnumMember]
        Standard = 2,
        [EnumMember]
        Premium = 3,
        [EnumMember]
        Trial = 4,
        [EnumMember]
        [Description("Basic Plus")]
        BasicPlus = 5,
        [EnumMember]
        Ultimate = 6,
        [EnumMember]
        Aspirant = 7,
        [EnumMember]
        [Description("Standard Lite")]
        StandardLite = 9,
        [EnumMember]
        Authorizor = 10,
        /// <summary>
        /// Euphoria is the last contract member. Individual through University, after it, have no
        /// EnumMember, so they sit outside the data contract, and DataContractSerializer cannot
        /// write a field that holds one of them.
        /// </summary>
        [EnumMember]
        Euphoria = 11,
        // Scheme types the pages name and the enum did not have
        Individual = 20,
        Student = 21,
        Corporate = 22,
        Pro = 23,
        Library = 24,
        College = 25,
        University = 26
    }
    /// <summary>
    /// Its contract namespace uses https, unlike the http namespace of most enums here. It gives no
    /// backing type, so it is int-backed.
    /// </summary>
    [DataContract(Namespace = "https://www.books-publisher.example")]
    [Serializable]
    public enum AppTransactionType {
        [EnumMember]
        [Description("Upgrade")]
        Upgrade = 1,
        [EnumMember]
        [Description("Renewal")]
        Renewal = 2,
        [EnumMember]
        [Description("Downgrade")]
        Downgrade = 3
    }

    /// <summary>
    /// Limited and unlimited access come as separate members for each area (OM 3 and 4, case laws 5
    /// and 6, readers' forums 7 and 8), and OMBasicAccess is added last at 14.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum AppFeatureType : short {
        [EnumMember]
        FreeDownloads = 1,
        [EnumMember]
        Notifications = 2,
        [EnumMember]
        OMLimitedAccess = 3,
        [EnumMember]
        OMUnlimitedAccess = 4,
        [EnumMember]
        CaseLawsLimitedAccess = 5,
        [EnumMember]
        CaseLawsUnlimitedAccess = 6,
        [EnumMember]
        ReadersForumsLimitedAccess = 7,
        [EnumMember]
        ReadersForumsUnlimitedAccess = 8,
        [EnumMember]
        OfflineStorage = 9,
        [EnumMember]
        MCQTests = 10,
        [EnumMember]
        OMKeywordSearch = 11,
        [EnumMember]
        CaseLawKeywordSearch = 12,
        [EnumMember]
        DisableAds = 13,
        [EnumMember]
        OMBasicAccess = 14
    }
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum AppPlatformType : short {
        [EnumMember]
        Android = 1,
        [EnumMember]
        IOS = 2,
        [EnumMember]
        Windows = 3
    }
    /// <summary>
    /// The numbers differ from EntityType in OMTypes: CGHS is 5 here but 6 there, and RULE is 6
    /// here but Rule is 5 there. The two enums therefore cannot be cast into each other by value
    /// beyond the first four members.
    /// </summary>
    [DataContract(Namespace="http://www.books-publisher.example")]
    [Serializable]
    public enum AppContentType : short {
        [EnumMember]
        OfficeMemo=1,
        [EnumMember]
        CaseLaw=2,
        [EnumMember]
        ReadersForum=3,
        [EnumMember]
        Announcement=4,
        [EnumMember]
        CGHS=5,
        [EnumMember]
        RULE=6
    }
    /// <summary>
    /// None is 1, not 0, so an unset field holds 0, which is none of these levels. The values run
    /// from None to Execute as 1 to 4.
    /// </summary>
    [DataContract(Namespace="http://www.books-publisher.example")]
    [Serializable]
    public enum AccessLevel : short {
        [EnumMember]
        None = 1,
        [EnumMember]
        Read = 2,
        [EnumMember]
        Modify = 3,
        [EnumMember]
        Execute = 4
    }
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum AppNotificationType : short {
        [EnumMember]
        General = 1,
        [EnumMember]
        Subject = 2,
        [EnumMember]
        Announcement = 3,
        [EnumMember]
        Subscription = 4
    }
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum CampaignStatus {
        [EnumMember]
        Scheduled = 1,
        [EnumMember]
        Running = 2,
        [EnumMember]
        Completed = 3,
        [EnumMember]
        Cancelled = 4,
        [EnumMember]
        Error = 5
    }
    /// <summary>
    /// None is 4, not 0, so it is not what an unset field holds. Number 13 is skipped.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum ArticleType : short {
        [EnumMember]
        Book = 1,
        [EnumMember]
        Forms = 2,
        [EnumMember]
        Registers = 3,
        [EnumMember]
        None = 4,
        [EnumMember]
        AppSubscription=5,
        [EnumMember]
        BookCombo=6,
        [EnumMember]
        MandapKeeper=7,
        [EnumMember]
        GeneralAsset = 8,
        [EnumMember]
        CompStationary = 9,
        [EnumMember]
        NonWovenBag = 10,
        /// <summary>
        /// EBook and Cloudbook share 11, so a stored 11 cannot tell them apart, and converting it
        /// to a name yields only one of the two.
        /// </summary>
        [EnumMember]
        EBook = 11,
        [EnumMember]
        Cloudbook = 11,
        [EnumMember]
        Consultation = 12,
        [EnumMember]
        InAppConsumable = 14,
        [EnumMember]
        Software = 15
    }

    [DataContract(Namespace="http://www.books-publisher.example")]
    [Serializable]
    public enum CustomerType:byte {
        [EnumMember]
        Agent = 1,
        [EnumMember]
        Customer = 2,
        [EnumMember]
        Government = 3,
        [EnumMember]
        Supplier = 4,
        [EnumMember]
        Contractor = 5,
        [EnumMember]
        Employee = 6,
        [EnumMember]
        Group = 7
    }

    /// <summary>
    /// Uses the https contract namespace, as AppTransactionType does. Each Description holds the
    /// report title.
    /// </summary>
    [DataContract(Namespace = "https://www.books-publisher.example")]
    [Serializable]
    public enum CashSalesReportType : int {
        [EnumMember]
        [Description("Cash Memo")]
        CashMemo = 1,
        [EnumMember]
        [Description("Cash Box")]
        CashBox = 2,
        [EnumMember]
        [Description("List Of Cash Bills")]
        ListOfCashBills = 3,
        [EnumMember]
        [Description("Product-wise Cash Sales")]
        ProductwiseCashSales = 4,
    }

    /// <summary>
    /// Also under the https contract namespace. Each report kind is numbered 1 to 20, and its title
    /// is in the Description.
    /// </summary>
    [DataContract(Namespace = "https://www.books-publisher.example")]
    [Serializable]
    public enum CreditSalesReportType : int {
        [EnumMember]
        [Description("Credit Invoice-Small")]
        CreditInvoiceSmall = 1,
        [EnumMember]
        [Description("Credit Invoice-Big")]
        CreditInvoiceBig = 2,
        [EnumMember]
        [Description("Address Slips(R.P., EXP., SPEED.)")]
        AddressSlips = 3,
        [EnumMember]
        [Description("Address Slips(VPP)")]
        VPPAddressSlips = 4,
        [EnumMember]
        [Description("MO Slips")]
        MOSlips = 5,
        [EnumMember]
        [Description("Address Slips(LRA)")]
        LRAAddressSlips = 6,
        [EnumMember]
        [Description("Bank Letter")]
        BankLetter = 7,
        [EnumMember]
        [Description("Journal")]
        Journal = 8,
        [EnumMember]
        [Description("Govt. LRA Letter")]
        LRALetter = 9,
        [EnumMember]
        [Description("App Invoice")]
        AppInvoice = 10,
        /// <summary>
        /// AZInvoice shares the Description "App Invoice" with AppInvoice, so a lookup by
        /// description text matches two members.
        /// </summary>
        [EnumMember]
        [Description("App Invoice")]
        AZInvoice = 11,
        [EnumMember]
        [Description("AZ Pickup Schedule")]
        AZPickupSchedule = 12,
        [EnumMember]
        [Description("Credit Invoice-Online")]
        CreditInvoiceOnline = 13,
        [EnumMember]
        [Description("List Of Items For Despatch")]
        ListOfItemsForDespatch = 14,
        [EnumMember]
        [Description("Packetwise List")]
        PacketwiseList = 15,
        [EnumMember]
        [Description("Journal Excel Download")]
        JournalDownload = 16,
        [EnumMember]
        [Description("Regd. Label QRCodes")]
        RegdLabelQRCodes = 17,
        [EnumMember]
        [Description("VPP Label QRCodes")]
        VPPLabelQRCodes = 18,
        [EnumMember]
        [Description("Regd. Label Barcode Printer")]
        RegdLabelBarcodePrinter = 19,
        [EnumMember]
        [Description("VPP Label Barcode Printer")]
        VPPLabelBarcodePrinter = 20
    }

    /// <summary>
    /// The Description for Early reads "Early Application", so display text and member name differ
    /// here.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum CouponStatus : int {
        [EnumMember]
        [Description("Accepted")]
        Accepted = 1,
        [EnumMember]
        [Description("Not Applicable")]
        NotApplicable = 2,
        [EnumMember]
        [Description("Invalid")]
        Invalid = 3,
        [EnumMember]
        [Description("Expired")]
        Expired = 4,
        [EnumMember]
        [Description("Availed")]
        Availed = 5,
        [EnumMember]
        [Description("Disabled")]
        Disabled = 6,
        [EnumMember]
        [Description("Early Application")]
        Early = 7
    }

    /// <summary>
    /// Same members and numbers as QRTypes.CouponValueType, but a different type. It uses the
    /// default contract namespace rather than the one set on its neighbours, and a value moves
    /// between the two enums only by casting.
    /// </summary>
    [DataContract]
    public enum CouponValueType : int {
        [EnumMember]
        Value = 1,
        [EnumMember]
        Percentage = 2
    }

    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum DeactivationReasonType : byte {
        [EnumMember]
        [Description("Payment Issue")]
        PaymentIssue = 1,
        [EnumMember]
        [Description("Incorrect Address")]
        IncorrectAddress = 2,
        [EnumMember]
        [Description("Delivery Issue")]
        DeliveryIssue = 3,
        [EnumMember]
        [Description("Other Issue")]
        OtherIssue = 4
    }

    /// <summary>
    /// Numbered as start and complete pairs, from ConsolidateStarted at 1 to ConsolidateCompleted
    /// at 10, with ConsolidateFailed at 11 outside that run.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum ConsolidateProcessStatus : int
    {
        [EnumMember]
        [Description("Consolidate Started")]
        ConsolidateStarted = 1,
        [EnumMember]
        [Description("InterBook Transfer Started")]
        InterBookStarted = 2,
        [EnumMember]
        [Description("InterBook Transfer Complete")]
        InterBookCompleted = 3,
        [EnumMember]
        [Description("Return of Assets Liabilities")]
        ReturnofAssetsLiabilitiesStarted = 4,
        [EnumMember]
        [Description("Return of Assets Liabilities Complete")]
        ReturnofAssetsLiabilitiesComplete = 5,
        [EnumMember]
        [Description("P and L Process ")]
        PandLProcessStarted = 6,
        [EnumMember]
        [Description("P and L Process Complete")]
        PandLProcessComplete = 7,
        [EnumMember]
        [Description("Return of Assets Liabilities HO")]
        ReturnofAssetsLiabilitiesHOStarted = 8,
        [EnumMember]
        [Description("Return of Assets Liabilities HO Complete")]
        ReturnofAssetsLiabilitiesHOCompleted = 9,
        [EnumMember]
        [Description("Consolidate Complete")]
        ConsolidateCompleted = 10,
        [EnumMember]
        [Description("Consolidate Failed")]
        ConsolidateFailed = 11
    }

    /// <summary>
    /// Each Description gives the label, which can differ a lot from the name, as with
    /// SwamysnewSSubscriptionForm shown as "Subscription Form".
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum ContentType : short {
        [EnumMember]
        [Description("Title Image")]
        TitleImage = 1,
        [EnumMember]
        [Description("Title Full Image")]
        TitleImageFull = 2,
        [EnumMember]
        [Description("Home Page Slide")]
        HomePageSlides = 3,
        [EnumMember]
        [Description("Books - Price List")]
        PriceListBooks = 4,
        [EnumMember]
        [Description("Forms And Registers - Price List")]
        PriceListFormsAndRegisters = 5,
        [EnumMember]
        [Description("Subscription Form")]
        SwamysnewSSubscriptionForm = 6,
        [EnumMember]
        [Description("Order Form")]
        OrderForm = 7,
        [EnumMember]
        [Description("Hand Book Order Form")]
        HandBookOrderForm = 8,
        [EnumMember]
        [Description("NEFT Detail")]
        NEFTDetail = 9,
        [EnumMember]
        [Description("Special Offer Sticker")]
        SpecialOfferTagImage = 10,
        [EnumMember]
        [Description("Others")]
        Others = 11
    }
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum AccountCategory : short {
        [EnumMember]
        Capital=1,
        [EnumMember]
        Asset=2,
        [EnumMember]
        Liability=3, 
        [EnumMember]
        Revenue=4,
        [EnumMember]
        Expenditure=5
    }

    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum AddressTransaction : int {
        [EnumMember]
        StakeHolder = 1,
        [EnumMember]
        Subscription = 2,
        [EnumMember]
        SaleOrder = 3,
        [EnumMember]
        PurchaseOrder = 4
    }

    /// <summary>
    /// New is 1, so a record must be set to it explicitly; an unset field holds 0.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum ApprovalStatus : int
    {
        [EnumMember]
        [Description("New")]
        New = 1,
        [EnumMember]
        [Description("Approved")]
        Approved = 2,
        [EnumMember]
        [Description("Rejected")]
        Rejected = 3,
        [EnumMember]
        [Description("Expired")]
        Expired = 4,
        [EnumMember]
        [Description("Invalid")]
        Invalid = 5
    }

    /// <summary>
    /// All is 0, so an unset field holds All, unlike most enums here, whose zero is unnamed.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum BookCategory : int
    {
        [EnumMember]
        [Description("All Books")]
        All = 0,
        [EnumMember]
        [Description("Reference Books")]
        Reference = 1,
        [EnumMember]
        [Description("Special Books")]
        Special = 2,
        [EnumMember]
        [Description("Guides")]
        Guide = 3,
        [EnumMember]
        [Description("Others")]
        Others = 4,
        [EnumMember]
        [Description("Acts")]
        Act = 5,
        [EnumMember]
        [Description("Magazines")]
        Magazine = 6
    }

    /// <summary>
    /// HeadOffice is 0 and so is the default value. The stakeholder search criteria therefore use
    /// BranchOffice? to keep "not set" apart from head office.
    /// </summary>
    [DataContract(Namespace = "http://www.books-publisher.example")]
    [Serializable]
    public enum BranchOffice : short
    {
        [EnumMember]
        [Description("Head Office")]
        HeadOffice = 0,
        [EnumMember]
        [Description("Delhi Branch")]
        DelhiBranch = 1,
        [EnumMember]
        [Description("Agent")]
        Agent = 2
    }

    
}
