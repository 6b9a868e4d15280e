using ComponentPro;

namespace ComponentPro.Word.DataFile
{
    /// <summary>
    /// Built-In Document Property ID. This enumberation is use internally.
    /// </summary>
    internal enum BuiltInProperty
    {
        /// <summary>
        /// No member is 0 or 1, so the default value of this type matches no name; this block runs
        /// from 2 to 19 without gaps.
        /// </summary>
        Title = 2,        //Title
        Subject = 3,      //Subject
        Author = 4,       //Author
        Keywords = 5,     //Keywords
        Comments = 6,     //Comments
        Template = 7,     //Template
        LastAuthor = 8,   //Last author
        RevisionNumber = 9, //Revision number
        EditTime = 10,     //Edit time
        LastPrinted = 11,  //Last printed time
        CreationDate = 12,  //Creation date
        LastSaveDate = 13,  //Last save time
        PageCount = 14,     //Page count
        WordCount = 15,     //Word count
        CharCount = 16,    //Character count
        Thumbnail = 17,     //Thumbnail
        ApplicationName = 18, //Applicaton name
        Security = 19,    //Security

        // Extended summary information

        Category = 0x000003e8,  //Category
        /// <summary>
        /// Category is written as 0x000003e8, which is 1000, so this second block continues at 1001
        /// and runs to LinksDirty at 1014.
        /// </summary>
        PresentationTarget = 1001,  //PresentationTarget
        ByteCount = 1002,  //Bytecount
        LineCount = 1003,    //LineCount
        ParagraphCount = 1004,    //ParagraphCount
        SlideCount = 1005,  //SlideCount
        NoteCount = 1006,  //NoteCount
        HiddenCount = 1007, //HiddenCount
        MultimediaClipCount = 1008,  //MultimediaClipCount
        ScaleCrop = 1009, //ScaleCrop
        HeadingPair = 1010, //HeadingPair
        DocParts = 1011, //DocParts
        Manager = 1012, //Manager
        Company = 1013, //Company
        LinksDirty = 1014, //LinksDirty
    }
}
