// Written from its callers in 049 (ParagraphFormat, Tab): TabCollection's lock and update under the names they use.
namespace ComponentPro.Word
{
    public partial class TabCollection
    {
        /// <summary>True while the collection is filled from a record: changes are not pushed to the format.</summary>
        internal bool c_QQW
        {
            get { return Locked; }
            set { Locked = value; }
        }

        /// <summary>Pushes the tabs to the owning paragraph format.</summary>
        internal void c_RQW()
        {
            UpdateContext();
        }
    }
}
