namespace ComponentPro.IO.CompoundFile
{
    /// <summary>
    /// The compound file header as the DIF table (DifTable) reads and writes it; CompoundFileHeader is that header.
    /// </summary>
    internal interface ICompoundFileHeader
    {
        int c_KBW { get; set; }
        int c_YAG { get; }
        ushort c_M8V { get; }
        int[] c_LBW { get; }
        int c_OBW { get; set; }
        long GetSectorOffset(int sector);
    }

    internal partial class CompoundFileHeader : ICompoundFileHeader
    {
        int ICompoundFileHeader.c_KBW { get { return DifSectorCount; } set { DifSectorCount = value; } }
        int ICompoundFileHeader.c_YAG { get { return SectorSize; } }
        ushort ICompoundFileHeader.c_M8V { get { return SectorShift; } }
        int[] ICompoundFileHeader.c_LBW { get { return DifEntries; } }
        int ICompoundFileHeader.c_OBW { get { return FirstDifSector; } set { FirstDifSector = value; } }
        long ICompoundFileHeader.GetSectorOffset(int sector) { return GetSectorOffset(sector); }
    }

    /// <summary>
    /// A sector allocation table as the DIF table (DifTable) grows and shrinks it; AllocationTable is that table.
    /// </summary>
    internal interface ISectorAllocationTable
    {
        int c_YAG { get; }
        void c_LAG(int sector);
        int c_ZEG(int value);
    }

    internal partial class AllocationTable : ISectorAllocationTable
    {
        int ISectorAllocationTable.c_YAG { get { return SectorSize; } }
        void ISectorAllocationTable.c_LAG(int sector) { FreeSector(sector); }
        int ISectorAllocationTable.c_ZEG(int value) { return AllocateSector(value); }
    }
}
