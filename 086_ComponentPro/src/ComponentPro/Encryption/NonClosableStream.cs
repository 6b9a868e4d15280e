/*
 * Wraps a stream so that disposing the wrapper only flushes the inner stream, which stays open for
 * its owner.
 */
using System.IO;

namespace ComponentPro.Encryption
{
	class NonClosableStream : CallbackStream
	{
		private bool m_closable;

		public NonClosableStream ( Stream s )
			: base ( s ) {
		}

		protected override void Dispose ( bool disposing ) {
			if ( disposing && !m_closable ) {
				BaseStream.Flush ();
			}

			m_closable = true;
		}
	}
}
