/*
 * A BinaryStructure subclass with no state of its own: every constructor passes its arguments
 * unchanged to the matching base constructor.
 */
using System;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// Dummy code
    /// </summary>
    [CLSCompliant(false)]
    internal class DummyStructure : BinaryStructure
    {
        internal DummyStructure()
        {
        }
        internal DummyStructure(byte[] data)
            : base(data)
        {
        }
        internal DummyStructure(byte[] arrData, int iOffset)
            : base(arrData, iOffset)
        {
        }
        internal DummyStructure(byte[] arrData, int iOffset, int size)
            : base(arrData, iOffset, size)
        {
        }
        internal DummyStructure(Stream stream, int size)
            : base(stream, size)
        {
        }

        internal override void Parse(byte[] arrData, int iOffset, int size)
        {
            // The override adds nothing, so parsing a byte range behaves exactly as the base class
            // parse does.
            base.Parse(arrData, iOffset, size);
        }
    }
}
