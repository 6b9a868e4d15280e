using System;
using System.IO;
using System.Text;

// The helpers of 024's TnefDecoder that no part holds, written in the product's names from its calls: the MAPI
// property ids it reads (their numbers are those of [MS-OXPROPS]), the charsets of TNEF text, the compressed RTF body
// (LZFu, [MS-OXRTFCP]), the RTF test whether a body was converted from plain text, and the embedded objects of
// attachments.
namespace ComponentPro.Net.Mail
{
    /// <summary>The MAPI property ids (the upper 16 bits of a property tag) TnefDecoder reads.</summary>
    internal enum PropertyId
    {
        Subject = 0x0037,
        ClientSubmitTime = 0x0039,
        TransportMessageHeaders = 0x007D,
        SenderName = 0x0C1A,
        SenderEmailAddress = 0x0C1F,
        DisplayBcc = 0x0E02,
        DisplayCc = 0x0E03,
        DisplayTo = 0x0E04,
        RtfCompressed = 0x1009,
        BodyHtml = 0x1013,
        AttachDataObject = 0x3701,
        AttachMethod = 0x3705,
        AttachLongFilename = 0x3707,
        AttachMimeTag = 0x370E,
        AttachContentId = 0x3712,
    }

    /// <summary>The charsets of TNEF text: by code page, by name ("eightbit": bytes as they are).</summary>
    internal static class CharsetMap
    {
        public static Encoding AsciiEncoding
        {
            get { return Encoding.ASCII; }
        }

        public static Encoding Latin1Encoding
        {
            get { return Encoding.GetEncoding(28591); }
        }

        public static Encoding GetEncoding(int codePage)
        {
            try
            {
                return Encoding.GetEncoding(codePage);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
            {
                return Latin1Encoding;
            }
        }

        public static Encoding GetEncoding(string name)
        {
            if (name == "eightbit")
                return Latin1Encoding;
            try
            {
                return Encoding.GetEncoding(name);
            }
            catch (ArgumentException)
            {
                return Latin1Encoding;
            }
        }
    }

    /// <summary>The compressed RTF body of a message (PR_RTF_COMPRESSED).</summary>
    internal static class CompressedRtf
    {
        private const int Compressed = 0x75465A4C;   // "LZFu"
        private const int Uncompressed = 0x414C454D; // "MELA"
        private const string Prefix = "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript " +
            "\\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par \\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx";

        /// <summary>The RTF text: a 16-byte header (sizes, type, CRC), then LZFu runs over a 4096-byte dictionary
        /// that starts with the standard prefix.</summary>
        public static byte[] Decode(BinaryReader reader)
        {
            int compressedSize = reader.ReadInt32();
            int rawSize = reader.ReadInt32();
            int type = reader.ReadInt32();
            reader.ReadInt32();
            byte[] data = reader.ReadBytes(Math.Max(0, compressedSize - 12));
            if (type == Uncompressed)
                return data;
            if (type != Compressed)
                throw new MailException("Unknown compressed RTF type.");
            byte[] dictionary = new byte[4096];
            Encoding.ASCII.GetBytes(Prefix, 0, Prefix.Length, dictionary, 0);
            int write = Prefix.Length;
            MemoryStream output = new MemoryStream(rawSize);
            int position = 0;
            while (position < data.Length)
            {
                int control = data[position++];
                for (int bit = 0; bit < 8 && position < data.Length; bit++)
                {
                    if ((control & (1 << bit)) == 0)
                    {
                        byte b = data[position++];
                        output.WriteByte(b);
                        dictionary[write] = b;
                        write = (write + 1) & 4095;
                        continue;
                    }
                    if (position + 1 >= data.Length)
                        return output.ToArray();
                    int reference = (data[position] << 8) | data[position + 1];
                    position += 2;
                    int offset = reference >> 4;
                    int length = (reference & 15) + 2;
                    if (offset == write)
                        return output.ToArray();
                    for (int i = 0; i < length; i++)
                    {
                        byte b = dictionary[(offset + i) & 4095];
                        output.WriteByte(b);
                        dictionary[write] = b;
                        write = (write + 1) & 4095;
                    }
                }
            }
            return output.ToArray();
        }
    }

    /// <summary>An RTF body, as far as TnefDecoder asks: whether it was made from a plain text message (\fromtext).</summary>
    internal class RtfDocument
    {
        private readonly string text;

        public RtfDocument(string text)
        {
            this.text = text;
        }

        public bool IsRfc822Text
        {
            get { return text.IndexOf("\\fromtext", StringComparison.Ordinal) >= 0; }
        }
    }

    /// <summary>The data object of an attachment (PR_ATTACH_DATA_OBJ): an OLE compound file is an embedded message
    /// or object, which is not read here; other data is the attachment's content.</summary>
    internal static class EmbeddedObject
    {
        private static readonly byte[] CompoundSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        public static MemoryStream Decode(byte[] data, out bool isMessage)
        {
            isMessage = false;
            int start = data.Length >= 16 ? 16 : 0;   // an IID precedes the object
            for (int i = 0; i < CompoundSignature.Length; i++)
            {
                if (data.Length < start + CompoundSignature.Length || data[start + i] != CompoundSignature[i])
                    return new MemoryStream(data, false);
            }
            return null;
        }
    }
}
