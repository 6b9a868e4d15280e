/*
 * Holds fixed build constants naming the component, its platform and the platform version.
 * GetLicenseInfo returns a literal string rather than building it from these constants, so the two
 * must be edited together.
 */
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;

namespace ComponentPro.Net
{
    sealed class PkgInfo
    {
        public const int BUILD_YEAR = 2020;
        public const int BUILD_MONTH = 3;
        public const int BUILD_DATE = 20;

        public const string PLATFORM = "Xamarin.iOS";
        public const string PLATFORM_VER = "7.2.40.234";
        public const string COMPONENT = "Sftp";

        public static string GetLicenseInfo()
        {
            return "Ultimate Sftp v7.2.40.234 for Xamarin.iOS";
        }
    }
}
