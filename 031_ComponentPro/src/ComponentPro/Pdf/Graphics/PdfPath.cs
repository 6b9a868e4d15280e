// Written from its callers (113's Word-to-PDF renderer and its preset shape outlines): a path of figures made of
// lines, arcs and Bezier curves, and the line caps and joins of a pen; the graphics draw and fill a path.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PdfSharp.Drawing;

namespace ComponentPro.Pdf.Graphics
{
    /// <summary>How the ends of an open line are drawn.</summary>
    public enum PdfLineCap
    {
        Flat,
        Round,
        Square
    }

    /// <summary>How two segments of a line meet.</summary>
    public enum PdfLineJoin
    {
        Miter,
        Round,
        Bevel
    }

    /// <summary>
    /// A path: figures of lines, arcs and Bezier curves, each open or closed, kept as the points and point types of
    /// a GDI+ path (start 0, line 1, Bezier 3, the close flag 0x80).
    /// </summary>
    public class PdfPath : IDisposable
    {
        private readonly GraphicsPath m_path;

        public PdfPath()
        {
            m_path = new GraphicsPath();
        }

        public PdfPath(PointF[] points, byte[] types)
        {
            m_path = new GraphicsPath(points, types);
        }

        public PointF[] PathPoints
        {
            get { return m_path.PointCount == 0 ? new PointF[0] : m_path.PathPoints; }
        }

        public byte[] PathTypes
        {
            get { return m_path.PointCount == 0 ? new byte[0] : m_path.PathTypes; }
        }

        public int PointCount
        {
            get { return m_path.PointCount; }
        }

        public FillMode FillMode
        {
            get { return m_path.FillMode; }
            set { m_path.FillMode = value; }
        }

        public RectangleF GetBounds()
        {
            return m_path.GetBounds();
        }

        public void StartFigure()
        {
            m_path.StartFigure();
        }

        public void CloseFigure()
        {
            m_path.CloseFigure();
        }

        public void CloseAllFigures()
        {
            m_path.CloseAllFigures();
        }

        public void AddLine(PointF point1, PointF point2)
        {
            m_path.AddLine(point1, point2);
        }

        public void AddLine(float x1, float y1, float x2, float y2)
        {
            m_path.AddLine(x1, y1, x2, y2);
        }

        /// <summary>Lines through the points, joined to the figure's last point.</summary>
        public void AddLines(PointF[] points)
        {
            m_path.AddLines(points);
        }

        /// <summary>Lines through the points (the shape outlines' name for <see cref="AddLines"/>).</summary>
        public void AddLine(PointF[] points)
        {
            AddLines(points);
        }


        public void AddPolygon(PointF[] points)
        {
            m_path.AddPolygon(points);
        }

        public void AddArc(RectangleF rectangle, float startAngle, float sweepAngle)
        {
            m_path.AddArc(rectangle, startAngle, sweepAngle);
        }

        public void AddArc(float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            m_path.AddArc(x, y, width, height, startAngle, sweepAngle);
        }

        public void AddBezier(PointF start, PointF control1, PointF control2, PointF end)
        {
            m_path.AddBezier(start, control1, control2, end);
        }

        public void AddBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            m_path.AddBezier(x1, y1, x2, y2, x3, y3, x4, y4);
        }

        /// <summary>Bezier curves through the points: a start point, then three points a curve.</summary>
        public void AddBeziers(PointF[] points)
        {
            m_path.AddBeziers(points);
        }

        /// <summary>Bezier curves through the points (the shape outlines' name for <see cref="AddBeziers"/>).</summary>
        public void AddBezier(PointF[] points)
        {
            AddBeziers(points);
        }


        public void AddRectangle(RectangleF rectangle)
        {
            m_path.AddRectangle(rectangle);
        }

        public void AddEllipse(RectangleF rectangle)
        {
            m_path.AddEllipse(rectangle);
        }

        public void AddEllipse(float x, float y, float width, float height)
        {
            m_path.AddEllipse(x, y, width, height);
        }

        public void AddPie(float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            m_path.AddPie(x, y, width, height, startAngle, sweepAngle);
        }

        public void AddPath(PdfPath path, bool connect)
        {
            m_path.AddPath(path.m_path, connect);
        }

        public void Transform(Matrix matrix)
        {
            m_path.Transform(matrix);
        }

        public void Reset()
        {
            m_path.Reset();
        }

        public void Dispose()
        {
            m_path.Dispose();
        }

        /// <summary>The path as PDFsharp fills it: every figure closed (a fill closes each figure anyway, and
        /// PDFsharp starts a figure after a closed one only).</summary>
        internal XGraphicsPath ToFillPath()
        {
            XGraphicsPath result = new XGraphicsPath();
            result.FillMode = m_path.FillMode == FillMode.Winding ? XFillMode.Winding : XFillMode.Alternate;
            foreach (int[] figure in Figures())
            {
                AddFigure(result, figure[0], figure[1]);
                result.CloseFigure();
            }
            return result;
        }

        /// <summary>The path as PDFsharp strokes it: a path of each figure, closed where it was closed (in one
        /// path PDFsharp would join an open figure's end to the next figure's start).</summary>
        internal XGraphicsPath[] ToStrokePaths()
        {
            System.Collections.Generic.List<XGraphicsPath> result = new System.Collections.Generic.List<XGraphicsPath>();
            foreach (int[] figure in Figures())
            {
                XGraphicsPath path = new XGraphicsPath();
                if (AddFigure(path, figure[0], figure[1]))
                    path.CloseFigure();
                result.Add(path);
            }
            return result.ToArray();
        }

        // Each figure's first and last point index (a figure begins at a start point, type 0).
        private System.Collections.Generic.IEnumerable<int[]> Figures()
        {
            byte[] types = PathTypes;
            int i = 0;
            while (i < types.Length)
            {
                int end = i + 1;
                while (end < types.Length && (types[end] & 0x07) != 0)
                    end++;
                yield return new int[] { i, end };
                i = end;
            }
        }

        // The figure's lines and Bezier curves; true when it was closed.
        private bool AddFigure(XGraphicsPath result, int start, int end)
        {
            PointF[] points = PathPoints;
            byte[] types = PathTypes;
            bool closed = false;
            int j = start + 1;
            if (j == end)
                result.AddLine(points[start].X, points[start].Y, points[start].X, points[start].Y);
            while (j < end)
            {
                if ((types[j] & 0x07) == 3 && j + 2 < end)
                {
                    result.AddBezier(points[j - 1].X, points[j - 1].Y, points[j].X, points[j].Y,
                        points[j + 1].X, points[j + 1].Y, points[j + 2].X, points[j + 2].Y);
                    closed |= (types[j + 2] & 0x80) != 0;
                    j += 3;
                }
                else
                {
                    result.AddLine(points[j - 1].X, points[j - 1].Y, points[j].X, points[j].Y);
                    closed |= (types[j] & 0x80) != 0;
                    j++;
                }
            }
            return closed;
        }
    }

    public partial class PdfGraphics
    {
        public void DrawPath(PdfPen pen, PdfPath path)
        {
            DrawPath(pen, null, path);
        }

        public void DrawPath(PdfBrush brush, PdfPath path)
        {
            DrawPath(null, brush, path);
        }

        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (pen == null && brush == null)
                throw new ArgumentNullException("pen");
            XGraphicsPath fill = brush == null ? null : path.ToFillPath();
            XGraphicsPath[] strokes = pen == null ? null : path.ToStrokePaths();
            Add(c =>
            {
                if (fill != null)
                    c.Graphics.DrawPath(brush.ToXBrush(c.Alpha), fill);
                if (strokes != null)
                {
                    XPen xpen = pen.ToXPen(c.Alpha);
                    foreach (XGraphicsPath stroke in strokes)
                        c.Graphics.DrawPath(xpen, stroke);
                }
            });
        }
    }
}
