/*
 * Defines the shared fields of a payment record as an abstract data contract, so only derived
 * types can be created: mode, amount and status marked required, plus optional branch, bank,
 * instrument and deposit details, remarks, a correlation key and creation and update timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization; // Provides the DataContractAttribute & DataMember Attribute. 	 
using Taltevo.CommonTypes.DataTypes;

namespace Taltevo.CommonTypes
{
	[Serializable]
	[DataContract(Namespace = "http://www.contracts.example")]
	public abstract class PaymentBaseInfo
	{
		[DataMember]
		public BranchOffice? Branch { get; set; }

		[DataMember]
		[Required]
		public PaymentMode Mode { get; set; }

		[DataMember]
		public string BankName { get; set; }

		[DataMember]
		public string BranchName { get; set; }

		[DataMember]
		public InstrumentCategory? InstrumentCategory { get; set; }

		[DataMember]
		public string InstrumentNumber { get; set; }

		[DataMember]
		public DateTime? InstrumentDate { get; set; }

		[DataMember]
		[Required]
		public decimal Amount { get; set; }

		[DataMember]
		[Required]
		public PaymentStatus Status { get; set; }

		[DataMember]
		public string Remarks { get; set; }

		[DataMember]
		public string CorrelationKey { get; set; }

		/// <summary>
		/// Nullable like Branch and InstrumentCategory, so an unset value stays distinct from zero
		/// or an enum default.
		/// </summary>
		[DataMember]
		public short? DepositBankID { get; set; }

		[DataMember]
		public DateTime? CreatedUTC { get; set; }

		[DataMember]
		public DateTime? UpdatedUTC { get; set; }

	}
}
