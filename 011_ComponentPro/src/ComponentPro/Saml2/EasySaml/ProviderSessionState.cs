/*
 * Holds the service provider's per-session state between requests; LogId writes it to the trace
 * only at Verbose level, giving the session ID and, when non-empty, the state's ToString text on
 * the following lines.
 */
using System;
using System.Text;

using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2.EasySaml
{
  [Serializable]
  internal class ProviderSessionState : LocalSessionState
  {
		/// <exclude />
    internal void LogId(string sessionId)
    {
      if (SamlTrace.LogLevel < LogLevel.Verbose)
        return;

      StringBuilder log = new StringBuilder();
      log.AppendFormat("Service provider session ({0}) state:", sessionId);
      if (!string.IsNullOrEmpty(this.ToString()))
      {
        log.AppendLine();
        log.Append(this.ToString());
      }
			SamlTrace.Log(LogLevel.Verbose, log.ToString());
    }
  }
}
