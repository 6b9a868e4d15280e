/*
 * Turns a password into key bytes with PBKDF2 (Rfc2898DeriveBytes) over a 40-byte salt and 1000
 * iterations, generating a random salt the first time Salt is read. Successive GetDeriveBytes
 * calls continue one output stream, so callers receive the key and the IV as consecutive slices.
 */
using System;
using ComponentPro.Security.Cryptography;


namespace ComponentPro.Encryption
{
    internal class PasswordDeriver
    {
        private const int DefaultIterations = 1000;
        internal const int Rfc2898SaltSize = 40;

        private PasswordDeriveType _deriveType;
        private DeriveBytes _deriveAlgorithm;
        private byte[] _password;
        private byte[] _salt;

        internal PasswordDeriver(string password, PasswordDeriveType deriveType) : this(Utilities.GetBytes(password), deriveType)
        { }

        internal PasswordDeriver(byte[] password, PasswordDeriveType deriveType)
        {
            _password = password;
            _deriveType = deriveType;
        }

        internal byte[] GetDeriveBytes(int cb)
        {
            if (_deriveAlgorithm == null)
            {
                switch (_deriveType)
                {
                    case PasswordDeriveType.Derived:
                        // Built lazily from whatever Salt holds at that moment, so setting Salt
                        // after the first call has no effect until ResetDeriveAlgorithm runs.
                        _deriveAlgorithm = new Rfc2898DeriveBytes(_password, Salt, Iterations);
                        break;
                    default:
                        throw new System.ArgumentException("Algorithm for deriving key is not supported", "algorithm");
                }
            }

            return this._deriveAlgorithm.GetBytes(cb);
        }

        /// <summary>
        /// Call this before each operation, so the next Salt read creates a new salt and derivation
        /// restarts from the beginning.
        /// </summary>
        internal void ResetDeriveAlgorithm()
        {
            this._deriveAlgorithm = null;
            this._salt = null;
        }

        internal int Iterations { get => DefaultIterations; }

        internal byte[] Password => this._password;
        internal byte[] Salt
        {
            get
            {
                // A null salt is replaced by 40 bytes from
                // SecuritySettings.CreateRandomNumberGenerator, and that salt is kept until it is
                // reset or set.
                if (_salt == null)
                {
                    _salt = new byte[Rfc2898SaltSize];
                    SecuritySettings.CreateRandomNumberGenerator().GetBytes(_salt);
                }

                return _salt;
            }
            set
            {
                this._salt = value;
            }
        }
    }
}
