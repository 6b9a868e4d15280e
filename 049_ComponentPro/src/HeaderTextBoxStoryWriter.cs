using System;
using ComponentPro.IO;
using ComponentPro.IO.Word;

/// <summary>
/// 注释表(ATRDTBL)
/// </summary>
[System.CLSCompliant(false)]
internal class HeaderTextBoxStoryWriter : TextBoxStoryWriter
{
    internal HeaderTextBoxStoryWriter(DocFileWriter writer)
        : base(writer)
    {
        c_Z1M = StoryType.G;
    }

    internal void c_XUW(int position)
    {
        base.c_EVW(ReaderElementType.B);
        c_NO8(false, position);
    }

    protected override void c_ZN8(int length)
    {
        c_PE8.FileInfo.c_L85 += length;
    }

    /// <summary>
    /// This matches the text box version but registers under StoryType.C, tracks the c_L85 length, and
    /// leaves the final record's c_A66 at its default.
    /// </summary>
    protected override void c_NO8(bool isLast, int position)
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
        else //注释表的最后一个TBF标记
        {
            tbfRecord.c_DT5 = -1;
            tbfRecord.c_XFB = 0;
        }
        c_PE8.c_VGX.TextBoxes.AddTextBox(StoryType.C, cpRecord, tbfRecord, c_JO8);

        c_JO8 = c_PE8.FileInfo.c_L85; //设置此索引为下一个CP值的偏移量
        c_KO8++;
    }
}
