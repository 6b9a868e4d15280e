
namespace ComponentPro.Word
{
    internal partial class TableStyle : Style
    {
        private ParagraphFormat _paragraphFormat;
        private TableStyleCellFormat _lzaFormat;
        private TableStyleRowFormat _nzaFormat;
        private TableStyleTableFormat _ozaFormat;
        private TableStyleOverrideType _definition;

        internal ParagraphFormat c_VCY
        {
            get
            {
                return _paragraphFormat;
            }
        }

        internal TableStyleCellFormat c_QCY
        {
            get
            {
                return _lzaFormat;
            }
        }

        internal TableStyleRowFormat c_OCY
        {
            get
            {
                return _nzaFormat;
            }
        }

        internal TableStyleTableFormat c_LCY
        {
            get
            {
                return _ozaFormat;
            }
        }

        internal TableStyleOverrideType c_HT4
        {
            get
            {
                return _definition;
            }
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override StyleType StyleType
        {
            get
            {
                return StyleType.TableStyle;
            }
        }
#endif

        /// <summary>
        /// Each of the four formats is created on the same document and given this style through
        /// c_DNW.
        /// </summary>
        internal TableStyle(TableStyleOverrideType definition, WordDocument doc)
            : base(doc)
        {
            _definition = definition;
            _paragraphFormat = new ParagraphFormat(Document);
            _paragraphFormat.c_DNW(this);
            _lzaFormat = new TableStyleCellFormat(Document);
            _lzaFormat.c_DNW(this);
            _nzaFormat = new TableStyleRowFormat(Document);
            _nzaFormat.c_DNW(this);
            _ozaFormat = new TableStyleTableFormat(Document);
            _ozaFormat.c_DNW(this);
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override IStyle Clone()
        {
            return (TableStyle)c_NV1();
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object c_NV1()
        {
            // Fresh format instances replace the ones base.c_NV1 left in the fields, so the copy
            // never shares these four objects with this style. c_MMW fills each new instance from
            // this style's matching format.
            TableStyle style = (TableStyle)base.c_NV1();
            style._paragraphFormat = new ParagraphFormat(Document);
            style._paragraphFormat.c_MMW(c_VCY);
            style._paragraphFormat.c_DNW(style);
            style._lzaFormat = new TableStyleCellFormat(Document);
            style._lzaFormat.c_MMW(c_QCY);
            style._lzaFormat.c_DNW(style);
            style._nzaFormat = new TableStyleRowFormat(Document);
            style._nzaFormat.c_MMW(c_OCY);
            style._nzaFormat.c_DNW(style);
            style._ozaFormat = new TableStyleTableFormat(Document);
            style._ozaFormat.c_MMW(c_LCY);
            style._ozaFormat.c_DNW(style);
            return style;
        }
#endif

        /// <summary>
        /// Base cleanup runs first, then each format. The null checks and the nulling make a
        /// repeated call skip formats already released.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_ZNB()
        {
            base.c_ZNB();
            if (_paragraphFormat != null)
            {
                _paragraphFormat.c_ZNB();
                _paragraphFormat = null;
            }
            if (_lzaFormat != null)
            {
                _lzaFormat.c_ZNB();
                _lzaFormat = null;
            }
            if (_nzaFormat != null)
            {
                _nzaFormat.c_ZNB();
                _nzaFormat = null;
            }
            if (_ozaFormat != null)
            {
                _ozaFormat.c_ZNB();
                _ozaFormat = null;
            }
        }
#endif
    }
}
