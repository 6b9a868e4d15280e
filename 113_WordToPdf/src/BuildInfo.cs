/// <summary>
/// Compile-time constants naming the product and its build; as const values, they are baked into
/// each assembly that reads them.
/// </summary>
internal sealed class BuildInfo
{
    public const int BuildYear = 2020;
    public const int ReleaseNumber = 3;
    public const int BuildNumber = 20;

    public const string TargetFramework = ".NET 4.0 -> 5.0.x";
    public const string ProductVersion = "7.2.40.234";
    public const string ProductName = "DocToPdf";
}
