using System;

namespace ComponentPro.IO.FileSystem
{
	/// <summary>
	/// NodePathException.
	/// </summary>
	public class NodePathException : FileSystemException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NodePathException"/> class.
		/// </summary>
		public NodePathException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NodePathException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public NodePathException( string message )
			: base( message )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NodePathException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		public NodePathException( string message, Exception innerException )
			: base( message, innerException )
		{
		}
	}
}
