/*
 * Carries out disk operations through native calls in c_q: copying and moving files, reading one
 * item's details, listing a folder, opening a file, applying a new length and timestamps, and
 * three single-call path operations. Each public operation that takes a path rejects null and
 * passes the path through c_226ea2a4 before any native call. A failed call becomes a c_y by
 * reading the last Win32 error straight away and mapping it through CreateException. Listing is
 * split: c_d7597d3a stores the first matching record in a FindHandle, and FileEnumerator returns
 * that record before fetching more.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal partial class c_gq : c_dt
{
    public override void c_4a30b7(string sourcePath, string targetPath)
    {
        this.TransferFile(false, sourcePath, targetPath);
    }

    /// <summary>
    /// Shared by copy (move false) and move (move true). A copy first requires that the source can
    /// be looked up and lacks bit 16, which the message below ties to directories. The target must
    /// not exist: a successful lookup falls through to c_s.q, and any failure other than 2 or 3 is
    /// rethrown. Only after that is the parent checked and the native transfer run.
    /// </summary>
    private void TransferFile(bool move, string sourcePath, string targetPath)
    {
        if (sourcePath == null)
        {
            throw new ArgumentNullException("sourcePath");
        }
        if (targetPath == null)
        {
            throw new ArgumentNullException("targetPath");
        }
        sourcePath = c_226ea2a4(sourcePath);
        targetPath = c_226ea2a4(targetPath);
        if (!move)
        {
            c_q.c_a sourceData;
            if (!c_q.c_67173b93(sourcePath, c_q.c_c.a, out sourceData))
            {
                throw c_gq.LastWin32Exception();
            }
            if ((sourceData.a & 16U) != 0U)
            {
                throw new NotSupportedException("COPY is not supported for directories.");
            }
        }
        c_q.c_a targetData;
        if (!c_q.c_67173b93(targetPath, c_q.c_c.a, out targetData))
        {
            int lastWin32Error = Marshal.GetLastWin32Error();
            if (lastWin32Error != 3 && lastWin32Error != 2)
            {
                throw c_gq.LastWin32Exception();
            }
            // The parent is the text before the last backslash: C:\data\a.txt gives C:\data, while
            // C:\a.txt gives C:, which CompleteVolumeRoot turns into C:\. A parent lacking bit 16
            // gets c_s.b.
            int num = targetPath.LastIndexOf('\\');
            string text = targetPath.Substring(0, num);
            text = this.CompleteVolumeRoot(text);
            if (!c_q.c_67173b93(text, c_q.c_c.a, out targetData))
            {
                throw c_gq.LastWin32Exception();
            }
            if ((targetData.a & 16U) == 0U)
            {
                throw c_gq.CreateException(c_s.b);
            }
            if (move)
            {
                if (!c_q.c_f684fb54(sourcePath, targetPath, IntPtr.Zero, IntPtr.Zero, 0))
                {
                    throw c_gq.LastWin32Exception();
                }
            }
            else if (!c_q.c_39c9fd11(sourcePath, targetPath, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0))
            {
                throw c_gq.LastWin32Exception();
            }
            return;
        }
        throw c_gq.CreateException(c_s.q);
    }

    /// <summary>
    /// Turns a lookup record into a c_x with every field set. en, c and b become the creation,
    /// last-access and last-write times in that order. The size is eo shifted left 32 bits plus ep,
    /// so eo 1 and ep 5 give 4294967301.
    /// </summary>
    private static c_x ToFileInfo(ref c_q.c_a data, string name)
    {
        DateTime dateTime = c_gq.FromFileTime(data.en);
        DateTime dateTime2 = c_gq.FromFileTime(data.c);
        DateTime dateTime3 = c_gq.FromFileTime(data.b);
        long num = (long)data.eo;
        num = (num << 32) + (long)((ulong)data.ep);
        c_z itemType;
        // Bit 64 is tested before bit 16, so a record carrying both is typed c_z.c.
        if ((data.a & 64U) != 0U)
        {
            itemType = c_z.c;
        }
        else if ((data.a & 16U) != 0U)
        {
            itemType = c_z.b;
        }
        else
        {
            itemType = c_z.a;
        }
        // Only the bits in the 1575 mask reach c_do; every other attribute bit is dropped.
        c_do attributes = (c_do)(1575U & data.a);
        return new c_x(new c_z?(itemType), new c_do?(attributes), name, new long?(num), new DateTime?(dateTime), new DateTime?(dateTime2), new DateTime?(dateTime3));
    }

    /// <summary>
    /// Inverse of FromFileTime: the time is converted to UTC, the epoch ticks are subtracted, and
    /// the count is split into high half b and low half a. One second past the epoch is 10000000
    /// ticks, so b is 0 and a is 10000000.
    /// </summary>
    private static c_q.c_b ToFileTime(DateTime time)
    {
        DateTime dateTime = time.ToUniversalTime();
        long num = dateTime.Ticks - c_gq.fileTimeEpoch.Ticks;
        // Times before 1601 are clamped to 0, so they are written as the epoch itself instead of
        // wrapping in the unsigned halves.
        if (num < 0L)
        {
            num = 0L;
        }
        return new c_q.c_b
        {
            b = (uint)(num >> 32),
            a = (uint)(num & 0xFFFFFFFFL)
        };
    }

    private static Exception LastWin32Exception()
    {
        return c_gq.CreateException((c_s)Marshal.GetLastWin32Error());
    }

    /// <summary>
    /// b is the high 32 bits and a the low; the result keeps the epoch's UTC kind.
    /// </summary>
    private static DateTime FromFileTime(c_q.c_b fileTime)
    {
        long ticks = (long)fileTime.b;
        ticks = (ticks << 32) + (long)((ulong)fileTime.a);
        return c_gq.fileTimeEpoch.AddTicks(ticks);
    }

    /// <summary>
    /// Both 0 and -1 count as no handle; FindHandle uses 0 for a closed or empty listing, while
    /// OpenFile tests only -1.
    /// </summary>
    private static bool IsInvalidHandle(IntPtr handle)
    {
        long num = handle.ToInt64();
        return num == 0L || num == -1L;
    }

    /// <summary>
    /// Appends the directory separator only to a bare volume such as C:, giving C:\; C:\data comes
    /// back unchanged. The path must be non-empty, since its last character is read.
    /// </summary>
    private string CompleteVolumeRoot(string path)
    {
        if (path[path.Length - 1] != c_gq.pathFormat.get_VolumeSeparatorChar())
        {
            return path;
        }
        return path + c_gq.pathFormat.get_DirectorySeparatorChar();
    }

    /// <summary>
    /// c_u.a adds 2147483648 and c_u.b adds 1073741824 to the requested access, so both together
    /// give 3221225472. The returned c_b owns the handle.
    /// </summary>
    private c_gq.c_b OpenFile(string path, c_v creation, c_u access)
    {
        uint num = 0U;
        if ((access & c_u.a) != (c_u)0)
        {
            num |= 2147483648U;
        }
        if ((access & c_u.b) != (c_u)0)
        {
            num |= 1073741824U;
        }
        IntPtr intPtr = c_q.c_cbc82d86(path, num, 1U, IntPtr.Zero, (uint)creation, 128U, IntPtr.Zero);
        if (intPtr == new IntPtr(-1))
        {
            throw c_gq.LastWin32Exception();
        }
        return new c_gq.c_b(intPtr, access);
    }

    private static Exception CreateException(c_s error)
    {
        return c_gq.CreateException(error, null);
    }

    private static Exception CreateException(c_s error, Exception innerException)
    {
        c_ec kind;
        string message = c_d1f08149(error, out kind);
        return new c_y(kind, (int)error, message, innerException);
    }

    /// <summary>
    /// Same conversion as the other ToFileInfo, but for listing records: eq, er and es take the
    /// place of en, eo and ep. A null name is taken from the record's et field, which is how
    /// FileEnumerator names each entry.
    /// </summary>
    private static c_x ToFileInfo(ref c_q.c_d data, string name)
    {
        DateTime dateTime = c_gq.FromFileTime(data.eq);
        DateTime dateTime2 = c_gq.FromFileTime(data.c);
        DateTime dateTime3 = c_gq.FromFileTime(data.b);
        long num = (long)data.er;
        num = (num << 32) + (long)((ulong)data.es);
        c_z itemType;
        if ((data.a & 64U) != 0U)
        {
            itemType = c_z.c;
        }
        else if ((data.a & 16U) != 0U)
        {
            itemType = c_z.b;
        }
        else
        {
            itemType = c_z.a;
        }
        if (name == null)
        {
            name = data.et;
        }
        c_do attributes = (c_do)(1575U & data.a);
        return new c_x(new c_z?(itemType), new c_do?(attributes), name, new long?(num), new DateTime?(dateTime), new DateTime?(dateTime2), new DateTime?(dateTime3));
    }

    public override void c_e390cd42(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (!c_q.c_e390cd42(path, IntPtr.Zero))
        {
            throw c_gq.LastWin32Exception();
        }
    }

    public override c_w c_76c07223()
    {
        return c_gq.pathFormat;
    }

    public override void c_dfdb02a5(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (!c_q.c_4d86655f(path))
        {
            c_s error = (c_s)Marshal.GetLastWin32Error();
            throw c_gq.CreateException(error);
        }
    }

    public override void c_93b09c39(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (!c_q.c_93b09c39(path))
        {
            throw c_gq.LastWin32Exception();
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the lookup fails with 2, 3 or 32; other errors throw.
    /// The name is the text after the last backslash, so C:\data\a.txt yields a.txt, and a path
    /// with no backslash is used whole.
    /// </summary>
    public override c_x c_2b64e712(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        c_q.c_a data;
        if (!c_q.c_67173b93(path, c_q.c_c.a, out data))
        {
            int lastWin32Error = Marshal.GetLastWin32Error();
            int num = lastWin32Error;
            if (num == 2 || num == 3 || num == 32)
            {
                return null;
            }
            throw c_gq.LastWin32Exception();
        }
        int num2 = path.LastIndexOf('\\');
        string text = path.Substring(num2 + 1);
        return c_gq.ToFileInfo(ref data, text);
    }

    /// <summary>
    /// Builds the search string from folder and pattern: C:\data with *.txt becomes C:\data\*.txt,
    /// and a null or empty pattern means *. The first matching record lands in finder.Data here,
    /// not in the enumerator.
    /// </summary>
    public override c_dl c_d7597d3a(string path, string pattern)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        path = c_226ea2a4(path);
        if (pattern == null || pattern.Length == 0)
        {
            pattern = "*";
        }
        if (!path.EndsWith("\\"))
        {
            path += '\\';
        }
        path += pattern;
        c_gq.FindHandle finder = new c_gq.FindHandle();
        finder.Handle = c_q.c_110335b1(path, ref finder.Data);
        // Errors 2 and 18 give an empty listing by setting the handle to zero, which the
        // enumerator reads as nothing to return; any other error throws.
        if (finder.Handle == c_q.a)
        {
            int lastWin32Error = Marshal.GetLastWin32Error();
            switch (lastWin32Error)
            {
            case 2:
                break;
            default:
                if (lastWin32Error != 18)
                {
                    throw c_gq.CreateException((c_s)lastWin32Error);
                }
                break;
            }
            finder.Handle = IntPtr.Zero;
        }
        return new c_gq.FileEnumerator(finder);
    }

    public override c_dm c_e50b09fc(string path, c_v creation, c_u access)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        c_dt.c_289387ec(creation, access);
        path = c_226ea2a4(path);
        return this.OpenFile(path, creation, access);
    }

    public override void c_8cae5033(string sourcePath, string targetPath)
    {
        this.TransferFile(true, sourcePath, targetPath);
    }

    /// <summary>
    /// Mask 120 covers bits 8, 16, 32 and 64, the length and three timestamps that c_b applies;
    /// with none set, the file is never opened. Items with bit 16 are skipped silently. The handle
    /// opened with c_v.c and c_u.b is released in the finally block even when applying fails.
    /// </summary>
    public override void c_2b653916(string path, c_x info)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        if (info == null)
        {
            throw new ArgumentNullException("info");
        }
        path = c_226ea2a4(path);
        if (((int)info.get_Enum49_0() & 120) == 0)
        {
            return;
        }
        c_q.c_a data;
        if (!c_q.c_67173b93(path, c_q.c_c.a, out data))
        {
            throw c_gq.LastWin32Exception();
        }
        if ((data.a & 16U) != 0U)
        {
            return;
        }
        c_gq.c_b file = this.OpenFile(path, c_v.c, c_u.b);
        try
        {
            file.c_2b653916(info);
        }
        finally
        {
            file.c_cfa1c227(true);
        }
    }

    /// <summary>
    /// Zero point of the 64-bit times held in c_q.c_b; FromFileTime and ToFileTime both count ticks
    /// from it.
    /// </summary>
    private static readonly DateTime fileTimeEpoch = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private static readonly c_w pathFormat = new c_w('\\', '/', ':', false, Path.GetInvalidPathChars());

    private partial class c_b : c_gr
    {
        /// <summary>
        /// Hands the handle to the top-level global::c_b.c_d23a6690, not to this nested c_b,
        /// whether or not disposing is true.
        /// </summary>
        public override void c_cfa1c227(bool disposing)
        {
            global::c_b.c_d23a6690(this.handle);
        }

        public override long c_8ae6c17e(c_be origin, long offset)
        {
            long result;
            if (!c_q.c_449cdc9(this.handle, offset, out result, origin))
            {
                throw c_gq.LastWin32Exception();
            }
            return result;
        }

        /// <summary>
        /// Applies only the parts flagged in info. For length (bit 8) it reads the value returned
        /// for offset 0 from c_be.b and seeks to the new length from c_be.a when they differ. It
        /// then calls c_4e8b308f and repositions: back to the old value if that was below the new
        /// length, otherwise to offset 0 from c_be.c. Equal values skip both seeks but still call
        /// c_4e8b308f.
        /// </summary>
        public override void c_2b653916(c_x info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            if (((int)info.get_Enum49_0() & 8) != 0)
            {
                long num;
                if (!c_q.c_449cdc9(this.handle, 0L, out num, c_be.b))
                {
                    throw c_gq.LastWin32Exception();
                }
                long value = info.get_CproInt64();
                long position;
                if (num != value && !c_q.c_449cdc9(this.handle, value, out position, c_be.a))
                {
                    throw c_gq.LastWin32Exception();
                }
                if (!c_q.c_4e8b308f(this.handle))
                {
                    throw c_gq.LastWin32Exception();
                }
                if (num != value)
                {
                    bool flag2;
                    if (num < value)
                    {
                        flag2 = c_q.c_449cdc9(this.handle, num, out position, c_be.a);
                    }
                    else
                    {
                        flag2 = c_q.c_449cdc9(this.handle, 0L, out position, c_be.c);
                    }
                    if (!flag2)
                    {
                        throw c_gq.LastWin32Exception();
                    }
                }
            }
            c_q.c_b[] lpCreationTime;
            if (((int)info.get_Enum49_0() & 16) != 0)
            {
                lpCreationTime = new c_q.c_b[]
                {
                    c_gq.ToFileTime(info.get_CproDateTime())
                };
            }
            else
            {
                lpCreationTime = null;
            }
            c_q.c_b[] lpLastWriteTime;
            if (((int)info.get_Enum49_0() & 64) != 0)
            {
                lpLastWriteTime = new c_q.c_b[]
                {
                    c_gq.ToFileTime(info.get_CproDateTime2())
                };
            }
            else
            {
                lpLastWriteTime = null;
            }
            c_q.c_b[] lpLastAccessTime;
            if (((int)info.get_Enum49_0() & 32) != 0)
            {
                lpLastAccessTime = new c_q.c_b[]
                {
                    c_gq.ToFileTime(info.get_CproDateTime1())
                };
            }
            else
            {
                lpLastAccessTime = null;
            }
            // Each timestamp array exists only when its bit is set (16 creation, 64 last write, 32
            // last access); with none set, the native call is skipped. The call takes last write
            // before last access.
            if ((lpCreationTime != null || lpLastWriteTime != null || lpLastAccessTime != null) && !c_q.c_3743b174(this.handle, lpCreationTime, lpLastWriteTime, lpLastAccessTime))
            {
                throw c_gq.LastWin32Exception();
            }
        }

        public IntPtr get_CproSafeFileHandle()
        {
            return this.handle;
        }

        public c_b(IntPtr handle, c_u access) : base(access)
        {
            this.handle = handle;
        }

        private readonly IntPtr handle;
    }

    private class FileEnumerator : c_dl, c_h
    {
        public FileEnumerator(c_gq.FindHandle finder)
        {
            this.finder = finder;
        }

        public void c_cfa1c227(bool disposing)
        {
            this.finder.Close();
        }

        /// <summary>
        /// A zero or -1 handle returns null. The first call only sets Started and returns the
        /// record c_d7597d3a already fetched; later calls fetch the next one. Error 18 closes the
        /// finder and returns null, after which every call returns null at once. Records with bit
        /// 4096 set are skipped.
        /// </summary>
        public c_x c_bf850f7f()
        {
            if (c_gq.IsInvalidHandle(this.finder.Handle))
            {
                return null;
            }
            do
            {
                if (this.finder.Started)
                {
                    if (!c_q.c_fca72178(this.finder.Handle, ref this.finder.Data))
                    {
                        int lastWin32Error = Marshal.GetLastWin32Error();
                        if (lastWin32Error != 18)
                        {
                            throw c_gq.LastWin32Exception();
                        }
                        this.finder.Close();
                        return null;
                    }
                }
                else
                {
                    this.finder.Started = true;
                }
            }
            while ((this.finder.Data.a & 4096U) != 0U);
            return c_gq.ToFileInfo(ref this.finder.Data, null);
        }

        public void c_2b653916(c_x info)
        {
        }

        private c_gq.FindHandle finder;
    }

    private class FindHandle
    {
        /// <summary>
        /// Closes a valid handle through c_q.c_c789e394. Only explicit disposal zeroes the field
        /// and stops the finalizer, so a second Close finds no handle and does nothing.
        /// </summary>
        private void Release(bool disposing)
        {
            if (!c_gq.IsInvalidHandle(this.Handle))
            {
                c_q.c_c789e394(this.Handle);
            }
            if (disposing)
            {
                this.Handle = IntPtr.Zero;
                GC.SuppressFinalize(this);
            }
        }

        public void Close()
        {
            this.Release(true);
        }

        ~FindHandle()
        {
            this.Release(false);
        }

        /// <summary>
        /// A field rather than a property, because the native first and next calls take it by ref.
        /// </summary>
        public c_q.c_d Data;

        public IntPtr Handle;

        /// <summary>
        /// Stays false until the first record has been handed out, so that record is not skipped.
        /// </summary>
        public bool Started;
    }
}
