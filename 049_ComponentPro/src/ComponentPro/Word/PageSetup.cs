// Written from its callers in 048, 049 and 113 (no part holds it).
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class PageSetup : FormatBase
    {
        internal PageSetup(WordDocument doc) : base(doc)
        {
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class ViewSetup : SerializableNode
    {
        internal ViewSetup(WordDocument doc) : base(doc, null)
        {
        }
    }
}
