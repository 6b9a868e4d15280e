/*
 * Abstract base for per-user local session state. It holds a pending SSO response and the SSO
 * sessions established with partners, keyed by string. ToString renders both for diagnostics, and
 * derived states extend it.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    [Serializable]
    internal abstract class LocalSessionState
    {
        public SSOResponsePendingState PendingResponseState { get; set; }

        public IDictionary<string, SSOSessionState> SSOSessions { get; set; }

        public LocalSessionState()
        {
            // Starts with an empty dictionary so ToString and callers can read Count without a
            // null check.
            SSOSessions = new Dictionary<string, SSOSessionState>();
        }

        public override string ToString()
        {
            var stateString = new StringBuilder();

            if (PendingResponseState != null)
            {
                stateString.AppendLine(string.Format("Pending response state:"));
                stateString.Append(PendingResponseState.ToString());
            }

            if (SSOSessions.Count > 0)
            {
                stateString.AppendLine(string.Format("SSO session state:"));
                // Only the values are printed; each SSOSessionState prints its own partner name.
                foreach (var state in SSOSessions.Values)
                {
                    stateString.Append(state.ToString());
                }
            }

            return stateString.ToString();
        }
    }
}
