/*
 * Holds the settings needed to paint one element in a single mutable object: bounds, background,
 * foreground and shadow brushes, border pen, style and width, and a rotation angle. The
 * parameterless constructor leaves the bounds empty, brushes and pen null, width 1 and angle 0.
 * The full constructor sets every field at once, and each property reads or writes its field
 * directly, with no checks.
 */
using System.Drawing;

using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Graphics;

internal class PaintParams
{
    private System.Drawing.RectangleF bounds = System.Drawing.RectangleF.Empty;
    private PdfBrush backBrush;
    private PdfBrush foreBrush;
    private PdfPen borderPen;
    private PdfBorderStyle borderStyle;
    /// <summary>
    /// The default of 1 applies only through the parameterless constructor. The full constructor
    /// stores whatever it is given, including zero or negative values.
    /// </summary>
    private int borderWidth = 1;
    private int rotationAngle;
    private PdfBrush shadowBrush;

    public PaintParams() { }

    /// <summary>
    /// Both borderWidth and rotationAngle are int and sit apart in this list, with shadowBrush
    /// between them. Passing them in the wrong order compiles without error and silently swaps
    /// width and angle.
    /// </summary>
    public PaintParams(RectangleF bounds, PdfBrush backBrush, PdfBrush foreBrush, PdfPen borderPen, PdfBorderStyle borderStyle, int borderWidth, PdfBrush shadowBrush, int rotationAngle)
    {
        this.bounds = bounds;
        this.backBrush = backBrush;
        this.foreBrush = foreBrush;
        this.borderPen = borderPen;
        this.borderStyle = borderStyle;
        this.borderWidth = borderWidth;
        this.shadowBrush = shadowBrush;
        this.rotationAngle = rotationAngle;
    }

    public PdfBrush BackBrush
    {
        get { return this.backBrush; }
        set { this.backBrush = value; }
    }

    public PdfBrush ForeBrush
    {
        get { return this.foreBrush; }
        set { this.foreBrush = value; }
    }

    public PdfPen BorderPen
    {
        get { return this.borderPen; }
        set { this.borderPen = value; }
    }

    public PdfBorderStyle BorderStyle
    {
        get { return this.borderStyle; }
        set { this.borderStyle = value; }
    }

    public int BorderWidth
    {
        get { return this.borderWidth; }
        set { this.borderWidth = value; }
    }

    public RectangleF Bounds
    {
        get { return this.bounds; }
        set { this.bounds = value; }
    }

    public PdfBrush ShadowBrush
    {
        get { return this.shadowBrush; }
        set { this.shadowBrush = value; }
    }

    public int RotationAngle
    {
        get { return this.rotationAngle; }
        set { this.rotationAngle = value; }
    }
}
