/*
 * Holds Finished verify data after a four-byte header, either parsed from a received message or
 * supplied for sending; parsing requires at least one byte of data.
 */
using System;
using System.Collections.Generic;

namespace ComponentPro.Net
{
	internal class c_IJ : c_XI
	{
		private byte[] _verifyData;

		public override int c_ACC
		{
			// Size is the header plus the data, so 12 bytes of verify data give 16.
			get { return 4 + _verifyData.Length; }
		}

		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);
			_verifyData.CopyTo(buffer, offset + 4);
		}

		public byte[] c_B5C
		{
			get { return _verifyData; }
		}

		public c_IJ(byte[] data, int offset, int length)
			: base(c_KJ.J)
		{
			if (length < 5)
				throw new TlsSslException(c_LJ.c_B5, "Invalid Finished verify data.");
			_verifyData = new byte[length - 4];
			Array.Copy(data, offset + 4, _verifyData, 0, length - 4);
		}

		public c_IJ(byte[] verifyData)
			: base(c_KJ.J)
		{
			_verifyData = verifyData;
		}
	}
}
