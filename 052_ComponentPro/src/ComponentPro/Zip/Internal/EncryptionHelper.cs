/*
 * Maps zip entries to encryption algorithm values and builds the matching encryptor object.
 * DetectAlgorithm inspects a c_J8 header. When c_T5M(0) is false it reports None; otherwise it
 * prefers the strength stored in the 0x9901 extra field, then checks for a 0x17 field, and falls
 * back to PkzipClassic. CreateEncryptor turns an algorithm into a c_P8, or into a c_S8 built from
 * the key size in bits and the header's c_U7M. IsAes groups the three AES values for callers.
 */
using System;
using ComponentPro.Compression;

namespace ComponentPro.Zip.Internal
{
		/// <summary>
		/// Provides encryption and decryption related services.
		/// </summary>
		internal class EncryptionHelper
		{
				/// <summary>
				/// Creates a new instance of EncryptionStream with a specific algorithm and 
				/// FileHeader object.
				/// </summary>
				/// <param name="algorithm">Represents a type of encryption algorithm.</param>
				/// <param name="header">Represents a file header entry in the zip file</param>
				/// <returns>Returns the class which implements <c>EncryptionBase</c>.</returns>
				public static EncryptionBase CreateEncryptor(EncryptionAlgorithm algorithm, c_J8 header)
				{
						switch (algorithm)
						{
								case EncryptionAlgorithm.PkzipClassic:
										return new c_P8();
								case EncryptionAlgorithm.Aes128:
										// The three AES cases differ only in the bit size; all
										// pass the same second argument 2 and the same header
										// value c_U7M.
										return new c_S8( 128, 2, header.c_U7M);
								case EncryptionAlgorithm.Aes192:
										return new c_S8( 192, 2, header.c_U7M );
								case EncryptionAlgorithm.Aes256:
										return new c_S8( 256, 2, header.c_U7M );
								default:
										// None and Unknown both reach this branch, so a header
										// detected as unencrypted or certificate-based cannot get
										// an encryptor here.
										throw new ZipException("Unknown encryption method.", ZipExceptionStatus.FileError);
						}
				}

				/// <summary>
				/// Detect the encryption algorithm from a file header.
				/// </summary>
				/// <param name="header">
				/// Detect the algorithm object based on the properties of this instance.
				/// </param>
				/// <returns>Returns algorithm.</returns>
				public static EncryptionAlgorithm DetectAlgorithm(c_J8 header)
				{
						if (header.c_T5M(0))
						{
								// might be aes
								// AES extra local field is recommended to be present when encrypting
								// using AES. So detect that first before detecting for standard zip.
								c_Y8 aesField = header.c_K6M.c_LCL(0x9901) as c_Y8;
								// A field found under this id but not castable to c_Y8 yields null
								// and falls through to the 0x17 check.
								if (aesField != null)
								{
										switch (aesField.c_PGL)
										{
												case 128:
														return EncryptionAlgorithm.Aes128;
												case 192:
														return EncryptionAlgorithm.Aes192;
												case 256:
														return EncryptionAlgorithm.Aes256;
												default:
														// A strength other than 128, 192 or 256 throws a
														// plain System.Exception, not a ZipException, so
														// handlers that catch only ZipException do not see
														// it.
														throw new System.Exception("AES encryption strength specified in extra field is incorrect");
										}
								}
								else if (header.c_K6M.c_LCL(0x17) != null)
								{
										// certificate based encryption, is set, but algorithm is not
										return EncryptionAlgorithm.Unknown;
                }
                else
                {
                    return EncryptionAlgorithm.PkzipClassic;	// no extra data field indicating AES, assume PKZIP
                }
            }
            else
            {
                return EncryptionAlgorithm.None;
            }
        }

        /// <summary>
        /// Indicates whether the specified algorithm is an Aes algorithm or not.
        /// </summary>
        /// <param name="algorithm">The algorithm to check.</param>
        /// <returns>true if the algorithm is an Aes algorithm.</returns>
        public static bool IsAes(EncryptionAlgorithm algorithm)
        {
            return (algorithm == EncryptionAlgorithm.Aes128 || algorithm == EncryptionAlgorithm.Aes192 || algorithm == EncryptionAlgorithm.Aes256);

        }
    }
}
