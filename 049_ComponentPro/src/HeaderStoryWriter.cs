/*
 * Story writer for StoryType.C that stores character positions in the shared c_VGX.HeaderPositions
 * array as it steps through c_PDB values, refusing to go back to an earlier one. c_NE8 sizes the
 * array as 7 + 6 per section + 1 and starts at slot 7. c_BO8 advances c_JN8 one value at a time to
 * a target, writing a carriage return between entries and storing each new position in the next
 * slot. c_AUW jumps to the next section's block of six, and c_JTW advances to c_PDB.H, writes the
 * end mark and stores the position plus 3.
 */
using CP.Word;
using System;
using ComponentPro.IO;
using ComponentPro.Word;

[System.CLSCompliant(false)]
internal class HeaderStoryWriter : StoryWriter
{
    private const int HeaderLength = 7; //表表头文件结构起始长度，字节
    protected c_PDB c_JN8;
    //表格中当前行中当前列的文件结构起始索引
    private int columnIndex = 0;
    //当前处理的表格行索引
    private int rowIndex = 0;
    internal HeaderStoryWriter(DocFileWriter writer)
        : base(writer)
    {
        c_Z1M = StoryType.C;
    }
    internal c_PDB c_PDB
    {
        get { return c_JN8; }
        set
        {
            if (value < c_JN8)
            {
                throw new ArgumentOutOfRangeException(string.Format("HeaderType must be greater from {0}", c_JN8));
            }
            c_BO8(value);
        }
    }
    public override void c_JTW()
    {
        c_BO8(c_PDB.H);
        c_YN8('\r'); //结束符
        //设置该字节为文档结束位置
        int pos = c_L2W();
        c_PE8.c_VGX.HeaderPositions[columnIndex] = pos + 3;
    }

    internal void c_AUW()
    {
        this.c_PDB = c_PDB.H;
        rowIndex++;
        // For rowIndex 1 this gives (1 + 1) * 6 + 1 = 13, the slot after the 7-entry head and the
        // first 6-slot block.
        columnIndex = (rowIndex + 1) * 6 + 1;
        c_JN8 = c_PDB.B;
    }

    protected void c_BO8(c_PDB target)
    {
        while (c_JN8 != target)
        {
            int startPos = c_L2W();
            if (startPos != c_PE8.c_VGX.HeaderPositions[columnIndex - 1])//表格的非第一行的列的起始位置不做任何处理
            {
                c_YN8('\r'); //非末行，同时非第一列的位置写入结束符
                //一行的列的结束位置即下一列开始的起始位置
                c_JN8 = c_JN8 + 1;
                int nextColumn = c_L2W();
                c_PE8.c_VGX.HeaderPositions[columnIndex] = nextColumn;
            }
            else
            {
                //注意顺序，先指向列头，然后写入位置
                c_JN8 = c_JN8 + 1;
                int start = c_L2W();
                c_PE8.c_VGX.HeaderPositions[columnIndex] = start;
            }
            columnIndex++;
        }
    }


    //在当前文件结构中增加指定的长度
    protected override void c_ZN8(int length)
    {
        c_PE8.FileInfo.c_G85 += length;
    }


    protected override void c_NE8()
    {
        base.c_NE8();
        int rowCount = c_PE8.Tables.SectionCount;
        //表头长度+数据长度+文件结尾长度（1）
        c_PE8.c_VGX.HeaderPositions = new int[HeaderLength + rowCount * 6 + 1];
        ResetHeader();

        c_JN8 = c_PDB.B; //初始值位置为文档开始位置
        c_GO8 = 4050;
        c_HO8 = 4500;
    }

    private void ResetHeader()
    {
        for (int i = 0; i < 6; i++)//将表头部分的信息全部清0
        {
            c_PE8.c_VGX.HeaderPositions[i] = 0;
        }
        columnIndex = HeaderLength;
    }
}
