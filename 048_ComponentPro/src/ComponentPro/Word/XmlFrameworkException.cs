namespace ComponentPro.Word
{
    /// <summary>
	/// Represents exception while working with XML framework.
    /// </summary>
	internal class XmlFrameworkException : WordException
	{
        /// <summary>
        /// Used instead of the base default because WordException's Msg is private. Being a
        /// WordException subtype, any handler catching WordException also catches these
        /// serialization failures.
        /// </summary>
        private const string Msg = "Exception during xml serialization";

		/// <summary>
		/// Constructor
		/// </summary>
		public XmlFrameworkException() : base(Msg)
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="innerExc">Inner exception</param>
		public XmlFrameworkException(System.Exception innerExc) : this(Msg, innerExc)
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception message</param>
		public XmlFrameworkException(string message) : base(message)
		{}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerExc">Inner exception</param>
		public XmlFrameworkException(string message, System.Exception innerExc) : base(message, innerExc)
		{}
	}
}
