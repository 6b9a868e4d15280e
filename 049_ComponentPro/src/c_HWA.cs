// Written from their callers (the dictionaries, mail merge, property sets, COM property storage, the FIB's int blocks, table styles, list overrides): small bases, contracts and enums of the Word model.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>A dictionary kept in key order (the comparable dictionaries derive from it).</summary>
internal class c_HWA<TKey, TValue> : SortedList<TKey, TValue>
{
    internal c_HWA() { }
    internal c_HWA(IComparer<TKey> comparer) : base(comparer) { }
    internal c_HWA(int capacity) : base(capacity) { }
    internal c_HWA(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }
}

/// <summary>A mail merge data source: its rows, the current row's values and the columns.</summary>
internal interface c_T0A
{
    int c_OM4 { get; }
    int c_ZM2 { get; }
    string c_PM4 { get; }
    bool c_JGG { get; }
    bool c_QM4 { get; }
    void c_YXB();
    bool c_RM4();
    object c_SM4(string columnName);
    string[] c_CGT { get; }
}

/// <summary>A document property as a property set holds it: id, name, type and value.</summary>
internal interface IDocumentProperty
{
    object c_GBC { get; }
    VarEnum c_RJA { get; }
    string c_OZ { get; }
    int c_QZB { get; }
}

/// <summary>A block of 32-bit values of the FIB, resized with c_NDJ.</summary>
internal abstract class FibInt32Block
{
    internal int[] c_FV6 = new int[0];

    internal int c_QYB
    {
        get { return c_FV6.Length; }
        set { c_NDJ(value); }
    }

    /// <summary>Replaces the values with count zeros.</summary>
    internal void c_NDJ(int count)
    {
        if (count < 0) throw new ArgumentOutOfRangeException("count");
        c_FV6 = new int[count];
    }
}

namespace ComponentPro.Word
{
    /// <summary>A table style: the style whose conditional formats are kept apart.</summary>
    internal interface ITableStyle
    {
    }

    /// <summary>The first property id a property storage writes (PROPID).</summary>
    internal enum c_XTA : uint
    {
        A = 0,
        B = 2
    }

    /// <summary>How a property storage commits (STGC).</summary>
    [Flags]
    internal enum STGC : uint
    {
        A = 0,
        B = 1,
        C = 2,
        D = 4,
        E = 8
    }

    /// <summary>The variant type of a property (VARTYPE).</summary>
    internal enum VARTYPE : ushort
    {
        A = 0
    }

    /// <summary>The header part of a native entry.</summary>
    internal struct NativeEntryHeader
    {
        public int Size;
        public int Flags;
    }

    /// <summary>The extra part of a native entry.</summary>
    internal struct NativeEntryExtra
    {
        public IntPtr Data;
        public int Size;
    }

    /// <summary>A property as a property storage enumerates it (STATPROPSTG): its name, id and variant type.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [CLSCompliant(false)]
    internal struct STATPROPSTG
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string c_D0V;
        public uint c_E0V;
        public VARTYPE VarType;
    }

    /// <summary>Enumerates the properties of a property storage (IEnumSTATPROPSTG).</summary>
    [ComImport]
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000139-0000-0000-C000-000000000046")]
    internal interface IEnumSTATPROPSTG
    {
        void c_S(int count, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] STATPROPSTG[] elements, out int fetched);
        void Skip(uint count);
        void Reset();
        void Clone(out IEnumSTATPROPSTG clone);
    }

    /// <summary>Enumerates the property sets of a property storage (IEnumSTATPROPSETSTG).</summary>
    [ComImport]
    [CLSCompliant(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000013B-0000-0000-C000-000000000046")]
    internal interface IEnumSTATPROPSETSTG
    {
        void c_S(int count, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] ComStatPropSetStg[] elements, out int fetched);
        void Skip(uint count);
        void Reset();
        void Clone(out IEnumSTATPROPSETSTG clone);
    }

    /// <summary>A list override style: the readable ListOverrideStyle under the name its callers use.</summary>
    internal class c_MZA : ListOverrideStyle
    {
        internal c_MZA(WordDocument document) : base(document)
        {
        }

        /// <summary>The automatic numbering index and the options the .doc list override keeps.</summary>
        internal int c_TU2;
        internal int c_UU2;

        /// <summary>Releases the style: nothing is held beyond what the collector frees.</summary>
        internal void c_ZNB()
        {
        }
    }
}
