// Written from its callers in 048, 049 and 113 (no part holds it).
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class Border : FormatBase
    {
        internal Border(FormatBase parent, int key) : base(parent, key)
        {
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class BorderCollection : FormatBase
    {
        public BorderCollection() : base()
        {
        }

        internal BorderCollection(FormatBase parent, int key) : base(parent, key)
        {
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class Paddings : FormatBase
    {
        internal Paddings(FormatBase parent, int key) : base(parent, key)
        {
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }
}
