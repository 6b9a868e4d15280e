/*
 * Single-bit uint options that combine by OR; None is zero.
 */
namespace ComponentPro.Pdf;

internal enum ProcessOptions : uint
{
	None = 0u,
	Background = 1u,
	Images = 2u,
	Scripts = 4u,
	ActiveX = 8u,
	Frames = 0x10u,
	Links = 0x20u,
	Forms = 0x40u,
	Stylesheets = 0x80u,
	Fonts = 0x100u
}
