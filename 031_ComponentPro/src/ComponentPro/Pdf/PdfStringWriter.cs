using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Writer = PdfSharp.Pdf;

// What 031's PDF string (PdfStringObject) needs to be read from and written into a document held by PDFsharp, written from its
// callers: the writer it writes itself with (PdfObjectWriter), the writable interface (IPdfWritable), and the encryption hook it
// asks (PdfDocumentBase.Security, PdfEncryptionAlgorithm, PdfWriteState). The string writes its own bytes (escaped literal or hex) as a
// PDFsharp literal; in an encrypted document the text is handed to PDFsharp as its string, which PDFsharp encrypts
// when it saves, so no algorithm of this unit encrypts.
namespace ComponentPro.Pdf
{
    /// <summary>An object that writes itself.</summary>
    internal interface IPdfWritable
    {
        bool c_R8O { get; }

        void Write(PdfObjectWriter writer);
    }

    /// <summary>The bytes an object writes for a document.</summary>
    internal class PdfObjectWriter
    {
        private readonly MemoryStream m_output = new MemoryStream();

        internal PdfObjectWriter(PdfDocumentBase document)
        {
            Document = document;
        }

        /// <summary>The document written; its security encrypts what is written.</summary>
        internal PdfDocumentBase Document { get; private set; }

        internal void Write(byte[] data) { m_output.Write(data, 0, data.Length); }

        /// <summary>What was written, one character a byte.</summary>
        internal string Text { get { return PdfStringObject.FromRawBytes(m_output.ToArray()); } }
    }

    /// <summary>A document whose objects are written with its security.</summary>
    public abstract class PdfDocumentBase
    {
        private readonly PdfWriteState m_writing = new PdfWriteState();

        internal Security.PdfDocumentSecurity Security { get; set; }

        /// <summary>The state of the write: the number of the object being written.</summary>
        internal PdfWriteState PdfWriteState { get { return m_writing; } }
    }

    internal class PdfWriteState
    {
        internal long ObjectNumber;
    }

    /// <summary>An encryption algorithm: encrypts or decrypts the data of an object.</summary>
    internal abstract class PdfEncryptionAlgorithm
    {
        internal abstract byte[] Crypt(long objectNumber, byte[] data, bool encrypt);
    }

    internal partial class PdfStringObject
    {
        /// <summary>The literals strings wrote, so a string written is read back as itself.</summary>
        private static readonly ConditionalWeakTable<Writer.PdfItem, PdfStringObject> s_written = new ConditionalWeakTable<Writer.PdfItem, PdfStringObject>();

        /// <summary>The string of a PDFsharp string read from a file (or of a literal a string wrote), else null.</summary>
        internal static PdfStringObject Read(Writer.PdfItem item)
        {
            PdfStringObject result;
            if (s_written.TryGetValue(item, out result)) { return result; }
            Writer.PdfString text = item as Writer.PdfString;
            if (text == null) { return null; }
            bool wide = false;
            foreach (char c in text.Value) { wide |= c > 255; }
            // A leading byte-order mark makes the string encode itself as UTF-16 again.
            result = new PdfStringObject(wide ? "\uFEFF" + text.Value : text.Value);
            result.Item = item;
            return result;
        }

        internal override Writer.PdfItem ItemFor(Writer.PdfDocument owner)
        {
            if (owner != null && owner.SecuritySettings.IsEncrypted)
            {
                return new Writer.PdfString(Value, NeedsUnicode(Value) ? Writer.PdfStringEncoding.Unicode : Writer.PdfStringEncoding.PDFDocEncoding);
            }
            PdfObjectWriter writer = new PdfObjectWriter(null);
            Write(writer);
            Writer.PdfLiteral literal = new Writer.PdfLiteral(writer.Text);
            s_written.Add(literal, this);
            return literal;
        }
    }
}

namespace ComponentPro.Pdf.Security
{
    /// <summary>The security of a document: encryption is on when it has an algorithm.</summary>
    internal class PdfDocumentSecurity
    {
        internal PdfEncryptionAlgorithm Algorithm { get; set; }

        internal bool IsEncrypted { get { return Algorithm != null; } }
    }
}
