// Written from its callers in 048, 049 and 113 (no part holds it).
using System;

namespace ComponentPro.Word
{
    public partial class TablePropertiesEditor
    {
        internal TablePropertiesEditor(WordDocument doc)
        {
        }
    }

    public partial class TableRowPropertiesEditor
    {
        internal TableRowPropertiesEditor(WordDocument doc)
        {
        }
    }

    public partial class TableCellPropertiesEditor
    {
        internal TableCellPropertiesEditor(WordDocument doc)
        {
        }
    }
}
