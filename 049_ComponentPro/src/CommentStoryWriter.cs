/*
 * Story writer for StoryType.E that adds its written length to FileInfo.c_J85 and passes that
 * running value to c_PFQ.c_ZS7: c_FVW passes it and emits an R mark, and c_JTW passes it and the
 * value plus 3, then writes a closing carriage return.
 */
using CP.Word;
using System;
using ComponentPro.IO;
using ComponentPro.Word;

[System.CLSCompliant(false)]
internal class CommentStoryWriter : StoryWriter
{
    internal CommentStoryWriter(DocFileWriter writer)
        : base(writer)
    {
        c_Z1M = StoryType.E;
    }
    public override void c_JTW()
    {
        c_PE8.c_VGX.c_PFQ.c_ZS7(c_PE8.FileInfo.c_J85);
        c_PE8.c_VGX.c_PFQ.c_ZS7(c_PE8.FileInfo.c_J85 + 3);
        c_YN8('\r'); //结束符
    }
    public override void c_FVW()
    {
        c_PE8.c_VGX.c_PFQ.c_ZS7(c_PE8.FileInfo.c_J85);
        c_EVW(ReaderElementType.R);
    }

    //在当前文件结构中增加指定的长度
    protected override void c_ZN8(int length)
    {
        c_PE8.FileInfo.c_J85 += length;
    }
}
