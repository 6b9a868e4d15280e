// Written from its callers (048/049): no part holds it.
using System;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    public class TextBodyPart : object
    {
        public TextBodyPart()
        {
        }

        public TextBodyPart(WordDocument doc)
        {
        }
    }
}
