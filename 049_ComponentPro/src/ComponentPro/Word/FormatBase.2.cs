// Written from its callers in 048, 049 and 113: the members of FormatBase that every format's callers use under
// these names and FormatBase.cs does not declare.
namespace ComponentPro.Word
{
    public abstract partial class FormatBase
    {
        /// <summary>The format this one inherits unset values from.</summary>
        internal FormatBase c_UEY
        {
            get { return BaseFormat; }
        }

        /// <summary>True while no value has been set on this format.</summary>
        internal bool c_LVX
        {
            get { return IsDefault; }
            set { IsDefault = value; }
        }

        internal bool ContainsKey(int key)
        {
            return c_VFX(key);
        }

        internal bool HasValue(int key)
        {
            return c_VFX(key);
        }

        /// <summary>The value of the key: this format's, else the base format's, else the default.</summary>
        internal object c_R6W(int key)
        {
            return this[key];
        }

        /// <summary>Takes the values of another format (c_KZX copies them).</summary>
        internal void c_MMW(FormatBase source)
        {
            if (source != null)
                c_KZX(source);
        }

        /// <summary>Gives the format to its owner (a style, a paragraph, a row).</summary>
        internal void _SetParent(OwnerHolder owner)
        {
            c_DNW(owner);
        }
    }
}
