/*
 * Holds unprefixed SAML 1.x status code values; StatusCode adds "samlp:" when writing and drops
 * text up to the first colon when reading, so these constants match parsed codes directly.
 */
namespace ComponentPro.Saml1
{
    /// <summary>
    /// Class with all the status/sub-status codes.
    /// </summary>
    public class StatusCodes
    {
        public const string RequestDenied = "RequestDenied";

        public const string Requester = "Requester";

        public const string RequestVersionDeprecated = "RequestVersionDeprecated";

        public const string RequestVersionTooHigh = "RequestVersionTooHigh";

        public const string RequestVersionTooLow = "RequestVersionTooLow";

        public const string ResourceNotRecognized = "ResourceNotRecognized";

        public const string Responder = "Responder";

        /// <summary>
        /// Status.IsSuccess compares the top-level code against this value, and a missing code
        /// counts as not successful.
        /// </summary>
        public const string Success = "Success";

        public const string TooManyResponses = "TooManyResponses";

        public const string VersionMismatch = "VersionMismatch";

        /// <summary>
        /// Constructor.
        /// </summary>
        public StatusCodes()
        {
        }
    }
}
