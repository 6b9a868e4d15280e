/*
 * Delegate that receives a BinaryReader with an int offset and length.
 */
using System.IO;

#nullable disable
namespace ComponentPro.Word
{
    internal delegate void c_P5A(BinaryReader reader, int offset, int length);
}
