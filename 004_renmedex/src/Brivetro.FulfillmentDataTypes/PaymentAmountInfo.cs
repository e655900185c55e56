/*
 * Holds the money breakdown of a payment: stored base amounts, lists of taxes, discounts, charges
 * and fees, and several computed totals. The constructor creates empty Taxes, Discounts,
 * AdditionalCharges and ImplicitTaxes lists so the summing getters start with something to sum,
 * while Fees stays null until assigned. Computed properties keep empty setters, so any value
 * assigned to them, deserialized ones included, is discarded and recalculated on each read.
 */
using System.ComponentModel.DataAnnotations;

namespace Taltevo.CommonTypes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization; // Provides the DataContractAttribute & DataMember Attribute. 	 

	[Serializable]
	[DataContract(Namespace = "http://www.contracts.example")]
	public class PaymentAmountInfo
	{
		public PaymentAmountInfo()
		{
			Taxes = new List<TaxTransInfo>();
			Discounts = new List<Discount>();
			AdditionalCharges = new List<AdditionalCharge>();
            ImplicitTaxes = new List<TaxTransInfo>();
		}
		[DataMember]
		public decimal SubscriptionRate { get; set; }

		[DataMember]
		public decimal Amount { get; set; }

		[DataMember]
		public decimal Postage { get; set; }
				
		[DataMember]
		public decimal LRAReceiptPostage { get; set; }

		[DataMember]
		public decimal Freight { get; set; }

		[DataMember]
		public decimal PackingAndForwarding { get; set; }

		[DataMember]
		public decimal CustomDiscount { get; set; }


		[DataMember]
		public decimal Commission { get; set; }

		[DataMember]
		public decimal ThirdpartyCharges { get; set; }

		[DataMember]
		public IList<Taltevo.CommonTypes.DataTypes.OrderFee> Fees { get; set; }


        [DataMember]
        public IList<Discount> Discounts { get; set; }

        [DataMember]
        public decimal DiscountAmount
        {
            // Sums the stored discount amounts with no rounding; LINQ Sum throws if Discounts has
            // been set to null.
            get { return Discounts.Sum(d => d.Amount); }
            set { }
        }

		[DataMember]
		public IList<TaxTransInfo> Taxes { get; set; }


        [DataMember]
        public IList<TaxTransInfo> ImplicitTaxes { get; set; }



        [DataMember]
		public decimal TaxAmount
		{
			// Rounds with the default midpoint-to-even rule, so taxes of 1.234 and 2.345 sum to
			// 3.579 and read as 3.58.
			get { return Math.Round(Taxes.Sum(t => t.TotalTaxAmount), 2); }
			set {  }
		}

        [DataMember]
		public IList<AdditionalCharge> AdditionalCharges { get; set; }

		[DataMember]
		public decimal AmountNeeded { get; set; }

		[DataMember]
		public decimal Shipping {
			// With Postage 40 and Freight 60 this reads as 100; assigning Shipping changes
			// neither.
			get { return Postage + Freight; }
			set { }
		}

		[DataMember]
		public decimal TotalAmount
		{
			get
			{				
				// Uses the unrounded tax sum, so it can differ from Amount plus TaxAmount by a
				// fraction; Commission, ThirdpartyCharges, CustomDiscount, Fees and ImplicitTaxes
				// are not included.
				return Amount +
					   Postage +
					   Freight +
					   LRAReceiptPostage +
					   PackingAndForwarding +
					   Taxes.Sum(t => t.TotalTaxAmount) +
                       AdditionalCharges.Sum(ac => ac.Amount) +
                       Discounts.Sum(d => d.Amount) +
                       RoundoffAmount;

			}
			set
			{ }

		}
        [DataMember]
        [Display(Name = "Round off (₹)")]
        public decimal RoundoffAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Stored on its own; nothing here keeps it equal to TotalAmount.
        /// </summary>
        [DataMember]
        [Display(Name = "Total (₹)")]
        public decimal TotalPay { get; set; }
        [DataMember]
        public string RupeeInWords { get; set; }

        [DataMember]
        public CouponResult Coupon { get; set; }
    }
}
