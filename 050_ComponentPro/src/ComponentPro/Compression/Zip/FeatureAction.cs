using System.Resources;
using System.Security;

namespace ComponentPro.Compression.Zip
{
    /// <summary>
    /// Defines all the actions that might have an effect on compression or extraction.
    /// </summary>
    internal enum FeatureAction
    {

        /// <summary>
        /// Indicates the feature that might have an effect on compression or extraction is added. 
        /// </summary>
        Added,


        /// <summary>
        /// Indicates the feature that might have an effect on compression or extraction is removed.
        /// </summary>
        Removed
    }
}
