// Stand-in for the public enums of the ComponentPro.Excel library (in no part), with the members and the several
// spellings (Excel97To2003, Version97To2003, Excel97, XL97; Row, pivRow ...) that the samples 130/131/133 and 058's
// pages use; the values are the file format's own where it has one (palette indexes, paper sizes).
namespace ComponentPro.Excel
{
    public enum ExcelVersion
    {
        Excel97To2003, Excel2007, Excel2010, Excel2013, Excel2016,
        Version97To2003 = Excel97To2003, Version2007 = Excel2007, Version2010 = Excel2010,
        Excel97 = Excel97To2003, XL97 = Excel97To2003, XL2007 = Excel2007, XL2010 = Excel2010
    }

    public enum LoadFormat { Excel97To2003, Excel2007, Excel2010, Excel2013, Excel2016 }

    /// <summary>Palette indexes of the file format (8 black ... 13 yellow).</summary>
    public enum ExcelStandardColor
    {
        Black = 8, White = 9, Red = 10, BrightGreen = 11, Blue = 12, Yellow = 13, Pink = 14, Turquoise = 15,
        DarkRed = 16, Green = 17, DarkBlue = 18, DarkYellow = 19, Violet = 20, Teal = 21, Gray25 = 22, Gray50 = 23
    }

    /// <summary>The format's paper size codes.</summary>
    public enum ExcelPaperSize { PaperLetter = 1, PaperA3Sheet = 8, PaperA4 = 9, PaperA5 = 11 }

    public enum ExcelPattern { None, Solid, Gradient }
    public enum ShapeGradientShadingStyle { Horizontal, Vertical, DiagonalUp, DiagonalDown, FromCorner, FromCenter }
    public enum GradientShadingVariants { ShadingVariants1, ShadingVariants2, ShadingVariants3, ShadingVariants4 }
    public enum CellLineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double }
    public enum FindType { Text, Values, Formulas, Comments }
    public enum ExcelGroupBy { ByRows, ByColumns }
    public enum WorksheetVisibility { Visible, Hidden, VeryHidden }
    public enum HyperLinkType { None, Url, File, Unc, Document }
    public enum OleLinkType { Embed, Link }
    public enum ExcelImageFormat { Png, Jpeg, Gif, Bmp, Tiff }
    public enum CheckBoxState { Unchecked, Checked, Mixed }
    public enum ExportDataTableOptions { None, ColumnNames }
    public enum ChartType { Column, ColumnStacked, Bar, Line, Pie, PivotColumnClustered, PivotColumnStacked }

    public enum PivotAxisTypes { None, Row, Column, Page, Data, pivNone = None, pivRow = Row, pivColumn = Column, pivPage = Page, pivData = Data }
    public enum PivotSubtotalTypes { Sum, Count, Average, Max, Min, pivSum = Sum, pivCount = Count, pivAverage = Average, pivMax = Max, pivMin = Min }
}
