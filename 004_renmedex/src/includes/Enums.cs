/*
 * Shared enumerations for order, payment, subscription, stock, tax, transaction and reporting
 * code. Most are marked as data contracts so their values can cross service boundaries. Where
 * members carry EnumMember, DataContractSerializer writes the member name, so renaming a member
 * changes the wire form while renumbering changes what casts and stored integers map to. Several
 * enums use a narrower underlying type (byte or short), which limits the values they can hold.
 * Only Title defines a member for zero, so default(T) of every other enum here is an unnamed
 * value.
 */
namespace Taltevo.CommonTypes
{
	using System;
	using System.Runtime.Serialization;
	using System.ComponentModel;

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum NotificationStatus : short
	{
		NotDone = 1,
		/// <summary>
		/// 1 &lt;&lt; 1 evaluates to 2 at compile time, so the members run 1, 2, 3; ByLetter's 3
		/// equals NotDone | ByEmail bitwise, but with no Flags attribute each member is read as a
		/// whole value, not a bit set.
		/// </summary>
		ByEmail = 1 << 1,
		ByLetter = 3
	}

	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum ObjectState
	{
		[EnumMember]
		Added = 1,
		[EnumMember]
		Modified = 2,
		[EnumMember]
		Unchanged = 3,
		[EnumMember]
		Deleted = 4
	}

	/// <summary>
	/// Values run 1 to 11 with no gaps. OrderStatus2 below reuses several of these names at
	/// different numbers (Dispatched is 4 here and 3 there, Closed is 9 here and 15 there), so
	/// convert between the two by name, never by casting.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum OrderStatus
	{
		[EnumMember]
		[Description("Order Received")]
		OrderReceived = 1,
		[EnumMember]
		[Description("Payment Pending")]
		PaymentPending = 2,
		[EnumMember]
		[Description("Processing")]
		Processing = 3,
		[EnumMember]
		[Description("Dispatched")]
		Dispatched = 4,
		[EnumMember]
		[Description("Cancelled")]
		Cancelled = 5,
		[EnumMember]
		[Description("Payment Rejected")]
		PaymentRejected = 6,
		[EnumMember]
		[Description("Payment Received")]
		PaymentReceived = 7,
		[EnumMember]
		[Description("Article Returned")]
		ArticleReturned = 8,
		[EnumMember]
		[Description("Closed")]
		Closed = 9,
		[EnumMember]
		[Description("Payment Pending Approval")]
		PaymentPendingApproval = 10,
		[EnumMember]
		[Description("Partial Payment Received")]
		PartialPaymentReceived = 11
	}

	/// <summary>
	/// Members 1 to 12 carry a Description for display text; Delivered, Completed and Closed (13 to
	/// 15) carry only EnumMember.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum OrderStatus2
	{
		[EnumMember]
		[Description("Order Received")]
		OrderReceived = 1,

		[EnumMember]
		[Description("Pending Dispatch")]
		PendingDispatch = 2,

		[EnumMember]
		[Description("Dispatched")]
		Dispatched = 3,

		[EnumMember]
		[Description("Cancelled")]
		Cancelled = 4,

		[EnumMember]
		[Description("Returned")]
		Returned = 5,

		[EnumMember]
		[Description("Cancelled/Modified")]
		CancelledForModification = 6,

		[EnumMember]
		[Description("No Order")]
		NoOrder = 7,

		[EnumMember]
		[Description("Waiting For LRA Details")]
		WaitingForLRADetails = 8,

		[EnumMember]
		[Description("Processing")]
		Processing = 9,

		[EnumMember]
		[Description("Pending Return")]
		PendingReturn = 10,

		/// <summary>
		/// The display text "Packed" differs from the member name, as does "Cancelled/Modified"
		/// above, so matching on the Description string and matching on the name give different
		/// keys.
		/// </summary>
		[EnumMember]
		[Description("Packed")]
		GeneratePackingSlip = 11,

		[EnumMember]
		[Description("Pending Dealer Confirmation")]
		PendingDealerConfirmation = 12,
        [EnumMember]
        Delivered = 13,
        [EnumMember]
        Completed = 14,
        [EnumMember]
        Closed = 15
    }

	/// <summary>
	/// Backed by byte, so every value must stay within 0 to 255. 13 is unassigned: the sequence
	/// jumps from Other (12) to OnlineChallanBased (14), and casting 13 gives an unnamed value.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum PaymentMode : byte
	{
		[EnumMember]
		[Description("Cheque")]
		Cheque = 1,

		[EnumMember]
		[Description("Demand Draft")]
		DemandDraft = 2,

		[EnumMember]
		[Description("Cash On Delivery")]
		CashOnDelivery = 3,

		[EnumMember]
		[Description("Credit Card")]
		CreditCard = 4,

		[EnumMember]
		[Description("PayTM")]
		PayTM = 5,

		[EnumMember]
		[Description("NEFT")]
		NEFT = 6,

		[EnumMember]
		[Description("E M O")]
		EMO = 7,

		[EnumMember]
		[Description("Online")]
		Online = 8,

		[EnumMember]
		[Description("Cash")]
		Cash = 9,

		[EnumMember]
		[Description("Money Order")]
		MoneyOrder = 10,

		[EnumMember]
		[Description("From Credit")]
		FromCredit = 11,

		[EnumMember]
		[Description("Other")]
		Other = 12,

		[EnumMember]
		[Description("EBS NEFT/RTGS/Challan")]
		OnlineChallanBased = 14,

		[EnumMember]
		[Description("Debit Card")]
		DebitCard = 15,

		[EnumMember]
		[Description("PayTM Cash")]
		PayTMCash = 16,

		[EnumMember]
		[Description("Through Bank")]
		ThroughBank = 17,

		[EnumMember]
		[Description("Cash Deposit")]
		CashDeposit = 18,

		[EnumMember]
		[Description("Seller Account")]
		SellerAccount = 19,

		[EnumMember]
		[Description("Paynimo")]
		Paynimo = 20,

		[EnumMember]
		[Description("Razor Pay")]
		RazorPay = 21
	}

	/// <summary>
	/// Its numbers are independent of PaymentMode: Online is 8 there and 2 here, and Cash is 9
	/// there and 3 here, so neither enum can be cast into the other.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum PaymentModeGroup : byte
	{
		[EnumMember]
		[Description("Bank Documents")]
		BankDocuments = 1,

		[EnumMember]
		[Description("Online")]
		Online = 2,

		[EnumMember]
		[Description("Cash")]
		Cash = 3,

		[EnumMember]
		[Description("Card")]
		Card = 4,

		[EnumMember]
		[Description("Wallet")]
		Wallet = 5,

		[EnumMember]
		[Description("ECS")]
		ECS = 6,

		[EnumMember]
		[Description("MO")]
		MO = 7
	}

	/// <summary>
	/// Byte-backed; 13 is unassigned, so PartlyReceived sits at 14, directly after Progress at 12.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum PaymentStatus : byte
	{
		[EnumMember]
		[Description("Pending")]
		Pending = 1,

		[EnumMember]
		[Description("Success")]
		Success = 2,

		[EnumMember]
		[Description("Rejected")]
		Rejected = 3,

		[EnumMember]
		[Description("Pending apporval from gateway")]
		PendingGatewayApporval = 4,

		[EnumMember]
		[Description("Invalid payment")]
		Invalid = 5,

		[EnumMember]
		[Description("Payment Cancelled")]
		Cancelled = 6,

		[EnumMember]
		[Description("Cancel in progress")]
		Cancelling = 7,

		[EnumMember]
		[Description("Capture in progress")]
		Capturing = 8,

		[EnumMember]
		[Description("Refund in progress")]
		Refunding = 9,

		[EnumMember]
		[Description("Refunded")]
		Refunded = 10,

		[EnumMember]
		[Description("Unknown")]
		Unknown = 11,

		[EnumMember]
		[Description("Progress")]
		Progress = 12,

		[EnumMember]
		[Description("Partly Received")]
		PartlyReceived = 14
	}

	/// <summary>
	/// EnumMember has no Value, so the serialized names are exactly these, including the lower-case
	/// start of perUnit and perThousand.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum RateSystem
	{
		[EnumMember]
		perUnit = 1,

		[EnumMember]
		perThousand = 2,

		[EnumMember]
		Fixed = 3
	}

	/// <summary>
	/// None is 1, not 0, so it is not the default value of the type; default(RawMaterialType), or a
	/// zero cast in, is an unnamed value rather than None.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum RawMaterialType : short
	{
		[EnumMember]
		[Description("None")]
		None = 1,

		[EnumMember]
		[Description("Board")]
		Board = 2,

		[EnumMember]
		[Description("End Paper")]
		EndPaper = 3,

		[EnumMember]
		[Description("Instruction Page")]
		InstructionPage = 4,

		[EnumMember]
		[Description("Loose Forms")]
		LooseForms = 5,

		[EnumMember]
		[Description("Miscellaneous")]
		Miscellaneous = 6,

		[EnumMember]
		[Description("OTHER PUBLISHERS")]
		OTHERPUBLISHERS = 7,

		[EnumMember]
		[Description("Packing Kraft")]
		PackingKraft = 8,

		[EnumMember]
		[Description("Paper")]
		Paper = 9,

		[EnumMember]
		[Description("RM for Registers")]
		RMRegisters = 10,

		[EnumMember]
		[Description("Stationery")]
		Stationery = 11,

		[EnumMember]
		[Description("Wrapper - F.G.")]
		WrapperFG = 12,

		[EnumMember]
		[Description("Wrapper - R.M.")]
		WrapperRM = 13
	}

	/// <summary>
	/// Unlike its neighbours, this DataContract sets no Namespace, so its contract namespace is the
	/// serializer's default built from the CLR namespace.
	/// </summary>
	[DataContract]
	public enum RentalType
	{
		[EnumMember]
		ShortTerm = 1,

		[EnumMember]
		MediumTerm = 2,

		[EnumMember]
		Annual = 3,

		[EnumMember]
		PerpetualFallback = 4
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum RoleType : byte
	{
		[EnumMember]
		SystemAdmin = 1,

		[EnumMember]
		SystemUser = 2
	}

	/// <summary>
	/// Delete and Cancel are 3 and 4 here but 2 and 3 in RowStatus below, so map between the two
	/// enums by name.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum RowOperation : short
	{
		[EnumMember]
		New = 1,

		[EnumMember]
		Edit = 2,

		[EnumMember]
		Delete = 3,

		[EnumMember]
		Cancel = 4
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum RowStatus : short
	{
		[EnumMember]
		Added = 1,

		[EnumMember]
		Delete = 2,

		[EnumMember]
		Cancel = 3
	}

	/// <summary>
	/// This contract namespace uses the https scheme, unlike the other enums here. The namespace
	/// string is part of the serialized qualified name, so it must match exactly what the other
	/// side of the contract expects.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "https://www.ordersvc.example")]
	public enum SalesAdditionalReportType
	{
		[EnumMember]
		[Description("Product-wise Sales")]
		ProductwiseSales = 1,

		[EnumMember]
		[Description("Customer-wise Sales")]
		CustomerwiseSales = 2,

		[EnumMember]
		[Description("Customer Address Labels")]
		CustomerAddressLabel = 3,

		[EnumMember]
		[Description("Sales Value Cust. Type")]
		SalesValueCustType = 4,

		[EnumMember]
		[Description("Sales Value Dispatch mode")]
		SalesValueDispMode = 5,

		[EnumMember]
		[Description("Discounts")]
		Discounts = 6,

		[EnumMember]
		[Description("HandBook Comparative")]
		HandBookComparative = 7
	}

	/// <summary>
	/// Carries no DataContract or Serializable attribute, so it is a plain enum outside the
	/// data-contract set in this file.
	/// </summary>
	public enum SearchResultType
	{
		Nano = 1,

		Micro = 2,

		Slim = 3,

		Detail = 4
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum SlotTimes : short
	{
		/// <summary>
		/// 05 is an ordinary decimal literal equal to 5; C# has no octal literals, so the leading
		/// zero changes nothing.
		/// </summary>
		[EnumMember]
		Morning = 05,

		[EnumMember]
		Afternoon = 14,

		[EnumMember]
		Night = 21
	}

	/// <summary>
	/// As in RawMaterialType, None is 1. A zero read from storage or an uninitialised field is
	/// therefore not None and needs its own check if it can occur.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum StockValuationMethodType : short
	{
		[EnumMember]
		[Description("None")]
		None = 1,

		[EnumMember]
		[Description("Weighted Average")]
		WeightedAverage = 2,

		[EnumMember]
		[Description("F.I.F.O.")]
		FIFO = 3,

		[EnumMember]
		[Description("L.I.F.O.")]
		LIFO = 4
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum SubTransEditOperation
	{
		[EnumMember]
		[Description("Period Update")]
		ShiftPeriod = 1,
	}

	/// <summary>
	/// Members here carry only a Description; each display text is shorter than the member name,
	/// e.g. ChangeDispatchMode shows as "DM Change".
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum SubTransType : short
	{
		[Description("New")]
		NewSubscription = 1,

		[Description("Renewal")]
		Renewal = 2,

		[Description("DM Change")]
		ChangeDispatchMode = 3,

		[Description("Addl. copies")]
		AdditionalCopies = 4,

		[Description("Extension")]
		PeriodExtension = 5
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum SubscriptionJournalType : short
	{
		[EnumMember]
		[Description("Taltevo News")]
		TaltevoNews = 1,

		/// <summary>
		/// The member name and its display text differ; the serializer writes the name, while the
		/// Description supplies what is shown.
		/// </summary>
		[EnumMember]
		[Description("Taltevo ENews")]
		CalroVex = 2
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum SubscriptionStatus : byte
	{
		[EnumMember]
		[Description("Live")]
		Live = 1,

		[EnumMember]
		[Description("Payment Pending")]
		PaymentPending = 2,

		[EnumMember]
		[Description("Expired")]
		Expired = 3,

		[EnumMember]
		[Description("Payment Rejected")]
		PaymentRejected = 4,

		[EnumMember]
		[Description("Inactive")]
		Inactive = 5
	}

	/// <summary>
	/// Live and Expired reuse the numbers of SubscriptionStatus (1 and 3), but Renewed's 2 is
	/// PaymentPending there. Casting SubscriptionStatusCount.Renewed to SubscriptionStatus
	/// therefore yields PaymentPending.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum SubscriptionStatusCount
	{
		[EnumMember]
		[Description("Live")]
		Live = 1,

		[EnumMember]
		[Description("Expired")]
		Expired = 3,

		/// <summary>
		/// Declared last but numbered 2, so ordering by value puts Renewed between Live and
		/// Expired.
		/// </summary>
		[EnumMember]
		[Description("Renewed")]
		Renewed = 2
	}

	/// <summary>
	/// Same names as the last three TaxType members but different numbers: TaxType.IGST is 4, and
	/// casting it here gives the unnamed value 4, not IGST (7). Convert between the two by name.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum TaxSubType
	{
		[EnumMember]
		[Description("IGST")]
		IGST = 7,

		[EnumMember]
		[Description("CGST")]
		CGST = 8,

		[EnumMember]
		[Description("SGST")]
		SGST = 9
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum TaxType
	{
		[EnumMember]
		[Description("Sales Tax")]
		SalesTax = 1,

		[EnumMember]
		[Description("VAT")]
		VAT = 2,

		[EnumMember]
		[Description("Service Tax")]
		ServiceTax = 3,

		[EnumMember]
		[Description("IGST")]
		IGST = 4,

		[EnumMember]
		[Description("CGST")]
		CGST = 5,

		[EnumMember]
		[Description("SGST")]
		SGST = 6
	}

	/// <summary>
	/// The only enum in this file with a zero member, so default(Title) is None. Values 5 and 8 are
	/// unassigned, so casting them gives unnamed titles.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum Title : byte
	{
		[EnumMember]
		[Description("")]
		None = 0,

		[EnumMember]
		[Description("Mr")]
		Mister = 1,

		[EnumMember]
		[Description("Mrs")]
		Mistress = 2,

		[EnumMember]
		[Description("Ms")]
		Miss = 3,

		[EnumMember]
		[Description("M/S")]
		Messrs = 4,

		[EnumMember]
		[Description("Supt.")]
		Superintend = 6,

		[EnumMember]
		[Description("Sec.")]
		Secretary = 7,

		[EnumMember]
		[Description("Dr")]
		Doctor = 9,

		[EnumMember]
		[Description("Lt")]
		Lieutenant = 10,

		[EnumMember]
		[Description("Cmdr")]
		Commander = 11,

		[EnumMember]
		[Description("Rev")]
		Reverence = 12
	}

	/// <summary>
	/// Costing jumps to 30 after GroupCollection at 16, leaving 17 to 29 unassigned. Group numbers
	/// do not line up with TransactionMasterType (SaleOrder is 10 here and 20 there), so the two
	/// enums cannot be cast into each other.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum TransactionGroup : short
	{
		[EnumMember]
		[Description("Purchase Order")]
		PurchaseOrder = 1,

		[EnumMember]
		[Description("Cancel Purchase Order")]
		CancelPurchaseOrder = 2,

		[EnumMember]
		[Description("Stock Transfer")]
		StockTransfer = 3,

		[EnumMember]
		[Description("Goods Receipt Notes")]
		GoodsReceiptNotes = 4,

		[EnumMember]
		[Description("Goods Issue Notes")]
		GoodsIssueNotes = 5,

		[EnumMember]
		[Description("Production Order")]
		ProductionOrder = 6,

		[EnumMember]
		[Description("Item")]
		Item = 7,

		[EnumMember]
		[Description("BOM")]
		BOM = 8,

		[EnumMember]
		[Description("Job Order")]
		JobOrder = 9,

		[EnumMember]
		[Description("Order")]
		SaleOrder = 10,

		[EnumMember]
		[Description("Subscription")]
		Subscription = 11,

		[EnumMember]
		[Description("Provisional Goods Issue Notes")]
		ProvisionalGoodsIssueNotes = 12,

		[EnumMember]
		[Description("Cancel Provisional Goods Issue Notes")]
		CancelProvisionalGoodsIssueNotes = 13,

		[EnumMember]
		[Description("App Subscription")]
		AppSubscription = 14,

		[EnumMember]
		[Description("Invoice")]
		Invoice = 15,

		[EnumMember]
		[Description("Group Collection")]
		GroupCollection = 16,

		[EnumMember]
		[Description("Costing")]
		Costing = 30
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum TransactionMasterType : short
	{
		/// <summary>
		/// Numbering starts at 2, so neither 0 nor 1 names a member.
		/// </summary>
		[EnumMember]
		[Description("Finished Goods Purchase Order")]
		FinishedGood = 2,

		[EnumMember]
		[Description("Raw Material Purchase Order")]
		RawMaterial = 3,

		[EnumMember]
		[Description("General Purchase Order")]
		General = 4,

		[EnumMember]
		[Description("Asset Purchase Order")]
		Asset = 5,

		[EnumMember]
		[Description("Finished Goods Cancel Purchase Order")]
		FinishedGoodCancelPO = 6,

		[EnumMember]
		[Description("Raw Material Cancel Purchase Order")]
		RawMaterialCancelPO = 7,

		[EnumMember]
		[Description("General Cancel Purchase Order")]
		GeneralCancelPO = 8,

		[EnumMember]
		[Description("Asset Cancel Purchase Order")]
		AssetCancelPO = 9,

		[EnumMember]
		[Description("Inter Branch Stock Transfer")]
		InterBranch = 10,

		[EnumMember]
		[Description("Inter Department Stock Transfer")]
		InterDepartment = 11,

		[EnumMember]
		[Description("Inter Branch Stock Receipt")]
		InterBranchReceipt = 12,

		[EnumMember]
		[Description("Inter Department Stock Receipt")]
		InterDepartmentReceipt = 13,

		[EnumMember]
		[Description("Goods Receipt Note")]
		GoodsReceiptNotes = 14,

		[EnumMember]
		[Description("Production Order")]
		ProductionOrder = 15,

		[EnumMember]
		[Description("Item")]
		Item = 16,

		[EnumMember]
		[Description("BOM")]
		BOM = 17,

		[EnumMember]
		[Description("Job Order")]
		JobOrder = 18,

		[EnumMember]
		[Description("Goods Issue Note")]
		GoodsIssueNotes = 19,

		[EnumMember]
		[Description("Sale Order")]
		SaleOrder = 20,

		[EnumMember]
		[Description("Subscription")]
		Subscription = 21,

		[EnumMember]
		[Description("Provisional Goods Issue Notes")]
		ProvisionalGoodsIssueNotes = 22,

		[EnumMember]
		[Description("Cancel Provisional Goods Issue Notes")]
		CancelProvisionalGoodsIssueNotes = 23,

		[EnumMember]
		[Description("Sales Invoice")]
		SalesInvoice = 24,

		[EnumMember]
		[Description("Quotation")]
		Quotation = 25,

		[EnumMember]
		[Description("App Subscription")]
		AppSubscription = 26,

		/// <summary>
		/// SaleCollection has the same display text as SaleOrder, so the Description alone does not
		/// tell the two apart; use the member or its value.
		/// </summary>
		[EnumMember]
		[Description("Sale Order")]
		SaleCollection = 27,

		[EnumMember]
		[Description("Money Order")]
		MoneyOrder = 28,

		[EnumMember]
		[Description("Scrapped Issue")]
		ScrappedIssue = 29,

		[EnumMember]
		[Description("Scrapped Receipt")]
		ScrappedReceipt = 30,

		[EnumMember]
		[Description("Complimentary Issue")]
		ComplimentaryIssue = 31,

		[EnumMember]
		[Description("Complimentary Receipt")]
		ComplimentaryReceipt = 32,

		[EnumMember]
		[Description("Costing")]
		Costing = 33,
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum TransactionStatus
	{
		[EnumMember]
		Success = 1,

		[EnumMember]
		Failed = 2,

		[EnumMember]
		NEFTPending = 3
	}

	/// <summary>
	/// Starts at 2 and skips 13, so Kilograms (12) is followed by Money (14). The Description holds
	/// the short unit label shown to users.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum UOMType : short
	{
		[EnumMember]
		[Description("No.")]
		Number = 2,

		[EnumMember]
		[Description("Pkt")]
		Packets = 3,

		[EnumMember]
		[Description("Ream")]
		Reams = 4,

		[EnumMember]
		[Description("Bdl")]
		Bundles = 5,

		[EnumMember]
		[Description("mm")]
		Millimeters = 6,

		[EnumMember]
		[Description("cm")]
		Centimeters = 7,

		[EnumMember]
		[Description("inch.")]
		Inches = 8,

		[EnumMember]
		[Description("feet")]
		Feet = 9,

		[EnumMember]
		[Description("m")]
		Meters = 10,

		[EnumMember]
		[Description("gm")]
		Grams = 11,

		[EnumMember]
		[Description("kg")]
		Kilograms = 12,

		[EnumMember]
		[Description("Rs.")]
		Money = 14,

		[EnumMember]
		[Description("Time Span")]
		Time = 15
	}

	[Serializable]
	[DataContract(Namespace = "http://www.ordersvc.example")]
	public enum VPPMode : short
	{
		Normal = 1,

		PrePayment = 2,

		/// <summary>
		/// The trailing comma after Disabled is legal C# and adds no member.
		/// </summary>
		Disabled = 3,
	}
}
