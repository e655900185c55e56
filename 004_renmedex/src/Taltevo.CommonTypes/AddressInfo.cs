/*
 * Holds one postal address as a data contract and renders it as text. Blank parts are dropped so
 * the output has no empty lines.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [Serializable]
    [DataContract(Namespace = "http://www.contracts.example")]
    public class AddressInfo
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Address1 { get; set; }

        [DataMember]
        public string Address2 { get; set; }

        [DataMember]
        public string Address3 { get; set; }

        [DataMember]
        public string Address4 { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Country { get; set; }

        [DataMember]
        public string Pincode { get; set; }

        [DataMember]
        public string LandlinePhone { get; set; }

        [DataMember]
        public string MobilePhone { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Joins the present parts with the separator, which defaults to a newline. ID,
        /// CustomerCode, LandlinePhone and IsDefault are never printed.
        /// </summary>
        public string ToMultiLine(string separator = "\n")
        {
            // City and pincode share one line, joined by " - " when both are present. For example,
            // City "Springfield" and Pincode "12345" give "Springfield - 12345", and a blank
            // pincode leaves just "Springfield".
            var cityLine = string.Join(" - ", new[] { City, Pincode }.Where(s => !string.IsNullOrWhiteSpace(s)));
            // Null, empty or whitespace-only entries are filtered out. An address with only Name
            // and City set gives two lines, and an all-blank address gives an empty string.
            return string.Join(separator, new[] { Name, Address1, Address2, Address3, Address4, cityLine, State, Country, MobilePhone }
                .Where(s => !string.IsNullOrWhiteSpace(s)));
        }
    }
}
