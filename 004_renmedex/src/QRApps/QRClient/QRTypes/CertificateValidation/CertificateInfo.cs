/*
 * Defines three certificate-validation payloads. CertificateInfo is the state of one certificate:
 * who validated it, where it was dispatched, its code, attempt count, expiry and coupon dates.
 * CertificateValidationRequest names the user by numeric ID, the certificate, a title code and a
 * captcha value.
 */
using System;
using System.Runtime.Serialization;

[DataContract]
public class CertificateInfo
{
    [DataMember]
    public string ValidatedBy { get; set; }

    [DataMember]
    public string DispatchedTo { get; set; }

    [DataMember]
    public string SeqNo { get; set; }

    [DataMember]
    public string ValidationCode { get; set; }

    [DataMember]
    public bool IsValidated { get; set; }

    [DataMember]
    public int Attempts { get; set; }

    [DataMember]
    public DateTime ExpiresOn { get; set; }

    [DataMember]
    public bool AskSellerDetails { get; set; }

    [DataMember]
    public bool IsValidationAttempted { get; set; }

    [DataMember]
    public string ThroughAgency { get; set; }

    [DataMember]
    public DateTime CouponUntil { get; set; }
}

[DataContract]
public class CertificateValidationRequest
{
    [DataMember]
    public long UserID { get; set; }

    [DataMember]
    public string CertID { get; set; }

    [DataMember]
    public string TitleCode { get; set; }

    [DataMember]
    public string gCaptcha { get; set; }
}

/// <summary>
/// Names the user by an email string rather than the long UserID that CertificateValidationRequest
/// uses, and carries the same CertID.
/// </summary>
public class AppCertificateValidationRequest
{
    [DataMember]
    public string UserEmail { get; set; }
    [DataMember]
    public string CertID { get; set; }
}
