using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ComponentPro.Zip;
using Xunit;

namespace ComponentPro.Zip.Tests
{
	/// <summary>
	/// The pieces of the Zip unit that build today: the WinZip AES key derivation and the ZIP record structures.
	/// </summary>
	public class RecordTests
	{
		static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
		}

		[Fact]
		public void Key_derivation_gives_the_RFC_6070_PBKDF2_HMAC_SHA1_output()
		{
			var derivation = new PasswordKeyDerivation("passwordPASSWORDpassword", Encoding.ASCII.GetBytes("saltSALTsaltSALTsaltSALTsaltSALTsalt"), 4096);
			Assert.Equal("3d2eec4fe41c849b80c8d83662c0e44a8b291a964cf2f07038", Hex(derivation.GetBytes(25)));
		}

		[Fact]
		public void Key_derivation_read_in_WinZip_AES_pieces_continues_one_stream()
		{
			// WinZip AES-256 reads a 32-byte key, a 32-byte MAC key and a 2-byte password verifier in turn.
			var salt = new byte[16];
			for (int i = 0; i < salt.Length; i++)
				salt[i] = (byte)(i * 7);
			var derivation = new PasswordKeyDerivation("secret", salt, 1000);
			var pieces = new MemoryStream();
			foreach (int count in new[] { 32, 32, 2 })
				pieces.Write(derivation.GetBytes(count), 0, count);
			var expected = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes("secret"), salt, 1000).GetBytes(66);
			Assert.Equal(Hex(expected), Hex(pieces.ToArray()));
		}

		[Fact]
		public void AES_cipher_built_from_the_entry_extra_field_decrypts_what_the_archiver_encrypted()
		{
			byte[] data = Encoding.ASCII.GetBytes("text under a 256-bit key");
			var writer = new AesCipher(256, 2, 8);
			writer.Initialize(ComponentPro.Compression.EncryptMode.Encrypt, null);
			writer.SetPassword("secret");
			byte[] header = writer.GetHeader();
			byte[] stored = new byte[data.Length];
			writer.Encrypt(data, 0, data.Length, stored, 0);

			var reader = AesCipher.FromExtraField((ComponentPro.Compression.ZipExtraFieldAes)writer.CreateExtraField());
			reader.Initialize(ComponentPro.Compression.EncryptMode.Decrypt, null);
			reader.SetPassword("secret");
			reader.ReadHeader(new MemoryStream(header), 0);
			Assert.True(reader.CheckPassword("secret", null));
			byte[] plain = new byte[stored.Length];
			reader.Decrypt(stored, 0, stored.Length, plain, 0);
			Assert.Equal(Hex(data), Hex(plain));
		}

		[Fact]
		public void Entry_reads_a_local_header_at_the_stream_position_given()
		{
			var local = new ZipLocalHeader { Signature = 0x04034b50, Method = 8, CompressedSize = 123, UncompressedSize = 456, FileNameLength = 5 };
			var stream = new MemoryStream();
			stream.Write(new byte[7], 0, 7);
			byte[] header = local.ToByteArray();
			stream.Write(header, 0, header.Length);

			var entry = new ZipEntry();
			entry.GetLocalHeaderData(stream, 7);
			Assert.Equal(0x04034b50u, entry.Signature);
			Assert.Equal(8, entry.CompressionMethod);
			Assert.Equal(5, entry.NameLengthToRead);
		}

		[Fact]
		public void Records_read_an_archive_written_by_Debian_zip()
		{
			const string zipTool = "/usr/bin/zip";
			if (!File.Exists(zipTool))
				return;
			string dir = Path.Combine(Path.GetTempPath(), "zip-records-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				File.WriteAllText(Path.Combine(dir, "a.txt"), "hello records");
				var info = new ProcessStartInfo(zipTool, "-0 -X -q out.zip a.txt") { WorkingDirectory = dir, UseShellExecute = false };
				using (var process = Process.Start(info))
				{
					process.WaitForExit();
					Assert.Equal(0, process.ExitCode);
				}
				byte[] archive = File.ReadAllBytes(Path.Combine(dir, "out.zip"));

				var local = new ZipLocalHeader();
				local.Read(archive, 0u);
				Assert.Equal(0x04034b50u, local.Signature);
				Assert.Equal(0, local.Method);
				Assert.Equal(13u, local.CompressedSize);
				Assert.Equal(13u, local.UncompressedSize);
				Assert.Equal(5, local.FileNameLength);

				var end = new EndOfCentralDirectoryRecord();
				int endOffset = archive.Length - EndOfCentralDirectoryRecord.GetLength();
				end.Read(archive, (uint)endOffset);
				Assert.Equal(0x06054b50u, end.Signature);
				Assert.Equal(1, end.EntriesCentralDir);
				Assert.Equal((uint)endOffset, end.OffsetStartDir + end.CentralDirSize);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
