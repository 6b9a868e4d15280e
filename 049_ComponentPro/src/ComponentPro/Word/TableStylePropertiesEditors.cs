// Written from its callers in 049 (no part holds them): the table, row and cell formatting a table style gives,
// each a format that inherits from the base style's (c_KZX) and is copied with the style.
using System;

namespace ComponentPro.Word
{
    public partial class TablePropertiesEditor : FormatBase
    {
        internal TablePropertiesEditor(WordDocument doc) : base(doc)
        {
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class TableRowPropertiesEditor : FormatBase
    {
        internal TableRowPropertiesEditor(WordDocument doc) : base(doc)
        {
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class TableCellPropertiesEditor : FormatBase
    {
        internal TableCellPropertiesEditor(WordDocument doc) : base(doc)
        {
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }
}
