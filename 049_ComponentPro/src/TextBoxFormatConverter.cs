/*
 * Maps text box layout between two stored forms and the model's TextBoxFormat: a flat c_BBB
 * record, and a shape container with its anchor. Positions and sizes are stored at 20 times the
 * model value and are divided by 20 on read, then multiplied and rounded on write. Margins and
 * line width are stored at 12700 times the model value. On read, a stored uint.MaxValue means the
 * value is absent, and the model's existing value is kept. The anchor writer carries only
 * geometry, wrapping, c_NZW and the shape id.
 */
using ComponentPro.Word;
internal class TextBoxFormatConverter {
    public static void ToTextBoxFormat(c_BBB textBox, ComponentPro.Word.TextBoxFormat format) {
        // Stored integers are divided by 20 into floats; a stored width of 2880 becomes 144.
        format.HorizontalPosition = textBox.Left / 20f;
            format.VerticalPosition = textBox.Top / 20f;
        format.Width = textBox.c_VQH / 20f;
        format.Height = textBox.c_PYL / 20f;
        // Each margin is copied only when it is not uint.MaxValue; a stored 12700 becomes 1.0.
        if (textBox.c_M2Y != uint.MaxValue) {
            format.InternalMargin.Left = (float)textBox.c_M2Y/12700f;
        }
        if (textBox.c_L2Y != uint.MaxValue) {
            format.InternalMargin.Right = (float)textBox.c_L2Y / 12700f;
        }
        if (textBox.c_N2Y != uint.MaxValue) {
            format.InternalMargin.Top = (float)textBox.c_N2Y / 12700f;
        }
        if (textBox.c_O2Y != uint.MaxValue) {
            format.InternalMargin.Bottom = (float)textBox.c_O2Y / 12700f;
        }
        format.HorizontalAlignment = textBox.c_PZW;
        format.VerticalAlignment = textBox.c_QZW;
        format.HorizontalOrigin = textBox.HorizontalOrigin;
        format.VerticalOrigin = textBox.VerticalOrigin;
        format.FillColor= textBox.FillColor;
        format.LineColor = textBox.c_JZ3;
        format.LineDashing = textBox.LineDashing;
        format.LineStyle = textBox.LineStyle;
        format.LineWidth = textBox.LineWidth;
        format.NoLine = textBox.c_R53;
        format.TextWrappingStyle = textBox.WrappingStyle;
        format.TextWrappingType = textBox.WrappingType;
        format.c_RD3 = textBox.WrapType;
        format.c_NZW = textBox.c_NZW;
            format.c_C0W = textBox.c_T53;
        format.IsInHeaderFooter = textBox.IsHeader;
        format.c_CC2 = textBox.ShapeId;
    }
    public static void FromTextBoxFormat(ComponentPro.Word.TextBoxFormat format, c_BBB textBox) {
        // Values are multiplied by 20 and rounded to the nearest integer, so 144.0 becomes 2880.
        // Fractions below 0.05 are lost.
        textBox.Left = (int)System.Math.Round((double)(format.HorizontalPosition * 20f));
            textBox.Top = (int)System.Math.Round((double)(format.VerticalPosition * 20f));
        textBox.c_VQH = (int)System.Math.Round((double)(format.Width * 20f));
        textBox.c_PYL = (int)System.Math.Round((double)(format.Height * 20f));
        textBox.HorizontalOrigin = format.HorizontalOrigin;
        textBox.VerticalOrigin = format.VerticalOrigin;
        textBox.c_PZW = format.HorizontalAlignment;
        textBox.c_QZW = format.VerticalAlignment;
            // A margin equal to 7.087 (left or right) or 3.685 (top or bottom) is not written, and
            // the record keeps its previous value. Any other value is multiplied by 12700 and
            // rounded; for example, 1.0 becomes 12700.
            if (format.InternalMargin.Left != (float)7.087)
        {
            textBox.c_M2Y =  (uint)System.Math.Round((double)(format.InternalMargin.Left * 12700f));
        }
        if (format.InternalMargin.Right != (float)7.087)
        {
            textBox.c_L2Y =  (uint)System.Math.Round((double)(format.InternalMargin.Right * 12700f));
        }
        if (format.InternalMargin.Top != 3.685f)
        {
            textBox.c_N2Y =  (uint)System.Math.Round((double)(format.InternalMargin.Top * 12700f));
        }
        if (format.InternalMargin.Bottom != (float)3.685)
        {
            textBox.c_O2Y =  (uint)System.Math.Round((double)(format.InternalMargin.Bottom * 12700f));
        }
        textBox.FillColor = format.FillColor;
        textBox.c_JZ3 = format.LineColor;
        textBox.LineDashing = format.LineDashing;
        textBox.LineStyle = format.LineStyle;
        textBox.LineWidth = format.LineWidth;
        textBox.c_R53 = format.NoLine;
        textBox.WrappingStyle = format.TextWrappingStyle;
        textBox.WrappingType = format.TextWrappingType;
        textBox.WrapType = format.c_RD3;
        textBox.c_NZW = format.c_NZW;
            textBox.ShapeId = format.c_CC2;
        textBox.c_T53 = format.c_C0W;
    }
    /// <summary>
    /// Converts a shape into a TextBoxFormat
    /// </summary>
    /// <param name="shape"></param>
    /// <param name="anchor"></param>
    /// <param name="format"></param>
    internal static void ToTextBoxFormat(ShapeContainerRecord shape, FileShapeAddress anchor, ComponentPro.Word.TextBoxFormat format)
    {
        // Geometry, origins, wrapping and the shape id come from the anchor; fill, line and wrap
        // type come from the shape's properties. Alignment and margins are read last.
        format.HorizontalPosition = anchor.Left / 20f;
            format.VerticalPosition = anchor.Top / 20f;
        format.HorizontalOrigin= anchor.HorizontalOrigin;
        format.VerticalOrigin = anchor.VerticalOrigin;
        format.Width = anchor.c_VQH / 20f;
        format.Height = anchor.c_PYL / 20f;
        format.TextWrappingStyle = anchor.WrappingStyle;
            format.TextWrappingType = anchor.WrappingType;
        format.IsInHeaderFooter = anchor.IsHeader;
        format.c_CC2 = anchor.ShapeId;
        

        // Shape fill effects are taken first, because the plain fill colour below is used only
        // when no fill effect was found.
        format.TakeShapeFill(shape, format.Document);

        // Each property read returns uint.MaxValue when absent, and the format's current value is
        // then left as it is.
        uint val = shape.c_R6W(459);
        if (val != uint.MaxValue)
        {
            format.LineWidth = (float)val / 12700f;
        }
        val = shape.c_R6W(461);
        if (val != uint.MaxValue)
        {
            format.LineStyle = (ComponentPro.Word.TextBoxLineStyle)(int)val;
        }
        val = shape.c_R6W(462);
        if (val != uint.MaxValue)
        {
            format.LineDashing = (ComponentPro.Word.DashStyle)(int)val;
        }
        val = shape.c_R6W(133);
        if (val != uint.MaxValue)
        {
            format.c_RD3 = (ComponentPro.Word.WrapType)(int)val;
        }
        val = shape.c_R6W(385);
        if (val != uint.MaxValue && format.FillEfects.Type == ComponentPro.Word.BackgroundType.NoBackground)
        {
            format.FillColor = DocColors.FromColorRef(val);
        }
        val = shape.c_R6W(448);
        if (val != uint.MaxValue)
        {
            format.LineColor = DocColors.FromColorRef(val);
        }
        // The fill is cleared unless bit 0x10 of property 447 is set. An absent property returns
        // uint.MaxValue, which has every bit set, so an absent value keeps the fill.
        val = shape.c_R6W(447);
        bool filled = (val & 0x10) == 0x10;
        if (!filled)
        {
            format.FillColor = System.Drawing.Color.Empty;
        }
        val = shape.c_R6W(511);
        if (val != uint.MaxValue)
        {
            // NoLine is true when bit 0x8 is clear; an absent property leaves NoLine unchanged.
            format.NoLine = (val & 0x8) == 0;
        }
        // Copied as returned, with no absence check, so an absent property stores uint.MaxValue.
        format.c_C0W = shape.c_R6W(128);
        val = shape.c_R6W(959);
        // c_NZW comes from bit 0x20 and is forced to false when the property is absent, unlike the
        // other flags.
        if (val != uint.MaxValue)
        {
            format.c_NZW = (val & 0x20) == 0x20;
        }
        else
        {
            format.c_NZW = false;
        }

        if (shape.c_RDX != null)
        {
            // Runs after the anchor origins are set, so alignment data that is present replaces
            // those origins.
            ReadAlignment(shape, format);
        }
        ReadInternalMargin(shape, format);
    }
    internal static void FromTextBoxFormat(FileShapeAddress anchor, ComponentPro.Word.TextBoxFormat format)
    {
        anchor.Left = (int)System.Math.Round(format.HorizontalPosition * 20f);
            anchor.Top = (int)System.Math.Round( format.VerticalPosition * 20f);
        anchor.c_VQH = (int)System.Math.Round(format.Width * 20f);
        anchor.c_PYL = (int)System.Math.Round( format.Height * 20f);
        anchor.HorizontalOrigin = format.HorizontalOrigin;
        anchor.VerticalOrigin = format.VerticalOrigin;
        anchor.WrappingStyle = format.TextWrappingStyle;
            anchor.WrappingType = format.TextWrappingType;
        anchor.c_NZW = format.c_NZW;
            anchor.ShapeId = format.c_CC2;
    }
    /// <summary>
    /// Copies alignment and origins from the c_RDX data, skipping any value that is uint.MaxValue;
    /// each stored value is cast to the enum as it is.
    /// </summary>
    private static void ReadAlignment(ShapeContainerRecord shape, ComponentPro.Word.TextBoxFormat format)
    {
        if (shape.c_RDX.HorizontalPosition != uint.MaxValue)
        {
            format.HorizontalAlignment = (ComponentPro.Word.WordHorizontalAlignment)(int)shape.c_RDX.HorizontalPosition;
        }
        if (shape.c_RDX.VerticalPosition != uint.MaxValue)
        {
            format.VerticalAlignment = (ComponentPro.Word.WordVerticalAlignment)(int)shape.c_RDX.VerticalPosition;
        }
        if (shape.c_RDX.HorizontalRelativeTo != uint.MaxValue)
        {
            format.HorizontalOrigin = (ComponentPro.Word.HorizontalOrigin)(int)shape.c_RDX.HorizontalRelativeTo;
        }
        if (shape.c_RDX.VerticalRelativeTo != uint.MaxValue)
        {
            format.VerticalOrigin = (ComponentPro.Word.VerticalOrigin)(int)shape.c_RDX.VerticalRelativeTo;
        }
    }
    private static void ReadInternalMargin(ShapeContainerRecord shape, ComponentPro.Word.TextBoxFormat format)
    {
        // Property 129 sets the left margin, 131 the right, 130 the top and 132 the bottom; each
        // is divided by 12700.
        uint val = shape.c_R6W(129);
        if (val != uint.MaxValue)
        {
            format.InternalMargin.Left = (float)val / 12700f;
        }
        val = shape.c_R6W(131);
        if (val != uint.MaxValue)
        {
            format.InternalMargin.Right = (float)val / 12700f;
        }
        val = shape.c_R6W(130);
        if (val != uint.MaxValue)
        {
            format.InternalMargin.Top = (float)val / 12700f;
        }
        val = shape.c_R6W(132);
        if (val != uint.MaxValue)
        {
            format.InternalMargin.Bottom = (float)val / 12700f;
        }
    }
}
