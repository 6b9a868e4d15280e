/*
 * Holds constant product, edition and version metadata as compile-time values, with no behavior of
 * its own.
 */
namespace ComponentPro.Encryption.Properties
{

	/// <summary>
	/// This class is not for end-user usage.<para/>Represents information about the production and version defined for this object.
	/// </summary>
	internal sealed class VersionInfo
	{
		public VersionInfo()
		{
		}

		public const int Year = 2020;
		public const int Month = 3;
		public const int Day = 19;
		public const string Edition = ".NET 4.0 -> 5.0.x";
		public const string Version = "7.2.40.234";
		public const string Product = "Encryptor";
	}
}
