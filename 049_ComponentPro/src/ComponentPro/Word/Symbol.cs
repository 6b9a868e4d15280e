
namespace ComponentPro.Word
{
	/// <summary>
	/// Represents a symbol character.
	/// </summary>
	public partial class Symbol : ParagraphItem
	{
		#region Members

		#region Private Members
		/// <summary>
		/// This is the default used when a loaded document has no FontName attribute.
		/// </summary>
		private string symbolFontName = "Symbol";
		private byte charCode;
		private byte symchar2;
		private CharacterFormat charFormat;
		#endregion

		#region Public Members

		/// <summary>
		/// Specifies the type of current node object.
		/// </summary>
		public override NodeType NodeType
		{
			get { return NodeType.Symbol; }
		}

		/// <summary>
		/// Gets character format.
		/// </summary>
		public CharacterFormat CharacterFormat
		{
			get
			{
				return this.charFormat;
			}
		}

		/// <summary>
		/// Gets or sets the symbol's font name.
		/// </summary>
		public string FontName
		{
			get { return symbolFontName; }
			set { symbolFontName = value; }
		}

		/// <summary>
		/// Gets or sets the symbol character code.
		/// </summary>
		public byte CharacterCode
		{
			get { return charCode; }
			set { charCode = value; }
		}

		/// <summary>
		/// Gets or sets the symbol extended character code.
		/// </summary>
		internal byte SymChar2
		{
			get { return symchar2; }
			set { symchar2 = value; }
		}
		#endregion

		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="Symbol"/> class.
		/// </summary>
		/// <param name="doc">Containing document object</param>
		public Symbol(WordDocument doc)
			: base(doc)
		{
			charFormat = new CharacterFormat(doc);
			// Set parent to store an format properties.
			charFormat.SetOwner(this);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Overrides CloneNodeCore().
		/// </summary>
		internal override object c_NV1()
		{
			Symbol returnSym = (Symbol)base.c_NV1();

			return returnSym;
		}

		/// <summary>
		/// Overrides CreateFormatObjectList abstract method of the base class.
		/// </summary>
		internal override void c_LU1()
		{
			// The base formats are listed first, then this symbol's character format.
			base.c_LU1();
			this.c_K1A.SetStoreValue("character-format", charFormat);
		}

		/// <summary>
		/// Override Write2()
		/// </summary>
		/// <param name="writer">WordWriter</param>
		internal override void c_EU1(INodeAttributeWriter writer)
		{
			base.c_EU1(writer);

			writer.WriteAttribute("type", ParagraphItemType.Symbol);
			writer.WriteAttribute("FontName", this.FontName);
			// Both codes are bytes, so the written ints are always 0 to 255 and fit ReadByte when
			// read back.
			writer.WriteAttribute("CharCode", (int)CharacterCode);
			writer.WriteAttribute("CharCodeExt", (int)SymChar2);
		}

		/// <summary>
		/// Override Read(Reader word)
		/// </summary>
		/// <param name="word">WordReader</param>
		internal override void c_XT1(INodeAttributeReader word)
		{
			base.c_XT1(word);
			// Each attribute is optional. A missing one keeps the constructor default: the font
			// "Symbol" and codes of 0.
			if (word.HasAttribute("FontName"))
				FontName = (string)word.c_YHE("FontName");
			if (word.HasAttribute("CharCode"))
				CharacterCode = (byte)word.ReadInt32("CharCode");
			if (word.HasAttribute("CharCodeExt"))
				SymChar2 = (byte)word.ReadInt32("CharCodeExt");
		}
		#endregion

	}
}
