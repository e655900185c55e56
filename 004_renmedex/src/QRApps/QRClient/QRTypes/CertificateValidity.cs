/*
 * Reports the outcome of a certificate check, covering validity, attempt count, a spurious flag
 * and a seller-details flag.
 */
using System.Runtime.Serialization;

[DataContract]
public class CertificateValidity
{

    public CertificateValidity()
    {
    }

    /// <summary>
    /// IsSpurious defaults to false here, and AskSellerDetails is not set by either constructor, so
    /// it stays false until assigned.
    /// </summary>
    public CertificateValidity(bool isValid, int attempts, bool isSpurious = false)
    {
        IsValid = isValid;
        Attempts = attempts;
        IsSpurious = isSpurious;
    }

    [DataMember]
    public bool IsValid { get; set; }

    [DataMember]
    public int Attempts { get; set; }

    [DataMember]
    public bool IsSpurious { get; set; }

    [DataMember]
    public bool AskSellerDetails { get; set; }
}
