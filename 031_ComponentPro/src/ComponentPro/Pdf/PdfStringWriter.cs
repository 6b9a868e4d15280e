using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Writer = PdfSharp.Pdf;

// What 031's PDF string (c_T6L) needs to be read from and written into a document held by PDFsharp, written from its
// callers: the writer it writes itself with (c_HBT), the writable interface (c_FBT), and the encryption hook it
// asks (PdfDocumentBase.Security, c_B6O, c_T8O). The string writes its own bytes (escaped literal or hex) as a
// PDFsharp literal; in an encrypted document the text is handed to PDFsharp as its string, which PDFsharp encrypts
// when it saves, so no algorithm of this unit encrypts.
namespace ComponentPro.Pdf
{
    /// <summary>An object that writes itself.</summary>
    internal interface c_FBT
    {
        bool c_R8O { get; }

        void c_FHA(c_HBT writer);
    }

    /// <summary>The bytes an object writes for a document.</summary>
    internal class c_HBT
    {
        private readonly MemoryStream m_output = new MemoryStream();

        internal c_HBT(PdfDocumentBase document)
        {
            c_WTN = document;
        }

        /// <summary>The document written; its security encrypts what is written.</summary>
        internal PdfDocumentBase c_WTN { get; private set; }

        internal void c_CHA(byte[] data) { m_output.Write(data, 0, data.Length); }

        /// <summary>What was written, one character a byte.</summary>
        internal string Text { get { return c_T6L.c_LCQ(m_output.ToArray()); } }
    }

    /// <summary>A document whose objects are written with its security.</summary>
    public abstract class PdfDocumentBase
    {
        private readonly c_T8O m_writing = new c_T8O();

        internal Security.PdfDocumentSecurity Security { get; set; }

        /// <summary>The state of the write: the number of the object being written.</summary>
        internal c_T8O c_T8O { get { return m_writing; } }
    }

    internal class c_T8O
    {
        internal long c_LVN;
    }

    /// <summary>An encryption algorithm: encrypts or decrypts the data of an object.</summary>
    internal abstract class c_B6O
    {
        internal abstract byte[] c_MBT(long objectNumber, byte[] data, bool encrypt);
    }

    internal partial class c_T6L
    {
        /// <summary>The literals strings wrote, so a string written is read back as itself.</summary>
        private static readonly ConditionalWeakTable<Writer.PdfItem, c_T6L> s_written = new ConditionalWeakTable<Writer.PdfItem, c_T6L>();

        /// <summary>The string of a PDFsharp string read from a file (or of a literal a string wrote), else null.</summary>
        internal static c_T6L c_Read(Writer.PdfItem item)
        {
            c_T6L result;
            if (s_written.TryGetValue(item, out result)) { return result; }
            Writer.PdfString text = item as Writer.PdfString;
            if (text == null) { return null; }
            bool wide = false;
            foreach (char c in text.Value) { wide |= c > 255; }
            // A leading byte-order mark makes the string encode itself as UTF-16 again.
            result = new c_T6L(wide ? "\uFEFF" + text.Value : text.Value);
            result.Item = item;
            return result;
        }

        internal override Writer.PdfItem c_ItemFor(Writer.PdfDocument owner)
        {
            if (owner != null && owner.SecuritySettings.IsEncrypted)
            {
                return new Writer.PdfString(c_OMA, c_ACG(c_OMA) ? Writer.PdfStringEncoding.Unicode : Writer.PdfStringEncoding.PDFDocEncoding);
            }
            c_HBT writer = new c_HBT(null);
            c_FHA(writer);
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
        internal c_B6O c_Y7O { get; set; }

        internal bool c_EMJ { get { return c_Y7O != null; } }
    }
}
