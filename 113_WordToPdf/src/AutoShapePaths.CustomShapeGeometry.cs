/*
 * Builds PdfPath outlines for a set of Word autoshape types, and evaluates the space-separated
 * formula strings that produce named guide values. Nearly every shape method first calls GetGuides
 * for its shape type to get a name-to-float dictionary. It then adds those values to the X and Y
 * of the shared bounds field, so guides are offsets from the shape's top-left corner. The ellipse
 * and lightning bolt instead place fixed coordinates on a 21600-unit grid through GetScaledPoint.
 * Most methods return one path; the ribbon returns an array of seven separately built paths.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using ComponentPro.Word;
using ComponentPro.Pdf.Graphics;

internal partial class AutoShapePaths
{

    #region AutoShapeType.AutoShape_Ellipse
    internal PdfPath AutoShape_Ellipse()
    {
        // The outline is two figures: an open top edge, then a closed figure made of the right
        // half-arc, the bottom edge and the left half-arc.
        PdfPath result = new PdfPath();
        // The arc box is sized from the same 21600-unit fractions the points use: width 216 and
        // height 100 give (216·3475/21600·2, 100·10800/21600·2) = (69.5, 100), so each arc's
        // horizontal radius is 34.75, which is 3475/21600 of the width, and its vertical extent is
        // the full height.
        SizeF size = new SizeF(bounds.Width * 3475f / 21600f * 2f, bounds.Height * 10800f / 21600f * 2f);
        result.AddLine(GetScaledPoint(3475, 0, 21600), GetScaledPoint(18125, 0, 21600));

        result.StartFigure();
        PointF startPoint = GetScaledPoint(18125, 0, 21600);
        // The box is centred horizontally on the start point and hangs down from it, so the
        // 180-degree arc from 270 spans the box's full height on the right side.
        RectangleF rect = new RectangleF(startPoint.X - (size.Width / 2), startPoint.Y, size.Width, size.Height);

        result.AddArc(rect, 270, 180);
        // Runs from the box's bottom-left corner to the grid point (3475, 21600), giving the flat
        // bottom edge between the two arcs.
        result.AddLine(new System.Drawing.PointF(rect.X, rect.Y + rect.Height), GetScaledPoint(3475, 21600, 21600));

        startPoint = GetScaledPoint(3475, 0, 21600);
        rect = new RectangleF(startPoint.X - (size.Width / 2), startPoint.Y, size.Width, size.Height);
        result.AddArc(rect, 90, 180);
        result.CloseFigure();
        return result;
    }
    #endregion

    #region AutoShapeType.AutoShape_FoldedCorner
    internal PdfPath AutoShape_FoldedCorner()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_FoldedCorner);

        PdfPath path = new PdfPath();

        // A single eight-point polygon traces the fold and then the body. Points 0–3 run from (x1,
        // bottom) to (x2, y1) to (right, y2) and back to (x1, bottom). Points 4–7 then go round
        // the bottom-left, top-left, top-right and (right, y2) corners. Points 0 and 3, and points
        // 2 and 7, are identical.
        PointF[] points = new PointF[8];
        points[0] = new PointF(bounds.X + dic["x1"], bounds.Bottom);
        points[1] = new PointF(bounds.X + dic["x2"], bounds.Top + dic["y1"]);
        points[2] = new PointF(bounds.Right, bounds.Top + dic["y2"]);
        points[3] = new PointF(bounds.X + dic["x1"], bounds.Bottom);
        points[4] = new PointF(bounds.Left, bounds.Bottom);
        points[5] = new PointF(bounds.Left, bounds.Top);
        points[6] = new PointF(bounds.Right, bounds.Top);
        points[7] = new PointF(bounds.Right, bounds.Top + dic["y2"]);

        path.AddPolygon(points);
        return path;
    }
    #endregion

    /// <summary>
    /// Turns each formula string into a float stored under the same key; returns null rather than
    /// an empty dictionary when there are no formulas, so callers must check for null. A null
    /// formulas argument throws NullReferenceException at the Count check.
    /// </summary>
    private Dictionary<string, float> EvaluateFormulas(AutoShapeType autoShape, Dictionary<string, string> formulas, bool useBounds)
    {
        if (formulas.Count == 0)
            return null;

        Dictionary<string, float> values = new Dictionary<string, float>();
        // Entries are processed in dictionary enumeration order, and the growing values dictionary
        // is passed to GetOperands by ref, so each operand lookup sees only the keys added before
        // it.
        foreach (KeyValuePair<string, string> formula in formulas)
        {
            // Runs of spaces are collapsed by RemoveEmptyEntries: "+- w 0 100" gives ["+-", "w",
            // "0", "100"]. Token 0 is the operation name handed to EvaluateFormula, and the
            // remaining tokens become operands.
            string[] parts = formula.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A formula with only one token is skipped and gets no key. Any shape method later
            // indexing that name would then throw KeyNotFoundException.
            if (parts.Length > 1)
            {
                float[] arguments = GetOperands(autoShape, ref values, parts, useBounds);
                float value = EvaluateFormula(parts[0], arguments);
                // Add cannot meet a duplicate here because the keys come from another dictionary,
                // so each formula key appears once.
                values.Add(formula.Key, value);
            }
        }
        return values;
    }

    #region AutoShapeType.AutoShape_Frame

    internal PdfPath AutoShape_Frame()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_Frame);

        PdfPath path = new PdfPath();

        // Draws the outer rectangle and the inner opening as two closed figures in one path.
        PointF[] points = new PointF[4];
        points[0] = new PointF(bounds.X, bounds.Y);
        points[1] = new PointF(bounds.Right, bounds.Y);
        points[2] = new PointF(bounds.Right, bounds.Bottom);
        points[3] = new PointF(bounds.X, bounds.Bottom);

        path.AddPolygon(points);
        path.CloseFigure();

        // The inner rectangle uses x1 as both its left inset and its top inset; y4 gives its
        // bottom and x4 its right. It is traversed down, right, then up, the opposite direction to
        // the outer rectangle.
        points[0] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["x1"]);
        points[1] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y4"]);
        points[2] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["y4"]);
        points[3] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["x1"]);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_Trapezoid
    internal PdfPath AutoShape_Trapezoid()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_Trapezoid);
        PdfPath path = new PdfPath();

        // Six vertices: the full top edge, then in from the right to (x2, y1), across to (x1, y1),
        // down to (x1, y2), and on to the bottom-left corner before closing to the top-left.
        PointF[] points = new PointF[6];
        points[0] = new PointF(bounds.X, bounds.Y);
        points[1] = new PointF(bounds.Right, bounds.Y);
        points[2] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y1"]);
        points[3] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y1"]);
        points[4] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y2"]);
        points[5] = new PointF(bounds.X, bounds.Bottom);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_5Pointed_Star
    internal PdfPath AutoShape_5Pointed_Star()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_5Pointed_Star);
        PdfPath path = new PdfPath();

        // Seven points whose first and last are the same spot, at horizontal centre and a quarter
        // of the height. AddLines therefore traces a loop that returns to its start before
        // CloseFigure.
        PointF[] points = new PointF[7];
        points[0] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 4);
        points[1] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y1"]);
        // Vertices at the fixed quarter height use Height / 4 directly instead of a guide. The
        // bottom vertex sits on the centre line at bounds.Bottom.
        points[2] = new PointF(bounds.X + dic["x4"], bounds.Y + bounds.Height / 4);
        points[3] = new PointF(bounds.X + bounds.Width / 2, bounds.Bottom);
        points[4] = new PointF(bounds.X + dic["x1"], bounds.Y + bounds.Height / 4);
        points[5] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y1"]);
        points[6] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 4);

        path.AddLines(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_Heptagon
    internal PdfPath AutoShape_Heptagon()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_Heptagon);
        PdfPath path = new PdfPath();

        PointF[] points = new PointF[7];
        // The top vertex is fixed at horizontal centre on the top edge. The other six come from
        // guide pairs in clockwise order: x1/y2, x2/y1, then x5/y1, x6/y2, x4/y3, x3/y3.
        points[0] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y2"]);
        points[1] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y1"]);
        points[2] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        points[3] = new PointF(bounds.X + dic["x5"], bounds.Y + dic["y1"]);
        points[4] = new PointF(bounds.X + dic["x6"], bounds.Y + dic["y2"]);
        points[5] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["y3"]);
        points[6] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y3"]);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_Hexagon
    internal PdfPath AutoShape_Hexagon()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_Hexagon);
        PdfPath path = new PdfPath();

        PointF[] points = new PointF[6];
        // The left and right vertices are fixed at mid-height on the bounds' edges. The four
        // slanted corners share x1 or x2 with y1 on top and y2 on the bottom.
        points[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        points[1] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y1"]);
        points[2] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y1"]);
        points[3] = new PointF(bounds.Right, bounds.Y + bounds.Height / 2);
        points[4] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y2"]);
        points[5] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y2"]);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_Ribbon2
    internal PdfPath[] AutoShape_Ribbon2()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_Ribbon2);
        
        PdfPath[] path = { new PdfPath(), new PdfPath(),new PdfPath(),
            new PdfPath(),new PdfPath(),new PdfPath(),new PdfPath()};

        PointF[] points = { new PointF(bounds.X, bounds.Y + dic["y3"]) };
        // Each arc is added only when its radius guide is positive. The arc boxes are ch2·2
        // square, so ch2 = 5 gives a 10×10 box, a radius of 5, and no degenerate zero-size box.
        if (dic["ch2"] > 0)
            path[0].AddArc(points[0].X, points[0].Y - dic["ch2"], dic["ch2"] * 2, dic["ch2"] * 2, 180, 90);

        PointF[] points1 = { new PointF(bounds.X + dic["x3"], bounds.Y + dic["ch"]),
               new PointF(bounds.X + dic["x3"], bounds.Y + dic["ch2"])};

        // Each single-point array adds only that point to the figure before the next arc.
        PointF[] points2 = { points1[0]};
        path[0].AddPolygon(points2); 
        if (dic["ch2"] > 0)
            path[0].AddArc(points1[1].X, points1[1].Y - dic["ch2"], dic["ch2"] * 2, dic["ch2"] * 2, 180, 180);

        // The right-edge arc box is shifted left by its full width so it stays inside
        // bounds.Right.
        points[0] = new PointF(bounds.Right, bounds.Y + dic["y5"]);
        if (dic["ch2"] > 0)
            path[0].AddArc(points[0].X - dic["ch2"] * 2, points[0].Y - dic["ch2"], dic["ch2"] * 2, dic["ch2"] * 2, 0, 90);

        points1[0] = new PointF(bounds.X + dic["ch"], bounds.Y + dic["y6"]);
        points1[1] = new PointF(bounds.X + dic["ch"], bounds.Y + dic["y7"]);
        points2[0] = points1[0];
        path[0].AddPolygon(points2);
        if (dic["ch2"] > 0)
            path[0].AddArc(points1[0].X - dic["ch2"] * 2, points1[0].Y, dic["ch2"] * 2, dic["ch2"] * 2, 0, 180);

        path[0].CloseFigure();

        // A two-point segment along y = ch, starting at x3 and running ch2 to the right, goes into
        // path[1]. The arc guarded below goes into path[2].
        points1[0] = new PointF(bounds.X + dic["x3"] + dic["ch2"], bounds.Y + dic["ch"]);
        points1[1] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["ch"]);   
        
        PointF[] points3 =  { new PointF(bounds.X + dic["x3"], bounds.Y + dic["ch"]),points1[0] };
        path[1].AddPolygon(points3);
        if (dic["ch2"] > 0)
            path[2].AddArc(points1[1].X - dic["ch2"], points1[1].Y - dic["ch2"] * 2, dic["ch2"] * 2, dic["ch2"] * 2, 90, -90);

        path[1].CloseFigure();

        // The arrays are reassigned in place for each piece; path[3] gets a two-point segment down
        // from (x4, ch), plus an arc sized by ch4 when ch4 is positive.
        points1[0] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["ch"] - dic["ch2"]);
        points1[1] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["ch2"]);

        points3[0] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["ch"]);
        points3[1] =points1[0];
        path[3].AddPolygon(points3);
        if (dic["ch4"] > 0)
        path[3].AddArc(points1[1].X - dic["ch2"], points1[1].Y - dic["ch2"] / 2, dic["ch4"] * 2, dic["ch4"] * 2, 0, 180);
        
        // path[4] gets a segment starting at (ch, y6). path[5] collects up to two arcs near the
        // left edge, one sized by ch4 and one by ch2.
        points1[0] = new PointF(bounds.X + dic["ch2"] * 2, bounds.Y - dic["ch2"] + dic["y4"]);
        points1[1] = new PointF(bounds.X + dic["ch2"], bounds.Y + dic["y3"]);

        points3[0] = new PointF(bounds.X + dic["ch"], bounds.Y + dic["y6"]);
        points3[1] =points1[0];
        path[4].AddPolygon(points3);
        if (dic["ch4"] > 0)
        path[5].AddArc(points1[1].X, points1[1].Y - dic["ch2"] / 2, dic["ch4"] * 2, dic["ch4"] * 2, 180, 180);
        
        if (dic["ch2"] > 0)
            path[5].AddArc(points1[1].X - dic["ch2"], points1[1].Y - dic["ch2"], dic["ch2"] * 2, dic["ch2"] * 2, 0, 180);

        // path[6] is a vertical segment of length ch2, at x = ch − ch2 and starting at y3.
        points1[0] = new PointF(bounds.X + dic["ch"] - dic["ch2"], bounds.Y + dic["y3"]);
        points1[1] = new PointF(bounds.X + dic["ch"] - dic["ch2"], bounds.Y + dic["y3"] + dic["ch2"]);
        path[6].AddPolygon(points1);

        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_LeftArrowCallout
    internal PdfPath AutoShape_LeftArrowCallout()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_LeftArrowCallout);
        PdfPath path = new PdfPath();

        // The tip is at left mid-height. The head widens to x1 between y1 and y4, the shaft runs
        // from x1 to x2 between y2 and y3, and the box fills from x2 to the right edge over the
        // full height.
        PointF[] points = new PointF[11];
        points[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        points[1] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y1"]);
        points[2] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y2"]);
        points[3] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y2"]);
        points[4] = new PointF(bounds.X + dic["x2"], bounds.Y);
        points[5] = new PointF(bounds.Right, bounds.Y);
        points[6] = new PointF(bounds.Right, bounds.Bottom);
        points[7] = new PointF(bounds.X + dic["x2"], bounds.Bottom);
        points[8] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y3"]);
        points[9] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y3"]);
        points[10] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y4"]);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_LeftArrow
    internal PdfPath AutoShape_LeftArrow()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_LeftArrow);
       
        PdfPath path = new PdfPath();

        // Seven points: the tip at left mid-height, the head's back corners at x2 on the top and
        // bottom edges, and the shaft from x2 to the right edge between y1 and y2.
        PointF[] points = new PointF[7];
        points[0] = new PointF(bounds.X, bounds.Y + (bounds.Height / 2));
        points[1] = new PointF(bounds.X + dic["x2"], bounds.Y);
        points[2] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y1"]);
        points[3] = new PointF(bounds.Right, bounds.Y + dic["y1"]);
        points[4] = new PointF(bounds.Right, bounds.Y + dic["y2"]);
        points[5] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y2"]);
        points[6] = new PointF(bounds.X + dic["x2"], bounds.Bottom);

        path.AddPolygon(points);
        path.CloseFigure();

        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_Plaque
    internal PdfPath AutoShape_Plaque()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_Plaque);
       
        PdfPath path = new PdfPath();

        // Each arc box is bounds.Width wide and 2·y1 tall, with its X offset by half the width so
        // its centre sits on a vertical edge of the bounds. Each 90-degree sweep is then a quarter
        // ellipse with horizontal radius Width / 2 and vertical radius y1.
        path.AddArc(bounds.Right - bounds.Width / 2, bounds.Bottom - (dic["y1"] * 2), bounds.Width, dic["y1"] * 2, 90, 90);

        // A negative sweep runs the arc in the reverse direction, so the left-side arcs continue
        // from where the previous arc ended.
        path.AddArc(bounds.X - bounds.Width / 2, bounds.Y + dic["y4"] - dic["y1"], bounds.Width, dic["y1"] * 2, 0, -90);

        path.AddArc(bounds.X - bounds.Width / 2, bounds.Y + dic["y4"] - (dic["y1"] * 3), bounds.Width, dic["y1"] * 2, 90, -90);

        path.AddArc(bounds.Right - bounds.Width / 2, bounds.Y, bounds.Width, dic["y1"] * 2, 180, 90);
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_Donut
    internal PdfPath AutoShape_Donut()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_Donut);
        PdfPath path = new PdfPath();

        // Both arc boxes are twice the bounds width and start at bounds.X, so they are centred on
        // the right edge with horizontal radius equal to the full width. The two 90-degree sweeps
        // cover the lower-left and upper-left quarters.
        path.AddArc(bounds.Right - bounds.Width, bounds.Bottom - (dic["y1"] * 2), bounds.Width * 2, dic["y1"] * 2, 90, 90);

        path.AddArc(bounds.Right - bounds.Width, bounds.Y, bounds.Width * 2, dic["y1"] * 2, 180, 90);


        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_NoSymbol
    internal PdfPath AutoShape_NoSymbol()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_NoSymbol);

        PdfPath path = new PdfPath();

        // Eighteen points traced clockwise from the left mid-height tip. The outline climbs
        // through the x1/x2 steps to the top edge between x2 and x3, reaches the right tip at
        // mid-height, and mirrors the same steps down to the bottom edge. The y1/y4 pair bounds
        // the side heads and the y2/y3 pair bounds the bars.
        PointF[] points = new PointF[18];
        points[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        points[1] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y1"]);
        points[2] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y2"]);
        points[3] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y2"]);
        points[4] = new PointF(bounds.X + dic["x2"], bounds.Y);
        points[5] = new PointF(bounds.X + dic["x3"], bounds.Y);
        points[6] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y2"]);
        points[7] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["y2"]);
        points[8] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["y1"]);
        points[9] = new PointF(bounds.Right, bounds.Y + bounds.Height / 2);
        points[10] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["y4"]);
        points[11] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["y3"]);
        points[12] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y3"]);
        points[13] = new PointF(bounds.X + dic["x3"], bounds.Bottom);
        points[14] = new PointF(bounds.X + dic["x2"], bounds.Bottom);
        points[15] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y3"]);
        points[16] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y3"]);
        points[17] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y4"]);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_LeftRightArrow
    internal PdfPath AutoShape_LeftRightArrow()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_LeftRightArrow);

        PdfPath path = new PdfPath();

        // Tips at left and right mid-height. The heads' back edges are at x2 and x3 and reach the
        // top and bottom edges, while the shaft spans y1 to y2 between them.
        PointF[] points = new PointF[10];
        points[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        points[1] = new PointF(bounds.X + dic["x2"], bounds.Y);
        points[2] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y1"]);
        points[3] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y1"]);
        points[4] = new PointF(bounds.X + dic["x3"], bounds.Y);
        points[5] = new PointF(bounds.Right, bounds.Y + bounds.Height / 2);
        points[6] = new PointF(bounds.X + dic["x3"], bounds.Bottom);
        points[7] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y2"]);
        points[8] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y2"]);
        points[9] = new PointF(bounds.X + dic["x2"], bounds.Bottom);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_LeftRightUpArrow
    internal PdfPath AutoShape_LeftRightUpArrow()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_LeftRightUpArrow);
        PdfPath path = new PdfPath();

        // The x1 guide serves both as the side heads' depth from the left edge and as the up
        // head's depth from the top edge, on points 4, 5, 7 and 8. Changing x1 moves both.
        PointF[] points = new PointF[17];
        points[0] = new PointF(bounds.X, bounds.Y + dic["y4"]);
        points[1] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y2"]);
        points[2] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y3"]);
        points[3] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y3"]);
        points[4] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["x1"]);
        points[5] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["x1"]);
        // The up arrow's tip is fixed at horizontal centre on the top edge. The side tips at
        // points 0 and 12 sit at height y4.
        points[6] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        points[7] = new PointF(bounds.X + dic["x5"], bounds.Y + dic["x1"]);
        points[8] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["x1"]);
        points[9] = new PointF(bounds.X + dic["x4"], bounds.Y + dic["y3"]);
        points[10] = new PointF(bounds.X + dic["x6"], bounds.Y + dic["y3"]);
        points[11] = new PointF(bounds.X + dic["x6"], bounds.Y + dic["y2"]);
        points[12] = new PointF(bounds.Right, bounds.Y + dic["y4"]);
        points[13] = new PointF(bounds.X + dic["x6"], bounds.Bottom);
        points[14] = new PointF(bounds.X + dic["x6"], bounds.Y + dic["y5"]);
        points[15] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y5"]);
        points[16] = new PointF(bounds.X + dic["x1"], bounds.Bottom);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_LeftUpArrow
    internal PdfPath AutoShape_LeftUpArrow()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_LeftUpArrow);
       
        PdfPath path = new PdfPath();
       
        PointF[] points = new PointF[12];
        points[0] = new PointF(bounds.X, bounds.Y + dic["y4"]);
        points[1] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y2"]);
        points[2] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y3"]);
        points[3] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["y3"]);
        points[4] = new PointF(bounds.X + dic["x3"], bounds.Y + dic["x1"]);
        points[5] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["x1"]);
        points[6] = new PointF(bounds.X + dic["x4"], bounds.Y);
        points[7] = new PointF(bounds.Right, bounds.Y + dic["x1"]);
        points[8] = new PointF(bounds.X + dic["x5"], bounds.Y + dic["x1"]);
        points[9] = new PointF(bounds.X + dic["x5"], bounds.Y + dic["y5"]);
        points[10] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y5"]);
        points[11] = new PointF(bounds.X + dic["x1"], bounds.Bottom);

        path.AddPolygon(points);
        path.CloseFigure();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_LightningBolt
    internal PdfPath AutoShape_LightningBolt()
    {
        // The guide dictionary is not used here; every vertex comes from fixed coordinates on the
        // 21600 grid, passed to GetScaledPoint.
        GetGuides(AutoShapeType.AutoShape_LightningBolt);
        PdfPath path = new PdfPath();

        PointF[] points = new PointF[11];
        points[0] = GetScaledPoint(8472, 0, 21600);
        points[1] = GetScaledPoint(12860, 6080, 21600);
        points[2] = GetScaledPoint(11050, 6797, 21600);
        points[3] = GetScaledPoint(16577, 12007, 21600);
        points[4] = GetScaledPoint(14767, 12877, 21600);
        points[5] = GetScaledPoint(21600, 21600, 21600);
        points[6] = GetScaledPoint(10012, 14915, 21600);
        points[7] = GetScaledPoint(12222, 13987, 21600);
        points[8] = GetScaledPoint(5022, 9705, 21600);
        points[9] = GetScaledPoint(7602, 8382, 21600);
        points[10] = GetScaledPoint(0, 3890, 21600);

        path.AddPolygon(points);
        // CloseAllFigures closes every open figure in the path. With a single polygon, that is
        // just this outline.
        path.CloseAllFigures();
        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_TextPlainText
    internal PdfPath AutoShape_TextPlainText()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_TextPlainText);
        PdfPath path = new PdfPath();
       
        // The bounding rectangle is the first closed figure; the two guide-placed lines follow as
        // separate open figures.
        PointF[] point = {new PointF(bounds.X,bounds.Y),new PointF(bounds.Right,bounds.Y),
                               new PointF(bounds.Right,bounds.Bottom),new PointF(bounds.X,bounds.Bottom)};

        path.AddPolygon(point);
        path.CloseFigure();

        PointF[] linePoints = new PointF[4];
        linePoints[0] = new PointF(bounds.X + dic["x1"], bounds.Y);
        linePoints[1] = new PointF(bounds.X + dic["x1"], bounds.Bottom);
        path.AddLine(linePoints[0], linePoints[1]);
        path.StartFigure();

        linePoints[2] = new PointF(bounds.X + dic["x1"], bounds.Y + dic["y1"]);
        linePoints[3] = new PointF(bounds.X + dic["x2"], bounds.Y + dic["y2"]);
        path.AddLine(linePoints[2], linePoints[3]);

        return path;
    }
    #endregion

    #region AutoShapeType.AutoShape_StraightConnector_1

    internal PdfPath AutoShape_StraightConnector_1()
    {
        GetGuides(AutoShapeType.AutoShape_StraightConnector_1);
        PdfPath path = new PdfPath();
        // A two-point polygon from the top-left corner to the bottom-right corner, i.e. one
        // diagonal across the bounds. CloseFigure only retraces that segment.
        PointF[] point1 = { new PointF(bounds.X, bounds.Y), new PointF(bounds.Right, bounds.Bottom) };
        path.AddPolygon(point1);
        path.CloseFigure();

        return path;
    }

    #endregion

    #region AutoShapeType.AutoShape_TextSlantUp
    internal PdfPath AutoShape_TextSlantUp()
    {
        Dictionary<string, float> dic = GetGuides(AutoShapeType.AutoShape_TextSlantUp);
        PdfPath path = new PdfPath();

        PointF[] point = {new PointF(bounds.X, bounds.Y),new PointF(bounds.Right, bounds.Y),
                               new PointF(bounds.Right, bounds.Bottom),new PointF(bounds.X, bounds.Bottom)};
   
        path.AddPolygon(point);
        path.CloseFigure();

        // After the closed bounding rectangle, a two-point open polygon draws the slanted line
        // from (x1, y1) to (x2, y2).
        PointF[] linePoints = { new PointF(bounds.X + dic["x1"], bounds.Y + dic["y1"]),
                                new PointF(bounds.X + dic["x2"], bounds.Y + dic["y2"]) };
        path.AddPolygon(linePoints);

        return path;
    }
    #endregion
}
