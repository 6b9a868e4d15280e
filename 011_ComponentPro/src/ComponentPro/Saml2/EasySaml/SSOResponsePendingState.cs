/*
 * Records an SSO response that is still owed: the action, the partner, the relay state, the
 * request ID it answers and the binding. ToString renders it as labelled lines for the
 * session-state dumps.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Text;

    /// <summary>
    /// Marked [Serializable] because LocalSessionState holds it and BinaryFormatter serializes it
    /// when the property is non-null.
    /// </summary>
    [Serializable]
    internal class SSOResponsePendingState
    {
        public SSOAction Action { get; set; }

        public string PartnerName { get; set; }

        public string RelayState { get; set; }

        public string InResponseTo { get; set; }

        public string Binding { get; set; }

        public SSOResponsePendingState()
        {
        }

        /// <summary>
        /// Plain assignment with no validation, so any string argument may be null.
        /// </summary>
        public SSOResponsePendingState(SSOAction action, string partnerName, string relayState, string inResponseTo, string binding)
        {
            Action = action;
            PartnerName = partnerName;
            RelayState = relayState;
            InResponseTo = inResponseTo;
            Binding = binding;
        }

        public override string ToString()
        {
            var stateString = new StringBuilder();
            // The first four lines are always written, with nothing after the label when the value
            // is null. Binding is skipped when it is empty.
            stateString.AppendLine(string.Format("Action: {0}", Action));
            stateString.AppendLine(string.Format("Partner name: {0}", PartnerName));
            stateString.AppendLine(string.Format("Relay state: {0}", RelayState));
            stateString.AppendLine(string.Format("In response to: {0}", InResponseTo));
            if (!string.IsNullOrEmpty(Binding))
            {
                stateString.AppendLine(string.Format("Binding: {0}", Binding));
            }

            return stateString.ToString();
        }
    }
}
