/*
 * Lists the stages of a clarification request, stored as a byte, with display text in Description
 * attributes.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace QRTypes
{
    [DataContract]
    public enum ClarificationStatus : byte
    {
        [EnumMember]
        [Description("Pending Approval")]
        PendingApproval = 1,
        /// <summary>
        /// Declared second but numbered 5, so ordering by value puts it after Answered (4), not
        /// next to PendingApproval (1).
        /// </summary>
        [EnumMember]
        [Description("Approved")]
        ApprovedForReply = 5,
        [EnumMember]
        [Description("Pending Reply")]
        PendingReply = 2,
        [EnumMember]
        [Description("Rejected")]
        Rejected = 3,
        [EnumMember]
        [Description("Answered")]
        Answered = 4,
        /// <summary>
        /// Its Description shortens the name, so the display text "Assigned" stands for
        /// AssignedForReply.
        /// </summary>
        [EnumMember]
        [Description("Assigned")]
        AssignedForReply = 6,
        // A status the pages name and the enum did not have
        [EnumMember]
        ReadyForCustomerReply = 7
    }
}
