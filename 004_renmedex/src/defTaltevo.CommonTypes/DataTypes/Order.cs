using OMTypes;
using Taltevo.CommonTypes.BusinessAssets;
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
