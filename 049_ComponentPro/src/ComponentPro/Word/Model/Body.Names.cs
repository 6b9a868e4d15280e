// Written from its callers (048/049's readers, writers, finders and layout): Body's members under the names they call.
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    public partial class Body
    {
        /// <summary>
        /// The body's paragraphs and tables, under the names the callers use.
        /// </summary>
        internal BodyItemCollection c_FTD
        {
            get { return ItemCollection; }
        }

        internal BodyItemCollection c_DO0
        {
            get { return itemCollection; }
            set { itemCollection = value; }
        }

        internal BodyItemCollection BodyItems
        {
            get { return ItemCollection; }
        }

        internal BodyItemCollection InnerItems
        {
            get { return ItemCollection; }
        }

        internal BodyItemCollection Items
        {
            get { return ItemCollection; }
        }

        internal BodyItemCollection ChildObjects
        {
            get { return ItemCollection; }
        }

        internal BodyItemCollection Blocks
        {
            get { return ItemCollection; }
        }

        internal BodyItemCollection ChildEntities
        {
            get { return ItemCollection; }
        }

        /// <summary>
        /// Releases the body's items and collections (CleanNode), under the names text boxes and pictures call.
        /// </summary>
        internal void Release()
        {
            CleanNode();
        }

        internal void Dispose()
        {
            CleanNode();
        }

        /// <summary>
        /// Whether the body's form field collection has been made.
        /// </summary>
        internal bool FormFieldsInitialized
        {
            get { return HasFormFields; }
        }

        internal bool IsFormFieldsInitialized
        {
            get { return HasFormFields; }
        }

        /// <summary>
        /// The first match of the pattern in the body, or null.
        /// </summary>
        internal TextSelection c_UUD(Regex pattern)
        {
            foreach (BodyItem item in ItemCollection)
            {
                c_GDB found = item.FindFirst(pattern);
                if (found != null && found.Count > 0)
                {
                    return found[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Every match of the pattern in the body.
        /// </summary>
        internal c_GDB FindMatches(Regex pattern)
        {
            c_GDB result = new c_GDB();
            foreach (BodyItem item in ItemCollection)
            {
                Paragraph paragraph = item as Paragraph;
                c_GDB found = paragraph != null ? paragraph.FindMatches(pattern) : ((Table)item).FindMatches(pattern);
                if (found != null)
                {
                    result.AddRange(found);
                }
            }
            return result;
        }

        /// <summary>
        /// Replace, under the name the finders and the document call it.
        /// </summary>
        internal int c_MZG(Regex pattern, string replacement)
        {
            return Replace(pattern, replacement);
        }

        internal int c_MZG(Regex pattern, TextSelection replacement, bool keepFormatting)
        {
            return Replace(pattern, replacement, keepFormatting);
        }

        internal int c_MZG(Regex pattern, TextBodyPart replacement, bool keepFormatting)
        {
            return Replace(pattern, replacement, keepFormatting);
        }

        internal int c_MZG(Regex pattern, WordDocument replacement, bool keepFormatting)
        {
            return Replace(pattern, replacement, keepFormatting);
        }
    }
}
