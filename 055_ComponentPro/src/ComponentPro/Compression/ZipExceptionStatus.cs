using System;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Zip Exception Status enumerator.
	/// </summary>
	public enum ZipExceptionStatus
	{
		/// <summary>
		/// Unknown error.
		/// </summary>
		UnknownError = 0,

		/// <summary>
		/// File not found.
		/// </summary>
		FileNotFound,

		/// <summary>
		/// Invalid Operation.
		/// </summary>
		InvalidOperation,

		/// <summary>
		/// Should create separate archivers.
		/// </summary>
		ShouldCreateSeparateArchivers,

		/// <summary>
		/// Cannot open file.
		/// </summary>
		CannotOpenFile,

		/// <summary>
		/// File error.
		/// </summary>
		FileError,

		/// <summary>
		/// File already exists.
		/// </summary>
		FileAlreadyExists,

		/// <summary>
		/// Cannot fit SFX stub on volume.
		/// </summary>
		CannotFitSfxStubOnVolume,

		/// <summary>
		/// Incorrect Password.
		/// </summary>
		IncorrectPassword,

		/// <summary>
		/// Unknown compression method.
		/// </summary>
		UnknownCompressionMethod,

		/// <summary>
		/// Decommpression failed.
		/// </summary>
		DecompressionFailed,

		/// <summary>
		/// Compression failed.
		/// </summary>
		CompressionFailed,

		/// <summary>
		/// Operation failed.
		/// </summary>
		OperationFailed,

		/// <summary>
		/// Disk is full.
		/// </summary>
		DiskFull,
	}
}
