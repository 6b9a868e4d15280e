using System;
using System.Drawing;
using System.Globalization;

// Do not pollute global namespace.
namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Provides font information for <see cref="TerminalFont"/> class.
	/// For more information, see documentation for <see cref="TerminalView.Font"/> property.
	/// </summary>
	public class TerminalFontInfo
	{
		private Boolean bold;
		private Point characterOffset;
		private Size extraSize;
		private FontFamily family;
		private float fontSize;
		private TerminalFontStyles styles;

		/// <summary>
		/// Initializes a new instance of the <see cref="TerminalFontInfo"/> class.
		/// </summary>
		public TerminalFontInfo()
		{
			family = FontFamily.GenericMonospace;
			FontSize = 0xa;
			// By default both bold and italic slots are built as separate fonts.
			Styles = TerminalFontStyles.Bold | TerminalFontStyles.Italic;
		}

		internal TerminalFontInfo(FontFamily family, float fontSize)
			: this()
		{
			this.family = family;
			FontSize = fontSize;
		}

		internal void GetFontData(out SizeF extraScale, out SizeF charSize, out Point charPos)
		{
			// The integer ExtraSize is converted to float so fractional corrections can be added
			// later.
			extraScale = new SizeF(ExtraSize.Width, ExtraSize.Height);
			charPos = CharacterPosition;
			charSize = new SizeF(1, 1);
			// The per-family corrections apply only on Windows, where the GDI text path is used.
			if (!NativeMethods.IsWindows)
				return;
			string lowerName = FamilyName.ToLower(CultureInfo.InvariantCulture);

			switch (lowerName)
			{
				case "lucida console":
					if ((Styles & TerminalFontStyles.Bold) == 0)
					{
						if (FontSize < 10)
							charPos.X += 1;
						// For non-bold Lucida Console the width factor eases from 1 at size 4 down
						// to 0.8 at size 19 and above. For example, size 11.5 gives 0.9.
						float ltrIncreaseProgress = Math.Max(0, Math.Min(1, (FontSize - 4) / 15));
						charSize.Width = 1 - ltrIncreaseProgress + (float)0.8 * ltrIncreaseProgress;
					}
					break;
				case "consolas":
					if (FontSize < 10)
						charPos.X += 1;
					break;
			}

			// This trims half a pixel from both the measured width and height before the cell size
			// is truncated.
			extraScale.Width -= (float)0.5;
			extraScale.Height -= (float)0.5;
		}

		/// <summary>
		/// Gets or sets a value indicating whether drawing uses <see cref="TerminalFontStyles.Bold">Bold</see> style.
		/// </summary>
		public bool Bold
		{
			get { return bold; }
			set { bold = value; }
		}

		public Point CharacterPosition
		{
			get { return characterOffset; }
			set { characterOffset = value; }
		}

		public Size ExtraSize
		{
			get { return extraSize; }
			set { extraSize = value; }
		}

		/// <summary>
		/// Gets or sets FontFamily instance that rendering uses.
		/// </summary>
		public FontFamily Family
		{
			get { return family; }
			set
			{
				if (value == null)
					family = FontFamily.GenericMonospace;
				else
				{
					if (!TerminalFont.IsSupportedFamily(value))
						throw new ArgumentException("Unsupported font family.", "value");
					family = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets family name that rendering uses. The font needs to be supported,
		/// <see cref="TerminalFont.IsSupportedFamily(FontFamily)"/> method can be used to check.
		/// </summary>
		public string FamilyName
		{
			get { return family.Name; }
			set
			{
				if (value == null)
					family = FontFamily.GenericMonospace;
				else
				{
					FontFamily temp = TerminalFont.FindFontFamily(value);
					if (temp == null)
						throw new ArgumentException("Font family not found.", "value");
					family = temp;
				}
			}
		}

		/// <summary>
		/// Gets or sets font size used for rendering.
		/// </summary>
		public float FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

		/// <summary>
		/// Gets or sets font styles used in rendering
		/// </summary>
		public TerminalFontStyles Styles
		{
			get { return styles; }
			set { styles = value; }
		}
	}
}
