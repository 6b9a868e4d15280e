// Written from its callers (the line widget c_H2A, the item layouter c_X2A): a text range as the text widget the page
// layouter splits and aligns.
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class TextRange : c_Z1A
    {
        SizeF c_Y1A.c_K4S(c_J0A renderer, string text)
        {
            return renderer.c_RF3(this, text);
        }

        double c_Z1A.c_GY3(c_J0A renderer)
        {
            return renderer.c_HY3(this);
        }

        void c_Z1A.c_VX3(c_J0A renderer, c_H2A layout, string text)
        {
            renderer.c_VX3(this, layout, text);
        }
    }
}
