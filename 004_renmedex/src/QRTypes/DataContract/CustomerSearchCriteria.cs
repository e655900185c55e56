/*
 * Holds the filters for a customer search. It adds contact, address, type, status, scheme and item
 * fields to the keyword, date and paging criteria of its base, whose constructor starts both
 * paging properties on one shared 100-item first page.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract]
    [Serializable]
    public class CustomerSearchCriteria : SearchCriteriaBase
    {
        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public string ContactEmail { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string SubscriberName { get; set; }

        [DataMember]
        public string Pincode { get; set; }

        /// <summary>
        /// Numeric bounds for a pincode range, kept apart from the text Pincode match above.
        /// </summary>
        [DataMember]
        public long? FromPincode { get; set; }

        [DataMember]
        public long? ToPincode { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public CustomerType? CustType { get; set; }

        /// <summary>
        /// A list of allowed types, alongside the single CustType value above.
        /// </summary>
        [DataMember]
        public IList<CustomerType> AcceptableCustomerTypes { get; set; }

        /// <summary>
        /// These flags are nullable, so a criterion can stay unset as distinct from false.
        /// </summary>
        [DataMember]
        public bool? IsActive { get; set; }

        [DataMember]
        public bool? HasSubscriptions { get; set; }

        [DataMember]
        public bool? IsTransferred { get; set; }

        [DataMember]
        public short? DiscountSchemeID { get; set; }

        [DataMember]
        public string ItemCode { get; set; }
    }
}
