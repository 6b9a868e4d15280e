/*
 * Implements file system operations on Windows by calling Win32 functions through NativeMethods;
 * most public operations check for a null path, normalize it and turn a failed call's last Win32
 * error into an exception. Copy and Move share CopyOrMove, which checks the source, the target and
 * the target's parent before the native copy or move. ListDirectory starts a Win32 find search and
 * hands its FindHandle to a DirectoryEnumerator, which returns entries one at a time and closes
 * the search when it runs out. OpenFile and SetInfo go through FileHandle, which wraps a
 * SafeFileHandle and can resize a file and set its times. PathFormat describes the backslash,
 * slash and colon path syntax used here.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

internal class WindowsFileSystem : FileSystemBase
{
    /// <summary>
    /// Win32 error codes checked after failed calls: file not found, path not found, no more files
    /// and sharing violation.
    /// </summary>
    private const int ErrorFileNotFound = 2;
    private const int ErrorPathNotFound = 3;
    private const int ErrorNoMoreFiles = 18;
    private const int ErrorSharingViolation = 32;

    /// <summary>
    /// Win32 attribute bits tested against FileAttributes: directory is 0x10 and offline is 0x1000.
    /// </summary>
    private const uint FileAttributeDirectory = 16;
    private const uint FileAttributeOffline = 4096;

    /// <summary>
    /// Access rights and share mode passed to CreateFile; FileShareRead lets others open the file
    /// for reading while this handle is open, but not for writing.
    /// </summary>
    private const uint GenericRead = 0x80000000;
    private const uint GenericWrite = 0x40000000;
    private const uint FileShareRead = 1;
    private const uint FileAttributeNormal = 128;

    public override void Copy(string sourcePath, string targetPath)
    {
        CopyOrMove(false, sourcePath, targetPath);
    }

    /// <summary>
    /// Shared body of Copy and Move: the target must not exist and its parent must be an existing
    /// directory, and for a copy the source must also exist and be a file; any other failure ends
    /// in an exception built from the last Win32 error.
    /// </summary>
    private void CopyOrMove(bool move, 
			    string sourcePath, 
			    string targetPath)
    {
        if ((Object)sourcePath == null)
        {
            throw new ArgumentNullException("sourcePath");
        }
        
        if ((Object)targetPath == null)
        {
            throw new ArgumentNullException("targetPath");
        }

        // Both paths are normalized before any native call, so every check below works on the same
        // form.
        sourcePath=NormalizePath(sourcePath);
        targetPath=NormalizePath(targetPath);
        
        NativeMethods.FileAttributeData data;
        
        // Only a copy checks the source here; for a move, a missing source is reported by
        // MoveFileWithProgress itself.
        if (!move)
        {
            if (!NativeMethods.GetFileAttributesEx(sourcePath, NativeMethods.FileInfoLevel.Standard, out data))
            {
                throw (CreateLastErrorException());
            }
            // Directories are refused for copy, since CopyFileEx copies a single file.
            if ((data.FileAttributes & FileAttributeDirectory) != (uint)0)
            {
                throw (new NotSupportedException("COPY is not supported for directories."));
            }
        }
        
        // A successful lookup means the target already exists, which is refused rather than
        // overwritten.
        if (NativeMethods.GetFileAttributesEx(targetPath, NativeMethods.FileInfoLevel.Standard, out data))
        {
	    throw ToException(NativeError.AlreadyExists);
        }

        // Read right after the failed lookup, before another native call can replace it; only a
        // not-found result lets the operation go on.
        int lastError=Marshal.GetLastWin32Error();
        
        if(lastError==ErrorFileNotFound||lastError==ErrorPathNotFound)
        {
            // The parent is everything before the last backslash, e.g. C:\dir\a.txt gives C:\dir;
            // C:\a.txt gives C:, which AppendSeparatorToVolume turns into the root C:\.
            int separatorIndex=targetPath.LastIndexOf('\\');
            string parentPath=targetPath.Substring(0, separatorIndex);
            parentPath=AppendSeparatorToVolume(parentPath);
            
            if (!NativeMethods.GetFileAttributesEx(parentPath, NativeMethods.FileInfoLevel.Standard, out data))
            {
                throw (CreateLastErrorException());
            }
            // The parent exists but is a file, so nothing can be created under it.
            if ((data.FileAttributes & FileAttributeDirectory) == (uint)0)
            {
                throw (ToException(NativeError.PathNotFound));
            }
            
            if (move)
            {
                if (!NativeMethods.MoveFileWithProgress(sourcePath, 
					targetPath, 
					IntPtr.Zero, 
					IntPtr.Zero, 
					0))
                {
                    throw (CreateLastErrorException());
                }
            }
            else
            {
                if (!NativeMethods.CopyFileEx(sourcePath, 
					targetPath, 
					IntPtr.Zero, 
					IntPtr.Zero, 
					IntPtr.Zero, 
					0))
                {
                    throw (CreateLastErrorException());
                }
            }

            return;
        }
        
        // Any other error from the target lookup is thrown as it is.
        throw (CreateLastErrorException());
    }

    /// <summary>
    /// Converts to a Win32 FILETIME, a count of 100-nanosecond ticks since fileTimeEpoch split into
    /// two 32-bit halves; times before the epoch are clamped to 0. E.g. 0x100000005 ticks give
    /// HighDateTime 1 and LowDateTime 5.
    /// </summary>
    private static NativeMethods.FileTime ToFileTime(DateTime time)
    {
        // Converting to UTC first matters because the epoch is UTC; a local time would otherwise
        // be off by the zone offset.
        long ticks = time.ToUniversalTime().Ticks - fileTimeEpoch.Ticks;
        
        if (ticks < 0)
        {
            ticks = 0;
        }
        
        return new NativeMethods.FileTime()
        {
            HighDateTime=(uint)(ticks >> 32),
            LowDateTime=(uint)(ticks & 0xFFFFFFFF)
        };
    }
    
    /// <summary>
    /// Must run directly after the failing native call, before anything else can overwrite the
    /// thread's last Win32 error.
    /// </summary>
    private static Exception CreateLastErrorException()
    {
        return ToException
	(
	((NativeError)Marshal.GetLastWin32Error()));
    }

    /// <summary>
    /// Inverse of ToFileTime: rejoins the halves, e.g. High 1 and Low 5 give 0x100000005 ticks, and
    /// adds them to the UTC epoch, so the result is a UTC DateTime.
    /// </summary>
    private static DateTime FromFileTime(NativeMethods.FileTime fileTime)
    {
        long ticks=fileTime.HighDateTime;
        
        ticks=(ticks << 32)+fileTime.LowDateTime;
        
        return fileTimeEpoch.AddTicks(ticks);
    }

    /// <summary>
    /// Treats both 0 and -1 as no handle, which covers the zeroed handle that ListDirectory and
    /// FindHandle.Dispose leave, as well as the -1 a failed Win32 open returns.
    /// </summary>
    private static bool IsInvalidHandle(IntPtr handle)
    {
        long value=handle.ToInt64();

        if (value != 0 && value != -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Turns a bare drive such as C: into C:\ so it names the drive's root rather than its current
    /// directory; other paths come back unchanged.
    /// </summary>
    private string AppendSeparatorToVolume(string path)
    {
        /* Does the parameter end with a volume separator character? */

        if (path[path.Length-1]!=pathFormat.VolumeSeparatorChar)
        {
            /* Return the parameter */
            return path;
        }    
        
        return path+pathFormat.DirectorySeparatorChar;
    }

    /// <summary>
    /// Maps the Read and Write flags to GENERIC_READ and GENERIC_WRITE. The mode is cast straight
    /// to the CreateFile creation disposition, so FileOpenMode values must equal those numbers.
    /// </summary>
    private WindowsFileSystem.FileHandle OpenFileHandle(string path, FileOpenMode mode, NativeFileAccess access)
    {
        uint desiredAccess = 0;
        
        if ((access & NativeFileAccess.Read) != 0)
        {
            desiredAccess |= GenericRead;
        }
        if ((access & NativeFileAccess.Write) != 0)
        {
            desiredAccess |= GenericWrite;
        }
        
        SafeFileHandle handle = NativeMethods.CreateFile(path, 
				     desiredAccess, 
				     FileShareRead, 
				     IntPtr.Zero, 
				     (uint)mode, 
				     FileAttributeNormal, 
				     IntPtr.Zero);
        
        if (handle.IsInvalid)
        {
            throw (CreateLastErrorException());
        }                

        return new WindowsFileSystem.FileHandle(handle, access);
    }
    
    /// <summary>
    /// Builds the exception for a native error code with no inner exception.
    /// </summary>
    private static Exception ToException(	NativeError error)
    {
        return CreateException(error, (Exception)null);
    }

    /// <summary>
    /// Creates one directory with default security; an existing directory or a missing parent makes
    /// the native call fail, and that failure is thrown.
    /// </summary>
    public override void CreateDirectory(string path)
    {
        if ((Object)path == null)
        {
            throw new ArgumentNullException("path");
        }

        path=NormalizePath(path);
        
        if (!NativeMethods.CreateDirectory(path, IntPtr.Zero))
        {
            throw CreateLastErrorException();
        }
    }

    public override PathFormat GetPathFormat()
    {
        return pathFormat;
    }
        
    /// <summary>
    /// Zero point of Win32 file times, used by ToFileTime and FromFileTime.
    /// </summary>
    private static readonly DateTime fileTimeEpoch = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Windows path rules: backslash as separator, slash as alternate, colon as volume separator,
    /// case-insensitive names, and the platform's invalid path characters.
    /// </summary>
    private static readonly PathFormat pathFormat = new PathFormat('\\', '/', ':', false, Path.GetInvalidPathChars());

    public override void DeleteFile(string path)
    {
        if ((Object)path == null)
        {
            throw new ArgumentNullException("path");
        }

        path=NormalizePath(path);
        
        if (!NativeMethods.DeleteFile(path))
        {
            // Reads the error directly instead of through CreateLastErrorException; the exception
            // built is the same.
            NativeError error = (NativeError)Marshal.GetLastWin32Error();
            
            throw ToException(error);
        }
    }

    /// <summary>
    /// Removes one directory; the native call removes only empty directories, and its failure is
    /// thrown.
    /// </summary>
    public override void RemoveDirectory(string path)
    {
        if ((Object)path == null)
        {
            throw new ArgumentNullException("path");
        }

        path=NormalizePath(path);
        
        if (!NativeMethods.RemoveDirectory(path))
        {
            throw CreateLastErrorException();
        }
    }

    /// <summary>
    /// Returns null when the item does not exist, a directory on its path is missing, or a sharing
    /// violation blocks the lookup; other lookup failures throw.
    /// </summary>
    public override ItemInfo GetItemInfo(string path)
    {
        if ((Object)path == null)
        {
            throw new ArgumentNullException("path");
        }
        
        path=NormalizePath(path);
        
        NativeMethods.FileAttributeData data;
        
        if (!NativeMethods.GetFileAttributesEx(path, NativeMethods.FileInfoLevel.Standard, out data))
        {
            int error = Marshal.GetLastWin32Error();

            switch (error)
            {
                case ErrorFileNotFound:
                case ErrorPathNotFound:
                case ErrorSharingViolation:
                break;
                
                default:
                
                throw CreateLastErrorException();
            }

            return (null);
        }
        
        // The name is the text after the last backslash, e.g. C:\dir\a.txt gives a.txt; with no
        // backslash the index is -1 and the whole path is used.
        int separatorIndex=path.LastIndexOf('\\');
        string name=path.Substring(separatorIndex + 1);
        
        return CreateItemInfo(ref data, name);
    }

    /// <summary>
    /// Builds a search spec such as C:\dir\*.txt; a null or empty pattern becomes *, which matches
    /// every entry.
    /// </summary>
    public override IItemEnumerator ListDirectory(string path, string pattern)
    {
        if ((Object)path == null)
        {
            throw new ArgumentNullException("path");
        }

        path=NormalizePath(path);
        
        if ((Object)pattern == null || pattern.Length == 0)
        {
            pattern = "*";
        }

        if (!path.EndsWith("\\"))
        {
            path += "\\";
        }
        
        path = path + pattern;
        
        WindowsFileSystem.FindHandle findHandle = new WindowsFileSystem.FindHandle();

        // FindFirstFile already fills FindData with the first match, and ReadNext returns that
        // match before it calls FindNextFile.
        findHandle.Handle=NativeMethods.FindFirstFile(path, 
			   ref findHandle.FindData);
        
        // Finding nothing is not an error: a zero handle makes the enumerator return null on its
        // first ReadNext.
        if (findHandle.Handle==NativeMethods.InvalidHandleValue)
        {
            int error = Marshal.GetLastWin32Error();

            switch(error)
            {
                /* ERROR_FILE_NOT_FOUND */
                case ErrorFileNotFound:
                /* ERROR_NO_MORE_FILES */
                case ErrorNoMoreFiles:

                findHandle.Handle = IntPtr.Zero;

                break;
                
                default:

                throw (ToException((NativeError)error));
            }
        }
        
        return (new WindowsFileSystem.DirectoryEnumerator(findHandle));
    }

    /// <summary>
    /// Checks mode and access before touching the path, then opens a native handle that the caller
    /// owns and must dispose.
    /// </summary>
    public override NativeFile OpenFile(string path, FileOpenMode mode, NativeFileAccess access)
    {
        if ((Object)path == null)
        {
            throw new ArgumentNullException("path");
        }

	    FileSystemBase.ValidateOpenArguments(mode, access);
        
        path=NormalizePath(path);
        
        return OpenFileHandle(path, mode, access);
    }

    public override void Move(string sourcePath, string targetPath)
    {
        CopyOrMove(true, sourcePath, targetPath);
    }

    /// <summary>
    /// Applies the changes flagged in info.ChangedFields: bit 8 is length, 16 creation time, 32
    /// last write time and 64 last access time. When none of these bits is set, no file is opened.
    /// </summary>
    public override void SetInfo(string path, ItemInfo info)
    {
        if ((Object)path == null)
        {
            throw new ArgumentNullException("path");
        }
        
        if (info == null)
        {
            throw new ArgumentNullException("info");
        }

        path=NormalizePath(path);
        
        if (((uint)info.ChangedFields&(8|16|32|64))==(uint)0)
        {
            return;
        }
        
        NativeMethods.FileAttributeData data;
        
        if (!NativeMethods.GetFileAttributesEx(path, NativeMethods.FileInfoLevel.Standard, out data))
        {
            throw CreateLastErrorException();
        }
        
        // Directories are left unchanged without an error.
        if ((data.FileAttributes & FileAttributeDirectory) != (uint)0)
        {
            return;
        }

        // The handle is opened for writing and disposed in finally, even if applying the info
        // throws.
        WindowsFileSystem.FileHandle file = OpenFileHandle(path, FileOpenMode.Open, NativeFileAccess.Write);
        
        try
        {
            file.SetInfo(info);
        }
        finally
        {
            file.Dispose(true);	
        }
    }

    /// <summary>
    /// Holds a Win32 find-search handle and the current FindData; Started tells ReadNext whether
    /// FindData still holds the unread first match from FindFirstFile.
    /// </summary>
    private class FindHandle
    {
        public IntPtr Handle;
            
        public NativeMethods.FindData FindData;
        
        public bool Started;
        
        /// <summary>
        /// Closes the search unless the handle is 0 or -1. An explicit Dispose also zeroes the
        /// handle, so a second Dispose or a later ReadNext sees no handle, and it stops the
        /// finalizer from closing again.
        /// </summary>
        private void Close(bool disposing)
        {
            if (!WindowsFileSystem.IsInvalidHandle(Handle))
            {
                // Ignore any result

                NativeMethods.FindClose(Handle);                
            }
            
            if(disposing)
            {
                Handle=IntPtr.Zero;
                
                System.GC.SuppressFinalize(this);
                
            }
        }
        
        public void Dispose()
        {
            Close(true);	
        }

        /// <summary>
        /// Finalizer closes a search that was never disposed.
        /// </summary>
        ~FindHandle()
        {
            Close(false);	
        }
    }

    /// <summary>
    /// Native file opened by OpenFileHandle; the SafeFileHandle is released on Dispose whatever the
    /// disposing flag.
    /// </summary>
    private class FileHandle : NativeFileBase
    {
        private readonly SafeFileHandle handle;

        public FileHandle(SafeFileHandle handle, NativeFileAccess access) : base(access)
        {
            this.handle=handle;
        }

        public override void Dispose(bool disposing)
        {
            handle.Dispose();
        }

        /// <summary>
        /// Returns the new pointer measured from the start of the file; origin is passed straight
        /// to SetFilePointerEx as its move method.
        /// </summary>
        public override long Seek(NativeSeekOrigin origin, long offset)
        {
            long position;
            
            if (!NativeMethods.SetFilePointerEx(handle, offset, out position, origin))
            {
                throw (WindowsFileSystem.CreateLastErrorException());
            }
            
            return position;
        }

        public override void SetInfo(ItemInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            
            // Bit 8 resizes the file to info.Length, keeping the file pointer where it was, or
            // moving it to the new end if it was beyond it.
            if (((uint)info.ChangedFields&8)!=(uint)0)
            {
                // Seeking by 0 from the current position reads the pointer without moving it.
                long currentPosition;
                if (!NativeMethods.SetFilePointerEx(handle, 
				(long)0, 
				out currentPosition, 
				NativeSeekOrigin.Current))
                {
                    throw WindowsFileSystem.CreateLastErrorException();
                }
                
                long length = info.Length;
                
                long newPosition;
                // SetEndOfFile cuts or extends the file at the pointer, so the pointer is first
                // moved to the new length unless it is already there.
                if(currentPosition!=length&&!NativeMethods.SetFilePointerEx(handle, 
				length, 
				out newPosition, 
				NativeSeekOrigin.Begin))
                {
                    throw WindowsFileSystem.CreateLastErrorException();
                }

                if(!NativeMethods.SetEndOfFile(handle))
                {
                    throw WindowsFileSystem.CreateLastErrorException();
                }

                // E.g. with the pointer at 10 and a length of 40, the pointer goes back to 10;
                // with the pointer at 100 and a length of 40, that position lies past the new end,
                // so the pointer goes to the end, 40.
                if(currentPosition!=length)
                {            
                    bool restored;
                    if(currentPosition<length)
                    {
                        restored = NativeMethods.SetFilePointerEx(handle, 
				    currentPosition, 
				    out newPosition, 
				    NativeSeekOrigin.Begin);
                    }
                    else
                    {
                        restored = NativeMethods.SetFilePointerEx(handle, 
				    (long)0, 
				    out newPosition, 
				    NativeSeekOrigin.End);
                    }

                    if (!restored)
                    {
                        throw WindowsFileSystem.CreateLastErrorException();
                    }                
                }            
            }

            // Each time is passed as a one-element array or null; SetFileTime leaves a time
            // unchanged when its pointer is null, so only flagged times change.
            NativeMethods.FileTime[] creationTime;

            if (((uint)info.ChangedFields&16)!=(uint)0)
            {
                creationTime=new[]
                {
                    WindowsFileSystem.ToFileTime(info.CreationTime)
                };
            }
            else
            {
                creationTime=null;
            }

            NativeMethods.FileTime[] lastAccessTime;

            if (((uint)info.ChangedFields&64)!=(uint)0)
            {
                lastAccessTime=new[]
                {
                    WindowsFileSystem.ToFileTime(info.LastAccessTime)
                };
            }
            else
            {
                lastAccessTime=null;
            }

            NativeMethods.FileTime[] lastWriteTime;

            if (((uint)info.ChangedFields&32)!=(uint)0)
            {
                lastWriteTime=new[]
                {
                    WindowsFileSystem.ToFileTime(info.LastWriteTime)
                };
            }
            else
            {
                lastWriteTime=null;
            }
            
            // Skips the native call when no time was flagged.
            if (creationTime!=null||lastAccessTime!=null||lastWriteTime!=null)
            {
                if (!NativeMethods.SetFileTime(handle, creationTime, lastAccessTime, lastWriteTime))
                {
                    throw WindowsFileSystem.CreateLastErrorException();
                }
            }
        }

        public SafeFileHandle Handle
        {
            get => handle;
        }
    }

    /// <summary>
    /// Returns directory entries one per ReadNext, and null once the search found nothing or has
    /// finished.
    /// </summary>
    private class DirectoryEnumerator : NativeResource, IItemEnumerator
    {
        private WindowsFileSystem.FindHandle findHandle;

        public DirectoryEnumerator(WindowsFileSystem.FindHandle findHandle)
        {
            this.findHandle=findHandle;
        }

        public void Dispose(bool disposing)
        {
            findHandle.Dispose();
        }

        public ItemInfo ReadNext()
        {
            // A zero or -1 handle means nothing matched or the search already ended and was
            // disposed.
            if (WindowsFileSystem.IsInvalidHandle(findHandle.Handle))
            {
                return (null);
            }

            while (true)
            {
                // The first call uses the match FindFirstFile stored; each later call fetches the
                // next one.
                if (findHandle.Started)
                {
                    if(!NativeMethods.FindNextFile(findHandle.Handle, ref findHandle.FindData))
                    {
                        int error=Marshal.GetLastWin32Error();
                        
                        // Only running out of entries ends the search quietly; any other
                        // FindNextFile failure throws.
                        if(error!=ErrorNoMoreFiles)
                        {
                            throw WindowsFileSystem.CreateLastErrorException();
                        }

                        // Closes the search as soon as it ends, so later ReadNext calls return
                        // null at once.
                        findHandle.Dispose();
                        
                        return (null);
                    }
                }    
                else
                {
                    findHandle.Started=true;
                }

                // Entries with the offline attribute are skipped, and the loop fetches the next
                // one.
                if ((findHandle.FindData.FileAttributes&FileAttributeOffline)==(uint)0)
                {
                    break;
                }
            }

            return WindowsFileSystem.CreateItemInfoFromFindData(ref findHandle.FindData, (ItemInfo)null);
        }
                    
        public void SetInfo(ItemInfo info)
        {
        }
    }
}

/// <summary>
/// Describes a path syntax: its separators, volume separator, case rule and invalid characters, all
/// set once by the constructor.
/// </summary>
internal class PathFormat
{
    private char altDirectorySeparatorChar;
    
    private bool caseSensitive;

    private char directorySeparatorChar;
    
    private readonly char[] invalidPathChars;
    
    private char volumeSeparatorChar;

    public PathFormat(char directorySeparator, char altDirectorySeparator, char volumeSeparator, bool caseSensitive, char[] invalidPathChars)
    {
        DirectorySeparatorChar = directorySeparator;
        AltDirectorySeparatorChar = altDirectorySeparator;
        VolumeSeparatorChar = volumeSeparator;
        CaseSensitive = caseSensitive;

        this.invalidPathChars = invalidPathChars;
    }

    /// <summary>
    /// A path counts as rooted when it starts with either separator, or contains the volume
    /// separator and that character is not itself a separator. E.g. \dir and C:file are rooted,
    /// while dir\x is not; null or empty gives false.
    /// </summary>
    public bool IsRooted(string path)
    {
        if ((Object)path == null)
        {
            return (false);
        }
        
        if (path.Length == 0)
        {
            return (false);
        }
        
        return path[0] == DirectorySeparatorChar
            || path[0] == AltDirectorySeparatorChar
            || (VolumeSeparatorChar != DirectorySeparatorChar
            && VolumeSeparatorChar != AltDirectorySeparatorChar
            && path.IndexOf(VolumeSeparatorChar) >= 0);
    }
    
    /// <summary>
    /// E.g. with the Windows settings a/b becomes a\b; when both separators are the same character,
    /// the path is returned as it is.
    /// </summary>
    public string NormalizeSeparators(string path)
    {
        if (AltDirectorySeparatorChar != DirectorySeparatorChar)
        {
            path = path.Replace(AltDirectorySeparatorChar, DirectorySeparatorChar);
        }
            
        return path;
    }

    /// <summary>
    /// Returns the array held by this instance rather than a copy; HasInvalidPathChars searches
    /// that same array.
    /// </summary>
    public char[] GetInvalidPathChars()
    {
        return invalidPathChars;
    }
    
    public bool HasInvalidPathChars(string path)
    {
        if (path == null)
        {
            throw (new ArgumentNullException("path"));
        }
        
        return path.IndexOfAny(invalidPathChars)>=0;
    }

    public char AltDirectorySeparatorChar
    {
        get => altDirectorySeparatorChar;

        private set => altDirectorySeparatorChar = value;
    }

    public bool CaseSensitive
    {
        get => caseSensitive;

        private set => caseSensitive = value;
    }
    
    public char DirectorySeparatorChar
    {
        get => directorySeparatorChar;

        private set => directorySeparatorChar = value;
    }
    
    public char VolumeSeparatorChar
    {
        get => volumeSeparatorChar;

        private set => volumeSeparatorChar = value;
    }
}
