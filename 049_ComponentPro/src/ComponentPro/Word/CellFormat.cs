/*
 * Holds a table cell's formatting as values stored under the integer keys declared below, on top
 * of FormatBase's keyed storage. Most property getters go through GetPropertyValue, which calls
 * EnsurePropertyUpdated before reading the indexer; setters write the indexer directly.
 * GetDefaultValue supplies defaults for the scalar keys 4 to 8, while the Borders and Paddings
 * objects for keys 1 and 3 come from GetDefComposite.
 */
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    //Cell

    public partial class CellFormat : FormatBase
    {
        #region Constants
        /// <summary>
        /// These key numbers match the literals used in the properties, GetDefaultValue and GetDefComposite
        /// below. Key 2 is not used by this class.
        /// </summary>
        internal const int BordersKey = 1;
        internal const int PaddingsKey = 3;
        internal const int TextWrapKey = 4;
        internal const int VerticalAlignmentKey = 5;
        internal const int ForeColorKey = 6;
        internal const int BackColorKey = 7;
        internal const int TextureStyleKey = 8;
        #endregion
        #region Properties
        internal Color ForeColor
        {
            // The cast unboxes, so whatever is stored under key 6 must be a boxed Color or the
            // getter throws InvalidCastException.
            get { return (Color)(GetPropertyValue(6)); }
            set { SetPropertyValue(6, value); }
        }

        public Color BackColor
        {
            get { return (Color)(GetPropertyValue(7)); }
            set { SetPropertyValue(7, value); }
        }

        internal TextureStyle TextureStyle
        {
            get { return (TextureStyle)(GetPropertyValue(8)); }
            set { SetPropertyValue(8, value); }
        }
        #endregion
        /// <summary>
        /// Borders and Paddings have no setter. Their objects come from GetDefComposite, not from
        /// GetDefaultValue.
        /// </summary>
        public BorderCollection Borders
        {
            get { return GetPropertyValue(1) as BorderCollection; }
        }

        internal Paddings Paddings
        {
            get { return GetPropertyValue(3) as Paddings; }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return (VerticalAlignment)GetPropertyValue(5); }
            set { SetPropertyValue(5, value); }
        }

        internal bool TextWrap
        {
            // Unlike the other properties, this reads the indexer directly, so no
            // EnsurePropertyUpdated call happens before the read.
            get { return (bool)this[4]; }
            set { this[4] = value; }
        }

        internal CellFormat(WordDocument document)
            : base(document)
        {
        }

        internal object GetPropertyValue(int propertyKey)
        {
            EnsurePropertyUpdated(propertyKey);
            return this[propertyKey];
        }

        internal void SetPropertyValue(int propertyKey, object value)
        {
            this[propertyKey] = value;
        }

        internal void EnsurePropertyUpdated(int propertyKey)
        {
            // The bool that IsPropertyUpdated returns is ignored here.
            IsPropertyUpdated(propertyKey);
        }
        internal override bool IsSet(int propertyKey)
        {
            // A key counts as set only when it is stored under that key, even if the stored value
            // equals its default.
            if (HasKey(propertyKey))
                return true;
            else
                return false;
        }

        protected internal override void EnsureComposites()
        {
            // Each key is passed on its own, and only keys already stored are handled, so this
            // never creates a missing Borders or Paddings object.
            if (HasKey(1))
                EnsureComposites(new int[] { 1 });
            if (HasKey(3))
                EnsureComposites(new int[] { 3 });
        }

        internal override object GetDefaultValue(int key)
        {
            switch (key)
            {
                case 4:
                    return true;
                case 5:
                    return VerticalAlignment.Top;
                case 6:
                    // Color.Empty is distinct from any named color, so an unset ForeColor or
                    // BackColor can be told apart from one that was set.
                    return Color.Empty;
                case 7:
                    return Color.Empty;
                case 8:
                    return TextureStyle.TextureNil;
                default:
                    // The composite keys 1 and 3 also land here, because their defaults come only
                    // from GetDefComposite.
                    throw new NotImplementedException();
            }
        }

        protected override FormatBase GetDefComposite(int key)
        {
            switch (key)
            {
                case 1:
                    // Each composite is built with this format as its owner and its own key, then
                    // handed with that key to the base overload.
                    return GetDefComposite(1, new BorderCollection(this, 1));
                case 3:
                    return GetDefComposite(3, new Paddings(this, 3));
                default:
                    // For any other key the result is null, so a getter that uses "as" would yield
                    // null rather than throw.
                    return null;
            }
        }
    }
}
