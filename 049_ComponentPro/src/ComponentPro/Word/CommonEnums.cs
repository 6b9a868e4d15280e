namespace ComponentPro.Word
{
    /// <summary>
    /// Members take 0, 1 and 2 in declaration order, so Number is the default and reordering
    /// changes any cast or stored value.
    /// </summary>
    public enum NumberingFormat
    {
        Number,
        Roman,
        Alphabetic
    }

    /// <summary>
    /// Specifies the type of an OLE (Object Linking and Embedding) object.
    /// </summary>
    public enum OleLinkType
    {
        /// <summary>
        /// Indicates that the object which is embedded in the document as a new OLE object is stored as part of the document. Any changes to the source of the embedded object will not reflect in the embedded object in the document because the embedded object is not linked to the source object.
        /// </summary>
        Embed,
        /// <summary>
        /// Indicates that the object which is embedded as a new object is linked to the source object.
        /// </summary>
        Link
    }

    /// <summary>
    /// No explicit values: Top is 0, Middle 1, Justified 2 and Bottom 3, and an unset value reads
    /// as Top.
    /// </summary>
    public enum PageAlignment
    {
        Top,
        Middle,
        Justified,
        Bottom
    }

    /// <summary>
    /// None is 0, so an unset zoom setting reads as None; new members belong at the end to keep the
    /// existing numbers.
    /// </summary>
    public enum ZoomType
    {
        None,

        FullPage,

        PageWidth,

        TextFit
    }

    /// <summary>
    /// AllPages is 0 and therefore the default for an unset value.
    /// </summary>
    public enum PageBorderAppliesTo
    {
        AllPages,
        FirstPage,
        OtherPages
    }

    /// <summary>
    /// Text is 0 and therefore the default; PageEdge is 1.
    /// </summary>
    public enum PageBorderDistanceFrom
    {
        Text,
        PageEdge,
        Page = PageEdge
    }

    /// <summary>
    /// specifies page number alignment. The numbers in the enum represents the position in the page of the page number field.
    /// </summary>
    public enum PageNumberAlignment
    {
        /// <summary>
        /// Page number appears left aligned;
        /// </summary>
        Left = 0,
        /// <summary>
        /// Page number appears center aligned.
        /// </summary>
        Center = -4,
        /// <summary>
        /// Page number appears right aligned.
        /// </summary>
        Right = -8,
        /// <summary>
        /// Page number appears on the inside margin of the page.
        /// </summary>
        Inside = -12,
        /// <summary>
        /// Page number appears on the outside margin of the page.
        /// </summary>
        Outside = -16
    }

    /// <summary>
    /// Specifies the number type.
    /// </summary>
    public enum PageNumberStyle
    {
        /// <summary>
        /// Page numbers are sequential Arabic numbers.
        /// </summary>
        Arabic = 0,
        /// <summary>
        /// Page numbers are sequential Uppercase Roman numerals(I,II,III...).
        /// </summary>
        UppercaseRoman = 1,
        /// <summary>
        /// Page numbers are sequential lowercase roman numerals(i,ii,iii...).
        /// </summary>
        LowercaseRoman = 2,
        /// <summary>
        /// Page numbers are sequential uppercase letters(A,B,C...).
        /// </summary>
        UppercaseLetter = 3,
        /// <summary>
        /// Page numbers are sequential lowercase letters(a,b,c...).
        /// </summary>
        LowercaseLetter = 4
    }

    /// <summary>
    /// Only 0 and 2 are named; a cast from any other integer, 1 included, matches neither member.
    /// </summary>
    public enum PageOrientation
    {
        Portrait = 0,
        Landscape = 2
    }

    /// <summary>
    /// Only TableNormal has an explicit value. Each later member is one more than the one before,
    /// so TableGrid is 1 and TableWeb3, the last, is 142. Removing or inserting a member renumbers
    /// everything after it.
    /// </summary>
    public enum TableStyleIdentifier
    {
        TableNormal=0,
        TableGrid,
        /// <summary>
        /// Each family is a base style followed by Accent1 to Accent6, seven values in a row:
        /// LightShading is 2, LightList 9, LightGrid 16, MediumShading1 23.
        /// </summary>
        LightShading,
        LightShadingAccent1,
        LightShadingAccent2,
        LightShadingAccent3,
        LightShadingAccent4,
        LightShadingAccent5,
        LightShadingAccent6,
        LightList,
        LightListAccent1,
        LightListAccent2,
        LightListAccent3,
        LightListAccent4,
        LightListAccent5,
        LightListAccent6,
        LightGrid,
        LightGridAccent1,
        LightGridAccent2,
        LightGridAccent3,
        LightGridAccent4,
        LightGridAccent5,
        LightGridAccent6,
        MediumShading1,
        MediumShading1Accent1,
        MediumShading1Accent2,
        MediumShading1Accent3,
        MediumShading1Accent4,
        MediumShading1Accent5,
        MediumShading1Accent6,
        MediumShading2,
        MediumShading2Accent1,
        MediumShading2Accent2,
        MediumShading2Accent3,
        MediumShading2Accent4,
        MediumShading2Accent5,
        MediumShading2Accent6,
        MediumList1,
        MediumList1Accent1,
        MediumList1Accent2,
        MediumList1Accent3,
        MediumList1Accent4,
        MediumList1Accent5,
        MediumList1Accent6,
        MediumList2,
        MediumList2Accent1,
        MediumList2Accent2,
        MediumList2Accent3,
        MediumList2Accent4,
        MediumList2Accent5,
        MediumList2Accent6,
        MediumGrid1,
        MediumGrid1Accent1,
        MediumGrid1Accent2,
        MediumGrid1Accent3,
        MediumGrid1Accent4,
        MediumGrid1Accent5,
        MediumGrid1Accent6,
        MediumGrid2,
        MediumGrid2Accent1,
        MediumGrid2Accent2,
        MediumGrid2Accent3,
        MediumGrid2Accent4,
        MediumGrid2Accent5,
        MediumGrid2Accent6,
        MediumGrid3,
        MediumGrid3Accent1,
        MediumGrid3Accent2,
        MediumGrid3Accent3,
        MediumGrid3Accent4,
        MediumGrid3Accent5,
        MediumGrid3Accent6,
        DarkList,
        DarkListAccent1,
        DarkListAccent2,
        DarkListAccent3,
        DarkListAccent4,
        DarkListAccent5,
        DarkListAccent6,
        ColorfulShading,
        ColorfulShadingAccent1,
        ColorfulShadingAccent2,
        ColorfulShadingAccent3,
        ColorfulShadingAccent4,
        ColorfulShadingAccent5,
        ColorfulShadingAccent6,
        ColorfulList,
        ColorfulListAccent1,
        ColorfulListAccent2,
        ColorfulListAccent3,
        ColorfulListAccent4,
        ColorfulListAccent5,
        ColorfulListAccent6,
        ColorfulGrid,
        ColorfulGridAccent1,
        ColorfulGridAccent2,
        ColorfulGridAccent3,
        ColorfulGridAccent4,
        ColorfulGridAccent5,
        ColorfulGridAccent6,
        /// <summary>
        /// The accent families end here; from Table3Deffects1, value 100, each member is a single
        /// named style.
        /// </summary>
        Table3Deffects1,
        Table3Deffects2,
        Table3Deffects3,
        TableClassic1,
        TableClassic2,
        TableClassic3,
        TableClassic4,
        TableColorful1,
        TableColorful2,
        TableColorful3,
        TableColumns1,
        TableColumns2,
        TableColumns3,
        TableColumns4,
        TableColumns5,
        TableContemporary,
        TableElegant,
        TableGrid1,
        TableGrid2,
        TableGrid3,
        TableGrid4,
        TableGrid5,
        TableGrid6,
        TableGrid7,
        TableGrid8,
        TableList1,
        TableList2,
        TableList3,
        TableList4,
        TableList5,
        TableList6,
        TableList7,
        TableList8,
        TableProfessional,
        TableSimple1,
        TableSimple2,
        TableSimple3,
        TableSubtle1,
        TableSubtle2,
        TableTheme,
        TableWeb1,
        TableWeb2,
        TableWeb3        
    }
}
