/*
 * Supplies default adjustment values for preset auto shapes and builds PdfPath outlines for
 * several of those shapes inside the shape's bounds. GetAdjustmentDefaults maps an AutoShapeType
 * to a new dictionary of named raw values such as adj, adj1, hf or vf. Each path builder calls
 * GetGuides for its own shape type, reads named entries such as x1 or y2, and adds them to
 * bounds.X or bounds.Y to get page coordinates. All builders read the shared bounds field, so it
 * must hold the shape's rectangle before any builder runs. ToDegrees converts an angle value by
 * dividing it by 60000.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

using ComponentPro.Word;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;

partial class AutoShapePaths
{
	/// <summary>
	/// Creates a new dictionary on every call, so a caller can change the result without affecting
	/// later calls. Values are stored exactly as written and are not scaled to the bounds here. A
	/// type with no case in the switch gets an empty dictionary, so reading a key such as adj from
	/// that result throws KeyNotFoundException. Within each case the keys are distinct, so Add
	/// never throws on a duplicate.
	/// </summary>
	private Dictionary<string, float> GetAdjustmentDefaults(AutoShapeType autoShapeType)
	{
		Dictionary<string, float> gdList = new Dictionary<string, float>();
		// Shape types listed under one case share identical defaults. To give one of them its own
		// value, move it into a separate case rather than changing the shared values.
		switch (autoShapeType)
		{
			case AutoShapeType.Parallelogram:
			case AutoShapeType.Trapezoid:
				gdList.Add("adj", 25000f);
				break;
			case AutoShapeType.RoundedRectangle:
			case AutoShapeType.FoldedCorner:
			case AutoShapeType.DoubleBracket:
			case AutoShapeType.Plaque:
			case AutoShapeType.Round1Rectangle:
			case AutoShapeType.Snip1Rectangle:
				gdList.Add("adj", 16667f);
				break;
			case AutoShapeType.Octagon:
				gdList.Add("adj", 29289f);
				break;
			case AutoShapeType.Triangle:
			case AutoShapeType.Moon:
			case AutoShapeType.HomePlate:
			case AutoShapeType.Chevron:
			case AutoShapeType.DiagonalStripe:
				gdList.Add("adj", 50000f);
				break;
			case AutoShapeType.Hexagon:
				gdList.Add("adj", 25000f);
				// Hexagon stores vf next to adj, and the polygon and star cases below store hf and
				// vf the same way. These entries share the dictionary with the adjustments and are
				// told apart only by key name.
				gdList.Add("vf", 115470f);
				break;
			case AutoShapeType.Cross:
			case AutoShapeType.Can:
			case AutoShapeType.Cube:
			case AutoShapeType.Donut:
			case AutoShapeType.Sun:
				gdList.Add("adj", 25000f);
				break;
			case AutoShapeType.RegularPentagon:
				gdList.Add("hf", 105146f);
				gdList.Add("vf", 110557f);
				break;
			case AutoShapeType.Bevel:
			case AutoShapeType.Star4:
			case AutoShapeType.VerticalScroll:
			case AutoShapeType.HorizontalScroll:
				gdList.Add("adj", 12500f);
				break;
			case AutoShapeType.SmileyFace:
				gdList.Add("adj", 4653f);
				break;
			case AutoShapeType.NoSymbol:
				gdList.Add("adj", 18750f);
				break;
			case AutoShapeType.BlockArc:
				gdList.Add("adj1", 10800000f);
				gdList.Add("adj2", 0f);
				gdList.Add("adj3", 25000f);
				break;
			case AutoShapeType.Arc:
				gdList.Add("adj1", 16200000f);
				gdList.Add("adj2", 0f);
				break;
			case AutoShapeType.DoubleBrace:
			case AutoShapeType.LeftBracket:
			case AutoShapeType.RightBracket:
				gdList.Add("adj", 8333f);
				break;
			case AutoShapeType.LeftBrace:
			case AutoShapeType.RightBrace:
				gdList.Add("adj1", 8333f);
				gdList.Add("adj2", 50000f);
				break;
			case AutoShapeType.RightArrow:
			case AutoShapeType.LeftArrow:
			case AutoShapeType.UpArrow:
			case AutoShapeType.DownArrow:
			case AutoShapeType.LeftRightArrow:
			case AutoShapeType.UpDownArrow:
			case AutoShapeType.StripedRightArrow:
			case AutoShapeType.NotchedRightArrow:
			case AutoShapeType.Corner:
				gdList.Add("adj1", 50000f);
				gdList.Add("adj2", 50000f);
				break;
			case AutoShapeType.QuadArrow:
			case AutoShapeType.LeftRightUpArrow:
				gdList.Add("adj1", 22500f);
				gdList.Add("adj2", 22500f);
				gdList.Add("adj3", 22500f);
				break;
			case AutoShapeType.BentArrow:
				gdList.Add("adj1", 25000f);
				gdList.Add("adj2", 25000f);
				gdList.Add("adj3", 25000f);
				gdList.Add("adj4", 43750f);
				break;
			case AutoShapeType.UTurnArrow:
				gdList.Add("adj1", 25000f);
				gdList.Add("adj2", 25000f);
				gdList.Add("adj3", 25000f);
				gdList.Add("adj4", 43750f);
				gdList.Add("adj5", 75000f);
				break;
			case AutoShapeType.LeftUpArrow:
			case AutoShapeType.BentUpArrow:
				gdList.Add("adj1", 25000f);
				gdList.Add("adj2", 25000f);
				gdList.Add("adj3", 25000f);
				break;
			case AutoShapeType.CurvedRightArrow:
			case AutoShapeType.CurvedLeftArrow:
			case AutoShapeType.CurvedUpArrow:
			case AutoShapeType.CurvedDownArrow:
				gdList.Add("adj1", 25000f);
				gdList.Add("adj2", 50000f);
				gdList.Add("adj3", 25000f);
				break;
			case AutoShapeType.RightArrowCallout:
			case AutoShapeType.LeftArrowCallout:
			case AutoShapeType.UpArrowCallout:
			case AutoShapeType.DownArrowCallout:
				gdList.Add("adj1", 25000f);
				gdList.Add("adj2", 25000f);
				gdList.Add("adj3", 25000f);
				gdList.Add("adj4", 64977f);
				break;
			case AutoShapeType.LeftRightArrowCallout:
			case AutoShapeType.UpDownArrowCallout:
				gdList.Add("adj1", 25000f);
				gdList.Add("adj2", 25000f);
				gdList.Add("adj3", 25000f);
				gdList.Add("adj4", 48123f);
				break;
			case AutoShapeType.QuadArrowCallout:
				gdList.Add("adj1", 18515f);
				gdList.Add("adj2", 18515f);
				gdList.Add("adj3", 18515f);
				gdList.Add("adj4", 48123f);
				break;
			// CircularArrow mixes magnitudes: adj2 to adj4 are small numbers, while adj1 and adj5
			// are in the tens of thousands. Pie and Chord likewise use small values. All of them
			// are stored as given, with no shared unit conversion.
			case AutoShapeType.CircularArrow:
				gdList.Add("adj1", 12500f);
				gdList.Add("adj2", 19f);
				gdList.Add("adj3", 341f);
				gdList.Add("adj4", 180f);
				gdList.Add("adj5", 12500f);
				break;
			case AutoShapeType.Star5:
				gdList.Add("adj", 19098f);
				gdList.Add("hf", 105146f);
				gdList.Add("vf", 110557f);
				break;
			case AutoShapeType.Star8:
			case AutoShapeType.Star16:
			case AutoShapeType.Star24:
			case AutoShapeType.Star32:
			case AutoShapeType.Star12:
				gdList.Add("adj", 37500f);
				break;
			case AutoShapeType.UpRibbon:
			case AutoShapeType.DownRibbon:
				gdList.Add("adj1", 16667f);
				gdList.Add("adj2", 50000f);
				break;
			case AutoShapeType.CurvedUpRibbon:
			case AutoShapeType.CurvedDownRibbon:
				gdList.Add("adj1", 25000f);
				gdList.Add("adj2", 50000f);
				gdList.Add("adj3", 12500f);
				break;
			case AutoShapeType.Wave:
				gdList.Add("adj1", 12500f);
				gdList.Add("adj2", 0f);
				break;
			case AutoShapeType.DoubleWave:
				gdList.Add("adj1", 6250f);
				gdList.Add("adj2", 0f);
				break;
			case AutoShapeType.WedgeRectangularCallout:
			case AutoShapeType.WedgeEllipseCallout:
			case AutoShapeType.CloudCallout:
				gdList.Add("adj1", -20833f);
				gdList.Add("adj2", 62500f);
				break;
			case AutoShapeType.WedgeRoundRectangularCallout:
				gdList.Add("adj1", -20833f);
				gdList.Add("adj2", 62500f);
				gdList.Add("adj3", 16667f);
				break;
			case AutoShapeType.LineCallout1:
			case AutoShapeType.LineCallout1AccentBar:
			case AutoShapeType.LineCallout2AccentBar:
			case AutoShapeType.LineCallout2BorderAndAccentBar:
				gdList.Add("adj1", 18750f);
				gdList.Add("adj2", -8333f);
				gdList.Add("adj3", 112500f);
				gdList.Add("adj4", -38333f);
				break;
			case AutoShapeType.LineCallout3:
			case AutoShapeType.LineCallout3AccentBar:
			case AutoShapeType.LineCallout3NoBorder:
			case AutoShapeType.LineCallout3BorderAndAccentBar:
				gdList.Add("adj1", 18750f);
				gdList.Add("adj2", -8333f);
				gdList.Add("adj3", 18750f);
				gdList.Add("adj4", -16667f);
				gdList.Add("adj5", 112500f);
				gdList.Add("adj6", -46667f);
				break;
			case AutoShapeType.LineCallout4:
			case AutoShapeType.LineCallout4AccentBar:
			case AutoShapeType.LineCallout4NoBorder:
			case AutoShapeType.LineCallout4BorderAndAccentBar:
				gdList.Add("adj1", 18750f);
				gdList.Add("adj2", -8333f);
				gdList.Add("adj3", 18750f);
				gdList.Add("adj4", -16667f);
				gdList.Add("adj5", 100000f);
				gdList.Add("adj6", -16667f);
				gdList.Add("adj7", 112963f);
				gdList.Add("adj8", -8333f);
				break;
			case AutoShapeType.Pie:
				gdList.Add("adj1", 0f);
				gdList.Add("adj2", 270f);
				break;
			case AutoShapeType.Decagon:
				gdList.Add("vf", 105146f);
				break;
			case AutoShapeType.Heptagon:
				gdList.Add("hf", 102572f);
				gdList.Add("vf", 105210f);
				break;
			case AutoShapeType.Star6:
				gdList.Add("adj", 28868f);
				gdList.Add("hf", 115470f);
				break;
			case AutoShapeType.Star7:
				gdList.Add("adj", 34601f);
				gdList.Add("hf", 102572f);
				gdList.Add("vf", 105210f);
				break;
			case AutoShapeType.Star10:
				gdList.Add("adj", 42533f);
				gdList.Add("hf", 105146f);
				break;
			case AutoShapeType.Round2SameRectangle:
			case AutoShapeType.Round2DiagRectangle:
			case AutoShapeType.Snip2SameRectangle:
				gdList.Add("adj1", 16667f);
				gdList.Add("adj2", 0f);
				break;
			case AutoShapeType.SnipRoundRectangle:
				gdList.Add("adj1", 16667f);
				gdList.Add("adj2", 16667f);
				break;
			case AutoShapeType.Snip2DiagRectangle:
				// Here adj2 is added before adj1. Key lookups don't depend on this order, but it
				// does show when the dictionary is enumerated.
				gdList.Add("adj2", 16667f);
				gdList.Add("adj1", 0f);
				break;
			case AutoShapeType.Frame:
				gdList.Add("adj1", 12500f);
				break;
			case AutoShapeType.HalfFrame:
				gdList.Add("adj1", 33333f);
				gdList.Add("adj2", 33333f);
				break;
			case AutoShapeType.Tear:
				gdList.Add("adj", 100000f);
				break;
			case AutoShapeType.Chord:
				gdList.Add("adj1", 45f);
				gdList.Add("adj2", 270f);
				break;
			case AutoShapeType.MathPlus:
			case AutoShapeType.MathMinus:
			case AutoShapeType.MathMultiply:
				gdList.Add("adj1", 23520f);
				break;
			case AutoShapeType.MathDivide:
				gdList.Add("adj1", 23520f);
				gdList.Add("adj2", 5880f);
				gdList.Add("adj3", 11760f);
				break;
			case AutoShapeType.MathEqual:
				gdList.Add("adj1", 23520f);
				gdList.Add("adj2", 11760f);
				break;
			case AutoShapeType.MathNotEqual:
				gdList.Add("adj1", 23520f);
				gdList.Add("adj2", 6600000f);
				gdList.Add("adj3", 11760f);
				break;
			case AutoShapeType.BentConnector3:
			case AutoShapeType.CurvedConnector3:
				gdList.Add("adj1", 50000f);
				break;
		}
		return gdList;
	}
	/// <summary>
	/// Plain division with no wrapping into 0–360. For example, 5400000 becomes 90 and 27000000
	/// becomes 450.
	/// </summary>
	private float ToDegrees(float f)
	{
		return f / 60000f;
	}
	/// <summary>
	/// Builds a four-point closed outline. It starts on the left edge y2 below the top, goes to x2
	/// along the top edge, then to the top-right corner, then to the bottom-left corner.
	/// CloseFigure then runs up the left edge back to the start.
	/// </summary>
	internal PdfPath GetDiagonalStripePath()
	{
		// The guide dictionary must contain x2 and y2. A missing key throws KeyNotFoundException
		// before any geometry is added.
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.DiagonalStripe);
		PdfPath pdfPath = new PdfPath();
		// Worked example: with bounds (0,0,100,100), x2 = 50 and y2 = 50, the points are (0,50),
		// (50,0), (100,0) and (0,100).
		pdfPath.AddLines(new PointF[4]
		{
			new PointF(this.bounds.X, this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Y),
			new PointF(this.bounds.Right, this.bounds.Y),
			new PointF(this.bounds.Left, this.bounds.Bottom)
		});
		pdfPath.CloseFigure();
		return pdfPath;
	}
	/// <summary>
	/// Traces twelve straight edges of the shape from the Dodecagon guides, using only x1–x4 and
	/// y1–y4 plus the bounds edges.
	/// </summary>
	internal PdfPath CreateTwelveSidedPath()
	{
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.Dodecagon);
		PdfPath pdfPath = new PdfPath();
		// The points run from the left edge at y2 over the top (x2 to x3), down the right edge (y2
		// to y3), back across the bottom (x3 to x2) and up the left side to y3. On a y-down page
		// this goes clockwise, and each bounds edge carries exactly two points.
		pdfPath.AddLines(new PointF[12]
		{
			new PointF(this.bounds.X, this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.X + (float)gdList["x1"], this.bounds.Y + (float)gdList["y1"]),
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Y),
			new PointF(this.bounds.X + (float)gdList["x3"], this.bounds.Y),
			new PointF(this.bounds.X + (float)gdList["x4"], this.bounds.Y + (float)gdList["y1"]),
			new PointF(this.bounds.Right, this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.Right, this.bounds.Y + (float)gdList["y3"]),
			new PointF(this.bounds.X + (float)gdList["x4"], this.bounds.Y + (float)gdList["y4"]),
			new PointF(this.bounds.X + (float)gdList["x3"], this.bounds.Bottom),
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Bottom),
			new PointF(this.bounds.X + (float)gdList["x1"], this.bounds.Y + (float)gdList["y4"]),
			new PointF(this.bounds.X, this.bounds.Y + (float)gdList["y3"])
		});
		pdfPath.CloseFigure();
		return pdfPath;
	}
	/// <summary>
	/// Builds the ring as two closed figures in one path: the outer ellipse filling the bounds and
	/// a smaller inner ellipse.
	/// </summary>
	internal PdfPath CreateDonutPath()
	{
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.Donut);

		PdfPath pdfPath = new PdfPath();

		RectangleF rectangleF = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
		// Arcs are added only when the width and height are both positive. Otherwise the figure
		// stays empty, but CloseFigure is still called.
		if ((double)rectangleF.Width > 0.0000 && (double)rectangleF.Height > 0.0000)
		{
			// The four quarter arcs with positive sweeps run 180→270→0→90→180, so together they
			// trace the whole ellipse in one direction, starting from its leftmost point.
			pdfPath.AddArc(rectangleF, 180f, 90f);
			pdfPath.AddArc(rectangleF, 270f, 90f);
			pdfPath.AddArc(rectangleF, 0f, 90f);
			pdfPath.AddArc(rectangleF, 90f, 90f);
		}
		pdfPath.CloseFigure();
		// The inner rectangle is inset by dr from the top-left corner and measures 2*iwd2 by
		// 2*ihd2. For example, bounds at (0,0) with dr = 25 and iwd2 = ihd2 = 25 give
		// (25,25,50,50).
		rectangleF = new RectangleF((float)(this.bounds.X + gdList["dr"]), (float)(this.bounds.Y + gdList["dr"]), (float)(gdList["iwd2"] * 2f), (float)(gdList["ihd2"] * 2f));
		if ((double)rectangleF.Width > 0.0000 && (double)rectangleF.Height > 0.0000)
		{
			// The negative sweeps trace the inner ellipse 180→90→0→270→180, which is opposite to
			// the outer one. Because of this, the inner area stays unfilled under the nonzero
			// winding rule as well as under even-odd.
			pdfPath.AddArc(rectangleF, 180f, -90f);
			pdfPath.AddArc(rectangleF, 90f, -90f);
			pdfPath.AddArc(rectangleF, 0f, -90f);
			pdfPath.AddArc(rectangleF, 270f, -90f);
		}
		pdfPath.CloseFigure();
		return pdfPath;
	}
	/// <summary>
	/// Builds two open figures, a left and a right brace, each made of four quarter arcs with
	/// diameter 2*x1. Neither figure is closed, so only the stroke describes the shape.
	/// </summary>
	internal PdfPath GetDoubleBracePath()
	{
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.DoubleBrace);
		PdfPath pdfPath = new PdfPath();
		// The left brace is traced from bottom to top. It starts with the bottom arc, whose circle
		// is centred x2 from the left edge, and ends with the top arc at bounds.Y.
		pdfPath.AddArc(this.bounds.X - (float)gdList["x1"] + (float)gdList["x2"], this.bounds.Bottom - (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 90f, 90f);
		// The two middle arcs sit against the left edge near y3, one centred at y3 and one 2*x1
		// above it, forming the brace's pointed middle.
		pdfPath.AddArc(this.bounds.X - (float)gdList["x1"], this.bounds.Y + (float)gdList["y3"] - (float)gdList["x1"], (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 0f, -90f);
		pdfPath.AddArc(this.bounds.X - (float)gdList["x1"], this.bounds.Y + (float)gdList["y3"] - (float)gdList["x1"] * 3f, (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 90f, -90f);
		pdfPath.AddArc(this.bounds.X - (float)gdList["x1"] + (float)gdList["x2"], this.bounds.Y, (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 180f, 90f);
		// StartFigure keeps the right brace from being joined to the end of the left one.
		pdfPath.StartFigure();
		// The right brace mirrors the left brace using x3 and y2, and runs from the top down to
		// the bottom.
		pdfPath.AddArc(this.bounds.X + (float)gdList["x3"] - (float)gdList["x1"], this.bounds.Top, (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 270f, 90f);
		pdfPath.AddArc(this.bounds.Right - (float)gdList["x1"], this.bounds.Y + (float)gdList["y2"] - (float)gdList["x1"], (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 180f, -90f);
		pdfPath.AddArc(this.bounds.Right - (float)gdList["x1"], this.bounds.Y + (float)gdList["y2"] + (float)gdList["x1"], (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 270f, -90f);
		pdfPath.AddArc(this.bounds.X + (float)gdList["x3"] - (float)gdList["x1"], this.bounds.Bottom - (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 0f, 90f);
		return pdfPath;
	}
	/// <summary>
	/// Builds two open bracket figures from quarter arcs of diameter 2*x1. The left one uses the
	/// left corners, and the right one is placed using x2 and y2.
	/// </summary>
	internal PdfPath GetDoubleBracketPath()
	{
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.DoubleBracket);
		PdfPath pdfPath = new PdfPath();
		// The left bracket runs from its bottom-left arc up to its top-left arc, so the stroke
		// goes upward.
		pdfPath.AddArc(this.bounds.X, this.bounds.Bottom - gdList["x1"] * 2f, gdList["x1"] * 2f, gdList["x1"] * 2f, 90f, 90f);
		pdfPath.AddArc(this.bounds.X, this.bounds.Y, gdList["x1"] * 2f, gdList["x1"] * 2f, 180f, 90f);
		// StartFigure separates the brackets, so no line is drawn between the top-left arc and the
		// top-right arc.
		pdfPath.StartFigure();
		pdfPath.AddArc(this.bounds.X + (float)gdList["x2"] - (float)gdList["x1"], this.bounds.Y, (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 270f, 90f);
		pdfPath.AddArc(this.bounds.X + (float)gdList["x2"] - (float)gdList["x1"], this.bounds.Y + (float)gdList["y2"] - (float)gdList["x1"], (float)gdList["x1"] * 2f, (float)gdList["x1"] * 2f, 0f, 90f);
		return pdfPath;
	}
	/// <summary>
	/// Builds a closed wave outline from four cubic Béziers using the DoubleWave guides: two along
	/// the upper edge at y1 and two along the lower edge at y4.
	/// </summary>
	internal PdfPath CreateBezierWavePath()
	{
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.DoubleWave);
		PdfPath pdfPath = new PdfPath();
		// The first upper curve runs from x2 to x5 on y1, with control points at (x3,y2) and
		// (x4,y3).
		PointF[] first = new PointF[4]
		{
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Y + (float)gdList["y1"]),
			new PointF(this.bounds.X + (float)gdList["x3"], this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.X + (float)gdList["x4"], this.bounds.Y + (float)gdList["y3"]),
			new PointF(this.bounds.X + (float)gdList["x5"], this.bounds.Y + (float)gdList["y1"])
		};
		pdfPath.AddBezier(first[0], first[1], first[2], first[3]);
		PointF[] second = new PointF[4]
		{
			new PointF(),
			new PointF(this.bounds.X + (float)gdList["x6"], this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.X + (float)gdList["x7"], this.bounds.Y + (float)gdList["y3"]),
			new PointF(this.bounds.X + (float)gdList["x8"], this.bounds.Y + (float)gdList["y1"])
		};
		// The second curve starts at first[3], so it begins exactly where the first ended and the
		// upper edge has no gap, then it runs on to x8.
		pdfPath.AddBezier(first[3], second[1], second[2], second[3]);
		// The arrays are reused for the lower edge. PointF is a struct passed by value, so
		// overwriting the elements does not change curves already added.
		first[0] = new PointF(this.bounds.X + (float)gdList["x15"], this.bounds.Y + (float)gdList["y4"]);
		first[1] = new PointF(this.bounds.X + (float)gdList["x14"], this.bounds.Y + (float)gdList["y6"]);
		first[2] = new PointF(this.bounds.X + (float)gdList["x13"], this.bounds.Y + (float)gdList["y5"]);
		first[3] = new PointF(this.bounds.X + (float)gdList["x12"], this.bounds.Y + (float)gdList["y4"]);
		// The lower edge uses the guides named x15 down to x9 on y4, with control points at y6 and
		// y5. Its second curve again starts at the shared endpoint first[3].
		pdfPath.AddBezier(first[0], first[1], first[2], first[3]);
		second[1] = new PointF(this.bounds.X + (float)gdList["x11"], this.bounds.Y + (float)gdList["y6"]);
		second[2] = new PointF(this.bounds.X + (float)gdList["x10"], this.bounds.Y + (float)gdList["y5"]);
		second[3] = new PointF(this.bounds.X + (float)gdList["x9"], this.bounds.Y + (float)gdList["y4"]);
		pdfPath.AddBezier(first[3], second[1], second[2], second[3]);
		// CloseFigure joins the end of the lower edge at (x9,y4) back to the start at (x2,y1).
		pdfPath.CloseFigure();
		return pdfPath;
	}
	/// <summary>
	/// Builds an eleven-point closed outline: a box across the full width down to y2, with a down
	/// arrow below it whose tip is at the bottom centre.
	/// </summary>
	internal PdfPath GetDownArrowCalloutPath()
	{
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.DownArrowCallout);
		PdfPath pdfPath = new PdfPath();
		// After the top-right corner, the points step in to x3 at y2, down to y3, out to x4, then
		// to the tip. They return through x1 and x2 and end on the left edge at y2. CloseFigure
		// then closes the outline up the left edge.
		pdfPath.AddLines(new PointF[11]
		{
			new PointF(this.bounds.X, this.bounds.Y),
			new PointF(this.bounds.Right, this.bounds.Y),
			new PointF(this.bounds.Right, this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.X + (float)gdList["x3"], this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.X + (float)gdList["x3"], this.bounds.Y + (float)gdList["y3"]),
			new PointF(this.bounds.X + (float)gdList["x4"], this.bounds.Y + (float)gdList["y3"]),
			new PointF(this.bounds.X + this.bounds.Width / 2f, this.bounds.Bottom),
			new PointF(this.bounds.X + (float)gdList["x1"], this.bounds.Y + (float)gdList["y3"]),
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Y + (float)gdList["y3"]),
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Y + (float)gdList["y2"]),
			new PointF(this.bounds.X, this.bounds.Y + (float)gdList["y2"])
		});
		pdfPath.CloseFigure();
		return pdfPath;
	}
	/// <summary>
	/// Builds a seven-point closed down arrow: a shaft between x1 and x2 above y1, and a head from
	/// y1 to the bottom spanning the full width.
	/// </summary>
	internal PdfPath GetDownArrowPath()
	{
		Dictionary<string, float> gdList = GetGuides(AutoShapeType.DownArrow);
		PdfPath pdfPath = new PdfPath();
		// The tip x is bounds.X + Width/2, for example X = 10 and Width = 100 give 60. CloseFigure
		// then draws the head's left side from the tip back to the left edge at y1.
		pdfPath.AddLines(new PointF[7]
		{
			new PointF(this.bounds.X, this.bounds.Y + (float)gdList["y1"]),
			new PointF(this.bounds.X + (float)gdList["x1"], this.bounds.Y + (float)gdList["y1"]),
			new PointF(this.bounds.X + (float)gdList["x1"], this.bounds.Y),
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Y),
			new PointF(this.bounds.X + (float)gdList["x2"], this.bounds.Y + (float)gdList["y1"]),
			new PointF(this.bounds.Right, this.bounds.Y + (float)gdList["y1"]),
			new PointF(this.bounds.X + this.bounds.Width / 2f, this.bounds.Bottom)
		});
		pdfPath.CloseFigure();
		return pdfPath;
	}
}
