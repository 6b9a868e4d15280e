using System;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents an inline Textbox object.
	/// </summary>
	public partial class TextBox : ParagraphItem, ICompositeNode
	{
		#region Members

		#region Private Members
		/// <summary>
		/// The context Body object
		/// </summary>
		internal Body contextBody;

		/// <summary>
		/// Contains settings for framing.
		/// </summary>
		internal TextBoxFormat boxFormat;

		/// <summary>
		/// TxbxId - unique identifier of this TextBox.
		/// </summary>
		private int txbxid { get { return textBoxIndexValue; } set { textBoxIndexValue = value; } }
		#endregion

		#region Public Members

		/// <summary>
		/// Gets collection of child nodes.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public NodeCollection ChildNodes
		{
			// ChildNodes and Body both delegate to contextBody, which is null after Dispose.
			get { return contextBody.ChildNodes; }
		}
#endif

		/// <summary>
		/// Specifies the type of current node object.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public override NodeType NodeType
		{
			get { return NodeType.TextBox; }
		}
#endif

		/// <summary>
		/// Gets or sets TextBoxFormat for TextBox.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public TextBoxFormat TextBoxFormat
		{
			get { return boxFormat; }
			set { boxFormat = value; }
		}
#endif

		/// <summary>
		/// Returns textbox physical representation as a Body object.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Body Body
		{
			get { return contextBody; }
		}
#endif

		/// <summary>
		/// Gets or sets the unique identifier of this textbox.
		/// </summary>
		internal int Txbxid
		{
			get { return txbxid; }
			set { txbxid = value; }
		}

		/// <summary>
		/// Gets the character format for the content of the object.
		/// </summary>
		internal CharacterFormat CharFormat
		{
			get { return this.characterFormatValue; }
		}

		#endregion
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes new instance of the TextBox class.
		/// </summary>
		/// <param name="doc">Containing document object.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public TextBox(WordDocument doc)
			: base(doc)
		{
			charFormat = new CharacterFormat(doc);
			// Set parent for the charFormat
			charFormat.SetOwner(this);

			boxFormat = new TextBoxFormat();
			// Set the parent to store the properties
			boxFormat.SetOwner(this);

			// The body is created with this textbox as its owner. Its content is what ChildNodes
			// exposes.
			contextBody = new Body(Document, this);
		}
#endif
		#endregion

		#region Methods

		#region Internal Methods
		/// <summary>
		/// Overrides InternalClone.
		/// </summary>
		/// <param name="doc">doc that will own the cloned doc items.</param>
		/// <param name="ownerHolder">The owner holder of the cloned items.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void InternalClone(WordDocument doc, OwnerHolder ownerHolder)
		{
			// The content body is cloned into the target document before the textbox itself is
			// checked and inserted there.
			contextBody.InternalClone(doc, ownerHolder);

			// A textbox under a header or footer, directly or through its owner, gets its format
			// flagged as a header box.
			if ((ownerHolder.Owner != null && ownerHolder.Owner is HeaderFooter) || ownerHolder is HeaderFooter)
				this.TextBoxFormat.IsHeader = true;
			Document.CheckInsertNode(doc, this);

			//Clear the InternalClone flag in TextBox.
			isInternalClone = false;
		}
#endif

		/// <summary>
		/// Overrides CloneNodeCore()
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override object CloneNodeCore()
		{
			TextBox textBox = (TextBox)base.CloneNodeCore();

			// This is a deep copy of the body. Its blocks are re-owned so that none of them still
			// point at the source textbox's body.
			textBox.contextBody = (Body)this.Body.Clone();
			for (int i = 0, length = textBox.Body.Blocks.Count; i < length; i++)
				textBox.Body.Blocks[i].SetOwner(textBox.Body);
			textBox.boxFormat = (TextBoxFormat)this.TextBoxFormat.Clone();
			// The copied body and format must point at the clone, not at the source textbox.
			textBox.Body.SetOwner(textBox);
			textBox.boxFormat.SetOwner(textBox);

			// The flag is cleared by InternalClone once the clone is attached to a document.
			textBox.isInternalClone = true;
			return textBox;
		}
#endif

		/// <summary>
		/// Registers the textbox with the document when it is attached to a paragraph.
		/// </summary>
		/// <param name="owner">The owner paragraph.</param>
		/// <param name="itemPos">The position of the item in the paragraph.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void AttachToParagraph(Paragraph owner, int itemPos)
		{
			base.AttachToParagraph(owner, itemPos);
			// The document's textbox list tracks attached textboxes. Detach removes the entry
			// again.
			Document.TextBoxes.InternalAdd(this);
		}
#endif
#endif

		/// <summary>
		/// Unregisters the textbox from the document when it is detached.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void Detach()
		{
			// Only the document registration is undone here. The base Detach is not called.
			Document.TextBoxes.InternalRemove(this);
		}
#endif

		/// <summary>
		/// Gets the body item that owns this textbox.
		/// </summary>
		/// <returns>The owner body item, or null if the textbox has no owner paragraph.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal BodyItem GetOwnerBodyItem()
		{
			if (OwnerParagraph != null)
				return OwnerParagraph.GetOwnerBodyItem();

			return null;
		}
#endif

		/// <summary>
		/// Cleans up internal links and perfoms other cleanup tasks prior to releasing the object.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void Dispose()
		{
			base.Dispose();
			// The body is disposed with the textbox and nulled, so Body and ChildNodes return null
			// afterwards.
			if (contextBody != null)
			{
				contextBody.Dispose();
				contextBody = null;
			}
			boxFormat = null;
		}
#endif

		/// <summary>
		/// Sets the body of the textbox.
		/// </summary>
		/// <param name="body">The body object.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal void SetBody(Body body)
		{
			// The body is stored as given. Its owner is not changed here, and the previous body is
			// not disposed.
			contextBody = body;
		}
#endif

		/// <summary>
		/// Override Write Attribute
		/// </summary>
		/// <param name="writer"></param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void Write2(Writer writer)
		{
			base.Write2(writer);
			writer.WriteAttribute("type", ParagraphItemType.TextBox);
		}
#endif

		/// <summary>
		/// Overrides CreateFormatObjectList abstract method of the base class.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void CreateFormatObjectList()
		{
			// The body is listed as a format object so its content is saved and loaded with the
			// textbox format.
			this.formatObjectList.Add("body", this.Body);
			this.formatObjectList.Add("textbox-format", this.TextBoxFormat);
		}
#endif

		#endregion

		#endregion

	}
}
