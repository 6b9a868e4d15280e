using System;
using System.Diagnostics;
using System.Text;

namespace ComponentPro.Diagnostics {
    /// <summary>
    /// Manages the listeners that receive the activity log lines of the components
    /// (<see cref="ITraceSource.TraceListenerManager"/>); <see cref="Default"/> is the shared instance.
    /// </summary>
    public class XTrace {
        private static readonly XTrace defaultManager = new XTrace();
        private readonly XTraceListenerCollection listeners = new XTraceListenerCollection();

        /// <summary>
        /// Gets the shared manager that components use unless another one is set.
        /// </summary>
        public static XTrace Default {
            get { return defaultManager; }
        }

        /// <summary>
        /// Gets the listeners that receive the lines written to this manager.
        /// </summary>
        public XTraceListenerCollection Listeners {
            get { return listeners; }
        }

        /// <summary>
        /// Returns whether a line of the given level would reach a listener.
        /// </summary>
        public bool ShouldLog(TraceEventType level) {
            return level != TraceEventType.None && listeners.Count > 0;
        }

        /// <summary>
        /// Returns whether the given manager is set and would pass a line of the given level.
        /// </summary>
        public static bool ShouldLog(XTrace manager, TraceEventType level) {
            return manager != null && manager.ShouldLog(level);
        }

        /// <summary>
        /// Returns whether the shared manager has listeners.
        /// </summary>
        public static bool HasListeners() {
            return defaultManager.listeners.Count > 0;
        }

        public void WriteLine(object source, TraceEventType level, string category, string message) {
            Send(null, source, level, 0, message, category);
        }

        public void WriteLine(object source, TraceEventType level, string category, string format, params object[] args) {
            WriteLine(source, level, category, args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public void WriteLine(object source, TraceEventType level, string category, string message, byte[] data, int offset, int count) {
            WriteLine(source, level, category, FormatData(message, data, offset, count));
        }

        /// <summary>
        /// Sends one line to every listener of this manager: listeners that implement
        /// <see cref="ITraceListener"/> get the message, category and source as data; the others get
        /// the message under its category.
        /// </summary>
        private void Send(TraceEventCache eventCache, object source, TraceEventType level, int id, string message, string category) {
            if (!ShouldLog(level)) {
                return;
            }
            lock (listeners) {
                for (int i = 0; i < listeners.Count; i++) {
                    System.Diagnostics.TraceListener listener = listeners[i];
                    ITraceListener traceListener = listener as ITraceListener;
                    if (traceListener != null) {
                        traceListener.TraceData(eventCache ?? new TraceEventCache(), source == null ? null : source.ToString(), level, id, message, category, source);
                    } else {
                        listener.WriteLine(message, category);
                    }
                    listener.Flush();
                }
            }
        }

        /// <summary>
        /// Writes a line through the manager of the given component (its
        /// <see cref="ITraceSource.TraceListenerManager"/>); nothing is written when it has none.
        /// </summary>
        public static void WriteLine(ITraceSource source, TraceEventType level, string category, string message) {
            XTrace manager = source == null ? null : source.TraceListenerManager;
            if (manager != null) {
                manager.WriteLine(source.TraceSource ?? source, level, category, message);
            }
        }

        public static void WriteLine(ITraceSource source, TraceEventType level, string category, string format, params object[] args) {
            if (ShouldLog(source == null ? null : source.TraceListenerManager, level)) {
                WriteLine(source, level, category, args == null || args.Length == 0 ? format : string.Format(format, args));
            }
        }

        public static void WriteLine(ITraceSource source, TraceEventType level, string category, string message, byte[] data, int offset, int count) {
            if (ShouldLog(source == null ? null : source.TraceListenerManager, level)) {
                WriteLine(source, level, category, FormatData(message, data, offset, count));
            }
        }

        /// <summary>
        /// Writes a line for a source that names its event id; it goes through the source's manager
        /// when the source is an <see cref="ITraceSource"/>, else through <see cref="Default"/>.
        /// </summary>
        public static void WriteLine(TraceEventCache eventCache, object source, TraceEventType level, int id, string message, string category) {
            ITraceSource traceSource = source as ITraceSource;
            XTrace manager = traceSource == null ? defaultManager : traceSource.TraceListenerManager;
            if (manager != null) {
                manager.Send(eventCache, traceSource == null ? source : (traceSource.TraceSource ?? source), level, id, message, category);
            }
        }

        public static void WriteLine(TraceEventCache eventCache, object source, TraceEventType level, int id, string message, string category, byte[] data, int offset, int count) {
            WriteLine(eventCache, source, level, id, FormatData(message, data, offset, count), category);
        }

        public static void WriteLine(TraceEventCache eventCache, object source, TraceEventType level, string category, int id, string format, params object[] args) {
            WriteLine(eventCache, source, level, id, args == null || args.Length == 0 ? format : string.Format(format, args), category);
        }

        /// <summary>
        /// The message followed by the bytes as hexadecimal, 16 a line.
        /// </summary>
        private static string FormatData(string message, byte[] data, int offset, int count) {
            StringBuilder sb = new StringBuilder(message);
            if (data != null) {
                for (int i = 0; i < count; i++) {
                    sb.Append(i % 16 == 0 ? Environment.NewLine : " ");
                    sb.Append(data[offset + i].ToString("X2"));
                }
            }
            return sb.ToString();
        }
    }
}
