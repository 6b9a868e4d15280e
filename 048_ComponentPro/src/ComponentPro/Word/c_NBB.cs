using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents section.
    /// </summary>
    [CLSCompliant(false)]
    internal interface c_NBB : c_MBB
    {
        /// <summary>
        /// Gets the type of the section.
        /// </summary>
        StoryType c_RJA { get; }

        /// <summary>
        /// Gets the section properties.
        /// </summary>
        c_PDB c_PDB { get; }

        /// <summary>
        /// Gets the number of vertient lines in the section.
        /// </summary>
        int c_FMX { get; }

        /// <summary>
        /// Breaks the section that a new page starts on the next even page.
        /// </summary>
        void c_YXB();

        /// <summary>
        /// Removes an element of the specified index.
        /// </summary>
        void c_XMX(int index);
    }
}
