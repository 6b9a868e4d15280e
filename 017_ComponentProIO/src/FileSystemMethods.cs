/*
 * Looks up, once per process, the MethodInfo for a fixed set of FileSystem methods and keeps each
 * in a static read-only field so later code can invoke or reference them without repeating the
 * reflection search. The static constructor fills every field before any of them is first read, so
 * callers need no setup call.
 */
using System;
using System.Reflection;
using ComponentPro.IO;

/// <summary>
/// Cached reflection lookups of <see cref="FileSystem"/> methods.
/// </summary>
internal class FileSystemMethods
{
	/// <summary>
	/// GetMethod with a Type[] picks the public overload whose parameter types match exactly; with
	/// no match the field stays null rather than throwing.
	/// </summary>
	public static readonly MethodInfo GetDirectorySizeMethod;
	public static readonly MethodInfo DeleteDirectoryWithOptionsMethod;
	public static readonly MethodInfo DeleteDirectoryMethod;
	public static readonly MethodInfo SetCurrentDirectoryMethod;
	public static readonly MethodInfo GetLastWriteTimeMethod;
	public static readonly MethodInfo FileExistsMethod;
	public static readonly MethodInfo GetFileLengthMethod;
	public static readonly MethodInfo GetFileInfoMethod;
	public static readonly MethodInfo ListDirectoryMethod;
	public static readonly MethodInfo ListNameMethod;
	public static readonly MethodInfo ListRawNameMethod;
	public static readonly MethodInfo RenameMethod;
	public static readonly MethodInfo SetLastWriteTimeMethod;
	public static readonly MethodInfo SynchronizeMethod;
	public static readonly MethodInfo CreateDirectoryMethod;
	public static readonly MethodInfo DeleteFileMethod;
	public static readonly MethodInfo DirectoryExistsMethod;

	static FileSystemMethods()
	{
		Type type = typeof(FileSystem);

		GetDirectorySizeMethod = type.GetMethod("GetDirectorySize", new Type[] { typeof(string), typeof(bool), typeof(SearchCondition) });
		// This and the next line both look up "DeleteDirectory"; only the parameter-type arrays
		// tell the overloads apart, so changing either signature on FileSystem changes which
		// method, if any, each field receives.
		DeleteDirectoryWithOptionsMethod = type.GetMethod("DeleteDirectory", new Type[] { typeof(string), typeof(RecursionMode), typeof(SearchCondition) });
		DeleteDirectoryMethod = type.GetMethod("DeleteDirectory", new Type[] { typeof(string) });
		SetCurrentDirectoryMethod = type.GetMethod("SetCurrentDirectory", new Type[] { typeof(string) });
		GetLastWriteTimeMethod = type.GetMethod("GetLastWriteTime", new Type[] { typeof(string) });
		FileExistsMethod = type.GetMethod("FileExists", new Type[] { typeof(string) });
		GetFileLengthMethod = type.GetMethod("GetFileLength", new Type[] { typeof(string) });
		GetFileInfoMethod = type.GetMethod("GetFileInfo", new Type[] { typeof(string) });
		ListDirectoryMethod = type.GetMethod("ListDirectory", new Type[] { typeof(string), typeof(SearchCondition), typeof(bool) });
		ListNameMethod = type.GetMethod("ListName", new Type[] { typeof(string) });
		ListRawNameMethod = type.GetMethod("ListRawName", new Type[] { typeof(string) });
		RenameMethod = type.GetMethod("Rename", new Type[] { typeof(string), typeof(string) });
		SetLastWriteTimeMethod = type.GetMethod("SetLastWriteTime", new Type[] { typeof(string), typeof(DateTime) });
		// Five parameter types must match in order, so reordering or retyping Synchronize's
		// parameters leaves this field null.
		SynchronizeMethod = type.GetMethod("Synchronize", new Type[] { typeof(FileSystem), typeof(string), typeof(string), typeof(bool), typeof(SyncOptions) });
		CreateDirectoryMethod = type.GetMethod("CreateDirectory", new Type[] { typeof(string) });
		DeleteFileMethod = type.GetMethod("DeleteFile", new Type[] { typeof(string) });
		DirectoryExistsMethod = type.GetMethod("DirectoryExists", new Type[] { typeof(string) });
	}
}
