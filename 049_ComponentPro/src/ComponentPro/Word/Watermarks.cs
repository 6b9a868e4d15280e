// Written from its callers in 048, 049 and 113 (no part holds it).
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class TextWatermark : Watermark
    {
        public TextWatermark(WordDocument doc) : base(doc)
        {
        }
    }

    public partial class PictureWatermark : Watermark
    {
        public PictureWatermark(WordDocument doc) : base(doc)
        {
        }
    }
}
