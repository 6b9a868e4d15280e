using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
    class RenderedPage
    {
        private LaidOutWidgetList lines = new LaidOutWidgetList();
        public LaidOutWidgetList Lines
        {
            get { return lines; }
        }

        private PageSetup pageSetup;
        public PageSetup Setup
        {
            get { return pageSetup; }
        }

        private HeaderFooterManager headersFooters;

        private Section section;

        private int pageNumber;
        public int PageNumber
        {
            get { return pageNumber; }
        }

        private List<WordField> fields = new List<WordField>();

        System.Drawing.Color backgroundColor = System.Drawing.Color.Empty;
        System.Drawing.Image backgroundImage = null;

        public RenderedPage(Section section, int pageNumber)
        {
            this.section = section;
            pageSetup = section.PageSetup;
            headersFooters = section.HeadersFooters;
            this.pageNumber = pageNumber;

            // The background image and colour are captured here, while the background type is read
            // again at each Render.
            WordDocument wd = section.Document;
            backgroundImage = wd.BackgroundImage;
            backgroundColor = wd.Background.Color;
        }

        public void Render(DocumentRenderer renderer)
        {
            if (lines.Count != 0)
            {
                if ((section.Document.Background.Type == BackgroundType.Picture) &&
                (backgroundImage != null))
                {
                    renderer.c_KH4(backgroundImage, Setup);
                }
                if (section.Document.Background.Type == BackgroundType.Color)
                {
                    renderer.c_JH4(backgroundColor,
                        (int)Setup.PageSize.Width, (int)Setup.PageSize.Height);
                }
                renderer.c_MH4(section.Document.Watermark, new System.Drawing.RectangleF(
                    lines[2].Bounds.X, lines[2].Bounds.Y,
                    Setup.ClientWidth,
                    lines[1].Bounds.Y - lines[2].Bounds.Y));
            }

            for (int index = 0; index < lines.Count; index++)
            {
                LaidOutWidget line = lines[index];
                line.Draw(renderer);
            }
        }

        /// <summary>
        /// Sets the text of each FieldNumPages field to the total and skips null entries; for 12
        /// pages each such field reads "12".
        /// </summary>
        public void UpdatePageCountFields(int pageCount)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                WordField field = fields[i];
                if ((field != null) && (field.FieldType == FieldType.FieldNumPages))
                {
                    field.Text = pageCount.ToString();
                }
            }
        }

        public void AddField(WordField field)
        {
            fields.Add(field);
        }

        /// <summary>
        /// A margin equal to -0.05f counts as 0, and a header distance equal to -0.05f counts as
        /// 36. With a 612 by 792 page, 72 on every margin and a distance of 36, the result is x 72,
        /// y 36, width 468 and height 792 - 144 = 648.
        /// </summary>
        protected internal RectangleF GetHeaderBounds()
        {
            float left = pageSetup.Margins.Left != -0.05f ?
                pageSetup.Margins.Left : 0.0f;
            float right = pageSetup.Margins.Right != -0.05f ?
                pageSetup.Margins.Right : 0.0f;
            float top = pageSetup.Margins.Top != -0.05f ?
                pageSetup.Margins.Top : 0.0f;
            float bottom = pageSetup.Margins.Bottom != -0.05f ?
                pageSetup.Margins.Bottom : 0.0f;
            float height = pageSetup.HeaderDistance != -0.05f ?
                pageSetup.HeaderDistance : 36.0f;

            float width = pageSetup.PageSize.Width;
            float pageHeight = pageSetup.PageSize.Height;

            return new RectangleF(left, height,
                width - (left + right), pageHeight - (top + bottom));
        }

        /// <summary>
        /// Takes the same inputs as GetHeaderBounds but uses the footer distance, and measures the
        /// top up from the page bottom: 792 - 36 = 756 for the page above.
        /// </summary>
        protected internal RectangleF GetFooterBounds()
        {
            float left = pageSetup.Margins.Left != -0.05f ?
                pageSetup.Margins.Left : 0.0f;
            float right = pageSetup.Margins.Right != -0.05f ?
                pageSetup.Margins.Right : 0.0f;
            float top = pageSetup.Margins.Top != -0.05f ?
                pageSetup.Margins.Top : 0.0f;
            float bottom = pageSetup.Margins.Bottom != -0.05f ?
                pageSetup.Margins.Bottom : 0.0f;
            float height = pageSetup.FooterDistance != -0.05f ?
                pageSetup.FooterDistance : 36.0f;

            float width = pageSetup.PageSize.Width;
            float pageHeight = pageSetup.PageSize.Height;

            return new RectangleF(left, pageHeight - height,
                width - (left + right), pageHeight - (top + bottom));
        }

        protected internal RectangleF GetBodyBounds(Word.Column column,
            float columnX)
        {
            MarginsF margins = pageSetup.Margins;

            float width = pageSetup.PageSize.Width;
            float height = pageSetup.PageSize.Height;
            float marginTop = margins.Top != -0.05f ?
                margins.Top : 0.0f;
            float marginLeft = margins.Left != -0.05f ?
                margins.Left : 0.0f;
            float marginRight = margins.Right != -0.05f ?
                margins.Right : 0.0f;
            float marginBottom = margins.Bottom != -0.05f ?
                margins.Bottom : 0.0f;

            float headerTop = !headersFooters.IsEmpty ?
                lines[0].Bounds.Height +
                (pageSetup.HeaderDistance != -0.05f ?
                pageSetup.HeaderDistance : 36.0f) : 0.0f;
            float footerBottom = !headersFooters.IsEmpty ?
                lines[1].Bounds.Height +
                (pageSetup.FooterDistance != -0.05f ?
                pageSetup.FooterDistance : 36.0f) : 0.0f;

            // With several columns the width is the given column's, or the full space between the
            // margins when no column is given; a single column uses the setup's ClientWidth.
            float clientWidth;
            if (section.Columns.Count > 1)
            {
                clientWidth = (column == null) ?
                    width - (marginLeft + marginRight) : column.Width;
            }
            else
            {
                clientWidth = section.PageSetup.ClientWidth;
            }

            return new RectangleF(marginLeft + columnX,
                Math.Max(marginTop, headerTop),
                clientWidth,
                height - (Math.Max(marginTop, headerTop) +
                Math.Max(marginBottom, footerBottom)));
        }

        /// <summary>
        /// Advances columnX past this column and its spacing, so calls with indexes 0, 1, … sharing
        /// one variable place each column after the previous one: width 200 with space 20 moves
        /// columnX from 0 to 220. An index beyond the columns leaves columnX unchanged.
        /// </summary>
        protected internal RectangleF GetBodyBounds(int columnIndex, ref float columnX)
        {
            Word.Column column = section.Columns.Count > columnIndex ?
                section.Columns[columnIndex] : null;
            RectangleF rect = GetBodyBounds(column, columnX);
            if (column != null)
            {
                columnX += column.Width + column.Space;
            }
            return rect;
        }

        /// <summary>
        /// Works like GetBodyBounds but from the margins alone, without any header or footer space.
        /// </summary>
        protected internal RectangleF GetSectionBodyBounds(Word.Column column,
            float columnX)
        {
            MarginsF margins = section.PageSetup.Margins;

            float width = section.PageSetup.PageSize.Width;
            float height = section.PageSetup.PageSize.Height;
            float marginTop = margins.Top != -0.05f ?
                margins.Top : 0.0f;
            float marginLeft = margins.Left != -0.05f ?
                margins.Left : 0.0f;
            float marginRight = margins.Right != -0.05f ?
                margins.Right : 0.0f;
            float marginBottom = margins.Bottom != -0.05f ?
                margins.Bottom : 0.0f;

            float clientWidth;
            if (section.Columns.Count > 1)
            {
                clientWidth = (column == null) ?
                    width - (marginLeft + marginRight) : column.Width;
            }
            else
            {
                clientWidth = section.PageSetup.ClientWidth;
            }

            return new RectangleF(marginLeft + columnX,
                marginTop, clientWidth,
                height - (marginTop + marginBottom));
        }

        /// <summary>
        /// For column 0 on a page that is not the last, when a later section exists, the section
        /// field itself is replaced by the next section. Every later call on this page then uses
        /// that section, while pageSetup and headersFooters keep their values from construction.
        /// Repeating such a call moves on again.
        /// </summary>
        protected internal RectangleF GetSectionBodyBounds(int columnIndex,
            ref float columnX, bool lastPage)
        {
            int index = section.Document.Sections.IndexOf(section);
            if (section.Document.Sections.Count - 1 > index &&
                columnIndex == 0 && !lastPage)
            {
                section = section.Document.Sections[index + 1];
            }
            Word.Column column = section.Columns.Count > columnIndex ?
                section.Columns[columnIndex] : null;
            RectangleF rect = GetSectionBodyBounds(column, columnX);
            if (column != null)
            {
                columnX += column.Width + column.Space;
            }
            return rect;
        }
    }

    /// <summary>
    /// Adds nothing to List&lt;RenderedPage&gt;; it only gives the list of pages a name.
    /// </summary>
    class RenderedPageCollection : System.Collections.Generic.List<RenderedPage>
    {
    }
}
