namespace ComponentPro.Word
{
	/// <summary>
	/// Any error in DLS.
	/// </summary>
	public class WordException : System.Exception
	{
		/// <summary>
		/// Default text for the parameterless and inner-exception-only constructors; the latter
		/// chains to the two-argument constructor so the cause is kept alongside this text.
		/// </summary>
		private const string Msg = "Exception in DLS library";

		/// <summary>
		/// Constructor
		/// </summary>
		public WordException() : base(Msg)
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="innerExc">Inner exception</param>
		public WordException(System.Exception innerExc) : this(Msg, innerExc)
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception message</param>
		public WordException(string message) : base(message)
		{}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerExc">Inner exception</param>
		public WordException(string message, System.Exception innerExc) : base(message, innerExc)
		{}
	}
}
