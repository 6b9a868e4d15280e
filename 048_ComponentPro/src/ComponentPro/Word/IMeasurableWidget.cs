using ComponentPro.Word;
using System.Drawing;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents width-resizable graphics header.
    /// </summary>
    internal interface IMeasurableWidget : ILayoutWidget
    {
        /// <summary>
        /// Returns the size of the graphics header.
        /// </summary>
        /// <param name="unitsConvertor">The <c>UnitsConvertor</c> object.</param>
        /// <returns>The size of the graphics header.</returns>
        SizeF Measure(DocumentRenderer unitsConvertor);
    }
}
