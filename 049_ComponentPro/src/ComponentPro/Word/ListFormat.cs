// Written from its callers in 048, 049 and 113 (no part holds it).
using System;

namespace ComponentPro.Word
{
    public partial class ListFormat : FormatBase
    {
        public ListFormat(WordDocument doc) : base(doc)
        {
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class OverrideLevelFormat : FormatBase
    {
        public OverrideLevelFormat(WordDocument doc) : base(doc)
        {
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }
    }

    public partial class ListOverrideStyle : SerializableNode
    {
        public ListOverrideStyle(WordDocument doc) : base(doc, null)
        {
        }
    }

    public partial class OverrideListStyle : SerializableNode
    {
        public OverrideListStyle(WordDocument doc) : base(doc, null)
        {
        }
    }

    public partial class OverriedListStyleCollection
    {
    }

    public partial class OverridedListStyle
    {
    }
}
