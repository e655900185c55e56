/*
 * Describes users to and from the account service: the sign-in and registration payloads, the
 * account and customer records it returns, the subscription with where it was bought, and subject
 * listings with their content counts. Registration extends UserCredential and AppSubscription
 * extends AppSchemeInfo, so each also carries its base's fields. Platform gives names to the int
 * stored on a subscription.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Taltevo.CommonTypes.DataTypes;

namespace Taltevo.CommonTypes
{
    /// <summary>
    /// Sign-in payload: email, password and the device signing in.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserCredential
    {
        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public DeviceInfo DeviceInfo { get; set; }
    }

    [Serializable]
    [DataContract]
    public class Registration : UserCredential
    {
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public string ConfirmPassword { get; set; }

        [DataMember]
        public bool AcceptedTermsAndConditions { get; set; }
    }

    /// <summary>The signed-in user: account, device and subscription, as the account service returns them.</summary>
    [Serializable]
    [DataContract]
    public class AppUserDetail
    {
        [DataMember]
        public UserAccount Account { get; set; }

        [DataMember]
        public DeviceInfo Device { get; set; }

        [DataMember]
        public AppSubscription Subscription { get; set; }
    }

    /// <summary>
    /// The account as the service returns it. CustomerDetail carries a fuller customer record with
    /// type, address lines and preferred dispatch mode.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserAccount
    {
        [DataMember]
        public string UserEmail { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Mobile { get; set; }

        [DataMember]
        public bool MobileVerified { get; set; }

        [DataMember]
        public UserDetail CustomerDetail { get; set; }
    }

    [Serializable]
    [DataContract]
    public class UserDetail
    {
        [DataMember]
        public string CustomerCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public CustomerType CustType { get; set; }

        [DataMember]
        public string AddressLine1 { get; set; }

        [DataMember]
        public string AddressLine2 { get; set; }

        [DataMember]
        public string Pin { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public bool MobileNumberIsVerified { get; set; }

        [DataMember]
        public DispatchMode PreferredDispatchMode { get; set; }

        [DataMember]
        public bool FulfilledByTaltevo { get; set; }
    }

    /// <summary>The plan the user is on: the scheme with its access control and validity.</summary>
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class AppSubscription : AppSchemeInfo
    {
        /// <summary>
        /// Either bound of the plan may be null.
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndUTC { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>Where the plan was bought (<see cref="Taltevo.CommonTypes.Platform"/>); none when sold by the publisher.</summary>
        [DataMember]
        public int? Platform { get; set; }
    }

    /// <summary>The app stores that sell subscriptions.</summary>
    public enum Platform
    {
        /// <summary>
        /// These explicit values are the ints stored in AppSubscription.Platform, so renumbering
        /// them would misread plans already stored or sent.
        /// </summary>
        AppStore = 1,
        PlayStore = 2
    }

    /// <summary>
    /// A subject as listed to the app: its short ID, names, an MCQ chapter, flags for acts and
    /// rules, and whether purchase is enabled.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SubjectInfo
    {
        /// <summary>
        /// A short here, while SubjectwiseCount.SubjectID is a long, so IDs passed from this type
        /// to that one widen.
        /// </summary>
        [DataMember]
        public short ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Abbr { get; set; }

        [DataMember]
        public Info Chapter { get; set; }

        [DataMember]
        public bool IsAct { get; set; }

        [DataMember]
        public bool IsRule { get; set; }

        [DataMember]
        public bool EnablePurchase { get; set; }

        /// <summary>The subject's in-app purchases, as JSON.</summary>
        [DataMember]
        public string IAP { get; set; }
    }

    /// <summary>
    /// Per-subject totals for each content kind, keyed by SubjectID. Each count is an int, so a
    /// member missing from the payload stays at zero.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SubjectwiseCount
    {
        [DataMember]
        public long SubjectID { get; set; }

        [DataMember]
        public int TotalLatestOMCount { get; set; }

        [DataMember]
        public int TotalLatestCLCount { get; set; }

        [DataMember]
        public int TotalLatestRFCount { get; set; }

        [DataMember]
        public int TotalValidRuleCount { get; set; }

        [DataMember]
        public int TotalValidActCount { get; set; }

        [DataMember]
        public int TotalScheduleCount { get; set; }

        [DataMember]
        public int TotalFormsCount { get; set; }

        [DataMember]
        public int TotalTablesCount { get; set; }

        [DataMember]
        public int TotalIllustrationCount { get; set; }

        [DataMember]
        public int TotalAppendixCount { get; set; }

        [DataMember]
        public int TotalAnnexureCount { get; set; }
    }
}
