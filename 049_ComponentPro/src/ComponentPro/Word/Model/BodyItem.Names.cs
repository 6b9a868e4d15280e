// Written from its callers (048/049's readers and finders): BodyItem's members under the names they call.
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    public abstract partial class BodyItem
    {
        /// <summary>
        /// Every match of the pattern in the item (a paragraph, or a table's cells).
        /// </summary>
        internal SelectionCollection FindCollection(Regex pattern)
        {
            Paragraph paragraph = this as Paragraph;
            c_GDB found = paragraph != null ? paragraph.FindMatches(pattern) : ((Table)this).FindMatches(pattern);
            SelectionCollection selections = new SelectionCollection();
            if (found != null)
            {
                foreach (TextSelection selection in found)
                {
                    selections.Add(selection);
                }
            }
            return selections;
        }

        internal TextSelectionList getAllMatchedXList(Regex pattern)
        {
            TextSelectionList list = new TextSelectionList();
            list.AddRange(FindCollection(pattern));
            return list;
        }

        /// <summary>
        /// Releases the formats of the item (and of what it holds).
        /// </summary>
        internal void c_ZNB()
        {
            Cleanup();
        }

        internal void disposeMe()
        {
            Cleanup();
        }

        /// <summary>
        /// Marks the item a deleted revision.
        /// </summary>
        internal void SetDeleted(bool value)
        {
            SetDeleteRevision(value);
        }

        /// <summary>
        /// Marks the item an inserted revision.
        /// </summary>
        internal void SetInserted(bool value)
        {
            SetInsertRevision(value);
        }

        /// <summary>
        /// The revision members under the names 048's and 049's bodies call them: the item's insert, delete and
        /// format marks, and accepting (or rejecting) the changes it holds.
        /// </summary>
        internal bool IsInsertChanged
        {
            get { return IsInsertRevision; }
        }

        internal bool IsDeleteChanged
        {
            get { return IsDeleteRevision; }
        }

        internal bool HasDeleteRevisionedChangeCollection
        {
            get { return IsDeleteRevision; }
        }

        internal bool HasFormatRevisionedChange
        {
            get { return HasFormatRevision; }
        }

        internal bool HasRevisions()
        {
            return HasRevision();
        }

        internal bool HasChildDeleteRevision()
        {
            return HasChildRevisions;
        }

        internal void ClearInsertRevision()
        {
            SetInsertRevision(false);
        }

        internal void clearDeleteRevision()
        {
            SetDeleteRevision(false);
        }

        internal void AcceptRevision()
        {
            SetInsertRevision(false);
            SetDeleteRevision(false);
        }

        internal void RejectRevision()
        {
            SetInsertRevision(false);
            SetDeleteRevision(false);
        }

        internal void AcceptFormatRevisionedChange()
        {
            SetFormatRevision(false);
        }

        internal void RejectFormatRevisionedChange()
        {
            SetFormatRevision(false);
        }

        internal void RejectDeleteRevisionedChanges()
        {
            SetDeleteRevision(false);
        }

        internal void AcceptOrRejectChanges(bool isReject)
        {
            UpdateRevisions(!isReject);
        }

        internal void acceptRevisions(bool isAccept)
        {
            UpdateRevisions(isAccept);
        }

        internal void CleanNode()
        {
            Cleanup();
        }
    }
}
