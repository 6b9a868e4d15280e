/// <summary>
/// Holds fixed build date, version and framework constants, and returns a display title built from
/// literal fragments.
/// </summary>
internal sealed class ProductInfo {
  public const int BuildYear = 2020, BuildMonth = 3, BuildDay = 20;
  public const string Frameworks = ".NET 4.0 -> 5.0.x", Version = "7.2.40.234", ProductName = "Sftp";
  /// <summary>
  /// The title spells the version and framework text itself, so changing those constants leaves
  /// this string unchanged.
  /// </summary>
  public static string GetProductTitle() { return (""+"Ulti"+"ma"+"te"+" S"+"ft"+"p "+"v7"+"."+"2"+"."+"40"+"."+"2"+"34"+" f"+"o"+"r "+"."+"N"+"E"+"T"+" 4."+"0 "+"->"+" "+"5.0"+"."+"x"); }
}
