// Written from its callers (048/049's readers and writers): HeaderFooter's members under the names they call.
namespace ComponentPro.Word
{
    public partial class HeaderFooter
    {
        /// <summary>
        /// Gets whether the header or footer is the previous section's.
        /// </summary>
        internal bool c_MUW
        {
            get { return LinkToPrevious; }
            set { LinkToPrevious = value; }
        }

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
