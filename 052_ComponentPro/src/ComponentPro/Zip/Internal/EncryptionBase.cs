/*
 * Defines the contract that every encryption scheme implements. It covers setting and checking a
 * password, returning the key and password, and encrypting or decrypting a span of one buffer into
 * another. It also covers writing or reading the header and footer bytes that surround encrypted
 * data, and supplying a c_V8 extra-data record. The base class only keeps the owner passed to
 * Initialize. Key and Password forward to the abstract getters, so each property read runs
 * subclass code again.
 */
using System.IO;

namespace ComponentPro.Zip.Internal
{
	/// <summary>
	/// The base class for all encryption classes.
	/// </summary>
	internal abstract class EncryptionBase	
	{
		/// <summary>
		/// Stays null until Initialize runs; Owner returns whatever value Initialize last stored
		/// here.
		/// </summary>
		private c_T8 owner;

		/// <summary>
		/// Initialize this object to use a new password.
		/// </summary>
		/// <param name="password">The new password.</param>
		public abstract void SetPassword(string password);


		public abstract bool CheckPassword(string password, c_J8 header);

		public abstract byte[] GetKey();

		public byte[] Key
		{
			get { return this.GetKey(); }
		}

		public abstract string GetPassword();

		public string Password
		{
			get { return this.GetPassword(); }
		}

		/// <summary>
		/// Initializes this object for the specified owner.
		/// </summary>
		/// <param name="owner">The object that uses this instance.</param>
		/// <param name="header">File header entry.</param>
		public virtual void Initialize(c_T8 owner, c_J8 header)
		{
				this.owner = owner;
		}

		/// <summary>
		/// Gets ZipFile that uses this object to perform encryption/decryption.
		/// </summary>
		public c_T8 Owner
		{
			get { return this.owner; }
		}

		public abstract void Reset();
		

		public abstract int Encrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		

		public abstract int Decrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		

		public abstract byte[] GetEncryptionHeader();
		

		public abstract void ReadEncryptionHeader(System.IO.Stream stream, long length);
		

		public abstract int GetEncryptionHeaderLength();

        public abstract byte[] GetEncryptionFooter();

		public abstract void ReadEncryptionFooter(System.IO.Stream stream, long length);

		public abstract int GetEncryptionFooterLength();
		
		public abstract bool VerifyHeader(c_J8 header, uint checkValue);

		public abstract c_V8 GetExtraData();
	}
}
