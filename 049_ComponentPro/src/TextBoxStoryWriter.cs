/*
 * Story writer for StoryType.F that counts its length in FileInfo.c_M85 and, through c_NO8, adds a
 * CP entry and a c_D4A record to c_VGX.TextBoxes per item. Entries are added by c_GVW and c_ZUW;
 * c_JTW writes two carriage returns and a closing entry with c_DT5 -1. c_JO8 carries the c_M85
 * value after the previous entry, and c_KO8 numbers entries from 0.
 */
using CP.Word;
using System;
using ComponentPro.IO;
using ComponentPro.IO.Word;

/// <summary>
/// 文本框表(TBL)
/// </summary>
[System.CLSCompliant(false)]
internal class TextBoxStoryWriter : StoryWriter
{
    protected const uint c_LO8 = 0xFFFFFFFF;

    protected int c_JO8; //上一个CP记录
    protected int c_KO8; //当前TBF结构数
    protected long c_MO8; //上一个CP记录的起始偏移量

    internal TextBoxStoryWriter(DocFileWriter writer)
        : base(writer)
    {
        c_Z1M = StoryType.F;
    }


    public override void c_JTW()
    {
        int i = 0;
        while (i < 2)
        {
            c_YN8('\r');
            i = i + 1;
        }
        c_NO8(true, 0);
    }

    public override void c_GVW()
    {
        base.c_GVW();
        c_NO8(false, 0);
    }


    internal void c_ZUW(int position)
    {
        base.c_EVW(ReaderElementType.B);
        c_NO8(false, position);
    }


    //在当前文件结构中增加指定的长度
    protected override void c_ZN8(int length)
    {
        c_PE8.FileInfo.c_M85 += length;
    }


    protected virtual void c_NO8(bool isLast, int position)
    {
        TextBoxEntry cpRecord = new TextBoxEntry();
        c_D4A tbfRecord = new c_D4A();
        //增加CP记录
        cpRecord.c_X56 = 1;
        if (!isLast)
        {
            tbfRecord.c_DT5 = (short)c_KO8;
            tbfRecord.c_XFB = 16;
            cpRecord.c_A66 = position;
            cpRecord.c_UZJ = c_LO8;
        }
        else //文本框表的最后一个TBF标记
        {
            tbfRecord.c_DT5 = -1;
            tbfRecord.c_XFB = 0;
            cpRecord.c_A66 = 0;
        }
        c_PE8.c_VGX.TextBoxes.AddTextBox(StoryType.A, cpRecord, tbfRecord, c_JO8);

        // Read after AddTextBox, so the next entry gets the length reached now.
        c_JO8 = c_PE8.FileInfo.c_M85; //设置此索引为下一个CP值的偏移量
        c_KO8++;
    }
}
