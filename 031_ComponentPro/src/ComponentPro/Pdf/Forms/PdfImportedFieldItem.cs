using System.Drawing;
using ComponentPro.Pdf.Xfa;
using ComponentPro.Pdf.Objects;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Represents field item (widget) in the AcroForm.
    /// </summary>
    public class PdfImportedFieldItem
    {
        #region Fields
        /// <summary>
        /// An item has no state of its own beyond its index and widget dictionary; every styled
        /// property is read from the owner field.
        /// </summary>
        private PdfImportedStyledField ownerField;
        private int itemIndex;
        private PdfDictionaryObject itemDictionary;
        #endregion

        #region read-only Properties

        /// <summary>
        /// Gets field of this item instance.
        /// </summary>
        /// <value>A <see cref="PdfImportedStyledField"/> that represents field of the item.</value>
        protected PdfImportedStyledField Field { get { return ownerField; } }
        internal PdfImportedStyledField OwnerField { get { return ownerField; } }

        /// <summary>
        /// Gets PDF cross table instance.
        /// </summary>
        internal PdfCrossTable CrossTable { get { return OwnerField.CrossTable; } }
        internal PdfDictionaryObject DictionaryObject { get { return itemDictionary; } }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets item bounds.
        /// </summary>
        /// <value>A <see cref="RectangleF"/> that holds item bounds.</value>
        public RectangleF Bounds
        {
            // Temporarily points the field's DefaultIndex at this item, reads the value, then
            // restores it. The owner field is briefly changed, so concurrent use of the same field
            // is not supported.
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                RectangleF bounds = ownerField.Bounds;
                // Restoring the index keeps later field-level reads aimed at the previous widget.
                ownerField.DefaultIndex = previousIndex;
                return bounds;
            }
            set
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                // Setting bounds goes through the field in the same way, so the write lands on
                // this item's widget.
                ownerField.Bounds = value;
                ownerField.DefaultIndex = previousIndex;
            }
        }

        /// <summary>
        /// Gets or sets item location.
        /// </summary>
        /// <value>A <see cref="PointF"/> that represent item location.</value>
        public PointF Location
        {
            get { return Bounds.Location; }
            // Keeps the current size and moves only the origin.
            set { Bounds = new RectangleF(value, this.Bounds.Size); }
        }

        /// <summary>
        /// Gets or sets item size.
        /// </summary>
        /// <value>A <see cref="SizeF"/> that represent item size.</value>
        public SizeF Size
        {
            get { return Bounds.Size; }
            // Keeps the current origin and changes only the size.
            set { Bounds = new RectangleF(this.Bounds.Location, value); }
        }

        /// <summary>
        /// Gets field item's outline pen.
        /// </summary>
        internal PdfPen BorderPen
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfPen pen = ownerField.BorderPen;
                ownerField.DefaultIndex = previousIndex;
                return pen;
            }
        }

        /// <summary>
        /// Gets field item's border style.
        /// </summary>
        internal PdfBorderStyle BorderStyle
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfBorderStyle borderStyle = ownerField.BorderStyle;
                ownerField.DefaultIndex = previousIndex;
                return borderStyle;
            }
        }

        /// <summary>
        /// Gets field item's dash pattern.
        /// </summary>
        internal float[] DashPattern
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                float[] dashPattern = ownerField.DashPattern;
                ownerField.DefaultIndex = previousIndex;
                return dashPattern;
            }
        }

        /// <summary>
        /// Gets field item's outline width.
        /// </summary>
        internal int BorderWidth
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                int borderWidth = ownerField.BorderWidth;
                ownerField.DefaultIndex = previousIndex;
                return borderWidth;
            }
        }

        /// <summary>
        /// Gets field's string format setting.
        /// </summary>
        internal PdfStringFormat StringFormat
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfStringFormat format = ownerField.StringFormat;
                ownerField.DefaultIndex = previousIndex;
                return format;
            }
        }

        /// <summary>
        /// Gets field item's brush for background.
        /// </summary>
        internal PdfBrush BackBrush
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfBrush brush = ownerField.BackBrush;
                ownerField.DefaultIndex = previousIndex;
                return brush;
            }
        }

        /// <summary>
        /// Gets field item's brush for light border line.
        /// </summary>
        internal PdfBrush ForeBrush
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfBrush brush = ownerField.ForeBrush;
                ownerField.DefaultIndex = previousIndex;
                return brush;
            }
        }

        /// <summary>
        /// Gets field item's brush for dark border line.
        /// </summary>
        internal PdfBrush ShadowBrush
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfBrush brush = ownerField.ShadowBrush;
                ownerField.DefaultIndex = previousIndex;
                return brush;
            }
        }

        /// <summary>
        /// Gets field item's font type.
        /// </summary>
        internal PdfFont Font
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfFont font = ownerField.Font;
                ownerField.DefaultIndex = previousIndex;
                return font;
            }
        }

        /// <summary>
        /// Gets page of item
        /// </summary>
        public PdfPageBase Page
        {
            get
            {
                int previousIndex = ownerField.DefaultIndex;
                ownerField.DefaultIndex = itemIndex;
                PdfPageBase page = ownerField.Page;
                ownerField.DefaultIndex = previousIndex;
                return page;
            }
        }
        #endregion

        #region .ctor
        /// <summary>
        /// The index must match the widget's position in the kid array, because DefaultIndex
        /// selects widgets by that position.
        /// </summary>
        internal PdfImportedFieldItem(PdfImportedStyledField field, int index, PdfDictionaryObject dictionary)
        {
            ownerField = field;
            itemIndex = index;
            itemDictionary = dictionary;
        }//end_ctor
        #endregion
    }//end_class PdfImportedFieldItem
}//end_namespace ComponentPro.Pdf.Forms
