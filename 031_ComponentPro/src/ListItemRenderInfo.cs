/// <summary>
/// Carries one list item's data: its owning list, index and text, plus brush, pen, font, string
/// format and a marker width. Each value is a plain read-write slot with no validation, so callers
/// may store null or any index.
/// </summary>
internal class ListItemRenderInfo {
    private int index;
    private ComponentPro.Pdf.Lists.PdfListBase list;
    private string text;

    private ComponentPro.Pdf.Graphics.PdfBrush brush;
    private ComponentPro.Pdf.Graphics.PdfPen pen;
    private ComponentPro.Pdf.Graphics.PdfFont font;
    private ComponentPro.Pdf.Graphics.PdfStringFormat stringFormat;

    /// <summary>
    /// Exposed as a field rather than a property and set by neither constructor, so it stays zero
    /// until assigned.
    /// </summary>
    internal float MarkerWidth;

    internal int Index {
        get {
            return index;
        }

        set {
            index = value;
        }
    }

    internal ComponentPro.Pdf.Lists.PdfListBase List {
        get {
            return list;
        }

        set {
            list = value;
        }
    }

    internal string Text {
        get {
            return text;
        }

        set {
            text = value;
        }
    }

    internal ComponentPro.Pdf.Graphics.PdfBrush Brush {
        get {
            return brush;
        }

        set {
            brush = value;
        }
    }

    internal ComponentPro.Pdf.Graphics.PdfPen Pen {
        get {
            return pen;
        }

        set {
            pen = value;
        }
    }

    internal ComponentPro.Pdf.Graphics.PdfFont Font {
        get {
            return font;
        }

        set {
            font = value;
        }
    }

    internal ComponentPro.Pdf.Graphics.PdfStringFormat StringFormat {
        get {
            return stringFormat;
        }

        set {
            stringFormat = value;
        }
    }

    /// <summary>
    /// Brush, Pen, Font and StringFormat are left null here until assigned through their
    /// properties.
    /// </summary>
    internal ListItemRenderInfo(ComponentPro.Pdf.Lists.PdfListBase list, int index, string text) {
        this.list = list;
        this.index = index;
        this.text = text;
    }

    /// <summary>
    /// Passes an empty string, so Text starts non-null with this overload.
    /// </summary>
    internal ListItemRenderInfo(ComponentPro.Pdf.Lists.PdfListBase list, int index) : this(list, index, string.Empty) {
    }
}
