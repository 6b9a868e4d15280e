using System;
using System.Collections.Generic;

namespace ComponentPro.Word
    {
       /// <summary>
		/// Represents a row of a table in a Word document.
		/// </summary>
		public partial class TableRow : WidgetBase, ICompositeNode, INode, ILayoutWidget
		{
        /// <summary>
        /// Defaults to true, from the field initializer.
        /// </summary>
        internal bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

/// <summary>
        /// Gets child nodes of this TableRow.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public NodeCollection ChildNodes
        {
            get { return cells; }
        }
#endif
        
        /// <summary>
        /// Gets node type of this TableRow.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get { return NodeType.TableRow; }
        }
#endif
        
        /// <summary>
        /// Gets/Sets collection of cells in the row.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public CellCollection Cells
        {
            get
            {
                return cells;
            }
            
            set
            {
                cells = value;
            }
        }
#endif

        /// <summary>
        /// Gets/Sets height type of the row.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableRowHeightType HeightType
        {
            // Auto is never returned. A positive Height reads as AtLeast, and zero or a negative
            // Height reads as Exactly.
            get
            {
                if (heightType == TableRowHeightType.Auto)
                {
                    return (this.Height > 0 ? TableRowHeightType.AtLeast : TableRowHeightType.Exactly);
                }
                return heightType;
            }

            set
            {
                // Compares against the derived type, so setting Auto on a row that already reads
                // as AtLeast or Exactly still changes the stored type.
                if (this.HeightType !=value)
                {
                	// When PropertySprms is set, the height sign is flipped and IsChanged is marked. This
                	// keeps the sign in step with the AtLeast/Exactly rule in the getter.
                	if(rowFormat.PropertySprms != null)
                	{
                		rowFormat.IsChanged = true;
                		Height *= -1;
                	}

                    heightType = value;
                }
            }
        }
#endif
        
        /// <summary>
        /// Gets RowFormat instance for setting/gettings formatting attributes of the TableRow.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public RowFormat RowFormat
        {
            get
            {
                return rowFormat;
            }
        }
#endif

        /// <summary>
        /// Gets/Sets height of the row in points.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public float Height
        {            
            get
            {
                return rowFormat.c_PYL;
            }
            set
            {
                rowFormat.c_PYL = value;
            }
        }
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private bool isHeader;
#endif
        /// <summary>
        /// Specifies if this row is Header.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool IsHeader
        {
        	get{ return isHeader; }
        	set{ isHeader = value; }
        }
#endif
        
        /// <summary>
        /// Gets the Table object owning this Row.
        /// </summary>
        internal Table OwnerTable
        {
            get
            {
                return Owner as Table;
            }
        }
        
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private CellCollection cells;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private RowFormat rowFormat;
#endif
        
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private byte[] internalData;
#endif
        internal byte[] InternalData 
        {
            get
            {
                return internalData;
            }
            set
            {
                internalData = value;
            }
        }
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private TableRowHeightType heightType;
#endif
        internal CharacterFormat RowCharacterFormat
        {
            get { return characterFormat; }
        }
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private CharacterFormat characterFormat;
#endif
        /// <summary>
        /// Initializes a new instance of the TableRow class, belonging to the given Word document.
        /// </summary>
        /// <param name="document">WordDocument Object.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableRow(WordDocument document) : base(document, null)
        {
        	cells = new CellCollection(this);
            characterFormat = new CharacterFormat(Document);
            rowFormat = new RowFormat();
            rowFormat.c_DNW(this);
        }
#endif
        /// <summary>
        /// Creates a new node that is a clone of this node.
        /// </summary>
        /// <returns>Cloned TableRow.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public TableRow Clone()
		{
			return (TableRow)c_NV1();
		}
#endif
		
		/// <summary>
        /// Appends a cell to the end of this row.
        /// </summary>  
        /// <returns>New TableCell.</returns>     
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableCell AddCell()
        {
        	return AddCell(true);
        }
#endif

        /// <summary>
        /// Appends a cell to the end of this row.
        /// </summary>
        /// <param name="isCopyFormat">Determine is need to copy a previous Cell format to new cell.</param>     
        /// <returns>New TableCell.</returns>      
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableCell AddCell(bool isCopyFormat)
        {
            TableCell cell = new TableCell(Document);
            TableRow previousRow = this.PreviousSibling as TableRow;
            TableCell previousCell = null;
            // The template is the cell at the same index in the previous row, and only if that row
            // has enough cells.
            if (previousRow != null && previousRow.Cells.Count > this.Cells.Count)
            {
                previousCell = previousRow.Cells[this.Cells.Count];
            }
			
			//must do,cell in next row may different with this row either in number and format.
			if (isCopyFormat && previousCell != null)
			{
                cell.CellFormat.c_MMW(previousCell.CellFormat);
                cell.Width = previousCell.Width;
			}
			else if (isCopyFormat && previousCell == null)
			{
			    cell.CellFormat.c_MMW(this.rowFormat);
			}
			            
            this.Cells.Add(cell);
            return cell;
        }
#endif

        /// <summary>
        /// Gets the row`s Index.
        /// </summary>
        /// <returns>Row`s index.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int GetRowIndex()
        {
            return c_WMW();
        }
#endif

        /// <summary>
        /// Creates a copy of object.
        /// </summary>
        /// <returns>Returns copy of this table row.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object c_NV1()
        {         
            // Formats and internal data are rebuilt so that the clone and this row share no
            // mutable state.
            TableRow clone = (TableRow)base.c_NV1();           
            clone.characterFormat = new CharacterFormat(Document);
            clone.characterFormat.c_MMW(RowCharacterFormat);
            clone.rowFormat = new RowFormat(Document);
            clone.rowFormat.c_MMW(this.RowFormat);
            // The owner is assigned after c_MMW so the clone's format ends up pointing at the
            // clone.
            clone.rowFormat.c_DNW(clone);
            // The byte array is copied rather than shared, so later changes to either row's data
            // stay separate.
            if (InternalData != null)
            {
                clone.internalData = new byte[InternalData.Length];
                InternalData.CopyTo(clone.internalData, 0);
            }
            clone.cells = new CellCollection(clone);
            // The cells are copied into a new collection owned by the clone.
            Cells.CopyNodesTo(clone.cells);
            return clone;
        }
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_WNW(WordDocument document, OwnerHolder ownerHolder)
        {
            Node node = null;
            for (int i = 0, count = ChildNodes.Count; i < count; i++)
            {
                node = ChildNodes[i] ;
                node.c_WNW(document, ownerHolder);
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void EnsureFormatOwner()
        {
            if ((object)this.RowFormat.c_NLW != (object)this)
            {
                this.RowFormat.c_DNW(this);
            }
        }
#endif

        /// <summary>
        /// Converts the state of revision
        /// </summary>
        internal void ApplyRevision()
        {
             // Runs only while TableProperties is set. Clearing TableProperties and PropertySprms at the end makes a second
             // call do nothing.
             if (this.RowFormat.TableProperties != null)
             {
                 c_B0A.c_JP2(this.RowFormat.TableProperties, this);
                 c_B0A.c_TFX(this.RowFormat.TableProperties, this, true);
                 this.RowFormat.LoadAllSprmValues();
                 this.RowFormat.IsChanged = true;
                 this.RowFormat.PropertySprms = null;
                 this.RowFormat.TableProperties = null;
             }
        }

        /// <summary>
        /// Releases all resources used by this row.
        /// </summary>
        internal void Release()
        {
            // Each cell releases its own formats and children before the collection itself is
            // dropped.
            if (cells != null && cells.Count > 0)
            {
                int count = cells.Count;
                TableCell cell = null;
                for (int i = 0; i < count; i++)
                {
                    cell = cells[i];
                    cell.Release();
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
    
        private bool primaryMark;
        private bool secondaryMark;

        internal bool PrimaryMark
        {
            get
            {
                // True when set directly or when the row's character format has c_O3W set.
                // Clearing the field does not override the format.
                return primaryMark || this.RowCharacterFormat.c_O3W;
            }

            set
            {
               primaryMark = value;
            }
        }

        internal bool SecondaryMark
        {
            get
            {
                return secondaryMark || this.RowCharacterFormat.c_P3W;
            }

            set
            {
                secondaryMark = value;
            }
        }

        private bool isMarked;
        internal bool IsMarked
        {
            get
            {
                return isMarked;
            }
            set
            {
                isMarked = value;
            }
        }
        internal RowFormat alternateRowFormat;
        
        internal RowFormat AlternateRowFormat
        {
            get
            {
                // Created on first use. Unlike the cell version, no owner is assigned here.
                if (alternateRowFormat == null)
                {
                    alternateRowFormat = new RowFormat();
                }
                return alternateRowFormat;
            }
        }

        internal bool enabled = true;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_LU1()
        {
            this.c_K1A.SetStoreValue("cells", Cells);
            this.c_K1A.SetStoreValue("character-format", RowCharacterFormat);
            this.c_K1A.SetStoreValue("table-format", this.RowFormat);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_GU1(INodeElementWriter writer)
        {
            if (InternalData != null)
                writer.WriteBase64("internal-data", InternalData);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override bool c_JU1(INodeXmlReader reader)
        {
            bool b = base.c_JU1(reader);
            if (reader.LocalName == "internal-data")
            {
                InternalData = reader.ReadBase64();
                b= true;
            }
            return b;
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            // IsHeader is written before the c_UN2 check, so it is kept even when the rest of the
            // row format is skipped.
            if (IsHeader)
                writer.WriteAttribute("IsHeader", IsHeader);

            if (rowFormat.c_UN2())
                return;

            // Any non-zero height is written, negative ones included. HeightType is also written,
            // so the type can be rebuilt from it.
            if (this.Height != 0)
            {
                writer.WriteAttribute("RowHeight", this.Height);
            }
            writer.WriteAttribute("HeightType", this.HeightType);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XT1(INodeAttributeReader reader)
        {
            // Height has to be read before HeightType, because the HeightType setter may negate
            // the height that is already loaded.
            if (reader.HasAttribute("RowHeight"))
            {
                this.Height = reader.ReadSingle("RowHeight");
            }
            if (reader.HasAttribute("IsHeader"))
            {
                this.IsHeader = reader.ReadBoolean("IsHeader");
            }
            if (reader.HasAttribute("HeightType"))
            {
                HeightType = (TableRowHeightType)reader.ReadEnum("HeightType", typeof(TableRowHeightType));
            }
        }
#endif
        
        /// <summary>
        /// Initialize layout information.
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            // Only a stored Exactly counts as exact here. Auto is not converted the way the
            // HeightType getter converts it.
            c_T41 = new TableLayoutInfo(this.heightType == TableRowHeightType.Exactly, this.Height);

            InitLayoutSpacing();
        }
        void ILayoutWidget.Draw(DocumentRenderer visitor, LaidOutWidget context)
        {
            visitor.c_QP2(this, context);   
        }

        /// <summary>
        /// A quarter of the cell spacing is added to half of each border width to get the padding.
        /// Example: CellSpacing 2 and a 1 pt border give 0.5 + 0.5 = 1 pt. The margin gets the half
        /// border alone.
        /// </summary>
        private void InitLayoutSpacing()
        {
            float spacing = this.RowFormat.CellSpacing / 4;
            float leftIndent = this.RowFormat.LeftIndent;

            // With a CellSpacing of -1 or less, the padding and margin are not set here.
            if (this.RowFormat.CellSpacing > -1)
            { 
                BorderCollection borders = this.RowFormat.Borders;
                float left = borders.Left.LineWidth/2;
                float top = borders.Top.LineWidth/2;
                float right = borders.Right.LineWidth/2;
                float bottom = borders.Bottom.LineWidth/2;
                Spacings padding = c_T41.Paddings;
                padding.Left = left + spacing;
                padding.Top = top + spacing;
                padding.Right = right + spacing;
                padding.Bottom = bottom + spacing;

                Spacings margin = c_T41.Margins;
                margin.Left = left;
                margin.Top = top;
                margin.Right = right;
                margin.Bottom = bottom;
            }      
             
            // The left indent is added to the left margin whether or not the spacing block ran.
            c_T41.Margins.Left += leftIndent;
            
             c_T41.c_RP2 = true;
        }
		}
            
    }
