namespace ComponentPro.Net
{
	/// <summary>
	/// Whois lookup result.
	/// </summary>
	public class DomainLookupResult
	{
		/// <summary>
		/// Whois result.
		/// </summary>
		private readonly string result;

		/// <summary>
		/// Whois server that is queried.
		/// </summary>
		private readonly WhoIsServer whoIsServer;

		/// <summary>
		/// Holds the raw reply text and the server that sent it; both are fixed at construction.
		/// </summary>
		internal DomainLookupResult (string result, WhoIsServer whoIsServer)
		{
			this.result = result;
			this.whoIsServer = whoIsServer;
		}

		/// <summary>
		/// Whois result.
		/// </summary>
		public string Result
		{
			get {return result;}
		}

		/// <summary>
		/// Whois server.
		/// </summary>
		public WhoIsServer WhoIsServer
		{
			// For a referral this is the registrar's server, built from the referral line, and not
			// the entry from the list.
			get {return whoIsServer;}
		}

	}
}
