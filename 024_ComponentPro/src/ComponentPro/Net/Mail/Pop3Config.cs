using System.ComponentModel;


namespace ComponentPro.Net.Mail {
	/// <summary>
	/// POP3 parsing tolerances on top of the SSL settings.
	/// </summary>
	public class Pop3Config : SslConfig {
		private bool acceptInvalidHeaders;
		private bool acceptInvalidBody;
		private bool dontAllowDuplicateUniqueIds;
		private bool acceptInvalidEndings;
		private bool acceptInvalidApopBanner;
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Indicates wherher to accept invalid/unparsable headers when parsing mail message.")]
		public bool AcceptInvalidHeaders {
			get {
				return acceptInvalidHeaders;
			}
			set {
				acceptInvalidHeaders = value;
			}
		}
		public bool AcceptInvalidMime {
			get {
				return acceptInvalidBody;
			}
			set {
				acceptInvalidBody = value;
			}
		}
		/// <summary>
		/// Presumably decides whether duplicate unique IDs in a listing are rejected, as
		/// InternalAdd can do.
		/// </summary>
		public bool DontAllowDuplicateUniqueIds {
			get {
				return dontAllowDuplicateUniqueIds;
			}
			set {
				dontAllowDuplicateUniqueIds = value;
			}
		}
		public bool AcceptInvalidEndings {
			get {
				return acceptInvalidEndings;
			}
			set {
				acceptInvalidEndings = value;
			}
		}
		internal bool AcceptInvalidApopBanner {
		get {
				return acceptInvalidApopBanner;
			}
			set {
				acceptInvalidApopBanner = value;
			}
		}
		/// <summary>
		/// MemberwiseClone copies every field, including inherited ones; reference-typed settings
		/// are shared, not duplicated.
		/// </summary>
		/// <summary>Turns off the header download's Gmail workaround (the client reads it; 023's Pop3Config holds it publicly).</summary>
		internal bool DisableGmailRetrieveWorkaround { get; set; }
		public Pop3Config Clone() {
			Pop3Config clonedSettings = (Pop3Config)MemberwiseClone();
			return clonedSettings;
		}
	}
}
