/*
 * Carries a ClientKeyExchange body that holds an encrypted pre-master secret. On the client side,
 * the object creates a 48-byte secret tagged with the version, encrypts it with c_NIC and writes
 * the stored bytes in c_G8B. On the server side, it parses the bytes and c_QIC decrypts them with
 * an RSA key or a certificate. For version 0x0300 the encrypted bytes are stored as they are; for
 * other versions they carry a two-byte length prefix, which SetEncryptedData adds and c_BXD checks
 * and removes.
 */
using System;
using System.Collections.Generic;

using System.Security.Cryptography;

using ComponentPro.Security;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Net
{
	internal class c_HJ : c_XI
	{
		private byte[] _preMasterSecret;
		private byte[] _encryptedData;
		private int _version;

		public override int c_ACC
		{
			get
			{
				return _encryptedData.Length + 4;
			}
		}

		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);
			_encryptedData.CopyTo(buffer, offset + 4);
		}

		public int c_HVD
		{
			get
			{
				// Reads the first two bytes of the pre-master secret as a big-endian version: 0x03
				// 0x01 gives 0x0301.
				return ((int)_preMasterSecret[0] << 8) + _preMasterSecret[1];
			}
		}

		public byte[] c_AXD()
		{
			// Treats the stored data as the length-prefixed form used by versions other than
			// 0x0300.
			return c_BXD(0x0301);
		}

		public byte[] c_W1C
		{
			get
			{
				return _preMasterSecret;
			}
		}

		public c_HJ(byte[] data, int offset, int length)
			: base(c_KJ.I)
		{
			// Keeps everything after the four-byte header, still encrypted and with any prefix,
			// until c_QIC runs.
			_encryptedData = new byte[length - 4];
			Array.Copy(data, offset + 4, _encryptedData, 0, length - 4);
		}

		private void SetEncryptedData(int version, byte[] encrypted)
		{
			if (
				version == 0x0300
					)
			{
				_encryptedData = encrypted;
			}
			else
			{
				// Example: 128 encrypted bytes are stored as 130 bytes that start 0x00 0x80.
				_encryptedData = new byte[encrypted.Length + 2];
				_encryptedData[0] = (byte)(encrypted.Length >> 8);
				_encryptedData[1] = (byte)(encrypted.Length & 0xFF);
				encrypted.CopyTo(_encryptedData, 2);
			}
		}

		public void c_NIC(int version, c_KE rsa)
		{
			byte[] encrypted = rsa.c_NIC(_preMasterSecret);
			SetEncryptedData(version, encrypted);
		}

		public byte[] c_BXD(int version)
		{
			if (
				version == 0x0300
					)
			{
				return _encryptedData;
			}
			else
			{
				// Rejects data shorter than three bytes or whose prefix disagrees with the
				// remaining length; 130 stored bytes need a prefix of 128.
				if (_encryptedData.Length < 3 || ((int)_encryptedData[0] * 0x100 + (int)_encryptedData[1] + 2 != _encryptedData.Length))
				{
					throw new TlsSslException(c_LJ.c_B5, string.Format(System.Globalization.CultureInfo.InvariantCulture.NumberFormat, "Invalid {0} message.", new object[] { "ClientKeyExchange" }));
				}
				byte[] encrypted = new byte[_encryptedData.Length - 2];
				Array.Copy(_encryptedData, 2, encrypted, 0, encrypted.Length);
				return encrypted;
			}
		}

		public void c_QIC(int version, c_KE rsa)
		{
			byte[] encrypted = c_BXD(version);
			_preMasterSecret = rsa.c_QIC(encrypted);
		}

		public void c_QIC(int version, c_XB certificate)
		{
			byte[] encrypted = c_BXD(version);
			_preMasterSecret = certificate.c_QIC(encrypted, true);
		}

		public c_HJ(int version)
			: base(c_KJ.I)
		{
			_version = version;
			// The secret is 48 bytes: the version goes in the first two, and c_XH.c_LSD is given
			// the other 46.
			_preMasterSecret = new byte[48];
			c_XH.c_LSD(_preMasterSecret, 2, 48 - 2);
			_preMasterSecret[0] = (byte)(version >> 8 & 0xFF);
			_preMasterSecret[1] = (byte)(version & 0xFF);
		}

		public c_HJ(int version, byte[] encryptedData, byte[] preMasterSecret)
			: base(c_KJ.I)
		{
			SetEncryptedData(version, encryptedData);
			_preMasterSecret = preMasterSecret;
		}
	}
}
