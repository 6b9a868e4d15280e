// Written from its callers in 048, 049 and 113 (no part holds it).
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class TextBoxFormat : FormatBase
    {
        public TextBoxFormat() : base()
        {
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class BackgroundGradient
    {
        public BackgroundGradient()
        {
        }
    }
}
