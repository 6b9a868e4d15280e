using ComponentPro.Pdf.Graphics;
using ComponentPro.Word;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;


internal partial class AutoShapePaths

{
#if WORD_DUPLICATE // the same field stands in AutoShapePaths.cs, which is kept
    private RectangleF bounds;
#endif

    /// <summary>
    /// Each shape asks for its own guide table; every key read below must be present in it, or the
    /// Dictionary indexer throws KeyNotFoundException.
    /// </summary>
    internal PdfPath GetCurvedDownRibbonPath()
    {
        ComponentPro.Pdf.Graphics.PdfPath pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();
        var list = new Dictionary<string, float>();
        {

            // Guide values are offsets from the top-left corner of bounds, so each is added to
            // bounds.X or bounds.Y.
            list = GetGuides(AutoShapeType.CurvedDownRibbon);
            pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();

            System.Drawing.PointF[] p;
            p = new PointF[] { new PointF(this.bounds.X, this.bounds.Y), new PointF(this.bounds.X + list["cx1"], this.bounds.Y + list["cy1"]), new PointF(this.bounds.X + list["x3"], this.bounds.Y + list["y1"]) };
            // The start point is repeated as the first control point, so the curve leaves the
            // start heading toward p[1]. Each Bezier below follows this pattern.
            pdfPath.AddBezier(p[0], p[0], p[1], p[2]);
            p[0] = new PointF(this.bounds.X + list["x2"], this.bounds.Y + list["y3"]);
            p[1] = new PointF(this.bounds.X + this.bounds.Width / 2, this.bounds.Y + list["cy3"]);
            p[2] = new PointF(this.bounds.X + list["x5"], this.bounds.Y + list["y3"]);
            pdfPath.AddBezier(p[0], p[0], p[1], p[2]);
            p[0] = new PointF(this.bounds.X + list["x4"], this.bounds.Y + list["y1"]);
            p[1] = new PointF(this.bounds.X + list["cx2"], this.bounds.Y + list["cy1"]);
            p[2] = new PointF(this.bounds.Right, this.bounds.Y);
            pdfPath.AddBezier(p[0], p[0], p[1], p[2]);
            System.Drawing.PointF[] pts1;
            pts1 = new PointF[] { new PointF(this.bounds.X + list["x6"], this.bounds.Y + list["y2"]),
                            new PointF(this.bounds.Right, this.bounds.Y + list["rh"]),
                            new PointF(this.bounds.X + list["cx5"], this.bounds.Y + list["cy4"]),
                            new PointF(this.bounds.X + list["x5"], this.bounds.Y + list["y5"])
                        };
            // This one-element array is reused at line 58 to carry the figure on to the left-side
            // point.
            System.Drawing.PointF[] pts;
            pts = new PointF[] { pts1[0] };
            pdfPath.AddLines(pts);
            pdfPath.AddBezier(pts1[1], pts1[1], pts1[2], pts1[3]);
            p[0] = new PointF(this.bounds.X + list["x5"], this.bounds.Y + list["y6"]);
            p[1] = new PointF(this.bounds.X + this.bounds.Width / 2, this.bounds.Y + list["cy6"]);
            p[2] = new PointF(this.bounds.X + list["x2"], this.bounds.Y + list["y6"]);
            pdfPath.AddBezier(p[0], p[0], p[1], p[2]);
            p[0] = new PointF(this.bounds.X + list["x2"], this.bounds.Y + list["y5"]);
            p[1] = new PointF(this.bounds.X + list["cx4"], this.bounds.Y + list["cy4"]);
            p[2] = new PointF(this.bounds.X, this.bounds.Y + list["rh"]);
            pdfPath.AddBezier(p[0], p[0], p[1], p[2]);
            p[0] = new PointF(this.bounds.X + this.bounds.Width / 8, this.bounds.Y + list["y2"]);
            pts[0] = p[0];
            pdfPath.AddLines(pts);
            // This closes the outer outline before the fold lines are added.
            pdfPath.CloseFigure();
            // Each two-point segment below is closed as its own figure, so the fold and edge lines
            // are not joined to the outline or to one another.
            System.Drawing.PointF[] pts2;
            pts2 = new PointF[] { new PointF(this.bounds.X + list["x2"], this.bounds.Y + list["y5"]),
                new PointF(this.bounds.X + list["x2"], this.bounds.Y + list["y3"])};
            pdfPath.AddLines(pts2);
            pdfPath.CloseFigure();
            pts2[0] = new PointF(this.bounds.X + list["x5"], this.bounds.Y + list["y3"]);
            pts2[1] = new PointF(this.bounds.X + list["x5"], this.bounds.Y + list["y5"]);
            pdfPath.AddLines(pts2);
            pdfPath.CloseFigure();
            pts2[0] = new PointF(this.bounds.X + list["x3"], this.bounds.Y + list["y1"]);
            pts2[1] = new PointF(this.bounds.X + list["x3"], this.bounds.Y + list["y7"]);
            pdfPath.AddLines(pts2);
            pdfPath.CloseFigure();
            pts2[0] = new PointF(this.bounds.X + list["x4"], this.bounds.Y + list["y7"]);
            pts2[1] = new PointF(this.bounds.X + list["x4"], this.bounds.Y + list["y1"]);
            pdfPath.AddLines(pts2);
            pdfPath.CloseFigure();
        }
        return pdfPath;
    }

    internal PdfPath GetCurvedLeftArrowPath()
    {
        ComponentPro.Pdf.Graphics.PdfPath pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();
        var list = new Dictionary<string, float>();
        {
            list = GetGuides(AutoShapeType.CurvedLeftArrow);
            // Arcs are built in a GDI+ GraphicsPath, which joins consecutive arcs and lines within
            // a figure with straight segments. The result is converted at the end.
            GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
            System.Drawing.PointF[] points;
            points = new PointF[7];
            points[0] = new PointF(this.bounds.Right, this.bounds.Y + list["y3"]);
            // The ellipse is twice the box width, and its left side sits at Right - 2*Width, so
            // its centre is on bounds.X. For example, X=10 and Width=100 give a rectangle from -90
            // to 110 with its centre at 10. The sweep of -90 runs counterclockwise on screen from
            // 0° (east) to 270° (north), because the y axis points down.
            graphicsPath.AddArc(this.bounds.Right - this.bounds.Width * 2, points[0].Y - list["hR"], this.bounds.Width * 2, list["hR"] * 2, 0, -90);
            points[1] = new System.Drawing.PointF(this.bounds.X, this.bounds.Y);
            // This arc has the same ellipse centred on the left edge, starting at the top (270°)
            // and sweeping 90° clockwise to the east point.
            graphicsPath.AddArc(points[1].X - this.bounds.Width, points[1].Y, this.bounds.Width * 2, list["hR"] * 2, 270, 90);
            points[2] = new PointF(this.bounds.Right, this.bounds.Y + list["y3"]);
            graphicsPath.AddArc(points[2].X - this.bounds.Width * 2, points[2].Y - list["hR"], this.bounds.Width * 2, list["hR"] * 2, 0, list["swAng"]);
            points[3] = new PointF(this.bounds.X + list["x1"], this.bounds.Y + list["y8"]);
            points[4] = new PointF(this.bounds.X, this.bounds.Y + list["y6"]);
            graphicsPath.AddLine(points[3], points[4]);
            points[5] = new PointF(this.bounds.X + list["x1"], this.bounds.Y + list["y4"]);
            graphicsPath.AddLine(points[4], points[5]);
            points[6] = new PointF(this.bounds.X + list["x1"], this.bounds.Y + list["y5"]);
            graphicsPath.AddLine(points[5], points[6]);
            // This arc closes the arrow body back along the ellipse from angle swAng, sweeping
            // swAng2 degrees.
            graphicsPath.AddArc(this.bounds.X - this.bounds.Width, points[1].Y, this.bounds.Width * 2, list["hR"] * 2, list["swAng"], list["swAng2"]);
            // PathPoints and PathTypes together preserve the segment kinds (line or Bezier) and
            // the figure starts of the GDI+ path.
            pdfPath = new PdfPath(graphicsPath.PathPoints, graphicsPath.PathTypes);
        }
        return pdfPath;
    }
    internal PdfPath GetCurvedRightArrowPath()
    {
        ComponentPro.Pdf.Graphics.PdfPath pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();
        var list = new Dictionary<string, float>();
        {
            list = GetGuides(AutoShapeType.CurvedRightArrow);
            GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
            System.Drawing.PointF[] p;
            p = new PointF[7];
            p[0] = new PointF(this.bounds.X, this.bounds.Y + list["hR"]);
            // The rectangle starts at bounds.X with twice the width, so the ellipse centre is at
            // bounds.Right. Starting at 180° puts the arc start on the left edge at height hR.
            graphicsPath.AddArc(this.bounds.X, p[0].Y - list["hR"], this.bounds.Width * 2, list["hR"] * 2, 180, list["mswAng"]);
            p[1] = new PointF(this.bounds.X + list["x1"], this.bounds.Y + list["y4"]);
            p[2] = new PointF(this.bounds.Right, this.bounds.Y + list["y6"]);
            graphicsPath.AddLine(p[1], p[2]);
            p[3] = new PointF(this.bounds.X + list["x1"], this.bounds.Y + list["y8"]);
            graphicsPath.AddLine(p[2], p[3]);
            p[4] = new PointF(this.bounds.X + list["x1"], this.bounds.Y + list["y7"]);
            // Subtracting x1 from p[4].X returns to bounds.X. Subtracting 2*hR from the y value
            // places the ellipse bottom at y7.
            graphicsPath.AddArc(p[4].X - list["x1"], p[4].Y - list["hR"] * 2, this.bounds.Width * 2, list["hR"] * 2, list["stAng"], list["swAng"]);
            // The arrow outline is closed here. The figure that follows is the separate upper
            // band.
            graphicsPath.CloseFigure();
            p[5] = new PointF(this.bounds.X, this.bounds.Y + list["hR"]);
            graphicsPath.AddArc(p[5].X, p[5].Y - list["hR"], this.bounds.Width * 2, list["hR"] * 2, 180, 90);
            p[6] = new PointF(this.bounds.Right, this.bounds.Y + list["th"]);
            // p[5].X + Width equals bounds.Right, and p[5].Y - hR equals bounds.Y, so this line
            // starts at the top-right corner, where the previous 90° arc ends.
            graphicsPath.AddLine(p[5].X + this.bounds.Width, p[5].Y - list["hR"], p[6].X, p[6].Y);
            graphicsPath.AddArc(p[6].X - this.bounds.Width, p[6].Y, this.bounds.Width * 2, list["hR"] * 2, 270, list["swAng2"]);
            pdfPath = new PdfPath(graphicsPath.PathPoints, graphicsPath.PathTypes);
        }
        return pdfPath;
    }
    internal PdfPath GetCurvedUpArrowPath()
    {
        ComponentPro.Pdf.Graphics.PdfPath pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();
        var list = new Dictionary<string, float>();
        {
            list = GetGuides(AutoShapeType.CurvedUpArrow);
            GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
            System.Drawing.PointF[] p;
            p = new PointF[7];
            // wR and the full box height are the half-axes of every ellipse in this shape. Each
            // rectangle below is therefore 2*wR by 2*Height.
            SizeF wr = new SizeF(list["wR"], bounds.Height);
            //p1
            p[0] = new PointF(this.bounds.X + list["ix"], this.bounds.Y + list["iy"]);
            //p2
            p[1] = new PointF(bounds.X + list["x4"], bounds.Y + list["y1"]);
            //p3
            p[2] = new PointF(bounds.X + list["x6"], bounds.Y);
            //p4

            p[3] = new PointF(bounds.X + list["x8"], bounds.Y + list["y1"]);
            //p5

            p[4] = new PointF(bounds.X + list["x7"], bounds.Y + list["y1"]);
            //p6

            p[5] = new PointF(bounds.X + list["wR"], bounds.Bottom);
            //p7

            p[6] = new PointF(bounds.X + list["th"], bounds.Y);

            // p[0].Y - Height - iy reduces to bounds.Y - Height. This centres the ellipse
            // vertically on the top edge, because the rectangle is 2*Height tall.
            graphicsPath.AddArc(p[5].X - wr.Width, p[0].Y - wr.Height - list["iy"], wr.Width * 2, wr.Height * 2, list["stAng2"], list["swAng2"]);
            graphicsPath.AddLine(p[1], p[2]);
            graphicsPath.AddLine(p[2], p[3]);
            graphicsPath.AddLine(p[3], p[4]);

            // The rectangle top is bounds.Y - Height, so this ellipse is also centred on the top
            // edge, with its left side at x = th.
            graphicsPath.AddArc(p[6].X, bounds.Y - wr.Height, wr.Width * 2, wr.Height * 2, list["stAng3"], list["swAng"]);
            // The top is Bottom - 2*Height, which again puts the centre at bounds.Y. The arc runs
            // clockwise from the bottom point (90°) to the left point (180°).
            graphicsPath.AddArc(p[5].X - wr.Width, p[5].Y - wr.Height * 2, wr.Width * 2, wr.Height * 2, 90, 90);
            // The negative sweep runs counterclockwise on screen, from the left point up to the
            // top point.
            graphicsPath.AddArc(p[6].X, p[6].Y - wr.Height, wr.Width * 2, wr.Height * 2, 180, -90);
            pdfPath = new PdfPath(graphicsPath.PathPoints, graphicsPath.PathTypes);
        }
        return pdfPath;
    }

    internal PdfPath GetCurvedUpRibbonPath()
    {
        ComponentPro.Pdf.Graphics.PdfPath pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();
        var list = new Dictionary<string, float>();
        {
            list = GetGuides(AutoShapeType.CurvedUpRibbon);
            pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();
            // The figure starts at the bottom-left corner, and line 203 ends back at the same
            // corner, so the outline closes without a gap.
            PointF[]p = { new PointF(bounds.X, bounds.Bottom), new PointF(bounds.X + (bounds.Width / 8), bounds.Y + list["y2"]), new PointF(bounds.X, bounds.Y + list["q1"]), new PointF(bounds.X + list["cx4"], bounds.Y + list["cy4"]), new PointF(bounds.X + list["x2"], bounds.Y + list["y5"]) };

            pdfPath.AddLines(new PointF[] { p[0], p[1] });
            pdfPath.AddBezier(p[2], p[2], p[3], p[4]);
            System.Drawing.PointF[] p1 = { new PointF(bounds.X + list["x2"], bounds.Y + list["y6"]), new PointF(bounds.X + (bounds.Width / 2), bounds.Y + list["cy6"]), new PointF(bounds.X + list["x5"], bounds.Y + list["y6"]) };

            pdfPath.AddBezier(p1[0], p1[0], p1[1], p1[2]);
            PointF[] p2 = { new PointF(bounds.X + list["x5"], bounds.Y + list["y5"]), new PointF(bounds.X + list["cx5"], bounds.Y + list["cy4"]), new PointF(bounds.Right, bounds.Y + list["q1"]) };

            pdfPath.AddBezier(p2[0], p2[0], p2[1], p2[2]);
            // p3[1] is the bottom-right corner. The Bezier added next starts there after a
            // straight run to p3[0].
            PointF[] p3 = { new PointF(bounds.X + list["x6"], bounds.Y + list["y2"]), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.X + list["cx2"], bounds.Y + list["cy1"]), new PointF(bounds.X + list["x4"], bounds.Y + list["y1"]) };
            pdfPath.AddLines(new PointF[] { p3[0] });
            pdfPath.AddBezier(p3[1], p3[1], p3[2], p3[3]);
            p2[0] = new PointF(bounds.X + list["x5"], bounds.Y + list["y3"]);
            p2[1] = new PointF(bounds.X + (bounds.Width / 2), bounds.Y + list["cy3"]);
            p2[2] = new PointF(bounds.X + list["x2"], bounds.Y + list["y3"]);
            pdfPath.AddBezier(p2[0], p2[0], p2[1], p2[2]);
            PointF[] p4 = { new PointF(bounds.X + list["x3"], bounds.Y + list["y1"]), new PointF(bounds.X + list["cx1"], bounds.Y + list["cy1"]), new PointF(bounds.X, bounds.Bottom) };
            pdfPath.AddBezier(p4[0], p4[0], p4[1], p4[2]);
            // Only the outer outline is closed here. The four fold lines below are each added and
            // closed as separate figures.
            pdfPath.CloseFigure();
            PointF[] p5 = { new PointF(bounds.X + list["x2"], bounds.Y + list["y3"]), new PointF(bounds.X + list["x2"], bounds.Y + list["y5"]) };
            pdfPath.AddLines(p5);
            pdfPath.CloseFigure();
            p5[0] = new PointF(bounds.X + list["x5"], bounds.Y + list["y5"]);
            p5[1] = new PointF(bounds.X + list["x5"], bounds.Y + list["y3"]);
            pdfPath.AddLines(p5);
            pdfPath.CloseFigure();
            p5[0] = new PointF(bounds.X + list["x3"], bounds.Y + list["y7"]);
            p5[1] = new PointF(bounds.X + list["x3"], bounds.Y + list["y1"]);
            pdfPath.AddLines(p5);
            pdfPath.CloseFigure();
            p5[0] = new PointF(bounds.X + list["x4"], bounds.Y + list["y1"]);
            p5[1] = new PointF(bounds.X + list["x4"], bounds.Y + list["y7"]);
            pdfPath.AddLines(p5);
            pdfPath.CloseFigure();
        }

        return pdfPath;
    }

    internal PdfPath BuildDecagonPath()
    {
        // The guides supply two x pairs (x1 to x4) and two y pairs (y1 to y4). The left and right
        // vertices sit at half height, which gives ten vertices in total.
        var list = GetGuides(AutoShapeType.Decagon);
        ComponentPro.Pdf.Graphics.PdfPath pdfPath = new ComponentPro.Pdf.Graphics.PdfPath();
        // Vertices run clockwise on screen, starting at the left middle point and passing across
        // the top edge before coming back along the bottom.
        PointF[] p = {
            new PointF(bounds.X, bounds.Y + bounds.Height / 2),
            new PointF(bounds.X + list["x1"], bounds.Y + list["y2"]),
            new PointF(bounds.X + list["x2"], bounds.Y + list["y1"]),
            new PointF(bounds.X + list["x3"], bounds.Y + list["y1"]),
            new PointF(bounds.X + list["x4"], bounds.Y + list["y2"]),
            new PointF(bounds.Right, bounds.Y + bounds.Height / 2),
            new PointF(bounds.X + list["x4"], bounds.Y + list["y3"]),
            new PointF(bounds.X + list["x3"], bounds.Y + list["y4"]),
            new PointF(bounds.X + list["x2"], bounds.Y + list["y4"]),
            new PointF(bounds.X + list["x1"], bounds.Y + list["y3"])
        };
        pdfPath.AddLines(p);
        // Closing the figure adds the tenth edge, from the last point back to the left middle
        // point.
        pdfPath.CloseFigure();
        return pdfPath;
    }
}
