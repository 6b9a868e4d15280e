/*
 * Builds PDF vector outlines for a set of Word auto shapes, one method per shape, each returning a
 * newly created my.PdfPath. Every method measures from the class's shared bounds rectangle. Some
 * methods place points on a small integer grid through GetScaledPoint(x, y, n). Others offset from
 * bounds by named guide values in the dictionary that GetGuides returns for an AutoShapeType.
 * StartFigure and CloseFigure split each path into figures, so decoration strokes such as folds,
 * crossings or hidden edges stay apart from the main outline.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ComponentPro.Pdf;

using ComponentPro.Word;
using my = ComponentPro.Pdf.Graphics;

partial class AutoShapePaths
{
    /// <summary>
    /// Traces a ribbon outline from the Ribbon guide set (x2 to x10, y1 to y6, hR). Each rounded
    /// fold is an arc whose box is bounds.Width / 16 wide and hR * 2 tall. Each straight run stops
    /// bounds.Width / 32 short of its guide x, so it meets the arc box's centre line. For a width
    /// of 320, runs stop 10 short and arc boxes are 20 wide. pts holds the guide corners that the
    /// segments are measured from.
    /// </summary>
    internal my.PdfPath BuildLeftArrowPath()
    {
        Dictionary<string, float> adjVal = GetGuides(AutoShapeType.Ribbon);
        my.PdfPath path = new my.PdfPath();
        PointF[] pts = new PointF[23];
        pts[0] = new PointF(bounds.X, bounds.Y);
        pts[1] = new PointF(bounds.X + adjVal["x4"], bounds.Y);
        path.AddLine(pts[0], new PointF(pts[1].X - bounds.Width / 32, pts[1].Y));
        // The box spans pts[1].X - Width / 16 to pts[1].X, so its centre x is where the previous
        // line ended. The next line starts at the box's bottom centre, Y + hR * 2, which is where
        // a sweep from 270 by 180 (ending at 90) finishes.
        path.AddArc(pts[1].X - bounds.Width / 32 * 2, pts[1].Y, bounds.Width / 32 * 2, adjVal["hR"] * 2, 270, 180);
        pts[2] = new PointF(bounds.X + adjVal["x3"], bounds.Y + adjVal["y1"]);
        path.AddLine(new PointF(pts[1].X - bounds.Width / 32, pts[1].Y + adjVal["hR"] * 2), new PointF(pts[2].X + bounds.Width / 32, pts[2].Y));
        // Negative sweeps turn the opposite way to positive ones, so neighbouring folds curl in
        // opposite directions.
        path.AddArc(pts[2].X, pts[2].Y, bounds.Width / 32 * 2, adjVal["hR"] * 2, 270, -180);
        pts[3] = new PointF(bounds.X + adjVal["x8"], bounds.Y + adjVal["y2"]);
        path.AddLine(new PointF(pts[2].X + bounds.Width / 32, pts[2].Y + adjVal["hR"] * 2), new PointF(pts[3].X - bounds.Width / 32, pts[3].Y));
        path.AddArc(pts[3].X - bounds.Width / 32 * 2, pts[3].Y - adjVal["hR"] * 2, bounds.Width / 32 * 2, adjVal["hR"] * 2, 90, -180);
        pts[4] = new PointF(bounds.X + adjVal["x7"], bounds.Y + adjVal["y1"]);
        path.AddLine(new PointF(pts[3].X - bounds.Width / 32, pts[3].Y - adjVal["hR"] * 2), new PointF(pts[4].X + bounds.Width / 32, pts[4].Y));
        path.AddArc(pts[4].X, pts[4].Y - adjVal["hR"] * 2, bounds.Width / 32 * 2, adjVal["hR"] * 2, 90, 180);
        pts[5] = new PointF(bounds.Right, bounds.Y);
        path.AddLine(new PointF(pts[4].X + bounds.Width / 32, pts[4].Y - adjVal["hR"] * 2), pts[5]);
        pts[6] = new PointF(bounds.X + adjVal["x10"], bounds.Y + adjVal["y3"]);
        path.AddLine(pts[5], pts[6]);
        pts[7] = new PointF(bounds.Right, bounds.Y + adjVal["y4"]);
        path.AddLine(pts[6], pts[7]);
        pts[8] = new PointF(bounds.X + adjVal["x9"], bounds.Y + adjVal["y4"]);
        path.AddLine(pts[7], pts[8]);
        pts[9] = new PointF(bounds.X + adjVal["x9"], bounds.Y + adjVal["y5"]);
        path.AddLine(pts[8], pts[9]);
        path.AddArc(pts[9].X - bounds.Width / 32 * 2, pts[9].Y - adjVal["hR"], bounds.Width / 32 * 2, adjVal["hR"] * 2, 0, 90);
        pts[10] = new PointF(bounds.X + adjVal["x3"], bounds.Bottom);
        path.AddLine(new PointF(pts[9].X - bounds.Width / 32, pts[9].Y + adjVal["hR"]), new PointF(pts[10].X + bounds.Width / 32, pts[10].Y));
        path.AddArc(pts[10].X, pts[10].Y - adjVal["hR"] * 2, bounds.Width / 32 * 2, adjVal["hR"] * 2, 90, 90);
        pts[11] = new PointF(bounds.X + adjVal["x2"], bounds.Y + adjVal["y4"]);
        path.AddLine(new PointF(pts[10].X, pts[10].Y - adjVal["hR"]), pts[11]);
        pts[12] = new PointF(bounds.X, bounds.Y + adjVal["y4"]);
        path.AddLine(pts[11], pts[12]);
        // The left side goes in from (X, y4) to an eighth of the width at height y3, matching the
        // right-hand indent to (x10, y3). CloseFigure then returns to the top-left corner.
        pts[13] = new PointF(bounds.X + bounds.Width / 8, bounds.Y + adjVal["y3"]);
        path.AddLine(pts[12], pts[13]);
        path.CloseFigure();

        // After the outline is closed, four vertical fold strokes follow. x5 and x6 run from hR to
        // y2, and x2 and x9 run between y4 and y6. StartFigure before each stroke keeps it from
        // being joined to the previous one.
        pts[14] = new PointF(bounds.X + adjVal["x5"], bounds.Y + adjVal["hR"]);
        pts[15] = new PointF(bounds.X + adjVal["x5"], bounds.Y + adjVal["y2"]);
        path.AddLine(pts[14], pts[15]);
        path.StartFigure();
        pts[16] = new PointF(bounds.X + adjVal["x6"], bounds.Y + adjVal["y2"]);
        pts[17] = new PointF(bounds.X + adjVal["x6"], bounds.Y + adjVal["hR"]);
        path.AddLine(pts[16], pts[17]);
        path.StartFigure();
        pts[18] = new PointF(bounds.X + adjVal["x2"], bounds.Y + adjVal["y4"]);
        pts[19] = new PointF(bounds.X + adjVal["x2"], bounds.Y + adjVal["y6"]);
        path.AddLine(pts[18], pts[19]);
        path.StartFigure();
        pts[21] = new PointF(bounds.X + adjVal["x9"], bounds.Y + adjVal["y6"]);
        pts[22] = new PointF(bounds.X + adjVal["x9"], bounds.Y + adjVal["y4"]);
        path.AddLine(pts[21], pts[22]);

        return path;
    }

    /// <summary>
    /// Joins 24 vertices on a 21600-unit grid in order and closes back to the first. Each grid edge
    /// is reached once: x 0 at pts[19], x 21600 at pts[7], y 0 at pts[1] and y 21600 at pts[13].
    /// </summary>
    internal my.PdfPath TwentyFourPointStarPath()
    {
        GetGuides(AutoShapeType.IrregularSeal1);
        my.PdfPath path = new my.PdfPath();

        PointF[] pts = new PointF[24];
        pts[0] = GetScaledPoint(10800, 5800, 21600);
        pts[1] = GetScaledPoint(14522, 0, 21600);
        pts[2] = GetScaledPoint(14155, 5325, 21600);
        pts[3] = GetScaledPoint(18380, 4457, 21600);
        pts[4] = GetScaledPoint(16702, 7315, 21600);
        pts[5] = GetScaledPoint(21097, 8137, 21600);
        pts[6] = GetScaledPoint(17607, 10475, 21600);
        pts[7] = GetScaledPoint(21600, 13290, 21600);
        pts[8] = GetScaledPoint(16837, 12942, 21600);
        pts[9] = GetScaledPoint(18145, 18095, 21600);
        pts[10] = GetScaledPoint(14020, 14457, 21600);
        pts[11] = GetScaledPoint(13247, 19737, 21600);
        pts[12] = GetScaledPoint(10532, 14935, 21600);
        pts[13] = GetScaledPoint(8485, 21600, 21600);
        pts[14] = GetScaledPoint(7715, 15627, 21600);
        pts[15] = GetScaledPoint(4762, 17617, 21600);
        pts[16] = GetScaledPoint(5667, 13937, 21600);
        pts[17] = GetScaledPoint(135, 14587, 21600);
        pts[18] = GetScaledPoint(3722, 11775, 21600);
        pts[19] = GetScaledPoint(0, 8615, 21600);
        pts[20] = GetScaledPoint(4627, 7617, 21600);
        pts[21] = GetScaledPoint(370, 2295, 21600);
        pts[22] = GetScaledPoint(7312, 6320, 21600);
        pts[23] = GetScaledPoint(8352, 2295, 21600);

        path.AddLines(pts);
        path.CloseFigure();

        return path;
    }

    /// <summary>
    /// Same scheme with 28 vertices. The grid edges are reached at pts[21] (x 0), pts[5] (x 21600),
    /// pts[1] (y 0) and pts[17] (y 21600).
    /// </summary>
    internal my.PdfPath TwentyEightPointStarPath()
    {
        GetGuides(AutoShapeType.IrregularSeal2);
        my.PdfPath path = new my.PdfPath();

        PointF[] pts = new PointF[28];
        pts[0] = GetScaledPoint(11462, 4342, 21600);
        pts[1] = GetScaledPoint(14790, 0, 21600);
        pts[2] = GetScaledPoint(14525, 5777, 21600);
        pts[3] = GetScaledPoint(18007, 3172, 21600);
        pts[4] = GetScaledPoint(16380, 6532, 21600);
        pts[5] = GetScaledPoint(21600, 6645, 21600);
        pts[6] = GetScaledPoint(16985, 9402, 21600);
        pts[7] = GetScaledPoint(18270, 11290, 21600);
        pts[8] = GetScaledPoint(16380, 12310, 21600);
        pts[9] = GetScaledPoint(18877, 15632, 21600);
        pts[10] = GetScaledPoint(14640, 14350, 21600);
        pts[11] = GetScaledPoint(14942, 17370, 21600);
        pts[12] = GetScaledPoint(12180, 15935, 21600);
        pts[13] = GetScaledPoint(11612, 18842, 21600);
        pts[14] = GetScaledPoint(9872, 17370, 21600);
        pts[15] = GetScaledPoint(8700, 19712, 21600);
        pts[16] = GetScaledPoint(7527, 18125, 21600);
        pts[17] = GetScaledPoint(4917, 21600, 21600);
        pts[18] = GetScaledPoint(4805, 18240, 21600);
        pts[19] = GetScaledPoint(1285, 17825, 21600);
        pts[20] = GetScaledPoint(3330, 15370, 21600);
        pts[21] = GetScaledPoint(0, 12877, 21600);
        pts[22] = GetScaledPoint(3935, 11592, 21600);
        pts[23] = GetScaledPoint(1172, 8270, 21600);
        pts[24] = GetScaledPoint(5372, 7817, 21600);
        pts[25] = GetScaledPoint(4502, 3625, 21600);
        pts[26] = GetScaledPoint(8550, 6382, 21600);
        pts[27] = GetScaledPoint(9722, 1887, 21600);

        path.AddLines(pts);
        path.CloseFigure();

        return path;
    }

    internal my.PdfPath GetFlowChartAlternateProcessPath()
    {
        GetGuides(AutoShapeType.FlowChartAlternateProcess);
        my.PdfPath path = new my.PdfPath();
        // adj is twice the ssd6 constant and is the diameter of each corner arc. Each adj-by-adj
        // box sits flush in one corner of bounds, so an ssd6 of 10 gives 20-by-20 corners. The
        // four sweeps start at 180, 270, 0 and 90 and total 360 degrees.
        float adj = GetGuideConstant("ssd6") * 2;

        path.AddArc(bounds.X, bounds.Y, adj, adj, 180, 90);
        path.AddArc(bounds.Right - adj, bounds.Y, adj, adj, 270, 90);
        path.AddArc(bounds.Right - adj, bounds.Bottom - adj, adj, adj, 0, 90);
        path.AddArc(bounds.X, bounds.Bottom - adj, adj, adj, 90, 90);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// On a 5-unit grid the outline starts at (0,1) and goes to (1,0), along the top, down the
    /// right side and across the bottom. CloseFigure climbs the left side back to (0,1), which cuts
    /// one grid unit off the top-left corner.
    /// </summary>
    internal my.PdfPath SquareOutlinePath()
    {
        my.PdfPath path = new my.PdfPath();
        path.AddLine(GetScaledPoint(0, 1, 5), GetScaledPoint(1, 0, 5));
        path.AddLine(GetScaledPoint(1, 0, 5), GetScaledPoint(5, 0, 5));
        path.AddLine(GetScaledPoint(5, 0, 5), GetScaledPoint(5, 5, 5));
        path.AddLine(GetScaledPoint(5, 5, 5), GetScaledPoint(0, 5, 5));
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Vertices (0,0), (2,0), (1,1), (2,2), (0,2) and (1,1) on a 2-unit grid form two triangles
    /// meeting at the centre point. CloseFigure adds the last edge, from (1,1) back to (0,0).
    /// </summary>
    internal my.PdfPath ZigzagBowtiePath()
    {
        my.PdfPath path = new my.PdfPath();
        path.AddLine(GetScaledPoint(0, 0, 2), GetScaledPoint(2, 0, 2));
        path.AddLine(GetScaledPoint(2, 0, 2), GetScaledPoint(1, 1, 2));
        path.AddLine(GetScaledPoint(1, 1, 2), GetScaledPoint(2, 2, 2));
        path.AddLine(GetScaledPoint(2, 2, 2), GetScaledPoint(0, 2, 2));
        path.AddLine(GetScaledPoint(0, 2, 2), GetScaledPoint(1, 1, 2));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath RoundedFrameArcsPath()
    {
        my.PdfPath path = new my.PdfPath();
        // rc has the same position and size as bounds. The four quarter sweeps on it start at 180,
        // 270, 0 and 90, which together make one full ellipse.
        RectangleF rc = new RectangleF(new PointF(bounds.X, bounds.Y), new SizeF(bounds.Width, bounds.Height));

        path.AddArc(rc, 180, 90);
        path.AddArc(rc, 270, 90);
        path.AddArc(rc, 0, 90);
        path.AddArc(rc, 90, 90);

        return path;
    }

    /// <summary>
    /// rc's left edge is pt.X - Width / 2, which equals bounds.X, and its size equals bounds, so rc
    /// coincides with bounds. The half-ellipse sweep from 270 ends where the next line starts, at
    /// the bottom middle. With the top line and CloseFigure up the left edge, the shape is square
    /// on the left and round on the right. For bounds (0, 0, 100, 60), rc is (0, 0, 100, 60) and
    /// that line starts at (50, 60).
    /// </summary>
    internal my.PdfPath ArchedDoorPath()
    {
        my.PdfPath path = new my.PdfPath();
        path.AddLine(new PointF(bounds.X, bounds.Y), new PointF(bounds.X + bounds.Width / 2, bounds.Y));
        SizeF szGeo = new SizeF(bounds.Width, bounds.Height);
        PointF pt = new PointF(bounds.X + bounds.Width / 2, bounds.Y);

        RectangleF rc = new RectangleF(pt.X - szGeo.Width / 2, pt.Y, szGeo.Width, szGeo.Height);
        path.AddArc(rc, 270, 180);
        path.AddLine(new PointF(pt.X, pt.Y + szGeo.Height), new PointF(bounds.X, bounds.Bottom));

        path.CloseFigure();

        return path;
    }

    internal my.PdfPath DoubleArcBracePath()
    {
        my.PdfPath path = new my.PdfPath();
        // Each end ellipse is a third of the width wide and the full height tall. Its rectangle
        // extends a sixth of the width on each side of the centre point from GetScaledPoint.
        SizeF szArc = new SizeF(bounds.Width / 3f, bounds.Height);
        PointF pt = GetScaledPoint(5, 6, 6);
        RectangleF rcArc = new RectangleF(pt.X - szArc.Width / 2, pt.Y - szArc.Height, szArc.Width, szArc.Height);
        // This half of the right-end ellipse sits in its own figure, sweeping 90 to 270. The other
        // half, sweeping 270 to 450, continues the main outline after the top line.
        path.AddArc(rcArc, 90, 180);

        path.StartFigure();
        path.AddLine(GetScaledPoint(1, 0, 6), GetScaledPoint(5, 0, 6));
        pt = GetScaledPoint(5, 0, 6);

        // Same box size as the first arc, but it hangs downward from the top point (5,0) instead
        // of rising upward from the bottom point (5,6).
        rcArc = new RectangleF(pt.X - szArc.Width / 2, pt.Y, szArc.Width, szArc.Height);
        path.AddArc(rcArc, 270, 180);

        path.AddLine(new PointF(rcArc.X, rcArc.Y + szArc.Height), GetScaledPoint(1, 6, 6));
        pt = GetScaledPoint(1, 6, 6);
        rcArc = new RectangleF(pt.X - szArc.Width / 2, pt.Y - szArc.Height, szArc.Width, szArc.Height);
        // StartFigure keeps the left-end half ellipse off the line that arrives from the bottom.
        // No CloseFigure follows, so this figure stays open.
        path.StartFigure();
        path.AddArc(rcArc, 90, 180);

        return path;
    }

    /// <summary>
    /// Tab outline on a 6-unit grid. A slanted left edge runs from (0,3) to (1,0), then the top
    /// runs to (5,0). Next comes a half ellipse a third of the width wide and full height, centred
    /// on x of (5,0), sweeping from 270. The bottom line goes to (1,6), and CloseFigure climbs back
    /// to (0,3).
    /// </summary>
    internal my.PdfPath FlatTabPath()
    {
        my.PdfPath path = new my.PdfPath();
        path.AddLine(GetScaledPoint(0, 3, 6), GetScaledPoint(1, 0, 6));
        path.AddLine(GetScaledPoint(1, 0, 6), GetScaledPoint(5, 0, 6));
        path.AddArc(GetScaledPoint(5, 0, 6).X - bounds.Width / 6, GetScaledPoint(5, 0, 6).Y, bounds.Width / 3, bounds.Height, 270, 180);
        path.AddLine(new PointF(GetScaledPoint(5, 0, 6).X - bounds.Width / 6, GetScaledPoint(5, 0, 6).Y + bounds.Height), GetScaledPoint(1, 6, 6));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath CurledCornerPath()
    {
        my.PdfPath path = new my.PdfPath();
        path.AddLine(new PointF(bounds.X, bounds.Y), new PointF(bounds.Right, bounds.Y));
        // The right edge stops at 17322/21600 of the height, the same fraction as the curve's
        // start point (21600, 17322). For a height of 216 that is about 173.2.
        path.AddLine(new PointF(bounds.Right, bounds.Y), new PointF(bounds.Right, bounds.Y + bounds.Height * 17322 / 21600));

        PointF pt1 = GetScaledPoint(21600, 17322, 21600);
        PointF pt2 = GetScaledPoint(10800, 17322, 21600);
        // This control point's y of 23922 lies beyond the 21600 grid. A cubic curve passes only
        // through its end points, however, and this one peaks near 21300, inside the grid.
        PointF pt3 = GetScaledPoint(10800, 23922, 21600);
        PointF pt4 = GetScaledPoint(0, 20172, 21600);
        path.AddBezier(pt1, pt2, pt3, pt4);
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath TriangleOutlinePath()
    {
        my.PdfPath path = new my.PdfPath();
        // Three vertices on a 2-unit grid, (0,2), (1,0) and (2,2), with the apex at (1,0).
        // CloseFigure draws the edge from (2,2) back to (0,2).
        path.AddLine(GetScaledPoint(0, 2, 2), GetScaledPoint(1, 0, 2));
        path.AddLine(GetScaledPoint(1, 0, 2), GetScaledPoint(2, 2, 2));
        path.CloseFigure();

        return path;
    }

    internal my.PdfPath GridRectanglePath()
    {
        my.PdfPath path = new my.PdfPath();
        path.AddRectangle(bounds);
        // The rectangle is one figure. The vertical line an eighth of the width from the left and
        // the horizontal line an eighth of the height down are each closed as figures of their
        // own. For bounds 80 by 40 they sit at X + 10 and Y + 5.
        path.AddLine(new PointF(bounds.X + bounds.Width / 8f, bounds.Y), new PointF(bounds.X + bounds.Width / 8f, bounds.Bottom));
        path.CloseFigure();

        path.AddLine(new PointF(bounds.X, bounds.Y + bounds.Height / 8), new PointF(bounds.Right, bounds.Top + bounds.Height / 8));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath WavyBannerPath()
    {
        my.PdfPath path = new my.PdfPath();
        // Every arc box is the full width and a third of the height. Each is centred vertically on
        // its anchor row, so it reaches a sixth of the height above and below that row.
        SizeF szArc = new SizeF(bounds.Width, bounds.Height / 3f);
        PointF pt = GetScaledPoint(6, 1, 6);
        // This box ends at grid x 6, while the next one starts at grid x 0. Both have the same
        // size and row, so the top band is drawn as two half ellipses: this lower half on its own
        // figure, and the upper half that begins the outline.
        RectangleF rcArc = new RectangleF(pt.X - szArc.Width, pt.Y - szArc.Height / 2, szArc.Width, szArc.Height);
        path.AddArc(rcArc, 0, 180);

        path.StartFigure();
        pt = GetScaledPoint(0, 1, 6);
        rcArc = new RectangleF(pt.X, pt.Y - szArc.Height / 2, szArc.Width, szArc.Height);
        path.AddArc(rcArc, 180, 180);

        // The right side runs from the top box's lower right corner to (6,5), the centre row of
        // the bottom box. The lower half ellipse there and CloseFigure finish the outline.
        path.AddLine(new PointF(rcArc.X + rcArc.Width, rcArc.Y + szArc.Height), GetScaledPoint(6, 5, 6));
        pt = GetScaledPoint(6, 5, 6);
        rcArc = new RectangleF(pt.X - szArc.Width, pt.Y - szArc.Height / 2, szArc.Width, szArc.Height);
        path.AddArc(rcArc, 0, 180);
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath OpenTrianglePath()
    {
        my.PdfPath path = new my.PdfPath();
        // Four vertices on a 5-unit grid: the top edge slopes from (0,1) up to (5,0), so the left
        // side is one unit shorter than the right.
        path.AddLine(GetScaledPoint(0, 1, 5), GetScaledPoint(5, 0, 5));
        path.AddLine(GetScaledPoint(5, 0, 5), GetScaledPoint(5, 5, 5));
        path.AddLine(GetScaledPoint(5, 5, 5), GetScaledPoint(0, 5, 5));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath SlantedTrapezoidPath()
    {
        my.PdfPath path = new my.PdfPath();
        // Trapezoid: the top spans grid 0 to 5 and the bottom spans 1 to 4, so each side slants in
        // by one fifth of the width.
        path.AddLine(GetScaledPoint(0, 0, 5), GetScaledPoint(5, 0, 5));
        path.AddLine(GetScaledPoint(5, 0, 5), GetScaledPoint(4, 5, 5));
        path.AddLine(GetScaledPoint(4, 5, 5), GetScaledPoint(1, 5, 5));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath ThinTrianglePath()
    {
        my.PdfPath path = new my.PdfPath();
        // Triangle with its full-width edge on row 0 and its apex at (1,2) on the 2-unit grid.
        path.AddLine(GetScaledPoint(0, 0, 2), GetScaledPoint(2, 0, 2));
        path.AddLine(GetScaledPoint(2, 0, 2), GetScaledPoint(1, 2, 2));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath FoldedDocumentPath()
    {
        my.PdfPath path = new my.PdfPath();
        // The first figure is the front sheet on a 21600 grid: top edge at y 3675, right edge at x
        // 18595, and a wavy Bezier bottom. It is closed.
        path.AddLine(GetScaledPoint(0, 3675, 21600), GetScaledPoint(18595, 3675, 21600));
        path.AddLine(GetScaledPoint(18595, 3675, 21600), GetScaledPoint(18595, 18022, 21600));
        path.AddBezier(GetScaledPoint(18595, 18022, 21600), GetScaledPoint(9298, 18022, 21600), GetScaledPoint(9298, 23542, 21600), GetScaledPoint(0, 20782, 21600));
        path.CloseFigure();

        // The middle sheet begins at (1532, 3675) on the front sheet's top edge. Its curve ends at
        // (18595, 16352) on the front sheet's right edge, so only the part outside the front sheet
        // is stroked. The figure is ended by StartFigure rather than closed.
        path.AddLine(GetScaledPoint(1532, 3675, 21600), GetScaledPoint(1532, 1815, 21600));
        path.AddLine(GetScaledPoint(1532, 1815, 21600), GetScaledPoint(20000, 1815, 21600));
        path.AddLine(GetScaledPoint(20000, 1815, 21600), GetScaledPoint(20000, 16252, 21600));
        path.AddBezier(GetScaledPoint(20000, 16252, 21600), GetScaledPoint(19298, 16252, 21600), GetScaledPoint(18595, 16352, 21600), GetScaledPoint(18595, 16352, 21600));
        path.StartFigure();
        // The back sheet repeats the pattern one step further out. It starts at (2972, 1815) on
        // the middle sheet's top edge and ends at (20000, 14467) on the middle sheet's right edge.
        path.AddLine(GetScaledPoint(2972, 1815, 21600), GetScaledPoint(2972, 0, 21600));
        path.AddLine(GetScaledPoint(2972, 0, 21600), GetScaledPoint(21600, 0, 21600));
        path.AddLine(GetScaledPoint(21600, 0, 21600), GetScaledPoint(21600, 14392, 21600));
        path.AddBezier(GetScaledPoint(21600, 14392, 21600), GetScaledPoint(20800, 14392, 21600), GetScaledPoint(20000, 14467, 21600), GetScaledPoint(20000, 14467, 21600));

        return path;
    }

    internal my.PdfPath PentagonHousePath()
    {
        my.PdfPath path = new my.PdfPath();
        // Five vertices on a 10-unit grid: full width down to row 8 on both sides, meeting at the
        // point (5,10).
        path.AddLine(GetScaledPoint(0, 0, 10), GetScaledPoint(10, 0, 10));
        path.AddLine(GetScaledPoint(10, 0, 10), GetScaledPoint(10, 8, 10));
        path.AddLine(GetScaledPoint(10, 8, 10), GetScaledPoint(5, 10, 10));
        path.AddLine(GetScaledPoint(5, 10, 10), GetScaledPoint(0, 8, 10));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath OpenCapsulePath()
    {
        my.PdfPath path = new my.PdfPath();
        path.AddLine(GetScaledPoint(1, 0, 6), GetScaledPoint(6, 0, 6));
        // szArc works out to a third of the width by the full height.
        SizeF szArc = new SizeF(bounds.Width / 6 * 2, bounds.Height / 2 * 2);
        PointF pt = GetScaledPoint(6, 0, 6);
        RectangleF rcArc = new RectangleF(pt.X - szArc.Width / 2, pt.Y, szArc.Width, szArc.Height);
        // A sweep from 270 by -180 passes through 180. So does the sweep from 90 by +180 below, so
        // both ends bulge toward the same side.
        path.AddArc(rcArc, 270, -180);
        path.AddLine(new PointF(pt.X, pt.Y + szArc.Height), GetScaledPoint(1, 6, 6));

        pt = GetScaledPoint(1, 0, 6);
        rcArc = new RectangleF(pt.X - szArc.Width / 2, pt.Y, szArc.Width, szArc.Height);
        path.AddArc(rcArc, 90, 180);

        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// A vertical and a horizontal line through the centre are drawn as separate figures. Four
    /// quarter arcs on bounds, totalling 360 degrees, then form a closed ellipse. The StartFigure
    /// calls keep the two lines from joining each other or the arcs.
    /// </summary>
    internal my.PdfPath GetFlowChartOrPath()
    {
        my.PdfPath path = new my.PdfPath();

        GetGuides(AutoShapeType.FlowChartOr);

        path.AddLine(new PointF(bounds.X + bounds.Width / 2, bounds.Y), new PointF(bounds.X + bounds.Width / 2, bounds.Bottom));
        path.StartFigure();
        path.AddLine(new PointF(bounds.X, bounds.Y + bounds.Height / 2), new PointF(bounds.Right, bounds.Y + bounds.Height / 2));
        path.StartFigure();
        path.AddArc(bounds, 180, 90);
        path.AddArc(bounds, 270, 90);
        path.AddArc(bounds, 0, 90);
        path.AddArc(bounds, 90, 90);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// A rectangle plus two verticals, each an eighth of the width in from one side, each closed as
    /// its own figure. For a width of 80 they sit at X + 10 and Right - 10.
    /// </summary>
    internal my.PdfPath BuildBracketPath()
    {
        my.PdfPath path = new my.PdfPath();

        path.AddRectangle(bounds);
        path.AddLine(new PointF(bounds.X + bounds.Width / 8f, bounds.Y), new PointF(bounds.X + bounds.Width / 8f, bounds.Bottom));
        path.CloseFigure();

        path.AddLine(new PointF(bounds.Right - bounds.Width / 8, bounds.Y), new PointF(bounds.Right - bounds.Width / 8, bounds.Bottom));
        path.CloseFigure();

        return path;
    }

    internal my.PdfPath HexagonPath()
    {
        my.PdfPath path = new my.PdfPath();

        // Six vertices on a 10-unit grid. Side points sit at mid-height (0,5) and (10,5). The top
        // and bottom edges both span grid x 2 to 8.
        path.AddLine(GetScaledPoint(0, 5, 10), GetScaledPoint(2, 0, 10));
        path.AddLine(GetScaledPoint(2, 0, 10), GetScaledPoint(8, 0, 10));
        path.AddLine(GetScaledPoint(8, 0, 10), GetScaledPoint(10, 5, 10));
        path.AddLine(GetScaledPoint(10, 5, 10), GetScaledPoint(8, 10, 10));
        path.AddLine(GetScaledPoint(8, 10, 10), GetScaledPoint(2, 10, 10));
        path.CloseFigure();

        return path;
    }

    internal my.PdfPath ScalloppedRingPath()
    {
        my.PdfPath path = new my.PdfPath();
        // Each scallop box is Width * 5 / 20 * 2, half the width, by Height * 2 / 20 * 2, a fifth
        // of the height. For a shape 200 by 100 that is 100 by 20.
        RectangleF rc = new RectangleF(GetScaledPoint(0, 2, 20),
                                        new SizeF(bounds.Width * 5 / 20 * 2, bounds.Height * 2 / 20 * 2));
        path.AddArc(rc, 180, -180);

        // The second top box starts at the first box's right edge, so the two together span twice
        // half the width.
        PointF pt = new PointF(rc.X + rc.Width, rc.Y);
        rc = new RectangleF(pt, new SizeF(bounds.Width * 5 / 20 * 2, bounds.Height * 2 / 20 * 2));
        path.AddArc(rc, 180, 180);

        path.AddLine(new PointF(rc.X + rc.Width, rc.Y + rc.Height),
            GetScaledPoint(20, 18, 20));
        PointF ptLine = GetScaledPoint(20, 18, 20);

        // The bottom pair is laid out leftward. This box ends at the x of (20,18), and the next
        // one starts a box width further left.
        rc = new RectangleF(new PointF(ptLine.X - rc.Width, GetScaledPoint(20, 18, 20).Y),
                                        new SizeF(bounds.Width * 5 / 20 * 2, bounds.Height * 2 / 20 * 2));
        path.AddArc(rc, 0, -180);

        pt = new PointF(rc.X - rc.Width, rc.Y);
        rc = new RectangleF(pt, new SizeF(bounds.Width * 5 / 20 * 2, bounds.Height * 2 / 20 * 2));
        path.AddArc(rc, 0, 180);

        // CloseFigure joins the last bottom arc back to the start of the first top arc.
        path.CloseFigure();

        return path;
    }

    internal my.PdfPath QuarterRoundedCornerPath()
    {
        my.PdfPath path = new my.PdfPath();

        // Guide values come from the FlowChartMagneticTape set. Three quarter arcs turn from 90 to
        // 360 around the bounds ellipse. The fourth sweeps only ang1 degrees from 0. The
        // right-edge line then runs from Y + ib to the bottom, and CloseFigure joins the
        // bottom-right corner back to the first arc.
        Dictionary<string, float> adjVal = GetGuides(AutoShapeType.FlowChartMagneticTape);
        SizeF szDoc = new SizeF(bounds.Width, bounds.Height);
        RectangleF rc = new RectangleF(bounds.X, bounds.Y, szDoc.Width, szDoc.Height);
        path.AddArc(rc, 90, 90);
        path.AddArc(rc, 180, 90);
        path.AddArc(rc, 270, 90);
        path.AddArc(rc, 0, adjVal["ang1"]);
        path.AddLine(new PointF(bounds.Right, bounds.Y + adjVal["ib"]), new PointF(bounds.Right, bounds.Bottom));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath StarDiamondPath()
    {
        my.PdfPath path = new my.PdfPath();
        // The first two segments trace the horizontal centre line out to (2,1) and back to (0,1).
        // The figure then goes around the diamond through (1,0), (2,1) and (1,2), and CloseFigure
        // returns to (0,1).
        path.AddLine(GetScaledPoint(0, 1, 2), GetScaledPoint(2, 1, 2));
        path.AddLine(GetScaledPoint(2, 1, 2), GetScaledPoint(0, 1, 2));
        path.AddLine(GetScaledPoint(0, 1, 2), GetScaledPoint(1, 0, 2));
        path.AddLine(GetScaledPoint(1, 0, 2), GetScaledPoint(2, 1, 2));
        path.AddLine(GetScaledPoint(2, 1, 2), GetScaledPoint(1, 2, 2));
        path.CloseFigure();
        return path;
    }

    internal my.PdfPath GetFlowChartSummingJunctionPath()
    {
        my.PdfPath path = new my.PdfPath();
        Dictionary<string, float> adjVal = GetGuides(AutoShapeType.FlowChartSummingJunction);
        // The guides il, it, ir and ib mark an inner box. The two lines run between its opposite
        // corners and cross in an X, each in its own figure, before the closed ellipse on bounds
        // is added.
        path.AddLine(new PointF(bounds.X + adjVal["il"], bounds.Y + adjVal["it"]), new PointF(bounds.X + adjVal["ir"], bounds.Y + adjVal["ib"]));
        path.StartFigure();

        path.AddLine(new PointF(bounds.X + adjVal["ir"], bounds.Y + adjVal["it"]), new PointF(bounds.X + adjVal["il"], bounds.Y + adjVal["ib"]));
        path.StartFigure();

        path.AddArc(bounds, 180, 90);
        path.AddArc(bounds, 270, 90);
        path.AddArc(bounds, 0, 90);
        path.AddArc(bounds, 90, 90);
        path.CloseFigure();
        return path;
    }
}
