namespace ComponentPro.Word
{
	/// <summary>
	/// Implements a range of the text.
	/// </summary>
	public partial class TextRange : ParagraphItem
	{
		#region Fields

		/// <summary>
		/// Length of the text.
		/// </summary>
        private int textLength = 0;

		/// <summary>
		/// Indicate if this text range need reset the text order when <see cref="Text"/> changed.
		/// </summary>
        private bool needResetOrder = false;

		/// <summary>
		/// Text of this range while it is not bound to a paragraph.
		/// </summary>
        private string textValue = string.Empty;

        /// <summary>
        /// Character format of this range.
        /// </summary>
        private CharacterFormat c_LF2;

		#endregion

		#region Properties

		/// <summary>
		/// Gets type node, implements <see cref="BodyItemBase.NodeType"/>.
		/// </summary>
        public override NodeType NodeType
        {
            get { return NodeType.TextRange; }
        }

		/// <summary>
		/// Gets or sets text of the TextRange.
		/// </summary>
		public virtual string Text
		{
			// While attached, the text is a slice of the owner paragraph's text, starting at c_DCX
			// and running textLength characters; textValue only keeps a cache. While detached,
			// textValue holds the text itself.
			get
			{
				if (!c_FJ3 && OwnerParagraph != null)
				{
					string o = OwnerParagraph.Text;
					textValue = o.Substring(c_DCX, textLength);
				}
				return textValue;
			}
			set
			{
				if (c_FJ3)
					textValue = value;
				else if (value != Text)
				{
					OwnerParagraph.ReplaceRangeText(this, value);
					textLength = value.Length;
				}

				// Every set takes the document's isLoading flag, even when the text did not change.
				needResetOrder = Document.isLoading;
			}
		}

		/// <summary>
		/// Gets or sets character format of this <see cref="TextRange"/>.
		/// </summary>
		public CharacterFormat CharacterFormat
		{
			get { return c_LF2; }
			internal set
			{
				c_LF2 = value;
			}
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// Length of this TextRange.
		/// </summary>
        internal int c_EH2
        {
            get
            {
                if (!c_FJ3)
                    return textLength;
                else
                    return textValue.Length;
            }
            set { textLength = value; }
        }

        internal override int c_UPW
        {
            get
            {
                return base.c_UPW + textLength;
            }
        }

		internal bool c_YWW
		{
			get { return needResetOrder; }
			set { needResetOrder = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TextRange"/> class containing the specified document.
		/// </summary>
		/// <param name="doc"><see cref="WordDocument"/> is going to contain this instance.</param>
		public TextRange(WordDocument doc)
			: base(doc)
		{
			c_LF2 = new CharacterFormat(Document);
            c_LF2.c_DNW(this);
		}

		#endregion

		#region IContainer Implementation

		/// <summary>
		/// The length is zeroed before attaching, so assigning the stored text inserts all of it
		/// into the paragraph and does not replace a stale slice.
		/// </summary>
		internal override void c_VPW(Paragraph paragraph, int index)
		{
			textLength = 0;

			base.c_VPW(paragraph, index);

			Text = textValue;
		}

		/// <summary>
		/// The text is captured before it is removed from the paragraph, so the range keeps it
		/// while detached.
		/// </summary>
		internal override void c_WPW()
		{
			base.c_WPW();

			if (OwnerParagraph != null)
			{
				textValue = Text;
				OwnerParagraph.ReplaceRangeText(this, string.Empty);
			}
		}

		#endregion

		#region Methods

		internal override object c_NV1()
		{
			TextRange range = (TextRange)base.c_NV1();
			range.textValue = Text;
			return range;
		}

		#region Read

		internal override void c_WNW(WordDocument doc, OwnerHolder holder)
		{
			base.c_WNW(doc, holder);
		}
		#endregion

		/// <summary>
		/// Apply character format for this text range.
		/// </summary>
		/// <param name="charFormat">Character format to be applied.</param>
		public void ApplyCharacterFormat(CharacterFormat charFormat)
		{
			if (charFormat != null)
			{
				c_LF2 = charFormat.c_PR3() as CharacterFormat;
			}
		}

		#region IDocumentSerialization Implementation

		internal override void c_LU1()
		{
            this.c_K1A.SetStoreValue("character-format", c_LF2);
		}

		#region Write

		internal override void c_GU1(INodeElementWriter writer)
		{
			base.c_GU1(writer);

			writer.WriteElementString("text", Text);
		}
		#endregion

		internal override bool c_JU1(INodeXmlReader reader)
		{
			if (reader.LocalName == "text")
			{
				// The new text is placed at the current end of the owner paragraph's text.
				if (OwnerParagraph != null)
					c_DCX = OwnerParagraph.Text.Length;
				Text = reader.ReadElementText();
				// An empty text entry makes the underlying XML reader advance one extra node.
				if (Text == "")
					reader.BaseReader.Read();
				needResetOrder = true;
				return true;
			}
			return false;
		}
		#endregion

		#endregion
	}
}
