/*
 * Draws laid-out document widgets onto a GDI+ Graphics, and also measures text and finds line
 * split points. The paragraph entry point (c_LJ2) fills backgrounds, adjusts line widgets, draws
 * borders and the list prefix, and sets CurrentParagraph and ParagraphBounds. The run entry points
 * (DrawText, c_KR3, c_MR3) set CurrentTextRange, which DrawString, DrawJustified, GetFont and
 * GetTextColor then read, so a paragraph's entry point must run before its runs for those reads to
 * see that paragraph. List numbers live in the static SharedListCounters and bookmark positions in
 * DocumentLayouter.PageBookmarks, so both persist across renderer instances and repeated draws.
 * Table cells, watermarks, pictures, check boxes and page fills each have their own entry point
 * that paints straight onto Graphics.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;

namespace ComponentPro.Word
{
    /// <summary>
    /// Inherits from DocumentLayouter and reads its static PageBookmarks and CurrentPageNumber, so
    /// bookmark data written here is visible to every layouter and renderer in the process.
    /// </summary>
    internal class DocumentRenderer : DocumentLayouter
    {
         #region  Delaration
        
        /// <summary>
        /// Divides the font size for subscript and superscript in c_HJ4, so 12 pt text is drawn at
        /// about 7.06 pt.
        /// </summary>
        const float ScriptSizeDivisor = 1.7f;
        /// <summary>
        /// Has two roles. It is the offset of the gray emboss and engrave copies in DrawString and
        /// DrawJustified, 0.2 units in each direction. It is also the alpha scale (Matrix33) that
        /// makes a semitransparent text watermark 20 percent opaque.
        /// </summary>
        const float EffectFactor = 0.2f;
        /// <summary>
        /// Backing field for Graphics. Every fill, line, string and measurement in this class goes
        /// through it, and only the constructors set its PageUnit.
        /// </summary>
        private Graphics m_graphics;
        /// <summary>
        /// Set only by c_LJ2 and left pointing at the last paragraph drawn.
        /// IsSpaceOfEmptyParagraph, the cell colour lookup in DrawJustified and the list-prefix
        /// underline rule in GetFont(format) all read it, so a run drawn before its own paragraph
        /// is checked against the previous paragraph.
        /// </summary>
        internal Paragraph CurrentParagraph;
        /// <summary>
        /// Set by DrawText and c_MR3 and cleared by c_KR3; c_TE4 leaves it unchanged. When it is
        /// null, DrawString skips the rule that forces table-of-contents text to black, GetFont
        /// falls back to the format alone, and GetTextColor skips the Normal style and dark
        /// background rules, which need an owning paragraph.
        /// </summary>
        internal TextRange CurrentTextRange;
        /// <summary>
        /// Holds one single-entry dictionary for each non-bookmark hyperlink drawn, mapping the
        /// link target to its bounds. RegisterHyperlinkArea appends to it and this class never
        /// removes entries, so the list grows with every draw of a link.
        /// </summary>
        private List<Dictionary<string, RectangleF>> m_linkAreas = new List<Dictionary<string, RectangleF>>();
        /// <summary>
        /// Static, so every renderer in the process shares it. It maps a list's CustomStyleName to
        /// a level-to-counter map, and each counter holds the next number c_QN3 will hand out at
        /// that level.
        /// </summary>
        internal static Dictionary<string, Dictionary<int, int>> SharedListCounters;
        /// <summary>
        /// Creates the shared map on first use. Every instance then returns the same object.
        /// </summary>
        internal Dictionary<string, Dictionary<int, int>> ListCounters
        {
            get
            {
                if (SharedListCounters == null)
                    SharedListCounters = new Dictionary<string, Dictionary<int, int>>();
                return SharedListCounters;
            }
        }
        /// <summary>
        /// Bounds of the paragraph widget last passed to c_LJ2. MeasureTextRange passes it to
        /// GetFont, and table-of-contents bookmark links record it instead of the bounds of the
        /// link text.
        /// </summary>
        internal RectangleF ParagraphBounds = new RectangleF();
        /// <summary>
        /// True only while c_TE4 draws a list number or bullet. It makes DrawString build its font
        /// with GetFont(format) and turns on the list-level underline rule there. DrawString clears
        /// it on exit.
        /// </summary>
        bool m_drawingListPrefix;
        /// <summary>
        /// GetTextColor switches text to opaque white when the resolved cell or paragraph
        /// background equals one of these colours. List.Contains uses Color equality, which also
        /// compares whether a colour is a named one, so a background created from a named colour
        /// does not match these ARGB-built entries.
        /// </summary>
        List<System.Drawing.Color> m_darkBackColors = new List<System.Drawing.Color>(new System.Drawing.Color[] { Color.FromArgb(255,38,38,38),Color.FromArgb(255,13,13,13),Color.FromArgb(255,29,27,17),
            Color.FromArgb(255,23,54,93),Color.FromArgb(255,15,36,62),Color.FromArgb(255,36,64,97),Color.FromArgb(255,99,36,35),Color.FromArgb(255,64,49,82),
            Color.FromArgb(255,192,0,0),Color.FromArgb(255,0,32,96),Color.FromArgb(255,0,0,255),Color.FromArgb(255,0,0,0)});
        
        /// <summary>
        /// Replaces the drawing surface, and later calls draw on the new one. Unlike the
        /// constructors, the setter leaves PageUnit as the new surface has it.
        /// </summary>
        internal Graphics Graphics
        {
            get { return m_graphics; }
            set
            {
                if (m_graphics != value)
                {
                    m_graphics = value;
                }
            }
        }

        /// <summary>
        /// Returns the live list itself, so callers see entries added by later draws and can change
        /// it.
        /// </summary>
        public List<Dictionary<string,RectangleF>> LinkAreas
        {
            get { return m_linkAreas; }
        }

        /// <summary>
        /// Exposes the static DocumentLayouter.PageBookmarks. DrawText updates its entries,
        /// RegisterHyperlinkArea appends to it, and all renderers share it.
        /// </summary>
        public List<Dictionary<string, PageBookmark>> c_DB4
        {
            get { return DocumentLayouter.PageBookmarks; }
        }
       
        #endregion

        #region  Constructors

        /// <summary>
        /// Builds a private 1 by 1 bitmap surface so the renderer can measure text without a real
        /// target. Coordinates and sizes are then in points.
        /// </summary>
        internal DocumentRenderer()
        {
            Bitmap bitmap = new Bitmap(1, 1);
            Graphics = Graphics.FromImage(bitmap);
            bitmap.SetResolution(120.0F, 120.0F);
            Graphics.PageUnit = GraphicsUnit.Point;
        }

        /// <summary>
        /// Draws onto a surface the caller supplies and sets its PageUnit, which changes the
        /// caller's Graphics object as well. A null surface raises ArgumentException, not
        /// ArgumentNullException.
        /// </summary>
        internal DocumentRenderer(Graphics graphics, GraphicsUnit unit)
        {
            if (graphics == null)
                throw new ArgumentException("Graphics");
            m_graphics = graphics;
            m_graphics.PageUnit = unit;
        }

        #endregion

        /// <summary>
        /// Draws the paragraph-level decoration for one paragraph widget whose children are its
        /// lines. The steps run in this order: record the paragraph, fill its background, pull in
        /// the last line when its first widget is kind D, realign tab runs on every line, draw
        /// borders, then draw the list prefix unless the first line starts with a Break. Text runs
        /// are not drawn here.
        /// </summary>
        internal void c_LJ2(ComponentPro.Word.Paragraph paragraph, LaidOutWidget widget)
        {
            ParagraphStyle style = paragraph.GetStyle();
            ComponentPro.Word.ListFormat listFormat = null;
            CurrentParagraph = paragraph;
            ParagraphBounds = widget.Bounds;
            // The list format picked here only chooses between the two border paths below. The
            // style's list format is used when it has a current level and IsSet(0); otherwise the
            // paragraph's own is used.
            if (style != null && style.ListFormat.CurrentListLevel != null && style.ListFormat.IsSet(0))
            {      
                listFormat = style.ListFormat;
            }
            else
            {
                listFormat = paragraph.ListFormat;
            }

            global::LaidOutWidget line = null;
            
            // The background is painted first so that borders and text drawn later cover it.
            if (!paragraph.ParagraphFormat.BackColor.IsEmpty)
            {
                c_JE4(paragraph, widget);           
            }

            // A widget whose Text is "Splitted" skips the last-line adjustment, but it still gets
            // tab alignment, borders and the list prefix.
            if (widget.Text != "Splitted")
            {
                if (widget.Children.Count > 0)
                {
                    // The children of the paragraph widget are its lines, so the last child is the
                    // paragraph's last line.
                    line = widget.Children[widget.Children.Count - 1];
                    // Only the paragraph's last line gets this treatment, and only when its first
                    // widget has alignment kind D. Every widget on that line is marked so DrawJustified
                    // does not insert stretched spaces.
                    if (line.Children.Count > 0 && line.Children[0].LineAlignment == LineAlignment.D)
                    {
                        for (int i = 0; i < line.Children.Count; i++)
                        {
                            line.Children[i].c_ME4 = true;
                        }
                        // The first widget loses its stretch, SpaceCount times WordSpacing. For example, 4
                        // gaps at 1.5 each take 6 off its width.
                        line.Children[0].Bounds = new RectangleF(line.Children[0].Bounds.X, line.Children[0].Bounds.Y, line.Children[0].Bounds.Width - Convert.ToSingle(line.Children[0].SpaceCount * line.Children[0].WordSpacing), line.Children[0].Bounds.Height);
                        // Widths shrink and positions cascade from left to right, and each widget
                        // reads the bounds the previous step has already updated. Example: a first
                        // widget at X 10, width 50, SpaceCount 4 and WordSpacing 1.5 becomes 44
                        // wide, so a following text widget moves to X 54.
                        for (int j = 1; j < line.Children.Count; j++)
                        {
                            global::LaidOutWidget previous = line.Children[j - 1];
                            global::LaidOutWidget current = line.Children[j];
                            // The stretch is removed only when ExtraWidth is non-zero. A widget with no
                            // extra space keeps its width.
                            float justifiedWidth = current.Bounds.Width - (current.ExtraWidth != 0 ? Convert.ToSingle(current.SpaceCount * current.WordSpacing) : 0);
                            // Pictures keep their width and X. The widget after a picture then
                            // starts at the picture's unchanged right edge.
                            if (current.Widget as ComponentPro.Word.Picture == null)
                            {
                                justifiedWidth = current.Bounds.Width - (current.ExtraWidth != 0 ? Convert.ToSingle(current.SpaceCount * current.WordSpacing) : 0);
                                // Each later widget is moved to sit right after the previous one,
                                // so shrinking the first does not leave gaps. Widgets in
                                // right-aligned or centered runs keep their own X, because AlignTabRuns
                                // positions them.
                                if (current.TabAlignment != TabStopAlignment.C && current.TabAlignment != TabStopAlignment.B)
                                    current.Bounds = new RectangleF(previous.Bounds.X + previous.Bounds.Width, current.Bounds.Y, justifiedWidth, current.Bounds.Height);
                            }
                        }
                    }
                }
            }

            // Runs after the last-line adjustment so tab runs are placed using the final widths.
            // Every line is processed, not only the last one.
            for (int k = 0; k < widget.Children.Count; k++)
            {
                line = widget.Children[k];
                AlignTabRuns(line);
            }

            // A bordered paragraph outside any list uses its own format. Every other case,
            // including a paragraph with no border, resolves a format and still calls
            // DrawParagraphBorders, which decides each side on its own.
            if (!paragraph.ParagraphFormat.Borders.NoBorder && listFormat.ListType == ListType.NoList)
            {
                DrawParagraphBorders(paragraph, paragraph.ParagraphFormat, widget);
            }
            else
            {
                ParagraphStyle paragraphStyle = paragraph.GetStyle();
                ParagraphFormat format = paragraph.ParagraphFormat;
                // The base style's format is preferred over the style's own format. The
                // paragraph's format is used only when neither is available.
                if (paragraphStyle != null && paragraphStyle.BaseStyle != null && paragraphStyle.BaseStyle.ParagraphFormat != null)
                {
                    format = paragraphStyle.BaseStyle.ParagraphFormat;
                }
                else if (paragraphStyle != null && paragraphStyle.ParagraphFormat != null)
                {
                   format = paragraphStyle.ParagraphFormat;
                }
                
                DrawParagraphBorders(paragraph, format, widget);
            }

            // The list prefix is not drawn for a paragraph whose first line begins with a Break
            // widget.
            if (!c_SE4(widget))
                c_TE4(paragraph, widget);
        }

        /// <summary>
        /// Fills the paragraph background as a band across the page. It runs from the section's
        /// left margin across ClientWidth, at the widget's height. It climbs the owners until it
        /// reaches a Section or a TableCell. Reaching a TableCell, or running out of owners, draws
        /// nothing, which leaves paragraphs in cells to c_YN2.
        /// </summary>
        internal void c_JE4(ComponentPro.Word.Paragraph paragraph, LaidOutWidget widget)
        {
            Node owner = paragraph.Owner;
            Section section = null;
            // A paragraph owned directly by a Section skips the walk.
            if(!(owner is Section))
            {
                for (; owner != null; owner = owner.Owner)
                {
                    if (owner is Section || owner is TableCell)
                        break;
                }

            }
            if (owner is Section)
            {
                section = owner as Section;
                Graphics.FillRectangle(new SolidBrush(paragraph.ParagraphFormat.BackColor), new RectangleF(section.PageSetup.Margins.Left, widget.Bounds.Y, section.PageSetup.ClientWidth, widget.Bounds.Height));
            }
        }

        /// <summary>
        /// Reports whether the first widget of the first line wraps a Break. A null widget, no
        /// lines or an empty first line all give false.
        /// </summary>
        internal bool c_SE4(LaidOutWidget widget)
        {
            if (widget != null && widget.Children.Count > 0 && widget.Children[0].Children.Count > 0 && widget.Children[0].Children[0].Widget != null && widget.Children[0].Children[0].Widget as Break != null)
                return true;
            return false;
        }

        /// <summary>
        /// This re-positions tab-aligned runs on a line. Kind C runs are shifted left by their
        /// total width, and kind B runs by half of it. Widgets whose WidgetLayoutInfo is TabStopLayoutInfo are left in
        /// place.
        /// </summary>
        internal void AlignTabRuns(LaidOutWidget line)
        {

            // A null line is ignored.
            if (line != null)
            {
                // Running width of the current kind C run. Each member subtracts its own width
                // when it is moved, so once a run is flushed the value is back to zero. Example:
                // on a line starting at X 0, a run of widths 20 and 30 at X 100 and 120 moves the
                // first widget by 50 to X 50 and the second by 30 to X 90.
                float alignedWidth = 0;
                float centeredWidth = 0;
                int alignedStart = 0;
                // True between runs. The first kind C widget seen while it is true records where
                // the new run starts.
                bool newAlignedRun = true;

                for (int i = 0; i < line.Children.Count; i++)
                {
                    // A widget whose layout info is TabStopLayoutInfo is never part of a run, even
                    // when tagged kind C. It ends the current run like any other widget.
                    if (line.Children[i].TabAlignment == TabStopAlignment.C && !(line.Children[i].Widget.WidgetLayoutInfo is TabStopLayoutInfo))    
                    {
                        if (newAlignedRun)
                        {
                            alignedStart = i;
                            newAlignedRun = false;
                        }
                        alignedWidth = alignedWidth + line.Children[i].Bounds.Width;
                    }
                    else
                    {
                        // A widget that is not part of a run flushes the pending run. The loop
                        // walks from the start of the run up to and including this widget, moves
                        // only run members and steps past everything else. Afterwards the run
                        // start points one past the current widget.
                        while (alignedStart <= i)
                        {
                            if (line.Children[alignedStart].TabAlignment == TabStopAlignment.C && !(line.Children[alignedStart].Widget.WidgetLayoutInfo is TabStopLayoutInfo))    
                            {
                                // The first two widgets of a line have no widget two places back
                                // to compare with. They are only kept from crossing the line's
                                // left edge: a widget that would pass it is pinned at the line's
                                // X.
                                if (alignedStart < 2 && line.Children[alignedStart].Bounds.X - alignedWidth < line.Bounds.X)
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Bounds.X, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                                else
                                {
                                    if (alignedStart < 2)
                                    {
                                        line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart].Bounds.X - alignedWidth, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                        alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                    }
                                }
                                // From the third widget on, the target X is compared with the
                                // right edge of the widget two places back. If there is room, the
                                // member moves by the run width still pending. Otherwise it snaps
                                // to that widget's right edge, or to the right edge of the widget
                                // just before it when the one two places back is a tab stop.
                                // Example: a target of 40 with that widget ending at 55 places the
                                // member at 55.
                                if (alignedStart > 1 && line.Children[alignedStart - 2].Bounds.Right < line.Children[alignedStart].Bounds.X - alignedWidth && !(line.Children[alignedStart - 2].Widget.WidgetLayoutInfo is TabStopLayoutInfo))
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart].Bounds.X - alignedWidth, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                                else if (alignedStart > 1 && !(line.Children[alignedStart - 2].Widget.WidgetLayoutInfo is TabStopLayoutInfo))
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart - 2].Bounds.Right, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                                else if (alignedStart > 1 && line.Children[alignedStart - 2].Widget.WidgetLayoutInfo is TabStopLayoutInfo && line.Children[alignedStart - 2].Bounds.Right < line.Children[alignedStart].Bounds.X - alignedWidth)
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart].Bounds.X - alignedWidth, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                                else if (alignedStart > 1 && line.Children[alignedStart - 2].Widget.WidgetLayoutInfo is TabStopLayoutInfo)
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart - 1].Bounds.Right, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                            }
                            // Resetting the flag here means the next kind C widget starts a new
                            // run.
                            newAlignedRun = true;
                            alignedStart = alignedStart + 1;
                        }
                    }

                    // When the line ends inside a run, nothing else would flush it, so the same
                    // placement rules run here. If the last widget was not in a run, the branch
                    // above has already moved the run start past it and this loop does nothing.
                    if (i == line.Children.Count - 1)
                    {
                        for (; alignedStart <= i; alignedStart++)
                        {
                            if (line.Children[alignedStart].TabAlignment == TabStopAlignment.C && !(line.Children[alignedStart].Widget.WidgetLayoutInfo is TabStopLayoutInfo))
                            {
                                if (alignedStart < 2 && line.Children[alignedStart].Bounds.X - alignedWidth < line.Bounds.X)
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Bounds.X, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                                else
                                {
                                    if (alignedStart < 2)
                                    {
                                        line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart].Bounds.X - alignedWidth, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                        alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                    }
                                }
                                if (alignedStart > 1 && line.Children[alignedStart - 2].Bounds.Right < line.Children[alignedStart].Bounds.X - alignedWidth && !(line.Children[alignedStart - 2].Widget.WidgetLayoutInfo is TabStopLayoutInfo))
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart].Bounds.X - alignedWidth, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                                else if (alignedStart > 1 && !(line.Children[alignedStart - 2].Widget.WidgetLayoutInfo is TabStopLayoutInfo))
                                {
                                    line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart - 2].Bounds.Right, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                    alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                }
                                else if (alignedStart > 1 && line.Children[alignedStart - 2].Widget.WidgetLayoutInfo is TabStopLayoutInfo)
                                {
                                    // The tab-stop case is written here as an if/else, with the
                                    // same results as the two separate branches in the flush
                                    // above.
                                    if (line.Children[alignedStart - 2].Bounds.Right < line.Children[alignedStart].Bounds.X - alignedWidth)
                                    {
                                        line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart].Bounds.X - alignedWidth, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                        alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                    }
                                    else
                                    {
                                        line.Children[alignedStart].Bounds = new RectangleF(line.Children[alignedStart - 1].Bounds.Right, line.Children[alignedStart].Bounds.Y, line.Children[alignedStart].Bounds.Width, line.Children[alignedStart].Bounds.Height);
                                        alignedWidth = alignedWidth - line.Children[alignedStart].Bounds.Width;
                                    }
                                }
                            }
                            newAlignedRun = true;
                        }
                    }
                }
               

                // A second pass over the same line handles kind B runs, and it sees the bounds
                // left by the first pass. Each member moves left by half of the run width still
                // pending, with no edge or neighbour checks. Example: widths 40 and 20 move the
                // first widget by 30 and the second by 10.
                bool newCenteredRun = true;
                int centeredStart = 0;

                for (int i = 0; i < line.Children.Count; i++)
                {
                    if (line.Children[i].TabAlignment == TabStopAlignment.B && !(line.Children[i].Widget.WidgetLayoutInfo is TabStopLayoutInfo))    
                    {
                        if (newCenteredRun)
                        {
                            centeredStart = i;
                            newCenteredRun = false;
                        }
                        centeredWidth = centeredWidth + line.Children[i].Bounds.Width;
                    }
                    else
                    {
                        while (centeredStart <= i)
                        {
                            if (line.Children[centeredStart].TabAlignment == TabStopAlignment.B && !(line.Children[centeredStart].Widget.WidgetLayoutInfo is TabStopLayoutInfo))    
                            {
                                line.Children[centeredStart].Bounds = new RectangleF(line.Children[centeredStart].Bounds.X - centeredWidth / 2, line.Children[centeredStart].Bounds.Y, line.Children[centeredStart].Bounds.Width, line.Children[centeredStart].Bounds.Height);
                                centeredWidth = centeredWidth - line.Children[centeredStart].Bounds.Width;
                            }
                            centeredStart = centeredStart + 1;
                        }
                        // Reset after the flush so the next kind B widget starts a new run.
                        // centeredWidth is back to zero here, because every member subtracted its
                        // own width.
                        newCenteredRun = true;
                    }

                    // Flushes a run that reaches the end of the line. It does nothing when the
                    // last widget was not part of a run.
                    if (i == line.Children.Count - 1)
                    {
                        for (; centeredStart <= i; centeredStart++)
                        {
                            if (line.Children[centeredStart].TabAlignment == TabStopAlignment.B && !(line.Children[centeredStart].Widget.WidgetLayoutInfo is TabStopLayoutInfo))
                            {
                                line.Children[centeredStart].Bounds = new RectangleF(line.Children[centeredStart].Bounds.X - centeredWidth / 2, line.Children[centeredStart].Bounds.Y, line.Children[centeredStart].Bounds.Width, line.Children[centeredStart].Bounds.Height);
                                centeredWidth = centeredWidth - line.Children[centeredStart].Bounds.Width;
                            }
                        }
                        newCenteredRun = true;
                    }
                }
            }
            
        }

        /// <summary>
        /// Draws the list number or bullet in front of a paragraph's first line. It resolves which
        /// list format applies, asks the level for the item text, takes the next number from the
        /// shared counters, and may rebuild a multi-level number from those counters. It then draws
        /// the text at the level's number position with the list-prefix flag set.
        /// </summary>
        internal void c_TE4(ComponentPro.Word.Paragraph paragraph, LaidOutWidget widget)
        {
            ParagraphStyle style = paragraph.GetStyle();
            ComponentPro.Word.ListFormat listFormat = null;
            // The paragraph's own list format wins when it has a current level. Otherwise the
            // style's format is used only when it has a current level and HasKey(0). This test
            // uses HasKey, while c_LJ2 uses IsSet.
            if (paragraph.ListFormat.CurrentListLevel == null)
            {
                if (style != null)
                {
                    if (style.ListFormat.CurrentListLevel != null)
                    {
                        if (style.ListFormat.HasKey(0))
                        {
                            listFormat = style.ListFormat;
                        }
                        else
                        {
                            listFormat = paragraph.ListFormat;
                        }
                    }
                    else
                    {
                        listFormat = paragraph.ListFormat;
                    }
                }
                else
                {
                    listFormat = paragraph.ListFormat;
                }
            }
            else
            {
                listFormat = paragraph.ListFormat;
            }
            // Stays empty when no list applies, and in that case nothing is drawn.
            string text = string.Empty;
            int number = 0;
            if (listFormat != null && listFormat.ListType != ListType.NoList)
            {
                if (listFormat.CurrentListLevel != null)
                {
                    int levelNumber;
                    ListStyle listStyle = null;
                    ComponentPro.Word.ListStyleCollection listStyles = paragraph.Document.ListStyles;
                    // The level number and list style come from the paragraph style only when the
                    // paragraph has no current level of its own and the style has one, which
                    // matches the format choice above.
                    if (paragraph.ListFormat.CurrentListLevel == null && style != null && style.ListFormat.CurrentListLevel != null)
                    {
                        levelNumber = style.ListFormat.ListLevelNumber;
                        listStyle = listStyles.FindByName(style.ListFormat.CustomStyleName);
                    }
                    else
                    {
                        levelNumber = paragraph.ListFormat.ListLevelNumber;
                        listStyle = listStyles.FindByName(paragraph.ListFormat.CustomStyleName);
                    }
                    ComponentPro.Word.ListLevel level = listStyle.GetNearLevel(levelNumber);
                    // The paragraph widget's WidgetLayoutInfo is cast to LineLayoutInfo to get
                    // ListValue, which GetListItemText turns into the default item text.
                    LineLayoutInfo listInfo = widget.Widget.WidgetLayoutInfo as LineLayoutInfo;

                    text = level.GetListItemText(listInfo.ListValue);
                    // c_QN3 advances the shared counter on every call, so each draw of a numbered
                    // paragraph's prefix uses up the next number. Drawing the same paragraph twice
                    // gives two different numbers.
                    number = c_QN3(listFormat);
                    // When NumberPrefix starts with this marker and counters exist for the list,
                    // the default text is replaced by a dotted number built from the counters of
                    // the levels above.
                    if ((listFormat.CurrentListLevel.NumberPrefix != null && listFormat.CurrentListLevel.NumberPrefix.StartsWith("\0.")))
                    {
                        int currentLevel = listFormat.CurrentListLevel.c_ZAY;
                        if (ListCounters.ContainsKey(listFormat.CustomStyleName))
                        {
                            string prefix = string.Empty;

                            Dictionary<int, int> counters = ListCounters[listFormat.CustomStyleName];
                            // The counter levels are copied and sorted so that levels[0] is the
                            // lowest level that has a counter.
                            int[] levels = new int[counters.Count];
                            counters.Keys.CopyTo(levels, 0);
                            levels = SortAscending(levels);
                            // Each level that contributes adds its counter minus one, because
                            // counters store the next value. If levels[0] is at or above the
                            // current level, the inclusive loop runs only when the two are equal,
                            // and then it also adds the current level. Otherwise the levels below
                            // the current one are added. Example: c_QN3 returned 2 for level 1,
                            // the counters are {0:3, 1:3} and c_ZAY gives 1, so the text is "2." +
                            // "2" + NumberSufix.
                            if (levels[0] >= currentLevel)
                            {
                                for (int l = levels[0]; l <= currentLevel; l++)
                                {
                                    if (counters.ContainsKey(l))
                                    {
                                        prefix = prefix + Convert.ToString(Convert.ToInt32(counters[l]) - 1) + ".";
                                    }
                                }
                            }
                            else 
                            {
                                    for (int l = levels[0]; l < currentLevel; l++)
                                    {
                                        if (counters.ContainsKey(l))
                                        {
                                            prefix = prefix + Convert.ToString(Convert.ToInt32(counters[l]) - 1) + ".";
                                        }
                                    }
                            }


                            // LeadingZero pads single digits, so 7 becomes "07" before the number
                            // is appended.
                            if (level.PatternType == ListNumberType.LeadingZero && number < 10)  
                            {
                                prefix += "0";
                            }
                            prefix += number.ToString();
                            text = prefix + listFormat.CurrentListLevel.NumberSufix;
                        }
                    }

                        // Horizontal offset from the widget's left edge. In a table cell with a
                        // non-zero first-line indent, it is minus the absolute value of the larger
                        // of NumberPosition and the indent, so NumberPosition -18 with indent 10
                        // gives -10. Otherwise NumberPosition is used as it is.
                        float offset = 0;
                            if (paragraph.ParagraphFormat.FirstLineIndent != 0.0f && paragraph.IsInCell)
                            {
                                offset = -Math.Abs(Math.Max(level.NumberPosition, paragraph.ParagraphFormat.FirstLineIndent));
                            }
                            else
                                offset = level.NumberPosition;
                            
                            float x = widget.Bounds.X + offset;
                            float y = widget.Bounds.Y;
                            ComponentPro.Word.CharacterFormat format;
                            // A bullet replaces the number text with the bullet character and
                            // draws in the list level's character format, preferring the style's
                            // current level when the style has one. Every other pattern draws with
                            // the paragraph break's character format.
                            switch (level.PatternType)
                            {
                                case ComponentPro.Word.ListNumberType.Bullet:
                                    {
                                        if (style != null && style.ListFormat.CurrentListLevel != null)
                                        {
                                            format = style.ListFormat.CurrentListLevel.CharacterFormat;
                                            text = style.ListFormat.CurrentListLevel.BulletCharacter;
                                        }
                                        else
                                        {
                                            format = level.CharacterFormat;
                                            text = level.BulletCharacter;
                                        }
                                    }
                                    break;
                                default:
                                    format = paragraph.ParagraphBreakFormat;
                                    break;
                            }
                            // Setting this flag makes DrawString pick the format-only font overload and
                            // apply the list level's underline rule. DrawString clears it again when it
                            // finishes.
                            m_drawingListPrefix = true;
                            // Nothing is drawn for empty text or for a paragraph with no text and
                            // no items. The layout box has no size limit, so the prefix is not
                            // clipped or wrapped.
                            if (text != "" && !c_EF4(paragraph))
                                DrawString(text, format, paragraph.ParagraphFormat, new RectangleF(x, y, float.MaxValue, float.MaxValue));
                            // Cleared here as well, because DrawString, which also clears it, is
                            // skipped when the text or the paragraph is empty.
                            m_drawingListPrefix = false;
                        }
                    }
        }

        /// <summary>
        /// Sorts the array in place in ascending order by comparing each slot with every later slot
        /// and swapping when they are out of order. The same array is returned, so [2, 0, 1]
        /// becomes [0, 1, 2] for the caller too. The cost grows with the square of the length.
        /// </summary>
        private int[] SortAscending(int[] values)
        {
            {
                int temp;
                for (int i = 0; i < values.Length - 1; i++)
                {
                    for (int j = i + 1; j < values.Length ; j++)
                    {
                        if (values[i] > values[j])
                        {	
		                    temp  = values[i];
		                    values[i] = values[j];
		                    values[j] = temp;
                         }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// True only for a non-null paragraph whose Text is empty and which has no items. A null
        /// paragraph gives false.
        /// </summary>
        internal bool c_EF4(ComponentPro.Word.Paragraph paragraph)
        {
            bool isEmpty = false;
            if (paragraph != null)
            {
                if (paragraph.Text == "" && paragraph.Items.Count == 0)
                {
                    isEmpty = true;
                }
            }
            return isEmpty;
        }         

        /// <summary>
        /// Returns the number for the current list item and advances the shared counter. A bullet
        /// level returns 1 and touches no counter. The first use of a list name creates its counter
        /// map. With a list style, the level's StartAt is returned and StartAt + 1 stored; without
        /// one, 1 is returned and the map stays empty.
        /// </summary>
        internal int c_QN3(ComponentPro.Word.ListFormat listFormat)
        {
            int result;
            if (listFormat.CurrentListLevel != null && listFormat.CurrentListLevel.PatternType == ComponentPro.Word.ListNumberType.Bullet)
            {
                result = 1;
                return result;
            }
            if (!ListCounters.ContainsKey(listFormat.CustomStyleName))
            {
                Dictionary<int, int> counters = new Dictionary<int, int>();
                ListCounters.Add(listFormat.CustomStyleName, counters);
                if (listFormat.CurrentListStyle != null)
                {
                    ComponentPro.Word.ListLevel level = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
                    counters.Add(listFormat.ListLevelNumber, level.StartAt + 1);
                    return level.StartAt;
                }
                else
                {
                    result = 1;
                    return result;
                }
            }
            else
            {
                Dictionary<int, int> counters = ListCounters[listFormat.CustomStyleName];
                // A level that already has a counter returns the stored value and stores value +
                // 1. Each consecutive deeper level that has a counter is then reset to 1, stopping
                // at the first missing level, so sub-lists restart at 1 rather than at their
                // StartAt. Example: {0:3, 1:5, 2:2} at level 0 returns 3 and leaves {0:4, 1:1,
                // 2:1}.
                if (counters.ContainsKey(listFormat.ListLevelNumber))
                {
                    int current = counters[listFormat.ListLevelNumber];
                    counters[listFormat.ListLevelNumber] = current + 1;
                    for (int i = listFormat.ListLevelNumber; counters.ContainsKey(i+1); i++)	
                    {
		                counters[i+1] = 1;
                    }
                    return current;
                }
                else
                {
                    // A level seen for the first time under a known list name starts at its
                    // StartAt, the same way a new list does.
                    ComponentPro.Word.ListLevel level = listFormat.CurrentListStyle.Levels[listFormat.ListLevelNumber];
                    counters.Add(listFormat.ListLevelNumber, level.StartAt + 1);
                    return level.StartAt;
                }
            }

        }


        /// <summary>
        /// Draws one text range's laid-out widget. It first records the widget's bounds and page
        /// number on any bookmark that wraps the range. It then measures the text to size the draw
        /// box and chooses between the plain and the justified drawing paths.
        /// </summary>
        internal void DrawText(ComponentPro.Word.TextRange textRange, LaidOutWidget widget, string text)
        {
            ComponentPro.Word.INode node = textRange;
            CurrentTextRange = textRange;
            // Only a range whose previous sibling is a BookmarkStart and whose next sibling is a
            // BookmarkEnd updates bookmarks, so a bookmark that wraps several nodes is not updated
            // here.
            if (node.PreviousSibling is BookmarkStart)
            {
                if (node.NextSibling is ComponentPro.Word.BookmarkEnd)
                {
                    BookmarkStart bookmarkStart = node.PreviousSibling as BookmarkStart;
                    // A text range lying directly between a bookmark start and end records its
                    // bounds and CurrentPageNumber on every matching entry, in every map.
                    for (int i = 0; i < DocumentLayouter.PageBookmarks.Count; i++)     
                    {
                        foreach (KeyValuePair<string, PageBookmark> entry in DocumentLayouter.PageBookmarks[i])
                        {
                            if (entry.Key == bookmarkStart.Name)
                            {
                                entry.Value.c_HF4 = widget.Bounds;
                                entry.Value.c_JF4 = DocumentLayouter.CurrentPageNumber;    
                            }

                        }
                    }
                }
            }

                float left;
                float top;
                float height;
                StringFormat stringFormat;
                SizeF size;
                RectangleF bounds;
                ParagraphFormat paragraphFormat;
                ComponentPro.Word.CharacterFormat characterFormat;
                bool justified;

                left = widget.Bounds.Left;
                top = widget.Bounds.Top; 
                height = widget.Bounds.Height;
                // The draw box takes its height from the widget but its width from the measured
                // text plus ExtraWidth, so it can differ from the laid-out width.
                stringFormat = CreateStringFormat(textRange.CharacterFormat);
                size = MeasureString(text, GetFont(textRange, textRange.CharacterFormat, widget.Bounds), stringFormat);
                bounds = new RectangleF(left, top, size.Width + widget.ExtraWidth, height);
                paragraphFormat = null;

                if (textRange.OwnerParagraph != null)
                {
                    paragraphFormat = textRange.OwnerParagraph.ParagraphFormat;
                }
                characterFormat = textRange.CharacterFormat;
                // Alignment kinds E and D both count as justified.
                justified = widget.LineAlignment == LineAlignment.E || widget.LineAlignment == LineAlignment.D;
                // Justified widgets are passed to DrawJustified unless they are c_ME4 lines of kind D.
                // Those, like unjustified text, take the plain path.
                if (!justified || widget.c_ME4)
                {
                    // Kind E never takes the plain path. A lone space in an empty paragraph also
                    // falls through, and if its widget is not justified nothing is drawn for it at
                    // all.
                    if (widget.LineAlignment != LineAlignment.E && !IsSpaceOfEmptyParagraph(text))
                    {
                        DrawString(text, characterFormat, paragraphFormat, bounds);
                        return;
                    }
                }
                // This is reached for kind E, for kind D widgets not marked c_ME4, and for the
                // empty-paragraph space on a justified line.
                if (justified)
                {
                    DrawJustified(text, characterFormat, paragraphFormat, bounds, widget);
                }

        }

        /// <summary>
        /// Draws a hyperlink, either as its display picture at natural size or as text, then
        /// registers its clickable area or bookmark. CurrentTextRange is cleared first so that
        /// DrawString builds the font from the format alone.
        /// </summary>
        internal void c_KR3(ComponentPro.Word.Hyperlink hyperlink, LaidOutWidget widget)
        {
            CurrentTextRange = null;
            if (hyperlink.PictureToDisplay != null)
            {
                DrawPicture(hyperlink.PictureToDisplay, widget,true);
            }
            else
            {
                string text = hyperlink.c_NKL.Text;
                ComponentPro.Word.CharacterFormat format = hyperlink.c_NKL.CharacterFormat;
                ParagraphFormat paragraphFormat = hyperlink.c_NKL.OwnerParagraph.ParagraphFormat;
                // Links that are not bookmarks, and bookmark links whose name does not start with
                // _toc in any letter case, get the link styling. Table-of-contents bookmark links
                // draw with the character format from the paragraph's c_JZX instead.
                if ((hyperlink.Type != HyperlinkType.Bookmark || (hyperlink.Type == HyperlinkType.Bookmark && !hyperlink.BookmarkName.ToLower().StartsWith("_TOC".ToLower()))))
                {
                    // The format of the text range two siblings after c_NKL replaces c_NKL's own
                    // format when that sibling is a TextRange.
                    if (hyperlink.c_NKL.NextSibling.NextSibling != null)
                    {
                        if (hyperlink.c_NKL.NextSibling.NextSibling as TextRange != null)
                            format = (hyperlink.c_NKL.NextSibling.NextSibling as TextRange).CharacterFormat;
                    }
                    // Only text whose colour equals Color.Black is recoloured blue. Other colours
                    // are kept, including a black built from ARGB values.
                    if (format.TextColor == Color.Black)
                    {
                        format.TextColor = Color.Blue;
                    }
                }
                else
                {

                    format = hyperlink.c_NKL.OwnerParagraph.c_JZX.CharacterFormat;
                }
                DrawString(text, format, paragraphFormat, widget.Bounds);
            }
            // The area is registered for picture links and text links alike, using the widget's
            // bounds.
            RegisterHyperlinkArea(hyperlink, widget.Bounds);
        }

        /// <summary>
        /// Draws a merge field's value, or its Text when the value is empty, with the field's own
        /// character format. The field becomes CurrentTextRange so its font and colour are resolved
        /// against it.
        /// </summary>
        internal void c_MR3(ComponentPro.Word.MergeField mergeField, LaidOutWidget widget)
        {
            string text = mergeField.FieldValue == string.Empty ? mergeField.Text : mergeField.FieldValue;
            ComponentPro.Word.CharacterFormat format = mergeField.CharacterFormat;
            ParagraphFormat paragraphFormat = mergeField.OwnerParagraph.ParagraphFormat;
            CurrentTextRange = mergeField;
            DrawString(text, format, paragraphFormat, widget.Bounds);
        }

        /// <summary>
        /// Draws a picture in its widget box. With useNaturalSize it draws the picture at its
        /// scaled size, clipped to the box; otherwise it stretches the image to fill the box.
        /// </summary>
        internal void DrawPicture(ComponentPro.Word.Picture picture, LaidOutWidget widget, bool useNaturalSize)
        {
            if (picture != null)
            {
                SizeF size = c_HR3(picture);
                RectangleF bounds = widget.Bounds;
                // A NaN X from layout is drawn at 0.
                if (float.IsNaN(bounds.X))
                    bounds.X = 0f;
                if (useNaturalSize)
                {

                    // ResetClip afterwards clears the whole clip region, so any clip set before
                    // this call is removed as well.
                    Graphics.SetClip(bounds);
                    Graphics.DrawImage(picture.Image, bounds.X, bounds.Y, size.Width, size.Height);
                    Graphics.ResetClip();
                }
                else
                {
                    // Raster images larger than the box are first resampled to it by ScaleImage.
                    // Metafiles and images that already fit are passed to DrawImage as they are
                    // and stretched there.
                    System.Drawing.Image scaled = picture.Image is Metafile ? null : ScaleImage(picture.Image, bounds.Width, bounds.Height);
                    Graphics.DrawImage(scaled ?? picture.Image, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
            }
        }


        /// <summary>
        /// Draws one string and its decorations in a fixed order: text background, highlight, gray
        /// emboss copy, gray engrave copy, then the text itself, so each layer paints over the one
        /// before. Every fill covers the whole given bounds.
        /// </summary>
        internal void DrawString(string text, ComponentPro.Word.CharacterFormat format, ParagraphFormat paragraphFormat, RectangleF bounds)
        {
            if (text == null)
                return;
            Font font = null;
            // In list-prefix mode the font is built from the format alone. Otherwise font
            // resolution walks the document, style and run settings through CurrentTextRange.
            if (!m_drawingListPrefix)
                font = GetFont(CurrentTextRange, format, bounds);
            else
                font = GetFont(format);
            StringFormat stringFormat = CreateStringFormat(format);
            System.Drawing.Color textColor = System.Drawing.Color.Black;
            // Text in a table-of-contents paragraph stays black; all other text goes through the
            // colour chain in GetTextColor.
            if (CurrentTextRange == null || (CurrentTextRange != null && !IsTocEntry(CurrentTextRange)))
            {
                textColor = GetTextColor(format);
            }
                        System.Drawing.Brush brush = CreateBrush(textColor);
                        // White, like Empty, counts as no background.
                        if (format.TextBackgroundColor != System.Drawing.Color.Empty && format.TextBackgroundColor != System.Drawing.Color.White)
                        {
                            System.Drawing.SolidBrush backgroundBrush = CreateBrush(format.TextBackgroundColor);
                            Graphics.FillRectangle(backgroundBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                        }
                        if (format.HighlightColor != System.Drawing.Color.Empty && format.HighlightColor != System.Drawing.Color.White)
                        {
                            System.Drawing.Color highlight = format.HighlightColor;
                            // Three highlight colours are swapped for fixed ARGB values before the
                            // fill.
                            if (highlight == System.Drawing.Color.Green)
                                highlight = System.Drawing.Color.FromArgb(255, 0, 255, 0);
                            if (highlight == System.Drawing.Color.Gold)
                                highlight = System.Drawing.Color.FromArgb(255, 128, 128, 0);
                            if (highlight.Name == "808080")
                                highlight = System.Drawing.Color.FromArgb(255, 128, 128, 128);
                            SolidBrush highlightBrush = new SolidBrush(highlight);
                            Graphics.FillRectangle(highlightBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                        }

                        if (format.Emboss)
                        {
                            SolidBrush embossBrush = new SolidBrush(System.Drawing.Color.Gray);
                            // Text with any character code above 255 is drawn at a point with no
                            // layout box, so it is neither wrapped nor clipped to the bounds.
                            // Other text is laid out inside the rectangle. Every draw call in this
                            // class makes the same split.
                            if (HasWideChars(text))
                            {
                                // The emboss copy is shifted down and right by EffectFactor. It is
                                // drawn with format.Font rather than the resolved font, and before
                                // the caps conversion below, so it keeps the original letter case.
                                Graphics.DrawString(text, format.Font, embossBrush, bounds.X + EffectFactor, bounds.Y + EffectFactor, stringFormat);
                            }
                            else
                            {
                                Graphics.DrawString(text, format.Font, embossBrush, new RectangleF(bounds.X + EffectFactor, bounds.Y + EffectFactor, bounds.Width, bounds.Height), stringFormat);
                            }
                        }
                        if (format.Engrave)
                        {
                            SolidBrush engraveBrush = new SolidBrush(System.Drawing.Color.Gray);
                            if (HasWideChars(text))
                            {
                                Graphics.DrawString(text, format.Font, engraveBrush, bounds.X - EffectFactor, bounds.Y - EffectFactor, stringFormat);
                            }
                            else
                            {
                                Graphics.DrawString(text, format.Font, engraveBrush, new RectangleF(bounds.X - EffectFactor, bounds.Y - EffectFactor, bounds.Width, bounds.Height), stringFormat);
                            }
                        }
                        // Small caps are drawn as full-size capitals, the same as all caps.
                        if (format.AllCaps || format.SmallCaps)
                        {
                            text = text.ToUpper();
                        }
                        // A lone space in an empty paragraph is drawn as an empty string, which
                        // paints nothing visible.
                        if (IsSpaceOfEmptyParagraph(text))
                        {
                            if (HasWideChars(text))
                            {
                                Graphics.DrawString("", font, brush, bounds.X, bounds.Y, stringFormat);
                            }
                            else
                            {
                                Graphics.DrawString("", font, brush, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), stringFormat);
                            }
                        }
                        else if (HasWideChars(text))
                        {
                            Graphics.DrawString(text, font, brush, bounds.X, bounds.Y, stringFormat);
                        }
                        else
                        {
                            Graphics.DrawString(text, font, brush, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), stringFormat);
                        }
            // Always cleared here, so list-prefix mode lasts for a single DrawString call.
            m_drawingListPrefix = false;
        }
        
        /// <summary>
        /// True only for the text " " while CurrentParagraph has empty Text and no items. With no
        /// current paragraph it is false.
        /// </summary>
        internal bool IsSpaceOfEmptyParagraph(string text)
        {
            bool result = false;
            if (text == " " && CurrentParagraph != null && CurrentParagraph.Text == "" && CurrentParagraph.Items.Count == 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Draws justified text word by word. It resolves the font and colour and paints the
        /// background, highlight and emboss or engrave copies for the whole string. It then
        /// recomputes the widget's spacing so the widths agree, and places each word, followed by a
        /// stretched gap unless the line is marked c_ME4. The last word is moved so it ends at the
        /// widget's right edge.
        /// </summary>
        internal void DrawJustified(string text, ComponentPro.Word.CharacterFormat format, ParagraphFormat paragraphFormat, RectangleF bounds, LaidOutWidget widget)
        {
            if (text == null)
                return;
            // Splitting on single spaces turns a run of spaces into empty words, and each of those
            // still advances by one gap.
            string[] words = text.Split(new char[] { ' ' });

                        Font font = GetFont(CurrentTextRange, format, bounds);
                        StringFormat stringFormat = CreateStringFormat(format);
                        // The colour comes from the format's TextColor directly, not from
                        // GetTextColor, so the style and dark-background fallbacks do not apply
                        // here.
                        System.Drawing.Color textColor = format.TextColor;
                        ComponentPro.Word.TableCell cell;
                        if (CurrentParagraph != null)
                        {
                            if (CurrentParagraph.IsInCell)
                            {
                                cell = CurrentParagraph.Owner as ComponentPro.Word.TableCell;
                                if (cell != null)
                                {
                                    // Inside a cell that has a back colour, a c_WUN colour or a
                                    // texture, the cell's c_WUN replaces the text colour.
                                    if (cell.CellFormat.BackColor != System.Drawing.Color.Empty || cell.CellFormat.c_WUN != System.Drawing.Color.Empty || cell.c_AWX != ComponentPro.Word.TextureStyle.TextureNone)
                                    {
                                        textColor = cell.CellFormat.c_WUN;
                                    }
                                }

                            }
                        }

                        System.Drawing.Brush brush = CreateBrush(textColor);
                        if (format.TextBackgroundColor != System.Drawing.Color.Empty && format.TextBackgroundColor != System.Drawing.Color.White)
                        {
                            System.Drawing.Brush backgroundBrush = CreateBrush(format.TextBackgroundColor);
                            Graphics.FillRectangle(backgroundBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                        }
                        if (format.HighlightColor != System.Drawing.Color.Empty && format.HighlightColor != System.Drawing.Color.White)
                        {
                            System.Drawing.Brush highlightBrush = new SolidBrush(format.HighlightColor);
                            // The highlight covers only the measured text size from the top-left
                            // of the bounds, whereas DrawString fills the whole bounds.
                            SizeF highlightSize = MeasureString(text, format.Font, stringFormat);
                            Graphics.FillRectangle(highlightBrush, bounds.X, bounds.Y, highlightSize.Width, highlightSize.Height);

                        }
                        if (format.Emboss)
                        {
                            System.Drawing.SolidBrush embossBrush = new SolidBrush(System.Drawing.Color.Gray);
                            if (HasWideChars(text))
                            {
                                Graphics.DrawString(text, format.Font, embossBrush, bounds.X + EffectFactor, bounds.Y + EffectFactor, stringFormat);
                            }
                            else
                            {
                                Graphics.DrawString(text, format.Font, embossBrush, new RectangleF(bounds.X + EffectFactor, bounds.Y + EffectFactor, bounds.Width, bounds.Height), stringFormat);
                            }
                        }
                        if (format.Engrave)
                        {
                            System.Drawing.SolidBrush engraveBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Gray);
                            if (HasWideChars(text))
                            {
                                Graphics.DrawString(text, format.Font, engraveBrush, bounds.X - EffectFactor, bounds.Y - EffectFactor, stringFormat);
                            }
                            else
                            {
                                Graphics.DrawString(text, format.Font, engraveBrush, new RectangleF(bounds.X - EffectFactor, bounds.Y - EffectFactor, bounds.Width, bounds.Height), stringFormat);
                            }

                        }
                        if (format.AllCaps || format.SmallCaps)
                        {
                            text = text.ToUpper();
                        }
                        SizeF textSize = MeasureString(text, font, stringFormat);
                        // The widget's extra space is recomputed so that its width equals the
                        // measured text plus ExtraWidth. WordSpacing becomes that extra space per gap, or 0
                        // when there are no gaps, which avoids dividing by zero.
                        if ((widget.Bounds.Width != Convert.ToSingle(textSize.Width + widget.ExtraWidth)) && text != string.Empty)
                        {
                           float difference = widget.Bounds.Width - Convert.ToSingle(textSize.Width + widget.ExtraWidth);
                            widget.ExtraWidth += difference;
                            widget.WordSpacing = widget.SpaceCount != 0 ? Convert.ToSingle(widget.ExtraWidth / widget.SpaceCount) : 0;
                        }

                        // Words are measured and drawn with a fresh typographic format that does
                        // not clip.
                        StringFormat typographic = new StringFormat(StringFormat.GenericTypographic);
                        typographic.FormatFlags |= StringFormatFlags.NoClip;
                        string compactText = text.Replace(" ", string.Empty);
                        // The natural width of one gap is the width the spaces add, divided across
                        // SpaceCount. A full width of 100 and a width of 88 without spaces, over 4
                        // gaps, give 3.
                        float fullWidth = MeasureString(text, font, stringFormat).Width;
                        float compactWidth = MeasureString(compactText, font, stringFormat).Width;
                        float spaceWidth = (fullWidth - compactWidth) / widget.SpaceCount;

                        for (int i = 0; i < words.Length; i++)
                        {
                            float wordWidth = MeasureString(words[i], font, typographic).Width;
                            // The last word's X is moved so its right edge lands on the widget's
                            // right edge, whichever side of it the word was on. A 20-wide word at
                            // X 95 in a widget ending at 120 moves to X 100.
                            if (i == words.Length -1  )
                            {
                                if (bounds.X + wordWidth > widget.Bounds.Right)
                                {
                                    float overflow = (bounds.X + wordWidth) - widget.Bounds.Right;
                                    bounds.X -= overflow;
                                }
                                else if (bounds.X + wordWidth < widget.Bounds.Right)
                                {
                                    float remaining = widget.Bounds.Right - (bounds.X + wordWidth);
                                    bounds.X += remaining;
                                }
                            }
                            if (HasWideChars(words[i]))
                            {
                                Graphics.DrawString(words[i], font, brush, bounds.Location, typographic);
                            }
                            else
                            {
                                Graphics.DrawString(words[i], font, brush, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), typographic);
                            }
                            // On lines marked c_ME4, the words advance by the natural space width
                            // only, without the stretch WordSpacing or a drawn space.
                            if (!widget.c_ME4)
                            {
                                // Example: word width 30, WordSpacing 5, gap width 3 and X 10. X
                                // becomes 10 + 30 - 0.4600067 + 5 = 44.54, a space is drawn there
                                // in a box 3 wide, and X ends at 47.54.
                                bounds.X = bounds.X + wordWidth - 0.4600067f + widget.WordSpacing;
                                RectangleF spaceBounds = new RectangleF(bounds.X, bounds.Y, spaceWidth, bounds.Height);
                                Graphics.DrawString(" ", font, brush, spaceBounds);
                                bounds.X += spaceWidth;
                            }
                            else
                            {
                                bounds.X = bounds.X + wordWidth - 0.4600067f + spaceWidth;
                            }
                        }
        }
        
        /// <summary>
        /// Draws a paragraph's borders. It leaves out the top border when the previous paragraph
        /// has a top border, and the bottom border when the next paragraph has a bottom border, so
        /// stacked bordered paragraphs share one line. Borders come from the paragraph's style
        /// chain when that style has any; otherwise they come from the paragraph's own format,
        /// gated by IsSet checks on the given format.
        /// </summary>
        private void DrawParagraphBorders(ComponentPro.Word.Paragraph paragraph, ParagraphFormat format, LaidOutWidget widget)
        {
            RectangleF bounds = widget.Bounds;
            Section section = null;
            bool nextHasBorder = false, previousHasBorder = false;
            // For the next paragraph, its style chain is walked up through base styles while the
            // style has no border. A style found with borders, whose format's c_NLW is not a
            // Paragraph, sets nextHasBorder when its bottom border is not None.
            if (paragraph.NextSibling != null && paragraph.NextSibling as ComponentPro.Word.Paragraph != null)
            {
                ParagraphFormat nextFormat = (paragraph.NextSibling as ComponentPro.Word.Paragraph).ParagraphFormat;
                BorderCollection nextBorders = nextFormat.Borders;
                ParagraphStyle nextStyle = null;
                if ((paragraph.NextSibling as ComponentPro.Word.Paragraph).StyleName != null && (paragraph.NextSibling as ComponentPro.Word.Paragraph).StyleName.Length > 0)
                    nextStyle = paragraph.Document.Styles.FindByName((paragraph.NextSibling as ComponentPro.Word.Paragraph).StyleName, ComponentPro.Word.StyleType.ParagraphStyle) as ComponentPro.Word.ParagraphStyle;
                while (nextStyle != null && nextStyle.BaseStyle != null && nextStyle.ParagraphFormat.Borders.NoBorder)
                {
                    nextStyle = nextStyle.BaseStyle;
                }
                if (nextStyle != null && nextStyle.ParagraphFormat != null && !(nextStyle.ParagraphFormat.c_NLW is ComponentPro.Word.Paragraph) && !nextStyle.ParagraphFormat.Borders.NoBorder)
                {
                    nextBorders = nextStyle.ParagraphFormat.Borders;
                    if (!nextBorders.NoBorder)
                    {
                        if (nextBorders.Bottom.BorderType != ComponentPro.Word.BorderStyle.None)
                        {
                            nextHasBorder = true;
                        }
                    }
                }
                else
                    nextBorders = nextFormat.Borders;
                // The next paragraph's own format can also set the flag, when it passes either of
                // the IsSet checks here and its resolved bottom border is not None.
                if (nextFormat.IsSet(60) || nextFormat.IsSet(64))
                {
                    if (nextBorders.Bottom.BorderType != ComponentPro.Word.BorderStyle.None && !nextHasBorder)
                    {
                        nextHasBorder = true;
                    }
                }
            }

            // Mirrors the next-paragraph check, using the previous paragraph's top border.
            if (paragraph.PreviousSibling != null && paragraph.PreviousSibling as ComponentPro.Word.Paragraph != null)
            {
                ParagraphFormat previousFormat = (paragraph.PreviousSibling as ComponentPro.Word.Paragraph).ParagraphFormat;
                BorderCollection previousBorders = previousFormat.Borders;
                ParagraphStyle previousStyle = null;
                if ((paragraph.PreviousSibling as ComponentPro.Word.Paragraph).StyleName != null && (paragraph.PreviousSibling as ComponentPro.Word.Paragraph).StyleName.Length > 0)
                    previousStyle = paragraph.Document.Styles.FindByName((paragraph.PreviousSibling as ComponentPro.Word.Paragraph).StyleName, ComponentPro.Word.StyleType.ParagraphStyle) as ComponentPro.Word.ParagraphStyle;
                while (previousStyle != null && previousStyle.BaseStyle != null && previousStyle.ParagraphFormat.Borders.NoBorder)
                {
                    previousStyle = previousStyle.BaseStyle;
                }
                if (previousStyle != null && previousStyle.ParagraphFormat != null && !(previousStyle.ParagraphFormat.c_NLW is ComponentPro.Word.Paragraph) && !previousStyle.ParagraphFormat.Borders.NoBorder)
                {
                    previousBorders = previousStyle.ParagraphFormat.Borders;
                    if (!previousBorders.NoBorder)
                    {
                        if (previousBorders.Top.BorderType != ComponentPro.Word.BorderStyle.None)
                        {
                            previousHasBorder = true;
                        }
                    }
                }
                else
                    previousBorders = previousFormat.Borders;
                if (previousFormat.IsSet(59) || previousFormat.IsSet(63))
                {
                    if (previousBorders.Top.BorderType != ComponentPro.Word.BorderStyle.None && !previousHasBorder)
                    {
                        previousHasBorder = true;
                    }
                }
            }

            // The nearest Section owner, found through any number of containers, supplies the
            // page's right edge.
            for (Node owner = paragraph.Owner; owner != null; owner = owner.Owner)
            {
                if (owner is Section)
                {
                    section = owner as Section;
                    break;
                }
            }

            float rightEdge = bounds.Right;

            if (section != null)
            {
                // The width is clipped so the border ends at the right margin. A page width of 612
                // and a right margin of 72 give an edge of 540, so a box at X 100 that is 500 wide
                // becomes 440 wide.
                rightEdge = section.PageSetup.PageSize.Width - section.PageSetup.Margins.Right;
            }
            if (bounds.X + bounds.Width >= rightEdge)
            {
                bounds.Width = (rightEdge - bounds.X);
            }
     
            BorderCollection borders = format.Borders;
            float afterSpacing = 0.0f, beforeSpacing = 0.0f;
            ParagraphStyle style = null;
            // The paragraph's own style is walked up to the first base style that has borders, the
            // same way as for the neighbours.
            if (paragraph.StyleName != null && paragraph.StyleName.Length > 0)
            {
                style = paragraph.Document.Styles.FindByName(paragraph.StyleName, ComponentPro.Word.StyleType.ParagraphStyle) as ComponentPro.Word.ParagraphStyle;
                while (style != null && style.BaseStyle != null && style.ParagraphFormat.Borders.NoBorder)
                {
                    style = style.BaseStyle;
                }
            }
            if (style != null && style.ParagraphFormat != null && !(style.ParagraphFormat.c_NLW is ComponentPro.Word.Paragraph) && !style.ParagraphFormat.Borders.NoBorder)
            {
                afterSpacing = style.ParagraphFormat.AfterSpacing;
                beforeSpacing = style.ParagraphFormat.BeforeSpacing;
                borders = style.ParagraphFormat.Borders;
                if (!borders.NoBorder)
                {
                    // The spacing values are halved and kept non-negative. The halved
                    // after-spacing raises the bottom line, so AfterSpacing 12 puts the bottom
                    // border 6 above the bottom of the box.
                    beforeSpacing = (beforeSpacing / 2f) > 0.0f ? (beforeSpacing / 2f) : 0.0f;
                    afterSpacing = (afterSpacing / 2f) > 0.0f ? (afterSpacing / 2f) : 0.0f;
                    if (borders.Left.BorderType != ComponentPro.Word.BorderStyle.None)
                    {
                        DrawBorderLine(borders.Left, new System.Drawing.PointF(bounds.Left, bounds.Top), new PointF(bounds.Left, bounds.Bottom));
                    }
                    if (borders.Top.BorderType != BorderStyle.None && !previousHasBorder)
                    {
                        DrawBorderLine(borders.Top, new System.Drawing.PointF(bounds.Left, bounds.Top), new System.Drawing.PointF(bounds.Right, bounds.Top));
                    }

                    if (borders.Right.BorderType != ComponentPro.Word.BorderStyle.None)
                    {
                        DrawBorderLine(borders.Right, new System.Drawing.PointF(bounds.Right, bounds.Top), new System.Drawing.PointF(bounds.Right, bounds.Bottom));
                    }
                    if (borders.Bottom.BorderType != ComponentPro.Word.BorderStyle.None && !nextHasBorder)
                    {
                        DrawBorderLine(borders.Bottom, new System.Drawing.PointF(bounds.Left, bounds.Bottom - afterSpacing), new System.Drawing.PointF(bounds.Right, bounds.Bottom - afterSpacing));
                    }
                }
            }
            else
            {
                // Without style borders, the paragraph's own Borders are drawn, but each side is
                // gated by two IsSet keys on the format argument. That argument may be a style's
                // format chosen by c_LJ2.
                borders = paragraph.ParagraphFormat.Borders;
                if (format.IsSet(57) || format.IsSet(61))
                {
                    if (borders.Left.BorderType != ComponentPro.Word.BorderStyle.None)
                    {
                        DrawBorderLine(borders.Left, new System.Drawing.PointF(bounds.Left, bounds.Top), new System.Drawing.PointF(bounds.Left, bounds.Bottom));
                    }
                }
                if (format.IsSet(59) || format.IsSet(63))
                {
                    if (borders.Top.BorderType != ComponentPro.Word.BorderStyle.None && !previousHasBorder)
                    {
                        DrawBorderLine(borders.Top, new System.Drawing.PointF(bounds.Left, bounds.Top), new System.Drawing.PointF(bounds.Right, bounds.Top));
                    }

                }
                if (format.IsSet(58) || format.IsSet(62))
                {
                    if (borders.Right.BorderType != ComponentPro.Word.BorderStyle.None)
                    {
                        DrawBorderLine(borders.Right, new System.Drawing.PointF(bounds.Right, bounds.Top), new System.Drawing.PointF(bounds.Right, bounds.Bottom));
                    }

                }
                if (format.IsSet(60) || format.IsSet(64))
                {
                    if (borders.Bottom.BorderType != ComponentPro.Word.BorderStyle.None && !nextHasBorder)
                    {
                        DrawBorderLine(borders.Bottom, new System.Drawing.PointF(bounds.Left, bounds.Bottom), new System.Drawing.PointF(bounds.Right, bounds.Bottom));
                    }
                }
            }
        }
        /// <summary>
        /// Draws all four sides of the widget's bounds. DrawBorderLine decides for each side
        /// whether anything appears.
        /// </summary>
        private void DrawBorders(BorderCollection borders, LaidOutWidget widget)
        {
            RectangleF bounds = widget.Bounds;
            DrawBorderLine(borders.Left, new System.Drawing.PointF(bounds.Left, bounds.Top), new System.Drawing.PointF(bounds.Left, bounds.Bottom));
            DrawBorderLine(borders.Top, new System.Drawing.PointF(bounds.Left, bounds.Top), new System.Drawing.PointF(bounds.Right, bounds.Top));
            DrawBorderLine(borders.Right, new System.Drawing.PointF(bounds.Right, bounds.Top), new PointF(bounds.Right, bounds.Bottom));
            DrawBorderLine(borders.Bottom, new System.Drawing.PointF(bounds.Left, bounds.Bottom), new PointF(bounds.Right, bounds.Bottom));
        }

        private void DrawBorderLine(ComponentPro.Word.Border border, System.Drawing.PointF start, PointF end)
        {
            if (border.BorderType != ComponentPro.Word.BorderStyle.Cleared)
            {
                // Cleared is never drawn. None is still drawn with a pen of that border's width
                // unless HasExplicitNone is set.
                if (border.BorderType == BorderStyle.None && border.HasExplicitNone == false || border.BorderType != BorderStyle.None)
                {
                    // The pen's colour, width, dash pattern and caps come from CreateBorderPen.
                    System.Drawing.Pen pen = CreateBorderPen(border);
                    Graphics.DrawLine(pen, start, end);
                }
            }
        }
        /// <summary>
        /// Outlines the bounds with a default-width pen in the given colour. Rectangle.Ceiling
        /// rounds X, Y, width and height up, so (1.2, 2.5, 3.1, 4.0) is drawn as (2, 3, 4, 4).
        /// </summary>
        internal void c_MG4(System.Drawing.Color color, RectangleF bounds)
        {
            using (System.Drawing.Pen pen = new System.Drawing.Pen(color))
            {
                Graphics.DrawRectangle(pen, Rectangle.Ceiling(bounds));
            }
        }
        /// <summary>
        /// A RowFormat that holds copies of a row's interior Horizontal and Vertical borders,
        /// exposed as HorizontalBorder and VerticalBorder. DrawCellBorders and the override checks
        /// fall back to it for cell edges that are not on the table's outer edge.
        /// </summary>
        internal class InnerBorderFormat : ComponentPro.Word.RowFormat
        {
            public ComponentPro.Word.Border VerticalBorder
            {
                get
                {
                    return Borders.Vertical;
                }
            }


            public ComponentPro.Word.Border HorizontalBorder
            {
                get
                {
                    return Borders.Horizontal;
                }
            }


            public InnerBorderFormat(RowFormat rowFormat)
            {
                // Six properties are copied from each source border; everything else keeps the
                // defaults of the new RowFormat.
                CopyBorder(this.Borders.Horizontal, rowFormat.Borders.Horizontal);
                CopyBorder(this.Borders.Vertical, rowFormat.Borders.Vertical);

            }

            private void CopyBorder(ComponentPro.Word.Border target, ComponentPro.Word.Border source)
            {
                target.BorderType = source.BorderType;  
                target.Color = source.Color;
                target.LineWidth = source.LineWidth;
                target.Shadow = source.Shadow;
                target.Space = source.Space;
                target.HasExplicitNone = source.HasExplicitNone;
            }
        }

        /// <summary>
        /// Draws the table's own border collection around its widget when CellSpacing is above -1.
        /// Cell edges are drawn separately by c_YN2.
        /// </summary>
        internal virtual void c_KL2(Table table, LaidOutWidget widget)
        {

            if (table.TableFormat.CellSpacing > -1f)
                DrawBorders(table.TableFormat.Borders, widget);

        }

        /// <summary>
        /// Rows draw nothing here. The method is virtual so a subclass can add row drawing.
        /// </summary>
        internal virtual void c_QP2(TableRow row, LaidOutWidget widget)
        {
        }


        /// <summary>
        /// Draws one table cell's background and borders in this order: texture or solid back
        /// colour, an edge strip where an outer border is Cleared, the cell borders, then the back
        /// colours of paragraphs in the cell on top of the borders. Last, if the owning table is a
        /// text box with a fill picture, that picture is stretched over the cell.
        /// </summary>
        internal virtual void c_YN2(TableCell cell, LaidOutWidget widget)
        {
            if (cell == null)       
            {
                throw new ArgumentNullException("cell");
            }

            if (widget == null)       
            {
                throw new ArgumentNullException("ltWidget");
            }
            // A texture takes priority over the solid back colour; c_LG4 uses that colour only as
            // a hatch colour.
            if (cell.c_AWX != TextureStyle.TextureNone)
            {
                c_LG4(cell, widget);
            }
           else 
           if (!cell.CellFormat.BackColor.IsEmpty)
            {

                Graphics.FillRectangle(new SolidBrush(cell.CellFormat.BackColor), widget.Bounds);
                // Half of the thicker of the top and bottom border widths, so top 1.5 and bottom
                // 0.5 give 0.75. It is the width of the extra strip painted outside the first or
                // last cell when that cell's outer vertical border is Cleared.
                float halfBorderWidth = Math.Max(cell.CellFormat.Borders.Top.LineWidth / 2f, cell.CellFormat.Borders.Bottom.LineWidth / 2f);
                int cellIndex = cell.GetCellIndex();
                if (cellIndex == 0)
                {
                    if (cell.CellFormat.Borders.Left.BorderType == BorderStyle.Cleared)
                    {
                        Graphics.FillRectangle(new SolidBrush(cell.CellFormat.BackColor), new RectangleF(widget.Bounds.X - halfBorderWidth, widget.Bounds.Y, halfBorderWidth, widget.Bounds.Height));
                    }
                }
                if (cellIndex == (cell.OwnerRow.Cells.Count - 1))
                {
                    if (cell.CellFormat.Borders.Right.BorderType == BorderStyle.Cleared)
                    {
                        Graphics.FillRectangle(new SolidBrush(cell.CellFormat.BackColor), new RectangleF(widget.Bounds.Right, widget.Bounds.Y, halfBorderWidth, widget.Bounds.Height));
                    }
                }
            }
            DrawCellBorders(cell, widget);
            if (widget.Children.Count > 0)
            {
                for (var i = 0; i < widget.Children[0].Children.Count; i++)
                {
                    // Paragraphs are looked for among the children of the cell widget's first
                    // child. Each one that has a back colour gets a band at its own height,
                    // starting half a unit inside the cell's left edge and as wide as the cell.
                    ComponentPro.Word.Paragraph paragraph = widget.Children[0].Children[i].Widget as ComponentPro.Word.Paragraph;
                    if (paragraph != null)
                    {
                        if (!paragraph.ParagraphFormat.BackColor.IsEmpty)
                            Graphics.FillRectangle(new SolidBrush(paragraph.ParagraphFormat.BackColor), new RectangleF((widget.Bounds.X + 0.5f), widget.Children[0].Children[i].Bounds.Y, widget.Bounds.Width, widget.Children[0].Children[i].Bounds.Height));
                    }
                }
            }

            // Drawn after everything else in this method, so the text-box fill picture covers the
            // background and borders painted above.
            if (c_NG4(cell))
                Graphics.DrawImage((Image)((cell.Owner.Owner) as ComponentPro.Word.Table).SourceTextBoxFormat.FillEfects.c_XYA, widget.Bounds);
        }

        /// <summary>
        /// True when the cell's owner's owner is a text-box table whose SourceTextBoxFormat has a
        /// fill picture. Any missing link in that chain gives false.
        /// </summary>
        internal bool c_NG4(TableCell cell)
        {
            if ((cell.Owner != null && cell.Owner.Owner != null && (cell.Owner.Owner as ComponentPro.Word.Table) != null && (cell.Owner.Owner as ComponentPro.Word.Table).IsTextBoxTable && (cell.Owner.Owner as ComponentPro.Word.Table).SourceTextBoxFormat != null && (cell.Owner.Owner as ComponentPro.Word.Table).SourceTextBoxFormat.FillEfects.Picture != null))
                return true;
            return false;
        }

        /// <summary>
        /// Fills a textured cell. Percent textures become a gray fill, the solid texture becomes
        /// black, and pattern textures become a hatch that uses the cell's back colour, or white
        /// when the cell has none.
        /// </summary>
        internal void c_LG4(TableCell cell, LaidOutWidget widget)
        {
            Color backColor = new Color();
            if (!cell.CellFormat.BackColor.IsEmpty)
                backColor = cell.CellFormat.BackColor;
            else
                backColor = Color.White;
            // The percentage is read from the enum member's name: Texture and Percent are removed,
            // and Pt becomes a decimal point. A name holding 25 gives gray 255 - 50 = 205, and one
            // holding 12Pt5 gives 12.5 and gray 230.
            if (cell.c_AWX.ToString().Contains("Percent"))
            {
                string percentText = cell.c_AWX.ToString().Replace("Texture", "").Replace("Percent", "").Replace("Pt", ".");
                float percent = float.Parse(percentText, CultureInfo.InvariantCulture);
                int shade = (int)(255 - (2 * percent));
                Graphics.FillRectangle(new SolidBrush(Color.FromArgb(shade, shade, shade)), widget.Bounds);
            }
            if (cell.c_AWX == TextureStyle.TextureSolid)
            {
                Graphics.FillRectangle(new SolidBrush(Color.FromArgb(0, 0, 0)), widget.Bounds);
            }
            // Cases built with only one colour use the HatchBrush constructor whose background
            // defaults to black, so those hatches draw backColor lines on black. The other cases
            // draw black lines on backColor.
            switch (cell.c_AWX)
            {
                case TextureStyle.TextureCross:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.Cross, Color.Black, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDarkDiagonalCross:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross, Color.Black, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDarkDiagonalDown:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DarkDownwardDiagonal, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDarkDiagonalUp:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DarkUpwardDiagonal, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDarkHorizontal:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.Horizontal, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDarkVertical:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DarkVertical, Color.Black, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDiagonalCross:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross, Color.Black, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDiagonalDown:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureDiagonalUp:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.LightUpwardDiagonal, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureHorizontal:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.LightHorizontal, backColor), widget.Bounds);
                        break;
                    }
                case TextureStyle.TextureVertical:
                    {
                        Graphics.FillRectangle(new HatchBrush(System.Drawing.Drawing2D.HatchStyle.LightVertical, Color.Black, backColor), widget.Bounds);
                        break;
                    }

            }
        }
        /// <summary>
        /// Draws the four edges of a cell. For each edge it chooses between the cell's own border,
        /// the row's outer border and the interior border. When cell spacing is collapsed, it skips
        /// any edge that a neighbour will draw thicker. Horizontally merged continuation cells to
        /// the right and vertically merged continuation rows below are passed over to find the real
        /// neighbours.
        /// </summary>
        internal virtual void DrawCellBorders(TableCell cell, LaidOutWidget widget)
        {
            RectangleF bounds = widget.Bounds;
            BorderCollection cellBorders = cell.CellFormat.Borders;       
            RowFormat rowFormat = cell.OwnerRow.RowFormat;    
            BorderCollection rowBorders = rowFormat.Borders;    
            InnerBorderFormat innerBorders = new InnerBorderFormat(rowFormat);  
            ComponentPro.Word.Border mergedBottom = null;
            bool isVerticallyMerged = false;
            int cellIndex = cell.GetCellIndex();
            int rowIndex = cell.OwnerRow.GetRowIndex();    
            int lastCellIndex = cell.OwnerRow.Cells.Count - 1;  
            int lastRowIndex = cell.OwnerRow.c_APW.Rows.Count - 1;
            int nextCellIndex = cellIndex;   
            int nextRowIndex = rowIndex;   
            int c = 0;  
            // Finds the next cell to the right that does not continue a horizontal merge. If every
            // remaining cell continues one, nextCellIndex stays at this cell. With cells [normal,
            // continue, normal], cell 0 gets 2.
            for (c = cellIndex + 1; c < lastCellIndex + 1; c++)
            {
                if (cell.OwnerRow.Cells[c].CellFormat.HorizontalMerge != ComponentPro.Word.CellMerge.Continue)
                {
                    nextCellIndex = c;                                  
                    break;
                }
            }
            int r = 0;
            // Walks down the same column. Each continuation row records a merged bottom border,
            // and the first non-continuation row, or a row too short for this column, ends the
            // walk. A continuation cell on the last row with a None bottom uses the row's bottom
            // border instead.
            for (r = rowIndex + 1; r < lastRowIndex + 1; r++)
            {
                if (cellIndex < cell.OwnerRow.c_APW.Rows[r].Cells.Count)
                {
                    if (cell.OwnerRow.c_APW.Rows[r].Cells[cellIndex].CellFormat.VerticalMerge != ComponentPro.Word.CellMerge.Continue)
                    {
                        nextRowIndex = r;                                  
                        break;
                    }
                    else
                    {
                        if (cell.OwnerRow.c_APW.Rows[r].Cells[cellIndex].CellFormat.Borders.Bottom.BorderType == BorderStyle.None && r == lastRowIndex)
                        {
                            mergedBottom = rowBorders.Bottom;
                        }
                        else
                        {
                            mergedBottom = cell.OwnerRow.c_APW.Rows[r].Cells[cellIndex].CellFormat.Borders.Bottom;    
                        }
                        isVerticallyMerged = true;
                    }
                }
                else
                {
                    nextRowIndex = r;                                      
                    break;
                }
            }
            ComponentPro.Word.Border nextLeft = cell.OwnerRow.Cells[nextCellIndex].CellFormat.Borders.Left;      
            // Overrides only apply when CellSpacing is negative. With any other spacing every cell
            // draws all of its own edges.
            bool collapsed = rowFormat.CellSpacing < 0;
            TableLayoutInfoBase layoutInfo = widget.Widget.WidgetLayoutInfo as TableLayoutInfoBase;
            bool skipLeft = IsLeftBorderOverridden(cell, innerBorders, cellIndex);       
            bool skipRight = IsRightBorderOverridden(cell, innerBorders, cellIndex, lastCellIndex, nextCellIndex);
            bool skipTop = IsTopBorderOverridden(cell, innerBorders, cellIndex, rowIndex);
            bool skipBottom = IsBottomBorderOverridden(cell, innerBorders, cellIndex, rowIndex, lastRowIndex, nextRowIndex);
            skipLeft &= collapsed;
            // The right edge is still drawn when the next cell's left border is Cleared, because
            // that cell will not draw the shared edge.
            skipRight &= collapsed && !(nextLeft.BorderType == BorderStyle.Cleared);
            skipTop &= collapsed;
            skipBottom &= collapsed;
            // For a vertically merged cell with no bottom border of its own, the edge stays
            // skipped only if the merged bottom is also None, so a real merged bottom border gets
            // drawn.
            if (skipBottom)
            {
                if (isVerticallyMerged)
                {
                    if (cellBorders.Bottom.BorderType == ComponentPro.Word.BorderStyle.None)
                    {
                        if (mergedBottom.BorderType == ComponentPro.Word.BorderStyle.None)
                            skipBottom &= true;
                        else
                            skipBottom &= false;
                    }
                }
             }
            if (!skipLeft)
            {
                // Fallback chain: the cell's own left border unless it is None, then the row's
                // left border for the first cell, then the interior vertical border. The other
                // edges follow the same pattern with their own first-or-last tests.
                ComponentPro.Word.Border leftBorder = cellBorders.Left.BorderType != ComponentPro.Word.BorderStyle.None ? cellBorders.Left : cellIndex == 0 ? rowBorders.Left : innerBorders.VerticalBorder;    
                System.Drawing.PointF pointOne = new System.Drawing.PointF(bounds.Left, bounds.Top);
                System.Drawing.PointF pointTwo = new System.Drawing.PointF(bounds.Left, bounds.Bottom);
                DrawBorderLine(leftBorder, pointOne, pointTwo);
            }
            if (!skipTop)
            {
                ComponentPro.Word.Border topBorder = cellBorders.Top.BorderType != ComponentPro.Word.BorderStyle.None ? cellBorders.Top : rowIndex == 0 ? rowBorders.Top : innerBorders.HorizontalBorder;     
                System.Drawing.PointF start = new System.Drawing.PointF(bounds.Left, bounds.Top);
                System.Drawing.PointF end = new PointF(bounds.Right, bounds.Top);
                DrawBorderLine(topBorder, start, end);
            }
            if (!skipRight)
            {
                ComponentPro.Word.Border rightBorder = cellBorders.Right.BorderType != ComponentPro.Word.BorderStyle.None ? cellBorders.Right : cellIndex == lastCellIndex ? rowBorders.Right : innerBorders.VerticalBorder;    
                System.Drawing.PointF start = new System.Drawing.PointF(bounds.Right, bounds.Top);
                System.Drawing.PointF end = new PointF(bounds.Right, bounds.Bottom);
                DrawBorderLine(rightBorder, start, end);
            }

            // DrawsBottomBorder on the layout info forces the bottom edge to be drawn even when suppression
            // applies.
            if (!skipBottom || layoutInfo.DrawsBottomBorder)
            {
                // The bottom edge has one more step: a vertically merged cell that is not on the
                // last row uses the border collected from its continuation rows.
                ComponentPro.Word.Border bottomBorder = cellBorders.Bottom.BorderType != ComponentPro.Word.BorderStyle.None ? cellBorders.Bottom : rowIndex == lastRowIndex ? rowBorders.Bottom : isVerticallyMerged ? mergedBottom : innerBorders.HorizontalBorder;
                System.Drawing.PointF start = new System.Drawing.PointF(bounds.Left, bounds.Bottom);
                System.Drawing.PointF end = new PointF(bounds.Right, bounds.Bottom);
                DrawBorderLine(bottomBorder, start, end);
            }
        }

        /// <summary>
        /// True when the left neighbour's right border is strictly thicker than this cell's left
        /// border, with a None border on either side replaced by the interior vertical border's
        /// width. The first cell is never overridden. Widths of 1.0 here and 1.5 there skip this
        /// edge, while equal widths keep it.
        /// </summary>
        private bool IsLeftBorderOverridden(TableCell cell, DocumentRenderer.InnerBorderFormat innerBorders, int cellIndex)
        {
            bool result = false;
            BorderCollection borders = cell.CellFormat.Borders;      
            if (cellIndex > 0)
            {
                if (borders.Left.BorderType != ComponentPro.Word.BorderStyle.None && cell.OwnerRow.Cells[cellIndex - 1].CellFormat.Borders.Right.BorderType != BorderStyle.None)
                {
                    result = borders.Left.LineWidth < cell.OwnerRow.Cells[cellIndex - 1].CellFormat.Borders.Right.LineWidth;  
                }
                else if (borders.Left.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = innerBorders.VerticalBorder.LineWidth < cell.OwnerRow.Cells[cellIndex - 1].CellFormat.Borders.Right.LineWidth;    
                }
                else if (cell.OwnerRow.Cells[cellIndex - 1].CellFormat.Borders.Right.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = borders.Left.LineWidth < innerBorders.VerticalBorder.LineWidth;   
                }
            }
            return result;
        }

        /// <summary>
        /// Uses &lt;=, so on equal widths this cell's right edge is skipped and the next cell's
        /// left edge is drawn. This pairs with the strict test in IsLeftBorderOverridden. The last
        /// cell is never overridden, and the neighbour is the next non-continuation cell found by
        /// DrawCellBorders.
        /// </summary>
        private bool IsRightBorderOverridden(TableCell cell, DocumentRenderer.InnerBorderFormat innerBorders, int cellIndex, int lastCellIndex, int nextCellIndex)
        {
            bool result = false;
            BorderCollection borders = cell.CellFormat.Borders;    
            if (cellIndex < lastCellIndex)
            {
                if (borders.Right.BorderType != ComponentPro.Word.BorderStyle.None && cell.OwnerRow.Cells[nextCellIndex].CellFormat.Borders.Left.BorderType != BorderStyle.None)
                {
                    result = borders.Right.LineWidth <= cell.OwnerRow.Cells[nextCellIndex].CellFormat.Borders.Left.LineWidth;   
                }
                else if (borders.Right.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = innerBorders.VerticalBorder.LineWidth <= cell.OwnerRow.Cells[nextCellIndex].CellFormat.Borders.Left.LineWidth;   
                }
                else if (cell.OwnerRow.Cells[nextCellIndex].CellFormat.Borders.Left.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = borders.Right.LineWidth <= innerBorders.VerticalBorder.LineWidth;    
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the same rule vertically against the same column of the row above, and is strict
        /// like the left-edge test. The first row, or a row above that is too short, is never
        /// overridden.
        /// </summary>
        private bool IsTopBorderOverridden(TableCell cell, DocumentRenderer.InnerBorderFormat innerBorders, int cellIndex, int rowIndex)
        {
            bool result = false;
            BorderCollection borders = cell.CellFormat.Borders;      
            if (rowIndex > 0 && cellIndex < cell.OwnerRow.c_APW.Rows[rowIndex - 1].Cells.Count)
            {
                if (borders.Top.BorderType != ComponentPro.Word.BorderStyle.None && cell.OwnerRow.c_APW.Rows[rowIndex - 1].Cells[cellIndex].CellFormat.Borders.Bottom.BorderType != BorderStyle.None)
                {
                    result = borders.Top.LineWidth < cell.OwnerRow.c_APW.Rows[rowIndex - 1].Cells[cellIndex].CellFormat.Borders.Bottom.LineWidth;
                }
                else if (borders.Top.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = innerBorders.HorizontalBorder.LineWidth < cell.OwnerRow.c_APW.Rows[rowIndex - 1].Cells[cellIndex].CellFormat.Borders.Bottom.LineWidth;   
                }
                else if (cell.OwnerRow.c_APW.Rows[rowIndex - 1].Cells[cellIndex].CellFormat.Borders.Bottom.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = borders.Top.LineWidth < innerBorders.HorizontalBorder.LineWidth;    
                }
            }
            return result;
        }

        /// <summary>
        /// Compares with the next non-continuation row using &lt;=, so on equal widths the lower
        /// cell's top edge is drawn. The last row, or a next row too short for this column, is
        /// never overridden.
        /// </summary>
        private bool IsBottomBorderOverridden(TableCell cell, DocumentRenderer.InnerBorderFormat innerBorders, int cellIndex, int rowIndex, int lastRowIndex, int nextRowIndex)
        {
            bool result = false;
            BorderCollection borders = cell.CellFormat.Borders;       
            if (rowIndex < lastRowIndex && cellIndex < cell.OwnerRow.c_APW.Rows[nextRowIndex].Cells.Count)
            {
                if (borders.Bottom.BorderType != ComponentPro.Word.BorderStyle.None && cell.OwnerRow.c_APW.Rows[nextRowIndex].Cells[cellIndex].CellFormat.Borders.Top.BorderType != BorderStyle.None)
                {
                    result = borders.Bottom.LineWidth <= cell.OwnerRow.c_APW.Rows[nextRowIndex].Cells[cellIndex].CellFormat.Borders.Top.LineWidth;   
                }
                else if (borders.Bottom.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = innerBorders.HorizontalBorder.LineWidth <= cell.OwnerRow.c_APW.Rows[nextRowIndex].Cells[cellIndex].CellFormat.Borders.Top.LineWidth; 
                }
                else if (cell.OwnerRow.c_APW.Rows[nextRowIndex].Cells[cellIndex].CellFormat.Borders.Top.BorderType == ComponentPro.Word.BorderStyle.None)
                {
                    result = borders.Bottom.LineWidth <= innerBorders.HorizontalBorder.LineWidth;    
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the rectangle from the origin with the given width and height in whole units, in
        /// one colour.
        /// </summary>
        internal void c_JH4(System.Drawing.Color color, int width, int height)      
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                Graphics.FillRectangle(brush, new Rectangle(0, 0, width, height));    
                brush.Dispose();
            }
        }

        /// <summary>
        /// Stretches the image over the full page size, starting at the origin.
        /// </summary>
        internal void c_KH4(System.Drawing.Image image, PageSetup pageSetup)
        {
            Graphics.DrawImage(image, (float)0, (float)0, (float)pageSetup.PageSize.Width, (float)pageSetup.PageSize.Height); 
        }

        /// <summary>
        /// Dispatches on the watermark type. NoWatermark and any other type draw nothing.
        /// </summary>
        internal void c_MH4(Watermark watermark, RectangleF bounds)
        {
            switch (watermark.Type)
            {
                case WatermarkType.PictureWatermark:
                    DrawPictureWatermark(watermark as PictureWatermark, bounds);
                    break;

                case WatermarkType.TextWatermark:
                    DrawTextWatermark(watermark as TextWatermark, bounds);
                    break;

                case WatermarkType.NoWatermark:
                default:
                    break;
            }
        }

        /// <summary>
        /// Draws a text watermark centred in the bounds. The text is rendered in its colour onto a
        /// white bitmap sized to the measured text. That bitmap is then drawn through a colour
        /// matrix that scales alpha, by 0.2 when semitransparent and 0.5 otherwise. For the
        /// diagonal layout it is rotated 45 degrees counter-clockwise.
        /// </summary>
        private void DrawTextWatermark(TextWatermark textWatermark, RectangleF bounds)
        {
            TextWatermark watermark = textWatermark;
            // A Size of 1 means the size is chosen automatically by GetAutoWatermarkFontSize.
            Font font = new Font(watermark.FontName, watermark.Size == 1 ? GetAutoWatermarkFontSize(textWatermark) : watermark.Size);
            bool isPortrait = false;
            float diagonal = 0;
            // The diagonal is that of a square on the shorter side, so a 400 by 600 box gives
            // about 565.7. The portrait flag also selects the transform used below.
            if (bounds.Width <= bounds.Height)
            {
                isPortrait = true;
                diagonal = (float)Math.Sqrt(2 * (bounds.Width * bounds.Width));
            }
            else
            {
                diagonal = (float)Math.Sqrt(2 * (bounds.Height * bounds.Height));
            }

            // With automatic size the box is c_A4X / 20 by c_Y3X / 20, centred in the bounds, so
            // c_A4X 7200 gives a box 360 wide. Otherwise c_BZY's size is centred the same way.
            if (watermark.Size == 1)
            {
                bounds.X += bounds.Width / 2 - textWatermark.c_A4X / 20 / 2;
                bounds.Y += bounds.Height / 2 - textWatermark.c_Y3X / 20 / 2;
                bounds.Height = textWatermark.c_Y3X / 20;
                bounds.Width = textWatermark.c_A4X / 20;
            }
            else
            {
                bounds.X += bounds.Width / 2 - textWatermark.c_BZY.Width / 2;
                bounds.Y += bounds.Height / 2 - textWatermark.c_BZY.Height / 2;
                bounds.Height = textWatermark.c_BZY.Height;
                bounds.Width = textWatermark.c_BZY.Width;
            }

            if ((int)watermark.Layout == (int)WatermarkLayout.Diagonal)
            {
                if (watermark.Semitransparent)
                {
                    Bitmap bitmap = new Bitmap(1, 1);
                    int textWidth = 0; int textHeight = 0;
                    Graphics graphics = Graphics.FromImage(bitmap);
                    textWidth = (int)graphics.MeasureString(textWatermark.Text, font).Width;
                    textHeight = (int)graphics.MeasureString(textWatermark.Text, font).Height;
                    // The 1 by 1 bitmap is replaced by a blank copy resized to the measured text,
                    // which is then cleared to white and drawn on.
                    bitmap = new Bitmap(bitmap, new Size(textWidth, textHeight));
                    graphics = Graphics.FromImage(bitmap);

                    graphics.Clear(System.Drawing.Color.White);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.DrawString(textWatermark.Text, font, new SolidBrush(textWatermark.Color), 0, 0);
                    // A default ColorMatrix is the identity. Setting Matrix33 multiplies each
                    // pixel's alpha, so the white background and the text fade by the same factor.
                    System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
                    matrix.Matrix33 = EffectFactor;
                    System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
                    attributes.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                    // The state is saved before rotating and translating so that Restore returns
                    // the page transform to what it was.
                    System.Drawing.Drawing2D.GraphicsState state = Graphics.Save();
                    Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    float centerX = bounds.X + bounds.Width / 2;

                    Graphics.RotateTransform(-45);
                    // Portrait pages translate by minus the box's centre X and by -50, and shrink
                    // the drawn width to 0.83 of itself, so 400 becomes 332. Landscape pages
                    // translate by minus three eighths of the diagonal and by 50, and use three
                    // quarters of the width.
                    if (isPortrait)
                    {
                        Graphics.TranslateTransform(-centerX, -50);
                        bounds.Width = (float)(bounds.Width * 0.83);
                    }
                    else
                    {
                        Graphics.TranslateTransform(-(3 * diagonal / 4) / 2, 50);
                        bounds.Width = 3 * bounds.Width / 4;
                    }
                    // The source rectangle is read from the bitmap in pixels using the target's
                    // width and height. The destination is truncated to whole units.
                    Graphics.DrawImage(bitmap, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height),
                                    0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
                    Graphics.Restore(state);
                }
                else
                {
                    Bitmap bitmap = new Bitmap(1, 1);
                    int textWidth = 0; int textHeight = 0;
                    Graphics graphics = Graphics.FromImage(bitmap);
                    textWidth = (int)graphics.MeasureString(textWatermark.Text, font).Width;
                    textHeight = (int)graphics.MeasureString(textWatermark.Text, font).Height;
                    bitmap = new Bitmap(bitmap, new Size(textWidth, textHeight));
                    graphics = Graphics.FromImage(bitmap);

                    graphics.Clear(System.Drawing.Color.White);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.DrawString(textWatermark.Text, font, new SolidBrush(textWatermark.Color), 0, 0);
                    System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
                    matrix.Matrix33 = 0.5f;
                    System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
                    attributes.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                    System.Drawing.Drawing2D.GraphicsState state = Graphics.Save();
                    Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    float centerX = bounds.X + bounds.Width / 2;

                    Graphics.RotateTransform(-45);
                    if (isPortrait)
                    {
                        Graphics.TranslateTransform(-centerX, -50);
                        bounds.Width = (float)(bounds.Width * 0.83);
                    }
                    else
                    {
                        Graphics.TranslateTransform(-(3 * diagonal / 4) / 2, 50);
                        bounds.Width = 3 * bounds.Width / 4;
                    }
                    Graphics.DrawImage(bitmap, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height),
                        0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
                    Graphics.Restore(state);
                }
            }
            else
            {
                // The horizontal layout uses the same bitmap and alpha steps but draws without
                // rotation, so no state needs saving.
                if (watermark.Semitransparent)
                {
                    Bitmap bitmap = new Bitmap(1, 1);
                    int textWidth = 0; int textHeight = 0;
                    Graphics graphics = Graphics.FromImage(bitmap);
                    textWidth = (int)graphics.MeasureString(textWatermark.Text, font).Width;
                    textHeight = (int)graphics.MeasureString(textWatermark.Text, font).Height;
                    bitmap = new Bitmap(bitmap, new Size(textWidth, textHeight));
                    graphics = Graphics.FromImage(bitmap);

                    graphics.Clear(System.Drawing.Color.White);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.DrawString(textWatermark.Text, font, new SolidBrush(textWatermark.Color), 0, 0);

                    System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
                    matrix.Matrix33 = EffectFactor;
                    System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
                    attributes.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                    Graphics.DrawImage(bitmap, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height),
                        0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
                }
                else
                {
                    Bitmap bitmap = new Bitmap(1, 1);
                    int textWidth = 0; int textHeight = 0;
                    Graphics graphics = Graphics.FromImage(bitmap);
                    textWidth = (int)graphics.MeasureString(textWatermark.Text, font).Width;
                    textHeight = (int)graphics.MeasureString(textWatermark.Text, font).Height;
                    bitmap = new Bitmap(bitmap, new Size(textWidth, textHeight));
                    graphics = Graphics.FromImage(bitmap);
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.DrawString(textWatermark.Text, font, new SolidBrush(textWatermark.Color), 0, 0);

                    System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
                    matrix.Matrix33 = 0.5f;
                    System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
                    attributes.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                    Graphics.DrawImage(bitmap, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height),
                        0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
                }
            }
           
        }

        /// <summary>
        /// Finds the largest whole font size, starting at 8, at which the text measures no wider
        /// than c_A4X / 20. It tries 8, 9, 10 and so on, and stops at the first size that is too
        /// wide. Example: with a limit of 300, size 40 measures 298 and 41 measures 305, so 40 is
        /// returned. If even size 8 is too wide, or the text is empty, 8 is returned.
        /// </summary>
        private float GetAutoWatermarkFontSize(TextWatermark textWatermark)
        {
            float fontSize = 8;
           
            float maxWidth = 0;
            int measuredWidth = 0; float candidateSize = 8;

            maxWidth = textWatermark.c_A4X / 20;
            Bitmap bitmap = new Bitmap(1, 1);
            Graphics graphics = Graphics.FromImage(bitmap);
            {
                while (measuredWidth<= maxWidth && !string.IsNullOrEmpty(textWatermark.Text))
                {
                    Font font = new Font(textWatermark.FontName, candidateSize);
                    measuredWidth = (int)graphics.MeasureString(textWatermark.Text, font).Width;
                    if (measuredWidth <= maxWidth)
                    {
                        fontSize = candidateSize;
                        candidateSize += 1;
                    }
                }
            }
            return fontSize;
        }

        /// <summary>
        /// Draws a picture watermark at c_O3X's size, centred in the bounds. Alpha is scaled by 0.1
        /// when Washout is set and by 0.5 otherwise, and the source image is first copied into a
        /// new Bitmap.
        /// </summary>
        private void DrawPictureWatermark(PictureWatermark watermark, RectangleF bounds)
        {
            Bitmap bitmap = new Bitmap(watermark.Picture.Image);
            bounds.X += bounds.Width / 2 - watermark.c_O3X.Width / 2;
            bounds.Y += bounds.Height / 2 - watermark.c_O3X.Height / 2;
            bounds.Height = watermark.c_O3X.Height;
            bounds.Width = watermark.c_O3X.Width;

            if (watermark.Washout)
            {
                Graphics graphics = Graphics.FromImage(bitmap);
                System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
                matrix.Matrix33 = 0.1f;
                System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
                attributes.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                Graphics.DrawImage(bitmap, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height),
                    0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
            }
            else
            {
                Graphics graphics = Graphics.FromImage(bitmap);
                System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
                matrix.Matrix33 = 0.5f;
                System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
                attributes.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                Graphics.DrawImage(bitmap, new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height),
                    0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// Draws a form check box as a square outline in the text colour with a 0.6-wide pen, and
        /// adds both diagonals when it is checked. The bounds are truncated to whole units before
        /// drawing.
        /// </summary>
        internal void c_YPN(CheckBoxFormField checkBox, LaidOutWidget widget)
        {
            Rectangle box = new Rectangle((int)widget.Bounds.X, (int)widget.Bounds.Y, (int)widget.Bounds.Width, (int)widget.Bounds.Height);
            Pen pen = new Pen(checkBox.CharacterFormat.TextColor);
            pen.Width = 0.6f;
            Graphics.DrawRectangle(pen, box);
            if (checkBox.Checked)
            {
                Point start = new Point(box.X, box.Y);
                Point end = new Point(box.Right, box.Bottom);
                Graphics.DrawLine(pen, start, end);
                start = new Point(box.Right, box.Top);
                end = new Point(box.Left, box.Bottom);
                Graphics.DrawLine(pen, start, end);
            }
        }

        /// <summary>
        /// Applies the percentage scales to the c_RYL size, so 200 by 100 at 50 and 150 percent
        /// gives 100 by 150.
        /// </summary>
        internal SizeF c_HR3(ComponentPro.Word.Picture picture)
        {
            SizeF resultSize = picture.c_RYL;
            return new SizeF(resultSize.Width * picture.WidthScale / 100f, picture.c_RYL.Height * picture.HeightScale / 100f);
        }

        
        /// <summary>
        /// Measures text with MeasureCharacterRanges over the whole string, so trailing spaces and
        /// spacing follow the given format. Empty or null text gives SizeF.Empty. The layout box is
        /// effectively unbounded, so nothing wraps.
        /// </summary>
        internal SizeF MeasureString(string text, Font font, StringFormat format)
        {
            if (text == null || text.Length == 0)
                return SizeF.Empty;
            CharacterRange[] ranges = new CharacterRange[] { new CharacterRange(0, text.Length) };
            Region[] regions = null;
            // A null format is replaced by a typographic one that keeps trailing spaces.
            if (format == null)
            {
                format = new StringFormat(StringFormat.GenericTypographic);
                // for preservation of the Spaces at the ends of the lines
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                format.FormatFlags |= StringFormatFlags.NoClip;
                // for removing of the extra white space at the starting of each word.
                format.Trimming = StringTrimming.Word;
            }
            // This sets the measured ranges on the caller's own StringFormat object.
            format.SetMeasurableCharacterRanges(ranges);
            regions = Graphics.MeasureCharacterRanges(text, font, new System.Drawing.Rectangle(0, 0, int.MaxValue, int.MaxValue), format);
            RectangleF measured = regions[0].GetBounds(Graphics);
            // The left and top offsets of the measured region are added twice, as if the same
            // margin sat on both sides. A region at X 1.5 that is 40 wide yields a width of 43.
            measured.Width += (2.0f * measured.X);
            measured.Height += (2.0f * measured.Y);
            return measured.Size;
         }

         /// <summary>
         /// Measures text the way the range would be drawn. A range made only of whitespace that is
         /// the paragraph's whole text uses the paragraph break's format. All-caps and small-caps
         /// text is upper-cased first, as DrawString does.
         /// </summary>
         internal SizeF MeasureTextRange(ComponentPro.Word.TextRange textRange, string text)
         {
             ComponentPro.Word.Paragraph paragraph = textRange.OwnerParagraph;
             ComponentPro.Word.CharacterFormat format = textRange.CharacterFormat;
             string trimmedText = textRange.Text.Trim();

             if (trimmedText == string.Empty && paragraph != null && paragraph.Text == textRange.Text)
                 format = paragraph.ParagraphBreakFormat;
             Font font = GetFont(textRange, format, ParagraphBounds);
             StringFormat stringFormat = CreateStringFormat(format);
             SizeF size;
             if (text != null && format.AllCaps)
                 size = MeasureString(text.ToUpper(), font, stringFormat);
             else if (text != null && format.SmallCaps)
                 size = MeasureString(text.ToUpper(), font, stringFormat);
             else
                 size = MeasureString(text, font, stringFormat);
             return size;
         }

         /// <summary>
         /// Returns the ascent of the range's own character format font, as FontLineMetrics reports
         /// it for this Graphics. c_HJ4 calls it in the subscript and superscript cases.
         /// </summary>
         internal float GetTextAscent(ComponentPro.Word.TextRange textRange)
         {
             FontLineMetrics metrics = new FontLineMetrics(textRange.CharacterFormat.Font, Graphics);

             return (float)(metrics.Ascent);
         }
        /// <summary>
        /// Does the same ascent lookup for a symbol's character format.
        /// </summary>
        internal float c_FJ4(ComponentPro.Word.Symbol symbol)
         {
             FontLineMetrics metrics = new FontLineMetrics(symbol.CharacterFormat.Font, Graphics);

             return (float)(metrics.Ascent);
         }
         /// <summary>
         /// Builds a fresh typographic StringFormat on each call that counts trailing spaces and
         /// does not clip. Bidi text also gets right-to-left direction.
         /// </summary>
         private System.Drawing.StringFormat CreateStringFormat(ComponentPro.Word.CharacterFormat format)
        {
            System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic);
            // For considering the Trailing Spaces.
            stringFormat.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces;
            stringFormat.FormatFlags |= System.Drawing.StringFormatFlags.NoClip;
            // For removing of the extra white space at the starting of each word.
            stringFormat.Trimming = System.Drawing.StringTrimming.Word;

            if (format.Bidi)
            {
                stringFormat.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
            }
            return stringFormat;
        }

        /// <summary>
        /// Returns a new brush on each call; the caller owns it.
        /// </summary>
        private System.Drawing.SolidBrush CreateBrush(System.Drawing.Color color)
        {
            return new SolidBrush(color);
        }

        /// <summary>
        /// Resolves a text colour by trying these in order: the format's own TextColor when
        /// IsSet(1) and not empty, c_WUN when IsSet(80) and not empty, the base format's TextColor,
        /// the TextColor of c_Z30, and the Normal style's TextColor. When none applies, black is
        /// kept, and the background check below may turn it white.
        /// </summary>
        private System.Drawing.Color GetTextColor(ComponentPro.Word.CharacterFormat format)
        {
            Color textColor = System.Drawing.Color.Black;
            bool checkBackground = false;

            if (format.IsSet(1) && !(format.TextColor.IsEmpty))
            {
                textColor = format.TextColor;
            }
            else if (format.IsSet(80) && !format.c_WUN.IsEmpty)
            {
                textColor = format.c_WUN;
            }
            else if (format.BaseFormat != null && format.BaseFormat.IsSet(1) && !((format.BaseFormat as ComponentPro.Word.CharacterFormat).TextColor).IsEmpty)
            {
                textColor = (format.BaseFormat as ComponentPro.Word.CharacterFormat).TextColor;
            }
            else if (format.c_Z30 != null)
            {
                textColor = format.c_Z30.CharacterFormat.TextColor;
            }
            else if (!format.IsSet(1) && CurrentTextRange != null && CurrentTextRange.OwnerParagraph != null && CurrentTextRange.OwnerParagraph.Document.NameMap.ContainsValue("Normal"))
            {
                ComponentPro.Word.IStyle normalStyle = CurrentTextRange.OwnerParagraph.Document.Styles.FindByName("Normal");

                ComponentPro.Word.CharacterFormat normalFormat = (normalStyle as ComponentPro.Word.Style).CharacterFormat;
                if (normalFormat != null && normalFormat.IsSet(1))
                    textColor = normalFormat.TextColor;
                else
                    checkBackground = true;
            }
            else
                checkBackground = true;

            // The background is the cell's c_WUN when the paragraph is in a cell, replaced by the
            // paragraph's own BackColor when that is set. If the result matches a colour in the
            // dark list, the text becomes opaque white.
            if (checkBackground && CurrentTextRange != null && CurrentTextRange.OwnerParagraph != null)
            {
                System.Drawing.Color backColor = System.Drawing.Color.Empty;
                if (CurrentTextRange.OwnerParagraph.IsInCell)
                {
                    if (!((CurrentTextRange.OwnerParagraph.OwnerBody as ComponentPro.Word.TableCell).c_WUN).IsEmpty)
                        backColor = (CurrentTextRange.OwnerParagraph.OwnerBody as ComponentPro.Word.TableCell).c_WUN;
                }

                if (!CurrentTextRange.OwnerParagraph.ParagraphFormat.BackColor.IsEmpty)
                    backColor = CurrentTextRange.OwnerParagraph.ParagraphFormat.BackColor;

                if (m_darkBackColors.Contains(backColor))
                    textColor = System.Drawing.Color.FromArgb(255, 255, 255, 255);
            }

            return textColor;
        }

        /// <summary>
        /// Builds the font for a text range by layering settings from weakest to strongest: the
        /// document's c_Z4W defaults, the paragraph style (or Normal when there is none), the run's
        /// c_Z30 style, then the run's own format. Each layer changes the name or size only where
        /// its IsSet check passes. After that it applies sub/superscript sizing, the hyperlink
        /// underline, two font name substitutions and a bidi font switch.
        /// </summary>
        internal System.Drawing.Font GetFont(ComponentPro.Word.TextRange textRange, ComponentPro.Word.CharacterFormat format, System.Drawing.RectangleF bounds)
         {
             Font font = null;
             string fontName = null;
             float fontSize = 0f;
             FontStyle fontStyle = FontStyle.Regular;
             // Without a range, or with a range that has no owning paragraph, the font is built
             // from the format alone.
             if (textRange == null)
                 return GetFont(format);

             // The starting size already includes the script divisor; a later layer with a set
             // size replaces it.
             fontSize = c_HJ4(textRange, format, bounds);
             Paragraph paragraph = textRange.OwnerParagraph;
             if (paragraph == null)
                 return GetFont(format);
             ParagraphStyle style = paragraph.GetStyle();
             if (paragraph.Document.c_Z4W != null)
             {
                 if (paragraph.Document.c_Z4W.IsSet(2))
                     fontName = paragraph.Document.c_Z4W.FontName;
                 if (paragraph.Document.c_Z4W.IsSet(3))
                     fontSize = paragraph.Document.c_Z4W.FontSize;
             }
             if (style == null)
                 style = paragraph.Document.Styles.FindByName("Normal") as ComponentPro.Word.ParagraphStyle;
             if (style != null && style.CharacterFormat != null)
             {
                 if (style.CharacterFormat.IsSet(2))
                     fontName = style.CharacterFormat.FontName;
                 if (style.CharacterFormat.IsSet(3))
                     fontSize = style.CharacterFormat.FontSize;
             }
             if (textRange != null && textRange.CharacterFormat != null)
             {
                 string charStyleName = textRange.CharacterFormat.CharStyleName;
                 // Hyperlink runs in table-of-contents paragraphs skip the run's style and own
                 // settings, so they keep the paragraph style's font and a regular style.
                 if (!(charStyleName == "Hyperlink" && IsTocEntry(textRange)))
                 {
                     if (textRange.CharacterFormat.c_Z30 != null)
                     {
                         ComponentPro.Word.CharacterFormat charStyleFormat = textRange.CharacterFormat.c_Z30.CharacterFormat;
                         if (charStyleFormat.IsSet(3))
                             fontSize = charStyleFormat.FontSize;
                         if (charStyleFormat.IsSet(2))
                             fontName = charStyleFormat.FontName;
                     }
                     fontStyle = textRange.CharacterFormat.Font.Style;
                     if (textRange.CharacterFormat.IsSet(3))
                         fontSize = textRange.CharacterFormat.FontSize;
                     if (textRange.CharacterFormat.IsSet(2))
                         fontName = textRange.CharacterFormat.FontName;
                 }
             }
             // The same table-of-contents hyperlink runs also skip the script recomputation. For
             // other sub and superscript runs, the size is recomputed from the format's own font
             // size and replaces what the layers chose, so 12 pt becomes about 7.06 pt.
             if (!(textRange != null && textRange.CharacterFormat != null && textRange.CharacterFormat.CharStyleName != null && textRange.CharacterFormat.CharStyleName == "Hyperlink" && IsTocEntry(textRange)))
             {
                 if (format.SubSuperScript != ComponentPro.Word.SubSuperScript.None)
                 {
                     fontSize = c_HJ4(textRange, format, bounds);
                 }
             }

             // Unlike the check above, this comparison ignores letter case.
             if (textRange.CharacterFormat.CharStyleName != null && textRange.CharacterFormat.CharStyleName.ToLower().Equals("hyperlink") && !IsTocEntry(textRange))
             {
                 fontStyle |= System.Drawing.FontStyle.Underline;
             }
             // Two font names are mapped to other names before the font is created.
             if (fontName == "ArialUnicodeMS")
             {
                 font = new Font("Arial Unicode MS", fontSize, fontStyle);
             }
             else if (fontName == "Symbol")
             {
                 font = new Font("BookShelf Symbol 7", fontSize, fontStyle);
             }
             else
             {
                 font = new Font(fontName, fontSize, fontStyle);
             }
             // A bidi run with a different, non-empty FontNameBidi returns a font in that face
             // with the format's own style, so the hyperlink underline added above is not carried
             // over.
             if (textRange.CharacterFormat.Bidi && (textRange.CharacterFormat.FontNameBidi != null) &&
                (textRange.CharacterFormat.FontNameBidi != string.Empty) && (textRange.CharacterFormat.FontName != textRange.CharacterFormat.FontNameBidi))
             {
                 return new Font(textRange.CharacterFormat.FontNameBidi, fontSize, textRange.CharacterFormat.Font.Style);
             }
             return font;
         }

         /// <summary>
         /// True when the range's paragraph starts with a TableOfContent, or with a hyperlink field
         /// whose bookmark name starts with _Toc in exactly that capitalisation.
         /// </summary>
         internal bool IsTocEntry(ComponentPro.Word.TextRange textRange)
         {
             if (textRange != null)
                 if (textRange.OwnerParagraph != null)
                     if (textRange.OwnerParagraph.ChildNodes.FirstItem != null)
                     {
                         if (textRange.OwnerParagraph.ChildNodes.FirstItem is ComponentPro.Word.TableOfContent || (textRange.OwnerParagraph.ChildNodes.FirstItem as ComponentPro.Word.WordField != null && (textRange.OwnerParagraph.ChildNodes.FirstItem as ComponentPro.Word.WordField).FieldType == ComponentPro.Word.FieldType.FieldHyperlink && new ComponentPro.Word.Hyperlink(textRange.OwnerParagraph.ChildNodes.FirstItem as ComponentPro.Word.WordField).BookmarkName != null && new ComponentPro.Word.Hyperlink(textRange.OwnerParagraph.ChildNodes.FirstItem as ComponentPro.Word.WordField).BookmarkName.StartsWith("_Toc")))
                         {
                             return true;
                         }
                     }
             return false;
         }

         /// <summary>
         /// Returns the font size for a script position: the format's size divided by
         /// ScriptSizeDivisor for subscript and superscript, and unchanged otherwise. A 12 pt
         /// format gives about 7.06 pt.
         /// </summary>
         internal float c_HJ4(ComponentPro.Word.TextRange textRange, ComponentPro.Word.CharacterFormat format, System.Drawing.RectangleF bounds)
         {
             float size = format.Font.SizeInPoints;
             int height = format.Font.Height;
             float top = bounds.Top;
             switch (format.SubSuperScript)
             {
                 case SubSuperScript.SubScript:
                     double ascent = GetTextAscent(textRange);
                     size = size / ScriptSizeDivisor;
                     bounds.Y = (float)(top + ascent + ((height / ScriptSizeDivisor) - height));
                     break;
                 case SubSuperScript.SuperScript:
                     bounds.Y = (float)(top + (GetTextAscent(textRange) * 0.1f));
                     size = size / ScriptSizeDivisor;
                     break;
                 case SubSuperScript.None:
                default:
                     break;
             }
             return size;
         }

         /// <summary>
         /// Builds a font from a character format alone. The size is the format's font size, or the
         /// base format's when the base IsSet(3) with c_LVX, and it is never less than 0.1.
         /// Hyperlink character styles get an underline unless HasKey(7), except in
         /// table-of-contents paragraphs.
         /// </summary>
         internal System.Drawing.Font GetFont(ComponentPro.Word.CharacterFormat format)
         {
             Font font = null;
             float fontSize = (format.Font.Size < 0.1 ? 0.1f : format.Font.Size);
             if (format.IsSet(3) && format.HasKey(3))
             {
                 fontSize = (format.Font.Size < 0.1 ? 0.1f : format.Font.Size);
             }
             if (format.BaseFormat != null && format.BaseFormat.IsSet(3) && format.BaseFormat.c_LVX)
             {
                 fontSize = ((format.BaseFormat as ComponentPro.Word.CharacterFormat).Font.Size < 0.1 ? 0.1f : (format.BaseFormat as ComponentPro.Word.CharacterFormat).Font.Size);
             }
             FontStyle fontStyle = format.Font.Style;

                 if (format.CharStyleName != null && format.CharStyleName.ToLower().Equals("hyperlink"))
                 {
                     if (CurrentTextRange == null || (CurrentTextRange != null && !IsTocEntry(CurrentTextRange)))
                     {
                         if (format.HasKey(7) == false)
                         {
                             fontStyle |= System.Drawing.FontStyle.Underline;
                         }
                     }
                 }


                 // While a list prefix is drawn for a paragraph whose ListType is NoList but which
                 // has a current level, the underline is forced on or off to match that level's
                 // font.
                 if (m_drawingListPrefix)
                 {

                     if (CurrentParagraph != null && CurrentParagraph.ListFormat.ListType == ComponentPro.Word.ListType.NoList && CurrentParagraph.ListFormat.CurrentListLevel != null)
                     {
                         if (CurrentParagraph.ListFormat.CurrentListLevel.CharacterFormat.Font.Underline)
                         {
                             if (!((fontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline))
                                 fontStyle |= System.Drawing.FontStyle.Underline;
                         }
                         else if ((fontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline)
                         {
                             fontStyle &= ~System.Drawing.FontStyle.Underline;
                         }
                     }
                    
                 }

                    // Applies the same two name substitutions as the range-based overload. Any
                    // other name reuses format.Font's FontFamily.
                    if (format.FontName == "ArialUnicodeMS")
                     {
                         font = new Font("Arial Unicode MS", fontSize, fontStyle);
                     }
                     else if (format.FontName == "Symbol")
                     {
                         font = new Font("BookShelf Symbol 7", fontSize, fontStyle);
                     }
                     else
                     {
                         font = new Font(format.Font.FontFamily, fontSize, fontStyle);
                     }
                
            // The bidi switch uses the format's own font style, which drops any underline change
            // made above.
            if (format.Bidi && (format.FontNameBidi != null) && (format.FontNameBidi != string.Empty) && (format.FontName != format.FontNameBidi))
            {
                return new Font(format.FontNameBidi, fontSize, format.Font.Style);
            }
            return font;

         }
  
        /// <summary>
        /// Maps paragraph alignment to StringAlignment: Right to Far, Center to Center, and every
        /// other value to Near.
        /// </summary>
        private System.Drawing.StringAlignment GetStringAlignment(ComponentPro.Word.ParagraphFormat format)
        {
            System.Drawing.StringAlignment alignment = System.Drawing.StringAlignment.Near;
            if (format.HorizontalAlignment == ComponentPro.Word.HorizontalAlignment.Right)
            {
                alignment = System.Drawing.StringAlignment.Far;
            }
            else if (format.HorizontalAlignment == ComponentPro.Word.HorizontalAlignment.Center)
            {
                alignment = System.Drawing.StringAlignment.Center;
            }
            return alignment;
        }

        /// <summary>
        /// Builds a pen for one border. An empty colour, or one whose ToArgb is 0, draws black. The
        /// width is the border's LineWidth, except that Double and Triple are forced to 1.5. Dash
        /// patterns are in multiples of the pen width, so Dot at width 2 draws 2-unit dots with
        /// 4-unit gaps.
        /// </summary>
        private System.Drawing.Pen CreateBorderPen(ComponentPro.Word.Border border)
        {
            System.Drawing.Pen pen = null;

            Color penColor = Color.Black;
            Color borderColor = border.Color;
            if (!borderColor.IsEmpty)
            {
                if (border.Color.ToArgb() != 0)
                    penColor = border.Color;
            }
                pen = new System.Drawing.Pen(penColor, border.LineWidth);   
                switch (border.BorderType)
                {
                    case ComponentPro.Word.BorderStyle.DashLargeGap:
                        {
                            pen.DashPattern = new float[] { 3F, 5F };
                            break;
                        }
                    case ComponentPro.Word.BorderStyle.DashSmallGap:
                        {
                            pen.DashPattern = new float[] { 3F, 3F };
                            break;
                        }
                    case ComponentPro.Word.BorderStyle.Dot:
                        {
                            pen.DashPattern = new float[] { 1F, 2F };
                            break;
                        }
                    case ComponentPro.Word.BorderStyle.DotDash:
                        {
                            pen.DashPattern = new float[] { 4F, 3F, 1F, 3F };
                            break;
                        }
                    case ComponentPro.Word.BorderStyle.DotDotDash:
                        {
                            pen.DashPattern = new float[] { 8F, 3F, 1F, 3F, 1F, 3F };
                            break;
                        }
                    case ComponentPro.Word.BorderStyle.Double:
                        {
                            pen.Width = 1.5F;
                            pen.CompoundArray = new float[] { 0F, 0.1F, 0.9F, 1F };
                            break;
                        }
                    case ComponentPro.Word.BorderStyle.Triple:
                        {
                            pen.Width = 1.5F;
                            pen.CompoundArray = new float[] { 0F, 0.1F, 0.9F, 1F };
                            break; 
                        }                    
                    case ComponentPro.Word.BorderStyle.Inset:
                        {
                            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                            break;
                        }
                    case ComponentPro.Word.BorderStyle.Outset:
                        {
                            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Outset;
                            break;
                        }
                }
                // Square caps extend each end by half the pen width, so lines meeting at a corner
                // overlap instead of leaving a notch.
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
            
                return pen;


        }

        /// <summary>
        /// Returns the image unchanged when it already fits. Otherwise it resamples the whole image
        /// into a new bitmap of the box size, truncated to whole pixels and at least 1 by 1,
        /// without keeping the aspect ratio. An 800 by 600 image in a 200.7 by 100.2 box gives 200
        /// by 100. The new bitmap keeps the source resolution.
        /// </summary>
        private System.Drawing.Image ScaleImage(System.Drawing.Image image, float width, float height)
        {
            if (image.Width <= width && image.Height <= height)
                return image;
            int sourceWidth = image.Width;
            int sourceHeight = image.Height;
            int sourceX = 0, sourceY = 0, targetX = 0, targetY = 0;

            int targetWidth = (int)width;
            int targetHeight = (int)height;

            if (targetWidth <= 0)
                targetWidth = 1;
            if (targetHeight <= 0)
                targetHeight = 1;
            Bitmap scaled = new Bitmap(targetWidth, targetHeight);
            scaled.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics g = Graphics.FromImage(scaled))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(targetX, targetY, targetWidth, targetHeight), new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight), System.Drawing.GraphicsUnit.Pixel);
                g.Dispose();
            }
            return scaled;
        }

        /// <summary>
        /// Records where a hyperlink was drawn. File links are keyed by FilePath and web and e-mail
        /// links by Uri in LinkAreas; any other non-bookmark type is stored under an empty key.
        /// Bookmark links instead add a PageBookmark to the shared list and return.
        /// </summary>
        private void RegisterHyperlinkArea(ComponentPro.Word.Hyperlink hyperlink, System.Drawing.RectangleF bounds)
        {
            string target = "";
            switch (hyperlink.Type)
            {
                case HyperlinkType.FileLink:
                    target = hyperlink.FilePath;
                    break;

                case HyperlinkType.WebLink:
                    target = hyperlink.Uri;
                    break;

                case HyperlinkType.EMailLink:
                    target = hyperlink.Uri;
                    break;

                case HyperlinkType.Bookmark:
                    Dictionary<string, PageBookmark> bookmarks = new Dictionary<string, PageBookmark>();
                    PageBookmark bookmarkInfo = new PageBookmark();
                    // The bookmark name is the field value with every double quote removed.
                    bookmarkInfo.Name = hyperlink.c_NKL.FieldValue.Replace("\"", string.Empty);
                    // Table-of-contents bookmark links record the paragraph's bounds (ParagraphBounds)
                    // rather than the text's.
                    if (hyperlink.BookmarkName.ToLower().StartsWith("_toc"))
                    {
                        bookmarkInfo.Bounds = ParagraphBounds;
                    }
                    else
                    { 
                        bookmarkInfo.Bounds = bounds;
                    }
                    // Bookmark entries go into the shared DocumentLayouter.PageBookmarks with the current CurrentPageNumber
                    // value, not into this instance's link list.
                    bookmarkInfo.PageNumber = DocumentLayouter.CurrentPageNumber;
                    bookmarks.Add(bookmarkInfo.Name, bookmarkInfo);
                    DocumentLayouter.PageBookmarks.Add(bookmarks);
                    return;
            }
            Dictionary<string, RectangleF> area = new Dictionary<string, RectangleF>();
            area.Add(target, bounds);
            m_linkAreas.Add(area);
        }

        /// <summary>
        /// Finds the index of the last character of the text that fits within offset, for splitting
        /// a line. Words, each with its trailing space, are measured and summed while they fit. If
        /// every word fits, the index is the last character. If one does not fit, or splitting is
        /// forced or by character, c_FK4 finds the point character by character. Empty text or a
        /// zero offset returns -1 without measuring.
        /// </summary>
        internal int c_NY3(string text, ComponentPro.Word.IMeasurableText strWidget, double offset, bool forceSplit, bool splitByChar, float availableWidth)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (strWidget == null)     
            {
                throw new ArgumentNullException("strWidget");
            }

            if (offset < 0)       
            {
                throw new ArgumentOutOfRangeException("offset", offset, "Value can not be less 0");
            }

            int splitIndex = -1;

            // A zero availableWidth defaults to offset, and c_FK4 uses it for its final whole-text
            // check.
            if (availableWidth == 0)
                availableWidth = (float)offset;

            if (text.Length != 0 && offset > 0)
            {
                int start = 0;
                int wordLength = 0;
                double usedWidth = 0;

                while ((wordLength = GetNextWordLength(text, start)) > -1)    
                {
                    SizeF size = strWidget.Measure(this, text.Substring(start, wordLength));
                    // At the first word that would overflow, start is reset to 0 so the split
                    // index becomes -1, which hands the work to the character scan in c_FK4.
                    if (size.Width + usedWidth > offset)
                    {
                        start = 0;
                        break;
                    }
                    usedWidth += size.Width;
                    start += wordLength;
                }
                // When the loop ends normally, start equals the text length, so the index is the
                // last character.
                splitIndex = start - 1;
                splitIndex = c_FK4(text, strWidget, wordLength, splitIndex, forceSplit, splitByChar, offset, availableWidth);

            }
            return splitIndex;
        }

        /// <summary>
        /// Refines a split index. It runs when no word fitted, or when splitting is forced or by
        /// character: the first prefix wider than offset sets the index to the character before the
        /// one that overflowed. For text with no character code above 255 that is not split by
        /// character, it then backs up to a word boundary. A negative result at the end becomes the
        /// last index, so the whole text is taken.
        /// </summary>
        internal int c_FK4(string text, ComponentPro.Word.IMeasurableText strWidget, int wordLength, int splitIndex, bool forceSplit, bool splitByChar, double offset, float availableWidth)
        {
            if (splitIndex < 0 || forceSplit || splitByChar)
            {
                // If no prefix is wider than offset, splitIndex keeps its incoming value. If even
                // the first character is too wide, it becomes -1.
                for (int i = 0; i < text.Length; i++)
                {
                    SizeF size = strWidget.Measure(this, text.Substring(0, i + 1));
                    if (size.Width > offset)
                    {
                        splitIndex = i - 1;
                        break;
                    }
                }
                string[] words = text.Split(' ');
                int remaining = splitIndex;
                if (!HasWideChars(text) && !splitByChar)
                {
                    if (wordLength != 1)
                    {
                        // Walks the words, counting down by each word and its space. The first
                        // word that reaches past the split moves the index back to the space
                        // before that word. "hello world" split at 7 gives 5, the space, so "hello
                        // " stays on the line. If the first word already reaches past the split,
                        // the index goes to -1 and the whole text is taken.
                        for (int j = 0; j < words.Length; j++)
                        {
                            if (words[j].Length - 1 > remaining)
                            {
                                splitIndex = splitIndex - (remaining + 1);
                                break;
                            }
                            remaining = remaining - (words[j].Length + 1);
                        }
                    }
                    else
                    {
                        // When the last measured piece was a single character, the whole text is
                        // measured against availableWidth. If it fits, the split is dropped and
                        // the full text is taken.
                        SizeF size = strWidget.Measure(this, text);
                        if (size.Width <= availableWidth)
                        {
                            splitIndex = -1;
                        }
                    }
                }
            }
            if (splitIndex < 0)
            { 
                splitIndex = text.Length - 1;
            }
            return splitIndex;
        }

        /// <summary>
        /// True when any character code is above 255. The drawing methods use it to choose between
        /// point-based and box-based DrawString calls.
        /// </summary>
        internal bool HasWideChars(string text)
        {
            char[] chars = text.ToCharArray();
            bool hasWideChars = false;
            for (int j = 0; j < chars.Length; j++)
            {
                if (chars[j] > 255)
                {
                    hasWideChars = true;
                    break;
                }
            }
            return hasWideChars;
        }

        /// <summary>
        /// Returns the length of the next piece of text starting at start. A piece is a word plus
        /// its single trailing space when a non-space follows, or 1 when the scan reaches the last
        /// character. So "ab cd" yields 3 ("ab "), then 1 ("c"), then 1 ("d"), then -1 at the end.
        /// A space followed by another space does not end a piece.
        /// </summary>
        private int GetNextWordLength(string text, int start)
        {
            int length = -1;
            int remaining = text.Length - start;

            if (remaining > 0)
            {
                for (int j = start, textLength = text.Length; j < textLength; ++j)
                {
                    if (j == (textLength - 1))
                    {
                        length = 1;
                        break;
                    }
                    if (text[j] == ' ' && text[j + 1] != ' ')
                    {
                        length = j - start + 1;
                        break;
                    }
                }
            }
            return length;
        }

        
    }
}
