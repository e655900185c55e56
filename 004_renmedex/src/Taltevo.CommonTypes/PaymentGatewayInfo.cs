/*
 * Holds what is needed to send a payer to a payment gateway: the URL with a query string or post
 * parameters, the gateway name, a checksum, a verification key and the payment ID.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Taltevo.CommonTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class PaymentGatewayInfo
    {
        [DataMember]
        public string PaymentVerificationKey { get; set; }

        [DataMember]
        public long PaymentID { get; set; }

        [DataMember]
        public string GatewayURL { get; set; }

        [DataMember]
        public string QueryString { get; set; }

        [DataMember]
        public IDictionary<string, string> PostParameters { get; set; }
        
        [DataMember]
        public string Gateway { get; set; }

        [DataMember]
        public string Checksum { get; set; }
    }
}
