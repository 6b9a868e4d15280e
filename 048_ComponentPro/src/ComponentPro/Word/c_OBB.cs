/*
 * Read-only interface exposing an Image, two ints and two shorts.
 */
using System.Drawing;

#nullable disable
namespace ComponentPro.Word
{
    internal interface c_OBB
    {
        Image c_XYA { get; }

        int c_UEX { get; }

        int c_REX { get; }

        short c_VQH { get; }

        short c_PYL { get; }
    }
}
