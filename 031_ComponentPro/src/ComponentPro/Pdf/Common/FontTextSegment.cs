namespace ComponentPro.Pdf.Common
{
	/// <summary>
	/// Represents text in single font.
	/// </summary>
	internal class FontTextSegment
	{
		/// <summary>
		/// With the parameterless constructor, Character is '\0', FontIndex 0 and Glyphs null until
		/// set.
		/// </summary>
		private char _character;
		private int _fontIndex;
		private byte[] _glyphs;

		/// <summary>
		/// void constructor.
		/// </summary>
		public FontTextSegment()
		{
		}

		/// <summary>
		/// Initializes a new instance with the given character, font index and glyphs.
		/// </summary>
		public FontTextSegment(char character,int fontIndex, byte[] glyphs)
		{
			_character = character;
			_fontIndex = fontIndex;
			// The array is kept by reference, so later changes to the caller's array show up in
			// this segment.
			_glyphs = glyphs;
		}

		/// <summary>
		/// Gets/sets character that is part of the text for which this segment glyphs was calculated.
		/// </summary>
		public char Character
		{
			get
			{
				return _character;
			}
			set
			{
				_character = value;
			}
		}

		/// <summary>
		/// Gets/sets index of font that whas chosen to draw this segment.
		/// </summary>
		public int FontIndex
		{
			get
			{
				return _fontIndex;
			}
			set
			{
				_fontIndex = value;
			}
		}

		/// <summary>
		/// Gets/sets glyphs that represent the given string converted from unicode chars and encoded by font encoding.
		/// </summary>
		public byte[] Glyphs
		{
			get
			{
				return _glyphs;
			}
			set
			{
				_glyphs = value;
			}
		}
	}
}
