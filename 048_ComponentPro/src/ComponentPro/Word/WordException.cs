namespace ComponentPro.Word
{
	/// <summary>
	/// Any error in DLS.
	/// </summary>
	public partial class WordException : System.Exception
	{
		/// <summary>
		/// Default text for the parameterless and inner-exception-only constructors; the latter
		/// chains to the two-argument constructor so the cause is kept alongside this text.
		/// </summary>
		private const string Msg = "Exception in DLS library";

		/// <summary>
		/// Constructor
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public WordException() : base(Msg)
		{}
#endif

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="innerExc">Inner exception</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public WordException(System.Exception innerExc) : this(Msg, innerExc)
		{}
#endif

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception message</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public WordException(string message) : base(message)
		{}
#endif
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerExc">Inner exception</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public WordException(string message, System.Exception innerExc) : base(message, innerExc)
		{}
#endif
	}
}
