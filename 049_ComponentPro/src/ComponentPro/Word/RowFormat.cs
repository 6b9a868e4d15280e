using System;

namespace ComponentPro.Word
{
    //Row

    public partial class RowFormat : FormatBase
    {
        #region Constants
        /// <summary>
        /// These key numbers match the literals used in the properties and in GetDefaultValue.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal const int HeightKey = 1;
#endif
        internal const int IsHeaderKey = 2;
        internal const int IsHiddenKey = 3;
        internal const int AllowBreakAcrossPagesKey = 4;
        internal const int AlignmentKey = 5;
        #endregion
        #region Properties
        internal bool IsHeader
        {
            get { return (bool)GetPropertyValue(2); }
            set { SetPropertyValue(2, value); }
        }

        internal bool IsHidden
        {
            get { return (bool)GetPropertyValue(3); }
            set { SetPropertyValue(3, value); }
        }

        internal bool AllowBreakAcrossPages
        {
            get { return (bool)GetPropertyValue(4); }
            set { SetPropertyValue(4, value); }
        }

        /// <summary>
        /// The getter unboxes to float, so the stored value must be a boxed float. A double or int
        /// stored under key 1 throws InvalidCastException.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal float Height
        {
            get { return (float)GetPropertyValue(1); }
            set { SetPropertyValue(1, value); }
        }
#endif

        internal RowAlignment Alignment
        {
            get { return (RowAlignment)GetPropertyValue(5); }
            set { SetPropertyValue(5, value); }
        }
        #endregion
        #region Constructor
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal RowFormat(WordDocument document)
            : base(document)
        {
        }
#endif
        #endregion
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
            IsPropertyUpdated(propertyKey);
        }
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override bool IsSet(int propertyKey)
        {
            if (HasKey(propertyKey))
                return true;
            else
                return false;
        }
#endif
        /// <summary>
        /// By default a row is not a header, not hidden, may break across pages, is left aligned
        /// and has height -1F. Any key without a case throws.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object GetDefaultValue(int key)
        {
            switch (key)
            {
                case 2:
                    return false;
                case 3:
                    return false;
                case 4:
                    return true;
                case 1:
                    return -1F;
                case 5:
                    return RowAlignment.Left;
                default:
                    throw new NotImplementedException();
            }
        }
#endif
    }
}
