/*
 * Holds compile-time constants naming the build's target framework, configuration, version string
 * and product name.
 */
namespace ComponentPro {
	internal sealed class ProductInfo {
		public const string TargetFramework = ".NET 2.0 -> 3.5";
		public const string BuildConfiguration = "(Production)";
		public const string Version = "6.8.20.4155";
		public const string ProductName = "Sftp";
	}
}
