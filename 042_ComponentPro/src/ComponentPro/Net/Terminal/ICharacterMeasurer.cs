/*
 * One method measures a single character and returns its size as a SizeF.
 */
using System.Drawing;

namespace ComponentPro.Net.Terminal
{
    internal interface ICharacterMeasurer
    {
        SizeF MeasureCharacter();
    }
}
