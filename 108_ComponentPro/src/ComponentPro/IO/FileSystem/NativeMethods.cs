/*
 * Win32 kernel32 imports for file, directory and search operations, plus helpers that convert
 * between DateTime and the FILETIME structure and recognise failed handle results. Both
 * conversions use one UTC epoch, so a value goes through CreateFileTimeInfo and comes back through
 * GetFileTime unchanged. Each import sets the last error, so callers read the error code right
 * after a failed call.
 */
namespace ComponentPro.IO.FileSystem
{
	using System;
	using System.Runtime.InteropServices;

	internal static class NativeMethods
	{
		#region Constants

		/// <summary>
		/// Handle value -1, which Win32 calls such as CreateFile and FindFirstFile return on
		/// failure.
		/// </summary>
		public static readonly IntPtr InvalidHandle = new IntPtr( -1 );

		/// <summary>
		/// FILETIME counts 100-nanosecond intervals from this instant, and DateTime ticks use the
		/// same unit, so subtracting these ticks yields a FILETIME count directly.
		/// </summary>
		private static readonly DateTime FileTimeEpoch = new DateTime( 1601, 1, 1, 0, 0, 0, DateTimeKind.Utc );

		#endregion
		#region Methods

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern bool CopyFileEx( string existingFileName, string newFileName, IntPtr lpProgressRoutine, IntPtr lpData, IntPtr pbCancel, int dwCopyFlags );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern bool CreateDirectory( string lpPathName, IntPtr lpSecurityAttributes );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern IntPtr CreateFile( string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern bool DeleteFile( string lpFileName );

		[DllImport( "kernel32.dll", SetLastError = true )]
		public static extern bool FindClose( IntPtr hFindFile );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern IntPtr FindFirstFile( string lpFileName, ref WIN32_FIND_DATA lpFindFileData );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern bool FindNextFile( IntPtr hFindFile, ref WIN32_FIND_DATA lpFindFileData );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern bool GetFileAttributesEx( string lpFileName, GET_FILEEX_INFO_LEVELS fInfoLevelId, out WIN32_FILE_ATTRIBUTE_DATA lpFileInformation );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern bool MoveFileWithProgress( string lpExistingFileName, string lpNewFileName, IntPtr lpProgressRoutine, IntPtr lpData, int dwFlags );

		[DllImport( "kernel32.dll", SetLastError = true )]
		public static extern bool ReadFile( IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped );

		[DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode )]
		public static extern bool RemoveDirectory( string lpPathName );

		[DllImport( "kernel32.dll", SetLastError = true )]
		public static extern bool SetEndOfFile( IntPtr hFile );

		[DllImport( "kernel32.dll", SetLastError = true )]
		public static extern bool SetFilePointerEx( IntPtr hFile, long liDistanceToMove, out long lpNewFilePointer, FileMoveMethod dwMoveMethod );

		/// <summary>
		/// The times are arrays so a caller can pass null to leave that time unchanged, or a
		/// one-element array to set it.
		/// </summary>
		[DllImport( "kernel32.dll", SetLastError = true )]
		public static extern bool SetFileTime( IntPtr hFile, FILETIME[] lpCreationTime, FILETIME[] lpLastAccessTime, FILETIME[] lpLastWriteTime );

		[DllImport( "kernel32.dll", SetLastError = true )]
		public static extern bool WriteFile( IntPtr hFile, IntPtr lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped );

		/// <summary>
		/// Converts to UTC, offsets from the 1601 epoch, clamps earlier times to zero, then splits
		/// the 64-bit count into two halves; e.g. one second after the epoch gives 10,000,000
		/// ticks, so the low word is 10000000 and the high word is 0.
		/// </summary>
		public static FILETIME CreateFileTimeInfo( DateTime time )
		{
			DateTime utcTime = time.ToUniversalTime();

			long ticks = utcTime.Ticks - FileTimeEpoch.Ticks;

			if ( ticks < 0 )
				ticks = 0;

			return new FILETIME {
				dwLowDateTime = (uint)( ticks & 0xFFFFFFFFL ),
				dwHighDateTime = (uint)( ticks >> 32 ),
			};
		}

		public static DateTime GetFileTime( FILETIME time )
		{
			long ticks;

			// Widening to long before shifting is needed: a uint shifted by 32 in C# is shifted by
			// zero, which would leave the high word unshifted.
			ticks = time.dwHighDateTime;
			ticks = ( ticks << 32 ) + time.dwLowDateTime;

			// AddTicks keeps the epoch's Utc kind, so the result is a UTC DateTime.
			return FileTimeEpoch.AddTicks( ticks );
		}

		/// <summary>
		/// Returns true for both 0 and -1, so a null handle also counts as a failed result.
		/// </summary>
		public static bool IsInvalidHandle( IntPtr hFile )
		{
			long h = hFile.ToInt64();

			// According to http://msdn.microsoft.com/en-us/library/windows/desktop/ms724935.aspx
			// INVALID_HANDLE_VALUE is defined as (HANDLE)-1 and a "wrong codepage conversion" can change it to (HANDLE)0.
			if ( h != 0 && h != -1 )
				return false;

			return true;
		}

		#endregion
		#region Nested Types

		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
		public struct FILETIME
		{
			public uint dwLowDateTime;
			public uint dwHighDateTime;
		}

		public enum GET_FILEEX_INFO_LEVELS
		{
			GetFileExInfoStandard = 0, // Retrieves a WIN32_FILE_ATTRIBUTE_DATA structure. 
			GetFileExMaxInfoLevel = 1,
		}

		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
		public struct WIN32_FILE_ATTRIBUTE_DATA
		{
			public uint dwFileAttributes;
			public FILETIME ftCreationTime;
			public FILETIME ftLastAccessTime;
			public FILETIME ftLastWriteTime;
			/// <summary>
			/// The file size is split into two 32-bit halves; the full size is the high half
			/// shifted left by 32 plus the low half.
			/// </summary>
			public uint nFileSizeHigh;
			public uint nFileSizeLow;
		}

		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
		public struct WIN32_FIND_DATA
		{
			public uint dwFileAttributes;
			public FILETIME ftCreationTime;
			public FILETIME ftLastAccessTime;
			public FILETIME ftLastWriteTime;
			public uint nFileSizeHigh;
			public uint nFileSizeLow;
			public uint dwReserved0;
			public uint dwReserved1;
			/// <summary>
			/// The fixed inline buffers of 260 and 14 UTF-16 characters match the native
			/// WIN32_FIND_DATA layout, and the struct size depends on them, so changing either
			/// breaks marshaling for FindFirstFile and FindNextFile.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 260 )]
			public string cFileName;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 14 )]
			public string cAlternateFileName;
		}

		#endregion
	}
}
