using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
	/// <summary>
	/// The base class for body and header/footer elements in a section.
	/// </summary>
	public partial class Body : WidgetContainer, ICompositeNode
	{
		

		#region Fields
		internal BodyItemCollection itemCollection;
		ParagraphCollection paragraphCollection;
		TableCollection tableCollection;
		FormFieldCollection formFields;
		#endregion

		#region Properties

        /// <summary>
        /// Gets value indicating if the node is a TextBody.
        /// </summary>
        public override NodeType NodeType
        {
            get { return NodeType.TextBody; }
        }

		/// <summary>
		/// Gets the collection of paragraphs.
		/// </summary>
		public ParagraphCollection Paragraphs
		{
			get { return paragraphCollection; }
		}

		/// <summary>
		/// Gets the collection of tables.
		/// </summary>
		public TableCollection Tables
		{
			get { return tableCollection; }
		}

		/// <summary>
		/// Gets the collection of all form fields used in the document.
		/// </summary>
		/// <remarks>
		/// The collection will be created when you accessing this property on the first time.
		/// If you never access this property, no collection will be created. This helps improve the performance as typically a document does not contains form fields.
		/// </remarks>
		public FormFieldCollection FormFields
		{
			get
			{
				// Created lazily. HasFormFields reports whether this has happened yet.
				if (formFields == null)
				{
					formFields = new FormFieldCollection(this);
				}
				return formFields;
			}
		}

		/// <summary>
		/// Gets the last paragraph in the body. If there is no paragraph in the body, then return null.
		/// </summary>
		public Paragraph LastParagraph
		{
			get
			{
				if (Paragraphs.Count > 0)
				{
					return Paragraphs[Paragraphs.Count - 1];
				}
				return null;
			}
		}

		internal bool HasFormFields
		{
			get { return formFields != null; }
		}

		internal BodyItemCollection ItemCollection
		{
			get { return itemCollection; }
		}

		/// <summary>
		/// Gets all children of the node.
		/// </summary>
		public NodeCollection ChildNodes
		{
			get { return itemCollection; }
		}
		#endregion

		#region Constructors
		internal Body(WordDocument doc, Node owner)
			: base(doc, owner)
		{
			itemCollection = new BodyItemCollection(this);
			paragraphCollection = new ParagraphCollection(itemCollection);
			tableCollection = new TableCollection(itemCollection);
		}

		internal Body(Section section)
			: this(section.Document, section)
		{
		}

		#endregion

		#region Methods
		/// <summary>
		/// Adds a paragraph to the end of the body and returns it.
		/// </summary>
		/// <returns>The added paragraph.</returns>
		public Paragraph AddParagraph()
		{
			Paragraph para = new Paragraph(Document);
			// The paragraph is read back from the collection by the index Add returns, rather than
			// using the local instance.
			int index = itemCollection.Add(para);
			return itemCollection[index] as Paragraph;
		}

		/// <summary>
		/// Adds a table to the end of the body and returns it.
		/// </summary>
		/// <returns>The added table.</returns>
		public Table AddTable()
		{
			Table table = new Table(Document);
			itemCollection.Add(table);

			return table;
		}

		/// <summary>
		/// Inserts the XHTML string at the end of the body.
		/// </summary>
		/// <remarks>
		/// Please note that the XHTML string as an ordered XHTML fragment is a list of tags. It is
		/// not recommended to put visual elements (such as texts, images) between paragraph tag,
		/// for example, some texts and images will not be inserted into the word document as
		/// expected:
		///     "<p>text <img src="images.bmp" /></p>"
		/// It also recommended that you put the paragraph tag as a root element because some text
		/// and span tags may not be converted as paragraphs without this tag:
		///     "<p>text</p>"
		/// </remarks>
		/// <param name="html">The XHTML string to be inserted.</param>
		/// <exception cref="ArgumentNullException"><paramref name="html"/> is null.</exception>
		public void InsertXHTML(string html)
		{
			// Passing Paragraphs.Count appends after the last paragraph.
			InsertXHTML(html, Paragraphs.Count);
		}

		/// <summary>
		/// Inserts the XHTML string to the body at the specified index.
		/// </summary>
		/// <param name="html">The html string to be inserted.</param>
		/// <param name="paragraphIndex">The index of the last inserted paragraph which the
		/// last html string is inserted to (or the paragraph will be inserted to).</param>
		/// <exception cref="ArgumentNullException"><paramref name="html"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="paragraphIndex"/> should be
		/// great than the count of paragraphs or 0.</exception>
		public void InsertXHTML(string html, int paragraphIndex)
		{
			// An empty paragraph is inserted first, so the XHTML is read into item 0 of a
			// paragraph that exists at paragraphIndex.
			Paragraphs.Insert(paragraphIndex, new Paragraph(Document));
			InsertXHTML(html, paragraphIndex, 0);
		}

		/// <summary>
		/// Inserts the xhtml string to the body at the specified index.
		/// </summary>
		/// <param name="html">The html string to be inserted.</param>
		/// <param name="paragraphIndex">The index of the last inserted paragraph which the
		/// last html string is inserted to (or the paragraph will be inserted to).</param>
		/// <param name="paragraphItemIndex">The index of paragraph item.</param>
		/// <exception cref="ArgumentException"><paramref name="html"/> is empty (Nothing in Visual
		/// Basic).</exception>
		/// <exception cref="ArgumentNullException"><paramref name="html"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="paragraphIndex"/> is not
		/// inside the document paragraphs or 0 and <paramref name="paragraphItemIndex"/> is not
		/// inside the paragraph items.</exception>
		public void InsertXHTML(string html, int paragraphIndex, int paragraphItemIndex)
		{
			XHTMLReader reader = XHTMLReader.GetInstance();
			reader.LoadConvertXHTMLToBody(this, html, paragraphIndex, paragraphItemIndex);
		}

		/// <summary>
		/// Returns a value indicating whether the <paramref name="html"/> is valid XHTML.
		/// </summary>
		/// <remarks>
		/// The <paramref name="html"/> is treated as an ordered XHTML fragment if the
		/// <paramref name="type"/> is XHTMLValidationType.Fragment.
		/// </remarks>
		/// <param name="html">The html string to be validated.</param>
		/// <param name="type">The type of the XHTML string.</param>
		/// <returns>true if the string is valid XHTML; otherwise, false.</returns>
		/// <exception cref="ArgumentException"><paramref name="html"/> is empty (Nothing in Visual
		/// Basic).</exception>
		/// <exception cref="ArgumentNullException"><paramref name="html"/> is null.</exception>
		public bool IsValidXHTML(string html, XHTMLValidationType type)
		{
			XHTMLReader reader = XHTMLReader.GetInstance();
			return reader.IsValidXHTML(html, type);
		}

		/// <summary>
		/// Returns a value indicating whether the <paramref name="html"/> is valid XHTML.
		/// </summary>
		/// <remarks>
		/// The <paramref name="html"/> is treated as an ordered XHTML fragment if the
		/// <paramref name="type"/> is XHTMLValidationType.Fragment.
		/// </remarks>
		/// <param name="html">The html string to be validated.</param>
		/// <param name="type">The type of the XHTML string.</param>
		/// <param name="exceptionMessage">The parsing error message when parsing xhtml.The
		/// argument will be null string when the xhtml is valid.</param>
		/// <returns>true if the string is valid XHTML; otherwise, false.</returns>
		/// <exception cref="ArgumentException"><paramref name="html"/> is empty (Nothing in Visual
		/// Basic).</exception>
		/// <exception cref="ArgumentNullException"><paramref name="html"/> is null.</exception>
		public bool IsValidXHTML(string html, XHTMLValidationType type, out string exceptionMessage)
		{
			XHTMLReader reader = XHTMLReader.GetInstance();
			return reader.IsValidXHTML(html, type, out exceptionMessage);
		}

		/// <summary>
		/// Ensures the body has at least one paragraph.
		/// </summary>
		public void EnsureMinimum()
		{
			if (Paragraphs.Count == 0)
			{
				AddParagraph();
			}
		}

		internal TextSelection Find(Regex pattern)
		{
			TextSelection selection;
			// Returns the first non-empty selection in body order, or null when nothing matches.
			foreach (BodyItem item in this.ItemCollection)
			{
				selection = item.Find(pattern);
				if (selection != null && selection.Count > 0)
				{
					return selection;
				}
			}
			return null;
		}

		internal SelectionCollection FindCollection(Regex pattern)
		{
			// Stays null, not empty, when nothing matches. Callers test for null.
			SelectionCollection tempCollection = null;
			SelectionCollection selections = null;
			foreach (BodyItem item in this.ItemCollection)
			{
				tempCollection = item.FindCollection(pattern);
				if (tempCollection != null && tempCollection.Count > 0)
				{
					if (selections == null)
					{
						selections = new SelectionCollection();
					}
					selections.AddRange(tempCollection);
				}
			}
			return selections;
		}

		internal int Replace(Regex pattern, string replace)
		{
			int count = 0;
			foreach (BodyItem item in this.ItemCollection)
			{
				count += item.Replace(pattern, replace);
				// With ReplaceFirst, the search stops after the first body item that made any
				// replacement. That item may itself have replaced more than once.
				if (Document.ReplaceFirst && count > 0)
				{
					return count;
				}
			}
			return count;
		}

		internal int Replace(Regex findPattern, TextSelection pattern, bool keepSrcFormatting)
		{
			int count = 0;
			foreach (BodyItem item in this.ItemCollection)
			{
				count += item.Replace(findPattern, pattern, keepSrcFormatting);
				if (Document.ReplaceFirst && count > 0)
				{
					return count;
				}
			}
			return count;
		}

		internal int Replace(Regex pattern, TextBodyPart sourceReplace, bool keepSrcFormatting)
		{
			if (Helper.IsPatternMatchedEmpty(pattern))
			{
				throw new ArgumentException("Search string cannot be empty");
			}
			// All matches are collected before any insertion. Inserting while searching would
			// shift the item indexes the search depends on.
			SelectionCollection selections = FindCollection(pattern);
			if (selections != null)
			{
				CharacterFormat characterFormat;
				int index;
				Paragraph para;
				foreach (TextSelection selection in selections)
				{
					characterFormat = null;
					if (keepSrcFormatting)
					{
						characterFormat = selection.FirstItem.CharacterFormat;
					}
					index = selection.FirstItemIndex();
					para = selection.OwnerParagraph;
					sourceReplace.Insert(para.OwnerBody, para.GetItemIndex(), index, characterFormat, keepSrcFormatting);
					if (Document.ReplaceFirst)
						break;
				}
				// This returns the number of matches found even when ReplaceFirst stopped the loop
				// after the first one.
				return selections.Count;
			}
			return 0;
		}

		internal int Replace(Regex pattern, WordDocument sourceReplace, bool keepSrcFormatting)
		{
			if (Helper.IsPatternMatchedEmpty(pattern))
			{
				throw new ArgumentException("Search string cannot be empty");
			}
			// Declared outside the loop, so with keepSrcFormatting it carries the format of the
			// latest match's first item.
			CharacterFormat characterFormat = null;
			SelectionCollection selections = FindCollection(pattern);
			if (selections != null)
			{
				int index;
				Paragraph para;
				foreach (TextSelection selection in selections)
				{
					if (keepSrcFormatting)
					{
						characterFormat = selection.FirstItem.CharacterFormat;
					}
					index = selection.FirstItemIndex();
					para = selection.OwnerParagraph;
					// Sections are inserted last to first at the same position, so they end up in
					// their source order. For example, sections 0, 1, 2 are inserted as 2, then 1,
					// then 0.
					for (int i = sourceReplace.Sections.Count - 1; i >= 0; i--)
					{
						Section section = sourceReplace.Sections[i];
						// Without source formatting, the document is told which source section is
						// being inserted, before the part is built from it.
						if (!keepSrcFormatting)
						{
							Document.SrcPresentSection = section;
						}
						TextBodyPart part = new TextBodyPart(Document);
						part.Add(section.Body, false);
						part.Insert(para.OwnerBody, para.GetItemIndex(), index, characterFormat, keepSrcFormatting);
					}
					if (Document.ReplaceFirst)
						break;
				}
				return selections.Count;
			}
			return 0;
		}

		internal override object c_NV1()
		{
			Body clonedBody = (Body)base.c_NV1();
			// The cloned body gets its own item collection filled from this body's children. The
			// paragraph and table views are rebuilt over it, so none of them point back to this
			// body.
			clonedBody.itemCollection = new BodyItemCollection(clonedBody);
			this.ChildNodes.AddToCollection(clonedBody.itemCollection);
			clonedBody.paragraphCollection = new ParagraphCollection(clonedBody.itemCollection);
			clonedBody.tableCollection = new TableCollection(clonedBody.itemCollection);
			clonedBody.formFields = null;
			return clonedBody;
		}

		internal override void c_WNW(WordDocument doc, OwnerHolder owner)
		{
			Node child = null;
			for (int i = 0, count = ChildNodes.Count; i < count; i++)
			{
				child = ChildNodes[i];
				child.c_WNW(doc, owner);
			}
		}

		internal void CleanNode()
		{
			// Each child is cleaned before the collections are cleared and set to null. After this
			// call, any use of Paragraphs, Tables or ChildNodes on this body sees null.
			if (itemCollection != null && itemCollection.Count > 0)
			{
				int count = itemCollection.Count;
				BodyItem item = null;
				for (int i = 0; i < count; i++)
				{
					item = itemCollection[i];
					item.CleanNode();
					item = null;
				}

				itemCollection.Clear();
				itemCollection = null;
			}

			if (paragraphCollection != null)
			{
				paragraphCollection.Clear();
				paragraphCollection = null;
			}

			if(tableCollection != null)
			{
				tableCollection.Clear();
				tableCollection = null;
			}

			if (formFields != null)
			{
				formFields.innerCollection.Clear();
				formFields = null;
			}
		}

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) as acceptRevisions(isAccept), which is kept
		internal void AcceptOrRejectChanges(bool isReject)
		{
			BodyItem item = null;
			// The loop rereads Count on each pass because items can be removed along the way. Each
			// removal steps i back by one so the item that moves into slot i is not skipped.
			for (int i = 0; i < this.itemCollection.Count; i++)
			{
				item = this.itemCollection[i];
				if(!DeleteRevisionedItem(item, isReject, ref i))
				{
					// Decided before the revision flags are cleared below, so an accepted
					// insertion or rejected deletion still counts as one when it is later merged
					// into the next paragraph.
					bool bNeedDeleteAfterCombine = IsNeedDeleteRevision(item, isReject);
					if (item is Table)
					{
						Table tempTable = item as Table;
						// When rejecting, the saved parent style formats are dropped, so the table
						// keeps its current format.
						if (isReject)
						{
							tempTable.parentTableStyleFormat = null;
							tempTable.parentTableStyleCellFormat = null;
						}
						else
						{
							// When accepting, the table format is rebuilt from the document's
							// table style, and the first row's format is reset to the document's
							// default row format.
							if (tempTable.parentTableStyleFormat != null)
							{
								tempTable.tableFormat.defaultTableRowFormat.ClearFormatting();
								tempTable.tableFormat = tempTable.ParentDocument.CreateTableStyleFormat(tempTable);
								tempTable.FirstRow.RowFormat.ClearFormatting();
								tempTable.FirstRow.RowFormat.MergeFormat(tempTable.ParentDocument.defaultTableRowFormat);

								tempTable.parentTableStyleFormat = null;
							}
						}
						//widths may be changed, so we should accept/reject of widths.
						if (!isReject && tempTable.parentTableStyleCellFormat != null)
						{
							// The current preferred widths are replaced with the parent table's
							// widths, one value at a time, so the list is not shared with the
							// parent.
							tempTable.currPreferredWidths.Clear();
							foreach (float f in tempTable.parentTablePreferredWidths)
							{
								float newWidth = (float)f;
								tempTable.currPreferredWidths.Add(newWidth);
							}
							tempTable.parentTableStyleCellFormat = null;
						}
					}
					// On accept, the tracked deletions and format changes recorded on the item are
					// rejected before the revision flags are accepted below. This order is kept
					// for accept only.
					if (!isReject)
					{
						RejectRevisionTrackedFormatChange(item);
					}
					if (item.IsInsertRevision || item.IsDeleteRevision || item.HasDeleteRevisionedChangeCollection)
					{
						item.AcceptRevision();
					}
					if (item.HasFormatRevisionedChange)
					{
						item.AcceptFormatRevisionedChange();
					}
					item.AcceptOrRejectChanges(isReject);
					// The item's runs have already been moved to the front of the next paragraph,
					// so the now-redundant item is removed and i is stepped back.
					if (bNeedDeleteAfterCombine && RemoveAfterMergingTracked(item))
					{
						this.ChildNodes.RemoveAt(i);
						i--;
					}
				}
			}
		}
#endif

		//if the node is an accepted insertion or a rejected deletion and it is empty, remove it.
		private bool DeleteRevisionedItem(BodyItem item, bool isReject, ref int index)
		{
			// Only an accepted insertion or a rejected deletion can leave an empty item behind.
			// Items that are neither a Table nor a Paragraph are treated as empty and removed too.
			if((item.IsInsertRevision && !isReject) || (item.IsDeleteRevision && isReject))
			{
				bool isEmpty = true;
				if (item is Table)
				{
					Table tempTable = item as Table;
					isEmpty = tempTable.IsEmpty();
				}
				else if(item is Paragraph)
				{
					isEmpty = (item as Paragraph).IsEmpty();					
				}
				if (isEmpty)
				{
					// The caller's loop index is stepped back through the ref parameter so that
					// its i++ lands on the item that took this slot.
					this.ChildNodes.RemoveAt(index);
					index--;
					return true;
				}                
			}
			return false;
		}

		internal bool HasChildDeleteRevision()
		{			
			foreach (BodyItem item in this.itemCollection)
			{
				if (item.HasChildDeleteRevision())
				{
					return true;
				}
			}
			return false;
		}

		private static void RejectRevisionTrackedFormatChange(BodyItem item)
		{
			if (item.HasDeleteRevisionedChangeCollection)
			{
				item.RejectDeleteRevisionedChanges();
			}
			if (item.HasFormatRevisionedChange)
			{
				item.RejectFormatRevisionedChange();
			}
		}

		private static bool IsNeedDeleteRevision(BodyItem item, bool isReject)
		{
			bool bNeedDelete = false;
			// Merging is only possible when the next sibling is also a paragraph. A trailing
			// paragraph is never marked for deletion.
			if (item is Paragraph && item.NextSibling is Paragraph)
			{
				if ((item.IsInsertRevision && !isReject) || (item.IsDeleteRevision && isReject))//accept insert or reject deleted. we need delete this Revision.
				{
					bNeedDelete = true;
				}
			}
			return bNeedDelete;
		}

		private static bool RemoveAfterMergingTracked(BodyItem item)
		{
			Paragraph para = item as Paragraph;
			// The cast is not null-checked. This relies on IsNeedDeleteRevision returning true
			// only for a Paragraph.
			int count = para.Items.Count - 1;
			Paragraph nextSib = item.NextSibling as Paragraph;
			if (nextSib == null)
			{
				return false;
			}
			// Runs are inserted at position 0 from last to first, which keeps their original order
			// ahead of the next paragraph's own runs. For example, runs A, B before X give A, B,
			// X.
			for (int i = count; i >= 0; i--)
			{
				nextSib.Items.Insert(0, para.Items[i]);
			}
			return true;
		}

		#endregion

		#region protecded methods

		internal override void c_LU1()
		{
			this.c_K1A.SetStoreValue("paragraphs", this.itemCollection);
		}

		/// <summary>
		/// Creates the layout information for this body.
		/// </summary>
		/// <returns>Layout information for this element.</returns>
		protected override void CreateLayoutInfo()
		{
			this.layoutInfo = new BodyLayoutInformation(LayoutType.Body);
		}
		#endregion
		#region overriden methods
		/// <summary>
		/// Gets the widget collection. Used by <see cref="WidgetContainer" /> to provide generic methods.
		/// </summary>
		protected override INodeCollection WidgetCollection
		{
			get { return this.itemCollection; }
		}
		#endregion
	}

	/// <summary>
	/// Represents the header or footer part of a section.
	/// </summary>
	public partial class HeaderFooter : Body
	{
		#region Fileds
		HeaderFooterType headerFooterType;	// header footer type
		bool isNew;
		bool linkToPrevious;
		#endregion

		#region Properties
        /// <summary>
        /// Gets the type of node.
        /// </summary>
        public override NodeType NodeType
        {
            get { return ComponentPro.Word.NodeType.HeaderFooter; }
        }

		internal HeaderFooterType Type
		{
			get { return headerFooterType; }
			set { headerFooterType = value; }
		}

		//The property will confirm whether the HeaderFooter is a new instance
		//in a scenario below: 
		//section1's HeaderFooterManager.LinkToPrevious = true
		//and section2's HaerderFooterManager.LinkToPrevious = false
		//there is not any HeaderFooter. Actually save() occur on section2.HeaderFooter
		//for this case, we only add a new paragraph into every HeaderFooter of section2
		internal bool IsNew
		{
			get 
			{
				// Reports new when the flag is set, or when the owning section has none of its
				// three headers flagged as new.
				Section section = this.justOwnerNode as Section;
				if (this.isNew)
				{
					return true;
				}
				else if ((section != null) && !section.HeadersFooters.EvenHeader.IsNewFlag()
					&& !section.HeadersFooters.OddHeader.IsNewFlag() && !section.HeadersFooters.FirstPageHeader.IsNewFlag())
				{
					return true;
				}
				return false;
			}
			set
			{
				this.isNew = value;
			}
		}

		/// <summary>
		/// Gets or sets whether this footer or header will be linked to the one in the previous section.
		/// </summary>
		public bool LinkToPrevious
		{
			get
			{
				return GetLinkToPreviousPrivate();
			}
			set
			{
				SetLinkToPreviousPrivate(value);
			}
		}

		internal bool IsNewFlag()
		{
			return this.isNew;
		}
		#endregion
		#region Constructors
		internal HeaderFooter(Section section, HeaderFooterType hfType)
			: base(section)
		{
			headerFooterType = hfType;
			// A new header or footer starts linked. The getter can still change this from the
			// section's position and content.
			linkToPrevious = true;
		}
		#endregion
		#region Methods
		private bool GetLinkToPreviousPrivate()
		{
			Section section = this.justOwnerNode as Section;
			if (section == null)
				return false;
			int index = section.GetItemIndex();
			// The first section has nothing to link to, so it is always unlinked.
			if (index == 0)
			{
				this.linkToPrevious = false;
			}
			else if (index > 0)
			{
				// The loop body never uses i, so every pass gives the same result. A header or
				// footer that has any content is unlinked, and an empty one is linked.
				for (int i = 0; i < 6; i++)
				{
					if (this.ItemCollection.Count > 0)
					{
						this.linkToPrevious = false;
						break;
					}
					else
					{
						this.linkToPrevious = true;
					}

				}
			}
			return this.linkToPrevious;
		}

		private void SetLinkToPreviousPrivate(bool value)
		{
			if (value)
			{
				// Linking drops this content and puts a fresh HeaderFooter of the same type into
				// the section, so this instance is no longer the one the section holds.
				this.ChildNodes.Clear();
				(this.justOwnerNode as Section).HeadersFooters[this.headerFooterType] = new HeaderFooter(this.justOwnerNode as Section, this.headerFooterType);
			}
			else
			{
				// Unlinking copies the content of the nearest earlier section that does not link
				// to its own predecessor, so this section starts with what it used to show.
				Section prevSection = GetPreviousSectionOfDifferentLinkToPreviousValue();
				if (prevSection != null)
				{
					foreach (HeaderFooter headerFooter in prevSection.HeadersFooters)
					{
						if (this.headerFooterType == headerFooter.headerFooterType)
						{
							// The content is copied only when the previous header or footer has no
							// shape objects other than pictures and text boxes.
							if (CheckLinkToPrevious(headerFooter))
							{
								headerFooter.itemCollection.AddToCollection(this.itemCollection);
							}
						}
					}
				}
			}
			this.linkToPrevious = value;
		}
		private Section GetPreviousSectionOfDifferentLinkToPreviousValue()
		{
			Section currentSection = this.justOwnerNode as Section;
			Section previousSection = currentSection.PreviousSibling as Section;
			while (previousSection != null)
			{
				HeaderFooterManager temp = previousSection.HeadersFooters;
				if (!temp.LinkToPrevious)
				{
					return previousSection;
				}
				previousSection = previousSection.PreviousSibling as Section;
			}
			// When the loop ends, this is always null.
			return previousSection;
		}

		//Unable to set the HeaderFooter's LinkToPrevious Property for picture and textbox
		//The HeaderFooter.LinkToPrevious used to be true and now false currently,
		//checks whether there are HeaderFooter objects which 
		//will be added into prevChiledNodes for separaing contents of child nodes.
		private bool CheckLinkToPrevious(HeaderFooter prevHeaderFooter)
		{
			//check whether there are Picture objects in this paragraph.
			foreach (Paragraph para in prevHeaderFooter.Paragraphs)
			{
				foreach (ParagraphItem item in para.Items)
				{
					if ((item is Picture) || (item is TextBox))
					{
						// Pictures and text boxes are marked as splittable while this scan runs,
						// before any shape that cancels the copy is found.
						item.CanSplit = true;
					}
					else if (item is ShapeObject)
					{
						return false;
					}
				}
			}
			return true;
		}
		#endregion
	}


}
