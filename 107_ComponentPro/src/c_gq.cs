/*
 * Implements file system operations on top of native calls in c_p, and throws an exception built
 * from the last Win32 error whenever one of those calls reports failure. Every public operation
 * that takes a path null-checks it and normalizes it through c_226ea2a4 before making the native
 * call. A directory listing hands a FindSearch, which holds the native search handle, to a
 * FindEnumerator; the enumerator pulls one entry per call and closes the handle at the end.
 * Opening a file yields a FileHandleStream that owns its SafeFileHandle and applies length and
 * timestamp changes from a c_x. Timestamps convert to and from 100-nanosecond ticks counted from
 * 1601 UTC.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

internal partial class c_gq : c_dt
{
    /// <summary>
    /// Holds the native search handle, the entry most recently filled in by the native find calls,
    /// and whether the first entry has already been handed out.
    /// </summary>
    private class FindSearch
    {
        public c_p.c_d findData;
        public IntPtr handle;
        public bool started;
        /// <summary>
        /// Closes the handle only when it is neither 0 nor -1. On an explicit Close the handle is
        /// then zeroed, so a second Close does nothing, and the finalizer is suppressed; the
        /// finalizer path only closes the handle.
        /// </summary>
        private void Release(bool disposing)
        {
            if (!c_gq.IsInvalidHandle(this.handle)) {
                c_p.c_c789e394(this.handle);
            }
            if (disposing) {
                this.handle = IntPtr.Zero;
                GC.SuppressFinalize(this);
            }
        }
        public void Close()
        {
            this.Release(true);
        }
        ~FindSearch()
        {
            this.Release(false);
        }
    }
    private partial class FileHandleStream : c_gr
    {
        private readonly SafeFileHandle handle;
        public SafeFileHandle get_SeldaniaSafeFileHandle()
        {
            return this.handle;
        }
        public FileHandleStream(SafeFileHandle handle, c_u mode) : base(mode)
        {
            this.handle = handle;
        }
        /// <summary>
        /// The stream owns the handle: it is disposed whatever the disposing argument is.
        /// </summary>
        public override void c_cfa1c227(bool disposing)
        {
            this.handle.Dispose();
        }
        /// <summary>
        /// Moves the native file pointer by offset from origin and returns the resulting position.
        /// </summary>
        public override long c_8ae6c17e(c_be origin, long offset)
        {
            long result;
            if (!c_p.c_449cdc9(this.handle, offset, out result, origin)) {
                throw c_gq.CreateLastErrorException();
            }
            return result;
        }
        public override void c_2b653916(c_x info)
        {
            if (info == null) {
                throw new ArgumentNullException("info");
            }
            // Flag 8 requests a length change. The result of seeking 0 from origin c_be.b is kept
            // so the pointer can be put back afterwards. The pointer moves to the target length
            // only when the two differ, but c_4e8b308f is called either way.
            if (((int)info.get_Enum49_0() & 8) != 0) {
                long currentLength;
                if (!c_p.c_449cdc9(this.handle, 0L, out currentLength, c_be.b)) {
                    throw c_gq.CreateLastErrorException();
                }
                long targetLength = info.get_SeldaniaInt64();
                if (currentLength != targetLength) {
                    long position;
                    if (!c_p.c_449cdc9(this.handle, targetLength, out position, c_be.a)) {
                        throw c_gq.CreateLastErrorException();
                    }
                }
                if (!c_p.c_4e8b308f(this.handle)) {
                    throw c_gq.CreateLastErrorException();
                }
                // Puts the pointer back. When the saved value is below the target, the pointer
                // returns to that value; otherwise it seeks to 0 from origin c_be.c. Example:
                // saved 10 with target 100 restores 10, while saved 200 with target 100 takes the
                // c_be.c seek.
                if (currentLength != targetLength) {
                    bool restored = (currentLength < targetLength) ? c_p.c_449cdc9(this.handle, currentLength, out targetLength, c_be.a) : c_p.c_449cdc9(this.handle, 0L, out targetLength, c_be.c);
                    if (!restored) {
                        throw c_gq.CreateLastErrorException();
                    }
                }
            }
            // Flags 16, 64 and 32 select the creation, last-access and last-write times. A time
            // whose flag is clear is passed as null, and the native call is skipped when all three
            // are null.
            c_p.c_b[] creationTime = (((int)info.get_Enum49_0() & 16) != 0) ? new c_p.c_b[] {
                c_gq.ToFileTime(info.get_SeldaniaDateTime())
            } : null;
            c_p.c_b[] lastAccessTime = (((int)info.get_Enum49_0() & 64) != 0) ? new c_p.c_b[] {
                c_gq.ToFileTime(info.get_SeldaniaDateTime2())
            } : null;
            c_p.c_b[] lastWriteTime = (((int)info.get_Enum49_0() & 32) != 0) ? new c_p.c_b[] {
                c_gq.ToFileTime(info.get_SeldaniaDateTime1())
            } : null;
            if ((creationTime != null) || (lastAccessTime != null) || (lastWriteTime != null)) {
                if (!c_p.c_3743b174(this.handle, creationTime, lastAccessTime, lastWriteTime)) {
                    throw c_gq.CreateLastErrorException();
                }
            }
        }
    }
    private class FindEnumerator : c_dl, c_g
    {
        private FindSearch search;
        public FindEnumerator(FindSearch search)
        {
            this.search = search;
        }
        public void c_cfa1c227(bool disposing)
        {
            this.search.Close();
        }
        /// <summary>
        /// Returns the next entry, or null when the listing is done. The first call uses the entry
        /// already filled in by the initial find call and only sets started; later calls fetch the
        /// next entry. Entries with attribute bit 4096 set are skipped by the loop.
        /// </summary>
        public c_x c_bf850f7f()
        {
            if (c_gq.IsInvalidHandle(this.search.handle)) {
                return null;
            }
            do {
                if (this.search.started) {
                    if (!c_p.c_fca72178(this.search.handle, ref this.search.findData)) {
                        int lastWin32Error = Marshal.GetLastWin32Error();
                        // Error 18 is treated as the normal end of the listing. Closing zeroes the
                        // handle, so every later call returns null at the handle check.
                        if (lastWin32Error != 18) {
                            throw c_gq.CreateLastErrorException();
                        }
                        this.search.Close();
                        return null;
                    }
                } else {
                    this.search.started = true;
                }
            } while ((this.search.findData.a & 4096u) != 0u);
            return c_gq.c_b5bf2496(ref this.search.findData, null);
        }
        /// <summary>
        /// Has no effect for enumerators.
        /// </summary>
        public void c_2b653916(c_x info)
        {
        }
    }
    /// <summary>
    /// Base of native file times; both conversions count 100-nanosecond ticks from this UTC
    /// instant.
    /// </summary>
    private static readonly DateTime fileTimeEpoch = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Backslash is the separator, slash the alternate and colon the volume separator. Matching is
    /// case-insensitive, and the platform's invalid path characters apply. The format is returned
    /// by c_76c07223 and used by AppendSeparatorToVolume.
    /// </summary>
    private static readonly c_w pathFormat = new c_w('\\', '/', ':', false, Path.GetInvalidPathChars());
    public override void c_4a30b7(string sourcePath, string targetPath)
    {
        this.CopyOrMove(false, sourcePath, targetPath);
    }
    /// <summary>
    /// Shared by copy (c_4a30b7) and move (c_8cae5033). A copy requires the source to exist and not
    /// be a directory (attribute bit 16); a move skips this check. Both require that the target
    /// does not exist yet and that its parent is an existing directory.
    /// </summary>
    private void CopyOrMove(bool move, string sourcePath, string targetPath)
    {
        if (sourcePath == null) {
            throw new ArgumentNullException("sourcePath");
        }
        if (targetPath == null) {
            throw new ArgumentNullException("targetPath");
        }
        sourcePath = c_226ea2a4(sourcePath);
        targetPath = c_226ea2a4(targetPath);
        if (!move) {
            c_p.c_a sourceInfo;
            if (!c_p.c_67173b93(sourcePath, c_p.c_c.a, out sourceInfo)) {
                throw c_gq.CreateLastErrorException();
            }
            if ((sourceInfo.a & 16u) != 0u) {
                throw new NotSupportedException("COPY is not supported for directories.");
            }
        }
        c_p.c_a targetInfo;
        // A successful lookup means the target exists, which is rejected with c_s.q. Otherwise the
        // last error has to be read immediately. Only codes 2 and 3 let the operation continue;
        // any other code is thrown.
        if (c_p.c_67173b93(targetPath, c_p.c_c.a, out targetInfo)) {
            throw c_gq.CreateException(c_s.q);
        }
        switch (Marshal.GetLastWin32Error()) {
        case 2:
        case 3: {
            // The parent is the text before the last backslash. AppendSeparatorToVolume turns a
            // bare volume back into a root: target C:\a.txt gives C:, which becomes C:\.
            int separatorIndex = targetPath.LastIndexOf('\\');
            string directory = targetPath.Substring(0, separatorIndex);
            directory = this.AppendSeparatorToVolume(directory);
            if (!c_p.c_67173b93(directory, c_p.c_c.a, out targetInfo)) {
                throw c_gq.CreateLastErrorException();
            }
            // An existing parent that is not a directory is reported as c_s.b.
            if ((targetInfo.a & 16u) == 0u) {
                throw c_gq.CreateException(c_s.b);
            }
            if (move) {
                if (!c_p.c_f684fb54(sourcePath, targetPath, IntPtr.Zero, IntPtr.Zero, 0)) {
                    throw c_gq.CreateLastErrorException();
                }
            } else {
                if (!c_p.c_39c9fd11(sourcePath, targetPath, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0)) {
                    throw c_gq.CreateLastErrorException();
                }
            }
            return;
        }
        }
        throw c_gq.CreateLastErrorException();
    }
    /// <summary>
    /// Converts to UTC, counts ticks since 1601 and clamps earlier times to 0, then splits the
    /// 64-bit count into its high half b and low half a. Example: 4294967301 ticks (2^32 + 5) gives
    /// b = 1 and a = 5.
    /// </summary>
    private static c_p.c_b ToFileTime(DateTime time)
    {
        long ticks = time.ToUniversalTime().Ticks - c_gq.fileTimeEpoch.Ticks;
        if (ticks < 0L) {
            ticks = 0L;
        }
        return new c_p.c_b {
            b = (uint)(ticks >> 32),
            a = (uint)(ticks & 4294967295L)
        };
    }
    private static Exception CreateLastErrorException()
    {
        return c_gq.CreateException((c_s)Marshal.GetLastWin32Error());
    }
    /// <summary>
    /// Reverses ToFileTime by adding (b &lt;&lt; 32) + a ticks to the UTC epoch.
    /// </summary>
    private static DateTime FromFileTime(c_p.c_b fileTime)
    {
        long ticks = fileTime.b;
        ticks = (ticks << 32) + fileTime.a;
        return c_gq.fileTimeEpoch.AddTicks(ticks);
    }
    /// <summary>
    /// Both 0 and -1 count as invalid, which covers the zero that Close leaves behind as well as
    /// -1.
    /// </summary>
    private static bool IsInvalidHandle(IntPtr handle)
    {
        long value = handle.ToInt64();
        return value == 0L || value == -1L;
    }
    /// <summary>
    /// Appends the directory separator only when the path ends in the volume separator, so C:
    /// becomes C:\ and C:\dir stays as it is. The path must not be empty.
    /// </summary>
    private string AppendSeparatorToVolume(string path)
    {
        if (path[path.Length - 1] != c_gq.pathFormat.get_VolumeSeparatorChar()) {
            return path;
        }
        return path + c_gq.pathFormat.get_DirectorySeparatorChar();
    }
    /// <summary>
    /// Builds the access mask from the c_u.a and c_u.b flags (2147483648 and 1073741824). It passes
    /// share mode 1, casts creationMode directly to the native value and uses attributes 128. The
    /// returned stream owns the handle.
    /// </summary>
    private c_gq.FileHandleStream OpenFile(string path, c_v creationMode, c_u accessMode)
    {
        uint desiredAccess = 0u;
        if ((accessMode & c_u.a) != (c_u)0) {
            desiredAccess |= 2147483648u;
        }
        if ((accessMode & c_u.b) != (c_u)0) {
            desiredAccess |= 1073741824u;
        }
        SafeFileHandle fileHandle = c_p.c_cbc82d86(path, desiredAccess, 1u, IntPtr.Zero, (uint)creationMode, 128u, IntPtr.Zero);
        // An invalid SafeFileHandle signals failure, and the last error is read before anything
        // else can overwrite it.
        if (fileHandle.IsInvalid) {
            throw c_gq.CreateLastErrorException();
        }
        return new c_gq.FileHandleStream(fileHandle, accessMode);
    }
    /// <summary>
    /// Wraps the inherited c_c848a64 with no second argument; every error path in this class ends
    /// here.
    /// </summary>
    private static Exception CreateException(c_s error)
    {
        return c_c848a64(error, null);
    }
    /// <summary>
    /// Normalizes the path and passes it to the like-named native call with a zero pointer as the
    /// second argument, throwing on failure.
    /// </summary>
    public override void c_e390cd42(string path)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (!c_p.c_e390cd42(path, IntPtr.Zero)) {
            throw c_gq.CreateLastErrorException();
        }
    }
    public override c_w c_76c07223()
    {
        return c_gq.pathFormat;
    }
    /// <summary>
    /// Follows the same pattern with a single-argument native call; the error is read into a local
    /// first.
    /// </summary>
    public override void c_dfdb02a5(string path)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (!c_p.c_4d86655f(path)) {
            c_s error = (c_s)Marshal.GetLastWin32Error();
            throw c_gq.CreateException(error);
        }
    }
    public override void c_93b09c39(string path)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (!c_p.c_93b09c39(path)) {
            throw c_gq.CreateLastErrorException();
        }
    }
    /// <summary>
    /// Looks up the entry's attributes and converts them with c_44d6d634. Codes 2, 3 and 32 yield
    /// null instead of an exception. The name is the text after the last backslash, or the whole
    /// path when there is none; for example, C:\dir\a.txt gives a.txt.
    /// </summary>
    public override c_x c_2b64e712(string path)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        c_p.c_a info;
        if (!c_p.c_67173b93(path, c_p.c_c.a, out info)) {
            int error = Marshal.GetLastWin32Error();
            switch (error) {
            case 2:
                break;
            case 3:
                break;
            default:
                if (error != 32) {
                    throw c_gq.CreateLastErrorException();
                }
                break;
            }
            return null;
        }
        int separatorIndex = path.LastIndexOf('\\');
        string name = path.Substring(separatorIndex + 1);
        return c_44d6d634(ref info, name);
    }
    /// <summary>
    /// Builds the native search pattern. A null or empty pattern becomes *, and a backslash is
    /// inserted when it is missing, so C:\dir with *.txt becomes C:\dir\*.txt.
    /// </summary>
    public override c_dl c_d7597d3a(string path, string pattern)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (pattern == null || pattern.Length == 0) {
            pattern = "*";
        }
        if (!path.EndsWith("\\")) {
            path = path + '\\';
        }
        path += pattern;
        c_gq.FindSearch search = new c_gq.FindSearch();
        search.handle = c_p.c_110335b1(path, ref search.findData);
        // A failed first lookup with code 2 or 18 means there are no matches. The handle is set to
        // zero, so the enumerator returns null at once. Any other code throws.
        if (search.handle == c_p.a) {
            int error = Marshal.GetLastWin32Error();
            if (error != 2 && error != 18) {
                throw c_gq.CreateException((c_s)error);
            }
            search.handle = IntPtr.Zero;
        }
        return new c_gq.FindEnumerator(search);
    }
    /// <summary>
    /// Validates the combination of modes through c_dt.c_289387ec before the path is touched.
    /// </summary>
    public override c_dm c_e50b09fc(string path, c_v creationMode, c_u accessMode)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        c_dt.c_289387ec(creationMode, accessMode);
        path = c_226ea2a4(path);
        return this.OpenFile(path, creationMode, accessMode);
    }
    public override void c_8cae5033(string sourcePath, string targetPath)
    {
        this.CopyOrMove(true, sourcePath, targetPath);
    }
    /// <summary>
    /// Mask 120 covers flags 8, 16, 32 and 64, the length and three time flags that
    /// FileHandleStream.c_2b653916 acts on; with none of them set, nothing happens. Directories are
    /// skipped silently. The opened stream is always disposed in the finally block, even when
    /// applying the info throws.
    /// </summary>
    public override void c_2b653916(string path, c_x info)
    {
        if (path == null) {
            throw new ArgumentNullException("path");
        }
        if (info == null) {
            throw new ArgumentNullException("info");
        }
        path = c_226ea2a4(path);
        if (((int)info.get_Enum49_0() & 120) == 0) {
            return;
        }
        c_p.c_a fileInfo;
        if (!c_p.c_67173b93(path, c_p.c_c.a, out fileInfo)) {
            throw c_gq.CreateLastErrorException();
        }
        if ((fileInfo.a & 16u) != 0u) {
            return;
        }
        c_gq.FileHandleStream stream = this.OpenFile(path, c_v.c, c_u.b);
        try {
            stream.c_2b653916(info);
        } finally {
            stream.c_cfa1c227(true);
        }
    }
}
