// Written from its caller (049's WordprocessingWriter, which writes each text box of one): no part holds it.
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// Text boxes written one after the other.
    /// </summary>
    internal class TextBoxRange : List<TextBox>
    {
    }
}
