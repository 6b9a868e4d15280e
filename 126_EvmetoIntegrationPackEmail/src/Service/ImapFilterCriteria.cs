/*
 * Translates runbook filter criteria into a MailKit SearchQuery for one IMAP mailbox. The
 * constructors that take filters start from SearchQuery.All, AND in an optional keyword, then pass
 * each filter to AddFilter, which ANDs one server-side term for each recognised name and relation.
 * Filters the server query can express only loosely, or not at all, set PostFilterRequired.
 * Sequence-number filters need the client, which looks up a UID in the named mailbox. The finished
 * query is read out through the implicit conversion to SearchQuery.
 */
using System.Collections.Generic;
using System.Linq;
using EnsureThat;
using Microsoft.SystemCenter.Orchestrator.Integration;
using MailKit;
using MailKit.Search;
using static System.String;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// IMAP filter criteria class. Builds a query expression based on filter criteria passed into a runbook
    /// </summary>
    /// <seealso cref="Evmeto.IntegrationPack.Email.Service.IImapFilterCriteria" />
    public class ImapFilterCriteria : IImapFilterCriteria
    {
        /// <summary>
        /// Mailbox in which sequence numbers are resolved to UIDs.
        /// </summary>
        private readonly string _mailboxName;
        /// <summary>
        /// Only used by sequence-number filters; the mailbox-only constructor leaves it null.
        /// </summary>
        private readonly IEmailClientIncoming _client;
        /// <summary>
        /// Starts as match-all so each added term narrows it with And; with no filters and no
        /// keyword every message matches.
        /// </summary>
        private SearchQuery _query = SearchQuery.All;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImapFilterCriteria"/> class.
        /// </summary>
        /// <param name="mailboxName">Name of the mailbox.</param>
        public ImapFilterCriteria(string mailboxName)
        {
            // No filters are applied, so the query stays SearchQuery.All and PostFilterRequired
            // stays false.
            _mailboxName = mailboxName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImapFilterCriteria"/> class.
        /// </summary>
        /// <param name="mailboxName">Name of the mailbox.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="client">Client.</param>
        public ImapFilterCriteria(string mailboxName, IEnumerable<IFilterCriteria> filters, IEmailClientIncoming client)
        {
            _mailboxName = mailboxName;
            _client = client;
            // An empty keyword means no keyword term is added.
            BuildQuery(filters, Empty);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImapFilterCriteria"/> class.
        /// </summary>
        /// <param name="mailboxName">Name of the mailbox.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="client">Client.</param>
        /// <param name="keyword">The keyword.</param>
        public ImapFilterCriteria(string mailboxName, IEnumerable<IFilterCriteria> filters, IEmailClientIncoming client, string keyword)
        {
            _mailboxName = mailboxName;
            _client = client;
            BuildQuery(filters, keyword);
        }

        private void BuildQuery(IEnumerable<IFilterCriteria> filters, string keyword)
        {
            // A null or empty keyword skips the keyword term.
            if (!string.IsNullOrEmpty(keyword))
            {
                _query = _query.And(SearchQuery.HasKeyword(keyword));
            }

            // Filters combine with AND in the order given; a null filters sequence throws
            // ArgumentNullException from Select.
            foreach (var filter in filters.Select(f => new FilterHelper(f))) 
            {
                AddFilter(filter);
            }
        }

        /// <summary>
        /// Checks name and relation pairs in turn. The first match adds its term and returns, so
        /// each filter adds at most one term.
        /// </summary>
        private void AddFilter(FilterHelper filter)
        {
            if (filter.HasNameAndRelation("Unique ID", Relation.Equal))
            {
                // The text value is converted to a UID and matched exactly.
                _query = _query.And(SearchQuery.Uids(new List<UniqueId>() { filter.StringValue.ToUniqueId() }));
                return;
            }

            if (filter.HasNameAndRelation("Unique ID", Relation.NotEqual))
            {
                _query = _query.And(SearchQuery.Not(SearchQuery.Uids(new List<UniqueId>() { filter.StringValue.ToUniqueId() })));
                return;
            }

            if (filter.HasNameAndRelation("Sequence Number", Relation.Equal))
            {
                // Throws if no client was supplied, because the sequence number has to be resolved
                // against the server.
                Ensure.That(_client).IsNotNull();
                // The client resolves the sequence number in _mailboxName to a UID, so the query
                // becomes a UID search.
                var uid = _client.GetUniqueId(_mailboxName, filter.Int32Value);
                _query = _query.And(SearchQuery.Uids(new List<UniqueId>() { uid.ToUniqueId() }));
                return;
            }

            if (filter.HasNameAndRelation("Sequence Number", Relation.NotEqual))
            {
                Ensure.That(_client).IsNotNull();
                var uid = _client.GetUniqueId(_mailboxName, filter.Int32Value);
                _query = _query.And(SearchQuery.Not(SearchQuery.Uids(new List<UniqueId>() { uid.ToUniqueId() })));
                return;
            }

            if (filter.HasNameAndRelation("Is Read", Relation.Equal))
            {
                // A value of true maps to Seen and false maps to NotSeen.
                _query = filter.BoolValue
                    ? _query.And(SearchQuery.Seen)
                    : _query.And(SearchQuery.NotSeen);
                return;
            }

            if (filter.HasNameAndRelation("Is Read", Relation.NotEqual))
            {
                // Not-equal inverts the value, so Is Read != true searches NotSeen.
                _query = !filter.BoolValue
                    ? _query.And(SearchQuery.Seen)
                    : _query.And(SearchQuery.NotSeen);
                return;
            }

            if (filter.HasNameAndRelation("Is Deleted", Relation.Equal))
            {
                // Uses the same true and false mapping as Is Read, here on the Deleted flag.
                _query = filter.BoolValue
                    ? _query.And(SearchQuery.Deleted)
                    : _query.And(SearchQuery.NotDeleted);
                return;
            }

            if (filter.HasNameAndRelation("Is Deleted", Relation.NotEqual))
            {
                _query = !filter.BoolValue
                    ? _query.And(SearchQuery.Deleted)
                    : _query.And(SearchQuery.NotDeleted);
                return;
            }

            if (filter.HasNameAndRelation("Is Draft", Relation.Equal))
            {
                _query = filter.BoolValue
                    ? _query.And(SearchQuery.Draft)
                    : _query.And(SearchQuery.NotDraft);
                return;
            }

            if (filter.HasNameAndRelation("Is Draft", Relation.NotEqual))
            {
                _query = !filter.BoolValue
                    ? _query.And(SearchQuery.Draft)
                    : _query.And(SearchQuery.NotDraft);
                return;
            }

            // LargerThan and SmallerThan are strict comparisons, so the inclusive relations below
            // shift the bound by one.
            if (filter.HasNameAndRelation("Size (Bytes)", Relation.GreaterThan))
            {
                _query = _query.And(SearchQuery.LargerThan(filter.Int32Value));
                return;
            }

            if (filter.HasNameAndRelation("Size (Bytes)", Relation.GreaterThanOrEqual))
            {
                // For >= 100 this searches LargerThan(99), which matches size 100 and up.
                var valueToUse = filter.Int32Value - 1;
                _query = _query.And(SearchQuery.LargerThan(valueToUse));
                return;
            }

            if (filter.HasNameAndRelation("Size (Bytes)", Relation.LessThan))
            {
                _query = _query.And(SearchQuery.SmallerThan(filter.Int32Value));
                return;
            }

            if (filter.HasNameAndRelation("Size (Bytes)", Relation.LessThanOrEqual))
            {
                // For <= 100 this searches SmallerThan(101); the guard stops the +1 from
                // overflowing at int.MaxValue.
                var valueToUse = filter.Int32Value < int.MaxValue
                    ? filter.Int32Value + 1
                    : int.MaxValue;

                _query = _query.And(SearchQuery.SmallerThan(valueToUse));
                return;
            }

            if (filter.HasNameAndRelation("Size (Bytes)", Relation.Equal))
            {
                var valueToUseLower = filter.Int32Value - 1;
                var valueToUseHigher = filter.Int32Value < int.MaxValue
                    ? filter.Int32Value + 1
                    : int.MaxValue;

                // Equal brackets the value: for 100 the terms are SmallerThan(101) and
                // LargerThan(99), which leaves only size 100.
                _query = _query
                    .And(SearchQuery.SmallerThan(valueToUseHigher))
                    .And(SearchQuery.LargerThan(valueToUseLower));
                return;
            }

            if (filter.HasNameAndRelation("Size (Bytes)", Relation.NotEqual))
            {
                // Not-equal matches sizes that are either strictly smaller or strictly larger.
                _query = _query.And(SearchQuery.SmallerThan(filter.Int32Value)
                                .Or(SearchQuery.LargerThan(filter.Int32Value)));
                return;
            }

            // Every subject relation maps to a server contains-search, which matches a superset of
            // the equal, starts-with and ends-with results.
            if (filter.HasNameAndRelation("Subject", Relation.Equal)
                || filter.HasNameAndRelation("Subject", Relation.EndsWith)
                || filter.HasNameAndRelation("Subject", Relation.Contains)
                || filter.HasNameAndRelation("Subject", Relation.StartsWith))
            {
                _query = _query.And(SearchQuery.SubjectContains(filter.StringValue));
                // Set for every subject relation, because the query expresses only the contains
                // part.
                PostFilterRequired = true;
                return;
            }

            if (filter.HasNameAndRelation("From", Relation.Equal)
                || filter.HasNameAndRelation("From", Relation.EndsWith)
                || filter.HasNameAndRelation("From", Relation.Contains)
                || filter.HasNameAndRelation("From", Relation.StartsWith))
            {
                // Sender relations are handled the same way, using FromContains.
                _query = _query.And(SearchQuery.FromContains(filter.StringValue));
                PostFilterRequired = true;
                return;
            }

            // Any other name or relation adds no term, so the query is wider than the filter; the
            // flag records this.
            PostFilterRequired = true;
        }

        /// <inheritdoc />
        public bool PostFilterRequired { get; private set; }

        /// <summary>
        /// Lets an instance be passed wherever a MailKit SearchQuery is expected, yielding the
        /// query built so far.
        /// </summary>
        public static implicit operator SearchQuery(ImapFilterCriteria criteria)
        {
            return criteria._query;
        }

        /// <summary>
        /// Wraps one IFilterCriteria to read its name, relation and typed value.
        /// </summary>
        private class FilterHelper
        {
            private readonly IFilterCriteria _filterCriteria;

            public FilterHelper(IFilterCriteria filterCriteria)
            {
                _filterCriteria = filterCriteria;
            }

            private bool HasName(string name)
            {
                // Uses an ordinal, case-sensitive comparison, so names must match exactly, as in
                // "Unique ID".
                return _filterCriteria.Name == name;
            }

            private bool HasRelation(Relation rel)
            {
                return _filterCriteria.Relation == rel;
            }

            public bool HasNameAndRelation(string name, Relation rel)
            {
                return HasName(name) && HasRelation(rel);
            }

            /// <summary>
            /// Typed readers of the criterion value; the matched name decides which one AddFilter
            /// uses.
            /// </summary>
            public string StringValue => _filterCriteria.Value.AsString();
            public int Int32Value => _filterCriteria.Value.AsInt32();
            public long LongValue => _filterCriteria.Value.AsInt64();
            public bool BoolValue => _filterCriteria.Value.AsBoolean();
        }
    }
}
