/*
 * Returns an order code, a sub code and gateway information after a sale.
 */
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace QRModels.Services
{
    [DataContract]
    public class SaleResult
    {

        [DataMember]
        public string OrderCode { get; set; }

        [DataMember]
        public long SubCode { get; set; }

        [DataMember]
        public PaymentGatewayInfo GatewayInfo;

        /// <summary>
        /// Has no DataMember, so a DataContractSerializer leaves it out of the result.
        /// </summary>
        public bool billingInfoRequired { get; set; }
    }
}
