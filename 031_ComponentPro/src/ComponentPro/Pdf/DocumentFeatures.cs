/*
 * Single-bit feature flags plus presets: Basic 3 is Text|Images, Content 21 is
 * Text|Graphics|Forms, and Full 23 adds Images.
 */
namespace ComponentPro.Pdf;

internal enum DocumentFeatures
{
	Text = 1,
	Images = 2,
	Graphics = 4,
	Annotations = 8,
	Forms = 0x10,
	Links = 0x20,
	Bookmarks = 0x40,
	Attachments = 0x80,
	Metadata = 0x100,
	Fonts = 0x200,
	Layers = 0x400,
	Tags = 0x800,
	Scripts = 0x1000,
	Signatures = 0x2000,
	Transparency = 0x4000,
	Thumbnails = 0x8000,
	Articles = 0x10000,
	Multimedia = 0x20000,
	Basic = 3,
	Content = 21,
	Full = 23
}
