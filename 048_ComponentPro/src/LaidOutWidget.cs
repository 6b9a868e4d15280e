#define TRACE
using System;
using System.Diagnostics;
using System.Drawing;
using ComponentPro.Word;
/// <summary>
/// Node of the laid-out tree. It holds the element it was laid out from, its bounds and its child
/// nodes, and carries the per-line justification values that Justify fills in.
/// </summary>
internal class LaidOutWidget
{
    #region Variables
    private RectangleF bounds = RectangleF.Empty;
    private LaidOutWidgetList children = new LaidOutWidgetList();
    private ILayoutWidget element;
    private string text;
    private float wordSpacing;
    private LineAlignment lineInfo;
    private float extraWidth;
    private bool flag;
    private int spaceCount;
    private TabStopAlignment extraData;

    #endregion
    #region Properties
    internal TabStopAlignment c_PE4
    {
        get { return extraData; }
        set { extraData = value; }
    }
    public int c_JCO
    {
        get { return spaceCount; }
        set { spaceCount = value; }
    }
    public bool c_ME4
    {
        get { return flag; }
        set { flag = value; }
    }
    public float c_OE4
    {
        get { return extraWidth; }
        set { extraWidth = value; }
    }
    public LineAlignment c_KE4
    {
        get { return lineInfo; }
        set { lineInfo = value; }
    }
    public float c_LE4
    {
        get { return wordSpacing; }
        // Only the magnitude is stored, so a negative value passed in reads back as positive.
        set { wordSpacing = Math.Abs(Convert.ToSingle(value)); }
    }
    public string c_BPZ
    {
        get { return text; }
        set { text = value; }
    }
    public RectangleF c_XON
    {
        get { return bounds; }
        set { bounds = value; }
    }
    internal ILayoutWidget c_P9M
    {
        get { return element; }
    }
    public LaidOutWidgetList c_MJ2
    {
        get { return children; }
    }
    #endregion
    #region Constructors
    public LaidOutWidget(ILayoutWidget element)
    {
        this.element = element;
    }
    public LaidOutWidget(ILayoutWidget element, PointF location)
    {
        this.element = element;
        this.bounds = new RectangleF(location, new SizeF());
    }
    #endregion
    #region Methods

    /// <summary>
    /// The element draws itself before its children, so children paint on top of it. Null children
    /// are traced and skipped.
    /// </summary>
    public void c_PQL(DocumentRenderer renderer)
    {
        element.c_PQL(renderer, this);
        for (int i = 0, count = children.Count; i < count; ++i)
        {
            var widget = children[i];
            if (widget != null)
            {
                widget.c_PQL(renderer);
            }
            else
            {
                System.Diagnostics.Trace.WriteLine("object is null", "LayoutedWidget.Draw()");
            }
        }
    }

    /// <summary>
    /// Moves this node and, recursively, its children by the same amount. Floating tables (wrapped,
    /// behind or in front of text) and non-inline pictures are skipped and keep their own position.
    /// </summary>
    public void Offset(double dx, double dy)
    {
        bounds = new RectangleF(new PointF((float)(bounds.X + dx), (float)(bounds.Y + dy)), this.bounds.Size);
        for (int i = 0; i < c_MJ2.Count; i++)
        {
            var col = c_MJ2[i];
            if (col != null)
            {
                if (col.c_P9M is Table)
                {
                    var table = col.c_P9M as Table;
                    if (table.TableFormat.WrapTextAround == true ||
                        (table.IsTextBoxTable == true && (table.SourceTextBoxFormat.TextWrappingStyle == TextWrappingStyle.Behind || table.SourceTextBoxFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText)))
                        continue;
                }

                if (col.c_P9M is Picture)
                {
                    var pic = col.c_P9M as Picture;
                    if (pic.TextWrappingStyle != TextWrappingStyle.Inline)
                        continue;
                }
                col.Offset(dx, dy);
            }
        }
    }

    /// <summary>
    /// Aligns children on a common baseline. Each child is moved down by the gap between the
    /// tallest text height and its own height, plus any subscript drop. For example, a tallest
    /// height of 14 and a child height of 10 moves that child down 4.
    /// </summary>
    public void AlignBaselines(DocumentRenderer renderer)
    {
        double lineHeight, collumnsHeight;
        MeasureLineHeights(renderer, out lineHeight, out collumnsHeight);
        // Clamping to this node's own height keeps the shift from pushing children below the line.
        if (lineHeight > bounds.Height)
            lineHeight = bounds.Height;
        if (collumnsHeight > lineHeight)
            collumnsHeight = lineHeight;
        for (int i = 0; i < c_MJ2.Count; i++)
        {
            var w = c_MJ2[i];
            // Children flagged by c_P9M.c_N2A.c_KF3 are not shifted; MeasureLineHeights skips them too. A
            // non-null child must have a non-null element.
            if (w != null && !w.c_P9M.c_N2A.c_KF3)
            {
                double corrY = 0;
                ITextWidget textWidget = w.c_P9M as ITextWidget; 
                if (textWidget == null)
                {
                    TextWidgetPiece textRange = w.c_P9M as TextWidgetPiece;
                    if (textRange != null)
                        textWidget = textRange.TextWidget;
                }
                if (textWidget != null)
                {
                    if (collumnsHeight > textWidget.GetAscent(renderer))
                        corrY = collumnsHeight - textWidget.GetAscent(renderer);
                    else
                        corrY = 0.0d;
                }
                else
                { 
                    corrY = collumnsHeight > w.c_XON.Height ? collumnsHeight - w.c_XON.Height : 0;
                }

                corrY += GetSubscriptOffset(renderer, w);

                w.Offset(0, corrY);
            }
        }
    }

    /// <summary>
    /// Extra downward offset for subscript text runs only; every other element gets 0. For example,
    /// a measured height of 20 and a font height of 17 give 20 + 10 - 17 = 13.
    /// </summary>
    private float GetSubscriptOffset(DocumentRenderer renderer, LaidOutWidget item)
    {
        float corrY = 0;
        if (item.c_P9M is TextRange && (item.c_P9M as TextRange).CharacterFormat.SubSuperScript == SubSuperScript.SubScript)
        {
            SizeF curSize = renderer.c_GF3((item.c_P9M as TextRange).Text, (item.c_P9M as TextRange).CharacterFormat.Font, null);
            // The height is an int, but dividing by a float keeps the fraction.
            int fontHeight = (item.c_P9M as TextRange).CharacterFormat.Font.Height;
            corrY += curSize.Height + (fontHeight / (float)1.7 - fontHeight);
        }
        return corrY;
    }

    /// <summary>
    /// Right-aligns the line. Trailing whitespace is trimmed from the last child, which shrinks to
    /// its new measured width, and the freed width is added to the shift. For example, width 50
    /// remeasured at 42 moves the line 8 further.
    /// </summary>
    public void AlignRight(DocumentRenderer renderer, double offset)
    {
        if (c_MJ2.Count > 0)
        {
            int lastItemId = c_MJ2.Count;
            // Only the last child is examined, and it must not be null.
            var lastW = c_MJ2[lastItemId - 1];
            var textRange = lastW.c_P9M as TextWidgetPiece;
            if (textRange != null && textRange.PieceText != null)
            {
                int textLength = textRange.PieceText.Length;
                textRange.PieceText = textRange.PieceText.TrimEnd();
                int lengthDif = textLength - textRange.PieceText.Length;
                if (lengthDif > 0)
                {
                    SizeF lastSize = textRange.c_K4S(renderer);
                    double addLastOb = lastW.c_XON.Width - lastSize.Width;
                    offset += addLastOb;
                    lastW.c_XON = new RectangleF(lastW.c_XON.X, lastW.c_XON.Y, lastSize.Width, lastW.c_XON.Height);
                }
            }
        }

        // The shift is applied even when there are no children.
        this.Offset(offset, 0);
    }

    /// <summary>
    /// Justifies the line by spreading offset across the space characters of all children. Leading
    /// whitespace is trimmed from the first child and trailing whitespace from the last; width
    /// freed by trailing trimming is added to offset.
    /// </summary>
    public void Justify(DocumentRenderer renderer, double offset)
    {
        this.bounds.Width += (float)offset;

        int[] collsCount = new int[c_MJ2.Count];
        int collsSum = 0;
        int deltaCollsCount = 0;
        string[] textValues = new string[c_MJ2.Count];

        for (int j = 0; j < collsCount.Length; j++)
        {
            var w = c_MJ2[j];
            var textWidget = w.c_P9M as ITextWidget;
            string ws = null;
            if (textWidget == null)
            {
                var textRange = w.c_P9M as TextWidgetPiece;
                if (textRange != null && textRange.PieceText != null)
                {
                    // A lone child is both first and last, so both of its ends are trimmed.
                    if (collsCount.Length == 1)
                    {
                        textRange.PieceText = textRange.PieceText.TrimStart();
                        int firstLength = textRange.PieceText.Length;

                        textRange.PieceText = textRange.PieceText.TrimEnd();
                        deltaCollsCount += firstLength - textRange.PieceText.Length;

                        // The sum only serves as a "something was trimmed" test.
                        if (deltaCollsCount > 0)
                        {
                            SizeF newSize = textRange.c_K4S(renderer);
                            double delta = (w.c_XON.Width - newSize.Width);
                            offset += delta;
                            w.c_XON = new RectangleF(w.c_XON.X, w.c_XON.Y, newSize.Width, w.c_XON.Height);
                        }
                    }
                    else
                    {
                        if (j == 0)
                        {
                            textRange.PieceText = textRange.PieceText.TrimStart();
                        }
                        else if (j == collsCount.Length - 1)
                        {
                            int lasttLength = textRange.PieceText.Length;
                            textRange.PieceText = textRange.PieceText.TrimEnd();
                            deltaCollsCount += lasttLength - textRange.PieceText.Length;
                            if (deltaCollsCount > 0)
                            {
                                SizeF newSize = textRange.c_K4S(renderer);
                                double delta = (w.c_XON.Width - newSize.Width);
                                offset += delta;
                                w.c_XON = new RectangleF(w.c_XON.X, w.c_XON.Y, newSize.Width, w.c_XON.Height);
                            }
                        }
                    }
                    ws = textRange.GetDisplayText();
                }
            }
            else
            {
                TextRange textRange = null;
                if (w.c_P9M is TextRange)
                    textRange = w.c_P9M as TextRange;
                if (textRange != null)
                {
                    if (j == 0)
                    {
                        textRange.Text = textRange.Text.TrimStart();
                    }
                    else if (j == collsCount.Length - 1)
                    {
                        textRange.Text = textRange.Text.TrimEnd();
                    }

                    textWidget = textRange;
                }
                ws = textWidget.Text;
            }

            if (ws != null)
            {
                string[] words = null;
                // Every single space counts as one gap, so "a b  c" yields 3. Tabs and other
                // whitespace are not counted.
                words = ws.Split(' ');
                int acountSymbols = words.Length - 1;
                // Children without text keep 0 gaps and receive no extra width.
                collsCount[j] = acountSymbols;
                this.c_MJ2[j].c_JCO = acountSymbols;
                collsSum += acountSymbols;
                textValues[j] = ws;
            }
        }
    
        // Even share per gap. For example, offset 30 over 6 gaps gives 5; with no gaps nothing is
        // spread.
        float collDelta = collsSum != 0 ?  Convert.ToSingle(offset) / collsSum : 0;

        this.c_OE4 = Convert.ToSingle(offset);
        for (int i = 0; i < this.c_MJ2.Count; i++)
        {
            // The c_LE4 setter drops the sign, so below 1 this stores the share's magnitude. From
            // 1 upward the share is added to the existing value.
            if (collDelta < 1)
                c_MJ2[i].c_LE4 = Convert.ToSingle(collDelta) * -1;
            else
                c_MJ2[i].c_LE4 += Convert.ToSingle(collDelta);
            c_MJ2[i].c_OE4 = collsCount[i] * collDelta;
        }

        // Running extra width of earlier children. Each child is moved by what its predecessors
        // gained before it widens, so after a first child gains 10 the second starts 10 further
        // right.
        double lastX = 0;
        for (int i = 0; i < collsCount.Length; i++)
        {
            var col = c_MJ2[i];
            var textWidget = col.c_P9M as ITextWidget;
            var textRange = (TextWidgetPiece)null;
            col.Offset(lastX, 0);
            if (textWidget == null)
                textRange = col.c_P9M as TextWidgetPiece;
            if (textWidget != null || textRange != null)
            {

                RectangleF newReact = col.c_XON;
                double newWidth = collDelta * collsCount[i];
                newReact.Width += (float)newWidth;
                col.c_XON = newReact;

                lastX += newWidth;
            }
        }
    }

    /// <summary>
    /// Finds the tallest child bounds (lineHeight) and the tallest text height (columnsHeight). A
    /// non-text child other than bookmark or field marks sets columnsHeight to the tallest bounds
    /// seen so far.
    /// </summary>
    private void MeasureLineHeights(DocumentRenderer renderer, out double lineHeight, out double columnsHeight)
    {
        lineHeight = 0;
        columnsHeight = 0;
        for (int i = 0; i < c_MJ2.Count; i++)
        {
            var lw = c_MJ2[i];
            if (lw != null && !lw.c_P9M.c_N2A.c_KF3)
            {
                // With a single child, its height is taken unconditionally.
                if (children.Count == 1 || lineHeight < lw.c_XON.Height)
                    lineHeight = lw.c_XON.Height;

                var textWidget = lw.c_P9M as ITextWidget;
                if (textWidget == null)
                {
                    var textRange = lw.c_P9M as TextWidgetPiece;
                    if (textRange != null)
                        textWidget = textRange.TextWidget;
                }
                if (textWidget != null)
                {
                    double paragraphHeight = textWidget.GetAscent(renderer);
                    if (children.Count == 1 || columnsHeight < paragraphHeight)
                        columnsHeight = paragraphHeight;
                }
                else if (!(lw.c_P9M is BookmarkEnd) &&
                  !(lw.c_P9M is BookmarkStart) &&
                  !(lw.c_P9M is FieldMark))
                    columnsHeight = lineHeight;
            }
        }
    }
    #endregion
}
