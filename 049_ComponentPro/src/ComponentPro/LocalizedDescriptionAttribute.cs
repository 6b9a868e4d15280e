/*
 * Description attribute whose text is treated as a resource key and looked up through
 * ResourceHelper.
 */
using System;
using System.ComponentModel;

namespace ComponentPro
{
    [AttributeUsageAttribute(AttributeTargets.All, AllowMultiple = false)]
    internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        bool localized;

        public LocalizedDescriptionAttribute(String description) : base(description) { }

        public override String Description
        {
            get
            {
                // The flag is set before the lookup, so the lookup runs at most once; a key with
                // no resource entry leaves the description null.
                if (!localized)
                {
                    localized = true;
                    DescriptionValue = ResourceHelper.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
