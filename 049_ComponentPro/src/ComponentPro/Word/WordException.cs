using System;
namespace ComponentPro.Word
{
	/// <summary>
	/// Represents an exception that occurred during a Doc conversion.
	/// </summary>
    public partial class WordException : Exception
	{
		/// <summary>
		/// The default message shared by the parameterless constructor and the inner-exception-only
		/// constructor.
		/// </summary>
		private const string c_NVV = "Exception in DLS library";
		///<overloads>Initializes a new instance of the <see cref="WordException"/> class.</overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="WordException"/> class with default
		/// message: "Exception in DLS library".
		/// </summary>
		public WordException()
			: base(c_NVV)
		{
		}

        /// <summary>
        /// Pairs the default message with the given inner exception.
        /// </summary>
        public WordException(Exception innerExc)
			: this(c_NVV, innerExc)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WordException"/> class with a custom
		/// message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public WordException(string message)
			: base(message)
		{
		}

        public WordException(string message, Exception innerExc)
			: base(message, innerExc)
		{
		}
	}
}
