/*
 * Configures a POP3 client on top of the shared TLS/SSL settings. Most boolean switches here are
 * views over one Pop3Options bit set, which GetOption and SetOption read and write. Internal
 * callers can replace or read that whole set at once. Clone gives each user an independent copy of
 * the settings with its retry counter reset. A small event-args type reports transitions between
 * POP3 states.
 */
namespace ComponentPro.Net.Mail
{
	using ComponentPro.IO;
	using ComponentPro.Net;
	using ComponentPro.Net.Authentication;
	using ComponentPro.Net.Mail.Headers;
	using System;
	using System.ComponentModel;
	using System.Runtime;
	
	
	[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter)), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
	public class Pop3Config : SslConfigBase
	{
		/// <summary>
		/// Per-instance retry counter that is excluded from serialization and zeroed on every
		/// Clone.
		/// </summary>
		[NonSerialized()]
		internal int m_commandRetryCount;
		/// <summary>
		/// Kept as its own field, outside the Pop3Options bit set, so InternalSetOptions does not
		/// change it.
		/// </summary>
		private bool m_disableApopAuthentication;
		/// <summary>
		/// Bit set behind DisableGmailRetrieveWorkaround, AllowDuplicateUniqueIds,
		/// IgnoreInvalidEndings, IgnoreUnparsableHeaders and IgnoreUnparsableSignatures.
		/// </summary>
		private Pop3Options m_Pop3Options;
		private bool m_skipParsingHeaders;
		public Pop3Config() : 
				base()
		{
			// New configurations allow only the three TLS versions listed here; other
			// TlsSslVersion values must be enabled explicitly.
			this.AllowedTlsVersions = (TlsSslVersion.Tls1 | (TlsSslVersion.Tls1_1 | TlsSslVersion.Tls1_2));
		}
		
		public Pop3Config Clone()
		{
			// MemberwiseClone is shallow, so reference-typed fields are shared with the original
			// while value fields such as the options are copied.
			Pop3Config config1 = ((Pop3Config) (base.MemberwiseClone()));
			// The copy starts with no retries counted, whatever the original had used.
			config1.m_commandRetryCount = 0;
			return config1;
		}
		
		private bool GetOption(Pop3Options opt)
		{
			// Returns true only when every bit of opt is set, so a multi-bit opt with only some
			// bits on reads false.
			return ((this.m_Pop3Options & opt) == opt);
		}
		
		private void SetOption(Pop3Options opt, bool value)
		{
			if (value)
			{
				this.m_Pop3Options = (this.m_Pop3Options | opt);
				return;
			}
			// ANDing with the complement clears exactly opt's bits and leaves every other option
			// as it was.
			this.m_Pop3Options = ((Pop3Options) (((int) (this.m_Pop3Options)) & ((int) (~((int) (opt))))));
		}
		
		internal void InternalSetOptions(Pop3Options opts)
		{
			this.m_Pop3Options = opts;
		}
		
		internal Pop3Options InternalGetOptions()
		{
			return this.m_Pop3Options;
		}
		
		/// <summary>
		/// Returns the result of the base Clone, typed as SslConfigBase, for code that needs only
		/// the TLS part.
		/// </summary>
		internal SslConfigBase InternalGetSslConfig()
		{
			return base.Clone();
		}
		
		[System.ComponentModel.DescriptionAttribute("Indicates whether to explicitly disables APOP authentication."), System.ComponentModel.DefaultValueAttribute(false)]
		public bool DisableApopAuthentication
		{
			get
			{
				return this.m_disableApopAuthentication;
			}
			set
			{
				this.m_disableApopAuthentication = value;
			}
		}
		
		[System.ComponentModel.DescriptionAttribute("Indicates whether to disable workaroud for non-standard behavior of Gmail\'s RETR command."), System.ComponentModel.DefaultValueAttribute(false)]
		public bool DisableGmailRetrieveWorkaround
		{
			get
			{
				return this.GetOption(ComponentPro.Net.Mail.Pop3Options.DisableGmailRetrieveWorkaround);
			}
			set
			{
				this.SetOption(ComponentPro.Net.Mail.Pop3Options.DisableGmailRetrieveWorkaround, value);
			}
		}
		
		[System.ComponentModel.DefaultValueAttribute(true), System.ComponentModel.DescriptionAttribute("Indicates whether to ignore or throw an exception if duplicate unique ID is enc" +
			"ountered by the ListMessages method.")]
		public bool AllowDuplicateUniqueIds
		{
			get
			{
				// Stored inverted: the bit records that duplicates are forbidden, so while it is
				// clear this reads true, matching the declared default of true.
				return !this.GetOption(ComponentPro.Net.Mail.Pop3Options.DoNotAllowDuplicateUniqueIds);
			}
			set
			{
				// Setting true clears the forbidding bit, and setting false sets it.
				this.SetOption(ComponentPro.Net.Mail.Pop3Options.DoNotAllowDuplicateUniqueIds, !value);
			}
		}
		
		[System.ComponentModel.DescriptionAttribute("Indicates whether to ignore invalid endings before the actual end of message data."), System.ComponentModel.DefaultValueAttribute(false)]
		public bool IgnoreInvalidEndings
		{
			get
			{
				return this.GetOption(ComponentPro.Net.Mail.Pop3Options.IgnoreInvalidEndings);
			}
			set
			{
				this.SetOption(ComponentPro.Net.Mail.Pop3Options.IgnoreInvalidEndings, value);
			}
		}
		
		[System.ComponentModel.DefaultValueAttribute(false), System.ComponentModel.DescriptionAttribute("Indicates whether to ignore unparsable headers when parsing mail message.")]
		public bool IgnoreUnparsableHeaders
		{
			get
			{
				return this.GetOption(ComponentPro.Net.Mail.Pop3Options.IgnoreUnparsableHeaders);
			}
			set
			{
				this.SetOption(ComponentPro.Net.Mail.Pop3Options.IgnoreUnparsableHeaders, value);
			}
		}
		
		[System.ComponentModel.DefaultValueAttribute(false), System.ComponentModel.DescriptionAttribute("Indicates whether to ignore unparsable S/MIME signature entities when parsing mai" +
			"l message.")]
		public bool IgnoreUnparsableSignatures
		{
			get
			{
				return this.GetOption(ComponentPro.Net.Mail.Pop3Options.IgnoreUnparsableSignatures);
			}
			set
			{
				this.SetOption(ComponentPro.Net.Mail.Pop3Options.IgnoreUnparsableSignatures, value);
			}
		}
	}
	
	[Serializable()]
	public class Pop3StateChangedEventArgs : ComponentPro.AsyncEventArgs
	{
		private Pop3State m_newState;
		private Pop3State m_oldState;
		/// <summary>
		/// Captures both states together with the async operation handed to the base class, so
		/// handlers can see where the transition started and ended.
		/// </summary>
		internal Pop3StateChangedEventArgs(Pop3State oldState, Pop3State newState, System.ComponentModel.AsyncOperation operation) : 
				base(operation)
		{
			this.m_oldState = oldState;
			this.m_newState = newState;
		}
		
		public Pop3State NewState
		{
			get
			{
				return this.m_newState;
			}
		}
		
		public Pop3State OldState
		{
			get
			{
				return this.m_oldState;
			}
		}
	}
}
