// Written from its callers (048/049's readers and writers): HeaderFooter's members under the names they call.
namespace ComponentPro.Word
{
    public partial class HeaderFooter
    {
        /// <summary>
        /// Whether the header carries the document's watermark (set by the readers, written by the writers).
        /// </summary>
        internal bool c_MUW { get; set; }

        /// <summary>
        /// Gets which header or footer of its section this is.
        /// </summary>
        internal HeaderFooterType HeaderFooterType
        {
            get { return m_Type; }
        }

        internal HeaderFooterType c_RJA
        {
            get { return m_Type; }
        }

        /// <summary>
        /// The section that holds the header or footer.
        /// </summary>
        internal Node m_OwnerNode
        {
            get { return Owner; }
        }

        internal Node justOwnerNode
        {
            get { return Owner; }
        }
    }
}
