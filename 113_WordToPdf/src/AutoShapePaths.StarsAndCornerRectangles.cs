/*
 * Builds PDF outline paths for a group of auto shapes, each fitted to the rectangle held in the
 * shared bounds field: a smiley face, rectangles with snipped or rounded corners, and stars with
 * 4, 5, 10, 12, 16, 24 and 32 points. Each method first asks GetGuides for the named measurements
 * of its shape type. It then adds each measurement to the left or top edge of bounds to get page
 * coordinates, using the edges and midpoints of bounds directly where a point sits on the frame.
 * The smiley face returns two paths built from ellipses and a Bezier; every other method passes
 * one point array to AddLine and closes it into a single figure. No method here assigns bounds, so
 * it must already hold the target rectangle when a method is called.
 */
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;
using ComponentPro.Pdf.Graphics;

internal partial class AutoShapePaths
{
    /// <summary>
    /// Returns two separate paths rather than one, so a caller can draw the outline group and the
    /// curved stroke with different settings. Index 0 holds three ellipses (the full face plus two
    /// eyes), and index 1 holds only the open mouth curve.
    /// </summary>
    internal PdfPath[] BuildSmileyFace()
    {
        // Every value in the map is an offset from the top-left of bounds, so each point below
        // adds bounds.X or bounds.Y. A key the map lacks throws KeyNotFoundException, so the key
        // names here must match those GetGuides produces for this shape type.
        Dictionary<string, float> guides = GetGuides(AutoShapeType.SmileyFace);
        // The array starts out as two null references; the loop below must create each PdfPath
        // before either element is used.
        PdfPath[] shapeArray = new PdfPath[2];

        // Without this loop, the AddBezier and AddEllipse calls further down would hit null
        // elements.
        for (int i = 0; i < shapeArray.Length; i++)
        {
            shapeArray[i] = new PdfPath();
        }

        // The four points are start, first control, second control and end of one cubic Bezier.
        // The start and end share the y2 row, at x1 and x4.
        PointF[] pointArray = new PointF[4];
        pointArray[0] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        // PointF is a struct, so this copies the start point's value. With the first control point
        // equal to the start, the curve leaves the start heading toward the second control point.
        pointArray[1] = pointArray[0];
        // The second control point sits on the vertical centre line of bounds at row y5, which
        // pulls the middle of the curve toward that row.
        pointArray[2] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + guides["y5"]);
        pointArray[3] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y2"]);
        // The mouth goes into the second path, so its Bezier is never closed together with the
        // ellipses in path 0.
        shapeArray[1].AddBezier(pointArray);

        // The face ellipse fills the whole of bounds, and the two eye ellipses are added after it
        // to the same path.
        shapeArray[0].AddEllipse(bounds);
        // The eye's left edge is x2, and its top is y1 minus hR, so the height 2*hR centres it
        // vertically on row y1. For example, y1 = 30 and hR = 5 give a box from 25 to 35.
        // Horizontally, x2 is the left edge rather than the centre.
        shapeArray[0].AddEllipse(bounds.X + guides["x2"], 
            bounds.Y + guides["y1"] - guides["hR"],
            guides["wR"] * 2, guides["hR"] * 2);
        // The second eye has the same size and row as the first; only its left edge changes, to
        // x3.
        shapeArray[0].AddEllipse(bounds.X + guides["x3"], 
            bounds.Y + guides["y1"] - guides["hR"], 
            guides["wR"] * 2, guides["hR"] * 2);
        return shapeArray;
    }

    /// <summary>
    /// Builds a rectangle whose top-left corner is rounded and whose top-right corner is cut off by
    /// a straight diagonal; the two bottom corners stay square. The arc is added first, then the
    /// edge points, and CloseFigure joins the last point back to the start of the figure.
    /// </summary>
    internal PdfPath GetSnipRoundRectanglePath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.SnipRoundRectangle);
        PdfPath path = new PdfPath();
        PointF[] pointArray = new PointF[6];
        // The arc box is a square of side 2*x1 at the top-left corner, so the rounding has radius
        // x1. For example, x1 = 10 gives a 20-by-20 box at (bounds.X, bounds.Y).
        float diameter = guides["x1"] * 2;
        // Point 0 and point 5 sit x1 away from the corner along the top and left edges. Those are
        // the points where a radius-x1 arc in the corner box meets the edges, so the straight
        // outline joins the arc at both ends.
        pointArray[0] = new PointF(bounds.X + guides["x1"], bounds.Y);
        pointArray[1] = new PointF(bounds.X + guides["x2"], bounds.Y);
        // Points 1 and 2 form the snipped top-right corner: the top edge stops at x2, then a
        // diagonal drops to the right edge, dx2 below the top.
        pointArray[2] = new PointF(bounds.Right, bounds.Y + guides["dx2"]);
        pointArray[3] = new PointF(bounds.Right, bounds.Bottom);
        pointArray[4] = new PointF(bounds.X, bounds.Bottom);
        pointArray[5] = new PointF(bounds.X, bounds.Y + guides["x1"]);
        // This is a quarter-circle sweep of 90 degrees starting at 180, drawn inside the corner
        // box sized above.
        path.AddArc(bounds.X, bounds.Y, diameter, diameter, 180, 90);
        // The edge points are added after the arc, so the figure runs from the arc onward along
        // the top edge, around the right and bottom edges, and up the left edge to Y + x1.
        path.AddLine(pointArray);
        // Closing the figure draws the short final join from the last left-edge point back to
        // where the figure began at the arc.
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Cuts all four corners of bounds with straight diagonals, using separate guide pairs for each
    /// corner. The eight points run from the top edge clockwise, two per corner, and the figure is
    /// closed at the end.
    /// </summary>
    internal PdfPath GetSnipDiagonalCornerRectanglePath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.SnipDiagCornerRectangle);
        PdfPath path1 = new PdfPath();
        // path and path1 refer to the same PdfPath object, so calls made through either one build
        // the path that is returned.
        PdfPath path = path1;
        PointF[] pointArray = new PointF[8];
        // Some guides serve as a horizontal offset at one point and a vertical offset at another.
        // Here lx1 is used at point 0 and again at point 7, so the top-left cut between them has
        // equal legs along both edges.
        pointArray[0] = new PointF(bounds.X + guides["lx1"], bounds.Y);
        pointArray[1] = new PointF(bounds.X + guides["rx2"], bounds.Y);
        // rx1 is added to bounds.Y at this point, and to bounds.X at point 5 on the bottom edge.
        pointArray[2] = new PointF(bounds.Right, bounds.Y + guides["rx1"]);
        pointArray[3] = new PointF(bounds.Right, bounds.Y + guides["ly1"]);
        pointArray[4] = new PointF(bounds.X + guides["lx2"], bounds.Bottom);
        pointArray[5] = new PointF(bounds.X + guides["rx1"], bounds.Bottom);
        pointArray[6] = new PointF(bounds.X, bounds.Y + guides["ry1"]);
        pointArray[7] = new PointF(bounds.X, bounds.Y + guides["lx1"]);
        // The eight points form one polyline. The final edge, from point 7 back to point 0, comes
        // only from CloseFigure.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path1;
    }

    /// <summary>
    /// Cuts all four corners with diagonals. The two top corners take tx guides and the two bottom
    /// corners take by and bx guides, so the top pair and the bottom pair can differ in size.
    /// </summary>
    internal PdfPath GetSnipSameSideCornerRectanglePath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.SnipSameSideCornerRectangle);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[8];
        // tx1 is used as both the x offset here and the y offset at point 7, so the top-left cut
        // has equal legs of length tx1.
        pointArray[0] = new PointF(bounds.X + guides["tx1"], bounds.Y);
        pointArray[1] = new PointF(bounds.X + guides["tx2"], bounds.Y);
        // The top-right cut also uses tx1 as its drop down the right edge, so both top cuts reach
        // the same depth.
        pointArray[2] = new PointF(bounds.Right, bounds.Y + guides["tx1"]);
        // Both bottom cuts reach up to the same row, by1, as shown by points 3 and 6.
        pointArray[3] = new PointF(bounds.Right, bounds.Y + guides["by1"]);
        pointArray[4] = new PointF(bounds.X + guides["bx2"], bounds.Bottom);
        pointArray[5] = new PointF(bounds.X + guides["bx1"], bounds.Bottom);
        pointArray[6] = new PointF(bounds.X, bounds.Y + guides["by1"]);
        // Point 7 returns to depth tx1 on the left edge, and CloseFigure draws the top-left
        // diagonal from here back to point 0.
        pointArray[7] = new PointF(bounds.X, bounds.Y + guides["tx1"]);
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path1;
    }

    /// <summary>
    /// Outlines bounds with only the top-right corner cut off. The figure starts at the exact
    /// top-left corner, so it has five points instead of eight.
    /// </summary>
    internal PdfPath GetSnipSingleCornerRectanglePath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.SnipSingleCornerRectangle);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[5];
        // The figure starts on a square corner, so the closing edge added by CloseFigure is the
        // left side of the rectangle.
        pointArray[0] = new PointF(bounds.X, bounds.Y);
        pointArray[1] = new PointF(bounds.X + guides["x1"], bounds.Y);
        // Points 1 and 2 form the single cut: the top edge stops at x1, and a diagonal drops to
        // the right edge dx1 below the top.
        pointArray[2] = new PointF(bounds.Right, bounds.Y + guides["dx1"]);
        pointArray[3] = new PointF(bounds.Right, bounds.Bottom);
        pointArray[4] = new PointF(bounds.X, bounds.Bottom);
        // The five points form one polyline, and CloseFigure adds the last edge from point 4
        // straight up to point 0.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path1;
    }

    /// <summary>
    /// Traces a 20-point polygon that alternates between x/y guides (and the edge midpoints of
    /// bounds) on even indices and sx/sy guides on odd indices. Top-to-bottom mirror pairs share an
    /// x guide: point i pairs with point 18 - i, wrapping modulo 20. For example, points 2 and 16
    /// both use x2, with rows y1 and y4.
    /// </summary>
    internal PdfPath GetStar10PointPath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.TenPointStar);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[20];
        // Unlike the 12- to 32-point stars, this one does not start on the left edge of bounds.
        // Its first point is at (x1, y2), and the left-side midpoint row is reached by point 19.
        pointArray[0] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        pointArray[1] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy2"]);
        pointArray[2] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y1"]);
        pointArray[3] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy1"]);
        // Point 4 touches the top edge at its midpoint, and its mirror point 14 touches the bottom
        // edge.
        pointArray[4] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        pointArray[5] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy1"]);
        pointArray[6] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y1"]);
        pointArray[7] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy2"]);
        pointArray[8] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y2"]);
        // Point 9 and point 19 are the only points on the middle row of bounds. They sit at sx6
        // and sx1, so neither of them touches a side edge.
        pointArray[9] = new PointF(bounds.X + guides["sx6"], bounds.Y + bounds.Height / 2);
        pointArray[10] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y3"]);
        pointArray[11] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy3"]);
        pointArray[12] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y4"]);
        pointArray[13] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy4"]);
        pointArray[14] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
        pointArray[15] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy4"]);
        pointArray[16] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y4"]);
        pointArray[17] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy3"]);
        pointArray[18] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y3"]);
        pointArray[19] = new PointF(bounds.X + guides["sx1"], bounds.Y + bounds.Height / 2);
        // All twenty points go into one polyline, and CloseFigure joins point 19 back to point 0.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path1;
    }

    /// <summary>
    /// Traces a 24-point polygon that starts at the left-edge midpoint and alternates between x/y
    /// points and sx/sy points. Point i and point 24 - i share an x value, and point i and point 12
    /// - i share a y value. For example, points 1 and 23 both use sx1, with rows sy3 and sy4.
    /// </summary>
    internal PdfPath GetStar12PointPath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.TwelvePointStar);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[24];
        // The four edge midpoints of bounds are at indices 0, 6, 12 and 18, one every six points.
        pointArray[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        pointArray[1] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy3"]);
        // A few coordinates come straight from quarter fractions of bounds instead of from guides.
        // Here the row is Height / 4, and point 4 uses Width / 4 as its column. For bounds 100
        // wide and 80 high at the origin, that gives y = 20 here and x = 25 at point 4.
        pointArray[2] = new PointF(bounds.X + guides["x1"], bounds.Y + bounds.Height / 4);
        pointArray[3] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy2"]);
        pointArray[4] = new PointF(bounds.X + bounds.Width / 4, bounds.Y + guides["y1"]);
        pointArray[5] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy1"]);
        pointArray[6] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        pointArray[7] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy1"]);
        pointArray[8] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y1"]);
        pointArray[9] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy2"]);
        pointArray[10] = new PointF(bounds.X + guides["x4"], bounds.Y + bounds.Height / 4);
        pointArray[11] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy3"]);
        // bounds.Right is used here, where the 16- to 32-point stars write bounds.X + bounds.Width
        // for their right-edge midpoint.
        pointArray[12] = new PointF(bounds.Right, bounds.Y + bounds.Height / 2);
        pointArray[13] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy4"]);
        pointArray[14] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y3"]);
        pointArray[15] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy5"]);
        pointArray[16] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y4"]);
        pointArray[17] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy6"]);
        pointArray[18] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
        pointArray[19] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy6"]);
        pointArray[20] = new PointF(bounds.X + bounds.Width / 4, bounds.Y + guides["y4"]);
        pointArray[21] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy5"]);
        pointArray[22] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y3"]);
        pointArray[23] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy4"]);
        // All 24 points form one polyline, and CloseFigure adds the edge from point 23 back to the
        // left midpoint.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path1;
    }

    /// <summary>
    /// Traces a 32-point polygon from the left-edge midpoint clockwise, with even indices on x/y
    /// guides and odd indices on sx/sy guides. The top half uses rows y1 to y3 and sy1 to sy4, and
    /// the bottom half uses y4 to y6 and sy5 to sy8. Point i and point 32 - i reuse the same x
    /// guide. For example, point 2 is (x1, y3) and point 30 is (x1, y4).
    /// </summary>
    internal PdfPath GetStar16PointPath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.SixteenPointStar);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[32];
        // The edge midpoints fall at indices 0, 8, 16 and 24, every eighth point.
        pointArray[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        pointArray[1] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy4"]);
        pointArray[2] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y3"]);
        pointArray[3] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy3"]);
        pointArray[4] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        pointArray[5] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy2"]);
        pointArray[6] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y1"]);
        pointArray[7] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy1"]);
        pointArray[8] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        pointArray[9] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy1"]);
        pointArray[10] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]);
        pointArray[11] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy2"]);
        pointArray[12] = new PointF(bounds.X + guides["x5"], bounds.Y + guides["y2"]);
        pointArray[13] = new PointF(bounds.X + guides["sx7"], bounds.Y + guides["sy3"]);
        pointArray[14] = new PointF(bounds.X + guides["x6"], bounds.Y + guides["y3"]);
        pointArray[15] = new PointF(bounds.X + guides["sx8"], bounds.Y + guides["sy4"]);
        // The right-edge midpoint is written as bounds.X + bounds.Width rather than bounds.Right.
        pointArray[16] = new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
        // From here on, the lower half reuses the upper half's x guides in reverse order, with
        // each row switched to its lower-half counterpart. For example, sx8 goes with sy4 at point
        // 15 and with sy5 at point 17.
        pointArray[17] = new PointF(bounds.X + guides["sx8"], bounds.Y + guides["sy5"]);
        pointArray[18] = new PointF(bounds.X + guides["x6"], bounds.Y + guides["y4"]);
        pointArray[19] = new PointF(bounds.X + guides["sx7"], bounds.Y + guides["sy6"]);
        pointArray[20] = new PointF(bounds.X + guides["x5"], bounds.Y + guides["y5"]);
        pointArray[21] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy7"]);
        pointArray[22] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y6"]);
        pointArray[23] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy8"]);
        pointArray[24] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
        pointArray[25] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy8"]);
        pointArray[26] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y6"]);
        pointArray[27] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy7"]);
        pointArray[28] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y5"]);
        pointArray[29] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy6"]);
        pointArray[30] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y4"]);
        pointArray[31] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy5"]);
        // A single AddLine call takes the whole array, so the order of the points decides the
        // outline; swapping two entries would make the edges cross.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path1;
    }

    /// <summary>
    /// Follows the same plan as the 16-point star on a 48-point ring, using guides x1 to x10, y1 to
    /// y10, sx1 to sx12 and sy1 to sy12. Point i and point 48 - i share an x guide, and point i and
    /// point 24 - i share a y guide. For example, point 2 is (x1, y5), point 46 is (x1, y6), and
    /// point 22 is (x10, y5).
    /// </summary>
    internal PdfPath GetStar24PointPath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.TwentyFourPointStar);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[48];
        // The edge midpoints of bounds fall at indices 0, 12, 24 and 36.
        pointArray[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        pointArray[1] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy6"]);
        pointArray[2] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y5"]);
        pointArray[3] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy5"]);
        pointArray[4] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y4"]);
        pointArray[5] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy4"]);
        pointArray[6] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y3"]);
        pointArray[7] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy3"]);
        pointArray[8] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y2"]);
        pointArray[9] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy2"]);
        pointArray[10] = new PointF(bounds.X + guides["x5"], bounds.Y + guides["y1"]);
        pointArray[11] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy1"]);
        pointArray[12] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        pointArray[13] = new PointF(bounds.X + guides["sx7"], bounds.Y + guides["sy1"]);
        pointArray[14] = new PointF(bounds.X + guides["x6"], bounds.Y + guides["y1"]);
        pointArray[15] = new PointF(bounds.X + guides["sx8"], bounds.Y + guides["sy2"]);
        pointArray[16] = new PointF(bounds.X + guides["x7"], bounds.Y + guides["y2"]);
        pointArray[17] = new PointF(bounds.X + guides["sx9"], bounds.Y + guides["sy3"]);
        pointArray[18] = new PointF(bounds.X + guides["x8"], bounds.Y + guides["y3"]);
        pointArray[19] = new PointF(bounds.X + guides["sx10"], bounds.Y + guides["sy4"]);
        pointArray[20] = new PointF(bounds.X + guides["x9"], bounds.Y + guides["y4"]);
        pointArray[21] = new PointF(bounds.X + guides["sx11"], bounds.Y + guides["sy5"]);
        pointArray[22] = new PointF(bounds.X + guides["x10"], bounds.Y + guides["y5"]);
        pointArray[23] = new PointF(bounds.X + guides["sx12"], bounds.Y + guides["sy6"]);
        // At the right-edge midpoint the walk turns back along the x guides: sx12, then x10, sx11,
        // and so on down to sx1 at index 47.
        pointArray[24] = new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
        pointArray[25] = new PointF(bounds.X + guides["sx12"], bounds.Y + guides["sy7"]);
        pointArray[26] = new PointF(bounds.X + guides["x10"], bounds.Y + guides["y6"]);
        pointArray[27] = new PointF(bounds.X + guides["sx11"], bounds.Y + guides["sy8"]);
        pointArray[28] = new PointF(bounds.X + guides["x9"], bounds.Y + guides["y7"]);
        pointArray[29] = new PointF(bounds.X + guides["sx10"], bounds.Y + guides["sy9"]);
        pointArray[30] = new PointF(bounds.X + guides["x8"], bounds.Y + guides["y8"]);
        pointArray[31] = new PointF(bounds.X + guides["sx9"], bounds.Y + guides["sy10"]);
        pointArray[32] = new PointF(bounds.X + guides["x7"], bounds.Y + guides["y9"]);
        pointArray[33] = new PointF(bounds.X + guides["sx8"], bounds.Y + guides["sy11"]);
        pointArray[34] = new PointF(bounds.X + guides["x6"], bounds.Y + guides["y10"]);
        pointArray[35] = new PointF(bounds.X + guides["sx7"], bounds.Y + guides["sy12"]);
        pointArray[36] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
        pointArray[37] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy12"]);
        pointArray[38] = new PointF(bounds.X + guides["x5"], bounds.Y + guides["y10"]);
        pointArray[39] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy11"]);
        pointArray[40] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y9"]);
        pointArray[41] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy10"]);
        pointArray[42] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y8"]);
        pointArray[43] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy9"]);
        pointArray[44] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y7"]);
        pointArray[45] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy8"]);
        pointArray[46] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y6"]);
        pointArray[47] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy7"]);
        path.AddLine(pointArray);
        path1.CloseFigure();
        // This returns path, which refers to the same object as path1, so the figure closed above
        // is what the caller gets.
        return path;
    }

    /// <summary>
    /// Follows the same plan on a 64-point ring, using guides x1 to x14, y1 to y14, sx1 to sx16 and
    /// sy1 to sy16. Point i and point 64 - i share an x guide, and point i and point 32 - i share a
    /// y guide. For example, point 14 is (x7, y1), point 50 is (x7, y14), and point 18 is (x8, y1).
    /// </summary>
    internal PdfPath GetStar32PointPath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.ThirtyTwoPointStar);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[64];
        // The edge midpoints fall at indices 0, 16, 32 and 48. Every other point takes both of its
        // offsets from guides.
        pointArray[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        pointArray[1] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy8"]);
        pointArray[2] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y7"]);
        pointArray[3] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy7"]);
        pointArray[4] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y6"]);
        pointArray[5] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy6"]);
        pointArray[6] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y5"]);
        pointArray[7] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy5"]);
        pointArray[8] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y4"]);
        pointArray[9] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy4"]);
        pointArray[10] = new PointF(bounds.X + guides["x5"], bounds.Y + guides["y3"]);
        pointArray[11] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy3"]);
        pointArray[12] = new PointF(bounds.X + guides["x6"], bounds.Y + guides["y2"]);
        pointArray[13] = new PointF(bounds.X + guides["sx7"], bounds.Y + guides["sy2"]);
        pointArray[14] = new PointF(bounds.X + guides["x7"], bounds.Y + guides["y1"]);
        pointArray[15] = new PointF(bounds.X + guides["sx8"], bounds.Y + guides["sy1"]);
        pointArray[16] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        pointArray[17] = new PointF(bounds.X + guides["sx9"], bounds.Y + guides["sy1"]);
        pointArray[18] = new PointF(bounds.X + guides["x8"], bounds.Y + guides["y1"]);
        pointArray[19] = new PointF(bounds.X + guides["sx10"], bounds.Y + guides["sy2"]);
        pointArray[20] = new PointF(bounds.X + guides["x9"], bounds.Y + guides["y2"]);
        pointArray[21] = new PointF(bounds.X + guides["sx11"], bounds.Y + guides["sy3"]);
        pointArray[22] = new PointF(bounds.X + guides["x10"], bounds.Y + guides["y3"]);
        pointArray[23] = new PointF(bounds.X + guides["sx12"], bounds.Y + guides["sy4"]);
        pointArray[24] = new PointF(bounds.X + guides["x11"], bounds.Y + guides["y4"]);
        pointArray[25] = new PointF(bounds.X + guides["sx13"], bounds.Y + guides["sy5"]);
        pointArray[26] = new PointF(bounds.X + guides["x12"], bounds.Y + guides["y5"]);
        pointArray[27] = new PointF(bounds.X + guides["sx14"], bounds.Y + guides["sy6"]);
        pointArray[28] = new PointF(bounds.X + guides["x13"], bounds.Y + guides["y6"]);
        pointArray[29] = new PointF(bounds.X + guides["sx15"], bounds.Y + guides["sy7"]);
        pointArray[30] = new PointF(bounds.X + guides["x14"], bounds.Y + guides["y7"]);
        pointArray[31] = new PointF(bounds.X + guides["sx16"], bounds.Y + guides["sy8"]);
        // Past the right-edge midpoint, the x guides are visited in reverse while the y guides
        // continue upward from y8 and sy9 toward the bottom.
        pointArray[32] = new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
        pointArray[33] = new PointF(bounds.X + guides["sx16"], bounds.Y + guides["sy9"]);
        pointArray[34] = new PointF(bounds.X + guides["x14"], bounds.Y + guides["y8"]);
        pointArray[35] = new PointF(bounds.X + guides["sx15"], bounds.Y + guides["sy10"]);
        pointArray[36] = new PointF(bounds.X + guides["x13"], bounds.Y + guides["y9"]);
        pointArray[37] = new PointF(bounds.X + guides["sx14"], bounds.Y + guides["sy11"]);
        pointArray[38] = new PointF(bounds.X + guides["x12"], bounds.Y + guides["y10"]);
        pointArray[39] = new PointF(bounds.X + guides["sx13"], bounds.Y + guides["sy12"]);
        pointArray[40] = new PointF(bounds.X + guides["x11"], bounds.Y + guides["y11"]);
        pointArray[41] = new PointF(bounds.X + guides["sx12"], bounds.Y + guides["sy13"]);
        pointArray[42] = new PointF(bounds.X + guides["x10"], bounds.Y + guides["y12"]);
        pointArray[43] = new PointF(bounds.X + guides["sx11"], bounds.Y + guides["sy14"]);
        pointArray[44] = new PointF(bounds.X + guides["x9"], bounds.Y + guides["y13"]);
        pointArray[45] = new PointF(bounds.X + guides["sx10"], bounds.Y + guides["sy15"]);
        pointArray[46] = new PointF(bounds.X + guides["x8"], bounds.Y + guides["y14"]);
        pointArray[47] = new PointF(bounds.X + guides["sx9"], bounds.Y + guides["sy16"]);
        pointArray[48] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
        pointArray[49] = new PointF(bounds.X + guides["sx8"], bounds.Y + guides["sy16"]);
        pointArray[50] = new PointF(bounds.X + guides["x7"], bounds.Y + guides["y14"]);
        pointArray[51] = new PointF(bounds.X + guides["sx7"], bounds.Y + guides["sy15"]);
        pointArray[52] = new PointF(bounds.X + guides["x6"], bounds.Y + guides["y13"]);
        pointArray[53] = new PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy14"]);
        pointArray[54] = new PointF(bounds.X + guides["x5"], bounds.Y + guides["y12"]);
        pointArray[55] = new PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy13"]);
        pointArray[56] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y11"]);
        pointArray[57] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy12"]);
        pointArray[58] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y10"]);
        pointArray[59] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy11"]);
        pointArray[60] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y9"]);
        pointArray[61] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy10"]);
        pointArray[62] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y8"]);
        pointArray[63] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy9"]);
        // A missing key among the roughly sixty lookups above throws before this line runs, so no
        // partly built figure is returned.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds an eight-point outline from the FourPointStar guides. Its four outer points are the
    /// edge midpoints of bounds, and its four inner points come from just four guide values: sx1
    /// and sx2 for the columns, and sy1 and sy2 for the rows.
    /// </summary>
    internal PdfPath BuildDiamondShape()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.FourPointStar);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[8];
        // The points run left midpoint, upper-left inner point, top midpoint, and so on clockwise.
        // Each inner point pairs one of the two columns with one of the two rows.
        pointArray[0] = new PointF(bounds.X, bounds.Y + bounds.Height / 2);
        // Point 1 and point 7 share sx1, and point 3 and point 5 share sx2. For example, with sx1
        // = 30, sx2 = 70, sy1 = 30 and sy2 = 70 in a 100-square, the inner points are (30,30),
        // (70,30), (70,70) and (30,70).
        pointArray[1] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy1"]);
        pointArray[2] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        pointArray[3] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy1"]);
        pointArray[4] = new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
        pointArray[5] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy2"]);
        pointArray[6] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
        pointArray[7] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy2"]);
        // The eight points form one polyline, and CloseFigure joins the bottom-left inner point
        // back to the left midpoint.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path;
    }

    /// <summary>
    /// Traces a ten-point polygon with one point on the frame, the top-edge midpoint, and an inner
    /// point on the centre line near the bottom. Left-to-right pairs share a y guide: point i pairs
    /// with point 4 - i, modulo 10. For example, points 0 and 4 share y1, and points 5 and 9 share
    /// sy2.
    /// </summary>
    internal PdfPath GetStar5PointPath()
    {
        Dictionary<string, float> guides = GetGuides(AutoShapeType.FivePointStar);
        PdfPath path1 = new PdfPath();
        PdfPath path = path1;
        PointF[] pointArray = new PointF[10];
        // The figure starts at (x1, y1) on the left rather than at an edge midpoint, so
        // CloseFigure's final edge runs from point 9 back to here.
        pointArray[0] = new PointF(bounds.X + guides["x1"], bounds.Y + guides["y1"]);
        pointArray[1] = new PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy1"]);
        // Point 2 is the only point placed on an edge of bounds. The lowest points, 6 and 8 at row
        // y2, come from guides.
        pointArray[2] = new PointF(bounds.X + bounds.Width / 2, bounds.Y);
        pointArray[3] = new PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy1"]);
        pointArray[4] = new PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]);
        pointArray[5] = new PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy2"]);
        pointArray[6] = new PointF(bounds.X + guides["x3"], bounds.Y + guides["y2"]);
        // Point 7 lies on the vertical centre line at row sy3, between the two bottom points 6 and
        // 8.
        pointArray[7] = new PointF(bounds.X + bounds.Width / 2, bounds.Y + guides["sy3"]);
        pointArray[8] = new PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        pointArray[9] = new PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy2"]);
        // All ten points go into one polyline, which CloseFigure then closes.
        path.AddLine(pointArray);
        path1.CloseFigure();
        return path;
    }
}
