/*
 * Bit values of TrueType composite glyph flags. MoreComponents, 0x20, means another component
 * follows.
 */
using System;

namespace ComponentPro.Pdf.Objects;

[Flags]
internal enum CompositeGlyphFlags : ushort
{
	ArgsAreWords = 1,
	ArgsAreXyValues = 2,
	RoundXyToGrid = 4,
	HasScale = 8,
	Reserved = 0x10,
	MoreComponents = 0x20,
	HasXyScale = 0x40,
	HasTwoByTwo = 0x80,
	HasInstructions = 0x100
}
