/*
 * Lists the ways a password can become key material. Derived is the only one.
 */
namespace ComponentPro.Encryption
{
    internal enum PasswordDeriveType
    {
        Derived
    }
}
