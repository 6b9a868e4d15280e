// Written for the gap: the one-time-password (RFC 2289 S/KEY) hash service that FtpResponseParser.ParseOtpChallenge
// picks from an "otp-md4" or "otp-md5" challenge; the parser only creates it for the algorithm the server names.
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Security.Cryptography
{
    /// <summary>The hash algorithms a one-time-password challenge may name.</summary>
    internal enum HashingAlgorithmId
    {
        Md4,
        Md5,
    }
}

/// <summary>The hash service of a one-time-password login, for the algorithm its challenge names.</summary>
internal sealed class FtpOtp
{
    public FtpOtp(HashingAlgorithmId algorithm)
    {
        Algorithm = algorithm;
    }

    public HashingAlgorithmId Algorithm { get; }
}
