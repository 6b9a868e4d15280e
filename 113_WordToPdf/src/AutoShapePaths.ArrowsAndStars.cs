internal partial class AutoShapePaths
{
    /// <summary>
    /// Builds a single closed polygon with twelve vertices inside bounds. Every coordinate is
    /// bounds.X or bounds.Y plus a guide value or a fraction of the box, so the guides are offsets
    /// from the box's top-left corner rather than page positions. Even indexes use the x/y guides
    /// or a box edge, and odd indexes use the sx/sy guides, so the outline alternates between the
    /// two guide sets.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateTwelvePointPath()
    {
        // Each guide lookup throws KeyNotFoundException if the dictionary for this shape type
        // lacks the key, so the keys used below must match what GetGuides returns for type 147.
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(147));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[12];
        // Vertex order runs clockwise from the upper left; reordering the array changes the
        // outline because AddLines joins the points in sequence.
        points[0] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + bounds.Height / 4f);
        points[1] = new System.Drawing.PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy1"]);
        points[2] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y);
        points[3] = new System.Drawing.PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy1"]);
        points[4] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + bounds.Height / 4f);
        points[5] = new System.Drawing.PointF(bounds.X + guides["sx4"], bounds.Y + bounds.Height / 2f);
        points[6] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        points[7] = new System.Drawing.PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy2"]);
        points[8] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Bottom);
        points[9] = new System.Drawing.PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy2"]);
        points[10] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        points[11] = new System.Drawing.PointF(bounds.X + guides["sx1"], bounds.Y + bounds.Height / 2f);
        // AddLines joins the twelve points in order but leaves the figure open. CloseFigure then
        // adds the edge from points[11] back to points[0].
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds a fourteen-vertex closed polygon in the same way, with x/y guide vertices at even
    /// indexes alternating with sx/sy guide vertices at odd indexes. Only index 4 touches the box,
    /// at the top centre. Index 11 also lies on the vertical centre line but takes its height from
    /// sy4 rather than bounds.Bottom. The sequence begins at (x1, y2), not at the top.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateFourteenPointPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(148));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[14];
        points[0] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        points[1] = new System.Drawing.PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy2"]);
        points[2] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y1"]);
        points[3] = new System.Drawing.PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy1"]);
        points[4] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y);
        points[5] = new System.Drawing.PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy1"]);
        points[6] = new System.Drawing.PointF(bounds.X + guides["x5"], bounds.Y + guides["y1"]);
        points[7] = new System.Drawing.PointF(bounds.X + guides["sx6"], bounds.Y + guides["sy2"]);
        points[8] = new System.Drawing.PointF(bounds.X + guides["x6"], bounds.Y + guides["y2"]);
        points[9] = new System.Drawing.PointF(bounds.X + guides["sx5"], bounds.Y + guides["sy3"]);
        points[10] = new System.Drawing.PointF(bounds.X + guides["x4"], bounds.Y + guides["y3"]);
        points[11] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y + guides["sy4"]);
        points[12] = new System.Drawing.PointF(bounds.X + guides["x3"], bounds.Y + guides["y3"]);
        points[13] = new System.Drawing.PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy3"]);
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds a sixteen-vertex closed polygon that touches the midpoint of every box edge: index 0
    /// on the left, 4 on the top, 8 on the right and 12 on the bottom. Between them, x/y guide
    /// vertices and sx/sy guide vertices alternate, and each sx guide is used twice, for example
    /// sx4 at indexes 7 and 9. Example: bounds at X 10, Y 20, Width 100, Height 60 puts index 0 at
    /// (10, 50) and index 4 at (60, 20).
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateSixteenPointPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(93));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[16];
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Y + bounds.Height / 2f);
        points[1] = new System.Drawing.PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy2"]);
        points[2] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y1"]);
        points[3] = new System.Drawing.PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy1"]);
        points[4] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y);
        points[5] = new System.Drawing.PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy1"]);
        points[6] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y1"]);
        points[7] = new System.Drawing.PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy2"]);
        points[8] = new System.Drawing.PointF(bounds.Right, bounds.Y + bounds.Height / 2f);
        points[9] = new System.Drawing.PointF(bounds.X + guides["sx4"], bounds.Y + guides["sy3"]);
        points[10] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        points[11] = new System.Drawing.PointF(bounds.X + guides["sx3"], bounds.Y + guides["sy4"]);
        points[12] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Bottom);
        points[13] = new System.Drawing.PointF(bounds.X + guides["sx2"], bounds.Y + guides["sy4"]);
        points[14] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        points[15] = new System.Drawing.PointF(bounds.X + guides["sx1"], bounds.Y + guides["sy3"]);
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Adds three separate closed figures to one path: a thin bar at the left edge, a second narrow
    /// rectangle to its right, and the arrow. All three span the band from y1 to y2, so the two
    /// rectangles line up with the arrow's shaft. Each figure is closed before the next AddLines,
    /// which keeps the three outlines from being joined into one.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateBarredArrowPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(49));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath barTarget = path;
        System.Drawing.PointF[] barPoints = new System.Drawing.PointF[4];
        barPoints[0] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["y1"]);
        // The rectangle widths scale with the shorter side of the box, not the width alone.
        // Example: Width 200 and Height 64 give Min 64, so the bar spans 0 to 2 from the left edge
        // and the next rectangle spans 4 to 8, leaving a gap of 2.
        barPoints[1] = new System.Drawing.PointF(bounds.X + System.Math.Min(bounds.Width, bounds.Height) / 32f, bounds.Y + guides["y1"]);
        barPoints[2] = new System.Drawing.PointF(bounds.X + System.Math.Min(bounds.Width, bounds.Height) / 32f, bounds.Y + guides["y2"]);
        barPoints[3] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["y2"]);
        barTarget.AddLines(barPoints);
        path.CloseFigure();
        ComponentPro.Pdf.Graphics.PdfPath stripeTarget = path;
        System.Drawing.PointF[] stripePoints = new System.Drawing.PointF[4];
        stripePoints[0] = new System.Drawing.PointF(bounds.X + System.Math.Min(bounds.Width, bounds.Height) / 16f, bounds.Y + guides["y1"]);
        stripePoints[1] = new System.Drawing.PointF(bounds.X + System.Math.Min(bounds.Width, bounds.Height) / 8f, bounds.Y + guides["y1"]);
        stripePoints[2] = new System.Drawing.PointF(bounds.X + System.Math.Min(bounds.Width, bounds.Height) / 8f, bounds.Y + guides["y2"]);
        stripePoints[3] = new System.Drawing.PointF(bounds.X + System.Math.Min(bounds.Width, bounds.Height) / 16f, bounds.Y + guides["y2"]);
        stripeTarget.AddLines(stripePoints);
        path.CloseFigure();
        ComponentPro.Pdf.Graphics.PdfPath arrowTarget = path;
        System.Drawing.PointF[] arrowPoints = new System.Drawing.PointF[7];
        // The arrow starts at the shaft's back end at x4 and runs along y1 to x5. It steps out to
        // the box top, meets the tip at the right edge's mid height, then mirrors down to the
        // bottom and back along y2. CloseFigure draws the back edge at x4 from y2 up to y1.
        arrowPoints[0] = new System.Drawing.PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]);
        arrowPoints[1] = new System.Drawing.PointF(bounds.X + guides["x5"], bounds.Y + guides["y1"]);
        arrowPoints[2] = new System.Drawing.PointF(bounds.X + guides["x5"], bounds.Y);
        arrowPoints[3] = new System.Drawing.PointF(bounds.Right, bounds.Y + bounds.Height / 2f);
        arrowPoints[4] = new System.Drawing.PointF(bounds.X + guides["x5"], bounds.Bottom);
        arrowPoints[5] = new System.Drawing.PointF(bounds.X + guides["x5"], bounds.Y + guides["y2"]);
        arrowPoints[6] = new System.Drawing.PointF(bounds.X + guides["x4"], bounds.Y + guides["y2"]);
        arrowTarget.AddLines(arrowPoints);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds nine closed figures in one path: eight triangles and a final ellipse. Each triangle
    /// lists its tip first and its two base points after. The tips are the right-edge midpoint, the
    /// top centre, the left-edge midpoint, the bottom centre and the four (ox, oy) guide
    /// combinations. Because each triangle is closed on its own, they stay separate figures rather
    /// than one joined outline.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateOrnamentedPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(23));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        System.Drawing.PointF[] points;
        System.Drawing.PointF[] initialPoints = new System.Drawing.PointF[3];
        initialPoints[0] = new System.Drawing.PointF(bounds.Right, bounds.Y + bounds.Height / 2f);
        initialPoints[1] = new System.Drawing.PointF(bounds.X + guides["x15"], bounds.Y + guides["y18"]);
        initialPoints[2] = new System.Drawing.PointF(bounds.X + guides["x15"], bounds.Y + guides["y14"]);
        // points and initialPoints refer to the same three-slot array, so every later write
        // through points replaces the previous triangle's coordinates in that one buffer.
        points = initialPoints;
        // AddLines must consume the points before the array is overwritten below. If it kept a
        // reference to the array instead of the values, earlier triangles would change too.
        path.AddLines(points);
        path.CloseFigure();
        // Each ref local aliases one array element, so assigning to it writes the new vertex
        // straight into points. Fresh names are used for each triangle because a local cannot be
        // declared twice under one name in the same scope.
        ref System.Drawing.PointF first2=ref points[0];
        first2 = new System.Drawing.PointF(bounds.X + guides["ox1"], bounds.Y + guides["oy1"]);
        ref System.Drawing.PointF second2=ref points[1];
        second2 = new System.Drawing.PointF(bounds.X + guides["x16"], bounds.Y + guides["y13"]);
        ref System.Drawing.PointF third2=ref points[2];
        third2 = new System.Drawing.PointF(bounds.X + guides["x17"], bounds.Y + guides["y12"]);
        path.AddLines(points);
        path.CloseFigure();
        ref System.Drawing.PointF first3=ref points[0];
        first3 = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y);
        ref System.Drawing.PointF second3=ref points[1];
        second3 = new System.Drawing.PointF(bounds.X + guides["x18"], bounds.Y + guides["y10"]);
        ref System.Drawing.PointF third3=ref points[2];
        third3 = new System.Drawing.PointF(bounds.X + guides["x14"], bounds.Y + guides["y10"]);
        path.AddLines(points);
        path.CloseFigure();
        ref System.Drawing.PointF first4=ref points[0];
        first4 = new System.Drawing.PointF(bounds.X + guides["ox2"], bounds.Y + guides["oy1"]);
        ref System.Drawing.PointF second4=ref points[1];
        second4 = new System.Drawing.PointF(bounds.X + guides["x13"], bounds.Y + guides["y12"]);
        ref System.Drawing.PointF third4=ref points[2];
        third4 = new System.Drawing.PointF(bounds.X + guides["x12"], bounds.Y + guides["y13"]);
        path.AddLines(points);
        path.CloseFigure();
        ref System.Drawing.PointF first5=ref points[0];
        first5 = new System.Drawing.PointF(bounds.X, bounds.Y + bounds.Height / 2f);
        ref System.Drawing.PointF second5=ref points[1];
        second5 = new System.Drawing.PointF(bounds.X + guides["x10"], bounds.Y + guides["y14"]);
        ref System.Drawing.PointF third5=ref points[2];
        third5 = new System.Drawing.PointF(bounds.X + guides["x10"], bounds.Y + guides["y18"]);
        path.AddLines(points);
        path.CloseFigure();
        ref System.Drawing.PointF first6=ref points[0];
        first6 = new System.Drawing.PointF(bounds.X + guides["ox2"], bounds.Y + guides["oy2"]);
        ref System.Drawing.PointF second6=ref points[1];
        second6 = new System.Drawing.PointF(bounds.X + guides["x12"], bounds.Y + guides["y17"]);
        ref System.Drawing.PointF third6=ref points[2];
        third6 = new System.Drawing.PointF(bounds.X + guides["x13"], bounds.Y + guides["y16"]);
        path.AddLines(points);
        path.CloseFigure();
        ref System.Drawing.PointF first7=ref points[0];
        first7 = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Bottom);
        ref System.Drawing.PointF second7=ref points[1];
        second7 = new System.Drawing.PointF(bounds.X + guides["x14"], bounds.Y + guides["y15"]);
        ref System.Drawing.PointF third7=ref points[2];
        third7 = new System.Drawing.PointF(bounds.X + guides["x18"], bounds.Y + guides["y15"]);
        path.AddLines(points);
        path.CloseFigure();
        ref System.Drawing.PointF first8=ref points[0];
        first8 = new System.Drawing.PointF(bounds.X + guides["ox1"], bounds.Y + guides["oy2"]);
        ref System.Drawing.PointF second8=ref points[1];
        second8 = new System.Drawing.PointF(bounds.X + guides["x17"], bounds.Y + guides["y16"]);
        ref System.Drawing.PointF third8=ref points[2];
        third8 = new System.Drawing.PointF(bounds.X + guides["x16"], bounds.Y + guides["y17"]);
        path.AddLines(points);
        path.CloseFigure();
        // The ellipse's box starts at x19 horizontally and is centred on the box's mid height: its
        // top is Height / 2 - hR and its height is 2 * hR. Example: Height 100 and hR 20 put the
        // top 30 below bounds.Y and the bottom at 70, with a width of 2 * wR.
        path.AddEllipse(bounds.X + guides["x19"], bounds.Y + bounds.Height / 2f - guides["hR"], guides["wR"] * 2f, guides["hR"] * 2f);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Traces one closed outline from three quarter arcs and a Bézier. The arcs start at 180, 0 and
    /// 90 degrees, each sweeps 90, and all use the full bounds rectangle, so they lie on the same
    /// ellipse. The Bézier takes the place of the quarter between 270 and 0 degrees.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateCurvedCornerPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(160));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        path.AddArc(bounds.X, bounds.Y, bounds.Width, bounds.Height, 180f, 90f);
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[7];
        // The first three points are identical; with AddBeziers they make the curve start tangent
        // at the arc's end at (x2, top).
        points[0] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y);
        points[1] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y);
        points[2] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y);
        // The seven points form a start point plus two cubic segments of three points each. The
        // first segment ends at (x1, y1). The second has both control points at (Right, y2) and
        // ends at the right edge's mid height, which is the 0-degree point where the next arc
        // begins.
        points[3] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y1"]);
        points[4] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y2"]);
        points[5] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y2"]);
        points[6] = new System.Drawing.PointF(bounds.Right, bounds.Y + bounds.Height / 2f);
        target.AddBeziers(points);
        path.AddArc(bounds.X, bounds.Y, bounds.Width, bounds.Height, 0f, 90f);
        path.AddArc(bounds.X, bounds.Y, bounds.Width, bounds.Height, 90f, 90f);
        // The last arc ends at 180 degrees, where the first arc began on the same ellipse, so
        // CloseFigure joins two points at the same place.
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds a four-point trapezoid from the two bottom corners of the box and two top vertices at
    /// guides x2 and x3. CloseFigure adds the bottom edge from the right corner back to the left.
    /// Example: Width 100 with x2 25 and x3 75 gives a top edge 50 wide centred over a 100-wide
    /// base.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateTrapezoidPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(3));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[4];
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Bottom);
        points[1] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y);
        points[2] = new System.Drawing.PointF(bounds.X + guides["x3"], bounds.Y);
        points[3] = new System.Drawing.PointF(bounds.Right, bounds.Bottom);
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds a triangle on the full bottom edge with its apex on the top edge at offset x2, so the
    /// guide slides the apex sideways. With x2 at half the width, the triangle is isosceles.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateTrianglePath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(7));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[3];
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Bottom);
        points[1] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y);
        points[2] = new System.Drawing.PointF(bounds.Right, bounds.Bottom);
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds an eleven-vertex outline that starts on the left edge at y2. It steps through (x2,
    /// y2), (x2, y1) and (x1, y1) to the top centre, then back through (x4, y1), (x3, y1) and (x3,
    /// y2) to the right edge at y2. It finishes at the bottom-right and bottom-left corners, and
    /// CloseFigure draws the left edge from there up to the first vertex.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateElevenPointPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(55));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[11];
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["y2"]);
        points[1] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        points[2] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y1"]);
        points[3] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y1"]);
        points[4] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y);
        points[5] = new System.Drawing.PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]);
        points[6] = new System.Drawing.PointF(bounds.X + guides["x3"], bounds.Y + guides["y1"]);
        points[7] = new System.Drawing.PointF(bounds.X + guides["x3"], bounds.Y + guides["y2"]);
        points[8] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y2"]);
        points[9] = new System.Drawing.PointF(bounds.Right, bounds.Bottom);
        points[10] = new System.Drawing.PointF(bounds.X, bounds.Bottom);
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds seven vertices: a head spanning the full width from height y2 up to the top centre,
    /// and a stem between the x1 and x2 offsets that reaches the bottom edge. Example: Width 100
    /// with x1 30 and x2 70 gives a stem 40 wide.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateSevenPointPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(35));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[7];
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["y2"]);
        points[1] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y);
        points[2] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y2"]);
        points[3] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        points[4] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Bottom);
        points[5] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Bottom);
        points[6] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds ten vertices that join two full-width heads with a shaft. The upper head runs from y2
    /// to the top centre, the lower head from y3 to the bottom centre, and the shaft lies between
    /// x1 and x2. The order goes down the x2 side and back up the x1 side, and CloseFigure closes
    /// from (x1, y2) to the first vertex on the left edge.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateTenPointPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(38));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        ComponentPro.Pdf.Graphics.PdfPath target = path;
        System.Drawing.PointF[] points = new System.Drawing.PointF[10];
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["y2"]);
        points[1] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y);
        points[2] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y2"]);
        points[3] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y2"]);
        points[4] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y3"]);
        points[5] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y3"]);
        points[6] = new System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Bottom);
        points[7] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["y3"]);
        points[8] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y3"]);
        points[9] = new System.Drawing.PointF(bounds.X + guides["x1"], bounds.Y + guides["y2"]);
        target.AddLines(points);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Builds the outline piece by piece with AddLine and AddArc, since the curls need arcs between
    /// straight runs. Every curl uses an ellipse box Width / 16 wide and 2 * hR tall, and the lines
    /// stop Width / 32, half a box, short of each curl. Each arc begins where the preceding line
    /// ends and ends where the next line starts, so changing an arc box means changing the
    /// neighbouring line endpoints too. Example: Width 320 gives curl boxes 20 wide and line
    /// offsets of 10.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateScrollPath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(97));
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        System.Drawing.PointF[] points = new System.Drawing.PointF[25];
        // The outline starts at the bottom-left corner, climbs to (Width / 8, y3), returns to the
        // left edge at y4, then runs right along y4 to x2.
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Bottom);
        points[1] = new System.Drawing.PointF(bounds.X + bounds.Width / 8f, bounds.Y + guides["y3"]);
        path.AddLine(points[0], points[1]);
        points[2] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["y4"]);
        path.AddLine(points[1], points[2]);
        points[3] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y4"]);
        path.AddLine(points[2], points[3]);
        points[4] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["hR"]);
        path.AddLine(points[3], points[4]);
        // Because points[4].Y is bounds.Y + hR, this box's top is bounds.Y and its left edge is
        // x2. Its 180-degree start point is points[4] itself, and the following line starts at the
        // box's top-centre, x2 + Width / 32.
        path.AddArc(points[4].X, points[4].Y - guides["hR"], bounds.Width / 32f * 2f, guides["hR"] * 2f, 180f, 90f);
        points[5] = new System.Drawing.PointF(bounds.X + guides["x8"], bounds.Y);
        path.AddLine(new System.Drawing.PointF(points[4].X + bounds.Width / 32f, points[4].Y - guides["hR"]), new System.Drawing.PointF(points[5].X - bounds.Width / 32f, points[5].Y));
        // This box spans x8 - Width / 16 to x8 along the top. The previous line ends at its
        // top-centre, and the next line starts at its 0-degree point, (x8, bounds.Y + hR).
        path.AddArc(points[5].X - bounds.Width / 16f, points[5].Y, bounds.Width / 32f * 2f, guides["hR"] * 2f, 270f, 90f);
        points[6] = new System.Drawing.PointF(bounds.X + guides["x9"], bounds.Y + guides["y4"]);
        // From here the outline runs down to (x9, y4), out to the right edge at y4, in to (x10,
        // y3) and back out to the bottom-right corner, matching the notch on the left.
        path.AddLine(new System.Drawing.PointF(points[5].X, points[5].Y + guides["hR"]), points[6]);
        points[7] = new System.Drawing.PointF(bounds.X + guides["x9"], bounds.Y + guides["y4"]);
        path.AddLine(points[6], points[7]);
        points[8] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y4"]);
        path.AddLine(points[7], points[8]);
        points[9] = new System.Drawing.PointF(bounds.X + guides["x10"], bounds.Y + guides["y3"]);
        path.AddLine(points[8], points[9]);
        points[10] = new System.Drawing.PointF(bounds.Right, bounds.Bottom);
        path.AddLine(points[9], points[10]);
        points[11] = new System.Drawing.PointF(bounds.X + guides["x7"], bounds.Bottom);
        // The bottom edge stops Width / 32 right of x7, at the bottom-centre of the next arc box,
        // which sits 2 * hR above bounds.Bottom. The 180-degree sweep carries the curl to the
        // box's top-centre, where the next line begins.
        path.AddLine(points[10], new System.Drawing.PointF(points[11].X + bounds.Width / 32f, points[11].Y));
        path.AddArc(points[11].X, points[11].Y - guides["hR"] * 2f, bounds.Width / 32f * 2f, guides["hR"] * 2f, 90f, 180f);
        points[12] = new System.Drawing.PointF(bounds.X + guides["x8"], bounds.Y + guides["y1"]);
        path.AddLine(new System.Drawing.PointF(points[11].X + bounds.Width / 32f, points[11].Y - guides["hR"] * 2f), new System.Drawing.PointF(points[12].X - bounds.Width / 32f, points[12].Y));
        // This arc and the one after it use negative sweeps, so they turn round their boxes in the
        // opposite direction to the other arcs.
        path.AddArc(points[12].X - bounds.Width / 32f * 2f, points[12].Y - guides["hR"] * 2f, bounds.Width / 32f * 2f, guides["hR"] * 2f, 90f, -180f);
        points[13] = new System.Drawing.PointF(bounds.X + guides["x3"], bounds.Y + guides["y2"]);
        path.AddLine(new System.Drawing.PointF(points[12].X - bounds.Width / 32f * 2f, points[12].Y - guides["hR"] * 2f), new System.Drawing.PointF(points[13].X + bounds.Width / 32f, points[13].Y));
        // This box's top-left is (x3, y2). The previous line ends at its top-centre, x3 + Width /
        // 32, and after the -180 sweep the next line starts at its bottom-centre, 2 * hR lower.
        path.AddArc(points[13].X, points[13].Y, bounds.Width / 32f * 2f, guides["hR"] * 2f, 270f, -180f);
        points[14] = new System.Drawing.PointF(bounds.X + guides["x4"], bounds.Y + guides["y1"]);
        path.AddLine(new System.Drawing.PointF(points[13].X + bounds.Width / 32f, points[13].Y + guides["hR"] * 2f), new System.Drawing.PointF(points[14].X - bounds.Width / 32f, points[14].Y));
        // The last arc's box has its top-centre at (x4 - Width / 32, y1). CloseFigure then draws a
        // straight line from the arc's end back to the bottom-left corner where the outline began.
        path.AddArc(points[14].X - bounds.Width / 32f * 2f, points[14].Y, bounds.Width / 32f * 2f, guides["hR"] * 2f, 270f, 180f);
        path.CloseFigure();
        // After the outline, four single-segment figures are added. Each begins with StartFigure
        // so it is not joined to the previous one, and none is closed. All four are vertical,
        // because both points of each pair share one x guide.
        path.StartFigure();
        points[15] = new System.Drawing.PointF(bounds.X + guides["x5"], bounds.Y + guides["y2"]);
        points[16] = new System.Drawing.PointF(bounds.X + guides["x5"], bounds.Y + guides["y6"]);
        path.AddLine(points[15], points[16]);
        path.StartFigure();
        points[17] = new System.Drawing.PointF(bounds.X + guides["x6"], bounds.Y + guides["y6"]);
        points[18] = new System.Drawing.PointF(bounds.X + guides["x6"], bounds.Y + guides["y2"]);
        path.AddLine(points[17], points[18]);
        path.StartFigure();
        // The x2 and x9 lines span y7 to y4 in opposite directions, as the x5 and x6 pair does
        // between y2 and y6.
        points[19] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y7"]);
        points[20] = new System.Drawing.PointF(bounds.X + guides["x2"], bounds.Y + guides["y4"]);
        path.AddLine(points[19], points[20]);
        path.StartFigure();
        points[21] = new System.Drawing.PointF(bounds.X + guides["x9"], bounds.Y + guides["y4"]);
        points[22] = new System.Drawing.PointF(bounds.X + guides["x9"], bounds.Y + guides["y7"]);
        path.AddLine(points[21], points[22]);
        return path;
    }

    /// <summary>
    /// Builds one closed outline from straight runs and four quarter arcs: two of radius bd along
    /// the top and two of radius bd2 later in the outline. Each arc box is placed so that its start
    /// and end points match the neighbouring line endpoints, so boxes and endpoints must change
    /// together. AddLine is called both with two PointF values and with four floats, each taking
    /// the start point before the end point.
    /// </summary>
    internal ComponentPro.Pdf.Graphics.PdfPath CreateBorderedFramePath()
    {
        System.Collections.Generic.Dictionary<string, float> guides = GetGuides((ComponentPro.Word.AutoShapeType)(42));
        // A zero bd2 would give zero-size arc rectangles below. It is forced to 1, which writes
        // into the dictionary returned by GetGuides.
        if (guides["bd2"] == 0f)
        {
            guides["bd2"] = 1f;
        }
        ComponentPro.Pdf.Graphics.PdfPath path = new ComponentPro.Pdf.Graphics.PdfPath();
        System.Drawing.PointF[] points = new System.Drawing.PointF[11];
        points[0] = new System.Drawing.PointF(bounds.X, bounds.Bottom);
        points[1] = new System.Drawing.PointF(bounds.X, bounds.Y + guides["bd"]);
        path.AddLine(points[0], points[1]);
        // The box runs from (X, Y) to (X + 2bd, Y + 2bd). Its 180-degree start is points[1] at (X,
        // Y + bd), and the next line starts at its top-centre (X + bd, Y). Example: bd 6 rounds
        // the corner from 6 below the top to 6 right of the left edge.
        path.AddArc(points[1].X, points[1].Y - guides["bd"], guides["bd"] * 2f, guides["bd"] * 2f, 180f, 90f);
        points[2] = new System.Drawing.PointF(bounds.X + guides["x4"], bounds.Y);
        path.AddLine(points[1].X + guides["bd"], points[1].Y - guides["bd"], points[2].X, points[2].Y);
        // This box is centred horizontally on x4. The previous line ends at its top-centre (x4,
        // Y), and its 0-degree point (x4 + bd, Y + bd) is where the next line begins.
        path.AddArc(points[2].X - guides["bd"], points[2].Y, guides["bd"] * 2f, guides["bd"] * 2f, 270f, 90f);
        points[3] = new System.Drawing.PointF(bounds.X + guides["x9"], bounds.Y + guides["y4"]);
        path.AddLine(points[2].X + guides["bd"], points[2].Y + guides["bd"], points[3].X, points[3].Y);
        points[4] = new System.Drawing.PointF(bounds.Right, bounds.Y + guides["y4"]);
        // From (x9, y4) the outline goes to the right edge at y4, to (x8, y5), back to (x6, y4)
        // and on to (x7, y4).
        path.AddLine(points[3], points[4]);
        points[5] = new System.Drawing.PointF(bounds.X + guides["x8"], bounds.Y + guides["y5"]);
        path.AddLine(points[4], points[5]);
        points[6] = new System.Drawing.PointF(bounds.X + guides["x6"], bounds.Y + guides["y4"]);
        path.AddLine(points[5], points[6]);
        points[7] = new System.Drawing.PointF(bounds.X + guides["x7"], bounds.Y + guides["y4"]);
        path.AddLine(points[6], points[7]);
        points[8] = new System.Drawing.PointF(bounds.X + guides["x7"], bounds.Y + guides["x3"]);
        path.AddLine(points[7], points[8]);
        // The box lies directly left of points[8], so its 0-degree start is points[8] itself. The
        // -90 sweep ends at the box's top-centre (x7 - bd2, points[8].Y - bd2), exactly where the
        // next line starts.
        path.AddArc(points[8].X - guides["bd2"] * 2f, points[8].Y - guides["bd2"], guides["bd2"] * 2f, guides["bd2"] * 2f, 0f, -90f);
        points[9] = new System.Drawing.PointF(bounds.X + guides["x3"], bounds.Y + guides["th"]);
        path.AddLine(points[8].X - guides["bd2"], points[8].Y - guides["bd2"], points[9].X, points[9].Y);
        // The box's top-centre is points[9] at (x3, th). After the -90 sweep the path reaches (x3
        // - bd2, th + bd2), where the final line to (th, bounds.Bottom) begins.
        path.AddArc(points[9].X - guides["bd2"], points[9].Y, guides["bd2"] * 2f, guides["bd2"] * 2f, 270f, -90f);
        points[10] = new System.Drawing.PointF(bounds.X + guides["th"], bounds.Bottom);
        path.AddLine(points[9].X - guides["bd2"], points[9].Y + guides["bd2"], points[10].X, points[10].Y);
        // CloseFigure adds the bottom edge from (th, bounds.Bottom) back to the bottom-left corner
        // where the outline started.
        path.CloseFigure();
        return path;
    }
}
