using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ComponentPro;

namespace ComponentPro.Word 
{
	// Summary:
	//     Represents a style object in the table style collection.
	internal partial class TableStyle : Style, ITableStyle, IStyle
	{
		private ParagraphFormat _pf;
		private TablePropertiesEditor _tpe;
		private TableCellPropertiesEditor _tcpe;
		private TableRowPropertiesEditor _trpe;

		// Summary:
		//     Gets the paragraph format applied to the table style.
		//
		// Returns:
		//     A ParagraphFormat object that contains the paragraph
		//     format.
		public ParagraphFormat ParagraphFormat
		{
			get { return _pf; }
		}

		// Summary:
		//     Gets the table editor that is applied to the table style.
		//
		// Returns:
		//     The table editor that is applied to the table style.
		public TablePropertiesEditor TableEditor
		{
			get { return _tpe; }
		}

		// Summary:
		//     Gets the table cell editor that is applied to the table style.
		//
		// Returns:
		//     The table cell editor that is applied to the table style.
		public TableCellPropertiesEditor TableCellEditor
		{
			get { return _tcpe; }
		}

		// Summary:
		//     Gets the table row editor that is applied to the table style.
		//
		// Returns:
		//     The table row editor that is applied to the table style.
		public TableRowPropertiesEditor TableRowEditor
		{
			get { return _trpe; }
		}

		internal new TableStyle c_P4W
		{
			// Gives null when the base value is missing or not a TableStyle.
			get { return base.c_P4W as TableStyle; }
		}

		public override StyleType StyleType
		{
			get
			{
				return StyleType.TableStyle;
			}
		}

        internal Dictionary<TableStyleOverrideType, ConditionalTableStyle> ConditionalStyles
        {
            get { return _conditionalStyles; }
        }

		#region Member Variables

		private Dictionary<TableStyleOverrideType, ConditionalTableStyle> _conditionalStyles = new Dictionary<TableStyleOverrideType, ConditionalTableStyle>();

		#endregion

		// constructor
		internal TableStyle(WordDocument document)
			: base(document)
		{
			_pf = new ParagraphFormat(Document);
			// Each settings object takes this style as its parent.
			_pf._SetParent(this);

			_tpe = new TablePropertiesEditor(Document);
			_tpe._SetParent(this);

			_tcpe = new TableCellPropertiesEditor(Document);
			_tcpe._SetParent(this);

			_trpe = new TableRowPropertiesEditor(Document);
			_trpe._SetParent(this);
		}

		internal ConditionalTableStyle AddConditionalStyle(TableStyleOverrideType type)
		{
			ConditionalTableStyle conditionalStyle = new ConditionalTableStyle(type, Document);
			// Dictionary.Add throws ArgumentException if this type already has a conditional
			// style, so each type can be added only once.
			_conditionalStyles.Add(type, conditionalStyle);
			return conditionalStyle;
		}

		#region Implementation

        public override void ApplyBaseStyle(string styleName)
        {
            // The base call runs first because c_P4W is read from the base class after it. With no
            // table base style, the settings here are left as they are.
            base.ApplyBaseStyle(styleName);
            if (c_P4W != null)
            {
                _pf.c_KZX(c_P4W._pf);
                _tpe.c_KZX(c_P4W._tpe);
                _tcpe.c_KZX(c_P4W._tcpe);
                _trpe.c_KZX(c_P4W._trpe);
            }
        }

		public override IStyle Clone()
		{
			return (TableStyle)c_NV1();
		}

        internal override object c_NV1()
        {
            // Each settings object is rebuilt and re-parented below, so the clone never shares
            // them with this style and edits to one stay out of the other.
            TableStyle clone = (TableStyle)base.c_NV1();
            clone._conditionalStyles = new Dictionary<TableStyleOverrideType, ConditionalTableStyle>(_conditionalStyles);

            clone._pf = new ParagraphFormat(Document);
            clone._pf.c_KZX(_pf);
            clone._pf._SetParent(clone);

            clone._tpe = new TablePropertiesEditor(Document);
            clone._tpe.c_KZX(_tpe);
            clone._tpe._SetParent(clone);

            clone._tcpe = new TableCellPropertiesEditor(Document);
            clone._tcpe.c_KZX(_tcpe);
            clone._tcpe._SetParent(clone);

            clone._trpe = new TableRowPropertiesEditor(Document);
            clone._trpe.c_KZX(_trpe);
            clone._trpe._SetParent(clone);

            return clone;
        }

        internal override void c_ZNB()
        {
            // The null checks let this run more than once. Afterwards the property getters return
            // null.
            base.c_ZNB();

            if (_pf != null)
            {
                _pf.c_ZNB();
                _pf = null;
            }
            if (_tpe != null)
            {
                _tpe.c_ZNB();
                _tpe = null;
            }
            if (_tcpe != null)
            {
                _tcpe.c_ZNB();
                _tcpe = null;
            }
            if (_trpe != null)
            {
                _trpe.c_ZNB();
                _trpe = null;
            }
        }

		#endregion
	}

}
