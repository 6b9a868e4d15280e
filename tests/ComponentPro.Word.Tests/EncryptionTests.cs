using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ComponentPro.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The RC4 encryption of a .doc (DocRc4Encryption, which the .doc writer encrypts with and the .doc reader decrypts with):
    // Data/hello.doc's streams are encrypted the way the writer lays them out (the table stream starting with 52 free
    // bytes for the header, the FIB marked encrypted), then read back with the password, and decrypted by another
    // implementation (msoffcrypto-tool), whose output LibreOffice reads as the same document.
    public class EncryptionTests
    {
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        private static byte[] ReadStream(IPartStorage storage, string name)
        {
            using (Stream s = storage.c_ZUV(name))
            {
                s.Position = 0;
                MemoryStream copy = new MemoryStream();
                s.CopyTo(copy);
                return copy.ToArray();
            }
        }

        [Fact]
        public void EncryptedDocumentOpensWithItsPasswordOnly()
        {
            string dir = Path.Combine(Path.GetTempPath(), "word-rc4-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string encrypted = Path.Combine(dir, "encrypted.doc");
            byte[] main, table;
            string tableName;
            Fib fib = new Fib();
            using (FileStream file = File.OpenRead(Path.Combine(DataDir, "hello.doc")))
            using (OleCompoundFile compound = new OleCompoundFile(file))
            {
                main = ReadStream(compound.c_YUV, "WordDocument");
                fib.c_TYB(new MemoryStream(main));
                tableName = fib.c_TE8;
                table = new byte[52].Concat(ReadStream(compound.c_YUV, tableName)).ToArray();

                // The FIB's table offsets move past the header; fEncrypted set, fObfuscation clear, lKey the header size.
                int csw = BitConverter.ToUInt16(main, 32);
                int cslw = BitConverter.ToUInt16(main, 34 + csw * 2);
                int pairs = 36 + csw * 2 + cslw * 4;
                for (int i = 0, count = BitConverter.ToUInt16(main, pairs); i < count; i++)
                {
                    int at = pairs + 2 + i * 8;
                    if (BitConverter.ToUInt32(main, at + 4) != 0)
                        BitConverter.GetBytes(BitConverter.ToUInt32(main, at) + 52).CopyTo(main, at);
                }
                BitConverter.GetBytes((ushort)((BitConverter.ToUInt16(main, 0x0A) | 0x0100) & ~0x8000)).CopyTo(main, 0x0A);
                BitConverter.GetBytes(52u).CopyTo(main, 0x0E);

                DocRc4Encryption encryptor = new DocRc4Encryption(new MemoryStream(table), new MemoryStream(main), null, fib);
                encryptor.Encrypt("secret");
                Assert.Equal(main.Take(68), encryptor.c_D57.ToArray().Take(68));
                Assert.NotEqual(main.Skip(68), encryptor.c_D57.ToArray().Skip(68));

                // Read back: a wrong password is refused, the right one gives the streams as they were.
                DocRc4Encryption decryptor = new DocRc4Encryption(encryptor.c_C57, encryptor.c_D57, null, fib);
                Assert.False(decryptor.CheckPassword("Secret"));
                Assert.True(decryptor.CheckPassword("secret"));
                decryptor.Decrypt();
                Assert.Equal(main, decryptor.c_D57.ToArray());
                Assert.Equal(table.Skip(52), decryptor.c_C57.ToArray().Skip(52));

                foreach (string name in new[] { "WordDocument", tableName })
                {
                    compound.c_YUV.c_AVV(name);
                    MemoryStream content = name == "WordDocument" ? encryptor.c_D57 : encryptor.c_C57;
                    using (Stream s = compound.c_YUV.c_NZQ(name))
                        content.WriteTo(s);
                }
                using (FileStream output = File.Create(encrypted))
                    compound.c_CBC(output);
            }

            string decrypted = Path.Combine(dir, "decrypted.doc");
            Run("msoffcrypto-tool", "-p secret \"" + encrypted + "\" \"" + decrypted + "\"");
            Run("soffice", "-env:UserInstallation=file://" + dir + "/profile --headless --convert-to txt:Text --outdir \"" + dir + "\" \"" + decrypted + "\"");
            Assert.Equal("Hello Word unit.\nSecond paragraph.", File.ReadAllText(Path.Combine(dir, "decrypted.txt")).Trim('\uFEFF', '\n', '\r').Replace("\r\n", "\n"));
        }

        private static void Run(string program, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                p.WaitForExit(120000);
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
