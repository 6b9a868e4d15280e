/*
 * The Flags attribute lets styles combine, for example Bold|Italic is 6. No member is zero.
 */
using System;

namespace ComponentPro.Pdf.Layout;

[Flags]
internal enum TextStyleFlags
{
	Bold = 2,
	Italic = 4,
	Underline = 0x10,
	Superscript = 0x800,
	Subscript = 0x400,
	Strikeout = 0x80,
	Overline = 0x1000,
	SmallCaps = 0x2000
}
