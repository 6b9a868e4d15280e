using System;
using System.Diagnostics;
using System.IO;

namespace ComponentPro.Diagnostics {
    /// <summary>
    /// Writes the lines of <see cref="XTrace"/> to a text file, a stream or a writer, one line each:
    /// time, level, category, source and message.
    /// </summary>
    public class UltimateTextWriterTraceListener : TextWriterTraceListener, ITraceListener {
        public UltimateTextWriterTraceListener(string fileName) : base(fileName) {
        }

        public UltimateTextWriterTraceListener(Stream stream) : base(stream) {
        }

        public UltimateTextWriterTraceListener(TextWriter writer) : base(writer) {
        }

        /// <summary>
        /// Data holds the message, the category and the source, as <see cref="XTrace"/> sends them.
        /// </summary>
        public void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data) {
            string message = data != null && data.Length > 0 ? Convert.ToString(data[0]) : null;
            string category = data != null && data.Length > 1 ? Convert.ToString(data[1]) : null;
            WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} [{3}] {4}", DateTime.Now, eventType, category, source, message));
        }
    }
}
