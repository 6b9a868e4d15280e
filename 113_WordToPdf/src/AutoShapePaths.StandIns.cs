// Written for the preset shape outlines the renderer's dispatcher (WordPdfRenderer.FontsAndShapePaths.cs) names and no file draws.
// No reader of the Word unit produces these shapes (the DrawingML shape model of ShapeModel.cs is filled by none),
// so each is the plain stand-in: the shape's box as a rectangle outline. The name each case calls is kept; the
// shape it draws for is the dispatcher's case, given beside it.
using ComponentPro.Pdf.Graphics;

internal partial class AutoShapePaths
{
    /// <summary>The stand-in outline: the shape's box.</summary>
    private PdfPath CreateBoundsOutline()
    {
        PdfPath path = new PdfPath();
        path.AddRectangle(bounds);
        return path;
    }

    internal PdfPath CreateRoundRectPath() { return CreateBoundsOutline(); }               // RoundedRectangle
    internal PdfPath CreatePentagonPath() { return CreateBoundsOutline(); }                // RegularPentagon
    internal PdfPath CreateHeartPath() { return CreateBoundsOutline(); }                   // Heart
    internal PdfPath CreateSquareBracketPath() { return CreateBoundsOutline(); }           // LeftBracket
    internal PdfPath CreateScrollHorizontalPath() { return CreateBoundsOutline(); }        // RightBracket
    internal PdfPath CreateLeftBracePath() { return CreateBoundsOutline(); }               // LeftBrace
    internal PdfPath CreateScrollVerticalPath() { return CreateBoundsOutline(); }          // RightBrace
    internal PdfPath CreateArrowHeadPath() { return CreateBoundsOutline(); }               // RightArrow
    internal PdfPath CreateCornerCrossPath() { return CreateBoundsOutline(); }             // QuadArrow
    internal PdfPath CreateArrowPath() { return CreateBoundsOutline(); }                   // RightArrowCallout
    internal PdfPath CreateLeftRightArrowCalloutPath() { return CreateBoundsOutline(); }   // LeftRightArrowCallout
    internal PdfPath CreateCrossPath2() { return CreateBoundsOutline(); }                  // QuadArrowCallout
    internal PdfPath CreatePredefinedProcessPath() { return CreateBoundsOutline(); }       // FlowChartPredefinedProcess
    internal PdfPath CreateTerminatorPath() { return CreateBoundsOutline(); }              // FlowChartTerminator
    internal PdfPath CreateDownRibbonPath() { return CreateBoundsOutline(); }              // DownRibbon
    internal PdfPath BuildVerticalScrollPath() { return CreateBoundsOutline(); }           // VerticalScroll
    internal PdfPath[] BuildHorizontalScrollPaths() { return new PdfPath[] { CreateBoundsOutline() }; } // HorizontalScroll
    internal PdfPath CreateSingleWavePath() { return CreateBoundsOutline(); }              // Wave
    internal PdfPath CreateFoldedCornerPath() { return CreateBoundsOutline(); }            // RectangularCallout
    internal PdfPath CreateWavePath() { return CreateBoundsOutline(); }                    // RoundedRectangularCallout
    internal PdfPath CreateAccentCallout2Path() { return CreateBoundsOutline(); }          // LineCallout2(Border)AndAccentBar
    internal PdfPath CreateSnipTopRectPath() { return CreateBoundsOutline(); }             // RoundSingleCornerRectangle
    internal PdfPath CreateRoundedTopRectPath() { return CreateBoundsOutline(); }          // RoundSameSideCornerRectangle
    internal PdfPath CreateRoundedSidePath() { return CreateBoundsOutline(); }             // RoundDiagonalCornerRectangle
    internal PdfPath CreateHalfFramePath() { return CreateBoundsOutline(); }               // HalfFrame
}
