using System;
using System.Drawing;

// Written from their callers (TerminalFont's FromDosFont, InitSize and DrawChar): the DOS bitmap font and the raster
// surface the font draws pseudographic characters on. No part holds them.
namespace ComponentPro.Net.Terminal
{
	public sealed partial class TerminalFont
	{
		/// <summary>The default font (TerminalControl's name for Default).</summary>
		internal static TerminalFont DefaultFont { get { return Default; } }

		/// <summary>A font from DOS font data: 256 characters of 8-pixel rows, as many rows as the data holds per character.</summary>
		private TerminalFont(byte[] font, bool spacing)
		{
			if (font == null) throw new ArgumentNullException("font");
			InitSize(new DosFont(font, spacing));
		}
	}

	/// <summary>DOS font data: 256 characters, each a run of bytes, one 8-pixel row a byte.</summary>
	internal class DosFont
	{
		private readonly byte[] data;
		private readonly bool spacing;

		public DosFont(byte[] data, bool spacing)
		{
			if (data.Length == 0 || data.Length % 256 != 0) throw new ArgumentException("DOS font data must hold 256 characters of equal height.", "font");
			this.data = data;
			this.spacing = spacing;
		}

		public int CharacterHeight { get { return data.Length / 256; } }

		/// <summary>8 pixels wide (9 with the spacing column), as high as a character's rows.</summary>
		public SizeF GetCharacterSize()
		{
			return new SizeF(spacing ? 9 : 8, CharacterHeight);
		}

		/// <summary>Whether the pixel (x, y) of the character is set.</summary>
		public bool IsSet(byte character, int x, int y)
		{
			return x < 8 && (data[character * CharacterHeight + y] & (0x80 >> x)) != 0;
		}
	}

	/// <summary>A surface of ARGB pixels the font fills rectangles on.</summary>
	internal class RasterGraphics
	{
		private readonly Graphics graphics;

		public RasterGraphics(Graphics graphics) { this.graphics = graphics; }

		public void FillRectangle(int x, int y, int width, int height, int argb)
		{
			using (var brush = new SolidBrush(Color.FromArgb(argb))) graphics.FillRectangle(brush, x, y, width, height);
		}
	}
}
