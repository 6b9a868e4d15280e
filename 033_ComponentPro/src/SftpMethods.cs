/*
 * Resolves Sftp methods by reflection once, in the static constructor, and exposes each MethodInfo
 * as a read-only static field. Public overloads are matched by name plus an exact parameter type
 * array; the internal transfer and authentication methods also pass BindingFlags.NonPublic |
 * BindingFlags.Instance. Because many names are overloaded, the type arrays are what keep the
 * fields apart, and Type.GetMethod yields null rather than throwing when no signature matches, so
 * a renamed or re-typed overload leaves its field null.
 */
using System;
using System.IO;
using System.Reflection;

using ComponentPro.IO;
using ComponentPro.Net;

/// <exclude/>
internal static class SftpMethods
{
	public static readonly MethodInfo SetFileAttributesMethod;
	public static readonly MethodInfo GetServerTimeDifferenceMethod;
	public static readonly MethodInfo KeepAliveMethod;
	public static readonly MethodInfo SetMultipleFilesAttributesMethod;

	public static readonly MethodInfo UploadFilesMethod;
	public static readonly MethodInfo UploadFileNamesMethod;
	public static readonly MethodInfo UploadFileInfosMethod;
	public static readonly MethodInfo UploadFilesSimpleMethod;

	public static readonly MethodInfo DownloadFilesMethod;
	public static readonly MethodInfo DownloadFileNamesMethod;
	public static readonly MethodInfo DownloadFileInfosMethod;
	public static readonly MethodInfo DownloadFilesSimpleMethod;

	public static readonly MethodInfo MoveFilesMethod;
	public static readonly MethodInfo MoveFileNamesMethod;
	public static readonly MethodInfo MoveFileInfosMethod;
	public static readonly MethodInfo MoveFilesSimpleMethod;
	public static readonly MethodInfo MoveFilesToMethod;

	public static readonly MethodInfo DownloadToLocalFileMethod;
	public static readonly MethodInfo DownloadToFileSystemMethod;

	public static readonly MethodInfo ResumeUploadStreamMethod;
	public static readonly MethodInfo ResumeUploadFileMethod;
	public static readonly MethodInfo ResumeDownloadFileMethod;

	public static readonly MethodInfo ConnectMethod;
	public static readonly MethodInfo DisconnectMethod;
	public static readonly MethodInfo AuthenticateInternalMethod;
	public static readonly MethodInfo AuthenticateMethod;

	public static readonly MethodInfo UploadFromLocalFileMethod;
	public static readonly MethodInfo UploadFromFileSystemMethod;
	public static readonly MethodInfo GetSymlinkPathMethod;

	static SftpMethods()
	{
		SetFileAttributesMethod = typeof(Sftp).GetMethod("SetFileAttributes", new Type[] { typeof(string), typeof(SftpFileAttributes) });
		// An empty Type array restricts the match to the parameterless overload of each name.
		GetServerTimeDifferenceMethod = typeof(Sftp).GetMethod("GetServerTimeDifference", new Type[] { });
		KeepAliveMethod = typeof(Sftp).GetMethod("KeepAlive", new Type[] { });
		// SetMultipleFilesAttributes is picked by four parameters: a string, the attributes, a
		// bool and a SearchCondition.
		SetMultipleFilesAttributesMethod = typeof(Sftp).GetMethod("SetMultipleFilesAttributes", new Type[] { typeof(string), typeof(SftpFileAttributes), typeof(bool), typeof(SearchCondition) });

		// UploadFiles, DownloadFiles and MoveFiles each follow the same four-overload pattern,
		// told apart only by parameter types: (string, string, TransferOptions), (string,
		// string[], string, TransferOptions), (string, IFileInfo[], string, TransferOptions) and
		// three plain strings.
		UploadFilesMethod = typeof(Sftp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(string), typeof(TransferOptions) });
		UploadFileNamesMethod = typeof(Sftp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(string[]), typeof(string), typeof(TransferOptions) });
		UploadFileInfosMethod = typeof(Sftp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(IFileInfo[]), typeof(string), typeof(TransferOptions) });
		UploadFilesSimpleMethod = typeof(Sftp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(string), typeof(string) });
		DownloadFilesMethod = typeof(Sftp).GetMethod("DownloadFiles", new Type[] { typeof(string), typeof(string), typeof(TransferOptions) });
		DownloadFileNamesMethod = typeof(Sftp).GetMethod("DownloadFiles", new Type[] { typeof(string), typeof(string[]), typeof(string), typeof(TransferOptions) });
		DownloadFileInfosMethod = typeof(Sftp).GetMethod("DownloadFiles", new Type[] { typeof(string), typeof(IFileInfo[]), typeof(string), typeof(TransferOptions) });
		DownloadFilesSimpleMethod = typeof(Sftp).GetMethod("DownloadFiles", new Type[] { typeof(string), typeof(string), typeof(string) });
		MoveFilesMethod = typeof(Sftp).GetMethod("MoveFiles", new Type[] { typeof(string), typeof(string), typeof(TransferOptions) });
		MoveFileNamesMethod = typeof(Sftp).GetMethod("MoveFiles", new Type[] { typeof(string), typeof(string[]), typeof(string), typeof(TransferOptions) });
		MoveFileInfosMethod = typeof(Sftp).GetMethod("MoveFiles", new Type[] { typeof(string), typeof(IFileInfo[]), typeof(string), typeof(TransferOptions) });
		MoveFilesSimpleMethod = typeof(Sftp).GetMethod("MoveFiles", new Type[] { typeof(string), typeof(string), typeof(string) });
		// MoveFiles has a fifth, two-string overload that differs from the three-string one by
		// parameter count alone.
		MoveFilesToMethod = typeof(Sftp).GetMethod("MoveFiles", new Type[] { typeof(string), typeof(string) });

		// The two DownloadFileInternal overloads are non-public instance methods: this one has
		// eight parameters starting with FileMode and ending in three longs, while the next has
		// ten, including FileSystem, Stream and two trailing bools.
		DownloadToLocalFileMethod = typeof(Sftp).GetMethod("DownloadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(FileMode), typeof(object), typeof(string), typeof(long), typeof(string), typeof(long), typeof(long), typeof(long) }, null);
		DownloadToFileSystemMethod = typeof(Sftp).GetMethod("DownloadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(object), typeof(string), typeof(long), typeof(FileSystem), typeof(string), typeof(Stream), typeof(long), typeof(long), typeof(bool), typeof(bool) }, null);

		// ResumeUploadFile has a Stream-first and a string-first overload, each with a second
		// string; ResumeDownloadFile is looked up by two strings.
		ResumeUploadStreamMethod = typeof(Sftp).GetMethod("ResumeUploadFile", new Type[] { typeof(Stream), typeof(string) });
		ResumeUploadFileMethod = typeof(Sftp).GetMethod("ResumeUploadFile", new Type[] { typeof(string), typeof(string) });
		ResumeDownloadFileMethod = typeof(Sftp).GetMethod("ResumeDownloadFile", new Type[] { typeof(string), typeof(string) });

		ConnectMethod = typeof(Sftp).GetMethod("Connect", new Type[] { typeof(String), typeof(int) });
		DisconnectMethod = typeof(Sftp).GetMethod("Disconnect", new Type[] { });
		// Both Authenticate overloads share a name; the non-public one is selected by its five
		// parameters with a Stream fourth, and the public one by three strings.
		AuthenticateInternalMethod = typeof(Sftp).GetMethod("Authenticate", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(String), typeof(String), typeof(String), typeof(Stream), typeof(String) }, null);
		AuthenticateMethod = typeof(Sftp).GetMethod("Authenticate", new Type[] { typeof(String), typeof(String), typeof(String) }, null);

		// Both UploadFileInternal overloads begin with a c_TIA parameter; this one then takes
		// object, two strings and three longs, and the next takes ten parameters including
		// FileSystem and Stream.
		UploadFromLocalFileMethod = typeof(Sftp).GetMethod("UploadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(c_TIA), typeof(object), typeof(string), typeof(string), typeof(long), typeof(long), typeof(long) }, null);
		UploadFromFileSystemMethod = typeof(Sftp).GetMethod("UploadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(c_TIA), typeof(object), typeof(string), typeof(FileSystem), typeof(string), typeof(Stream), typeof(long), typeof(long), typeof(long), typeof(bool) }, null);
		// GetSymlinkPath is found by its single string parameter.
		GetSymlinkPathMethod = typeof(Sftp).GetMethod("GetSymlinkPath", new Type[] { typeof(string) });
	}
}
