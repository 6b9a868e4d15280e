/*
 * Per-session state for the identity-provider side. It adds the requesting service's assertion
 * consumer URL, a logout reason and a pending single-logout response to the shared
 * LocalSessionState. ToString extends the base dump, and Log writes that dump to SamlTrace only at
 * verbose level.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Text;

    using ComponentPro.Saml.Diagnostics;

    [Serializable]
    internal class IdentityProviderSessionState : LocalSessionState
    {
        public string AssertionConsumerServiceURL { get; set; }

        public string LogoutReason { get; set; }

        public SSOResponsePendingState SLOPendingResponseState { get; set; }

        public void Log(string id)
        {
            // Returns before any string is built when tracing is below Verbose, so the dump costs
            // nothing in normal runs.
            if (SamlTrace.LogLevel < LogLevel.Verbose)
                return;

            var logMessage = new StringBuilder();
            logMessage.AppendFormat("Identity provider session ({0}) state:", id);
            // When every part of the state is unset, only the header line is logged.
            if (!string.IsNullOrEmpty(ToString()))
            {
                logMessage.AppendLine();
                logMessage.Append(ToString());
            }

            SamlTrace.Log(LogLevel.Verbose, logMessage.ToString());
        }

        public override string ToString()
        {
            var stateString = new StringBuilder();
            // The base output comes first. Each section below is appended only when its value is
            // set, so an empty state yields an empty string.
            stateString.Append(base.ToString());

            if (!string.IsNullOrEmpty(AssertionConsumerServiceURL))
            {
                stateString.AppendLine(string.Format("Assertion consumer service URL: {0}", AssertionConsumerServiceURL));
            }

            if (!string.IsNullOrEmpty(LogoutReason))
            {
                stateString.AppendLine(string.Format("Logout reason: {0}", LogoutReason));
            }

            if (SLOPendingResponseState != null)
            {
                stateString.AppendLine(string.Format("SLO pending response state:"));
                stateString.Append(SLOPendingResponseState.ToString());
            }

            return stateString.ToString();
        }
    }
}
