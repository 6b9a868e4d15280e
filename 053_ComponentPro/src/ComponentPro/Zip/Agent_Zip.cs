/*
 * Holds fixed product description constants and an IOException subclass for zip I/O errors.
 */
namespace ComponentPro.Zip
{
	using System;
	using System.IO;

	internal sealed class ProductInfo
	{
		public const string Platform = "Xamarin.iOS";

		public const string Edition = "(Trial)";

		public const string Version = "7.0.40.226";

		public const string ProductName = "Zip";
	}

	/// <summary>
	/// Catch blocks for IOException also catch this type.
	/// </summary>
	internal class ZipIOException : IOException
	{
		internal ZipIOException()
		{
		}

		internal ZipIOException(string message) : base(message)
		{
		}
	}
}
