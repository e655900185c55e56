/*
 * Describes one named charge with a short identifier and a decimal amount, serialized as a data
 * contract under a fixed contract namespace.
 */
using Taltevo.CommonTypes.DataTypes;

namespace Taltevo.CommonTypes
{
	using System;
	using System.Runtime.Serialization; // Provides the DataContractAttribute & DataMember Attribute. 	 

	[Serializable]
	[DataContract(Namespace = "http://www.contracts.example")]
	public class AdditionalCharge
	{
		[DataMember]
		public short ID { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public decimal Amount { get; set; }
	}
}
