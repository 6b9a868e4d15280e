using System;
using System.Collections;
using System.Text;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>The IMAP response and list parsers, the search criteria text, folder names and UID sets.</summary>
    public class ImapParsingTests
    {
        static ImapResponse Response(string tagged, params string[] untagged)
        {
            return new ImapResponse(new ArrayList(untagged), tagged, ImapResponseKind.Tagged, new ArrayList { Encoding.ASCII.GetBytes("literal body") });
        }

        [Fact]
        public void ResponseLinesAndCodesAreParsed()
        {
            ImapResponse response = Response("OK [READ-WRITE] SELECT completed", "* 3 EXISTS", "* OK [UIDVALIDITY 1700] UIDs valid", "* FLAGS (\\Seen \\Deleted)");
            Assert.Equal(ImapResponseCode.Ok, response.Code);
            Assert.Equal("SELECT completed", response.Description);
            Assert.Equal("3", response.FindLine("EXISTS").Parameters);
            Assert.Equal("1700", response.FindLine("OK", "UIDVALIDITY").Parameters);
            Assert.Equal("(\\Seen \\Deleted)", response.FindLine("FLAGS").Parameters);
            Assert.Equal(ImapResponseCode.No, Response("NO [AUTHENTICATIONFAILED] Authentication failed.").Code);
            Assert.Equal(ImapResponseCode.Bad, Response("BAD Error in IMAP command").Code);
            Assert.Throws<ImapException>(() => Response("OK done", "x"));
        }

        [Fact]
        public void ListsWithNestingNilQuotesAndLiteralsAreParsed()
        {
            ImapResponse response = Response("OK");
            ImapList list = ImapList.Parse("1 (UID 7 FLAGS (\\Seen) ENVELOPE (NIL \"a \\\"quoted\\\" text\") BODY[] {0})", response, Encoding.ASCII);
            Assert.Equal(2, list.Count);
            ImapList items = (ImapList)list.GetItem(1);
            Assert.Equal("UID", items.GetString(0));
            Assert.Equal(7u, ImapUtil.GetUintValue(items.GetString(1), 0));
            Assert.Equal("\\Seen", ((ImapList)items.GetItem(3)).GetString(0));
            ImapList envelope = (ImapList)items.GetItem(5);
            Assert.Null(envelope.GetItem(0));
            Assert.Equal("a \"quoted\" text", envelope.GetString(1));
            Assert.Equal("literal body", items.GetString(7));
            Assert.Throws<ImapException>(() => ImapList.Parse("(unclosed", response, Encoding.ASCII));
            Assert.Throws<ImapException>(() => ImapList.Parse("stray)", response, Encoding.ASCII));
        }

        [Fact]
        public void SearchCriteriaText()
        {
            Assert.Equal("SUBJECT \"two words\"", ImapCriterion.SubjectHas("two words").ToString());
            Assert.Equal("FROM alice@example.com UNSEEN", ImapCriterion.And(ImapCriterion.From("alice@example.com"), ImapCriterion.NotSeen).ToString());
            Assert.StartsWith("OR (DELETED) (LARGER 99 ", ImapCriterion.Or(ImapCriterion.Deleted, ImapCriterion.Size(100, 200)).ToString());
            Assert.Equal("NOT (KEYWORD urgent)", ImapCriterion.Not(ImapCriterion.Keyword("urgent")).ToString());
            Assert.Equal("NOT DELETED", ImapCriterion.Not(ImapCriterion.Deleted).ToString());
            Assert.Equal("SENTON 14-Dec-2026", ImapCriterion.Sent(new DateTime(2026, 12, 14, 15, 30, 0)).ToString());
        }

        [Fact]
        public void FolderNamesFlagsAndUidSets()
        {
            Assert.Equal("Entw&APw-rfe &- Notizen", ImapUtil.EncodeFolderName("Entwürfe & Notizen"));
            Assert.Equal("Entwürfe & Notizen", ImapUtil.NormalizeFolderName("Entw&APw-rfe &- Notizen"));
            Assert.Equal(new uint[] { 4, 5, 6, 9 }, ImapUtil.ParseUidList("4:6,9"));
            Assert.Equal("(\\Seen \\Flagged $Label1)", ImapUtil.FormatFlags(ImapMessageFlags.Seen | ImapMessageFlags.Flagged, new[] { "$Label1" }).ToString());
            Assert.Equal("CRAM-MD5", ImapUtil.QuoteString("CRAM-MD5"));
            Assert.Equal("\"a \\\"b\\\"\"", ImapUtil.QuoteString("a \"b\""));
            Assert.Null(ImapUtil.QuoteString("line\r\nbreak"));
            Assert.Throws<ArgumentException>(() => ImapUtil.ValidateKeyword(new[] { "bad word" }));
        }
    }
}
