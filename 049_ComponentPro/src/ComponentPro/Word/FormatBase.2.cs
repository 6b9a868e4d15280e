// Written from its callers in 048, 049 and 113: the members of FormatBase that every format's callers (and the
// formats' own overrides) use under these names and FormatBase.cs does not declare.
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

        /// <summary>True when the format holds a value of its own for the key.</summary>
        internal virtual bool c_VFX(int key)
        {
            return HasKey(key);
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

        /// <summary>Takes the values of another format.</summary>
        internal void c_MMW(FormatBase source)
        {
            if (source != null)
                c_TS2(source);
        }

        internal virtual void c_TS2(FormatBase source)
        {
            if (source.propertyStore != null)
                CopyProperties(source);
            if (!source.IsDefault)
                IsDefault = false;
        }

        /// <summary>Makes another format the base this one inherits from.</summary>
        internal virtual void c_KZX(FormatBase format)
        {
            SetBaseFormat(format);
        }

        /// <summary>Accepts the format's tracked changes (the formats that keep revision marks drop them).</summary>
        internal virtual void c_CJ2()
        {
        }

        internal virtual void c_TF2()
        {
        }

        /// <summary>Releases the format's values.</summary>
        internal virtual void c_ZNB()
        {
            Cleanup();
        }
    }
}
