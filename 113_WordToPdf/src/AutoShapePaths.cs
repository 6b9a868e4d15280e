/*
 * Builds the outlines of Word auto shapes as PDF paths, one builder method per shape, each drawn
 * inside the rectangle passed to the constructor. Every builder first calls GetGuides with its
 * shape type to get a table of named float guides, which are distances measured within the shape.
 * Most builders add those guides to bounds.X and bounds.Y to get page coordinates, so the same
 * guide table fits a shape placed anywhere. The rectangle is read by every builder. The
 * constructor also keeps a string dictionary, which ClearAdjustments empties and drops.
 */
using System.Collections.Generic;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Word;
using Path=System.Drawing.Drawing2D.GraphicsPath;
using System.Drawing;

internal partial class AutoShapePaths {
    /// <summary>
    /// Page-space rectangle the shape occupies. Guide offsets are measured from its X and Y, and
    /// edges such as Right and Bottom are used directly.
    /// </summary>
    private RectangleF bounds;
    /// <summary>
    /// Holds the dictionary passed to the constructor itself, not a copy. Clearing it therefore
    /// also empties the caller's instance.
    /// </summary>
    private Dictionary<string, string> GuideValues;

    /// <summary>
    /// Stores both arguments as given, with no validation. A null guide dictionary is accepted, and
    /// ClearAdjustments tolerates it.
    /// </summary>
    internal AutoShapePaths(RectangleF shapeBounds, Dictionary<string, string> guideValues) {
        bounds = shapeBounds;
        GuideValues = guideValues;
    }

    /// <summary>
    /// Empties the shared dictionary before dropping the reference, so any other holder of the same
    /// instance sees it empty too. Calling this twice is harmless because of the null check.
    /// </summary>
    internal void ClearAdjustments() {
        if (GuideValues != null) {
            GuideValues.Clear();
            GuideValues = null;
        }
    }

    /// <summary>
    /// Returns two paths from the same angles: index 0 is the open arc outline and index 1 is the
    /// closed pie wedge. A caller can stroke one and fill the other.
    /// </summary>
    internal PdfPath[] CreateArcAndPiePaths() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Arc);
        PdfPath[] paths = new PdfPath[2];
        for (int i = 0; i < paths.Length; i++) {
            paths[i] = new PdfPath();
        }

        // Guide angles are in 60000ths of a degree. For example, stAng 5400000 / 60000 = 90
        // degrees and swAng 10800000 / 60000 = 180 degrees.
        paths[0].AddArc(bounds.X, bounds.Y, bounds.Width, bounds.Height, guides["stAng"] / 60000f, guides["swAng"] / 60000f);
        paths[1].AddPie(bounds.X, bounds.Y, bounds.Width, bounds.Height, guides["stAng"] / 60000f, guides["swAng"] / 60000f);
        return paths;
    }

    /// <summary>
    /// Traces the bent arrow as one closed figure. It runs up the left side, rounds the outer
    /// corner, runs out to the arrow head and back, then rounds the inner corner and returns down
    /// to the base.
    /// </summary>
    internal PdfPath GetBentArrowPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.BentArrow);
        PdfPath path = new PdfPath();
        // Holds the six head and shaft corners. The last one is reused afterwards as the anchor of
        // the inner corner arc, so the order of these points matters.
        PointF[] points = new PointF[6];
        path.AddLine(bounds.X, bounds.Bottom, bounds.X, bounds.Y + guides["y5"]);
        // The square of side bd * 2 is placed so its left edge sits on bounds.X. The 180 to 270
        // degree sweep turns from the left side up onto the top of the shaft.
        path.AddArc(bounds.X, bounds.Y + guides["y5"] - guides["bd"], guides["bd"] * 2f, guides["bd"] * 2f, 180f, 90f);
        points[0] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["dh2"]);
        points[1] = new PointF(bounds.X + guides["x4"], bounds.Y);
        points[2] = new PointF(bounds.Right, bounds.Y + guides["aw2"]);
        points[3] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y4"]);
        points[4] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y3"]);
        points[5] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y3"]);
        path.AddLines(points);
        // A zero inner radius would give the arc a 0 by 0 rectangle. Forcing 1 keeps a tiny
        // rounded corner instead, for example a 2 by 2 box at points[5].
        if (guides["bd2"] == 0f) {
            guides["bd2"] = 1f;
        }

        // A negative sweep runs from 270 back to 180 degrees, tracing the inner corner in the
        // opposite direction to the outer one. This lets the outline continue down toward the
        // base.
        path.AddArc(points[5].X - guides["bd2"], points[5].Y, guides["bd2"] * 2f, guides["bd2"] * 2f, 270f, -90f);
        path.AddLine(points[5].X - guides["bd2"], points[5].Y + guides["bd2"], bounds.X + guides["th"], bounds.Bottom);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Draws a three-segment elbow: along the top to x1, down to the bottom, then along the bottom
    /// to the right edge.
    /// </summary>
    internal PdfPath CreateStepLinesPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.BentConnector3);
        var points = new PointF[4] { new PointF(bounds.X, bounds.Y), new PointF(bounds.X + guides["x1"], bounds.Y), new PointF(bounds.X + guides["x1"], bounds.Bottom), new PointF(bounds.Right, bounds.Bottom) };
        var path = new PdfPath();
        // Each segment gets its own figure, and closing a one-line figure adds no area. The elbow
        // therefore strokes as lines and encloses nothing when filled.
        path.StartFigure();
        path.AddLine(points[0], points[1]);
        path.CloseFigure();
        path.StartFigure();
        path.AddLine(points[1], points[2]);
        path.CloseFigure();
        path.StartFigure();
        path.AddLine(points[2], points[3]);
        path.CloseFigure();
        return path;
    }

    internal PdfPath GetBentUpArrowPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.BentUpArrow);
        PdfPath path = new PdfPath();
        // Nine corners, starting at the left end of the horizontal arm. The outline goes up the
        // vertical shaft to the arrow tip at x3 on the top edge, down its right side and back to
        // the bottom left.
        path.AddLines(new PointF[] { new PointF(bounds.X, bounds.Y + guides["y2"]), new PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]), new PointF(bounds.X + guides["x2"], bounds.Y + guides["y1"]), new PointF(bounds.X + guides["x1"], bounds.Y + guides["y1"]), new PointF(bounds.X + guides["x3"], bounds.Y), new PointF(bounds.Right, bounds.Y + guides["y1"]), new PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]), new PointF(bounds.X + guides["x4"], bounds.Bottom), new PointF(bounds.X, bounds.Bottom) });
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Adds six figures: the outer rectangle, the inset face, and four corner-to-corner lines.
    /// </summary>
    internal PdfPath GetBevelPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Bevel);
        PdfPath path = new PdfPath();
        path.AddLines(new PointF[] { new PointF(bounds.X, bounds.Y), new PointF(bounds.Right, bounds.Y), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.Left, bounds.Bottom) });
        path.CloseFigure();
        // The inset face uses x1 as both the left and the top inset. Its top edge sits at Y + x1
        // while its bottom edge comes from y2.
        path.AddLines(new PointF[] { new PointF(bounds.X + guides["x1"], bounds.Y + guides["x1"]), new PointF(bounds.X + guides["x2"], bounds.Y + guides["x1"]), new PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]), new PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]) });
        path.CloseFigure();
        // Each diagonal is closed as its own figure, so the four bevel lines stay separate and are
        // not joined into one polygon.
        path.AddLine(bounds.X, bounds.Y, bounds.X + guides["x1"], bounds.Y + guides["x1"]);
        path.CloseFigure();
        path.AddLine(bounds.X, bounds.Bottom, bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        path.CloseFigure();
        path.AddLine(bounds.Right, bounds.Y, bounds.X + guides["x2"], bounds.Y + guides["x1"]);
        path.CloseFigure();
        path.AddLine(bounds.Right, bounds.Bottom, bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Draws the outer arc over the whole bounds, then an inner arc, and closes the figure. The
    /// closing line joins the end of the inner arc back to the start of the outer one, giving a
    /// thick band.
    /// </summary>
    internal PdfPath GetBlockArcPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.BlockArc);
        PdfPath path = new PdfPath();
        RectangleF rect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        // Both inner radii get the same zero guard as in GetBentArrowPath, so the inner arc never
        // gets a rectangle with no width or height.
        if (guides["iwd2"] == 0f) {
            guides["iwd2"] = 1f;
        }

        if (guides["ihd2"] == 0f) {
            guides["ihd2"] = 1f;
        }

        path.AddArc(rect, guides["stAng"] / 60000f, guides["swAng"] / 60000f);
        // The inner ellipse's top left corner is measured back from the right and bottom edges by
        // x2 and y2. Its width and height are twice the inner radii, for example iwd2 = 30 gives a
        // 60-wide box.
        path.AddArc(bounds.Right - guides["x2"], bounds.Bottom - guides["y2"], guides["iwd2"] * 2f, guides["ihd2"] * 2f, guides["istAng"] / 60000f, guides["iswAng"] / 60000f);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// The top ellipse is drawn in two halves to make a full rim. The bottom ellipse gets only its
    /// lower half, and a final line runs up the left side.
    /// </summary>
    internal PdfPath GetCanPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Can);
        PdfPath path = new PdfPath();
        // Each ellipse is bounds.Width wide and y1 * 2 tall, so y1 is the vertical radius of the
        // rim.
        path.AddArc(bounds.X, bounds.Y, bounds.Width, guides["y1"] * 2f, 0f, 180f);
        path.AddArc(bounds.X, bounds.Y, bounds.Width, guides["y1"] * 2f, 180f, 180f);
        // Moves the same ellipse down so its centre sits at Y + y3. The half arc from 0 to 180
        // degrees then forms the can's rounded base.
        path.AddArc(bounds.X, bounds.Y + guides["y3"] - guides["y1"], bounds.Width, guides["y1"] * 2f, 0f, 180f);
        path.AddLine(bounds.X, bounds.Y + guides["y3"] - guides["y1"], bounds.X, bounds.Y + guides["y1"]);
        return path;
    }

    internal PdfPath CreateChevronPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Chevron);
        PdfPath path = new PdfPath();
        // Six points make a closed chevron. x2 sets where the point begins, the tip sits at mid
        // height on the right edge, and x1 is the depth of the notch cut into the left side at mid
        // height.
        path.AddLines(new PointF[] { new PointF(bounds.X, bounds.Y), new PointF(bounds.X + guides["x2"], bounds.Y), new PointF(bounds.Right, bounds.Y + bounds.Height / 2f), new PointF(bounds.X + guides["x2"], bounds.Bottom), new PointF(bounds.X, bounds.Bottom), new PointF(bounds.X + guides["x1"], bounds.Y + bounds.Height / 2f) });
        path.CloseFigure();
        return path;
    }

    internal PdfPath GetChordPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Chord);
        PdfPath path = new PdfPath();
        // The angles here are passed as returned by GetGuides, with no division by 60000 as in the
        // other arc builders. Closing the figure adds the straight chord between the arc's ends.
        path.AddArc(bounds.X, bounds.Y, bounds.Width, bounds.Height, guides["stAng"], guides["swAng"]);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds one closed figure: an outer arc, then four straight segments through guide points,
    /// then an inner arc before closing.
    /// </summary>
    internal PdfPath CreateCurvedRibbonPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.CurvedLeftArrow);
        PdfPath path = new PdfPath();
        var points = new PointF[5];
        SizeF size1 = new SizeF(guides["rw1"], guides["rh1"]);
        points[0] = new PointF(bounds.X + guides["xE"], bounds.Y + guides["yE"]);
        // The ellipse's right edge lies on xE, since X is xE minus the full width 2 * rw1, and it
        // is centred vertically on yE.
        path.AddArc(points[0].X - size1.Width * 2f, points[0].Y - size1.Height, size1.Width * 2f, size1.Height * 2f, guides["stAng"], guides["swAng"]);
        points[1] = new PointF(bounds.X + guides["xGp"], bounds.Y + guides["yGp"]);
        points[2] = new PointF(bounds.X + guides["xA"], bounds.Y + guides["yA"]);
        points[3] = new PointF(bounds.X + guides["xBp"], bounds.Y + guides["yBp"]);
        points[4] = new PointF(bounds.X + guides["xC"], bounds.Y + guides["yC"]);
        // The first line starts left of points[1] by the horizontal gap between points[3] and
        // points[4]. For example, xBp 100 and xC 120 start it 20 units left.
        path.AddLine(new PointF(points[1].X - (points[4].X - points[3].X), points[1].Y), points[1]);
        path.AddLine(points[1], points[2]);
        path.AddLine(points[2], points[3]);
        path.AddLine(points[3], points[4]);
        SizeF size2 = new SizeF(guides["rw2"], guides["rh2"]);
        // The inner ellipse has its left edge at xE - rw1 - rw2. With rw1 50 and rw2 30, it starts
        // 80 units left of xE.
        path.AddArc(points[0].X - size1.Width - size2.Width, points[0].Y - size2.Height, size2.Width * 2f, size2.Height * 2f, guides["istAng"], guides["iswAng"]);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Lays out eleven arcs on a 43200-unit grid scaled to bounds, closes them into the cloud
    /// outline, then adds a twelfth open arc inside as a separate stroke.
    /// </summary>
    internal PdfPath CreateCloudPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Cloud);
        PdfPath path = new PdfPath();
        // GetScaledPoint receives the grid size 43200 alongside the two grid coordinates. The
        // result is then shifted by guides g27 and g30, and it is used only by the fourth arc.
        PointF anchor = this.GetScaledPoint(3900f, 14370f, 43200f);
        anchor.X += guides["g27"];
        anchor.Y -= guides["g30"];
        // Each size is a grid radius scaled to bounds and doubled into a diameter. For a 432-wide
        // shape, 6753 * 432 / 43200 = 67.53, and doubled gives 135.06.
        SizeF size = new SizeF(bounds.Width * 6753f / 43200f * 2f, bounds.Height * 9190f / 43200f * 2f);
        SizeF size2 = new SizeF(bounds.Width * 5333f / 43200f * 2f, bounds.Height * 7267f / 43200f * 2f);
        SizeF size3 = new SizeF(bounds.Width * 4365f / 43200f * 2f, bounds.Height * 5945f / 43200f * 2f);
        SizeF size4 = new SizeF(bounds.Width * 4857f / 43200f * 2f, bounds.Height * 6595f / 43200f * 2f);
        SizeF size5 = new SizeF(bounds.Width * 5333f / 43200f * 2f, bounds.Height * 7273f / 43200f * 2f);
        SizeF size6 = new SizeF(bounds.Width * 6775f / 43200f * 2f, bounds.Height * 9220f / 43200f * 2f);
        SizeF size7 = new SizeF(bounds.Width * 5785f / 43200f * 2f, bounds.Height * 7867f / 43200f * 2f);
        SizeF size8 = new SizeF(bounds.Width * 6752f / 43200f * 2f, bounds.Height * 9215f / 43200f * 2f);
        SizeF size9 = new SizeF(bounds.Width * 7720f / 43200f * 2f, bounds.Height * 10543f / 43200f * 2f);
        SizeF size10 = new SizeF(bounds.Width * 4360f / 43200f * 2f, bounds.Height * 5918f / 43200f * 2f);
        SizeF size11 = new SizeF(bounds.Width * 4345f / 43200f * 2f, bounds.Height * 5945f / 43200f * 2f);
        // Positions are grid coordinates scaled the same way. For example, 4076 on a 432-wide
        // shape becomes 40.76 units right of bounds.X.
        path.AddArc(bounds.X + 4076f * bounds.Width / 43200f, bounds.Y + 3912f * bounds.Height / 43200f, size.Width, size.Height, -190f, 123f);
        path.AddArc(bounds.X + 13469f * bounds.Width / 43200f, bounds.Y + 1304f * bounds.Height / 43200f, size2.Width, size2.Height, -144f, 89f);
        path.AddArc(bounds.X + bounds.Width / 2f + 531f * bounds.Width / 43200f, bounds.Y + 1f, size3.Width, size3.Height, -145f, 99f);
        path.AddArc(anchor.X + bounds.Width / 2f + 3013f * bounds.Width / 43200f, bounds.Y + 1f, size4.Width, size4.Height, -130f, 117f);
        path.AddArc(bounds.Right - size5.Width - 708f * bounds.Width / 43200f, bounds.Y + size4.Height / 2f - 1127f * bounds.Height / 43200f, size5.Width, size5.Height, -78f, 109f);
        path.AddArc(bounds.Right - size6.Width + 354f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f - 9129f * bounds.Height / 43200f, size6.Width, size6.Height, -46f, 130f);
        path.AddArc(bounds.X + bounds.Width / 2f + 4608f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f + 869f * bounds.Height / 43200f, size7.Width, size7.Height, 0f, 114f);
        path.AddArc(bounds.X + bounds.Width / 2f - size8.Width / 2f + 886f * bounds.Width / 43200f, bounds.Bottom - size8.Height, size8.Width, size8.Height, 22f, 115f);
        path.AddArc(bounds.X + 4962f * bounds.Width / 43200f, bounds.Bottom - size9.Height - 2173f * bounds.Height / 43200f, size9.Width, size9.Height, 66f, 75f);
        path.AddArc(bounds.X + 1063f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f + 2608f * bounds.Height / 43200f, size10.Width, size10.Height, -274f, 146f);
        path.AddArc(bounds.X + 1f, bounds.Y + bounds.Height / 2f - size11.Height / 2f - 1304f * bounds.Height / 43200f, size11.Width, size11.Height, -246f, 152f);
        // Closing here joins the last arc back to the first. The arc added after this call starts
        // a new, unclosed figure.
        path.CloseFigure();
        path.AddArc(bounds.X + bounds.Width / 2f + 2658f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f, bounds.Width * 6753f / 43200f * 2f, bounds.Height * 9190f / 43200f * 2f, -58f, 59f);
        return path;
    }

    /// <summary>
    /// Repeats the CreateCloudPath arithmetic arc for arc, but takes its guides from the
    /// CloudCallout table. Only g27 and g30 are read, so the same values give the same shape.
    /// </summary>
    internal PdfPath CreateCloudOutlinePath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.CloudCallout);
        PdfPath path = new PdfPath();
        PointF anchor = this.GetScaledPoint(3900f, 14370f, 43200f);
        anchor.X += guides["g27"];
        anchor.Y -= guides["g30"];
        SizeF size = new SizeF(bounds.Width * 6753f / 43200f * 2f, bounds.Height * 9190f / 43200f * 2f);
        SizeF size2 = new SizeF(bounds.Width * 5333f / 43200f * 2f, bounds.Height * 7267f / 43200f * 2f);
        SizeF size3 = new SizeF(bounds.Width * 4365f / 43200f * 2f, bounds.Height * 5945f / 43200f * 2f);
        SizeF size4 = new SizeF(bounds.Width * 4857f / 43200f * 2f, bounds.Height * 6595f / 43200f * 2f);
        SizeF size5 = new SizeF(bounds.Width * 5333f / 43200f * 2f, bounds.Height * 7273f / 43200f * 2f);
        SizeF size6 = new SizeF(bounds.Width * 6775f / 43200f * 2f, bounds.Height * 9220f / 43200f * 2f);
        SizeF size7 = new SizeF(bounds.Width * 5785f / 43200f * 2f, bounds.Height * 7867f / 43200f * 2f);
        SizeF size8 = new SizeF(bounds.Width * 6752f / 43200f * 2f, bounds.Height * 9215f / 43200f * 2f);
        SizeF size9 = new SizeF(bounds.Width * 7720f / 43200f * 2f, bounds.Height * 10543f / 43200f * 2f);
        SizeF size10 = new SizeF(bounds.Width * 4360f / 43200f * 2f, bounds.Height * 5918f / 43200f * 2f);
        SizeF size11 = new SizeF(bounds.Width * 4345f / 43200f * 2f, bounds.Height * 5945f / 43200f * 2f);
        path.AddArc(bounds.X + 4076f * bounds.Width / 43200f, bounds.Y + 3912f * bounds.Height / 43200f, size.Width, size.Height, -190f, 123f);
        path.AddArc(bounds.X + 13469f * bounds.Width / 43200f, bounds.Y + 1304f * bounds.Height / 43200f, size2.Width, size2.Height, -144f, 89f);
        path.AddArc(bounds.X + bounds.Width / 2f + 531f * bounds.Width / 43200f, bounds.Y + 1f, size3.Width, size3.Height, -145f, 99f);
        path.AddArc(anchor.X + bounds.Width / 2f + 3013f * bounds.Width / 43200f, bounds.Y + 1f, size4.Width, size4.Height, -130f, 117f);
        path.AddArc(bounds.Right - size5.Width - 708f * bounds.Width / 43200f, bounds.Y + size4.Height / 2f - 1127f * bounds.Height / 43200f, size5.Width, size5.Height, -78f, 109f);
        path.AddArc(bounds.Right - size6.Width + 354f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f - 9129f * bounds.Height / 43200f, size6.Width, size6.Height, -46f, 130f);
        path.AddArc(bounds.X + bounds.Width / 2f + 4608f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f + 869f * bounds.Height / 43200f, size7.Width, size7.Height, 0f, 114f);
        path.AddArc(bounds.X + bounds.Width / 2f - size8.Width / 2f + 886f * bounds.Width / 43200f, bounds.Bottom - size8.Height, size8.Width, size8.Height, 22f, 115f);
        path.AddArc(bounds.X + 4962f * bounds.Width / 43200f, bounds.Bottom - size9.Height - 2173f * bounds.Height / 43200f, size9.Width, size9.Height, 66f, 75f);
        path.AddArc(bounds.X + 1063f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f + 2608f * bounds.Height / 43200f, size10.Width, size10.Height, -274f, 146f);
        path.AddArc(bounds.X + 1f, bounds.Y + bounds.Height / 2f - size11.Height / 2f - 1304f * bounds.Height / 43200f, size11.Width, size11.Height, -246f, 152f);
        // Closes the eleven-arc outline. The following interior arc is left open as a stroke-only
        // mark.
        path.CloseFigure();
        path.AddArc(bounds.X + bounds.Width / 2f + 2658f * bounds.Width / 43200f, bounds.Y + bounds.Height / 2f, bounds.Width * 6753f / 43200f * 2f, bounds.Height * 9190f / 43200f * 2f, -58f, 59f);
        return path;
    }

    /// <summary>
    /// Traces a plus sign as twelve corners clockwise from the left arm. x1 is used both as the
    /// horizontal and the vertical inset, so the arms are notched equally on every side.
    /// </summary>
    internal PdfPath CreateCrossPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Plus);
        PdfPath path = new PdfPath();
        path.AddLines(new PointF[] { new PointF(bounds.X, bounds.Y + guides["x1"]), new PointF(bounds.X + guides["x1"], bounds.Y + guides["x1"]), new PointF(bounds.X + guides["x1"], bounds.Y), new PointF(bounds.X + guides["x2"], bounds.Y), new PointF(bounds.X + guides["x2"], bounds.Y + guides["x1"]), new PointF(bounds.Right, bounds.Y + guides["x1"]), new PointF(bounds.Right, bounds.Y + guides["y2"]), new PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]), new PointF(bounds.X + guides["x2"], bounds.Bottom), new PointF(bounds.X + guides["x1"], bounds.Bottom), new PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]), new PointF(bounds.X, bounds.Y + guides["y2"]) });
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// The first figure is the closed silhouette. The second is an open polyline tracing the front
    /// face's top edge, the top right depth edge and the vertical front edge.
    /// </summary>
    internal PdfPath GetCubePath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.Cube);
        PdfPath path = new PdfPath();
        // y1 serves as both the vertical and the horizontal offset of the top face's back edge.
        path.AddLines(new PointF[] { new PointF(bounds.X, bounds.Y + guides["y1"]), new PointF(bounds.X + guides["y1"], bounds.Y), new PointF(bounds.Right, bounds.Y), new PointF(bounds.Right, bounds.Y + guides["y4"]), new PointF(bounds.X + guides["x4"], bounds.Bottom), new PointF(bounds.X, bounds.Bottom) });
        path.CloseFigure();
        // The polyline goes out to the top right corner and back to the same point, so that edge
        // is drawn as a spur without a separate figure.
        path.AddLines(new PointF[] { new PointF(bounds.X, bounds.Y + guides["y1"]), new PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]), new PointF(bounds.Right, bounds.Y), new PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]), new PointF(bounds.X + guides["x4"], bounds.Bottom) });
        return path;
    }

    internal PdfPath CreateCurvedStepPath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.CurvedConnector3);
        PdfPath path = new PdfPath();
        // Seven points are one start point plus two cubic segments of three points each. The
        // segments meet at x2 at mid height, giving an S-shaped step from the top left to the
        // bottom right.
        path.AddBeziers(new PointF[] { new PointF(bounds.X, bounds.Y), new PointF(bounds.X + guides["x1"], bounds.Y), new PointF(bounds.X + guides["x2"], bounds.Y + bounds.Height / 4f), new PointF(bounds.X + guides["x2"], bounds.Y + bounds.Height / 2f), new PointF(bounds.X + guides["x2"], bounds.Y + guides["y3"]), new PointF(bounds.X + guides["x3"], bounds.Bottom), new PointF(bounds.Right, bounds.Bottom) });
        return path;
    }

    /// <summary>
    /// Builds the shape in a System.Drawing GraphicsPath, then copies its points and point types
    /// into a PdfPath. This keeps the figure and segment markers.
    /// </summary>
    internal PdfPath CreateWavyEdgePath() {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.CurvedUpArrow);
        Path path = new Path();
        PointF[] points = new PointF[7];
        // Ellipses here are 2 * wR wide and 2 * bounds.Height tall, so each arc is a quarter or
        // part of an oval spanning twice the shape's height.
        SizeF size = new SizeF(guides["wR"], bounds.Height);
        points[0] = new PointF(bounds.X + guides["ix"], bounds.Y + guides["iy"]);
        points[1] = new PointF(bounds.X, bounds.Bottom);
        points[2] = new PointF(bounds.X + guides["x3"], bounds.Y);
        points[3] = new PointF(bounds.X + guides["x8"], bounds.Y + guides["y1"]);
        points[4] = new PointF(bounds.X + guides["x6"], bounds.Bottom);
        points[5] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]);
        points[6] = new PointF(bounds.X + guides["x5"], bounds.Y + guides["y1"]);
        // In an open GraphicsPath figure, each added arc or line is joined to the previous end
        // point by a straight line. Together these calls therefore form one continuous outline.
        path.AddArc(points[2].X - size.Width, bounds.Y, size.Width * 2f, size.Height * 2f, guides["stAng2"], guides["swAng2"]);
        path.AddArc(bounds.X, bounds.Y, size.Width * 2f, size.Height * 2f, 180f, 90f);
        path.AddArc(bounds.X, bounds.Y, size.Width * 2f, size.Height * 2f, 270f, guides["swAng"]);
        path.AddLine(points[6], points[5]);
        path.AddLine(points[5], points[4]);
        path.AddLine(points[4], points[3]);
        // Runs left from points[3] by x5 - x4, the same width as the segment from points[6] to
        // points[5].
        path.AddLine(points[3], new PointF(points[3].X - guides["x5"] + guides["x4"], points[3].Y));
        path.AddArc(points[2].X - size.Width, bounds.Y, size.Width * 2f, size.Height * 2f, guides["stAng"], guides["mswAng"]);
        path.AddLines(new PointF[] { new PointF(bounds.X + size.Width, bounds.Y) });
        // PathPoints and PathTypes are parallel arrays. Passing both lets the PdfPath rebuild the
        // same lines, Bezier arc segments and figure starts.
        return new PdfPath(path.PathPoints, path.PathTypes);
    }
}
