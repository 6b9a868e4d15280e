using ComponentPro.Security.Certificates;

namespace ComponentPro.Security.Cryptography.Pkcs
{
  /// <summary>
  /// Stores information about the validation status of a (S)MIME signature.
  /// </summary>
  internal class SignatureValidationResult
  {
    private SignatureValidationStatus status;
    private CertificateVerificationStatus certificateStatus;

    /// <summary>
    /// Gets the signature validation status.
    /// </summary>
    /// <value>A member of the <see cref="SignatureValidationStatus"/> enumeration.</value>
    public SignatureValidationStatus Status { get { return status; } }

    /// <summary>
    /// Gets the status of the certificate chain verification process.
    /// </summary>
    /// <value>A member of the <see cref="CertificateVerificationStatus"/> enumeration.</value>
    public CertificateVerificationStatus CertificateStatus { get { return certificateStatus; } }

    /// <summary>
    /// Checks whether the signature is valid.
    /// </summary>
    /// <value>true if the signature is valid; otherwise, false.</value>
    public bool IsValid { get { return status == 0; } }

    internal SignatureValidationResult() {}

    /// <summary>
    /// Statuses are flags combined with OR. Nothing here ever clears one, so a result only
    /// accumulates problems.
    /// </summary>
    internal void AddStatus(SignatureValidationStatus value) { status |= value; }
    
    /// <summary>
    /// Both flag sets are OR'ed in, so a problem recorded on either side survives the merge.
    /// </summary>
    internal void Merge(SignatureValidationResult other)
    {
      status |= other.status;
      certificateStatus |= other.certificateStatus;
    }

    internal void AddCertificateResult(ValidationResult result)
    {
      certificateStatus |= result.Status;
      // A certificate chain that fails verification also marks the signature itself as not valid,
      // besides recording the chain flags.
      if(!result.Valid)
        status |= SignatureValidationStatus.CertificateNotValid;
    }
  }
}
