/*
 * Represents a message with a four-byte header and no body: parsing ignores the input bytes, and
 * writing emits only the base header.
 */
namespace ComponentPro.Net
{
	internal class c_GJ : c_XI
	{
		public override int c_ACC
		{
			get { return 4; }
		}

		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);
		}

		public c_GJ(byte[] data, int offset, int length)
			: base(c_KJ.G)
		{
		}

		public c_GJ()
			: base(c_KJ.G)
		{
		}

	}
}
