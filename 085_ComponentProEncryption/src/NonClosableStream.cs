using System.IO;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Special stream class that stops closing of the underlying
	/// stream when <see cref="Stream.Close()"/> is called.
	/// </summary>
	class NonClosableStream : StreamWrapper
	{
		/// <summary>
		/// Makes repeated Dispose calls flush only once.
		/// </summary>
		private bool closed;

		/// <summary>
		/// Initializes instance of the <c>NonClosableStream</c>.
		/// </summary>
		/// <param name="inner">The inner <see cref="Stream"/> that can be
		/// read or written to.</param>
		public NonClosableStream(Stream inner) :
			base(inner)
		{
		}

		/// <summary>
		/// Flushes the underlying stream instead of closing it.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and
		/// unmanaged resources; <c>false</c> to release only unmanaged
		/// resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !closed)
				BaseStream.Flush();
			closed = true;
		}
	}
}
