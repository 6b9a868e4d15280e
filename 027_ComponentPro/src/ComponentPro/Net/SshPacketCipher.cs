/*
 * Abstract base for SSH packet ciphers. It exposes the sequence number, block size, MAC length and
 * the encode and decode entry points, and Close and EnableCompression do nothing unless
 * overridden.
 */
namespace ComponentPro.Net
{
	internal abstract class SshPacketCipher
	{
		public virtual void Close()
		{
		}

		public virtual void EnableCompression()
		{
		}

		protected SshPacketCipher()
		{
		}

		public abstract uint SequenceNumber { get; }

		public abstract int DecodeHeader(byte[] data);

		public abstract int DecodePacket(byte[] data, out byte[] packet);

		public abstract int EncodePacket(byte[] data, int count, byte[] packet);

		public abstract int BlockSize { get; }

		public abstract int MacLength { get; }
	}
}
