/*
 * Describes one SSO session with a partner: the partner's name, the name ID and the session
 * indexes issued, keyed by string. ToString is used by the session-state dumps.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    [Serializable]
    internal class SSOSessionState
    {
        public string PartnerName { get; set; }

        public string NameID { get; set; }

        public IDictionary<string, string> SessionIndexes { get; set; }

        public SSOSessionState()
        {
            // Empty by default so ToString can iterate without a null check.
            SessionIndexes = new Dictionary<string, string>();
        }

        public override string ToString()
        {
            var stateString = new StringBuilder();
            stateString.AppendLine(string.Format("Partner name: {0}", PartnerName));
            stateString.AppendLine(string.Format("Name ID: {0}", NameID));

            // Writes one line per index value; the keys are not printed.
            foreach (var sessionIndex in SessionIndexes.Values)
            {
                stateString.AppendLine(string.Format("Session index: {0}", sessionIndex));
            }

            return stateString.ToString();
        }
    }
}
