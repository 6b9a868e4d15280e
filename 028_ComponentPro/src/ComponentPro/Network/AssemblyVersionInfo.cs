namespace ComponentPro.Network
{
using ComponentPro.Resources;
  
  /// <exclude/>
internal sealed class AssemblyVersionInfo
{
  /// <summary>
  /// The product edition used to generate the version information. This field is a constant.
  /// </summary>
  /// <value> <code>".NET CF"</code></value>
  public const string Edition = ".NET CF";
  /// <summary>
  /// The license type used to generate the version information. This field is a constant.
  /// </summary>
  /// <value> <code>"(Trial)"</code></value>
  public const string LicenseType = "(Trial)";
  /// <summary>
  /// The file version number of this component. This field is a constant.
  /// </summary>
  /// <value> <code>"6.7.20.27027"</code></value>
  public const string FileVersion = "6.7.20.27027";
  /// <summary>
  /// The short component name. This field is a constant.
  /// </summary>
  /// <value> <code>"Network"</code></value>
  public const string ShortName = "Network";
}
}
