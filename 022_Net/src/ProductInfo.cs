/*
 * Holds constant build metadata; GetTitle interpolates Version and TargetFrameworks into a display
 * title.
 */
using System;

internal sealed class ProductInfo {
    public const int Year = 2020, Month = 3, Day = 20;
    public const string TargetFrameworks = ".NET 4.0 -> 5.0.x", Version = "7.2.40.234", ProductName = "Ftp";

    public static string GetTitle() { return $"Ultimate Ftp v{Version} for {TargetFrameworks}"; }
}
