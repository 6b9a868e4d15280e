// Example: encrypts or decrypts a file with ComponentPro.Encryption.FileEncryptor, or writes a file through the XTS
// EncryptionStream (password or a new RSA key), reads it back and checks the bytes.
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Encryption;

namespace ComponentPro
{
    static class Program
    {
        static int Main(string[] args)
        {
            // The stream job needs 4 arguments and the other jobs need 6; e.g. "encrypt AesXts
            // default pw src" has 5 and prints the usage.
            if (args.Length < 4 || (args[0] != "stream" && args.Length < 6))
            {
                Console.WriteLine("Usage: Encryption.exe encrypt|decrypt <AesXts|AesCbc|TripleDesCbc|TwofishCbc> <key bits|default> <password> <source> <target> [overwrite]");
                Console.WriteLine("       Encryption.exe stream <password|rsa:bits> <source> <encrypted target>");
                return 1;
            }
            try
            {
                if (args[0] == "stream")
                    return RunStream(args[1], args[2], args[3]);

                FileEncryptor encryptor = new FileEncryptor();
                // The algorithm name is parsed case-insensitively; an unknown name throws and
                // exits with 2.
                encryptor.EncryptionAlgorithm = (FileEncryptionAlgorithm)Enum.Parse(typeof(FileEncryptionAlgorithm), args[1], true);
                // "default" leaves the encryptor's key size unchanged.
                if (args[2] != "default")
                    encryptor.EncryptionKeySize = int.Parse(args[2]);
                encryptor.SetPassword(args[3]);
                // Overwriting happens only when the seventh argument is literally "overwrite".
                encryptor.OverwriteExistingFile = args.Length > 6 && args[6] == "overwrite";
                if (args[0] == "encrypt")
                    encryptor.Encrypt(args[4], args[5]);
                else
                    encryptor.Decrypt(args[4], args[5]);
                // "{0}ed" turns the job name into "encrypted" or "decrypted". The size printed is
                // that of the target file.
                Console.WriteLine("{0}ed {1} -> {2} ({3} bytes)", args[0], args[4], args[5], new FileInfo(args[5]).Length);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
                return 2;
            }
        }

        static int RunStream(string secret, string source, string target)
        {
            byte[] data = File.ReadAllBytes(source);
            // A secret such as "rsa:2048" creates a new 2048-bit key that exists only in this
            // process. The same rsa object is therefore used to read the file back.
            RSACryptoServiceProvider rsa = secret.StartsWith("rsa:") ? new RSACryptoServiceProvider(int.Parse(secret.Substring(4))) : null;
            // The using blocks dispose the writing stream and the file before the file is reopened
            // for reading.
            using (FileStream file = new FileStream(target, FileMode.Create, FileAccess.ReadWrite))
            using (EncryptionStream stream = rsa != null ? new EncryptionStream(file, rsa, EncryptionStream.DefaultBlockSize) : new EncryptionStream(file, secret))
                stream.Write(data, 0, data.Length);

            // The buffer is one byte longer than the data, so a read-back that is longer than the
            // original shows up as a length mismatch.
            byte[] back = new byte[data.Length + 1];
            int read = 0, n;
            using (FileStream file = new FileStream(target, FileMode.Open, FileAccess.Read))
            using (EncryptionStream stream = rsa != null ? new EncryptionStream(file, rsa, EncryptionStream.DefaultBlockSize) : new EncryptionStream(file, secret))
                while ((n = stream.Read(back, read, back.Length - read)) > 0)
                    read += n;

            // The lengths are compared first, and then the bytes. The loop stops at the first
            // difference, and a mismatch gives exit code 3.
            bool same = read == data.Length;
            for (int i = 0; same && i < read; i++)
                same = back[i] == data[i];
            Console.WriteLine("stream {0}: {1} bytes -> {2} encrypted bytes, read back {3} bytes, {4}", source, data.Length,
                new FileInfo(target).Length, read, same ? "identical" : "DIFFERENT");
            return same ? 0 : 3;
        }
    }
}
