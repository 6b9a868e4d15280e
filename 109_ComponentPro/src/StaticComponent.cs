/*
 * Compile-time constants describing the build: a release date split into year, month and day, the
 * target platform, a version string and a product name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace System.Buffers\u0031
{
	internal sealed class StaticComponent
	{
		public const int Year = 2020;
		
		public const int Month = 03;
		
		public const int Day = 19;

		public const string TargetArchitecture = ".NET Core/Standard";
		
		public const string Version = "7.2.40.234";
		
		public const string Name = "SftpServer";

	}
}
