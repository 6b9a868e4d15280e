// Written from its callers in 049 (OpenXmlDocumentBuilder): the document colour table, the 17 colours of the .doc
// colour index (0 automatic, then black to light gray) as c_KDB gives them.
using System.Drawing;

namespace ComponentPro.Word
{
    internal static class DocColorTable
    {
        internal static readonly Color[] Colors = CreateColors();

        private static Color[] CreateColors()
        {
            Color[] colors = new Color[17];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = c_KDB.c_W33((byte)i);
            return colors;
        }
    }
}
