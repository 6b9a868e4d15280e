/*
 * Holds the serializable records for provider session state. They are an action code, a
 * pending-message record (partner, relay state, the ID being answered, and binding), an SSO
 * session record with session indexes, and an abstract session holding one pending record plus the
 * SSO sessions. Beyond properties, they carry only ToString text for trace output.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Saml2.EasySaml
{
	/// <summary>
	/// Lists send and receive steps in pairs, for SSO and for SLO.
	/// </summary>
	[Serializable]
	internal enum ProviderActions
	{
		SendSsoRequest,

		ReceiveSsoResponse,

		ReceiveSsoRequest,

		SendSsoResponse,

		SendSloRequest,

		ReceiveSloResponse,

		ReceiveSloRequest,

		SendSloResponse
	}

	/// <summary>
	/// Has a parameterless constructor and settable properties next to the full constructor, so
	/// serializers that need either form can store it.
	/// </summary>
	[Serializable]
	internal class ProviderState
	{
		private ProviderActions action;
		private string partnerName;
		private string relayState;
		private string inResponseTo;
		private string binding;

		public ProviderActions Action
		{
			get { return action; }
			set { action = value; }
		}

		public string PartnerName
		{
			get { return partnerName; }
			set { partnerName = value; }
		}

		public string RelayState
		{
			get { return relayState; }
			set { relayState = value; }
		}

		public string InResponseTo
		{
			get { return inResponseTo; }
			set { inResponseTo = value; }
		}

		public string Binding
		{
			get { return binding; }
			set { binding = value; }
		}

		public ProviderState()
		{
		}

		public ProviderState(ProviderActions action, string partnerName, string relayState, string inResponseTo, string binding)
		{
			this.action = action;
			this.partnerName = partnerName;
			this.relayState = relayState;
			this.inResponseTo = inResponseTo;
			this.binding = binding;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("Action: {0}", action));
			sb.AppendLine(string.Format("Partner name: {0}", partnerName));
			sb.AppendLine(string.Format("Relay state: {0}", relayState));
			sb.AppendLine(string.Format("In response to: {0}", inResponseTo));
			// Binding is printed only when it is set, so a record without one gives four lines.
			if (!String.IsNullOrEmpty(binding))
			{
				sb.AppendLine(string.Format("Binding: {0}", binding));
			}
			return sb.ToString();
		}
	}

	[Serializable]
	internal class SsoSession
	{
		private string partnerName;
		private string nameID;
		/// <summary>
		/// Starts as an empty dictionary, so ToString can enumerate it on a fresh instance.
		/// </summary>
		private IDictionary<string, string> sessionIndexes = new Dictionary<string, string>();

		public string PartnerName
		{
			get { return partnerName; }
			set { partnerName = value; }
		}

		public IDictionary<string, string> SessionIndexes
		{
			get { return sessionIndexes; }
			set { sessionIndexes = value; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("Partner name: {0}", partnerName));
			sb.AppendLine(string.Format("Name ID: {0}", nameID));
			foreach (string sessionIndex in sessionIndexes.Values)
			{
				sb.AppendLine(string.Format("Session index: {0}", sessionIndex));
			}
			return sb.ToString();
		}
	}

	[Serializable]
	internal abstract class ProviderSession
	{
		// When the provider enters SSO (sending request for the identity
		// provider and waiting for its response or receiving a request
		// from the service provider), the state holds the state information
		// of the pending SSO process.
		private ProviderState pendingResponseState;

		/// <summary>
		/// Starts empty rather than null, so the Count check in ToString works on a fresh session.
		/// </summary>
		private IDictionary<string, SsoSession> ssoSessions = new Dictionary<string, SsoSession>();

		public ProviderState PendingResponseState
		{
			get { return pendingResponseState; }
			set { pendingResponseState = value; }
		}

		public IDictionary<string, SsoSession> SSOSessions
		{
			get { return ssoSessions; }
			set { ssoSessions = value; }
		}

		/// <summary>
		/// Lists the pending record first and then each SSO session, leaving out empty sections, so
		/// a fresh session gives an empty string.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (pendingResponseState != null)
			{
				sb.AppendLine("Pending response state:");
				sb.Append(pendingResponseState.ToString());
			}
			if (ssoSessions.Count > 0)
			{
				sb.AppendLine("SSO session state:");
				foreach (SsoSession ssoSession in ssoSessions.Values)
				{
					sb.Append(ssoSession.ToString());
				}
			}
			return sb.ToString();
		}
	}
}
