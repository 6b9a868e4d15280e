using System.Drawing;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents height-resizable graphics header.
    /// </summary>
    internal interface ISplittableWidget : IMeasurableWidget, ILayoutWidget
    {
        /// <summary>
        /// Returns the graphics header pieces.
        /// </summary>
        /// <param name="unitsConvertor">The <c>UnitsConvertor</c> object.</param>
        /// <param name="pageSize">The page size.</param>
        /// <returns>An array of graphics header pieces.</returns>
        ISplittableWidget[] Split(DocumentRenderer unitsConvertor, SizeF pageSize);
    }
}
