/*
 * Holds PDF page geometry as plain values: PageMargins gives four edge offsets and PageSize gives
 * a width and height, each tagged with a PageSizeUnit. HtmlToPdfConverter reads them only for PDF
 * output, not image output. It reads each one only when its PageMargin or PageSize property is
 * non-null, and passes each number plus the unit cast to int to the native converter. Neither
 * class checks or converts its values, so zero, negative or odd numbers reach the native side
 * unchanged.
 */
using System.Drawing;
using ComponentPro.HtmlToPdf;

namespace ComponentPro.HtmlToPdf
{
  /// <summary>
  /// The converter stores this reference, not a copy, and reads it when a conversion starts. A
  /// change made to a shared instance therefore shows up in every converter holding it, and these
  /// setters do not go through the converter's busy check.
  /// </summary>
  public class PageMargins
  {
    private float left;
    private float top;
    private float right;
    private float bottom;
    private PageSizeUnit unit;

    /// <summary>
    /// Leaves every margin at 0 and Unit at the enum's zero value, which need not match the Point
    /// default of the other constructor.
    /// </summary>
    public PageMargins()
    {
    }

    /// <summary>
    /// With unit omitted, new PageMargins(36, 36, 36, 36) means 36 points on each edge.
    /// </summary>
    public PageMargins(float left, float top, float right, float bottom, PageSizeUnit unit = PageSizeUnit.Point)
    {
      this.Left = left;
      this.Top = top;
      this.Right = right;
      this.Bottom = bottom;
      this.Unit = unit;
    }

    public float Left
    {
      get
      {
        return this.left;
      }
      set
      {
        this.left = value;
      }
    }

    public float Top
    {
      get
      {
        return this.top;
      }
      set
      {
        this.top = value;
      }
    }

    public float Right
    {
      get
      {
        return this.right;
      }
      set
      {
        this.right = value;
      }
    }

    public float Bottom
    {
      get
      {
        return this.bottom;
      }
      set
      {
        this.bottom = value;
      }
    }

    public PageSizeUnit Unit
    {
      get
      {
        return this.unit;
      }
      set
      {
        this.unit = value;
      }
    }
  }

  /// <summary>
  /// Sealed, but each instance stays mutable through its setters, including the shared presets
  /// below.
  /// </summary>
  public sealed class PageSize
  {
    private PageSizeUnit unit;
    private float width;
    private float height;
    /// <summary>
    /// Presets are public static fields holding mutable instances, so setting A4.Width or
    /// reassigning A4 changes it for every later user in the process. Each *(1f/1f) multiplies by
    /// one and leaves the number as written; for example, ArchE stays 2592 x 3456 points.
    /// </summary>
    public static PageSize ArchE = new PageSize(2592f*(1f/1f), 3456f*(1f/1f), PageSizeUnit.Point);
    public static PageSize ArchD = new PageSize(1728f*(1f/1f), 2592f*(1f/1f), PageSizeUnit.Point);
    public static PageSize ArchC = new PageSize(1296f*(1f/1f), 1728f*(1f/1f), PageSizeUnit.Point);
    public static PageSize ArchB = new PageSize(864f*(1f/1f), 1296f*(1f/1f), PageSizeUnit.Point);
    public static PageSize ArchA = new PageSize(648f*(1f/1f), 864f*(1f/1f), PageSizeUnit.Point);
    public static PageSize Letter = new PageSize(612f*(1f/1f), 792f*(1f/1f), PageSizeUnit.Point);
    /// <summary>
    /// Same 612 x 792 as Letter, but a separate instance, so changing one leaves the other as it
    /// is.
    /// </summary>
    public static PageSize Note = new PageSize(612f*(1f/1f), 792f*(1f/1f), PageSizeUnit.Point);
    public static PageSize Legal = new PageSize(612f*(1f/1f), 1008f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A0 = new PageSize(2384f*(1f/1f), 3370f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A1 = new PageSize(1684f*(1f/1f), 2384f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A2 = new PageSize(1191f*(1f/1f), 1684f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A3 = new PageSize(842f*(1f/1f), 1191f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A4 = new PageSize(595f*(1f/1f), 842f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A5 = new PageSize(420f*(1f/1f), 595f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A6 = new PageSize(297f*(1f/1f), 420f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A7 = new PageSize(210f*(1f/1f), 297f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A8 = new PageSize(148f*(1f/1f), 210f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A9 = new PageSize(105f*(1f/1f), 148f*(1f/1f), PageSizeUnit.Point);
    public static PageSize A10 = new PageSize(73f*(1f/1f), 105f*(1f/1f), PageSizeUnit.Point);
    public static PageSize B0 = new PageSize(2920f*(1f/1f), 4127f*(1f/1f), PageSizeUnit.Point);
    public static PageSize B1 = new PageSize(2064f*(1f/1f), 2920f*(1f/1f), PageSizeUnit.Point);
    public static PageSize B2 = new PageSize(1460f*(1f/1f), 2064f*(1f/1f), PageSizeUnit.Point);
    public static PageSize B3 = new PageSize(1032f*(1f/1f), 1460f*(1f/1f), PageSizeUnit.Point);
    public static PageSize B4 = new PageSize(729f*(1f/1f), 1032f*(1f/1f), PageSizeUnit.Point);
    public static PageSize B5 = new PageSize(516f*(1f/1f), 729f*(1f/1f), PageSizeUnit.Point);
    public static PageSize Flsa = new PageSize(612f*(1f/1f), 936f*(1f/1f), PageSizeUnit.Point);
    public static PageSize HalfLetter = new PageSize(396f*(1f/1f), 612f*(1f/1f), PageSizeUnit.Point);
    public static PageSize Letter11x17 = new PageSize(792f*(1f/1f), 1224f*(1f/1f), PageSizeUnit.Point);
    /// <summary>
    /// Letter11x17 with width and height swapped, 1224 x 792; the converter's Portrait flag is sent
    /// to the native side separately from these numbers.
    /// </summary>
    public static PageSize Ledger = new PageSize(1224f*(1f/1f), 792f*(1f/1f), PageSizeUnit.Point);

    /// <summary>
    /// Width and Height stay 0 and Unit keeps the enum's zero value until they are set.
    /// </summary>
    public PageSize()
    {
    }

    public PageSize(float width, float height, PageSizeUnit unit = PageSizeUnit.Point)
    {
      this.Width = width;
      this.Height = height;
      this.Unit = unit;
    }

    public PageSizeUnit Unit
    {
      get
      {
        return this.unit;
      }
      set
      {
        this.unit = value;
      }
    }

    public float Width
    {
      get
      {
        return this.width;
      }
      set
      {
        this.width = value;
      }
    }

    public float Height
    {
      get
      {
        return this.height;
      }
      set
      {
        this.height = value;
      }
    }
  }
}
