/*
 * Category attribute whose category text is treated as a resource key and resolved through
 * ResourceHelper.
 */
using System;
using System.ComponentModel;

namespace ComponentPro
{
    [AttributeUsageAttribute(AttributeTargets.All, AllowMultiple = false)]
    internal sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(String category) : base(category) { }

        /// <summary>
        /// The key given to the constructor arrives here as value.
        /// </summary>
        protected override String GetLocalizedString(String value)
        {
            return ResourceHelper.GetString(value);
        }
    }
}
