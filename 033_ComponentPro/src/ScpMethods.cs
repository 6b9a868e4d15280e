/*
 * Looks up Scp methods by reflection once, in the static constructor, and keeps each MethodInfo in
 * a read-only static field. Overloads are told apart by exact parameter type arrays.
 * Type.GetMethod returns null instead of throwing when nothing matches, so a changed signature
 * leaves its field null.
 */
using System;
using System.IO;
using System.Reflection;

using ComponentPro.IO;
using ComponentPro.Net;

/// <exclude/>
internal static class ScpMethods
{
	public static readonly MethodInfo ConnectMethod;

	public static readonly MethodInfo DisconnectMethod;
	public static readonly MethodInfo KeepAliveMethod;
	public static readonly MethodInfo AuthenticateInternalMethod;
	public static readonly MethodInfo AuthenticateMethod;

	public static readonly MethodInfo DownloadToFileSystemMethod;
	public static readonly MethodInfo DownloadToLocalFileMethod;
	public static readonly MethodInfo UploadFromLocalFileMethod;
	public static readonly MethodInfo UploadFromFileSystemMethod;

	public static readonly MethodInfo UploadFilesMethod;
	public static readonly MethodInfo UploadFileNamesMethod;
	public static readonly MethodInfo UploadFileInfosMethod;
	public static readonly MethodInfo UploadFilesSimpleMethod;

	static ScpMethods()
	{
		ConnectMethod = typeof(Scp).GetMethod("Connect", new Type[] { typeof(String), typeof(int) });

		// An empty Type array matches only the parameterless overload of that name.
		DisconnectMethod = typeof(Scp).GetMethod("Disconnect", new Type[] { });
		KeepAliveMethod = typeof(Scp).GetMethod("KeepAlive", new Type[] { });
		// The default GetMethod search covers public members only, so the non-public Authenticate
		// needs NonPublic | Instance and its five-type list with a Stream.
		AuthenticateInternalMethod = typeof(Scp).GetMethod("Authenticate", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(String), typeof(String), typeof(String), typeof(Stream), typeof(String) }, null);
		AuthenticateMethod = typeof(Scp).GetMethod("Authenticate", new Type[] { typeof(String), typeof(String), typeof(String) }, null);

		// Both DownloadFileInternal overloads share one name, so the type arrays pick them: eight
		// parameters with FileSystem and Stream here, six starting with FileMode below.
		DownloadToFileSystemMethod = typeof(Scp).GetMethod("DownloadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(object), typeof(string), typeof(long), typeof(FileSystem), typeof(string), typeof(Stream), typeof(long), typeof(bool) }, null);
		DownloadToLocalFileMethod = typeof(Scp).GetMethod("DownloadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(FileMode), typeof(object), typeof(string), typeof(long), typeof(string), typeof(long) }, null);
		// UploadFileInternal likewise splits into a four-parameter overload and an eight-parameter
		// one taking FileSystem and Stream.
		UploadFromLocalFileMethod = typeof(Scp).GetMethod("UploadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(object), typeof(string), typeof(string), typeof(long) }, null);
		UploadFromFileSystemMethod = typeof(Scp).GetMethod("UploadFileInternal", BindingFlags.NonPublic | BindingFlags.Instance, null,
			new Type[] { typeof(object), typeof(string), typeof(FileSystem), typeof(string), typeof(Stream), typeof(long), typeof(long), typeof(bool) }, null);

		// The four UploadFiles overloads differ only in their parameter types and count.
		UploadFilesMethod = typeof(Scp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(string), typeof(TransferOptions) });
		UploadFileNamesMethod = typeof(Scp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(string[]), typeof(string), typeof(TransferOptions) });
		UploadFileInfosMethod = typeof(Scp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(IFileInfo[]), typeof(string), typeof(TransferOptions) });
		UploadFilesSimpleMethod = typeof(Scp).GetMethod("UploadFiles", new Type[] { typeof(string), typeof(string), typeof(string) });
	}
}
