using ComponentPro.Word;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the paragraph head.
    /// </summary>
    internal interface IWidgetLayoutInfo : ISpacingInfo
    {
        /// <summary>
        /// Gets or sets whether to reserve a blank line for the head.
        /// </summary>
        bool c_UJ2 { get; set; }

        /// <summary>
        /// Gets or sets whether to break the page before show the head.
        /// </summary>
        bool c_VK3 { get; set; }

        /// <summary>
        /// Gets or sets whether to break the page before the paragraph following the head
        /// if the paragraph following the head begins with a page break.
        /// </summary>
        bool c_KF3 { get; set; }

        /// <summary>
        /// Gets a value indicates whether the head belongs to a page header or not.
        /// </summary>
        bool IsLineLayout { get; }

        /// <summary>
        /// Takes effect only when the head belong to a page header or footer.
        /// </summary>
        c_Q3A c_Q3A { get; }

        /// <summary>
        /// Gets or sets whether the head is placed in the right half of the facing pages.
        /// It takes effect only when the head belong to a header.
        /// </summary>
        bool c_RP2 { get; set; }

        /// <summary>
        /// Gets or sets whether the head is placed in the left half of the facing pages.
        /// It takes effect only when the head belong to a header.
        /// </summary>
        bool c_NDY { get; set; }

        /// <summary>
        /// Gets or sets whether the head is placed in the last page of the section.
        /// It takes effect only when the head belong to a footer.
        /// </summary>
        bool c_PF3 { get; set; }

        /// <summary>
        /// Gets or sets height from the top of the paragraph to the top edge of the header,
        /// or from the bottom of the last paragraph to the bottom of the footer.
        /// </summary>
        float c_MK2 { get; set; }
    }
}
