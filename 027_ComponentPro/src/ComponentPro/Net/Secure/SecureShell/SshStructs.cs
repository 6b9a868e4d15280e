/*
 * Decodes a reply payload into an error text and language tag, and runs two Diffie-Hellman key
 * exchange variants for the secure shell handshake. Both variants set up an SshKeyAgreement, send
 * the client public value and decode the server reply into a public value, a public key message
 * and a blob. They derive the shared secret, then hash the handshake inputs in a fixed order to
 * get the exchange hash. That hash, the blob and the key message go to Verify, which outputs the
 * server public key. The group-exchange variant first asks the server for a group of a requested
 * size; the other picks a built-in MODP group.
 */
using System;
using System.Text;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Secure.SecureShell
{
	internal class SshDecoder
	{
		public SshDecoder(byte[] buffer, int offset, int count, Encoding encoding)
		{
			SshBitConverter bitConverter = new SshBitConverter(buffer, offset, count, encoding);
			// The leading 32-bit field is read and discarded only to move past it; without this
			// read ErrorMessage would start at the wrong bytes.
			bitConverter.GetUInt32();
			ErrorMessage = bitConverter.GetString();
			Language = bitConverter.GetString();
		}

		public string ErrorMessage { get; }

		public string Language { get; }
	}

	internal class SiFtpProtocolKeyExchangeGroupExchange : SiFtpProtocolKeyExchange
	{
		/// <summary>
		/// Supplied by the caller and reused; it is cleared after each exchange hash is taken, so
		/// inputs from one exchange do not carry into the next.
		/// </summary>
		private readonly SshHashAssembler _hash;

		public SiFtpProtocolKeyExchangeGroupExchange(string algorithm, SshHashAssembler hash)
			: base(algorithm)
		{
			_hash = hash;
		}

		public override void InitializePrimeAndGenerator(SecureShellConnection connection, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInitRead, byte[] serverKexInitRead, out byte[] sharedSecret, out byte[] exchangeHash, out SecureShellPublicKey serverPublicKey)
		{
			// Group size in bits asked of the server; the same number is hashed below, so the
			// request and the hash must use one value.
			int num = 2048;
			byte[] array = BitConverter.GetBytes(num);
			// The size is hashed as a big-endian 32-bit value, so on little-endian hosts the bytes
			// are reversed; 2048 becomes 00 00 08 00.
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(array, 0, array.Length);
			}
			connection.DebugInfo(TraceEventType.Verbose, TraceLevel.Info, "Group exchange.");
			SshMessageKeyExchangeGroupRequest message = new SshMessageKeyExchangeGroupRequest(num);
			connection.Send(message, true);
			// This reply is decoded for the prime and generator used by the key agreement below.
			byte[] buffer = connection.Receive(ReceiveMode.Normal);
			SshDecoderKeyExchangeGroup sshDecoderKeyExchangeGroup = new SshDecoderKeyExchangeGroup(buffer, 0, buffer.Length, SshUtil.DefaultEncoding);
			byte[] prime = sshDecoderKeyExchangeGroup.GetPrime();
			byte[] generator = sshDecoderKeyExchangeGroup.GetGenerator();
			byte[] blob;
			byte[] publicKeyMessage;
			byte[] clientPublicValue;
			byte[] serverPublicValue;
			using (SshKeyAgreement sshKeyAgreement = new SshKeyAgreement())
			{
				SshParameters sshParameters = default(SshParameters);
				sshParameters.G = generator;
				sshParameters.P = prime;
				sshKeyAgreement.ImportParameters(sshParameters);
				// The transformed client value is both sent in the init message and hashed later,
				// so the same bytes must be used in both places.
				clientPublicValue = Transform(sshKeyAgreement.ExportKey(new byte[0]));
				SshMessageKeyExchangeGroupInit sshMessageKeyExchangeGroupInit = new SshMessageKeyExchangeGroupInit(clientPublicValue);
				connection.Send(sshMessageKeyExchangeGroupInit, true);
				buffer = connection.Receive(ReceiveMode.Normal);
				SshDecoderKeyExchangeGroupReply sshDecoderKeyExchangeGroupReply = new SshDecoderKeyExchangeGroupReply(buffer, 0, buffer.Length, SshUtil.DefaultEncoding);
				blob = sshDecoderKeyExchangeGroupReply.GetBlob();
				publicKeyMessage = sshDecoderKeyExchangeGroupReply.GetPublicKeyMessage();
				serverPublicValue = sshDecoderKeyExchangeGroupReply.GetPublicValue();
				// The shared secret is derived inside the using block, before the key agreement
				// object is disposed.
				sharedSecret = Transform(sshKeyAgreement.ImportKey(serverPublicValue));
			}
			// Order of hash inputs: both version strings, both key exchange init payloads, the
			// public key message, group size, prime, generator, both public values, shared secret.
			// Any change in order changes the exchange hash and so the outcome of Verify.
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, clientVersion);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, serverVersion);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, clientKexInitRead);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, serverKexInitRead);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, publicKeyMessage);
			// The group size bytes go in through Add directly, unlike every other input here,
			// which goes through SetRandom.
			_hash.Add(array, 0, array.Length);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, prime);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, generator);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, clientPublicValue);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, serverPublicValue);
			SiFtpProtocolKeyExchangeGroupExchange.SetRandom(_hash, sharedSecret);
			exchangeHash = _hash.GetBytes();
			_hash.ClearAll();
			Verify(publicKeyMessage, exchangeHash, blob, out serverPublicKey);
		}
	}

	internal class SiFtpProtocolKeyExchangeDiffieHellman : SiFtpProtocolKeyExchange
	{
		private readonly int _group;

		public SiFtpProtocolKeyExchangeDiffieHellman(int group, string algorithm)
			: base(algorithm)
		{
			_group = group;
		}

		public override void InitializePrimeAndGenerator(SecureShellConnection connection, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInitRead, byte[] serverKexInitRead, out byte[] sharedSecret, out byte[] exchangeHash, out SecureShellPublicKey serverPublicKey)
		{
			int num;
			// Group 2 selects a 1024-bit modulus; 14 and any other value fall to 2048, so a group
			// of 16 would still use 2048 bits.
			switch (_group)
			{
			case 2:
				num = 1024;
				break;
			case 14:
			default:
				num = 2048;
				break;
			}
			byte[] blob;
			byte[] publicKeyMessage;
			byte[] clientPublicValue;
			byte[] serverPublicValue;
			using (SshKeyAgreement sshKeyAgreement = new SshKeyAgreement())
			{
				sshKeyAgreement.SetGroup(KnownGroupType.Modp, num);
				clientPublicValue = Transform(sshKeyAgreement.ExportKey(new byte[0]));
				SshMessageKeyExchangeInit sshMessageKeyExchangeInit = new SshMessageKeyExchangeInit(clientPublicValue);
				connection.Send(sshMessageKeyExchangeInit, true);
				byte[] buffer = connection.Receive(ReceiveMode.Normal);
				SshDecoderKeyExchangeServerReply sshDecoderKeyExchangeServerReply = new SshDecoderKeyExchangeServerReply(buffer, 0, buffer.Length, SshUtil.DefaultEncoding);
				blob = sshDecoderKeyExchangeServerReply.GetBlob();
				publicKeyMessage = sshDecoderKeyExchangeServerReply.GetPublicKeyMessage();
				serverPublicValue = sshDecoderKeyExchangeServerReply.GetPublicValue();
				sharedSecret = Transform(sshKeyAgreement.ImportKey(serverPublicValue));
			}
			// A new SHA-1 assembler is built on each call, unlike the group-exchange variant,
			// which reuses one passed to its constructor.
			SshHashAssembler hash = new SshHashProvider(SshHashAlgorithm.Sha1).CreateAssembler();
			// Same order as the group exchange minus group size, prime and generator, which come
			// from the fixed group rather than from the server.
			SiFtpProtocolKeyExchange.SetRandom(hash, clientVersion);
			SiFtpProtocolKeyExchange.SetRandom(hash, serverVersion);
			SiFtpProtocolKeyExchange.SetRandom(hash, clientKexInitRead);
			SiFtpProtocolKeyExchange.SetRandom(hash, serverKexInitRead);
			SiFtpProtocolKeyExchange.SetRandom(hash, publicKeyMessage);
			SiFtpProtocolKeyExchange.SetRandom(hash, clientPublicValue);
			SiFtpProtocolKeyExchange.SetRandom(hash, serverPublicValue);
			SiFtpProtocolKeyExchange.SetRandom(hash, sharedSecret);
			exchangeHash = hash.GetBytes();
			hash.ClearAll();
			Verify(publicKeyMessage, exchangeHash, blob, out serverPublicKey);
		}
	}
}
