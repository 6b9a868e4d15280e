using System;

namespace ComponentPro.Word
{
	/// <summary>
	/// A paragraph item is a <see cref="TextRange"/>, <see cref="Picture"/>, <see cref="Field"/> object or <see cref="Watermark"/> object.
	/// </summary>
	public abstract partial class ParagraphItem : WidgetBase
	{
		/// <summary>
		/// Gets the owner paragraph.
		/// </summary>
		///<value>Returns the owner paragraph.</value>
		public Paragraph OwnerParagraph
		{
			get
			{
				return Owner as Paragraph;
			}
		}

		int startPosition;
		internal bool IsProcessed = false;
		internal CharacterFormat CharFormat;

		/// <summary>
		/// Gets a value indicating whether this is inserted revision.
		/// </summary>
		/// <value><c>true</c> if IsInsertRevision; otherwise, <c>false</c>.</value>
		public bool IsInsertRevision
		{
			get
			{
				// A null CharFormat reads as no revision; these getters never create one.
				return (CharFormat != null) && (CharFormat.c_P3W);
			}
		}

		internal void SetInsertRevision(bool value)
		{
			// Goes through EnsuredCharacterFormat, so setting a revision creates the format when
			// none exists.
			EnsuredCharacterFormat.c_P3W = value;
		}


		/// <summary>
		/// Gets a value indicating whether this is deleted revision.
		/// </summary>
		/// <value><c>true</c> if IsDeleteRevision; otherwise, <c>false</c>.</value>
		public bool IsDeleteRevision
		{
			get
			{
				return (CharFormat != null) && (CharFormat.c_O3W);
			}
		}

		internal void SetDeleteRevision(bool value)
		{
			EnsuredCharacterFormat.c_O3W = value;
		}

		bool isMarker;

		internal bool IsMarker
		{
			get
			{
				return isMarker;
			}
			set
			{
				isMarker = value;
			}
		}

		internal bool HasFormatRevision
		{
			get
			{
				return (CharFormat != null) && (CharFormat.c_ZEY);
			}
			set
			{
				// Unlike the revision setters, this does nothing when CharFormat is null.
				if (CharFormat != null)
				{
					CharFormat.c_ZEY = value;
				}
			}
		}

		internal int StartPosition
		{
			get
			{
				return startPosition;
			}
			set
			{
				startPosition = value;
			}
		}

		internal virtual int c_UPW
		{
			get
			{
				// By default an item occupies one position, so its end equals its start.
				return StartPosition;
			}
		}

		internal bool IsDetached
		{
			get
			{
				return c_NLW == null;
			}
		}

		internal CharacterFormat EnsuredCharacterFormat
		{
			get
			{
				// When Owner is not a Paragraph, OwnerParagraph is null and this throws a
				// NullReferenceException.
				if (CharFormat == null) {
					CharacterFormat breakFormat = OwnerParagraph.ParagraphBreakFormat;
					CharFormat = new CharacterFormat(Document);
					CharFormat.c_MMW(breakFormat);
				}

				return CharFormat;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParagraphItem"/> class.
		/// </summary>
		protected ParagraphItem(WordDocument doc) : base(doc, null) { }

		internal virtual void c_VPW(Paragraph owner, int position)
		{
			// Position may be set only by the item's own paragraph, and only while c_NLW is set.
			if (owner == null) {
				throw new ArgumentNullException("owner");
			}

			if (owner != OwnerParagraph) {
				throw new InvalidOperationException();
			}

			if (IsDetached) {
				throw new InvalidOperationException();
			}

			StartPosition = position;
		}

		/// <summary>
		/// Called when the item is taken out of its paragraph; the items that put text into the paragraph take it out.
		/// </summary>
		internal virtual void c_WPW()
		{
		}

		internal virtual void ValidateOwner()
		{
			// A detached item passes only while the document's IsClosing flag is true.
			if (IsDetached && !Document.IsClosing) {
				throw new InvalidOperationException();
			}
		}

		internal void AcceptFormatChanges()
		{
			if (CharFormat != null) {
				CharFormat.AcceptChanges();
			}
		}

		internal void RejectFormatChanges()
		{
			if (CharFormat != null) {
				CharFormat.RejectChanges();
			}
		}

		internal bool HasRevision()
		{
			if (IsInsertRevision || IsDeleteRevision || HasFormatRevision) {
				return true;
			}
			else {
				return false;
			}
		}

		internal CharacterFormat GetCharacterFormat()
		{
			return CharFormat;
		}

		/// <summary>
		/// Cleans up the character format of the item.
		/// </summary>
		internal virtual void c_ZNB()
		{
			if (CharFormat != null) {
				CharFormat.c_ZNB();
				CharFormat = null;
			}
		}

		#region IVisitable

		internal override object c_NV1()
		{
			ParagraphItem clone = (ParagraphItem) base.c_NV1();
			if (CharFormat != null) {
				// The clone gets a new CharacterFormat filled by c_MMW, never the original's
				// instance.
				clone.CharFormat = new CharacterFormat(Document);
				clone.CharFormat.c_MMW(CharFormat);
			}
			return clone;
		}

		internal override void c_WNW(WordDocument doc, OwnerHolder ownerHolder)
		{
			base.c_WNW(doc, ownerHolder);
			if (CharFormat != null) {
				// Only a named character style is handled: if the target has no style of that
				// name, c_OH2 is called with it; if one exists and CurrentSection is set, the name of the
				// style c_QH2 returns replaces CharStyleName.
				if (!string.IsNullOrEmpty(CharFormat.CharStyleName)) {
                    
					if (doc.c_W71) {
						
						c_X0A style = Document.Styles.FindByName(CharFormat.CharStyleName, StyleType.CharacterStyle) as c_X0A;

						if (style != null) {
							
							IStyle existing = doc.Styles.FindByName(style.Name, StyleType.CharacterStyle);
							if (existing == null) {
								style.c_OH2(doc);
							} 
							else {
								if (doc.CurrentSection != null) {
									style = (c_X0A)style.c_QH2(doc, existing);
									CharFormat.CharStyleName = style.Name;
								}
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
