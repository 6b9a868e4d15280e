/*
 * Holds one node of the laid-out tree and moves it. Offset shifts a node and then each child's
 * subtree, except children holding wrapped or floating tables and non-inline pictures, which stay
 * where they are. On a node whose children sit side by side, AlignBaselines uses
 * MeasureLineHeights to push each child down to a shared baseline. AlignRight shifts the whole
 * node after trimming trailing blanks. Justify spreads spare width over the spaces in the text
 * children, recording SpaceCount, WordSpacing and ExtraWidth per child. Draw walks the tree depth
 * first, drawing each node before its children.
 */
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
    /// <summary>
    /// Starts as RectangleF.Empty; the location constructor sets only the location and leaves the
    /// size zero.
    /// </summary>
    private RectangleF bounds = RectangleF.Empty;
    /// <summary>
    /// Created with the node, so Children is never null, though its entries may be.
    /// </summary>
    private LaidOutWidgetList children = new LaidOutWidgetList();
    private ILayoutWidget element;
    private string text;
    /// <summary>
    /// Kept non-negative by the WordSpacing setter.
    /// </summary>
    private float wordSpacing;
    private LineAlignment lineInfo;
    /// <summary>
    /// Set by Justify: on the line node it is the whole spare width, and on each child it is that
    /// child's spaces times the per-space share.
    /// </summary>
    private float extraWidth;
    private bool flag;
    /// <summary>
    /// Number of single spaces in a child's text, as counted by Justify; stays zero for children
    /// without text.
    /// </summary>
    private int spaceCount;
    private TabStopAlignment extraData;

    #endregion
    #region Properties
    internal TabStopAlignment TabAlignment
    {
        get { return extraData; }
        set { extraData = value; }
    }
    public int SpaceCount
    {
        get { return spaceCount; }
        set { spaceCount = value; }
    }
    public bool c_ME4
    {
        get { return flag; }
        set { flag = value; }
    }
    public float ExtraWidth
    {
        get { return extraWidth; }
        set { extraWidth = value; }
    }
    public LineAlignment LineAlignment
    {
        get { return lineInfo; }
        set { lineInfo = value; }
    }
    public float WordSpacing
    {
        get { return wordSpacing; }
        // Math.Abs drops the sign, so assigning -2 stores 2.
        set { wordSpacing = Math.Abs(Convert.ToSingle(value)); }
    }
    public string Text
    {
        get { return text; }
        set { text = value; }
    }
    public RectangleF Bounds
    {
        get { return bounds; }
        set { bounds = value; }
    }
    internal ILayoutWidget Widget
    {
        get { return element; }
    }
    public LaidOutWidgetList Children
    {
        get { return children; }
    }
    #endregion
    #region Constructors
    public LaidOutWidget(ILayoutWidget element)
    {
        this.element = element;
    }
    /// <summary>
    /// Places the node at location with a zero size.
    /// </summary>
    public LaidOutWidget(ILayoutWidget element, PointF location)
    {
        this.element = element;
        this.bounds = new RectangleF(location, new SizeF());
    }
    #endregion
    #region Methods

    /// <summary>
    /// The element draws itself first, so children are painted over it in list order.
    /// </summary>
    public void Draw(DocumentRenderer renderer)
    {
        element.Draw(renderer, this);
        for (int i = 0, count = children.Count; i < count; ++i)
        {
            var widget = children[i];
            if (widget != null)
            {
                widget.Draw(renderer);
            }
            else
            {
                // Trace.WriteLine is compiled only where TRACE is defined, which the directive at
                // the top of this file ensures.
                System.Diagnostics.Trace.WriteLine("object is null", "LayoutedWidget.Draw()");
            }
        }
    }

    /// <summary>
    /// Moves this node by (dx, dy) and keeps its size, then repeats on each child. A child holding
    /// a table that wraps text, a child holding a text box table drawn behind or in front of text,
    /// and a child holding a non-inline picture are skipped together with their subtrees, so they
    /// keep their place.
    /// </summary>
    public void Offset(double dx, double dy)
    {
        bounds = new RectangleF(new PointF((float)(bounds.X + dx), (float)(bounds.Y + dy)), this.bounds.Size);
        for (int i = 0; i < Children.Count; i++)
        {
            var col = Children[i];
            if (col != null)
            {
                if (col.Widget is Table)
                {
                    var table = col.Widget as Table;
                    if (table.TableFormat.WrapTextAround == true ||
                        (table.IsTextBoxTable == true && (table.SourceTextBoxFormat.TextWrappingStyle == TextWrappingStyle.Behind || table.SourceTextBoxFormat.TextWrappingStyle == TextWrappingStyle.InFrontOfText)))
                        continue;
                }

                if (col.Widget is Picture)
                {
                    var pic = col.Widget as Picture;
                    if (pic.TextWrappingStyle != TextWrappingStyle.Inline)
                        continue;
                }
                col.Offset(dx, dy);
            }
        }
    }

    /// <summary>
    /// MeasureLineHeights gives the tallest child and the largest ascent; the first is capped at
    /// this node's height and the second at the first. A text child moves down by that ascent minus
    /// its own ascent, and any other child by that ascent minus its height. Neither shift goes
    /// below zero, and any subscript drop is added. Example: a shared ascent of 12 and a child
    /// ascent of 9 give a shift of 3.
    /// </summary>
    public void AlignBaselines(DocumentRenderer renderer)
    {
        double lineHeight, collumnsHeight;
        MeasureLineHeights(renderer, out lineHeight, out collumnsHeight);
        if (lineHeight > bounds.Height)
            lineHeight = bounds.Height;
        if (collumnsHeight > lineHeight)
            collumnsHeight = lineHeight;
        for (int i = 0; i < Children.Count; i++)
        {
            var w = Children[i];
            // Children flagged by Widget.WidgetLayoutInfo.c_KF3 are not shifted; MeasureLineHeights skips them too. A
            // non-null child must have a non-null element.
            if (w != null && !w.Widget.WidgetLayoutInfo.c_KF3)
            {
                double corrY = 0;
                // A piece of text is aligned by the ascent of the text widget it came from.
                ITextWidget textWidget = w.Widget as ITextWidget; 
                if (textWidget == null)
                {
                    TextWidgetPiece textRange = w.Widget as TextWidgetPiece;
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
                    corrY = collumnsHeight > w.Bounds.Height ? collumnsHeight - w.Bounds.Height : 0;
                }

                corrY += GetSubscriptOffset(renderer, w);

                w.Offset(0, corrY);
            }
        }
    }

    /// <summary>
    /// Extra downward shift for a subscript TextRange, and zero otherwise. It is the measured text
    /// height plus fontHeight / 1.7 minus fontHeight, with the division done in float. Example:
    /// height 20 and font height 17 give 20 + 10 - 17 = 13.
    /// </summary>
    private float GetSubscriptOffset(DocumentRenderer renderer, LaidOutWidget item)
    {
        float corrY = 0;
        if (item.Widget is TextRange && (item.Widget as TextRange).CharacterFormat.SubSuperScript == SubSuperScript.SubScript)
        {
            SizeF curSize = renderer.MeasureString((item.Widget as TextRange).Text, (item.Widget as TextRange).CharacterFormat.Font, null);
            int fontHeight = (item.Widget as TextRange).CharacterFormat.Font.Height;
            corrY += curSize.Height + (fontHeight / (float)1.7 - fontHeight);
        }
        return corrY;
    }

    /// <summary>
    /// Shifts the whole node right by offset. If the last child is a text piece with trailing
    /// whitespace, the whitespace is removed and the piece is remeasured and narrowed. The width
    /// freed is added to offset, so the shift also covers the trimmed blanks. Example: a width of
    /// 50 remeasured to 44 turns an offset of 30 into 36.
    /// </summary>
    public void AlignRight(DocumentRenderer renderer, double offset)
    {
        if (Children.Count > 0)
        {
            int lastItemId = Children.Count;
            var lastW = Children[lastItemId - 1];
            var textRange = lastW.Widget as TextWidgetPiece;
            if (textRange != null && textRange.PieceText != null)
            {
                int textLength = textRange.PieceText.Length;
                textRange.PieceText = textRange.PieceText.TrimEnd();
                int lengthDif = textLength - textRange.PieceText.Length;
                if (lengthDif > 0)
                {
                    SizeF lastSize = textRange.Measure(renderer);
                    double addLastOb = lastW.Bounds.Width - lastSize.Width;
                    offset += addLastOb;
                    lastW.Bounds = new RectangleF(lastW.Bounds.X, lastW.Bounds.Y, lastSize.Width, lastW.Bounds.Height);
                }
            }
        }

        this.Offset(offset, 0);
    }

    /// <summary>
    /// Widens this node by offset and spreads that width over the spaces of its children. Leading
    /// blanks are trimmed from the first child and trailing blanks from the last, or both from a
    /// lone child. For a TextWidgetPiece, the width freed by trailing trimming joins offset. Spaces
    /// are counted by splitting on ' ', so "a b c" counts 2. Each child widens by its spaces times
    /// the per-space share, and later children shift right by the widening so far.
    /// </summary>
    public void Justify(DocumentRenderer renderer, double offset)
    {
        this.bounds.Width += (float)offset;

        // Per-child space counts; entries stay 0 for children without text.
        int[] collsCount = new int[Children.Count];
        int collsSum = 0;
        int deltaCollsCount = 0;
        string[] textValues = new string[Children.Count];

        for (int j = 0; j < collsCount.Length; j++)
        {
            var w = Children[j];
            var textWidget = w.Widget as ITextWidget;
            string ws = null;
            if (textWidget == null)
            {
                var textRange = w.Widget as TextWidgetPiece;
                if (textRange != null && textRange.PieceText != null)
                {
                    if (collsCount.Length == 1)
                    {
                        textRange.PieceText = textRange.PieceText.TrimStart();
                        int firstLength = textRange.PieceText.Length;

                        textRange.PieceText = textRange.PieceText.TrimEnd();
                        deltaCollsCount += firstLength - textRange.PieceText.Length;

                        if (deltaCollsCount > 0)
                        {
                            SizeF newSize = textRange.Measure(renderer);
                            double delta = (w.Bounds.Width - newSize.Width);
                            offset += delta;
                            w.Bounds = new RectangleF(w.Bounds.X, w.Bounds.Y, newSize.Width, w.Bounds.Height);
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
                                SizeF newSize = textRange.Measure(renderer);
                                double delta = (w.Bounds.Width - newSize.Width);
                                offset += delta;
                                w.Bounds = new RectangleF(w.Bounds.X, w.Bounds.Y, newSize.Width, w.Bounds.Height);
                            }
                        }
                    }
                    ws = textRange.GetDisplayText();
                }
            }
            else
            {
                // For ITextWidget children only a TextRange is trimmed, and it is not remeasured,
                // so offset does not change here.
                TextRange textRange = null;
                if (w.Widget is TextRange)
                    textRange = w.Widget as TextRange;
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
                words = ws.Split(' ');
                int acountSymbols = words.Length - 1;
                collsCount[j] = acountSymbols;
                this.Children[j].SpaceCount = acountSymbols;
                collsSum += acountSymbols;
                textValues[j] = ws;
            }
        }
    
        // Example: an offset of 12 over 6 spaces gives 2 per space, so a child with 2 spaces
        // widens by 4.
        float collDelta = collsSum != 0 ?  Convert.ToSingle(offset) / collsSum : 0;

        // This is offset after trimming, so it can exceed the width added to this node's bounds at
        // the start.
        this.ExtraWidth = Convert.ToSingle(offset);
        for (int i = 0; i < this.Children.Count; i++)
        {
            // The WordSpacing setter drops the sign, so below 1 this stores the share's magnitude. From
            // 1 upward the share is added to the existing value.
            if (collDelta < 1)
                Children[i].WordSpacing = Convert.ToSingle(collDelta) * -1;
            else
                Children[i].WordSpacing += Convert.ToSingle(collDelta);
            Children[i].ExtraWidth = collsCount[i] * collDelta;
        }

        // lastX adds up the widening of earlier children; every child, text or not, is shifted by
        // it before its own widening is added.
        double lastX = 0;
        for (int i = 0; i < collsCount.Length; i++)
        {
            var col = Children[i];
            var textWidget = col.Widget as ITextWidget;
            var textRange = (TextWidgetPiece)null;
            col.Offset(lastX, 0);
            if (textWidget == null)
                textRange = col.Widget as TextWidgetPiece;
            if (textWidget != null || textRange != null)
            {

                RectangleF newReact = col.Bounds;
                double newWidth = collDelta * collsCount[i];
                newReact.Width += (float)newWidth;
                col.Bounds = newReact;

                lastX += newWidth;
            }
        }
    }

    /// <summary>
    /// Finds the tallest child height and the largest ascent among text children, skipping null
    /// children and those flagged by c_KF3. A non-text child other than a bookmark start, bookmark
    /// end or field mark sets columnsHeight to the tallest height seen so far. This replaces any
    /// ascent found earlier in the list.
    /// </summary>
    private void MeasureLineHeights(DocumentRenderer renderer, out double lineHeight, out double columnsHeight)
    {
        lineHeight = 0;
        columnsHeight = 0;
        for (int i = 0; i < Children.Count; i++)
        {
            var lw = Children[i];
            if (lw != null && !lw.Widget.WidgetLayoutInfo.c_KF3)
            {
                if (children.Count == 1 || lineHeight < lw.Bounds.Height)
                    lineHeight = lw.Bounds.Height;

                var textWidget = lw.Widget as ITextWidget;
                if (textWidget == null)
                {
                    var textRange = lw.Widget as TextWidgetPiece;
                    if (textRange != null)
                        textWidget = textRange.TextWidget;
                }
                if (textWidget != null)
                {
                    double paragraphHeight = textWidget.GetAscent(renderer);
                    if (children.Count == 1 || columnsHeight < paragraphHeight)
                        columnsHeight = paragraphHeight;
                }
                else if (!(lw.Widget is BookmarkEnd) &&
                  !(lw.Widget is BookmarkStart) &&
                  !(lw.Widget is FieldMark))
                    columnsHeight = lineHeight;
            }
        }
    }
    #endregion
}
