// Written from its callers in 048 and 049: the members of ListStyle and ListLevelCollection that the readers and
// writers use and ListStyle.cs and the ListLevelCollection files do not declare (names joined: c_JEC adds a level,
// c_KXB clears them, c_HQW copies them into another collection).
namespace ComponentPro.Word
{
    public partial class ListStyle
    {
        /// <summary>The id the style had in the file it was read from.</summary>
        internal string StyleId;

        /// <summary>True when the list takes its levels from a numbering style (numStyleLink).</summary>
        internal bool HasStyleLink
        {
            get { return !string.IsNullOrEmpty(c_S9X); }
        }

        /// <summary>True when the list has more than one level.</summary>
        internal bool MultiLevel
        {
            get { return !c_V8W; }
        }

        internal void SetOwner(WordDocument doc)
        {
            c_U7Q = doc;
            c_DNW(doc);
        }
    }

    public partial class ListLevelCollection
    {
        internal int c_JEC(ListLevel level)
        {
            return Add(level);
        }

        internal void c_KXB()
        {
            ClearLevels();
        }

        internal void c_HQW(ListLevelCollection target)
        {
            CloneItemsTo(target);
        }
    }
}
