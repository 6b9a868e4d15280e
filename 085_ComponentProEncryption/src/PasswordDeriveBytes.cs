using System;
using System.Text;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Encryption
{
    /// <summary>
    /// Holds a password and salt, and lazily builds an RFC 2898 (PBKDF2) generator from them.
    /// </summary>
    sealed class PasswordDeriveBytes
    {
        private const int DefaultIterations = 1000;

        internal const int SaltLength = 40;

        HashType hashType;
        DeriveBytes passwordDeriveBytes;
        byte[] localPassword;
        byte[] localSalt;

        internal PasswordDeriveBytes(string password, HashType hashType):
			this(StringHelper.GetBytesFromString(password), hashType)
		{
		}

		/// <summary>
		/// Creates an instance of the <see cref="PasswordDeriveBytes"/>
		/// with specified password and hash.
		/// </summary>
		/// <param name="password">The password to be stretched.</param>
		/// <param name="hashType">The hash to use within the password
		/// derivation process.</param>
		internal PasswordDeriveBytes(byte[] password, HashType hashType)
		{
			localPassword = password;
			this.hashType = hashType;
		}

		/// <summary>
		/// Gets the pseudo-random key for this <see cref="PasswordDeriveBytes"/>
		/// object based on instance's password.
		/// </summary>
		/// <param name="cb">The number of pseudo-random bytes to be
		/// generated.</param>
		/// <returns>A byte array filled with pseudo-random key value.</returns>
		internal byte[] GetBytes(int cb)
		{
			// The generator is created on first use, with whatever salt is current at that moment.
			// Salt must therefore be set before the first GetBytes call after SetNewSalt.
			if (passwordDeriveBytes == null)
			{
				switch (hashType)
				{
					case HashType.Sha1:
						passwordDeriveBytes = new Rfc2898DeriveBytes(localPassword,
						Salt, Iterations);
						break;
					default:
						throw new ArgumentException("Algorithm for deriving key is not supported", "algorithm");
				}
			}

			// Successive calls continue one derivation sequence. They do not restart it.
			return passwordDeriveBytes.GetBytes(cb);
		}

		/// <summary>
		/// Generates a new salt and resets the internal state.
		/// </summary>
		internal void SetNewSalt()
		{
			passwordDeriveBytes = null;
			localSalt = null;
		}

		/// <summary>
		/// Gets the number of iterations used in key derivation.
		/// </summary>
		/// <value>Iteration count.</value>
		internal int Iterations
		{
			get { return DefaultIterations; }
		}

		/// <summary>
		/// Gets the password from which to derive the cryptographic
		/// keys.
		/// </summary>
		/// <value>Password.</value>
		internal byte[] Password
		{
			get { return localPassword; }
		}

		/// <summary>
		/// Gets the salt for the cryptographic key.
		/// </summary>
		/// <value>Salt.</value>
		internal byte[] Salt
		{
			get
			{
				// A random 40-byte salt is created lazily, and the same salt is returned until
				// SetNewSalt clears it.
				if (localSalt == null)
				{
					localSalt = new byte[SaltLength];
					System.Security.Cryptography.RandomNumberGenerator rng = SecuritySettings.CreateRandomNumberGenerator();
					rng.GetBytes(localSalt);
				}
				return localSalt;
			}
			set { localSalt = value; }
		}
	}

}
