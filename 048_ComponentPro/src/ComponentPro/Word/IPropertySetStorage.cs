/*
 * Declares a COM interface, reached through IUnknown, whose methods take a format GUID and a
 * StorageMode and return IPropertyStorage objects or an enumerator.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable disable
namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    [ComConversionLoss]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000013a-0000-0000-c000-000000000046")]
    internal interface IPropertySetStorage
    {
        void c_WUB(
          ref Guid formatId,
          ref Guid classId,
          uint flags,
          StorageMode mode,
          out IPropertyStorage storage);

        /// <summary>
        /// PreserveSig returns the raw HRESULT as an int, so callers must test it; the other
        /// methods throw on a failing HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int c_FBG(
          ref Guid formatId,
          StorageMode mode,
          out IPropertyStorage storage);

        void c_T9H(ref Guid formatId);

        void c_NZV(out IEnumSTATPROPSETSTG enumerator);
    }
}
