/*
 * Represents a text box as a paragraph item that owns its own Body of content, a TextBoxFormat and
 * a CharacterFormat, all created and given this instance as owner in the constructor. The c_VPW
 * and c_WPW overrides add the box to and remove it from the document's TextBoxes collection. c_WNW
 * forwards to the body, flags header/footer placement and registers the box with a document. c_NV1
 * builds a copy with its own cloned body and format, and c_ZNB releases the body and drops the
 * format, after which the content members cannot be used. ConvertToTable builds a positioned
 * one-cell Table that mirrors the box's border, position, fill, padding and content, and layout
 * measurement is handed to the layout document.
 */
namespace ComponentPro.Word {
    using System;
    using System.Drawing;

    /// <summary>
    ///   TextBox class that represents TextBox inside a main document.
    /// </summary>
    public partial class TextBox : ParagraphItem, ICompositeNode, ILayoutElement {
        /// <summary>
        /// Content container, created in the constructor with this box as owner. c_NV1 replaces it
        /// on copies, SetBody overwrites it, and c_ZNB sets it to null, after which ChildNodes and
        /// ConvertToTable cannot read it.
        /// </summary>
        internal Body bodyValue;
        /// <summary>
        /// Format shared by the TextBoxFormat property and the direct formatValue reads in
        /// ConvertToTable and c_NV1; c_ZNB sets it to null.
        /// </summary>
        internal TextBoxFormat formatValue;
        /// <summary>
        /// Only stored and returned through TextBoxIndex; nothing in this class assigns it.
        /// </summary>
        private int textBoxIndexValue;
        /// <summary>
        /// Created and owned in the constructor and exposed read-only through
        /// InternalCharacterFormat; no other member here changes it.
        /// </summary>
        private CharacterFormat characterFormatValue;
        /// <summary>
        /// Set to false by c_WNW and to true on copies made by c_NV1; nothing else in this class
        /// reads or writes it.
        /// </summary>
        private bool visitedValue;

        /// <summary>
        /// Holds the table built by the most recent ConvertToTable call; each call replaces it with
        /// a new table.
        /// </summary>
        private Table convertedTable;


        /// <summary>
        ///   Returns all the child nodes of the TextBox.
        /// </summary>
        public NodeCollection ChildNodes {
            // Forwards to the body, so it fails once c_ZNB has set bodyValue to null.
            get { return bodyValue.ChildNodes; }
        }


        /// <summary>
        ///   Node type of the TextBox.
        /// </summary>
        public override NodeType NodeType {
            get { return NodeType.TextBox; }
        }


        /// <summary>
        ///   Gets or Sets the TextBox format.
        /// </summary>
        public TextBoxFormat TextBoxFormat {
            get {
                return formatValue;
            }
            set {
                // Stores the value as given; unlike the constructor and c_NV1, no SetOwner call is
                // made on the new format here.
                formatValue = value;
            }
        }


        /// <summary>
        ///   Text of the TextBox.
        /// </summary>
        public Body Body {
            get {
                return bodyValue;
            }
        }
        /// <summary>
        /// Plain storage for the index; this class neither computes nor checks the value.
        /// </summary>
        internal int TextBoxIndex {
            get { return textBoxIndexValue; }
            set { textBoxIndexValue = value; }
        }
        /// <summary>
        /// Read-only access to the character format created in the constructor; there is no setter.
        /// </summary>
        internal CharacterFormat InternalCharacterFormat {
            get {return characterFormatValue;}
        }


        /// <summary>
        ///   Constructor for the TextBox object.
        /// </summary>
        /// <include file='Comments.xml' path='Item/TextBox/Constructor/TextBox_1/*'/>
        public TextBox(WordDocument doc) : base(doc) {
            // The character format and the box format are created and owned first. The body is
            // created last, from the inherited Document property rather than the doc argument,
            // with this box as its owner.
            characterFormatValue = new CharacterFormat(doc);
            characterFormatValue.SetOwner(this);
            formatValue = new TextBoxFormat();
            formatValue.SetOwner(this);
            bodyValue = new Body(Document, this);
        }


        /// <summary>
        /// Passes the document and owner on to the body first, then marks header/footer placement,
        /// registers the box through Document.RegisterTextBox and clears the visited flag.
        /// </summary>
        internal override void c_WNW(WordDocument document, OwnerHolder owner) {
            bodyValue.c_WNW(document, owner);
            // The && binds tighter than ||. The test is therefore true when the owner's parent
            // holder is a HeaderFooter, or when the owner itself is one. For example, an owner
            // whose parent holder is a HeaderFooter sets IsInHeaderFooter; an owner with a null
            // parent that is not a HeaderFooter leaves the flag unchanged.
            if (owner.ParentHolder != null && owner.ParentHolder is HeaderFooter ||
                 owner is HeaderFooter) {
                this.TextBoxFormat.IsInHeaderFooter = true;
            }
            // Registration is called on this box's Document property but is given the document
            // argument passed in.
            Document.RegisterTextBox(document, this);
            visitedValue = false;
        }


        /// <summary>
        /// Builds the copy through the base, then gives it a cloned body and a cloned format. Both
        /// are re-owned to the copy so that they do not point back at this box. The copy is marked
        /// visited.
        /// </summary>
        internal override object c_NV1() {
            TextBox o = (TextBox)base.c_NV1();
            o.bodyValue = (Body)bodyValue.Clone();
            int i = 0;
            // The item count is read once; the loop re-points each item of the cloned body to that
            // cloned body rather than to the original body.
            int count = o.bodyValue.InnerItems.Count;
            for (; i < count; i++)
                o.bodyValue.InnerItems[i].SetOwner(o.bodyValue);
            o.formatValue = (TextBoxFormat)formatValue.Clone();
            // The owners are set after both clones exist, so the body and the format both refer to
            // the new copy o.
            o.bodyValue.SetOwner(o);
            o.formatValue.SetOwner(o);
            o.visitedValue = true;
            return o;
        }


        /// <summary>
        /// Called lazily by ILayoutElement.LayoutInfo when no layout info exists yet; it always
        /// uses the default flow kind.
        /// </summary>
        protected override void CreateLayoutInfo() { layoutInfo = new TextBoxLayoutInfo(LayoutFlowKind.Default); }


        /// <summary>
        /// The base insertion runs first, then the box is added to the document's text box
        /// collection.
        /// </summary>
        internal override void c_VPW(Paragraph paragraph, int index) {
            base.c_VPW(paragraph, index);
            Document.TextBoxes.AddInternal(this);
        }


        /// <summary>
        /// Removes the box from the document's text box collection, as the counterpart of c_VPW.
        /// </summary>
        internal override void c_WPW() { Document.TextBoxes.RemoveInternal(this); }


        /// <summary>
        /// Resolves the owning body item through the owner paragraph; it returns null when the box
        /// is not inside a paragraph.
        /// </summary>
        internal BodyItem GetOwnerBodyItem() {
            if (OwnerParagraph != null)
                return OwnerParagraph.GetOwnerBodyItem();
            return null;
        }


        /// <summary>
        /// The base cleanup runs first. The body is released only if it is still present and is
        /// then set to null, so a second call skips the release. The format is then set to null.
        /// </summary>
        internal override void c_ZNB() {
            base.c_ZNB();
            if (bodyValue != null) {
                bodyValue.Release();
                bodyValue = null;
            }
            this.formatValue = null;
        }


        /// <summary>
        /// Replaces the body as given; this method does not set the body's owner.
        /// </summary>
        internal void SetBody(Body value) {
            bodyValue = value;
        }


        /// <summary>
        /// Builds a 1x1 table that mimics the box. Page metrics come from the enclosing section.
        /// The table is then given borders and a position (for non-inline wrapping), fill, padding,
        /// width and an exact row height, and receives clones of the body items. Finally it is
        /// marked as a text box table that carries this box's format.
        /// </summary>
        internal Table ConvertToTable() {
            // These metrics stay zero unless an enclosing Section is found below.
            float leftMargin = 0, topMargin = 0, bottomMargin = 0, headerDistance = 0, marginAreaHeight = 0;
            System.Drawing.Color backColor = default(System.Drawing.Color);
            this.convertedTable = new Table(this.Document);
            this.convertedTable.ResetCells(1, 1);
            // Center and Right map to row alignments of the same name; every other value becomes
            // Left.
            this.convertedTable.TableFormat.HorizontalAlignment = ToRowAlignment(this.TextBoxFormat.HorizontalAlignment);
            float pageWidth = 0, pageHeight = 0, clientWidth = 0, footerDistance = 0;
            bool singleColumn = true;
            // Placeholder section, replaced only if a Section ancestor is found.
            Section section = new Section(this.Document);
            Node node;
            TableRow row;
            TableCell cell;
            int lcv, ub;
            BodyItem item;
            Node ancestor;
            if (this.Owner != null) {
                node = this.Owner;
                // Walks up the owner chain. It stops at a Section, at the first Table (marking the
                // table as inside a table), or at a node with no owner. When it stops at a Table,
                // node is not a Section, so all page metrics stay zero.
                while (!(node is Section)) {
                    if (node is Table) {
                        this.convertedTable.IsInsideTable = true;
                        break;
                    }
                    if (node.Owner == null)
                        break;
                    node = node.Owner;
                }
                if (node is Section) {
                    section = node as Section;
                    leftMargin = section.PageSetup.Margins.Left;
                    // A Top margin of 0 or less falls back to 36; the bottom margin below uses the
                    // same rule.
                    topMargin =
                        section.PageSetup.Margins.Top > 0 ? section.PageSetup.Margins.Top : 36f;
                    bottomMargin =
                        section.PageSetup.Margins.Bottom > 0 ? section.PageSetup.Margins.Bottom :
                        36f;
                    SizeF pageSize = section.PageSetup.PageSize;
                    pageHeight = pageSize.Height;
                    SizeF pageSize2 = section.PageSetup.PageSize;
                    pageWidth = pageSize2.Width;
                    clientWidth = section.PageSetup.ClientWidth;
                    footerDistance = section.PageSetup.FooterDistance;
                    headerDistance = section.PageSetup.HeaderDistance;
                    // Page height minus the header and footer distances; for example, 792 - (36 +
                    // 36) = 720.
                    marginAreaHeight = section.PageSetup.PageSize.Height - (headerDistance + footerDistance);
                    // A section with more than one column clears singleColumn, which decides the
                    // Column handling further down.
                    if (section.Columns.Count > 1)
                        singleColumn = false;
                }
            }
            row = this.convertedTable.Rows[0];
            cell = row.Cells[0];
            // Row height comes from the format's height; the row height type is set to Exactly
            // further down, so the content does not grow the row.
            row.Height = this.formatValue.Height;
            // With a visible line, the width, colour and mapped style go to both the row borders
            // and the cell borders; otherwise both are set to no border.
            if (!this.TextBoxFormat.NoLine) {
                row.RowFormat.Borders.LineWidth = this.TextBoxFormat.LineWidth;
                cell.CellFormat.Borders.LineWidth = this.TextBoxFormat.LineWidth;
                row.RowFormat.Borders.Color = this.TextBoxFormat.LineColor;
                cell.CellFormat.Borders.Color = this.TextBoxFormat.LineColor;
                row.RowFormat.Borders.BorderLineStyle = ToBorderStyle(this.TextBoxFormat.LineStyle);
                cell.CellFormat.Borders.BorderLineStyle = ToBorderStyle(this.TextBoxFormat.LineStyle);
            }
            else {
                cell.CellFormat.Borders.BorderLineStyle = BorderStyle.None;
                row.RowFormat.Borders.BorderLineStyle = BorderStyle.None;
            }
            // Positioning and text wrap are applied only to non-inline boxes; an inline box keeps
            // the table's default positioning.
            if (this.TextBoxFormat.TextWrappingStyle != TextWrappingStyle.Inline) {
                // Page origin. Center places the box mid-page: with pageHeight 792 and Height 72
                // the position is (792 - 72) / 2 = 360. Top subtracts the internal top margin from
                // the table's current position.
                switch (this.TextBoxFormat.VerticalOrigin) {
                    case VerticalOrigin.Page:
                        this.convertedTable.TableFormat.Positioning.VertRelationTo = RelativeVerticalPosition.Page;
                        switch (this.TextBoxFormat.VerticalAlignment) {
                            case WordVerticalAlignment.Top:
                                this.convertedTable.TableFormat.Positioning.VertPosition -=
                                    this.TextBoxFormat.InternalMargin.Top;
                                break;
                            case WordVerticalAlignment.Center:
                                this.convertedTable.TableFormat.Positioning.VertPosition = (pageHeight -
                                                                                   (this.TextBoxFormat.Height)) / 2;
                                break;
                            case WordVerticalAlignment.Bottom:
                                // For example, 792 - (72 + 4) = 716 puts the box's bottom, plus
                                // its internal bottom margin, at the page bottom.
                                this.convertedTable.TableFormat.Positioning.VertPosition = pageHeight -
                                                                                   (this.TextBoxFormat.Height +
                                                                                   this.TextBoxFormat.InternalMargin.
                                                                                       Bottom);
                                break;
                            case WordVerticalAlignment.None:
                                this.convertedTable.TableFormat.Positioning.VertPosition = TextBoxFormat.VerticalPosition;
                                break;
                        }
                        break;
                    // Paragraph origin uses the format's vertical position unchanged.
                    case VerticalOrigin.Paragraph:
                        this.convertedTable.TableFormat.Positioning.VertRelationTo = RelativeVerticalPosition.Paragraph;
                        this.convertedTable.TableFormat.Positioning.VertPosition = TextBoxFormat.VerticalPosition;
                        break;
                    // Margin origin. Top adds the section's top margin: VerticalPosition 10,
                    // internal top 4 and topMargin 72 give 10 - 4 + 72 = 78. Center and Bottom are
                    // measured within marginAreaHeight.
                    case VerticalOrigin.Margin:
                        this.convertedTable.TableFormat.Positioning.VertRelationTo = RelativeVerticalPosition.Margin;
                        switch (this.TextBoxFormat.VerticalAlignment) {
                            case WordVerticalAlignment.Top:
                                this.convertedTable.TableFormat.Positioning.VertPosition =
                                    this.TextBoxFormat.VerticalPosition -
                                    (this.TextBoxFormat.InternalMargin.Top) + topMargin;
                                break;
                            case WordVerticalAlignment.Center:
                                this.convertedTable.TableFormat.Positioning.VertPosition = (marginAreaHeight - (this.TextBoxFormat.Height)) / 2;
                                break;
                            case WordVerticalAlignment.Bottom:
                                this.convertedTable.TableFormat.Positioning.VertPosition = marginAreaHeight -
                                                                                   (this.TextBoxFormat.Height +
                                                                                   this.TextBoxFormat.InternalMargin.
                                                                                       Bottom + bottomMargin);
                                break;
                            case WordVerticalAlignment.None:
                                this.convertedTable.TableFormat.Positioning.VertPosition = TextBoxFormat.VerticalPosition;
                                break;
                        }
                        break;
                    // For any other origin, the format's vertical position is used only if the
                    // table position is still zero.
                    default:
                        if (convertedTable.TableFormat.Positioning.VertPosition == 0)
                            convertedTable.TableFormat.Positioning.VertPosition = TextBoxFormat.VerticalPosition;
                        break;
                }
                // Horizontal placement uses the same pattern, with the page width for Page origin
                // and the section client width for Column and Margin origins.
                switch (this.TextBoxFormat.HorizontalOrigin) {
                    case HorizontalOrigin.Page:
                        this.convertedTable.TableFormat.Positioning.HorizRelationTo = RelativeHorizontalPosition.Page;
                        switch (this.TextBoxFormat.HorizontalAlignment) {
                            // For example, pageWidth 612 and Width 144 give (612 - 144) / 2 = 234.
                            case WordHorizontalAlignment.Center:
                                this.convertedTable.TableFormat.Positioning.HorizPosition = (pageWidth -
                                                                                   (this.TextBoxFormat.Width)) / 2;
                                break;
                            case WordHorizontalAlignment.Left:
                                this.convertedTable.TableFormat.Positioning.HorizPosition -=
                                    this.TextBoxFormat.InternalMargin.Left;
                                break;
                            case WordHorizontalAlignment.Right:
                                this.convertedTable.TableFormat.Positioning.HorizPosition = pageWidth -
                                                                                   (this.TextBoxFormat.Width +
                                                                                   this.TextBoxFormat.InternalMargin.
                                                                                       Right);
                                break;
                            case WordHorizontalAlignment.None:
                                this.convertedTable.TableFormat.Positioning.HorizPosition =
                                    this.TextBoxFormat.HorizontalPosition;
                                break;
                        }
                        break;
                    case HorizontalOrigin.Column:
                        this.convertedTable.TableFormat.Positioning.HorizRelationTo = RelativeHorizontalPosition.Column;
                        switch (TextBoxFormat.HorizontalAlignment) {
                            case WordHorizontalAlignment.Center:
                                this.convertedTable.TableFormat.Positioning.HorizPosition = (clientWidth -
                                                                                   (this.TextBoxFormat.Width)) / 2;
                                break;
                            case WordHorizontalAlignment.Left:
                                // Left is measured from the table's own left indent, minus the
                                // box's internal left margin.
                                this.convertedTable.TableFormat.Positioning.HorizPosition = convertedTable.TableFormat.LeftIndent -
                                                                                   this.TextBoxFormat.InternalMargin.
                                                                                       Left;
                                break;
                            case WordHorizontalAlignment.Right:
                                this.convertedTable.TableFormat.Positioning.HorizPosition =
                                    clientWidth - (this.TextBoxFormat.Width + this.TextBoxFormat.InternalMargin.Right);
                                break;
                            case WordHorizontalAlignment.None:
                                this.convertedTable.TableFormat.Positioning.HorizPosition =
                                    this.TextBoxFormat.HorizontalPosition;
                                break;
                        }
                        break;
                    // The Margin origin uses the same formulas as Column; the left page margin is
                    // added afterwards.
                    case HorizontalOrigin.Margin:
                        this.convertedTable.TableFormat.Positioning.HorizRelationTo = RelativeHorizontalPosition.Margin;
                        switch (TextBoxFormat.HorizontalAlignment) {
                            case WordHorizontalAlignment.Center:
                                this.convertedTable.TableFormat.Positioning.HorizPosition = (clientWidth -
                                                                                   (this.TextBoxFormat.Width)) / 2;
                                break;
                            case WordHorizontalAlignment.Left:
                                this.convertedTable.TableFormat.Positioning.HorizPosition = convertedTable.TableFormat.LeftIndent -
                                                                                   this.TextBoxFormat.InternalMargin.
                                                                                       Left;
                                break;
                            case WordHorizontalAlignment.Right:
                                this.convertedTable.TableFormat.Positioning.HorizPosition =
                                    clientWidth - (this.TextBoxFormat.Width + this.TextBoxFormat.InternalMargin.Right);
                                break;
                            case WordHorizontalAlignment.None:
                                this.convertedTable.TableFormat.Positioning.HorizPosition =
                                    TextBoxFormat.HorizontalPosition;
                                break;
                        }
                        break;
                    // For any other origin, the format's horizontal position is used only if the
                    // table position is still zero.
                    default:
                        if (this.convertedTable.TableFormat.Positioning.HorizPosition == 0)
                            this.convertedTable.TableFormat.Positioning.HorizPosition = TextBoxFormat.HorizontalPosition;
                        break;
                }
                this.convertedTable.TableFormat.WrapTextAround = true;
            }
            // This applies to every origin except Page and Column, for inline boxes too. For
            // example, a Margin-centred box with clientWidth 468 and Width 144 gives (468 - 144) /
            // 2 = 162, plus leftMargin 72 = 234.
            if (this.TextBoxFormat.HorizontalOrigin != HorizontalOrigin.Page &&
                this.TextBoxFormat.HorizontalOrigin != HorizontalOrigin.Column) {
                this.convertedTable.TableFormat.Positioning.HorizPosition += leftMargin;
            }
            // In a single-column section, a Column-relative position is shifted by the left margin
            // and re-anchored to the page; with several columns, it stays column-relative with no
            // offset.
            if (this.TextBoxFormat.HorizontalOrigin == HorizontalOrigin.Column)
                if (singleColumn) {
                    this.convertedTable.TableFormat.Positioning.HorizPosition += leftMargin;
                    this.convertedTable.TableFormat.Positioning.HorizRelationTo = RelativeHorizontalPosition.Page;
                }
            // No fill gives a transparent colour. A gradient uses its second colour plus a 30%
            // texture on the cell. Any other fill type leaves the default colour.
            if (this.TextBoxFormat.FillEfects.Type == BackgroundType.None)
                backColor = Color.Transparent;
            else if (this.TextBoxFormat.FillEfects.Type == BackgroundType.Gradient) {
                backColor = this.TextBoxFormat.FillEfects.Gradient.Color2;
                cell.CellFormat.ShadingTexture = TextureStyle.Texture30Percent;
            }
            // The same colour is applied to the table and, further down, to the cell.
            this.convertedTable.TableFormat.BackColor = backColor;
            // The box's internal margins become the table paddings on all four sides.
            this.convertedTable.TableFormat.Paddings.Left = this.TextBoxFormat.InternalMargin.Left;
            this.convertedTable.TableFormat.Paddings.Right = this.TextBoxFormat.InternalMargin.Right;
            this.convertedTable.TableFormat.Paddings.Top = this.TextBoxFormat.InternalMargin.Top;
            this.convertedTable.TableFormat.Paddings.Bottom = this.TextBoxFormat.InternalMargin.Bottom;
            cell.Width = this.TextBoxFormat.Width;
            cell.CellFormat.BackColor = backColor;
            // Center maps to Middle and Bottom maps to Bottom; Top, None and anything else map to
            // Top.
            cell.CellFormat.VerticalAlignment = ToCellVerticalAlignment(this.TextBoxFormat.VerticalAlignment);
            this.convertedTable.TableFormat.Borders.LineWidth = this.TextBoxFormat.LineWidth;
            this.convertedTable.Rows[0].HeightType = TableRowHeightType.Exactly;
            // This must follow the line setup above: a width under 1 clears the row borders even
            // when a line style was set, while the cell borders keep theirs.
            if (this.TextBoxFormat.LineWidth < 1f)
                row.RowFormat.Borders.BorderLineStyle = BorderStyle.None;
            // Each body item is cloned into the cell, so the table's content is separate from the
            // box's own body items.
            for (lcv = 0, ub = Body.InnerItems.Count; lcv < ub; lcv++) {
                item = Body.InnerItems[lcv];
                cell.InnerItems.Add(item.Clone());
            }
            // Marks the table as built from a text box and keeps a reference to this box's format
            // for later use.
            this.convertedTable.IsTextBoxTable = true;
            this.convertedTable.SourceTextBoxFormat = this.TextBoxFormat;
            // For wrapping styles other than Inline, Behind and InFrontOfText, an ancestor
            // HeaderFooter forces InFrontOfText; the first HeaderFooter found ends the search.
            if (this.convertedTable.SourceTextBoxFormat.TextWrappingStyle != TextWrappingStyle.Inline) {
                if (this.convertedTable.SourceTextBoxFormat.TextWrappingStyle != TextWrappingStyle.Behind &&
                    this.convertedTable.SourceTextBoxFormat.TextWrappingStyle != TextWrappingStyle.InFrontOfText) {
                    for (ancestor = Owner; ancestor != null; ancestor = ancestor.Owner) {
                        if (ancestor is HeaderFooter) {
                            this.convertedTable.SourceTextBoxFormat.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
                            break;
                        }
                    }
                }
            }
            return this.convertedTable;
        }


        /// <summary>
        /// Only Center and Right have their own row alignment; every other value falls back to
        /// Left.
        /// </summary>
        private RowAlignment ToRowAlignment(WordHorizontalAlignment value) {
            switch (value) {
                case WordHorizontalAlignment.Center:
                    return RowAlignment.Center;
                case WordHorizontalAlignment.Right:
                    return RowAlignment.Right;
                default:
                    return RowAlignment.Left;
            }
        }


        /// <summary>
        /// Five line styles have a mapping; any other style becomes no border.
        /// </summary>
        private BorderStyle ToBorderStyle(TextBoxLineStyle lineStyle) {
            switch (lineStyle) {
                case TextBoxLineStyle.Simple:
                    return BorderStyle.Single;
                case TextBoxLineStyle.Double:
                    return BorderStyle.Double;
                case TextBoxLineStyle.ThickThin:
                    return BorderStyle.ThickThinMediumGap;
                case TextBoxLineStyle.ThinThick:
                    return BorderStyle.ThinThickMediumGap;
                case TextBoxLineStyle.Triple:
                    return BorderStyle.Triple;
                default:
                    return BorderStyle.None;
            }
        }


        /// <summary>
        /// Only Center and Bottom change the alignment; all other values fall back to Top.
        /// </summary>
        private VerticalAlignment ToCellVerticalAlignment(WordVerticalAlignment value) {
            switch (value) {
                case WordVerticalAlignment.Center:
                    return VerticalAlignment.Middle;
                case WordVerticalAlignment.Bottom:
                    return VerticalAlignment.Bottom;
                default:
                    return VerticalAlignment.Top;
            }
        }


        /// <summary>
        /// Stores the body and the format in c_K1A under the keys "body" and "textbox-format".
        /// </summary>
        internal override void c_LU1() {
            this.c_K1A.SetStoreValue("body", Body);
            this.c_K1A.SetStoreValue("textbox-format", TextBoxFormat);
        }


        /// <summary>
        /// The base attributes are written first, then the type attribute that marks this item as a
        /// text box.
        /// </summary>
        internal override void c_EU1(INodeAttributeWriter writer) {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.TextBox);
        }


        /// <summary>
        /// Creates the layout info on first access, so callers never receive null.
        /// </summary>
        ILayoutInfo ILayoutElement.LayoutInfo {
            get {
                if (layoutInfo == null)
                    CreateLayoutInfo();
                return layoutInfo;
            }
        }


        /// <summary>
        /// Has no body, so drawing the box itself produces no output.
        /// </summary>
        void ILayoutElement.Draw(RenderContext context, LayoutArea area) {}

        /// <summary>
        /// Measurement is handed to the layout document's MeasureTextBox with this box.
        /// </summary>
        SizeF ILayoutElement.Measure(LayoutDocument layoutDoc) {
            return layoutDoc.MeasureTextBox(this);
        }
    }
}
