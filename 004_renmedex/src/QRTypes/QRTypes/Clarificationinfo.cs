/*
 * Two data contracts. ClarificationQueryInfo holds a query with its subject, period, terms
 * acceptance and captcha response. ClarificationInfo is the full record, with customer details,
 * dates, status, assignment and subscription fields. Neither declares a namespace, so both use the
 * default data-contract namespace derived from the CLR namespace.
 */
using System;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace QRTypes
{
    [DataContract]
    public class ClarificationQueryInfo
    {
        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Designation { get; set; }

        [DataMember]
        public string Department { get; set; }

        [DataMember]
        public string Query { get; set; }

        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// Nullable, so an omitted value (null) can be told apart from an explicit false.
        /// </summary>
        [DataMember]
        public bool? TermsAccepted { get; set; }

        /// <summary>
        /// Serialized under the lowercase member name 'period', exactly as the property is named.
        /// </summary>
        [DataMember]
        public Pertainingperiods? period { get; set; }

        [DataMember]
        public string CaptchResponse { get; set; }
    }

    [DataContract]
    public class ClarificationInfo
    {
        [DataMember]
        public long? ID { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string CustomerEmail { get; set; }

        [DataMember]
        public string CustomerDesignation { get; set; }

        [DataMember]
        public string CustomerDepartment { get; set; }

        [DataMember]
        public string TicketNo { get; set; }

        [DataMember]
        public DateTime SubmissionDate { get; set; }

        [DataMember]
        public DateTime? ReplyDate { get; set; }

        /// <summary>
        /// Not nullable, so an unset Expiry holds DateTime.MinValue, unlike the nullable ReplyDate.
        /// </summary>
        [DataMember]
        public DateTime Expiry { get; set; }

        [DataMember]
        public ClarificationStatus Status { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public Pertainingperiods? period { get; set; }

        [DataMember]
        public Int16? SubjectID { get; set; }

        [DataMember]
        public long? ForumPID { get; set; }

        [DataMember]
        public long? ReceiptID { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        [DataMember]
        public string Assignedto { get; set; }

        [DataMember]
        public double? DurationHours { get; set; }

        [DataMember]
        public Int16? Category { get; set; }

        /// <summary>
        /// Defaults to a fixed identifier string only for objects built in code; a data-contract
        /// serializer skips the initializer, so an omitted value deserializes as null.
        /// </summary>
        [DataMember]
        public string IAPRef { get; set; } = "com.swamypublishers.spapp.askswbasic";

        [DataMember]
        public long? IAPRefID { get; set; }

        [DataMember]
        public AppSchemeType? SubscriptionScheme { get; set; }
    }
}
