/*
 * Defines exceptions for layout failures: a general one with a default message, and a fatal
 * subtype with its own default.
 */
using System;
using System.Runtime.Serialization;

namespace ComponentPro.Exceptions
{
	[Serializable]
	class LayoutException : ApplicationException
	{
		private const string DefaultMessage = "Incorrect layouting process";

		public LayoutException() : base(DefaultMessage) {}
		/// <summary>
		/// Chains to the two-argument constructor, so the default message is kept alongside the
		/// wrapped cause.
		/// </summary>
		public LayoutException(Exception innerException) : this(DefaultMessage, innerException) {}
		public LayoutException(string message) : base(message) {}
		public LayoutException(string message, Exception innerException) : base(message, innerException) {}
		public LayoutException(SerializationInfo info, StreamingContext context) : base(info, context) {} // serialization constructor
	}

	/// <summary>
	/// Derives from LayoutException, so any handler catching LayoutException also catches this.
	/// </summary>
	class FatalLayoutException: LayoutException
	{
		private const string DefaultMessage = "Fatal error";

		/// <summary>
		/// Passes its own default text, so a bare instance reports "Fatal error" rather than the
		/// base default.
		/// </summary>
		public FatalLayoutException() : base(DefaultMessage) {}
		public FatalLayoutException(Exception innerException) : this(DefaultMessage, innerException) {}
		public FatalLayoutException(string message) : base(message) {}
		public FatalLayoutException(string message, Exception innerException) : base(message, innerException) {}
	}
}
