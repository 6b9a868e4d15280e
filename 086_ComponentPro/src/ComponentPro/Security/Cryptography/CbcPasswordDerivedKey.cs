/*
 * Holds a password and a salt and turns them into key bytes with PBKDF2 (HMAC-SHA1) at 1000
 * iterations. The derivation object is created on the first GetNextBytes call and continues across
 * calls, so successive requests return successive output bytes. InvalidateSecretPassword drops
 * both the derivation object and the salt; the next read of Salt then generates a new random
 * 40-byte value.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using ComponentPro.Encryption;

namespace ComponentPro.Security.Cryptography {
	class CbcPasswordDerivedKey {
		const int DefaultIterationCount = 1000;
		internal const int DefaultSaltSize = 40;

		DerivationAlgorithm derivationAlgorithm;
		System.Security.Cryptography.DeriveBytes deriveBytes;
		byte[] passwordBytes;
		byte[] salt;

		internal CbcPasswordDerivedKey ( string passwordString, DerivationAlgorithm derivationAlg )
			: this ( Helpers.GetBytes ( passwordString ), derivationAlg ) {
		}

		internal CbcPasswordDerivedKey ( byte[] passwordBytes, DerivationAlgorithm derivationAlg ) {
			this.passwordBytes = passwordBytes;
			this.derivationAlgorithm = derivationAlg;
		}

		internal byte[] GetNextBytes ( int bytes ) {
			if ( deriveBytes == null ) {
				if ( derivationAlgorithm != DerivationAlgorithm.Rfc2898Pbkdf2Sha1 )
					throw new ArgumentException ( "Algorithm for deriving key is not supported", "algorithm" );

				// Salt is read here, so it must be set before the first GetNextBytes call; setting
				// Salt afterwards does not affect this derivation object.
				deriveBytes = new Rfc2898DeriveBytes ( passwordBytes, Salt, Iterations );
			}
			return deriveBytes.GetBytes ( bytes );
		}

		/// <summary>
		/// Resets the key derivation state and the salt, so that a new salt is generated
		/// for the next operation.
		/// </summary>
		internal void InvalidateSecretPassword () {
			deriveBytes = null;
			salt = null;
		}

		internal int Iterations {
			get { return DefaultIterationCount; }
		}

		internal byte[] Password {
			get { return passwordBytes; }
		}

		internal byte[] Salt {
			get {
				// Lazily filled from the random generator, so two operations after an invalidation
				// never share a salt unless one is assigned.
				if ( salt == null ) {
					salt = new byte [DefaultSaltSize];
					SecuritySettings.CreateRandomNumberGenerator ().GetBytes ( salt );
				}
				return salt;
			}
			set {
				salt = value;
			}
		}
	}
}
