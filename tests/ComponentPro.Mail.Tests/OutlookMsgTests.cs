using System;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>An Outlook .msg made with the MsgKit package, read through MailMessage.</summary>
    public class OutlookMsgTests
    {
        [Fact]
        public void MsgFileIsReadIntoTheMessage()
        {
            MemoryStream msg = new MemoryStream();
            using (MsgKit.Email email = new MsgKit.Email(new MsgKit.Sender("alice@example.com", "Alice"), "Outlook report", false, false, false))
            {
                email.Recipients.AddTo("bob@example.com", "Bob", MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MapiObjectType.MAPI_MAILUSER, MsgKit.Enums.RecipientRowDisplayType.MessagingUser);
                email.Recipients.AddCc("carol@example.com", "Carol", MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MapiObjectType.MAPI_MAILUSER, MsgKit.Enums.RecipientRowDisplayType.MessagingUser);
                email.BodyText = "Hello Bob, the figures are attached.";
                email.BodyHtml = "<html><body><p>Hello <b>Bob</b></p></body></html>";
                email.Attachments.Add(new MemoryStream(Encoding.ASCII.GetBytes("1,2,3")), "figures.csv", -1, false, null);
                email.Save(msg);
            }
            msg.Position = 0;
            MailMessage message = new MailMessage(msg);
            Assert.Equal("Outlook report", message.Subject);
            Assert.Equal("alice@example.com", message.From[0].Address);
            Assert.Equal("Alice", message.From[0].DisplayName);
            Assert.Equal(new[] { "bob@example.com" }, message.To.Select(a => a.Address));
            Assert.Equal(new[] { "carol@example.com" }, message.Cc.Select(a => a.Address));
            Assert.Equal("Hello Bob, the figures are attached.", message.BodyText);
            Assert.Contains("<p>Hello <b>Bob</b></p>", message.BodyHtml);
            Assert.Equal("figures.csv", message.Attachments[0].FileName);
            Assert.Equal("1,2,3", message.Attachments[0].ContentString);
        }
    
        const string EncapsulatedHtml = "{\\rtf1\\ansi\\ansicpg1252\\fromhtml1 \\deff0{\\fonttbl{\\f0\\fswiss Arial;}}" +
            "{\\*\\htmltag64 <p>}\\htmlrtf {\\b \\htmlrtf0 Gr\\'fc\\'dfe\\htmlrtf }\\htmlrtf0 {\\*\\htmltag84 </p>}\\par }";

        [Fact]
        public void HtmlEncapsulatedInRtfIsTakenOut()
        {
            Assert.Equal("<p>Grüße</p>\r\n", new MsgRtfBody(EncapsulatedHtml).GetHtml());
            Assert.Null(new MsgRtfBody("{\\rtf1\\ansi Plain {\\b RTF}\\par }").GetHtml());

            // An .msg whose only body is the compressed RTF gets its HTML view from it.
            MemoryStream msg = new MemoryStream();
            using (MsgKit.Email email = new MsgKit.Email(new MsgKit.Sender("alice@example.com", "Alice"), "rtf only", false, false, false))
            {
                email.Recipients.AddTo("bob@example.com", "Bob", MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MapiObjectType.MAPI_MAILUSER, MsgKit.Enums.RecipientRowDisplayType.MessagingUser);
                email.BodyRtf = EncapsulatedHtml;
                email.BodyRtfCompressed = true;
                email.Save(msg);
            }
            msg.Position = 0;
            Assert.Equal("<p>Grüße</p>", new MailMessage(msg).BodyHtml.Trim());
        }
    }
}
