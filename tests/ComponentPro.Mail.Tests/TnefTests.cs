using System;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>A winmail.dat (TNEF, [MS-OXTNEF]) built by the format's rules, read through MailMessage.</summary>
    public class TnefTests
    {
        static void Attribute(BinaryWriter writer, int level, int id, byte[] data)
        {
            writer.Write((byte)level);
            writer.Write(id);
            writer.Write(data.Length);
            writer.Write(data);
            int sum = 0;
            foreach (byte b in data)
                sum += b;
            writer.Write((ushort)sum);
        }

        /// <summary>One MAPI property of a variable-size type: type, id, value count, length, the bytes padded to 4.</summary>
        static void Property(BinaryWriter writer, int type, int id, byte[] value)
        {
            writer.Write((short)type);
            writer.Write((ushort)id);
            writer.Write(1);
            writer.Write(value.Length);
            writer.Write(value);
            for (int i = value.Length; (i & 3) != 0; i++)
                writer.Write((byte)0);
        }

        static byte[] Winmail(byte[] rtfBody = null, string unicodeHtml = null)
        {
            MemoryStream props = new MemoryStream();
            BinaryWriter p = new BinaryWriter(props);
            p.Write(2);
            Property(p, 30, 0x0037, Encoding.ASCII.GetBytes("Quarterly report\0"));
            if (unicodeHtml != null)
                Property(p, 31, 0x1013, Encoding.Unicode.GetBytes(unicodeHtml + "\0"));
            else if (rtfBody == null)
                Property(p, 258, 0x1013, Encoding.ASCII.GetBytes("<p>See the <b>report</b>.</p>"));
            else
                Property(p, 258, 0x1009, rtfBody);

            MemoryStream tnef = new MemoryStream();
            BinaryWriter w = new BinaryWriter(tnef);
            w.Write(0x223E9F78);
            w.Write((short)0x0001);
            Attribute(w, 1, 0x00089006, new byte[] { 0, 0, 1, 0 });
            Attribute(w, 1, 0x00069003, props.ToArray());
            Attribute(w, 2, 0x00069002, new byte[14]);
            Attribute(w, 2, 0x00018010, Encoding.ASCII.GetBytes("report.txt\0"));
            Attribute(w, 2, 0x0006800F, Encoding.ASCII.GetBytes("figures: 1 2 3"));
            return tnef.ToArray();
        }

        static MailMessage LoadWinmail(byte[] winmail, MimeOptions options = 0)
        {
            string eml = "From: a@example.com\r\nSubject: fallback\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b\"\r\n\r\n" +
                "--b\r\nContent-Type: application/ms-tnef; name=\"winmail.dat\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" +
                Convert.ToBase64String(winmail, Base64FormattingOptions.InsertLineBreaks) + "\r\n--b--\r\n";
            MailMessage message = new MailMessage();
            message.Options = options;
            message.Load(Encoding.ASCII.GetBytes(eml));
            return message;
        }

        [Fact]
        public void RtfBodyWithEncapsulatedHtmlBecomesTheHtmlView()
        {
            // An uncompressed ("MELA") RTF body that encapsulates HTML ([MS-OXRTFEX]).
            byte[] rtf = Encoding.ASCII.GetBytes("{\\rtf1\\ansi\\fromhtml1 {\\*\\htmltag64 <p>}\\htmlrtf {\\b \\htmlrtf0 report\\htmlrtf }\\htmlrtf0 {\\*\\htmltag84 </p>}}");
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write(rtf.Length + 12);
            writer.Write(rtf.Length);
            writer.Write(0x414C454D);
            writer.Write(0);
            writer.Write(rtf);
            MailMessage message = LoadWinmail(Winmail(body.ToArray()));
            Assert.Equal("<p>report</p>", message.BodyHtml);
            Assert.Equal("report.txt", message.Attachments[0].FileName);
        }

        [Fact]
        public void UnicodeHtmlBodyAndAStrayByteAfterTheAttributes()
        {
            Assert.Equal("<p>Grüße</p>", LoadWinmail(Winmail(unicodeHtml: "<p>Grüße</p>")).BodyHtml);
            // With invalid MIME ignored, a stray byte after the attributes ends the stream: the attachment stays.
            byte[] winmail = Winmail();
            Array.Resize(ref winmail, winmail.Length + 1);
            winmail[winmail.Length - 1] = 7;
            Assert.Equal("report.txt", LoadWinmail(winmail, MimeOptions.IgnoreInvalidMime).Attachments[0].FileName);
        }

        [Fact]
        public void WinmailDatIsExpandedIntoBodyAndAttachments()
        {
            string eml = "From: a@example.com\r\nSubject: fallback\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b\"\r\n\r\n" +
                "--b\r\nContent-Type: application/ms-tnef; name=\"winmail.dat\"\r\nContent-Transfer-Encoding: base64\r\n" +
                "Content-Disposition: attachment; filename=\"winmail.dat\"\r\n\r\n" + Convert.ToBase64String(Winmail(), Base64FormattingOptions.InsertLineBreaks) + "\r\n--b--\r\n";
            MailMessage message = new MailMessage();
            message.Load(Encoding.ASCII.GetBytes(eml));
            // The message keeps its MIME headers; the TNEF properties give the body and the attachments.
            Assert.Equal("fallback", message.Subject);
            Assert.Equal("<p>See the <b>report</b>.</p>", message.BodyHtml);
            Assert.Single(message.Attachments);
            Assert.Equal("report.txt", message.Attachments[0].FileName);
            Assert.Equal("figures: 1 2 3", message.Attachments[0].ContentString);
        }
    
        [Fact]
        public void CompressedRtfIsDecoded()
        {
            // [MS-OXRTFCP]: a control byte (least significant bit first) over a reference into the dictionary's
            // prefix ("{\rtf1\ansi", offset 0, length 11), four literals, and the end reference (offset = write position).
            byte[] runs = { 0x21, 0x00, 0x09, 0x20, 0x68, 0x69, 0x7D, 0x0D, 0xE0 };
            MemoryStream data = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(data);
            writer.Write(runs.Length + 12);
            writer.Write(15);
            writer.Write(0x75465A4C);
            writer.Write(0);
            writer.Write(runs);
            data.Position = 0;
            Assert.Equal("{\\rtf1\\ansi hi}", Encoding.ASCII.GetString(CompressedRtf.Decode(new BinaryReader(data))));
        }
    }
}
