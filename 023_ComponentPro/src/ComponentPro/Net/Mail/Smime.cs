using System;
using ComponentPro.Security.Certificates;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Net.Mail{
	/// <summary>
	/// Defines methods to encrypt/decrypt, sign/validate MIME S/MIME messages.
	/// </summary>
	public static class Smime{

		/// <summary>
		/// Creates encryption certificate objects from the specified X.509 certificates.
		/// </summary>
		/// <param name="certificates">The X.509 certificates to convert.</param>
		/// <returns>The encryption certificate objects created from the specified X.509 certificates.</returns>
		private static SmimeCertificate[] CreateCertificates(params X509Certificate2[] certificates){
			SmimeCertificate[] result = new SmimeCertificate[certificates.Length];
			for(int i = 0;i < certificates.Length;i++){
				if(certificates[i] == null)
					throw new ArgumentException("One or more encryption certificate object is null.", "inputCerts");

				result[i] = new SmimeCertificate(certificates[i].RawData);


            }
			return result;
		}

		#region Decypting

		/// <summary>
		/// 	Decrypts the specified message.
		/// </summary>
		/// <param name="message">
		/// 	The message to be decrypted.
		/// 	The body of this message must be a correctly formatted S/MIME encrypted content.
		/// 	After decryption, the decrypted message will be the output argument.
		/// </param>
		public static void Decrypt(MailMessage message){
			if(message == null)
				throw new System.ArgumentNullException("message");
			message.DecryptSmime();
		}

		#endregion

		#region Encrypting

		/// <summary>
		/// Encrypts the specified message.
		/// </summary>
		/// <param name="message">The message to be encrypted. </param>
		/// <param name="inputCerts">
		/// The certificates of the recipients.
		/// </param>
		public static void Encrypt(MailMessage message, params X509Certificate2[] inputCerts){
			Smime.Encrypt(message, MessageEncryptionAlgorithm.TripleDES, inputCerts);
		}

	/// <summary>
	/// Encrypts the specified message.
	/// </summary>
	/// <param name="message">The message to be encrypted. </param>
	/// <param name="encryptionAlgorithm"> The encryption algorithm</param>
	/// <param name="inputCerts">
	/// The certificates of the recipients.
	/// The X.509 certificates of the recipients.
	/// </param>
	public static void Encrypt(MailMessage message, MessageEncryptionAlgorithm encryptionAlgorithm, params X509Certificate2[] inputCerts){
			if(message == null)
				throw new ArgumentNullException("message");

			SmimeCertificate[] certs = CreateCertificates(inputCerts);
			message.EncryptSmime(encryptionAlgorithm, certs);
		}


		#endregion

		#region Signing

		/// <summary>
		/// Signs the specified message.
		/// </summary>
		/// <param name="message">The message to be signed. </param>
		/// <param name="algorithm">The algorithm used for message signing.</param>
		/// <param name="inputCerts">The certificates of the signers. </param>
		public static void Sign(MailMessage message, HashAlgorithmType algorithm, params X509Certificate2[] inputCerts){
			if(message == null)
				throw new System.ArgumentNullException("message");

			SmimeCertificate[] certs = CreateCertificates(inputCerts);

			message.SignSmime(algorithm, certs);
		}

		/// <summary>
		/// Signs the specified message.
		/// </summary>
		/// <param name="message">The message to be signed. </param>
		/// <param name="inputCerts">The certificates of the signers. </param>
		public static void Sign(MailMessage message, params X509Certificate2[] inputCerts){
			Smime.Sign(message, HashAlgorithmType.SHA256, inputCerts);
		}

		#endregion

		#region Signature Validating
		/// <summary>
		/// Validates the specified messge.
		/// </summary>
		/// <param name="message">The message to be validated. </param>
		public static MailSignatureValidationResult Validate(MailMessage message){
			if(message == null)
				throw new System.ArgumentNullException("message");

			return message.ValidateSmimeSignature();
		}
		#endregion
	}
}
