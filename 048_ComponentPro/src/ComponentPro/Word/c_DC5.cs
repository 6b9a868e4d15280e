/*
 * Defines table cells for the document model and the layout data they produce. A TableCell owns a
 * CellFormat and a CharacterFormat, which are created in the constructor, copied into fresh
 * objects by c_NV1 and released by Release. GetNextBodyItem walks forward through sibling cells
 * and later rows to find the next body item. c_EU1 and c_XT1 write and read the cell's attributes
 * under the same names. When layout starts, CreateLayoutInfo makes sure the cell has a paragraph
 * and builds a CellLayoutInfo, which works out padding and margins from the cell's own borders,
 * the borders of its neighbours, the row's cell spacing and paddings inherited from the row or the
 * table. TableLayoutInfo holds the merge, height and alignment values that the row and cell layout
 * code fill in.
 */
using ComponentPro.Word;
using System;
using System.Drawing;

namespace ComponentPro.Word
{
 	/// <summary>
	/// Represents a cell of a table.
	/// </summary>
    public partial class TableCell : Body, ICompositeNode, INode, ILayoutWidget
    {
        
        /// <summary>
        /// Bound to this cell by c_DNW in the constructor. c_NV1 replaces it for the clone, and
        /// Release sets it to null, so Width, BackgroundColor and the layout code must not be used
        /// on a released cell.
        /// </summary>
        private CellFormat cellFormat;
        internal Color backColor = Color.Empty;
        /// <summary>
        /// PropertyByte passes this id to EnsurePropertyUpdated when it is read and to c_SN2 when
        /// it is written.
        /// </summary>
        internal const int CellPropertyId = 13;
        internal TextureStyle textureStyle;
        /// <summary>
        /// Starts at 100 and is read and written only through RelativeWidth in this file.
        /// </summary>
        private float relativeWidth = 100f;
        internal float reservedValue;
    	// fields
    	private short gridSpan = 1;
    	// backing store for property GridSpan
        private int mergeInfo = 1;
		
 		/// <summary>
 		/// Gets or sets number of grid columns spanned by this cell.
 		/// </summary>
		public short GridSpan
		{
			get
            {
                // Get [GridSpan] property value
                return gridSpan;
            }
			// Only code inside this assembly can change the span. Public callers can only read it.
			internal set
            {
                // Set [GridSpan] property value
                gridSpan = value;
            }
		}

        internal int MergeInfo 
        {
            get
            {
                return mergeInfo;
            } 
            set 
            {
                mergeInfo = value;
            }
        }
        
        /// <summary>
        /// Each cell has its own instance. c_NV1 gives the clone a new one, and Release clears it.
        /// </summary>
        private CharacterFormat characterFormat;
        /// <summary>
        /// Gets node type of the TableCell class.
        /// </summary>
        public override NodeType NodeType
        {
            get {
                return NodeType.TableCell;
            }
        }

        /// <summary>
        /// Gets the TableRow object owning this cell.
        /// </summary>
        public TableRow OwnerRow 
        {
        	// Returns null when the cell has no owner or the owner is not a TableRow.
        	// GetNextBodyItem checks for that null, but CellLayoutInfo uses the row and its
        	// OwnerTable directly, so the cell must sit in a row inside a table before layout
        	// runs.
        	get { return Owner as TableRow; }
        }

        /// <summary>
        /// Initializes a new instance of the TableCell class, belonging to the given document.
        /// </summary>
        /// <param name="document">WordDocument Object. Can't be null.</param>
        public TableCell(WordDocument document) : base(document, null)
        {
            // The format is bound to this cell before any property reads it, so LoadProperty's
            // owner check normally finds nothing to change.
            cellFormat = new CellFormat();
            cellFormat.c_DNW(this);
            characterFormat = new CharacterFormat(Document);
        }

        /// <summary>
        /// Creates a new node that is a clone of this node.
        /// </summary>
        /// <returns>Cloned TableCell.</returns>
        public Node Clone()
		{
			// The result is typed as Node, so callers that need a TableCell have to cast it.
			return (Node)c_NV1();
		}
        
        /// <summary>
        /// Gets cell`s Index.
        /// </summary>
        /// <returns>Cell`s Index</returns>
        public int GetCellIndex()
        {
            // CellLayoutInfo treats this value as the cell's position in OwnerRow.Cells. It
            // compares it with Cells.Count - 1 and uses it to index neighbouring cells.
            return c_WMW();
        }
        /// <summary>
        /// Gets <c>CellFormat</c> instance related to this cell.
        /// </summary>
        public CellFormat CellFormat
        {
            get { return cellFormat; }
        }
        
		/// <summary>
		/// Gets or sets the width of the cell (measured in points).
		/// </summary>
        public float Width
        {
            // The width is stored in the format. HasWidth treats -1 or less as no width. For
            // example, a width of -1 is not written by c_EU1.
            get { return CellFormat.c_Q8U; }
            set { CellFormat.c_Q8U = value; }
        }
        /// <summary>
        /// Creates copy of object.
        /// </summary>
        /// <returns>Returns copy of this table cell.</returns>
        internal override object c_NV1()
        {
            // The base clone is made first. The clone then gets its own CellFormat and
            // CharacterFormat objects, so it does not hold this cell's format instances.
            TableCell clone = (TableCell)base.c_NV1();
            clone.cellFormat = new CellFormat();
            // The new format is bound to the clone before c_MMW copies the values from this cell's
            // format.
            clone.cellFormat.c_DNW(clone);
            clone.cellFormat.c_MMW(cellFormat);
            clone.characterFormat = new CharacterFormat(Document);
            clone.characterFormat.c_MMW(CellCharacterFormat);
            return clone;
        }

        /// <summary>
        /// Passes the same document and ownerHolder to each child in order. The count is read once,
        /// so children added during the loop are not visited.
        /// </summary>
        internal override void c_WNW(WordDocument document, OwnerHolder ownerHolder)
        {
            Node node = null;
            for (int i = 0, count = ChildNodes.Count; i < count; i++)
            {
                node = ChildNodes[i] ;
                node.c_WNW(document, ownerHolder);
            }
        }

        /// <summary>
        /// Checks the format's owner first, so EnsurePropertyUpdated always runs against a format
        /// bound to this cell.
        /// </summary>
        private void LoadProperty(int propertyId)
        {
            EnsureFormatOwner();
            this.CellFormat.EnsurePropertyUpdated(propertyId);
        }

        /// <summary>
        /// Called by PropertyByte's setter after the byte has already been put in propertyByte.
        /// Only the id reaches c_SN2.
        /// </summary>
        private void StoreProperty(int propertyId, object value)
        {
        	this.CellFormat.c_SN2(propertyId);
        }        
        
        /// <summary>
        /// The casts to object make this a reference comparison. The format is bound to this cell
        /// again only when c_NLW refers to something else.
        /// </summary>
        private void EnsureFormatOwner()
        {
            if ((object)this.CellFormat.c_NLW != (object)this)
            {
                this.CellFormat.c_DNW(this);
            }
        }

        /// <summary>
        /// The getter calls LoadProperty before returning the field, so the format gets a chance to
        /// update it first. The setter assigns the field first and then reports the id to the
        /// format.
        /// </summary>
        internal byte PropertyByte
        {
            get 
            {
                LoadProperty(CellPropertyId);
                return propertyByte;
            }
            set
            {
                propertyByte = value; 
                StoreProperty(CellPropertyId, value);
            }
        }
        /// <summary>
        /// Reading or writing this field directly skips the load and store steps of PropertyByte.
        /// </summary>
        internal byte propertyByte;
        /// <summary>
        /// Gets background color of the cell.
        /// </summary>
        internal Color BackgroundColor
        {
            // The color is kept in the format. Color.Empty means no color, and c_EU1 does not
            // write it in that case.
            get { return this.CellFormat.c_WUN; }
            set { this.CellFormat.c_WUN = value; }
        }
        /// <summary>
        /// Gets background texture of the cell.
        /// </summary>
        internal TextureStyle BackgroundTexture
        {
            get { return this.CellFormat.c_AWX; }
            set { this.CellFormat.c_AWX = value; }
        }

        /// <summary>
        /// Gets character formating of the cell.
        /// </summary>
        internal CharacterFormat CellCharacterFormat
        {
            get{ return characterFormat; }
        }
        internal int internalIndex;
        /// <summary>
        /// Stays null until AlternateCellFormat is read for the first time.
        /// </summary>
        internal CellFormat alternateCellFormat;
        internal bool HasWidth
        {
            get 
            {
                // Example: a Width of 0 gives true, and a Width of -1 gives false.
                return this.Width > -1;
            }
        }
        internal float RelativeWidth
        {
            get{ return relativeWidth; }
            set{ relativeWidth = value; }
        }

        /// <summary>
        /// Releases all resources used by this TableCell.
        /// </summary>
        internal void Release()
        {
            // Releases the character format, then each body item (which is then cleared), then the
            // cell format. Each step sets its field to null and checks for null first, so a second
            // call does nothing.
            if (characterFormat != null)
            {
                characterFormat.c_ZNB();
                characterFormat = null;
            }
            if (c_DO0 != null)
            {
                foreach (BodyItem item in c_DO0)
                {
                    item.c_ZNB();
                }
                c_DO0.Clear();
                c_DO0 = null;
            }
            if (cellFormat != null)
            {
                cellFormat.c_ZNB();
                cellFormat = null;
            }
        }
        
        /// <summary>
        /// Created on first access and bound to this cell with c_DNW, like the main format in the
        /// constructor.
        /// </summary>
        internal CellFormat AlternateCellFormat 
        {
            get
            {
                if (alternateCellFormat == null) 
                {
                    alternateCellFormat = new CellFormat();
                    alternateCellFormat.c_DNW(this);
                }
                return alternateCellFormat;
            }
        }
      
        /// <summary>
        /// Gets the next sibling NodeItem instance.
        /// </summary>
        internal BodyItem GetNextBodyItem()
        {
            // With no next cell in the row, the search moves into later rows. It returns null when
            // there is no row. When this is the last row, it asks the table through c_O21, or
            // returns null if there is no table.
            if (this.NextSibling == null)
            {
                if (this.OwnerRow == null)
                    return null;

                if (OwnerRow.NextSibling == null)
                {
                	if (this.OwnerRow.OwnerTable != null)
                        return this.OwnerRow.OwnerTable.c_O21();
                    return null;
                }

                // Each later row is scanned for its first cell that has items. Example: this cell
                // ends row 0, every cell in row 1 is empty, and cell 1 of row 2 has a paragraph,
                // so that paragraph's item is returned.
                TableRow r = this.OwnerRow;

                while (r.NextSibling != null)
                {
                    r = r.NextSibling as TableRow;
                    foreach (TableCell cell in r.Cells)
                    {
                        if (cell.c_FTD.Count > 0)
                            return cell.c_FTD[0];
                    }
                }
                
                // Reached when no later row has a non-empty cell. The result then comes from the
                // table's c_O21.
                return this.OwnerRow.OwnerTable.c_O21();
            }
            
            // With a following cell in the same row, that cell's first item is returned if it has
            // one.
            TableCell c = this.NextSibling as TableCell;
            if (c.c_FTD.Count > 0)
                return c.c_FTD[0];
            // When the next cell is empty, the search repeats from that cell, moving along the row
            // and then into later rows.
            return c.GetNextBodyItem();
        }
        
        /// <summary>
        /// Adds the cell's two formats to the store under their own keys, after the base class has
        /// stored its values.
        /// </summary>
        internal override void c_LU1()
        {
            base.c_LU1();          
            this.c_K1A.SetStoreValue("cell-format", this.CellFormat);
            this.c_K1A.SetStoreValue("character-format", CellCharacterFormat);
           
        }
        
        /// <summary>
        /// The base attributes are always written. When the format's c_D3Z.c_UN2() returns true,
        /// the cell's own width, color and texture are skipped.
        /// </summary>
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);

            if (cellFormat.c_D3Z.c_UN2())
                return;

            if (HasWidth)
            {
                writer.WriteAttribute("Width", Width);
            }
            // The background color is written under the name ForeColor, and c_XT1 reads it back
            // from that same name.
            if (BackgroundColor != Color.Empty)
            {
                writer.WriteAttribute("ForeColor", BackgroundColor);
            }
            // The texture is written every time the cell's attributes are written, including when
            // it holds the default value.
            writer.WriteAttribute("Texture", BackgroundTexture);
        }

        /// <summary>
        /// Each attribute is optional. One that is missing leaves the cell's current value as it
        /// is.
        /// </summary>
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("Width"))
            {
                Width = reader.ReadSingle("Width");
            }
            if (reader.HasAttribute("ForeColor"))
            {
                BackgroundColor = reader.ReadColor("ForeColor");
            }
            if (reader.HasAttribute("Texture"))
            {
                BackgroundTexture = (TextureStyle)reader.ReadEnum("Texture", typeof(TextureStyle));
            }
        }
        
        /// <summary>
        /// Layout data for one cell. Paddings holds the inner padding (border offset plus padding) and
        /// Margins the outer spacing (half the cell spacing plus border offset).
        /// </summary>
        internal class CellLayoutInfo : TableLayoutInfo
        {
            TableCell cell;
            /// <summary>
            /// Border spacing and merge flags are computed first. When SamePaddingsAsTable is true,
            /// the block below then overwrites all four Paddings with inherited values, which
            /// removes the border offsets that InitBorderSpacing added.
            /// </summary>
            internal CellLayoutInfo(TableCell ownerCell) : base(c_Q3A.B)
            {
                cell = ownerCell;
                InitBorderSpacing();
                InitMergeFlags();
                CellFormat format = cell.CellFormat;

                // The vertical alignment is stored as a byte cast from the format's enum.
                CellVerticalAlignment = (byte)format.VerticalAlignment;
                c_NDY = format.TextWrap;

                // Each side is taken from the row if the row has that key, otherwise from the
                // table, otherwise from the fallback. Example: no Left key on the row and a table
                // Left of 7.2 give a Paddings.Left of 7.2. Top and bottom fall back to 0.
                if (cell.CellFormat.SamePaddingsAsTable)
                {
                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Left))
                    {
                        Paddings.Left = cell.OwnerRow.RowFormat.Paddings.Left;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Left))
                    {
                        Paddings.Left = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Left;
                    }
                    else
                    {//default value for Microsoft word
                        Paddings.Left = 5.4f;
                    }

                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Right))
                    {
                        Paddings.Right = cell.OwnerRow.RowFormat.Paddings.Right;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Right))
                    {
                        Paddings.Right = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Right;
                    }
                    else
                    {//default value for Microsoft word
                        Paddings.Right = 5.4f;
                    }

                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Top))
                    {
                        Paddings.Top = cell.OwnerRow.RowFormat.Paddings.Top;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Top))
                    {
                        Paddings.Top = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Top;
                    }
                    else
                    {//default value for Microsoft word
                        Paddings.Top = 0;
                    }

                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Bottom))
                    {
                        Paddings.Bottom = cell.OwnerRow.RowFormat.Paddings.Bottom;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Bottom))
                    {
                        Paddings.Bottom = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Bottom;
                    }
                    else
                    {//default value for Microsoft word
                        Paddings.Bottom = 0;
                    }
                }
            }

            /// <summary>
            /// Runs only when the cell spacing is negative. It sets the left margin to zero on
            /// every cell except the first, the right margin on every cell except the last, and the
            /// bottom margin on every row except the last.
            /// </summary>
            private void ResetInnerSpacing()
            {
                int cellIndex = cell.GetCellIndex();
                int rowIndex = cell.OwnerRow.GetRowIndex();
                 
                if( cellIndex != 0)
                    Margins.Left = 0;

                if (cellIndex != cell.OwnerRow.Cells.Count - 1)
                    Margins.Right = 0;
                
                // On rows after the first, the top margin is set to zero only if it is already
                // zero or negative. A positive top margin stays as it is.
                if (rowIndex != 0)
                {
                    if (Margins.Top <= 0d)
                        Margins.Top = 0;
                }

                if (rowIndex != cell.OwnerRow.OwnerTable.Rows.Count - 1)
                    Margins.Bottom = 0;
            }

            /// <summary>
            /// Start and Continue are separate flags. A cell that is not merged gets false for all
            /// four.
            /// </summary>
            private void InitMergeFlags()
            {
                CellFormat format = cell.CellFormat;
               
                IsHorizontalMergeStart = format.HorizontalMerge == CellMerge.Start;
                IsHorizontalMergeContinue = format.HorizontalMerge == CellMerge.Continue;
                IsVerticalMergeStart = format.VerticalMerge == CellMerge.Start;
                IsVerticalMergeContinue = format.VerticalMerge == CellMerge.Continue;
               
            }

            /// <summary>
            /// Example: left border 1 pt, left padding 5.4 pt and CellSpacing 2 pt give Paddings left
            /// = 0.5 + 5.4 = 5.9 and Margins left = 1 + 0.5 = 1.5.
            /// </summary>
            private void InitBorderSpacing()
            {
                BorderCollection borders = cell.CellFormat.Borders;
               
                // These are the cell's own paddings. They are used as they are only when
                // SamePaddingsAsTable is true, and the constructor then replaces them anyway.
                float leftPadding = cell.CellFormat.Paddings.Left;
                float rightPadding = cell.CellFormat.Paddings.Right;
                float topPadding = cell.CellFormat.Paddings.Top;
                float bottomPadding = cell.CellFormat.Paddings.Bottom;
          
                if (borders.NoBorder)
                {
                    borders = cell.OwnerRow.RowFormat.Borders;
                }
                int cellIndex = cell.GetCellIndex();
                int rowIndex = cell.OwnerRow.GetRowIndex();
                int lastCellIndex = cell.OwnerRow.Cells.Count - 1;
                int lastRowIndex = cell.OwnerRow.OwnerTable.Rows.Count - 1;

                float leftBorder = GetLeftBorderOffset(cellIndex);
                float topBorder = GetTopBorderOffset(cellIndex, rowIndex);
                float rightBorder = GetRightBorderOffset(cellIndex, lastCellIndex);
                float bottomBorder = GetBottomBorderOffset(cellIndex, lastCellIndex, rowIndex, lastRowIndex);
                // Half of the row's cell spacing is used for each side's margin. A CellSpacing of
                // 2 gives 1, and a CellSpacing of -1 gives -0.5, which triggers ResetInnerSpacing
                // below.
                float spacing = cell.OwnerRow.RowFormat.CellSpacing / 2.0f;

                // Cells that keep their own paddings send each side through a Get*Padding method,
                // which may inherit the value from the row or the table.
                if (cell.CellFormat.SamePaddingsAsTable == false)
                {
                    leftPadding = GetLeftPadding();
                    rightPadding = GetRightPadding();
                    topPadding = GetTopPadding();
                    bottomPadding = GetBottomPadding();
                }

                Paddings.Left = leftBorder + leftPadding;
                // A top or bottom padding of zero or less falls back to the row's padding with no
                // HasKey check. Example: a top padding of 0, a row top of 3 and a top border
                // offset of 0.5 give 3.5.
                Paddings.Top = topBorder + (topPadding > 0 ? topPadding : cell.OwnerRow.RowFormat.Paddings.Top);
                Paddings.Right = rightBorder + rightPadding;
                Paddings.Bottom = bottomBorder + (bottomPadding > 0 ? bottomPadding : cell.OwnerRow.RowFormat.Paddings.Bottom);
                
                Margins.Left = spacing + leftBorder;
                Margins.Top = spacing + topBorder;
                Margins.Right = spacing + rightBorder;
                Margins.Bottom = spacing + bottomBorder;

                if (spacing < 0.0f)
                    ResetInnerSpacing();
            }

            /// <summary>
            /// Uses half of the wider of this cell's left border and the previous cell's right
            /// border. Example: a left border of 1 and a previous right border of 3 give 1.5. Only
            /// this cell's borders fall back to the row's borders when NoBorder is set.
            /// </summary>
            private float GetLeftBorderOffset(int cellIndex)
            {
                BorderCollection borders = cell.CellFormat.Borders;
                
                if (borders.NoBorder)
                {
                    borders = cell.OwnerRow.RowFormat.Borders;
                }

                float offset = borders.Left.LineWidth / 2;

                if(cellIndex == 0)
                    offset = borders.Left.LineWidth / 2;
                if (cellIndex > 0)
                {
                    if (borders.Left.LineWidth < cell.OwnerRow.Cells[cellIndex - 1].CellFormat.Borders.Right.LineWidth)
                        offset = cell.OwnerRow.Cells[cellIndex - 1].CellFormat.Borders.Right.LineWidth / 2;
                    else
                        offset = borders.Left.LineWidth / 2;
                }
                return offset;
            }

            /// <summary>
            /// Compares this cell's top border with the bottom border of the cell at the same index
            /// in the previous row. If the previous row has fewer cells, this cell's own top border
            /// is used.
            /// </summary>
            private float GetTopBorderOffset(int cellIndex, int rowIndex)
            {
                BorderCollection borders = cell.CellFormat.Borders;
                if (borders.NoBorder)
                {
                    borders = cell.OwnerRow.RowFormat.Borders;
                }

                float offset = borders.Top.LineWidth / 2;
                if (rowIndex == 0)
                    offset = borders.Top.LineWidth / 2;

                if (rowIndex > 0)
                {
                    if(cellIndex < cell.OwnerRow.OwnerTable.Rows[rowIndex - 1].Cells.Count)
                    {
                        
                        if (borders.Top.LineWidth < cell.OwnerRow.OwnerTable.Rows[rowIndex - 1].Cells[cellIndex].CellFormat.Borders.Bottom.LineWidth)
                        {
                            offset = cell.OwnerRow.OwnerTable.Rows[rowIndex - 1].Cells[cellIndex].CellFormat.Borders.Bottom.LineWidth / 2;
                        }
                        else
                        {
                            offset = borders.Top.LineWidth / 2;
                        }
                    }
                }
                return offset;
            }

            /// <summary>
            /// Compares this cell's right border with the left border of the next cell that is not
            /// a horizontal merge continuation. Example: in a five-cell row where cells 2 and 3
            /// continue a merge, cell 1 is compared with cell 4. The last cell uses its own right
            /// border.
            /// </summary>
            private float GetRightBorderOffset(int cellIndex, int lastCellIndex)
            {
                BorderCollection borders = cell.CellFormat.Borders;
                if (borders.NoBorder)
                {
                    borders = cell.OwnerRow.RowFormat.Borders;
                }

                float offset = borders.Right.LineWidth / 2;
                int nextCellIndex = GetNextUnmergedCellIndex(cellIndex, lastCellIndex);

                if (cellIndex < lastCellIndex)
                {
                    if (borders.Right.LineWidth <= cell.OwnerRow.Cells[nextCellIndex].CellFormat.Borders.Left.LineWidth)
                        offset = cell.OwnerRow.Cells[nextCellIndex].CellFormat.Borders.Left.LineWidth / 2;
                    else
                        offset = borders.Right.LineWidth / 2;
                }
                if (cellIndex == lastCellIndex)
                    offset = borders.Right.LineWidth / 2;

                return offset;
            }
            
            /// <summary>
            /// Compares this cell's bottom border with the top border of the same column in the
            /// next row that does not continue a vertical merge. In the last row, or when that row
            /// is too short, this cell's own bottom border is used.
            /// </summary>
            private float GetBottomBorderOffset(int cellIndex, int lastCellIndex, int rowIndex, int lastRowIndex)
            {
                BorderCollection borders = cell.CellFormat.Borders;
                if (borders.NoBorder)
                {
                    borders = cell.OwnerRow.RowFormat.Borders;
                }

                float offset = borders.Bottom.LineWidth / 2;
                int nextRowIndex = GetNextUnmergedRowIndex(cellIndex, rowIndex, lastRowIndex);

                if (rowIndex < lastRowIndex)
                {
                    if(cellIndex < cell.OwnerRow.OwnerTable.Rows[nextRowIndex].Cells.Count)
                    {
                        
                        if (borders.Bottom.LineWidth <= cell.OwnerRow.OwnerTable.Rows[nextRowIndex].Cells[cellIndex].CellFormat.Borders.Top.LineWidth)
                        {
                            offset = cell.OwnerRow.OwnerTable.Rows[nextRowIndex].Cells[cellIndex].CellFormat.Borders.Top.LineWidth / 2;
                        }
                        else
                        {
                            offset = borders.Bottom.LineWidth / 2;
                        }
                    }
                }
                if (rowIndex == lastRowIndex)
                {
                    offset = borders.Bottom.LineWidth / 2;
                }
                return offset;
            }

            /// <summary>
            /// Returns the first later index whose HorizontalMerge is not Continue. If every later
            /// cell continues the merge, cellIndex itself comes back, and GetRightBorderOffset then
            /// compares the cell with its own left border.
            /// </summary>
            private int GetNextUnmergedCellIndex(int cellIndex, int lastCellIndex)
            {
                for (int i = cellIndex + 1; i < lastCellIndex + 1; i++)
                {
                    if (cell.OwnerRow.Cells[i].CellFormat.HorizontalMerge != CellMerge.Continue)
                        return i;
                }
                return cellIndex;
            }

            /// <summary>
            /// A later row that has no cell at this index counts as not merged and is returned
            /// right away. If every later row continues the vertical merge, rowIndex itself is
            /// returned.
            /// </summary>
            private int GetNextUnmergedRowIndex(int cellIndex, int rowIndex, int lastRowIndex)
            {
                for (int i = rowIndex + 1; i < lastRowIndex + 1; i++)
                {
                    if (cellIndex < cell.OwnerRow.OwnerTable.Rows[i].Cells.Count)
                    {
                        if (cell.OwnerRow.OwnerTable.Rows[i].Cells[cellIndex].CellFormat.VerticalMerge != CellMerge.Continue)
                            return i;
                    }
                    else
                        return i;
                }
                return rowIndex;
            }

            /// <summary>
            /// A padding of -0.05 is a marker, and a value equal to the default that IsSet reports
            /// as not set also counts as unset. Either one means inherit from the row, then the
            /// table, then 5.4 pt. Any other value is used as it is.
            /// </summary>
            private float GetLeftPadding()
            {
                float leftPadding = cell.CellFormat.Paddings.Left;

                // Example: a Left of 5.4 that IsSet reports as not set, no row key and a table
                // Left of 3 give 3. A Left of 5.4 that IsSet reports as set stays 5.4.
                if (cell.CellFormat.Paddings.Left == -0.05f || (cell.CellFormat.Paddings.Left == 5.4f && !cell.CellFormat.Paddings.IsSet(PaddingMargin.Left)))
                {
                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Left))
                    {
                        leftPadding = cell.OwnerRow.RowFormat.Paddings.Left;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Left))
                    {
                        leftPadding = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Left;
                    }
                    else
                    {//default value for Microsoft word
                        leftPadding = 5.4f;
                    }
                }

                return leftPadding;
            }

            private float GetRightPadding()
            {
                float rightPadding = cell.CellFormat.Paddings.Right;
                if (cell.CellFormat.Paddings.Right == -0.05f || (cell.CellFormat.Paddings.Right == 5.4f && !cell.CellFormat.Paddings.IsSet(PaddingMargin.Right)))
                {
                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Right))
                    {
                        rightPadding = cell.OwnerRow.RowFormat.Paddings.Right;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Right))
                    {
                        rightPadding = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Right;
                    }
                    else
                    {//default value for Microsoft word
                        rightPadding = 5.4f;
                    }
                }
                return rightPadding;
            }

            private float GetTopPadding()
            {
                float topPadding = cell.CellFormat.Paddings.Top;
                // For top and bottom, the unset test looks for 0 instead of 5.4, and the final
                // fallback is also 0.
                if (cell.CellFormat.Paddings.Top == -0.05f || (cell.CellFormat.Paddings.Top == 0 && !cell.CellFormat.Paddings.IsSet(PaddingMargin.Top)))
                {
                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Top))
                    {
                        topPadding = cell.OwnerRow.RowFormat.Paddings.Top;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Top))
                    {
                        topPadding = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Top;
                    }
                    else
                    {//default value for Microsoft word
                        topPadding = 0;
                    }
                }

                return topPadding;
            }

            private float GetBottomPadding()
            {
                float bottomPadding = cell.CellFormat.Paddings.Bottom;
                if (cell.CellFormat.Paddings.Bottom == -0.05f || (cell.CellFormat.Paddings.Bottom == 0f && !cell.CellFormat.Paddings.IsSet(PaddingMargin.Bottom)))
                {
                    if (cell.OwnerRow.RowFormat.Paddings.HasKey(PaddingMargin.Bottom))
                    {
                        bottomPadding = cell.OwnerRow.RowFormat.Paddings.Bottom;
                    }
                    else if (cell.OwnerRow.OwnerTable.TableFormat.Paddings.HasKey(PaddingMargin.Bottom))
                    {
                        bottomPadding = cell.OwnerRow.OwnerTable.TableFormat.Paddings.Bottom;
                    }
                    else
                    {//default value for Microsoft word
                        bottomPadding = 0f;
                    }
                }

                return bottomPadding;
            }
        }
        /// <summary>
        /// This is the same collection that Release clears and then sets to null.
        /// </summary>
        protected override INodeCollection WidgetCollection 
        {
            get
            {
                return c_DO0;
            }
        }
        /// <summary>
        /// Drawing is handed to the renderer's c_YN2 method together with this cell and its layout
        /// context.
        /// </summary>
        void ILayoutWidget.Draw(DocumentRenderer visitor, LaidOutWidget context)
        {
            visitor.c_YN2(this, context);
        }
      
        /// <summary>
        /// Initialize layout information.
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            // Makes sure the cell has at least one paragraph before layout, so laying out an empty
            // cell adds a paragraph to it.
            if (this.Paragraphs.Count == 0)
            {
                this.AddParagraph();
            }
            c_T41 = new CellLayoutInfo(this);
        }
    }

}

/// <summary>
/// Holds the layout values for one row or one cell. Cells use the constructor that takes a layout
/// kind, and TableRow uses the one that takes an exact-height flag and a height.
/// </summary>
internal class TableLayoutInfo : TableLayoutInfoBase
{
    byte verticalAlignment;
    double rowHeight;
    bool secondaryFlag;
    float auxValue;

    public bool IsHorizontalMergeStart
    {
        get 
        {
            return horizontalMergeStart;
        }
        set 
        {
            horizontalMergeStart = value;
        }
    }
    public bool IsHorizontalMergeContinue
    {
        get 
        {
            return horizontalMergeContinue;
        }
        set 
        {
            horizontalMergeContinue = value;
        }
    }
    /// <summary>
    /// Set by the row constructor from its flag. The cell constructor leaves it false.
    /// </summary>
    public bool IsExactHeight
    {
        get 
        {
            return exactHeight;
        }
        set 
        {
            exactHeight = value;
        }
    }
    public bool AuxFlag
    {
        get 
        {
            return auxFlag;
        }
        set 
        {
            auxFlag = value;
        }
    }
    public bool IsVerticalMergeStart
    {
        get 
        {
            return verticalMergeStart;
        }
        set 
        {
            verticalMergeStart = value;
        }
    }
    public bool IsVerticalMergeContinue
    {
        get 
        {
            return verticalMergeContinue;
        }
        set 
        {
            verticalMergeContinue = value;
        }
    }

    public bool SecondaryFlag
    {
        get 
        {
            return secondaryFlag;
        }
        set 
        {
            secondaryFlag = value;
        }
    }
    public float AuxValue
    {
        get 
        {
            return auxValue;
        }
        set 
        {
            auxValue = value;
        }
    }
    /// <summary>
    /// A double field that the row constructor fills from a float height.
    /// </summary>
    public double RowHeight
    {
        get 
        {
            return rowHeight;
        }
        set 
        {
            rowHeight = value;
        }
    }
    public byte CellVerticalAlignment
    {
        get 
        {
            return verticalAlignment;
        }
        set 
        {
            verticalAlignment = value;
        }
    }

    bool verticalMergeContinue;
    bool verticalMergeStart;
    bool auxFlag;
    bool exactHeight;
    bool horizontalMergeContinue;
    bool horizontalMergeStart;
    /// <summary>
    /// Leaves exactHeight false and rowHeight at 0. Only the layout kind is passed to the base
    /// class.
    /// </summary>
    public TableLayoutInfo(c_Q3A layoutKind): base (layoutKind)
    {

    }
    /// <summary>
    /// Calls the base constructor that takes no arguments, so no layout kind is given here.
    /// </summary>
    public TableLayoutInfo(bool isExactHeight, float height)
    {
        exactHeight = isExactHeight;
        rowHeight = height;
    }
}
