/*
 * Checks how ImapFilterCriteria turns Orchestrator filters into a MailKit search query, and how
 * ActivityResponse.Outputs maps a MIME message onto published output values. Search builds
 * criteria for a single filter on INBOX and returns both the rendered query and whether results
 * still need narrowing after the server search. Render flattens the query tree into text, so whole
 * trees can be compared as strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evmeto.IntegrationPack.Email.Service;
using MailKit;
using MailKit.Search;
using Microsoft.SystemCenter.Orchestrator.Integration;
using MimeKit;
using Xunit;

namespace Evmeto.IntegrationPack.Email.Tests
{
    public class MappingTests
    {
        static string Search(string name, Relation relation, string value, out bool postFilter)
        {
            var criteria = new ImapFilterCriteria("INBOX", new[] { new FilterCriteria(name, relation, value) }, null);
            postFilter = criteria.PostFilterRequired;
            return Render(criteria);
        }

        /// <summary>The query tree as text: its terms with their operands.</summary>
        static string Render(SearchQuery query)
        {
            switch (query)
            {
                // Binary nodes are parenthesised so nesting stays visible, e.g. Equal 100 renders
                // as "((All And SmallerThan 101) And LargerThan 99)".
                case BinarySearchQuery b: return "(" + Render(b.Left) + " " + b.Term + " " + Render(b.Right) + ")";
                case UnarySearchQuery u: return u.Term + " " + Render(u.Operand);
                case NumericSearchQuery n: return n.Term + " " + n.Value;
                case TextSearchQuery t: return t.Term + " " + t.Text;
                // Each UID renders as validity_id, the form the Unique ID input uses, so "7_42" is
                // validity 7 and id 42.
                case UidSearchQuery id: return "Uid " + string.Join(",", id.Uids.Select(x => x.Validity + "_" + x.Id));
                // Operand-less queries such as All, NotSeen or NotDeleted render by their term
                // alone.
                default: return query.Term.ToString();
            }
        }

        /// <summary>
        /// Server size bounds are strict, so inclusive relations shift by one: at least 100 becomes
        /// LargerThan 99, at most 100 becomes SmallerThan 101, and NotEqual 100 becomes SmallerThan
        /// 100 Or LargerThan 100. Every query starts from All joined with And.
        /// </summary>
        [Theory]
        [InlineData("Size (Bytes)", Relation.GreaterThanOrEqual, "100", "(All And LargerThan 99)")]
        [InlineData("Size (Bytes)", Relation.LessThanOrEqual, "100", "(All And SmallerThan 101)")]
        [InlineData("Size (Bytes)", Relation.Equal, "100", "((All And SmallerThan 101) And LargerThan 99)")]
        [InlineData("Size (Bytes)", Relation.NotEqual, "100", "(All And (SmallerThan 100 Or LargerThan 100))")]
        [InlineData("Is Read", Relation.NotEqual, "true", "(All And NotSeen)")]
        [InlineData("Is Deleted", Relation.Equal, "false", "(All And NotDeleted)")]
        [InlineData("Unique ID", Relation.NotEqual, "7_42", "(All And Not Uid 7_42)")]
        public void FiltersTheServerCanAnswerBecomeTheSearch(string name, Relation relation, string value, string expected)
        {
            Assert.Equal(expected, Search(name, relation, value, out bool postFilter));
            // These filters map exactly onto the server query, so no post filtering is requested.
            Assert.False(postFilter);
        }

        [Fact]
        public void TextAndUnknownFiltersAskForFilteringAfterTheSearch()
        {
            // The server matches text only by containment, so EndsWith is sent as SubjectContains
            // and the flag asks for the results to be narrowed afterwards.
            Assert.Equal("(All And SubjectContains Rep)", Search("Subject", Relation.EndsWith, "Rep", out bool subjectPost));
            Assert.True(subjectPost);
            // An untranslated filter leaves just All, which fetches every message and leaves the
            // whole filter to the post step.
            Assert.Equal("All", Search("Date Sent", Relation.GreaterThan, "2026-01-01", out bool datePost));
            Assert.True(datePost);
        }

        [Fact]
        public void AMessagePublishesItsPartsUnderTheirOutputNames()
        {
            var mime = new MimeMessage();
            mime.From.Add(new MailboxAddress("Alice", "alice@example.com"));
            mime.To.Add(MailboxAddress.Parse("bob@example.com"));
            mime.To.Add(MailboxAddress.Parse("carol@example.com"));
            mime.Subject = "Quarterly";
            mime.Priority = MessagePriority.Urgent;
            var body = new BodyBuilder { TextBody = "plain words", HtmlBody = "<p>html words</p>" };
            // A one-byte attachment, so Attachment Count has exactly one part to count.
            body.Attachments.Add("a.txt", new byte[] { 65 });
            mime.Body = body.ToMessageBody();

            // With null as the second argument, Unique ID publishes as an empty string.
            // PublishPlainText makes Message Body the text part even though an HTML part exists.
            var message = new EmailMessage(mime, null) { PublishPlainText = true };
            var row = ActivityResponse.Outputs(message);

            Assert.Equal("Alice <alice@example.com>", row["From"]);
            // Several To addresses are joined with ';' and no spaces.
            Assert.Equal("bob@example.com;carol@example.com", row["To"]);
            Assert.Equal("Quarterly", row["Subject"]);
            Assert.Equal(true, row["HTML"]);
            Assert.Equal("plain words", row["Message Body"]);
            Assert.Equal(1, row["Attachment Count"]);
            // MessagePriority.Urgent publishes as "High".
            Assert.Equal("High", row["Priority"]);
            Assert.Equal(string.Empty, row["Unique ID"]);
        }
    }
}
