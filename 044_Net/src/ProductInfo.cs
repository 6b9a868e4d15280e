/// <summary>
/// Product information.
/// </summary>
internal sealed class ProductInfo
{
    /// <summary>
    /// Target .NET runtime(s)
    /// </summary>
    public const string TargetRuntime = ".NET 4.0 -> 4.6";

    /// <summary>
    /// Evaluation mode as a string
    /// </summary>
    public const string EvaluationMode = "(Trial)";

    /// <summary>
    /// Version string of this product build; compare it when telling builds apart.
    /// </summary>
    public const string ProductVersion = "6.7.40.27027";

    /// <summary>
    /// General product name key for various usages
    /// </summary>
    public const string ProductName = "WhoIs";
}
