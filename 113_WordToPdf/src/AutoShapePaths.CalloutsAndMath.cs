/*
 * Builds PdfPath outlines for a group of Word AutoShapes: line callouts, a corner, the math
 * symbols, a moon, a no-symbol sign, a notched arrow, an octagon, a parallelogram, a pentagon, a
 * pie and a plaque. Each path method first calls GetGuides with its shape type and gets a
 * dictionary of named guide values. It treats those values as offsets from the top-left of the
 * shared bounds rectangle. Separate pieces such as a callout frame and its leader lines are kept
 * apart with CloseFigure or StartFigure so they are not joined by connecting segments. GetOperands
 * and GetCustomAdjustments are the formula helpers: they turn formula tokens into numbers and
 * produce the custom adjustment values those lookups use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Word;

internal partial class AutoShapePaths
{
    /// <summary>
    /// Draws the callout frame as a closed rectangle, then adds the leader as a separate
    /// one-segment figure, so the frame and leader are never joined. A guide key missing from the
    /// dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    internal PdfPath GetLineCallout1Path()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.LineCallout1);
      PdfPath pdfPath = new PdfPath();
      // leaderOffset is the more negative of x1 and x2 when either is below zero, and 0 otherwise. For
      // example, x1 = -20 and x2 = 30 give leaderOffset = -20.
      float leaderOffset = dictionary["x1"] < dictionary["x2"] ? (dictionary["x1"] < 0.0 ? dictionary["x1"] : 0.0f) : (dictionary["x2"] < 0.0 ? dictionary["x2"] : 0.0f);
      RectangleF rectangleF = this.bounds;
      // A negative leader start would fall left of the shape, so the whole frame moves right by
      // -leaderOffset. The leader origin then lands on the original left edge. With leaderOffset = -20 the rectangle
      // starts at bounds.X + 20. When leaderOffset is 0 the bounds are used unchanged.
      if ((double) leaderOffset < 0.0)
        rectangleF = new RectangleF(this.bounds.X - leaderOffset, this.bounds.Y, this.bounds.Width, this.bounds.Height);
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(rectangleF.X, rectangleF.Y),
        new PointF(rectangleF.Right, rectangleF.Y),
        new PointF(rectangleF.Right, rectangleF.Bottom),
        new PointF(rectangleF.X, rectangleF.Bottom)
      });
      pdfPath.CloseFigure();
      // The leader ends are placed from rectangleF, not bounds, so they move together with a
      // shifted frame. With leaderOffset = -20 and x2 = 30, the second end lands at bounds.X + 20
      // + 30 = bounds.X + 50.
      PointF[] pointFarray = new PointF[2]
      {
        new PointF(rectangleF.X + dictionary["x1"], rectangleF.Y + dictionary["y1"]),
        new PointF(rectangleF.X + dictionary["x2"], rectangleF.Y + dictionary["y2"])
      };
      pdfPath.AddLine(pointFarray[0], pointFarray[1]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Draws the frame and then three open pieces. The first is a vertical accent bar at x1 that
    /// spans the full height. The other two are leader segments from (x1,y1) to (x2,y2) and from
    /// (x2,y2) to (x3,y3). Both ends of the bar and the leader start share the same x1 column.
    /// </summary>
    internal PdfPath GetLineCallout3AccentBarPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.LineCallout3AccentBar);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Bottom),
        new PointF(this.bounds.X, this.bounds.Bottom)
      });
      pdfPath.CloseFigure();
      PointF[] pointFarray = new PointF[5]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Bottom),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y3"])
      };
      // StartFigure after each segment keeps the bar and the two leader segments as separate
      // figures. Without it, AddLine would connect the bar's bottom end to the leader's start.
      pdfPath.AddLine(pointFarray[0], pointFarray[1]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[2], pointFarray[3]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[3], pointFarray[4]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    internal PdfPath GetLineCallout3BorderandAccentBarPath()
    {
      this.GetGuides(AutoShapeType.LineCallout3BorderandAccentBar);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[2]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    internal PdfPath GetLineCallout3NoBorderPath()
    {
      this.GetGuides(AutoShapeType.LineCallout3NoBorder);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[2]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Draws the frame rectangle, then a two-segment leader through the three guide points (x1,y1),
    /// (x2,y2) and (x3,y3). Each segment is its own figure.
    /// </summary>
    internal PdfPath GetLineCallout3Path()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.LineCallout3);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Bottom),
        new PointF(this.bounds.X, this.bounds.Bottom)
      });
      pdfPath.CloseFigure();
      pdfPath.StartFigure();
      PointF[] pointFarray = new PointF[3]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y3"])
      };
      // The two segments share pointFarray[1], so the leader looks continuous even though it is
      // split into two figures.
      pdfPath.AddLine(pointFarray[0], pointFarray[1]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[1], pointFarray[2]);
      return pdfPath;
    }

    /// <summary>
    /// Works like GetLineCallout3AccentBarPath with one more leader point. It adds the frame, the
    /// full-height bar at x1, and then three leader segments chained through (x1,y1) to (x4,y4),
    /// each started as a new figure.
    /// </summary>
    internal PdfPath GetLineCallout4AccentBarPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.LineCallout4AccentBar);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Bottom),
        new PointF(this.bounds.X, this.bounds.Bottom)
      });
      pdfPath.CloseFigure();
      PointF[] pointFarray = new PointF[6]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Bottom),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x4"], this.bounds.Y + dictionary["y4"])
      };
      pdfPath.AddLine(pointFarray[0], pointFarray[1]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[2], pointFarray[3]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[3], pointFarray[4]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[4], pointFarray[5]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    internal PdfPath GetLineCallout4BorderandAccentBarPath()
    {
      this.GetGuides(AutoShapeType.LineCallout4BorderandAccentBar);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[2]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    internal PdfPath GetLineCallout4NoBorderPath()
    {
      this.GetGuides(AutoShapeType.LineCallout4NoBorder);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[2]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Draws the frame, then a leader of three segments chained through four guide points. The last
    /// figure is left without CloseFigure.
    /// </summary>
    internal PdfPath GetLineCallout4Path()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.LineCallout4);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Bottom),
        new PointF(this.bounds.X, this.bounds.Bottom)
      });
      pdfPath.CloseFigure();
      PointF[] pointFarray = new PointF[4]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x4"], this.bounds.Y + dictionary["y4"])
      };
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[0], pointFarray[1]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[1], pointFarray[2]);
      pdfPath.StartFigure();
      pdfPath.AddLine(pointFarray[2], pointFarray[3]);
      return pdfPath;
    }

    /// <summary>
    /// Outlines an L-shape with six vertices: a vertical arm x1 wide and a foot running from y1
    /// down to the bottom. For bounds at (0,0) sized 100x100 with x1 = 30 and y1 = 70, the points
    /// are (0,0), (30,0), (30,70), (100,70), (100,100), (0,100).
    /// </summary>
    internal PdfPath GetCornerPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.Corner);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[6]
      {
        new PointF(this.bounds.X, this.bounds.Y),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.Right, this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.Right, this.bounds.Bottom),
        new PointF(this.bounds.X, this.bounds.Bottom)
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Adds two dots and a bar as three closed figures. Both dots have radius rad and are centred
    /// on the horizontal middle. The top dot's box starts at y1, and the bottom dot's box ends at
    /// y5. For a width of 200 and rad = 10, each dot box starts at X + 90 and is 20 wide.
    /// </summary>
    internal PdfPath GetMathDividePath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.MathDivide);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddEllipse(this.bounds.X + this.bounds.Width / 2f - dictionary["rad"], this.bounds.Y + dictionary["y1"], dictionary["rad"] * 2f, dictionary["rad"] * 2f);
      pdfPath.CloseFigure();
      // The box top is y5 minus the diameter, so the bottom dot's lower edge sits exactly on y5.
      pdfPath.AddEllipse(this.bounds.X + this.bounds.Width / 2f - dictionary["rad"], this.bounds.Y + dictionary["y5"] - dictionary["rad"] * 2f, dictionary["rad"] * 2f, dictionary["rad"] * 2f);
      pdfPath.CloseFigure();
      // The bar is the rectangle with columns x1 to x3 and rows y3 to y4, listed clockwise.
      PointF[] points = new PointF[4];
      points[0] = new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y3"]);
      points[1] = new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y3"]);
      points[2] = new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y4"]);
      points[3] = new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y4"]);
      pdfPath.AddLines(points);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Two rectangles over the same x1..x2 columns, one covering rows y1..y2 and the other y3..y4.
    /// Each is closed on its own, so the bars stay separate figures.
    /// </summary>
    internal PdfPath GetMathEqualPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.MathEqual);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y2"])
      });
      pdfPath.CloseFigure();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y4"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y4"])
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// A single rectangle from (x1,y1) to (x2,y2), closed into one figure.
    /// </summary>
    internal PdfPath GetMathMinusPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.MathMinus);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y2"])
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Traces the cross as a single 12-point polygon. The inner notches fall on the centre lines:
    /// points at yC and yI sit at half the width, and points at xF and xL sit at half the height.
    /// Mirrored corners reuse the same column guides (xA, xB, xD, xE) with the paired row guides
    /// (yA/yG and yB/yH).
    /// </summary>
    internal PdfPath GetMathMultiplyPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.MathMultiply);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[12]
      {
        new PointF(this.bounds.X + dictionary["xA"], this.bounds.Y + dictionary["yA"]),
        new PointF(this.bounds.X + dictionary["xB"], this.bounds.Y + dictionary["yB"]),
        new PointF(this.bounds.X + this.bounds.Width / 2f, this.bounds.Y + dictionary["yC"]),
        new PointF(this.bounds.X + dictionary["xD"], this.bounds.Y + dictionary["yB"]),
        new PointF(this.bounds.X + dictionary["xE"], this.bounds.Y + dictionary["yA"]),
        new PointF(this.bounds.X + dictionary["xF"], this.bounds.Y + this.bounds.Height / 2f),
        new PointF(this.bounds.X + dictionary["xE"], this.bounds.Y + dictionary["yG"]),
        new PointF(this.bounds.X + dictionary["xD"], this.bounds.Y + dictionary["yH"]),
        new PointF(this.bounds.X + this.bounds.Width / 2f, this.bounds.Y + dictionary["yI"]),
        new PointF(this.bounds.X + dictionary["xB"], this.bounds.Y + dictionary["yH"]),
        new PointF(this.bounds.X + dictionary["xA"], this.bounds.Y + dictionary["yG"]),
        new PointF(this.bounds.X + dictionary["xL"], this.bounds.Y + this.bounds.Height / 2f)
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Outlines both bars and the slash as one 20-point polygon in walking order. It runs along the
    /// top bar from x1 to x6, goes out to the slash ends (lx,ly) and (rx,ry), and comes back at
    /// rx6. It continues to x8, down the right side through rx5 and rx4, and along the lower bar to
    /// x8. It then goes out to the lower slash ends (drx,dry) and (dlx,dly), and returns through
    /// x3, x4 and x5 on the left.
    /// </summary>
    internal PdfPath GetMathNotEqualPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.MathNotEqual);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[20]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x6"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["lx"], this.bounds.Y + dictionary["ly"]),
        new PointF(this.bounds.X + dictionary["rx"], this.bounds.Y + dictionary["ry"]),
        new PointF(this.bounds.X + dictionary["rx6"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x8"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x8"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["rx5"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["rx4"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x8"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x8"], this.bounds.Y + dictionary["y4"]),
        new PointF(this.bounds.X + dictionary["rx3"], this.bounds.Y + dictionary["y4"]),
        new PointF(this.bounds.X + dictionary["drx"], this.bounds.Y + dictionary["dry"]),
        new PointF(this.bounds.X + dictionary["dlx"], this.bounds.Y + dictionary["dly"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y4"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y4"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x4"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x5"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y2"])
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Traces the cross as one 12-point polygon. The horizontal arm spans columns x1..x4 between
    /// rows y2..y3. The vertical arm spans rows y1..y4 between columns x2..x3. Its vertices
    /// alternate between these guide pairs clockwise from the left end of the horizontal arm.
    /// </summary>
    internal PdfPath GetMathPlusPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.MathPlus);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[12]
      {
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x4"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x4"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x3"], this.bounds.Y + dictionary["y4"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y4"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y3"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + dictionary["y3"])
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    internal PdfPath GetMoonPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.Moon);
      PdfPath pdfPath = new PdfPath();
      // The arc's rectangle is twice the shape width, so its 90 to 270 degree half spans from
      // bounds.X to bounds.X + Width. That half is the outer curve of the crescent.
      pdfPath.AddArc(this.bounds.X, this.bounds.Y, this.bounds.Width * 2f, this.bounds.Height, 90f, 180f);
      // A start angle below 180 is moved by half a turn. For example, stAng1 = 120 becomes 300,
      // while 200 is kept. The sweep is reduced with % 360, so a sweep of 400 becomes 40 and a
      // sweep of -370 becomes -10.
      float startAngle = dictionary["stAng1"];
      if ((double) startAngle < 180.0)
        startAngle += 180f;
      // The inner arc's box starts g0w from the left edge and is centred vertically: its
      // half-height dy1 is taken above the mid-line, and its width is g18w doubled.
      pdfPath.AddArc(this.bounds.X + dictionary["g0w"], this.bounds.Y + this.bounds.Height / 2f - dictionary["dy1"], dictionary["g18w"] * 2f, dictionary["dy1"] * 2f, startAngle, dictionary["swAng1"] % 360f);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Adds the outer ellipse as four consecutive quarter arcs, then two inner arcs as separate
    /// closed figures. The inner arcs share one box, inset by dr, with the same sweep but different
    /// start angles (stAng1 and stAng2).
    /// </summary>
    internal PdfPath GetNoSymbolPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.NoSymbol);
      PdfPath pdfPath = new PdfPath();
      RectangleF rect = new RectangleF(this.bounds.X, this.bounds.Y, this.bounds.Width, this.bounds.Height);
      pdfPath.AddArc(rect, 180f, 90f);
      pdfPath.AddArc(rect, 270f, 90f);
      pdfPath.AddArc(rect, 0.0f, 90f);
      pdfPath.AddArc(rect, 90f, 90f);
      // A zero inner half-width or half-height is replaced by 1 before the inner arcs are drawn,
      // so their box is at least 2 units in that direction. The replacement is written into the
      // dictionary returned by GetGuides.
      if ((double) dictionary["iwd2"] == 0.0)
        dictionary["iwd2"] = 1f;
      if ((double) dictionary["ihd2"] == 0.0)
        dictionary["ihd2"] = 1f;
      pdfPath.CloseFigure();
      pdfPath.AddArc(this.bounds.X + dictionary["dr"], this.bounds.Y + dictionary["dr"], dictionary["iwd2"] * 2f, dictionary["ihd2"] * 2f, dictionary["stAng1"], dictionary["swAng"]);
      pdfPath.CloseFigure();
      pdfPath.AddArc(this.bounds.X + dictionary["dr"], this.bounds.Y + dictionary["dr"], dictionary["iwd2"] * 2f, dictionary["ihd2"] * 2f, dictionary["stAng2"], dictionary["swAng"]);
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Eight-point arrow outline. The shaft runs between rows y1 and y2 from the left edge to x2.
    /// The head runs from x2 at the top and bottom edges to a tip at the right edge, halfway down.
    /// The last point, (x1, mid-height), cuts the notch into the tail.
    /// </summary>
    internal PdfPath GetNotchedRightArrowPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.NotchedRightArrow);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[8]
      {
        new PointF(this.bounds.X, this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y1"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y + this.bounds.Height / 2f),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Bottom),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X, this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y + this.bounds.Height / 2f)
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// The corner cuts use x1 as both the horizontal and the vertical inset, so the upper corners
    /// are cut equally along both edges. The lower cuts use x2 and y2. For bounds at (0,0) sized
    /// 100x80 with x1 = 20, x2 = 80 and y2 = 60, the first four points are (0,20), (20,0), (80,0)
    /// and (100,20).
    /// </summary>
    internal PdfPath GetOctagonPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.Octagon);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[8]
      {
        new PointF(this.bounds.X, this.bounds.Y + dictionary["x1"]),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y + dictionary["x1"]),
        new PointF(this.bounds.Right, this.bounds.Y + dictionary["y2"]),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Bottom),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Bottom),
        new PointF(this.bounds.X, this.bounds.Y + dictionary["y2"])
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// Turns formula tokens into numbers. Index 0 is not an operand, so the result has
    /// tokens.Length - 1 entries, where entry i comes from tokens[i + 1]. For tokens {"op", "w",
    /// "adj1", "7"}, the result is [GetGuideConstant("w"), adjustment value of "adj1", 7].
    /// </summary>
    private float[] GetOperands(AutoShapeType shapeType, ref Dictionary<string, float> guides, string[] tokens, bool ignoreAdjustments)
    {
      string[] strArray = new string[34]
      {
        "3cd4",
        "3cd8",
        "5cd8",
        "7cd8",
        "b",
        "cd2",
        "cd4",
        "cd8",
        "h",
        "hc",
        "hd2",
        "hd3",
        "hd4",
        "hd5",
        "hd6",
        "hd8",
        "l",
        "ls",
        "r",
        "ss",
        "ssd2",
        "ssd4",
        "ssd6",
        "ssd8",
        "t",
        "vc",
        "w",
        "wd2",
        "wd3",
        "wd4",
        "wd5",
        "wd6",
        "wd8",
        "wd10"
      };
      // Adjustment values come from the shape's defaults when GuideValues is empty or
      // ignoreAdjustments is set. Otherwise they come from GetCustomAdjustments.
      Dictionary<string, float> dictionary = this.GuideValues.Count <= 0 || ignoreAdjustments ? this.GetAdjustmentDefaults(shapeType) : this.GetCustomAdjustments(shapeType);
      float[] numArray = new float[tokens.Length - 1];
      int index1 = 0;
      for (int index2 = 1; index2 < tokens.Length; ++index2)
      {
        // float.TryParse uses the current culture. On failure it stores 0 in the slot, so a token
        // that matches none of the names below stays 0.
        if (!float.TryParse(tokens[index2], out numArray[index1]))
        {
          // Name lookup order is constant table, then adjustments, then guides, so a constant name
          // takes priority over an adjustment or guide with the same name. The adjustment lookup
          // is skipped when ignoreAdjustments is true.
          if (Array.IndexOf<string>(strArray, tokens[index2]) > -1)
            numArray[index1] = this.GetGuideConstant(tokens[index2]);
          else if (!ignoreAdjustments && dictionary.ContainsKey(tokens[index2]))
            numArray[index1] = dictionary[tokens[index2]];
          else if (guides.ContainsKey(tokens[index2]))
            numArray[index1] = guides[tokens[index2]];
        }
        ++index1;
      }
      return numArray;
    }

    /// <summary>
    /// Builds the outline with System.Drawing's GraphicsPath and then copies its points and point
    /// types into a PdfPath. The ellipse arc runs from angle1 over angle2 degrees. AddLines then
    /// adds the tail tip (xPos, yPos), and CloseFigure closes back to the arc start, so the part of
    /// the ellipse the arc leaves out becomes the tail wedge.
    /// </summary>
    internal PdfPath GetOvalCalloutPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.OvalCallout);
      System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
      PointF[] pointFarray = new PointF[1]
      {
        new PointF(this.bounds.X + dictionary["xPos"], this.bounds.Y + dictionary["yPos"])
      };
      float angle1 = dictionary["stAng1"];
      float angle2 = dictionary["swAng"];
      // The start angle is moved by 180 degrees in two cases: when it is below 180 and the tip
      // lies left of the horizontal centre, or when it is negative and the tip lies below the top
      // edge. For example, stAng1 = 100 with the tip on the left becomes 280.
      if ((double) angle1 < 180.0 && (double) pointFarray[0].X < (double) this.bounds.X + (double) this.bounds.Width / 2.0 || (double) angle1 < 0.0 && (double) pointFarray[0].Y > (double) this.bounds.Y)
        angle1 += 180f;
      // A sweep below 180 gets 180 added, so a sweep of 150 becomes 330.
      if ((double) angle2 < 180.0)
        angle2 += 180f;
      graphicsPath.AddArc(this.bounds.X, this.bounds.Y, this.bounds.Width, this.bounds.Height, angle1, angle2);
      graphicsPath.AddLines(pointFarray);
      graphicsPath.CloseFigure();
      return new PdfPath(graphicsPath.PathPoints, graphicsPath.PathTypes);
    }

    /// <summary>
    /// Four corners: the bottom edge runs from the left edge to x5, and the top edge from x2 to the
    /// right edge. The gap between these offsets gives the slant.
    /// </summary>
    internal PdfPath GetParallelogramPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.Parallelogram);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[4]
      {
        new PointF(this.bounds.X, this.bounds.Bottom),
        new PointF(this.bounds.X + dictionary["x2"], this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y),
        new PointF(this.bounds.X + dictionary["x5"], this.bounds.Bottom)
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    private Dictionary<string, float> GetCustomAdjustments(AutoShapeType shapeType)
    {
      // Evaluates the GuideValues formulas with the shape type cast from -1. The resulting
      // dictionary is then adjusted in place and returned.
      Dictionary<string, float> c = this.EvaluateFormulas((AutoShapeType)(-1), this.GuideValues, true);
      // The keys are copied into a list first, so the loop can rewrite values without iterating
      // the dictionary it changes.
      List<string> list = new List<string>((IEnumerable<string>) c.Keys);
      // For CircularArrow only, every value except adj1 and adj5 is divided by 60000. For example,
      // 5400000 becomes 90.
      if (shapeType == AutoShapeType.CircularArrow)
      {
        foreach (string str in list)
        {
          if (str != "adj1" && str != "adj5")
            c[str] = c[str] / 60000f;
        }
      }
      return c;
    }

    /// <summary>
    /// Five points give a shape with a flat left side and a point at the right edge, halfway down.
    /// The slanted edges begin at column x1 on the top and bottom edges.
    /// </summary>
    internal PdfPath GetPentagonPath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.Pentagon);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddLines(new PointF[5]
      {
        new PointF(this.bounds.X, this.bounds.Y),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Y),
        new PointF(this.bounds.Right, this.bounds.Y + this.bounds.Height / 2f),
        new PointF(this.bounds.X + dictionary["x1"], this.bounds.Bottom),
        new PointF(this.bounds.X, this.bounds.Bottom)
      });
      pdfPath.CloseFigure();
      return pdfPath;
    }

    /// <summary>
    /// One pie figure over the full bounds ellipse, starting at stAng and sweeping swAng degrees.
    /// </summary>
    internal PdfPath GetPiePath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.Pie);
      PdfPath pdfPath = new PdfPath();
      pdfPath.AddPie(this.bounds.X, this.bounds.Y, this.bounds.Width, this.bounds.Height, dictionary["stAng"], dictionary["swAng"]);
      return pdfPath;
    }

    /// <summary>
    /// Each of the four arcs lies on a circle of radius x1 centred on one corner of bounds. The
    /// arcs are joined in order, top-left, top-right, bottom-right and bottom-left, and closed into
    /// one figure. With x1 = 10, each circle's box is 20 wide and starts 10 up and 10 left of its
    /// corner.
    /// </summary>
    internal PdfPath GetPlaquePath()
    {
      Dictionary<string, float> dictionary = this.GetGuides(AutoShapeType.Plaque);
      PdfPath pdfPath = new PdfPath();
      float diameter = dictionary["x1"] * 2f;
      // A sweep of -90 runs each quarter arc in the reverse angle direction, from the given start
      // angle back by a quarter turn.
      pdfPath.AddArc(this.bounds.X - dictionary["x1"], this.bounds.Y - dictionary["x1"], diameter, diameter, 90f, -90f);
      pdfPath.AddArc(this.bounds.Right - dictionary["x1"], this.bounds.Y - dictionary["x1"], diameter, diameter, 180f, -90f);
      pdfPath.AddArc(this.bounds.Right - dictionary["x1"], this.bounds.Bottom - dictionary["x1"], diameter, diameter, 270f, -90f);
      pdfPath.AddArc(this.bounds.X - dictionary["x1"], this.bounds.Bottom - dictionary["x1"], diameter, diameter, 0.0f, -90f);
      pdfPath.CloseFigure();
      return pdfPath;
    }
}
