/*
 * Describes one fee line on an order: its kind, its name and its decimal amount.
 */
using OMTypes;
using Taltevo.CommonTypes;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract]
    public class OrderFee
    {
        [DataMember]
        public FeeType FeeType { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public decimal Amount { get; set; }

    }
}
