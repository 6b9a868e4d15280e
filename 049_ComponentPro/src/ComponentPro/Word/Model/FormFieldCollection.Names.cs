// Written from its callers (048's and 049's Body): FormFieldCollection's list under the names they call.
using System.Collections;

namespace ComponentPro.Word
{
    public partial class FormFieldCollection
    {
        internal ArrayList innerCollection
        {
            get { return InnerList; }
        }

        internal ArrayList m_items
        {
            get { return InnerList; }
        }
    }
}
