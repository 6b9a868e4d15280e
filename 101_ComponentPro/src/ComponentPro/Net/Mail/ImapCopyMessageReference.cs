/*
 * Pairs the source and destination unique IDs of copied messages and looks them up in either
 * direction. The constructor turns each UID into an ID string together with its folder's validity
 * value and records each pair in two dictionaries and two ordered lists. The properties return
 * fresh copies of the lists, and the lookups read the dictionaries.
 */
using System.Collections.Generic;

namespace ComponentPro.Net.Mail
{
    public class ImapCopyMessageReference
    {
        private readonly Dictionary<string, string> sourcesAndTargets;
        private readonly List<string> sources;
        private readonly Dictionary<string, string> targetsAndSources;
        private readonly List<string> targets;

        internal ImapCopyMessageReference(uint sourceFolderValidity, uint targetFolderValidity, uint[] sourceUids, uint[] targetUids)
        {
            // Source and target UIDs are paired by array position, so unequal lengths cannot be
            // matched and are reported as a parse error.
            if (sourceUids.Length != targetUids.Length)
            {
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            }
            targetsAndSources = new Dictionary<string, string>();
            sourcesAndTargets = new Dictionary<string, string>();
            sources = new List<string>();
            targets = new List<string>();
            for (var i = 0; i < sourceUids.Length; i++)
            {
                var source = ImapMessageIdCollection.CreateUidId(sourceFolderValidity, sourceUids[i]);
                var target = ImapMessageIdCollection.CreateUidId(targetFolderValidity, targetUids[i]);
                // Indexer assignment lets a repeated ID overwrite the earlier dictionary entry,
                // while the lists below still keep both entries in order.
                targetsAndSources[target] = source;
                sourcesAndTargets[source] = target;
                sources.Add(source);
                targets.Add(target);
            }
        }

        /// <summary>
        /// Builds a new collection on every read, in the order the source UIDs arrived.
        /// </summary>
        public ImapMessageIdCollection SourceMessageIds
        {
            get
            {
                var ids = new ImapMessageIdCollection();
                foreach (var uid in sources)
                {
                    ids.Add(uid);
                }
                return ids;
            }
        }

        public string[] SourceMessageUids
        {
            get { return sources.ToArray(); }
        }

        public ImapMessageIdCollection DestinationMessageIds
        {
            get
            {
                var ids = new ImapMessageIdCollection();
                foreach (var uid in targets)
                {
                    ids.Add(uid);
                }
                return ids;
            }
        }

        public string[] DestinationUids
        {
            get { return targets.ToArray(); }
        }

        /// <summary>
        /// TryGetValue leaves the out value null when the ID is unknown, so an unmatched ID returns
        /// null instead of throwing.
        /// </summary>
        public string GetMatchedDestinationUid(string sourceUniqueId)
        {
            sourcesAndTargets.TryGetValue(sourceUniqueId, out var destination);
            return destination;
        }

        public string GetMatchedSourceUid(string targetUniqueId)
        {
            targetsAndSources.TryGetValue(targetUniqueId, out var source);
            return source;
        }

        /// <summary>
        /// Counts list entries, so repeated IDs are counted each time they occur.
        /// </summary>
        public int MessageCount
        {
            get { return targets.Count; }
        }
    }
}
