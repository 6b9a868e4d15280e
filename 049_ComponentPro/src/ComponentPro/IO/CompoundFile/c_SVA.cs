namespace ComponentPro.IO.CompoundFile
{
    /// <summary>
    /// The compound file header as the DIF table (c_LVA) reads and writes it; CompoundFileHeader is that header.
    /// </summary>
    internal interface c_SVA
    {
        int c_KBW { get; set; }
        int c_YAG { get; }
        ushort c_M8V { get; }
        int[] c_LBW { get; }
        int c_OBW { get; set; }
        long c_R8V(int sector);
    }

    internal partial class CompoundFileHeader : c_SVA
    {
        int c_SVA.c_KBW { get { return DifSectorCount; } set { DifSectorCount = value; } }
        int c_SVA.c_YAG { get { return SectorSize; } }
        ushort c_SVA.c_M8V { get { return SectorShift; } }
        int[] c_SVA.c_LBW { get { return DifEntries; } }
        int c_SVA.c_OBW { get { return FirstDifSector; } set { FirstDifSector = value; } }
        long c_SVA.c_R8V(int sector) { return GetSectorOffset(sector); }
    }

    /// <summary>
    /// A sector allocation table as the DIF table (c_LVA) grows and shrinks it; AllocationTable is that table.
    /// </summary>
    internal interface c_RVA
    {
        int c_YAG { get; }
        void c_LAG(int sector);
        int c_ZEG(int value);
    }

    internal partial class AllocationTable : c_RVA
    {
        int c_RVA.c_YAG { get { return SectorSize; } }
        void c_RVA.c_LAG(int sector) { FreeSector(sector); }
        int c_RVA.c_ZEG(int value) { return AllocateSector(value); }
    }
}
