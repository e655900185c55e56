/*
 * Defines the contracts the app exchanges with the account service: session proof, password
 * recovery, reset and change, sign-up results, pings and PDF download requests. The three password
 * requests share AppForgotPassword as their base, so each carries the user's email and device
 * along with its own fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    /// <summary>Proves a stored session to the account service.</summary>
    [DataContract]
    [Serializable]
    public class AppAuthInfo
    {
        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public string Hash { get; set; }

        [DataMember]
        public string UUID { get; set; }

        [DataMember]
        public string AppVersion { get; set; }
    }

    /// <summary>
    /// Base of the password requests; it names the account by email and gives the device that is
    /// asking.
    /// </summary>
    [DataContract]
    [Serializable]
    public class AppForgotPassword
    {
        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public DeviceInfo DeviceInfo { get; set; }
    }

    [DataContract]
    [Serializable]
    public class AppResetPassword : AppForgotPassword
    {
        /// <summary>
        /// The reset code, new password and its confirmation travel together. This type does not
        /// compare the two passwords itself.
        /// </summary>
        [DataMember]
        public string ResetCode { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string ConfirmPassword { get; set; }
    }

    [DataContract]
    [Serializable]
    public class AppUpdatePassword : AppForgotPassword
    {
        /// <summary>
        /// Carries the current password as well as the new pair, so the change request holds old
        /// and new together.
        /// </summary>
        [DataMember]
        public string OldPassword { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string ConfirmPassword { get; set; }
    }

    [DataContract]
    [Serializable]
    public class SignupResult
    {
        /// <summary>
        /// A list rather than a single account, so one result can report several accounts.
        /// </summary>
        [DataMember]
        public IList<UserAccount> Users { get; set; }
    }

    [DataContract]
    [Serializable]
    public class PingResponse
    {
        [DataMember]
        public bool IsValid { get; set; }

        /// <summary>
        /// The server's clock in UTC, which the caller can compare with its own time.
        /// </summary>
        [DataMember]
        public DateTime ServerTimeUtc { get; set; }
    }

    /// <summary>A request for a content item's PDF, mailed when it is ready.</summary>
    [DataContract]
    [Serializable]
    public class AppDownloadRequest
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public long PID { get; set; }

        /// <summary>
        /// The entity type is sent as a raw short here, while other contracts use the EntityType
        /// enum.
        /// </summary>
        [DataMember]
        public short EntityType { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Scheme { get; set; }

        [DataMember]
        public string IAPTransaction { get; set; }

        [DataMember]
        public string UUID { get; set; }

        [DataMember]
        public DateTime RequestedUTC { get; set; }

        [DataMember]
        public string URL { get; set; }

        [DataMember]
        public string Status { get; set; }
    }
}
