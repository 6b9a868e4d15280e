/*
 * Throws NotSupportedException unless the operating system reports the WinCE platform.
 */
using System;

internal static class PlatformChecker {
    internal static void EnsureCompactFramework() {
        if (Environment.OSVersion.Platform != System.PlatformID.WinCE) {
            throw new NotSupportedException(ComponentPro.Messages.CompactFrameworkOnly);
        }
    }
}
