using System;
using System.Collections.Generic;
using System.Drawing;
namespace ComponentPro.Word
{
    /// <summary>
    /// A cell of a table row. Its content lives in the inherited Body, and it owns its own
    /// CellFormat and CharacterFormat, which cloning copies into new objects rather than sharing.
    /// </summary>
    public partial class TableCell : Body, ICompositeNode
    {
        // This copy's fields under its names: the other copy (048's c_DC5.cs) declares them.
        internal TextureStyle c_JN2 { get { return textureStyle; } set { textureStyle = value; } }
        internal float c_KN2 { get { return reservedValue; } set { reservedValue = value; } }
        internal const int c_ON2 = 13;
        internal byte c_MN2 { get { return propertyByte; } set { propertyByte = value; } }
        /// <summary>
        /// Both span values start at 1, so a new cell covers exactly one column.
        /// </summary>
        private int spanCount { get { return mergeInfo; } set { mergeInfo = value; } }
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private short gridSpan = 1;
#endif

        #region Variables
        internal int c_VUY { get { return internalIndex; } set { internalIndex = value; } }
        internal CellFormat c_FUY { get { return alternateCellFormat; } set { alternateCellFormat = value; } }
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private CellFormat cellFormat;
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private CharacterFormat characterFormat;
#endif
        internal Color c_YVN { get { return backColor; } set { backColor = value; } }
        private float percentValue { get { return relativeWidth; } set { relativeWidth = value; } }
        #endregion

        #region Properties

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public short GridSpan
        {
            get { return gridSpan; }
            internal set { gridSpan = value; }
        }
#endif
        internal int c_RV0
        {
            get { return spanCount; }
            set { spanCount = value; }
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get { return NodeType.TableCell; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableRow OwnerRow
        {
            get { return this.Owner as TableRow; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public CellFormat CellFormat
        {
            get { return cellFormat; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public float Width
        {
            get { return this.CellFormat.c_Q8U; }
            set { this.CellFormat.c_Q8U = value; }
        }
#endif

        /// <summary>
        /// The getter first runs ReadFormatProperty under key c_ON2, which rebinds the cell format
        /// to this cell if needed. The setter stores the byte locally before notifying the format.
        /// </summary>
        internal byte c_FX0
        {
            get
            {
                ReadFormatProperty(c_ON2);
                return c_MN2;
            }
            set
            {
                c_MN2 = value;
                WriteFormatProperty(c_ON2, value);
            }
        }

        internal Color c_WUN
        {
            get { return this.CellFormat.c_WUN; }
            set { this.CellFormat.c_WUN = value; }
        }

        internal TextureStyle c_AWX
        {
            get { return this.CellFormat.c_AWX; }
            set { this.CellFormat.c_AWX = value; }
        }

        internal CharacterFormat c_FLW
        {
            get { return characterFormat; }
        }

        /// <summary>
        /// A width of -1 or less counts as unset, and c_EU1 then leaves Width out of the output.
        /// </summary>
        internal bool c_RL2
        {
            get { return Width > -1f; }
        }

        internal float c_JWX
        {
            get
            {
                return percentValue;
            }
            set
            {
                percentValue = value;
            }
        }

        /// <summary>
        /// Created on first access and bound to this cell before it is returned.
        /// </summary>
        internal CellFormat c_PVX
        {
            get
            {
                if (c_FUY == null)
                {
                    c_FUY = new CellFormat();
                    c_FUY.c_DNW(this);
                }
                return c_FUY;
            }
        }
        #endregion

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableCell(WordDocument document)
            : base(document, null)
        {
            cellFormat = new CellFormat();
            cellFormat.c_DNW(this);

            characterFormat = new CharacterFormat(this.Document);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Node Clone()
        {
            return (Node)this.c_NV1();
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int GetCellIndex()
        {
            return this.c_WMW();
        }
#endif

        /// <summary>
        /// The copy gets fresh format objects bound to the copy first and filled with this cell's
        /// values second. Editing either cell's formats therefore never affects the other.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object c_NV1()
        {
            TableCell cell = (TableCell)base.c_NV1();
            cell.cellFormat = new CellFormat();
            cell.cellFormat.c_DNW(cell);
            cell.cellFormat.c_MMW(cellFormat);

            cell.characterFormat = new CharacterFormat(Document);
            cell.characterFormat.c_MMW(this.c_FLW);
            return cell;
        }
#endif

        /// <summary>
        /// Forwards the document and owner holder to every child. The count is read once, before
        /// the loop.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_WNW(WordDocument document, OwnerHolder ownerHolder)
        {
            Node node;
            for (int i = 0, count = this.ChildNodes.Count; i < count; i++)
            {
                node = this.ChildNodes[i];
                node.c_WNW(document, ownerHolder);
            }
        }
#endif

        private void ReadFormatProperty(int propertyKey)
        {
            EnsureFormatOwner();
            this.CellFormat.EnsurePropertyUpdated(propertyKey);
        }
        private void WriteFormatProperty(int propertyKey, object value)
        {
            this.CellFormat.c_SN2(propertyKey);
        }
        /// <summary>
        /// Rebinds only when the format's c_NLW is not already this cell.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void EnsureFormatOwner()
        {
            if (this.CellFormat.c_NLW as TableCell != this)
            {
                this.CellFormat.c_DNW(this);
            }
        }
#endif

        /// <summary>
        /// Finds the body item that follows this cell. That is the first item of the next sibling
        /// cell, or what follows it when that cell is empty. After the last cell it scans the later
        /// rows, then defers to the owning table. The result is null when the cell has no row, or
        /// when the last row has no table.
        /// </summary>
        internal BodyItem c_O21()
        {
            BodyItem bodyItem = null;
            if (NextSibling == null)
            {
                if (this.OwnerRow == null)
                    return null;
                if (this.OwnerRow.NextSibling == null)
                {
                    if (this.OwnerRow.c_APW != null)
                        return this.OwnerRow.c_APW.c_O21();
                    else
                        return null;
                }
                // The first item of the first non-empty cell in any later row wins.
                TableRow nextRow = this.OwnerRow;
                while (nextRow.NextSibling != null)
                {
                    nextRow = nextRow.NextSibling as TableRow;
                    foreach (TableCell cell in nextRow.Cells)
                    {
                        if (cell.c_FTD.Count > 0)
                        {
                            bodyItem = cell.c_FTD[0];
                            return bodyItem;
                        }
                    }
                }
                return this.OwnerRow.c_APW.c_O21();

            }
            TableCell nextCell = NextSibling as TableCell;
            if (nextCell.c_FTD.Count > 0)
                return nextCell.c_FTD[0];
            return nextCell.c_O21();
        }

        /// <summary>
        /// Releases the formats and the child items and drops the references, so the cell cannot be
        /// used afterwards. Each item is released before the list is cleared.
        /// </summary>
        internal void c_ZNB()
        {
            if (this.characterFormat != null)
            {
                this.characterFormat.c_ZNB();
                this.characterFormat = null;
            }
            if (this.c_DO0 != null)
            {
                foreach (BodyItem item in this.c_DO0)
                {
                    item.c_ZNB();
                }
                this.c_DO0.Clear();
                this.c_DO0 = null;
            }
            if (cellFormat != null)
            {
                cellFormat.c_ZNB();
                cellFormat = null;
            }
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_LU1()
        {
            base.c_LU1();

            // Registers the two formats under the names "cell-format" and "character-format",
            // after the base parts.
            this.c_K1A.SetStoreValue("cell-format", this.CellFormat);
            this.c_K1A.SetStoreValue("character-format", this.c_FLW);
        }
#endif

        /// <summary>
        /// Base data is written first. When c_UN2 on c_D3Z is true, nothing cell-specific follows.
        /// ForeColor is skipped when it is Color.Empty, but Texture is always written.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);

            if (this.CellFormat.c_D3Z.c_UN2()) return;

            if (this.c_RL2)
                writer.WriteAttribute("Width", this.Width);
            if (this.c_WUN != Color.Empty)
                writer.WriteAttribute("ForeColor", this.c_WUN);
            writer.WriteAttribute("Texture", (Enum)this.c_AWX);
        }
#endif

        /// <summary>
        /// Each value is assigned only when its key is present, so missing keys keep the current
        /// values.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);

            if (reader.HasAttribute("Width"))
                this.Width = reader.ReadSingle("Width");

            if (reader.HasAttribute("ForeColor"))
                this.c_WUN = reader.ReadColor("ForeColor");

            if (reader.HasAttribute("Texture"))
                this.c_AWX = (TextureStyle)reader.ReadEnum("Texture", typeof(TextureStyle));
        }
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected override INodeCollection WidgetCollection
        {
            get { return this.c_DO0; }
        }
#endif

    }
    /// <summary>
    /// A table row that owns its cells, a RowFormat bound to the row, a CharacterFormat and an
    /// optional byte blob.
    /// </summary>
    public partial class TableRow : WidgetBase, ICompositeNode
    {
        #region Variables
        private CellCollection cells;

        private RowFormat rowFormat;
        private CharacterFormat characterFormat;
        private TableRowHeightType heightType;
        private bool isHeader;
        private byte[] internalData;
        internal RowFormat c_MWY;
        private bool ownFirstFlag;
        private bool ownSecondFlag;
        private bool stateFlag;
        #endregion

        #region Properties

        internal bool c_FP2
        {
            get { return c_EP2; }
            set { c_EP2 = value; }
        }

        public NodeCollection ChildNodes
        {
            get { return cells; }
        }

        public override NodeType NodeType
        {
            get { return NodeType.TableRow; }
        }

        public CellCollection Cells
        {
            get { return cells; }
            set { cells = value; }
        }

        /// <summary>
        /// A stored Auto is never reported. It reads as AtLeast when Height is positive and as
        /// Exactly otherwise. The setter compares against this reported value, so setting AtLeast
        /// on an Auto row of height 12 changes nothing. When PropertySprms is set, a change also negates
        /// Height, so 12 becomes -12.
        /// </summary>
        public TableRowHeightType HeightType
        {
            get
            {
                if (heightType == TableRowHeightType.Auto)
                    return Height > 0 ? TableRowHeightType.AtLeast : TableRowHeightType.Exactly;
                return heightType;
            }
            set
            {
                if (HeightType != value)
                {
                    if (rowFormat.PropertySprms != null)
                    {
                        rowFormat.IsChanged = true;
                        this.Height *= -1;
                    }
                    heightType = value;
                }
            }
        }

        public RowFormat RowFormat
        {
            get
            {
                return rowFormat;
            }
        }

        public float Height
        {
            get { return rowFormat.c_PYL; }
            set { rowFormat.c_PYL = value; }
        }

        public bool IsHeader
        {
            get { return isHeader; }
            set { isHeader = value; }
        }

        internal Table c_APW
        {
            get { return this.Owner as Table; }
        }

        internal byte[] c_AM2
        {
            get { return internalData; }
            set { internalData = value; }
        }

        internal CharacterFormat c_FLW
        {
            get { return characterFormat; }
        }

        internal RowFormat c_AYX
        {
            get
            {
                if (c_MWY == null)
                    c_MWY = new RowFormat();
                return c_MWY;
            }
        }

        /// <summary>
        /// Reads true when either the row's own flag or its character format's flag is set.
        /// </summary>
        internal bool c_O3W
        {
            get { return ownFirstFlag || c_FLW.c_O3W; }
            set { ownFirstFlag = value; }
        }

        internal bool c_P3W
        {
            get { return ownSecondFlag || c_FLW.c_P3W; }
            set { ownSecondFlag = value; }
        }

        internal bool c_SCX
        {
            get { return stateFlag; }
            set { stateFlag = value; }
        }

        #endregion
        /// <summary>
        /// Starts true, and c_FP2 reads and writes this same field.
        /// </summary>
        internal bool c_EP2 = true;

        public TableRow(WordDocument document)
            : base(document, null)
        {
            cells = new CellCollection(this);

            characterFormat = new CharacterFormat(Document);
            rowFormat = new RowFormat();
            rowFormat.c_DNW(this);
        }

        public TableRow Clone()
        {
            return (TableRow)this.c_NV1();
        }

        public TableCell AddCell()
        {
            return this.AddCell(true);
        }

        /// <summary>
        /// The format source is the cell at the same position in the previous row, because the new
        /// cell is appended at index Cells.Count. For a 2-cell row under a 4-cell row, that is the
        /// previous row's cell 2. Without such a cell, the row format's values are copied. When
        /// isCopyFormat is false, the cell keeps its defaults.
        /// </summary>
        public TableCell AddCell(bool isCopyFormat)
        {
            TableCell cell = new TableCell(this.Document);

            // copy format.
            TableRow previousRow = this.PreviousSibling as TableRow;
            TableCell cellForCopyFormat = null;
            if (previousRow != null && previousRow.Cells.Count > Cells.Count)
                cellForCopyFormat = previousRow.Cells[Cells.Count];

            if (isCopyFormat && cellForCopyFormat != null)
            {
                cell.CellFormat.c_MMW(cellForCopyFormat.CellFormat);
                cell.Width = cellForCopyFormat.Width;
            }
            else if (isCopyFormat && cellForCopyFormat == null)
            {
                cell.CellFormat.c_MMW(this.rowFormat);
            }

            Cells.Add(cell);
            return cell;
        }

        public int GetRowIndex()
        {
            return this.c_WMW();
        }

        /// <summary>
        /// The clone gets new formats, its own copy of the byte blob and a new cell collection
        /// owned by the clone. The cells are then copied into it.
        /// </summary>
        internal override object c_NV1()
        {
            TableRow row = (TableRow)base.c_NV1();

            row.characterFormat = new CharacterFormat(Document);
            row.characterFormat.c_MMW(c_FLW);
            row.rowFormat = new RowFormat(Document);
            row.rowFormat.c_MMW(this.RowFormat);
            row.rowFormat.c_DNW(row);
            
            if (this.c_AM2 != null)
            {
                row.internalData = new byte[c_AM2.Length];
                c_AM2.CopyTo(row.internalData, 0);
            }

            row.cells = new CellCollection(row);
            Cells.CopyNodesTo(row.cells);
            return row;
        }

        internal override void c_WNW(WordDocument document, OwnerHolder ownerHolder)
        {
            Node node;
            for (int i = 0, count = this.ChildNodes.Count; i < count; i++)
            {
                node = this.ChildNodes[i];
                node.c_WNW(document, ownerHolder);
            }
        }

        private void EnsureFormatOwner()
        {
            if (this.RowFormat.c_NLW as TableRow != this)
            {
                this.RowFormat.c_DNW(this);
            }
        }

        /// <summary>
        /// Runs only while TableProperties is pending. It removes the row using that value and then adds it
        /// back. Clearing PropertySprms and TableProperties afterwards keeps this from repeating.
        /// </summary>
        internal void c_KRW()
        {
            if (this.RowFormat.TableProperties != null)
            {
                // remove
                c_B0A.c_JP2(this.RowFormat.TableProperties, this);

                // add
                c_B0A.c_TFX(this.RowFormat.TableProperties, this, true);
                this.RowFormat.LoadAllSprmValues();
                this.RowFormat.IsChanged = true;
                this.RowFormat.PropertySprms = null;
                this.RowFormat.TableProperties = null;
            }
        }

        /// <summary>
        /// Every cell is released before the collection is cleared. The row cannot be used
        /// afterwards.
        /// </summary>
        internal void c_ZNB()
        {
            if (cells != null && cells.Count > 0)
            {
                int count = cells.Count;
                TableCell cell = null;
                for (int i = 0; i < count; i++)
                {
                    cell = cells[i];
                    cell.c_ZNB();
                    cell = null;
                }
                cells.Clear();
                cells = null;                
            }
            if (rowFormat != null)
            {
                rowFormat.c_ZNB();
                rowFormat = null;
            }
            if (characterFormat != null)
            {
                characterFormat.c_ZNB();
                characterFormat = null;
            }
        }

        internal override void c_LU1()
        {
            this.c_K1A.SetStoreValue("cells", this.Cells);
            this.c_K1A.SetStoreValue("character-format", this.c_FLW);
            this.c_K1A.SetStoreValue("table-format", this.RowFormat);
        }

        internal override void c_GU1(INodeElementWriter writer)
        {
            if (c_AM2 != null)
                writer.WriteBase64("internal-data", c_AM2);
        }

        /// <summary>
        /// Returns true when either the base handled the element or the element is "internal-data".
        /// </summary>
        internal override bool c_JU1(INodeXmlReader reader)
        {
            bool ok = base.c_JU1(reader);
            if (reader.LocalName == "internal-data")
            {
                c_AM2 = reader.ReadBase64();
                ok = true;
            }
            return ok;
        }

        /// <summary>
        /// IsHeader is written only when true, and before the c_UN2 early return, so it survives
        /// that return. HeightType goes through its getter, so Auto is never written.
        /// </summary>
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            if (this.IsHeader)
                writer.WriteAttribute("IsHeader", this.IsHeader);

            if (this.rowFormat.c_UN2()) return;

            if (Height != 0)
                writer.WriteAttribute("RowHeight", this.Height);
            writer.WriteAttribute("HeightType", (Enum)this.HeightType);

        }

        /// <summary>
        /// RowHeight is read before HeightType because the HeightType setter decides through the
        /// getter, which depends on Height, and may negate Height.
        /// </summary>
        internal override void c_XT1(INodeAttributeReader reader)
        {
            if (reader.HasAttribute("RowHeight"))
                this.Height = reader.ReadSingle("RowHeight");

            if (reader.HasAttribute("IsHeader"))
                this.IsHeader = reader.ReadBoolean("IsHeader");

            if (reader.HasAttribute("HeightType"))
                this.HeightType = (TableRowHeightType)reader.ReadEnum("HeightType", typeof(TableRowHeightType));
        }
    }


}
