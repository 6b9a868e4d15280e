/*
 * Service provider session state, marked serializable so a session manager can persist it, with
 * Info-level trace logging.
 */
using System;
using System.Linq;
using System.Text;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2.EasySaml
{
    [Serializable]
    internal class SessionState : ProviderSessionState
    {
        public void Log(string sessionId)
        {
            if (SamlTrace.LogLevel < LogLevel.Info)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Service provider session ({0}) state:", sessionId);
            // The state text is added on its own line only when non-empty, so an empty state logs
            // just the header.
            if (!string.IsNullOrEmpty(this.ToString()))
            {
                sb.AppendLine();
                sb.Append(this.ToString());
            }
            SamlTrace.Log(LogLevel.Info, sb.ToString());
        }
    }
}
