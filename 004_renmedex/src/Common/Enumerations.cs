/*
 * Defines the named codes that the rest of the program stores and exchanges for departments,
 * dispatch, discounts, documents, items, print jobs, access rights, messaging and similar choices.
 * Every type is an enum, and all but FeeType put EnumMember on each member, so a data contract
 * serializer writes each value as its member name while storage and casts go by the number. Most
 * of them opt into one shared contract namespace; DeviceIdiom, EBookFormat and InvoiceType take
 * the serializer's default namespace instead. Many members carry a Description whose display text
 * can differ from the member name. Only DistanceRange and FeatureAccessType define a member at 0,
 * so in every other type a default-initialised value matches no member.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    /// <summary>
    /// Department codes held in an int. The numbers run from 1 to 18, and renaming a member changes
    /// how it is serialized even though its number stays the same.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DepartmentType : int
    {
        [EnumMember]
        Stores = 1,
        [EnumMember]
        Sales = 2,
        [EnumMember]
        Production = 3,
        [EnumMember]
        Accounts = 4,
        [EnumMember]
        Administration = 5,
        [EnumMember]
        TaltevoNews = 6,
        [EnumMember]
        TypeSetting = 7,
        [EnumMember]
        Agent = 8,
        [EnumMember]
        ProofReading = 9,
        [EnumMember]
        Editorial = 10,
        [EnumMember]
        Management = 11,
        [EnumMember]
        VPP = 12,
        /// <summary>
        /// Government takes 14 after VPP at 12, so 13 has no member. A stored 13 still casts to
        /// DepartmentType, but Enum.IsDefined reports it as undefined.
        /// </summary>
        [EnumMember]
        Government = 14,
        [EnumMember]
        CounterSales = 15,
        [EnumMember]
        Amazon = 16,
        [EnumMember]
        Online = 17,
        [EnumMember]
        BookGodown = 18,
    }

    /// <summary>
    /// Device form factors. Unlike most enums here it has no Serializable attribute and no explicit
    /// contract namespace, so its data contract lives in the default namespace the serializer
    /// derives from the CLR namespace.
    /// </summary>
    [DataContract]
    public enum DeviceIdiom
    {
        [EnumMember]
        Mobile = 1,
        [EnumMember]
        Tablet = 2,
        [EnumMember]
        Desktop = 3,
        [EnumMember]
        TV = 4,
        [EnumMember]
        Watch = 5,
        /// <summary>
        /// Unknown is the last code, 6, not 0, so a DeviceIdiom field that was never set holds an
        /// unnamed 0 rather than Unknown.
        /// </summary>
        [EnumMember]
        Unknown = 6
    }
    /// <summary>
    /// How a discount is applied, held in a short with codes 1 and 2. A field left at 0 is neither
    /// Flat nor General.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DiscountMethoodType : short
    {
        [EnumMember]
        [Description("Flat")]
        Flat = 1,
        [EnumMember]
        [Description("General")]
        General = 2,
    }
    /// <summary>
    /// Kinds of discount, int-backed. The first three Descriptions drop the word Discount, so
    /// SpecialDiscount displays as Special and CouponDiscount as Coupon, while the rest keep it, as
    /// in Bulk Discount.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DiscountType
    {
        [EnumMember]
        [Description("Special")]
        SpecialDiscount = 1,
        [EnumMember]
        [Description("Freight")]
        FreightDiscount = 2,
        [EnumMember]
        [Description("Coupon")]
        CouponDiscount = 3,
        [EnumMember]
        [Description("App Discount")]
        AppDiscount = 4,
        [EnumMember]
        [Description("Item Discount")]
        ItemDiscount = 5,
        [EnumMember]
        [Description("Custom Discount")]
        CustomDiscount = 6,
        [EnumMember]
        [Description("Bulk Discount")]
        BulkDiscount = 7,
    }

    /// <summary>
    /// Shipping method in a byte, so every code must stay within 0 to 255; the largest here is 102.
    /// The carrier codes run 1 to 17 with 13 unassigned.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DispatchMode : byte
    {
        [EnumMember]
        [Description("Book Post")]
        BookPost = 1,
        [EnumMember]
        [Description("Registered Post")]
        RegisteredPost = 2,
        [EnumMember]
        [Description("VPP (Value Payable Post)")]
        VPP = 3,
        [EnumMember]
        [Description("Registered Parcel")]
        RegisteredParcel = 4,
        [EnumMember]
        [Description("Registered Book Packet")]
        RegisteredBookPacket = 5,
        [EnumMember]
        [Description("VPP Parcel")]
        VPPParcel = 6,
        [EnumMember]
        [Description("Lorry")]
        Lorry = 7,
        [EnumMember]
        [Description("Rail")]
        Rail = 8,
        [EnumMember]
        [Description("Speed Post")]
        SpeedPost = 9,
        /// <summary>
        /// The Description reads Direct Collection while the member is named Direct, so mapping a
        /// display string back to a member by name does not match here.
        /// </summary>
        [EnumMember]
        [Description("Direct Collection")]
        Direct = 10,
        [EnumMember]
        [Description("Electronic")]
        Electronic = 11,
        [EnumMember]
        [Description("Amazon")]
        Amazon = 12,
        [EnumMember]
        [Description("Express Parcel")]
        ExpressParcel = 14,
        [EnumMember]
        [Description("Courier")]
        Courier = 15,
        [EnumMember]
        [Description("Unregistered Parcel")]
        UnregisteredParcel = 16,
        [EnumMember]
        [Description("Book Packet containing periodicals")]
        BookPacketWithPeriodicals = 17,
        /// <summary>
        /// None, DispatchLater and StoreCollection sit at 100 to 102, apart from the carrier codes,
        /// so a check such as mode &lt;= 17 separates real carriers from these markers.
        /// </summary>
        [EnumMember]
        [Description("None")]
        None = 100,
        /// <summary>
        /// StoreCollection and DispatchLater carry no Description, so a DescriptionAttribute lookup
        /// finds nothing for them. StoreCollection is declared first but has the higher number,
        /// 102; declaration order has no effect on values.
        /// </summary>
        [EnumMember]
        StoreCollection = 102,
        [EnumMember]
        DispatchLater = 101,
    }

    /// <summary>
    /// Distance bands in a byte. Local is 0, so default(DistanceRange) and any unset field read as
    /// Local. The bands rise with distance up to Abroad at 5, so range &lt;= LessThan1000Km holds
    /// for Local and both closer bands.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DistanceRange : byte
    {
        [EnumMember]
        Local = 0,
        [EnumMember]
        LessThan200Km = 1,
        [EnumMember]
        LessThan1000Km = 2,
        [EnumMember]
        LessThan2000Km = 3,
        [EnumMember]
        GreaterThan2000Km = 4,
        [EnumMember]
        Abroad = 5,
    }

    /// <summary>
    /// Why a document is being searched for, short codes 1 to 4 with no member at 0.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DocumentSearchFor : short
    {
        [EnumMember]
        View = 1,
        [EnumMember]
        Cancellation = 2,
        [EnumMember]
        Receipt = 3,
        [EnumMember]
        Return = 4,
    }

    /// <summary>
    /// Kind of record a document comes from, short codes 1 to 12 without gaps. Most Descriptions
    /// add spaces between words, but PurchaseOrder and BOM display as their names.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DocumentSourceType : short
    {
        [EnumMember]
        [Description("Supplier")]
        Supplier = 1,
        [EnumMember]
        [Description("Contractor")]
        Contractor = 2,
        [EnumMember]
        [Description("Customer")]
        Customer = 3,
        [EnumMember]
        [Description("PurchaseOrder")]
        PurchaseOrder = 4,
        [EnumMember]
        [Description("Goods Issue")]
        GoodsIssue = 5,
        [EnumMember]
        [Description("Job Order")]
        JobOrder = 6,
        [EnumMember]
        [Description("Goods Receipt")]
        GoodsReceipt = 7,
        [EnumMember]
        [Description("BOM")]
        BOM = 8,
        [EnumMember]
        [Description("Item")]
        Item = 9,
        [EnumMember]
        [Description("Stock Transfer")]
        StockTransfer = 10,
        [EnumMember]
        [Description("Production Order")]
        ProductionOrder = 11,
        [EnumMember]
        [Description("Costing")]
        Costing = 12,
    }

    /// <summary>
    /// Document lifecycle states, int-backed with codes 1 to 9 in declaration order. The numbers
    /// only name states and encode no allowed transitions; for example, OnHold at 8 is not a later
    /// stage than Completed at 7.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum DocumentStatus
    {
        [Description("New")]
        [EnumMember]
        New = 1,
        [Description("Approved")]
        [EnumMember]
        Approved = 2,
        [Description("Rejected")]
        [EnumMember]
        Rejected = 3,
        [Description("Expired")]
        [EnumMember]
        Expired = 4,
        [Description("Cancelled")]
        [EnumMember]
        Cancelled = 5,
        [Description("Processing")]
        [EnumMember]
        Processing = 6,
        [Description("Completed")]
        [EnumMember]
        Completed = 7,
        [Description("On Hold")]
        [EnumMember]
        OnHold = 8,
        [Description("Waiting For Approval")]
        [EnumMember]
        WaitingForApproval = 9,
    }

    /// <summary>
    /// File formats for a book, in the default contract namespace. Code 2 has no member. Each
    /// Description puts the file pattern in brackets before a label, so PDF displays as (*.pdf) PDF
    /// Document.
    /// </summary>
    [DataContract]
    public enum EBookFormat
    {
        [EnumMember]
        [Description("(*.ayr) Ayravata Document")]
        AYR = 1,
        [EnumMember]
        [Description("(*.pdf) PDF Document")]
        PDF = 3,
        [EnumMember]
        [Description("(*.html) HTML Document")]
        HTML = 4,
        [EnumMember]
        [Description("(*.xaml) Flow Document")]
        XAML = 5,
        [EnumMember]
        [Description("(*.docx) Microsoft Word Document")]
        DOCX = 6,
        [EnumMember]
        [Description("(*.xps) XPS Document")]
        XPS = 7,
        [EnumMember]
        [Description("(*.rtf) Rich Text Document")]
        RTF = 8,
        /// <summary>
        /// SebPdf, at 9, has no Description, so unlike the others it has no file pattern or display
        /// text to show.
        /// </summary>
        [EnumMember]
        SebPdf = 9
    }

    /// <summary>
    /// Employment states in a byte. Contract kinds (1 to 4) and lifecycle states (5 to 9) share one
    /// non-flag enum, so a single field holds only one of them at a time.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum EmployeeStatus : byte
    {
        [EnumMember]
        Probation = 1,
        [EnumMember]
        Temporary = 2,
        [EnumMember]
        Contract = 3,
        [EnumMember]
        Permanent = 4,
        [EnumMember]
        Active = 5,
        [EnumMember]
        Terminated = 6,
        [EnumMember]
        Resigned = 7,
        [EnumMember]
        Retired = 8,
        [EnumMember]
        Extension = 9,
    }

    /// <summary>
    /// Booking slots for an event. The hours exist only in the Description text and nothing here
    /// enforces them. FullDay is 3, which equals MorningSlot | EveningSlot numerically, though the
    /// enum has no Flags attribute.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum EventSlots : int
    {
        [EnumMember]
        [Description("Morning Slot: 5 am to 2 pm")]
        MorningSlot = 1,
        [EnumMember]
        [Description("Evening Slot: 2 pm to 9 pm")]
        EveningSlot = 2,
        [EnumMember]
        [Description("Full Day")]
        FullDay = 3
    }

    /// <summary>
    /// Access rights as bit flags in a short, combined with | and tested with &amp;. The bits are
    /// View 2, Modify 4, Add 8, Delete 16 and All 32, and bit value 1 has no member. All is its own
    /// bit rather than the union 30 of the four others, so a value of All alone gives false for
    /// HasFlag(View). View | Modify is 6.
    /// </summary>
    [Serializable]
    [Flags]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum FeatureAccessType : short //The type of access rights that can be given
    {
        /// <summary>
        /// None is 0, so HasFlag(None) is true for every value. Test for no rights with == None
        /// instead.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        View = 1 << 1,
        [EnumMember]
        Modify = 1 << 2,
        [EnumMember]
        Add = 1 << 3,
        [EnumMember]
        Delete = 1 << 4,
        [EnumMember]
        All = 1 << 5
    }

    /// <summary>
    /// Kind of feature that access rights attach to, int codes 1 to 3.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum FeatureType : int
    {
        [EnumMember]
        Module = 1,
        [EnumMember]
        Operation = 2,
        [EnumMember]
        Action = 3
    }

    /// <summary>
    /// The only enum here with none of the contract attributes the others use. Its short values are
    /// 1 and 2, and an unset field holds 0.
    /// </summary>
    public enum FeeType : short
    {
        Charge = 1,
        Commission = 2,
    }


    /// <summary>
    /// Action taken on a form. Codes 1 to 4 match FormOperation, but 5 is Submit here and View
    /// there, so casting one enum to the other by number turns Submit into View.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum FormAction : short
    {
        [EnumMember]
        Add = 1,
        [EnumMember]
        Edit = 2,
        [EnumMember]
        Delete = 3,
        [EnumMember]
        Cancelled = 4,
        [EnumMember]
        Submit = 5
    }

    /// <summary>
    /// Mode a form is opened in. New shares code 1 with FormAction.Add, and Edit, Delete and
    /// Cancelled share 2 to 4.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum FormOperation : short
    {
        [EnumMember]
        New = 1,
        [EnumMember]
        Edit = 2,
        [EnumMember]
        Delete = 3,
        [EnumMember]
        Cancelled = 4,
        [EnumMember]
        View = 5
    }

    /// <summary>
    /// Instrument categories in a short, codes 1 to 5 with no member at 0.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum InstrumentCategory : short
    {
        [EnumMember]
        Local = 1,
        [EnumMember]
        OutStation = 2,
        [EnumMember]
        AtPar = 3,
        [EnumMember]
        Self = 4,
        [EnumMember]
        Others = 5,
    }

    /// <summary>
    /// Only the first member has an explicit value, and the rest count up from it:
    /// CustomerCreditSales 2, CounterSales 3, News 4, App 5, Hall 6 and the last member 7.
    /// Inserting a member anywhere but the end shifts the number of every member after it.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum InvoiceType
    {
        [EnumMember]
        AgentGovtCreditSales = 1,
        [EnumMember]
        CustomerCreditSales,
        [EnumMember]
        CounterSales,
        [EnumMember]
        News,
        [EnumMember]
        App,
        [EnumMember]
        Hall,
        [EnumMember]
        Amazon,
    }

    /// <summary>
    /// Paper and board grades in a short. None is code 1, so it is distinct from an unset field,
    /// which holds 0.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum ItemQuality : short
    {
        [EnumMember]
        [Description("None")]
        None = 1,
        [EnumMember]
        [Description("Art Board")]
        ArtBoard = 2,
        [EnumMember]
        [Description("Art Paper")]
        ArtPaper = 3,
        [EnumMember]
        [Description("Board")]
        Board = 4,
        [EnumMember]
        [Description("Cream Wove")]
        CreamWove = 5,
        [EnumMember]
        [Description("Ledger")]
        Ledger = 6,
        [EnumMember]
        [Description("Maplitho")]
        Maplitho = 7,
        [EnumMember]
        [Description("Packaging kraft")]
        Packagingkraft = 8,
        [EnumMember]
        [Description("Straw Board")]
        StrawBoard = 9,
    }

    /// <summary>
    /// Paper sizes in a short. As in ItemQuality, None is 1, and the named sizes take 2 to 9.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum ItemSize : short
    {
        [EnumMember]
        [Description("None")]
        None = 1,
        [EnumMember]
        [Description("A-3 XEROX PAPER")]
        A3XeroxPaper = 2,
        [EnumMember]
        [Description("Board")]
        Board = 3,
        [EnumMember]
        [Description("Double Cap")]
        DoubleCap = 4,
        [EnumMember]
        [Description("Double Crown")]
        DoubleCrown = 5,
        [EnumMember]
        [Description("Double Demy")]
        DoubleDemy = 6,
        [EnumMember]
        [Description("Quard Cap")]
        QuardCap = 7,
        [EnumMember]
        [Description("Quard Crown")]
        QuardCrown = 8,
        [EnumMember]
        [Description("Quard Demy")]
        QuardDemy = 9,
    }

    /// <summary>
    /// Stock category of an item, short codes 1 to 3.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum ItemStockType : short
    {
        [EnumMember]
        [Description("Goods")]
        Goods = 1,
        [EnumMember]
        [Description("Scrap")]
        Scrap = 2,
        [EnumMember]
        [Description("Complimentary")]
        Complimentary = 3,
    }

    /// <summary>
    /// Item categories start at 2, leaving 1 unused. FinishedGood displays as the plural Finished
    /// Goods.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum ItemType : short
    {
        [EnumMember]
        [Description("Finished Goods")]
        FinishedGood = 2,
        [EnumMember]
        [Description("Raw Material")]
        RawMaterial = 3,
        [EnumMember]
        [Description("General")]
        General = 4,
        [EnumMember]
        [Description("Asset")]
        Asset = 5,
        [EnumMember]
        [Description("Semi-Raw Material")]
        SemiRawMaterial = 6
    }

    /// <summary>
    /// Production and cost job kinds in a short, with codes from 1 to 83.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum JobType : short
    {

        [EnumMember]
        [Description("Binding book")]
        Bindingbook = 1,
        [EnumMember]
        [Description("Binding GFR")]
        BindingGFR = 2,
        [EnumMember]
        [Description("Costing")]
        Costing = 3,
        [EnumMember]
        [Description("Printing GFR")]
        PrintingGFR = 4,
        [EnumMember]
        [Description("Printing Text")]
        PrintingText = 5,
        [EnumMember]
        [Description("Printing Wrapper")]
        PrintingWrapper = 6,
        [EnumMember]
        [Description("Stationery GFR")]
        StationeryGFR = 7,
        [EnumMember]
        [Description("STY General")]
        STYGeneral = 8,
        [EnumMember]
        [Description("STY Lamination")]
        STYLamination = 9,
        [EnumMember]
        [Description("STY Negative/Positive")]
        STYNegativePositive = 10,
        [EnumMember]
        [Description("STY Printing/Binding")]
        STYPrintingBinding = 11,
        [EnumMember]
        [Description("Stiff Binding")]
        StiffBinding = 12,
        [EnumMember]
        [Description("Pulp Binding")]
        PulpBinding = 13,
        [EnumMember]
        [Description("Leather Binding")]
        LeatherBinding = 14,
        [EnumMember]
        [Description("Scoring")]
        Scoring = 15,
        [EnumMember]
        [Description("Ruleing")]
        Ruleing = 16,
        [EnumMember]
        [Description("Packing")]
        Packing = 17,
        [EnumMember]
        [Description("Centre Stitching")]
        CentreStitching = 18,
        [EnumMember]
        [Description("Artwork-Wrapper")]
        ArtworkWrapper = 19,
        [EnumMember]
        [Description("Artwork-Text")]
        ArtworkText = 20,
        [EnumMember]
        [Description("Film-Wrapper")]
        FilmWrapper = 21,
        [EnumMember]
        [Description("Film-Text")]
        FilmText = 22,
        [EnumMember]
        [Description("Plate Making Text")]
        PlateMakingText = 23,
        [EnumMember]
        [Description("Plate Making Wrapper")]
        PlateMakingWrapper = 24,
        [EnumMember]
        [Description("Pad Making")]
        PadMaking = 25,
        [EnumMember]
        [Description("Plate Making")]
        PlateMaking = 26,
        [EnumMember]
        [Description("Perfect Binding")]
        PerfectBinding = 27,
        [EnumMember]
        [Description("Section Sewing")]
        SectionSewing = 28,
        /// <summary>
        /// EndPaperPasting takes 30 after SectionSewing at 28, so 29 has no member.
        /// </summary>
        [EnumMember]
        [Description("End Paper Pasting")]
        EndPaperPasting = 30,
        [EnumMember]
        [Description("Wrapper Pasting (Perfect)")]
        WrapperPasting = 31,
        [EnumMember]
        [Description("Plate Making GFR")]
        PlateMakingGFR = 32,
        [EnumMember]
        [Description("Composing")]
        Composing = 33,
        [EnumMember]
        [Description("Top Wire Stitching")]
        TopWireStitching = 34,
        [EnumMember]
        [Description("Inserting")]
        Inserting = 35,
        [EnumMember]
        [Description("Address Pasting")]
        AddressPasting = 36,
        [EnumMember]
        [Description("Cloth Pasting")]
        ClothPasting = 37,
        [EnumMember]
        [Description("Folding")]
        Folding = 38,
        [EnumMember]
        [Description("Thermal Glossy Lamination")]
        ThermalGlossyLamination = 39,
        [EnumMember]
        [Description("Negative")]
        Negative = 40,
        [EnumMember]
        [Description("PS Plate")]
        PSPlate = 41,
        [EnumMember]
        [Description("Jacketing")]
        Jacketing = 42,
        [EnumMember]
        [Description("Envelope Making")]
        EnvelopeMaking = 43,
        [EnumMember]
        [Description("Plate Making CTP")]
        PlateMakingCTP = 44,
        [EnumMember]
        [Description("Addl. Raw Material")]
        AddlRawMaterial = 45,
        [EnumMember]
        [Description("Wrapper Pasting (Pinning)")]
        WrapperPastingPinning = 46,
        [EnumMember]
        [Description("Wrapper Pasting (News)")]
        WrapperPastingNews = 47,
        /// <summary>
        /// The Description contains an ampersand, which must be escaped wherever the text is
        /// written into XML or HTML.
        /// </summary>
        [EnumMember]
        [Description("Multiples (P&F)")]
        MultiplesPnF = 48,
        /// <summary>
        /// The member is named CPTWrapper but its Description reads CTP Wrapper, so name-based and
        /// description-based lookups spell it differently.
        /// </summary>
        [EnumMember]
        [Description("CTP Wrapper")]
        CPTWrapper = 49,
        [EnumMember]
        [Description("Paper Master")]
        PaperMaster = 50,
        /// <summary>
        /// None sits at 51, in the middle of the codes rather than at an end, so it cannot serve as
        /// a lower or upper bound in range checks.
        /// </summary>
        [EnumMember]
        [Description("None")]
        None = 51,
        [EnumMember]
        [Description("Additional RM 1")]
        AdditionalRM1 = 52,
        [EnumMember]
        [Description("Additional RM 2")]
        AdditionalRM2 = 53,
        [EnumMember]
        [Description("Additional RM 3")]
        AdditionalRM3 = 54,
        [EnumMember]
        [Description("Additional RM 4")]
        AdditionalRM4 = 55,
        [EnumMember]
        [Description("Additional RM 5")]
        AdditionalRM5 = 56,
        [EnumMember]
        [Description("Additional RM 6")]
        AdditionalRM6 = 57,
        [EnumMember]
        [Description("Sticker Pasting")]
        StickerPasting = 58,
        [EnumMember]
        [Description("Numbering")]
        Numbering = 59,
        [EnumMember]
        [Description("Semi-Stiff Binding")]
        SemiStiffBinding = 60,
        [EnumMember]
        [Description("Printing")]
        Printing = 61,
        [EnumMember]
        [Description("Authors")]
        Authors = 62,
        [EnumMember]
        [Description("Advertisement Expenditure")]
        AdvertisementExpenditure = 63,
        [EnumMember]
        [Description("Cost of 132 Col.")]
        Costof132Col = 64,
        [EnumMember]
        [Description("Cost of 80 Col . 2 Part")]
        Costof80Col2Part = 65,
        [EnumMember]
        [Description("Cost of BDG Mtls.")]
        CostofBDGMtls = 66,
        [EnumMember]
        [Description("Cost of Cashmemo")]
        CostofCashmemo = 67,
        [EnumMember]
        [Description("Cost of Jackets")]
        CostofJackets = 68,
        [EnumMember]
        [Description("Cost of Renewal Form")]
        CostofRenewalForm = 69,
        [EnumMember]
        [Description("GST - Binding")]
        GSTBinding = 70,
        [EnumMember]
        [Description("GST - Printing")]
        GSTPrinting = 71,
        [EnumMember]
        [Description("Hologram Sticker")]
        HologramSticker = 72,
        [EnumMember]
        [Description("Label 40 mm")]
        Label40mm = 73,
        [EnumMember]
        [Description("Label 50 mm")]
        Label50mm = 74,
        /// <summary>
        /// The 3 percent exists only in the name and Description; the code itself stores no rate.
        /// </summary>
        [EnumMember]
        [Description("Payment Gateway Charges 3%")]
        PaymentGatewayCharges3Percent = 75,
        [EnumMember]
        [Description("Postage for Inland Letters")]
        PostageforInlandLetters = 76,
        [EnumMember]
        [Description("Postage for S-News")]
        PostageforSNews = 77,
        [EnumMember]
        [Description("Proof Reading")]
        ProofReading = 78,
        [EnumMember]
        [Description("ST on Film Processing - Text")]
        STonFilmProcessingText = 79,
        [EnumMember]
        [Description("ST on Film Processing - Wrapper")]
        STonFilmProcessingWrapper = 80,
        [EnumMember]
        [Description("Translators - Text")]
        TranslatorsText = 81,
        [EnumMember]
        [Description("ST- Text")]
        STText = 82,
        [EnumMember]
        [Description("ST- Binding")]
        STBinding = 83,
    }

    /// <summary>
    /// Why an order is locked, in a byte. The unlocked state is a member, NotLocked at 4, rather
    /// than 0, so a field left at 0 is neither locked nor NotLocked.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum LockedReason : byte
    {
        [EnumMember]
        [Description("Payment is pending")]
        PaymentPending = 1,
        [EnumMember]
        [Description("Order is invalid")]
        InvalidOrder = 2,
        [EnumMember]
        [Description("Update is pending")]
        UpdatePending = 3,
        [EnumMember]
        [Description("")]
        NotLocked = 4
    }

    /// <summary>
    /// Mail categories in a short. Members without an explicit value count up from the one before,
    /// so PaymentBill is 2 and Registration 3, and Normal follows AdCampaign at 6.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum MailPriority : short
    {
        [EnumMember]
        AppAlarm = 1,
        [EnumMember]
        PaymentBill,
        [EnumMember]
        Registration,
        [EnumMember]
        Sale,
        [EnumMember]
        Renewal = 4,
        [EnumMember]
        AdCampaign = 5,
        [EnumMember]
        Normal
    }

    /// <summary>
    /// Origin of a message, byte codes 1 to 3. TaltevoNews is 3 here but 6 in DepartmentType, so
    /// converting between the two by number gives a different member.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.zenmeto.com")]
    public enum MessageSourceType : byte
    {
        [EnumMember]
        Order = 1,
        [EnumMember]
        Support = 2,
        [EnumMember]
        TaltevoNews = 3
    }
}
