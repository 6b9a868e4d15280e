/*
 * Product constants for this assembly; the version string appears in the assembly attribute, in
 * Version and in GetProductName, so all three must change together.
 */
using System;

[assembly: System.Reflection.AssemblyVersion("7.2.20.234")]

#pragma warning disable 1591

internal sealed class ProductInfo
{
    public const int ReleaseYear = 2020;
    public const int ReleaseMonth = 3;
    public const int ReleaseDay = 20;
    public const string Platform = ".NET CF";
    public const string Version = "7.2.20.234";
    public const string ProductCode = "Ftp";
    public static string GetProductName()
    {
        return "Ultimate Ftp v7.2.20.234 for .NET CF";
    }
}
