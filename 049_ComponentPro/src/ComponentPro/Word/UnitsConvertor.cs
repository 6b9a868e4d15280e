// Written from its callers in 048, 049 and 113 (no part holds it).
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class UnitsConvertor
    {
        public UnitsConvertor()
        {
        }
    }
}
