/*
 * Compile-time constants giving the product name, version numbers and target platform; the class
 * has no members that run code.
 */
using System.Resources;

namespace ComponentPro.Encryption
{
    sealed class AssemblyRefInfo
    {
        internal const int ProductBuild = 2020;
        internal const int ProductMinorVersion = 3;
        internal const int ProductMajorVersion = 19;
        internal const string ProductTarget = ".NET CF";
        internal const string ProductVersion = "7.2.20.234";
        internal const string ProductName = "Encryptor";
    }
}
