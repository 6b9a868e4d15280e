using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ComponentPro.Saml.Diagnostics
{
    /// <summary>
    ///     Represents a log writer which logs the messages into a file.
    /// </summary>
    public class FileLogWriter : LogWriterBase
    {
        /// <summary>
        /// One open file shared by every FileLogWriter whose path resolves to the same full path;
        /// it is reference counted and closed when the last user releases it.
        /// </summary>
        private class SharedContext
        {
            private readonly string _key;

            private readonly Stream _stream;

            private readonly TextWriter _writer;

            private int _refCount;

            public SharedContext(string key, string path, bool append)
            {
                _key = key;
                _refCount = 1;
                // FileShare.ReadWrite lets other processes read, and also write, the log while it
                // is open.
                _stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write,
                                         FileShare.ReadWrite);
                // A synchronized writer lets several FileLogWriter instances on different threads
                // write to the same file.
                _writer = TextWriter.Synchronized(new StreamWriter(_stream, new UTF8Encoding(false)));
            }

            public string Key
            {
                get { return _key; }
            }

            public int AddRef()
            {
                _refCount++;
                return _refCount;
            }

            public void Write(string message)
            {
                _writer.Write(message);
            }

            public void Flush()
            {
                _writer.Flush();
            }

            public int Release()
            {
                _refCount--;
                return _refCount;
            }

            public void Close()
            {
                // Once the stream is closed, CanWrite is false, so a second Close does nothing.
                if (_stream.CanWrite)
                    _writer.Close();
            }
        }

        private readonly string _path;

        private SharedContext _context;

        private static readonly Dictionary<string, WeakReference> Contexts = new Dictionary<string, WeakReference>();

        public FileLogWriter(string path) : this(path, LogLevel.Info, true)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FileLogWriter" /> class.
        /// </summary>
        /// <param name="path">File path of the log file.</param>
        /// <param name="level">Log level.</param>
        /// <param name="append">
        ///     Specifies if the messages are to be appended to the log file or a new file is to be created
        ///     each time.
        /// </param>
        public FileLogWriter(string path, LogLevel level, bool append)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (path.Length == 0)
                throw new ArgumentException("Path is empty.", "path");

            _path = path;
            Level = level;
            // The key is the full path, so "log.txt" and ".\log.txt" share one file and one
            // context.
            var key = System.IO.Path.GetFullPath(_path);
            lock (Contexts)
            {
                WeakReference reference;
                // An entry may still hold a WeakReference whose context has been collected; the
                // same reference is then reused for a new context.
                if (!Contexts.TryGetValue(key, out reference))
                {
                    reference = new WeakReference(null);
                    Contexts.Add(key, reference);
                }
                _context = reference.Target as SharedContext;
                if (_context == null)
                {
                    _context = new SharedContext(key, path, append);
                    reference.Target = _context;

                    // The "Log file opened" line is written only when logging is enabled, and it
                    // is flushed at once so it reaches the file immediately.
                    if (Level > LogLevel.None)
                        _context.Write(string.Format(CultureInfo.InvariantCulture,
                                                     "{0:yyyy-MM-dd HH:mm:ss.fff} Log file opened.\r\n", DateTime.Now));

                    _context.Flush();
                }
                else
                {
                    // The file is already open - we can't overwrite it but just write some additional data at the end.

                    _context.AddRef();
                }
            }
        }

        /// <summary>
        ///     Gets the path to the log file.
        /// </summary>
        /// <value>The file system path to the log file.</value>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        ///     Gets a value indicating whether the log is closed.
        /// </summary>
        /// <value>Closed log writer cannot be used for logging.</value>
        protected override bool IsClosed
        {
            get { return _context == null; }
        }

        /// <summary>
        ///     Cleans up all resources associated with this object.
        /// </summary>
        /// <param name="disposing">
        ///     Specifies if the object is being disposed of explicitly by calling <see cref="Dispose()" />
        ///     rather than than by the garbage collector due to not being referenced from the managed code.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Clearing _context under the lock makes a second Dispose, or the finalizer after
            // Dispose, do nothing.
            lock (Contexts)
            {
                var context = _context;
                if (context == null)
                    return;
                _context = null;

                // The file is closed and its entry removed only when the last writer sharing it
                // releases it.
                if (context.Release() == 0)
                {
                    Contexts.Remove(context.Key);
                    context.Close();
                }
            }
        }

        /// <summary>
        ///     Writes the current message to a custom location.
        /// </summary>
        /// <param name="message">The message to write.</param>
        protected override void WriteMessage(string message)
        {
            var context = _context;
            if (context == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            context.Write(message);
            // Each message is flushed right away so that readers of the shared file see it without
            // waiting.
            context.Flush();
        }

        /// <summary>
        ///     Releases unmanaged resources and performs other cleanup operations before the
        ///     <see cref="FileLogWriter" /> is reclaimed by garbage collection.
        /// </summary>
        ~FileLogWriter()
        {
            Dispose(false);
        }
    }
}
