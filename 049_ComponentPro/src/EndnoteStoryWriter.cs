/*
 * Story writer for StoryType.D that adds its length to FileInfo.c_K85 and passes that running
 * value to c_VGX.Comments.c_ZS7 in c_FVW, and in c_JTW both it and the value plus 3, followed by a
 * closing carriage return.
 */
using CP.Word;
using System;
using ComponentPro.IO;
using ComponentPro.Word;

[System.CLSCompliant(false)]
internal class EndnoteStoryWriter : StoryWriter
{
    internal EndnoteStoryWriter(DocFileWriter writer)
        : base(writer)
    {
        c_Z1M = StoryType.D;
    }

    public override void c_FVW()
    {
        c_PE8.c_VGX.Comments.c_ZS7(c_PE8.FileInfo.c_K85);
    }
    public override void c_JTW()
    {
        c_PE8.c_VGX.Comments.c_ZS7(c_PE8.FileInfo.c_K85);
        c_PE8.c_VGX.Comments.c_ZS7(c_PE8.FileInfo.c_K85 + 3);//cp字段占3字节长度
        c_YN8('\r'); //结束符
    }
    //在当前文件结构中增加指定的长度
    protected override void c_ZN8(int length)
    {
        c_PE8.FileInfo.c_K85 += length;
    }
}
