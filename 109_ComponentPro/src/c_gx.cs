/*
 * Implements the c_dn operations on the local disk through System.IO. Each public method first
 * rejects null paths with ArgumentNullException. It then runs the disk call inside a try block and
 * throws whatever c_b823a73a returns for a caught exception. Lookups return an attribute object or
 * null, and opened files are wrapped in the nested handle c_b, which owns its FileStream until it
 * is disposed. The nested c_a hands out two given entries and then entries for a sequence of
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;

partial class c_gx : c_dn
{
    public override void c_4a30b7(string sourcePath, string targetPath)
    {
        if (sourcePath == null)
        {
            throw new ArgumentNullException("sourcePath");
        }
        if (targetPath == null)
        {
            throw new ArgumentNullException("targetPath");
        }
        try
        {
            if (Directory.Exists(sourcePath))
            {
                // Directories are refused before File.Copy is tried, and that
                // NotSupportedException goes through c_b823a73a like any other failure. File.Copy
                // is called without overwrite, so an existing target fails.
                throw new NotSupportedException("COPY is not supported for directories.");
            }
            global::System.IO.File.Copy(sourcePath, targetPath);
        }
        catch (Exception ex)
        {
            throw c_b823a73a(ex);
        }
    }
    internal static c_j c_1af7db8(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        // Tries c_c801e571 first and falls back to c_b3c8c469 only when that entry does not exist;
        // null means neither exists. The lookup is not inside a try block, so its exceptions are
        // not converted.
        FileSystemInfo info = c_c801e571(path);
        bool exists = info.Exists;
        if (!exists)
        {
            info = c_b3c8c469(path);
            exists = info.Exists;
            if (!exists)
            {
                return null;
            }
        }
        return c_1af7db8(info, null);
    }
    public override void c_e390cd42(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        try
        {
            Directory.CreateDirectory(path);
        }
        catch (Exception ex)
        {
            throw c_b823a73a(ex);
        }
    }
    public override c_i c_76c07223()
    {
        return new c_i(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar, false, Path.GetInvalidPathChars());
    }
    public override void c_dfdb02a5(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        try
        {
            Directory.Delete(path);
        }
        catch (Exception ex)
        {
            throw c_b823a73a(ex);
        }
    }
    public override c_j c_2b64e712(string path)
    {
        return c_1af7db8(path);
    }
    public override c_fy c_e50b09fc(string path, c_h mode, c_g access)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        // c_dn.c_289387ec receives the mode and access pair outside the try block, so whatever it
        // throws is not passed through c_b823a73a.
        c_dn.c_289387ec(mode, access);
        try
        {
            c_g fileAccess = access;
            // When masking access with c_g.c leaves c_g.a and the mode is c_h.a, c_h.b or c_h.e,
            // the stream is opened with c_g.c instead. The handle still keeps the caller's
            // original access.
            if ((access & c_g.c) == c_g.a)
            {
                if (mode == c_h.a || mode == c_h.b || mode == c_h.e)
                {
                    fileAccess = c_g.c;
                }
            }
            // Mode and access are cast straight to FileMode and FileAccess, so their numeric
            // values have to match those enums.
            FileStream stream = global::System.IO.File.Open(path, (FileMode)mode, (FileAccess)fileAccess);
            c_gx.c_b handle = new c_gx.c_b(stream, access);
            return handle;
        }
        catch (Exception ex)
        {
            throw c_b823a73a(ex);
        }
    }
    public override void c_8cae5033(string sourcePath, string targetPath)
    {
        if (sourcePath == null)
        {
            throw new ArgumentNullException("sourcePath");
        }
        if (targetPath == null)
        {
            throw new ArgumentNullException("targetPath");
        }
        try
        {
            Directory.Move(sourcePath, targetPath);
        }
        catch (Exception ex)
        {
            throw c_b823a73a(ex);
        }
    }
    /// <summary>
    /// Returns first and then second, each only once, and after that resolves each remaining name
    /// through c_1af7db8; null comes back once the names run out.
    /// </summary>
    private class c_a : global::c_b, c_fx
    {
        private IEnumerator<string> names;
        private bool hasName;
        private c_j first;
        private c_j second;
        public c_a(c_j first, c_j second, IEnumerable<string> names)
        {
            this.first = first;
            this.second = second;
            this.names = names.GetEnumerator();
            // The names enumerator is kept one step ahead: hasName says whether Current holds a
            // name that has not yet been returned.
            hasName = this.names.MoveNext();
        }
        /// <summary>
        /// Disposal releases the name enumerator, and later name reads throw
        /// ObjectDisposedException; first and second can still be returned after that.
        /// </summary>
        public void c_cfa1c227(bool disposing)
        {
            if (names != null)
            {
                names.Dispose();
                names = null;
            }
        }
        private string ReadNextName()
        {
            if (names == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            string name;
            if (hasName)
            {
                name = names.Current;
                hasName = names.MoveNext();
            }
            else
            {
                name = null;
            }
            return name;
        }
        public c_j c_bf850f7f()
        {
            c_j node = first;
            c_j result;
            if (node != null)
            {
                first = null;
                result = node;
            }
            else
            {
                node = second;
                if (node != null)
                {
                    second = null;
                    result = node;
                }
                else
                {
                    string text = null;
                    try
                    {
                        text = ReadNextName();
                    }
                    catch (Exception e)
                    {
                        // Errors from advancing the names, including the disposed case, go through
                        // c_b823a73a, but errors from c_1af7db8 itself do not.
                        throw c_gx.c_b823a73a(e);
                    }
                    if (text == null)
                    {
                        result = null;
                    }
                    else
                    {
                        result = c_gx.c_1af7db8(text);
                    }
                }
            }
            return result;
        }
        public void c_2b653916(c_j attributes)
        {
        }
    }
    private class c_b : c_gy
    {
        private FileStream stream;
        public c_b(FileStream stream, c_g access) : base(access)
        {
            this.stream = stream;
        }
        /// <summary>
        /// Flush(true) pushes buffered data through to the disk before closing. Nulling the field
        /// makes a second dispose do nothing and makes ThrowIfDisposed fire.
        /// </summary>
        public override void c_cfa1c227(bool disposing)
        {
            if (stream != null)
            {
                stream.Flush(true);
                stream.Close();
                stream = null;
            }
        }
        private void ThrowIfDisposed()
        {
            if (stream == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
        /// <summary>
        /// Maps the three c_q values to SeekOrigin; any other value throws
        /// InvalidOperationException naming it.
        /// </summary>
        private SeekOrigin ToSeekOrigin(c_q origin)
        {
            switch (origin)
            {
                case c_q.a:
                    return SeekOrigin.Begin;
                case c_q.b:
                    return SeekOrigin.Current;
                case c_q.c:
                    return SeekOrigin.End;
                default:
                    throw new InvalidOperationException(string.Format("Unknown FileSeekOrigin: {0}", origin));
            }
        }
        public override void c_2b653916(c_j attributes)
        {
            ThrowIfDisposed();
            try
            {
                // The stream length is set to CproInt64 only when bit value 8 is set in Enum49_0,
                // which truncates or extends the file. Other attribute bits are ignored here.
                if (((int)attributes.Enum49_0 & 8) != 0)
                {
                    stream.SetLength(attributes.CproInt64);
                }
            }
            catch (Exception ex)
            {
                throw c_gx.c_b823a73a(ex);
            }
        }
    }
}
