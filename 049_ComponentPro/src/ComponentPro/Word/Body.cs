using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ComponentPro.Word.Layout;
using ComponentPro.IO;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents the text body of document, section, header, footer or text box.
	/// </summary>
	public partial class Body : WidgetContainer, ICompositeNode
	{
		// Constants & Fields

		// This copy's fields under its names: the other copy (048) declares and fills them.
		internal BodyItemCollection m_Items { get { return itemCollection; } set { itemCollection = value; } }

		private ParagraphCollection m_paragraphs { get { return paragraphCollection; } set { paragraphCollection = value; } }
		private TableCollection m_tables { get { return tableCollection; } set { tableCollection = value; } }

		private FormFieldCollection m_formFields { get { return formFields; } set { formFields = value; } }

		// Methods

		#region Constructors

		// Internal constructor
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal Body(WordDocument doc, Node owner)
			: base(doc, owner)
		{
			// Paragraphs and Tables are built on m_Items, so m_Items must exist first; any code
			// that replaces m_Items must rebuild both, as clone does.
			m_Items = new BodyItemCollection(this);

			this.m_paragraphs = new ParagraphCollection(m_Items);
			this.m_tables = new TableCollection(m_Items);
		}
#endif

		// Internal constructor
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal Body(Section section)
			: this(section.Document, section)
		{
		}
#endif


		#endregion



		// Properties	

		/// <summary>
		/// Gets the <see cref="NodeType"/> of this node.
		/// </summary>
		/// <value></value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public override NodeType NodeType
		{
			get
			{
				return NodeType.TextBody;
			}
		}
#endif

		/// <summary>
		/// Gets the <see cref="ParagraphCollection"/> in this text body.
		/// </summary>
		/// <value>The <see cref="ParagraphCollection"/>.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public ParagraphCollection Paragraphs
		{
			get
			{
				return this.m_paragraphs;
			}
		}
#endif

		/// <summary>
		/// Gets the <see cref="TableCollection"/> in this text body.
		/// </summary>
		/// <value>The <see cref="TableCollection"/>.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public TableCollection Tables
		{
			get
			{
			    return m_tables;
			}
		}
#endif


		/// <summary>
		/// Gets the <see cref="FormFieldCollection"/> .
		/// </summary>
		/// <value>The <see cref="FormFieldCollection"/>.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public FormFieldCollection FormFields
		{
			get
			{
				// Created on first use; m_fFormFields reports whether that has happened without
				// creating it.
				if (m_formFields == null)
				{
				    m_formFields = new FormFieldCollection(this);
				}
				return m_formFields; 
			}
		}
#endif

		/// <summary>
		/// Gets the last paragraph in this textbody.
		/// </summary>
		/// <value>The last paragraph.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Paragraph LastParagraph
		{
			get
			{
				// Null for a body with no paragraphs.
				if (this.Paragraphs.Count > 0)
				{
					return this.Paragraphs[this.Paragraphs.Count - 1];
				}
				return null;
			}
		}
#endif

		// Internal members

		internal bool m_fFormFields
		{
			get { return m_formFields != null; }
		}

		internal BodyItemCollection m_Nodes
		{
			get
			{
				return this.m_Items; 
			}
		}

		/// <summary>
		/// Gets the <see cref="NodeCollection"/> in this text body.
		/// </summary>
		/// <value>The <see cref="NodeCollection"/>.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public NodeCollection ChildNodes
		{
			get
			{
				return this.m_Items;
			}
		}
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		protected override INodeCollection WidgetCollection
		{
			get
			{
				return m_Items;
			}
		}
#endif

		// Methods

		#region Public methods

		/// <summary>
		/// Adds an empty paragraph into this body.
		/// </summary>
		/// <returns>
		/// Returns the <see cref="Paragraph"/> that has been added.
		/// </returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Paragraph AddParagraph()
		{
			Paragraph paragraph = new Paragraph(this.Document);
			int index = this.m_Items.Add(paragraph);

			return this.m_Items[index] as Paragraph;
		}
#endif

		/// <summary>
		/// Adds an empty table into this body.
		/// </summary>
		/// <returns>
		/// Returns the <see cref="Table"/> that has been added.
		/// </returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Table AddTable()
		{
            Table table = new Table(this.Document);
			this.m_Items.Add(table);

			return table;
		}
#endif

        /// <summary>
        /// Ensures this instance has at least an empty paragraph. If the body contains something, this method does nothing.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public void EnsureMinimum()
		{
			// Only paragraphs are counted: a body holding just tables still gets an empty
			// paragraph appended.
			if (this.Paragraphs.Count == 0)
			{
			    this.AddParagraph();
			}
		}
#endif

		#endregion

		// Internal Methods

		// findTextSelection找第一个匹配的并返回TextSelection，找不到，返回null
		internal TextSelection findTextSelection(Regex regex)
		{
			// Items are searched in body order; the first with a non-empty match wins, and null
			// means no match.
			foreach (BodyItem item in this.m_Nodes)
			{
			    TextSelection selections = item.Find(regex);
			    if ((selections != null) && (selections.Count > 0))
			    {
			        return selections;
			    }
			}
			return null;
		}


		/// <summary>
		/// Returns all matched XList. Returns null if no match is found.
		/// </summary>
		/// <param name="regex">The regex.</param>
		/// <returns></returns>
		internal TextSelectionList getAllMatchedXList(Regex regex)
		{
		    // Stays null, not empty, when nothing matched; callers test for null.
		    TextSelectionList list = null;

			foreach (BodyItem item in this.m_Nodes)
			{
                TextSelectionList temp = item.getAllMatchedXList(regex);
			    if ((temp != null) && (temp.Count > 0))
			    {
			        if (list == null)
			        {
			            list = new TextSelectionList();
			        }
			        list.AddRange(temp);
			    }
			}
			return list;
		}

		// paragraphs.replace(regex, rep) called by selection。
		/// <summary>
		/// Replaces all mached text by given replaement text.
		/// </summary>
		/// <param name="regex">The regular expression.</param>
		/// <param name="replacement">The replacement.</param>
		/// <returns></returns>
		internal int replace(Regex regex, string replacement)
		{
			int total = 0;
			foreach (BodyItem item in this.m_Nodes)
			{
			    total += item.Replace(regex, replacement);
			    // With ReplaceFirst, stops after the first body item that reports any replacement
			    // and returns that item's count as is.
			    if (Document.ReplaceFirst && (total > 0))
			    {
			        break;
			    }
			}
			return total;
		}

		/// <summary>
		/// Replaces all mached text by the specified text range.
		/// </summary>
		/// <param name="regex">The regular expression.</param>
		/// <param name="range">The range.</param>
		/// <param name="copyCharacterFormat">Whether to copy character format of matched text to the new range.</param>
		/// <returns></returns>
		internal int replace(Regex regex, TextSelection range, bool copyCharacterFormat)
		{
			int total = 0;
			foreach (BodyItem item in this.m_Nodes)
			{
			    total += item.Replace(regex, range, copyCharacterFormat);
			    if (Document.ReplaceFirst && (total > 0))
			    {
			        break;
			    }
			}
			return total;
		}

		/// <summary>
		/// Replaces all mached text by the specified text body part.
		/// </summary>
		/// <param name="regex">The regular expression.</param>
		/// <param name="part">The text body part.</param>
		/// <param name="copyFormat">Whether to copy text format of matched text to the new range.</param>
		/// <returns></returns>
		internal int replace(Regex regex, TextBodyPart part, bool copyFormat)
		{
			// Patterns flagged by ReUtils.againstTrivialMatch are refused before any match is
			// collected.
			if (ReUtils.againstTrivialMatch(regex))
			{
				throw new ArgumentException("Search string cannot be empty");
			}
			// All matches are collected before any replacement, so they are found on the unchanged
			// body.
			TextSelectionList tsList = getAllMatchedXList(regex);
			if (tsList != null)
			{
			    foreach (TextSelection ts in tsList)
				{
					CharacterFormat cf = null;
				    if (copyFormat)
				    {
				        cf = ts.ParaItemRange.CharacterFormat;
				    }
				    int matchedStart = ts.GetStartIndexFirst();
					Paragraph para = ts.OwnerParagraph;
					part.replace(para.OwnerBody, para.GetIndex(), matchedStart, cf, copyFormat);
				    if (Document.ReplaceFirst)
				    {
				        break;
				    }
				}
			    // Returns the number of matches found, even when ReplaceFirst stops after the
			    // first one is replaced.
			    return tsList.Count;
			}
			return 0;
		}

		/// <summary>
		/// Replaces all mached text by the specified <see cref="WordDocument"/>.
		/// </summary>
		/// <param name="regex">The regular expression.</param>
		/// <param name="newDoc">The <see cref="WordDocument"/>.</param>
		/// <param name="copyFormat">Whether to copy character format of matched text to all paragraphs from the given <see cref="WordDocument"/>.</param>
		/// <returns></returns>
		internal int replace(Regex regex, WordDocument newDoc, bool copyFormat)
		{
			if (ReUtils.againstTrivialMatch(regex))
			{
				throw new ArgumentException("Search string cannot be empty");
			}
			CharacterFormat targetCF = null;
			TextSelectionList tsList = getAllMatchedXList(regex);
			if (tsList != null)
			{
			    foreach (TextSelection ts in tsList)
				{
				    if (copyFormat)
				    {
				        targetCF = ts.ParaItemRange.CharacterFormat;
				    }
				    int matchedStart = ts.GetStartIndexFirst();
					Paragraph para = ts.OwnerParagraph;
					// Sections are walked last to first and all go to the same paragraph index and
					// offset, so for sections A, B, C the inserts run C, then B, then A.
					for (int i = newDoc.Sections.Count - 1; i >= 0; i--)
					{
						Section newSection = newDoc.Sections[i];
					    if (!copyFormat)
					    {
					        // Only when format is not copied does the document record the section
					        // being inserted, before part.replace runs.
					        this.Document.m_StartSectionForReplacingString = newSection;
					    }
					    TextBodyPart part = new TextBodyPart(this.Document);
						// A fresh part is built per section and per match.
						part.initByBody(newSection.Body, false);
						part.replace(para.OwnerBody, para.GetIndex(), matchedStart, targetCF, copyFormat);
					}
				    if (Document.ReplaceFirst)
				    {
				        break;
				    }
				}
				return tsList.Count;
			}
			return 0;
		}

		#region 复制

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override object clone()
		{
			// The copy gets its own item collection, with the paragraph and table collections
			// rebuilt over it, so it shares no lists with the source.
			Body body = (Body)base.clone();
			body.m_Items = new BodyItemCollection(body);
			ChildNodes.CloneTo(body.m_Items);
			body.m_paragraphs = new ParagraphCollection(body.m_Items);
			body.m_tables = new TableCollection(body.m_Items);
			body.m_formFields = null;

			return body;
		}
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void setDocument(WordDocument doc, OwnerHolder holder)
		{
			Node node = null;
			// The count is read once, so children must not be added or removed while rebinding.
			for (int i = 0, count = this.ChildNodes.Count; i < count; i++)
			{
				node = this.ChildNodes[i];
				node.setDocument(doc, holder);
			}
		}
#endif

		#endregion

		#region Dispose

		internal void disposeMe()
		{
			// m_Items is set to null only when it held items; an empty collection is kept.
			// Afterwards Paragraphs and Tables return null.
			if (this.m_Items != null && this.m_Items.Count > 0)
			{
				int count = this.m_Items.Count;
				BodyItem obj = null;
				for (int i = 0; i < count; i++)
				{
					obj = this.m_Items[i];
					obj.disposeMe();
					obj = null; // 释放引用
				}
				m_Items.Clear();
				m_Items = null;
			}
			if (this.m_paragraphs != null)
			{
				m_paragraphs.Clear();
				m_paragraphs = null;
			}
			if (this.m_tables != null)
			{
				m_tables.Clear();
				m_tables = null;
			}
			if (this.m_formFields != null)
			{
				m_formFields.m_items.Clear();
				m_formFields = null;
			}
		}

		#endregion

		/// <summary>
		/// An index loop is used because items are removed while walking; every removal steps i
		/// back one. Removing the item at 2 sets i to 1, and the loop moves to 2, which now holds
		/// the former item 3.
		/// </summary>
		internal void acceptRevisions(bool isAccept)
		{
		    BodyItem bodyItem = null;
		    for (int i = 0; i < m_Items.Count; i++)
		    {
		        bodyItem = m_Items[i];

		        // Items whose revision is being dropped and whose content is fully deleted are
		        // removed outright and skip the rest of the body.
		        if (!removeRevisionItem(bodyItem, isAccept, ref i))
		        {
		            bool isDeleteMark = isDeleteMarkExist(bodyItem, isAccept);
		            Table table = bodyItem as Table;
		            if (table != null)
		            {
		                // Accepting drops the table grids; rejecting first restores
		                // TableGridWidths from OriginalColumnWidths, then drops them.
		                if (isAccept)
		                {
		                    table.TableGrids = null;
		                }
		                if (!isAccept && (table.TableGrids != null))
		                {
		                    table.TableGridWidths.Clear();
                            foreach (float colWidth in table.OriginalColumnWidths)
		                    {
		                        float width = colWidth;
		                        table.TableGridWidths.Add(width);
		                    }
		                    table.TableGrids = null;
		                }
		            }
		            // On reject, the changed flags are cleared before the accept and reject checks
		            // below run.
		            if (!isAccept)
		            {
		                clearRevision(bodyItem);
		            }
		            if (bodyItem.IsInsertRevision || bodyItem.IsDeleteRevision || bodyItem.IsInsertChanged)
		            {
		                bodyItem.AcceptRevision();
		            }
		            if (bodyItem.IsDeleteChanged)
		            {
		                bodyItem.RejectRevision();
		            }
		            bodyItem.acceptRevisions(isAccept);
		            // A paragraph with a delete mark that is still present has its items moved to
		            // the front of the next paragraph and is then removed.
		            if (isDeleteMark && canMergeParagraphs(bodyItem))
		            {
		                m_Items.RemoveAt(i);
		                i--;
		            }
		        }
		    }
		}

		private bool removeRevisionItem(BodyItem item, bool isAccept, ref int index)
		{
			// True for an insert revision being rejected or a delete revision being accepted.
			if ((item.IsInsertRevision && !isAccept) || (item.IsDeleteRevision && (isAccept != false)))
			{
                bool isContentDeleted = true;
                // Items other than tables and paragraphs are always removed when the condition
                // above holds.
                if (item is Table)
                {
                    Table table = ((Table)item);
                    isContentDeleted = table.IsContentDeleted();
                }
                else if (item is Paragraph)
                {
                    isContentDeleted = ((Paragraph)item).IsContentDeleted();
                }
                if (isContentDeleted)
                {
                    this.m_Items.RemoveAt(index);
                    index = index - 1;
                    return true;
                }
			}
			return false;
		}

        /// <summary>
        /// Determines whether this text body content has any revision.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this text body content has any revision; otherwise, <c>false</c>.
        /// </returns>
        internal bool HasRevisions()
		{
			foreach (BodyItem item in this.m_Items)
			{
			    if (item.HasRevisions())
			    {
			        return true;
			    }
			}
			return false;
		}

		private static void clearRevision(BodyItem item)
		{
			if (item.IsInsertChanged)
			{
			    item.ClearInsertRevision();
			}
			if (item.IsDeleteChanged)
			{
			    item.clearDeleteRevision();
			}
		}


		private static bool isDeleteMarkExist(BodyItem item, bool isAccept)
		{
			bool isDeleteMark = false;
			// Only a paragraph followed by another paragraph can carry a delete mark that merges.
			if ((item is Paragraph) && (item.NextSibling is Paragraph))
			{
				if ((item.IsInsertRevision && !isAccept) || (item.IsDeleteRevision && (isAccept != false)))
				{
					isDeleteMark = true;
				}
			}
			return isDeleteMark;
		}

		private static bool canMergeParagraphs(BodyItem item)
		{
			// The cast holds because this runs only when isDeleteMark is set, which requires a
			// paragraph.
			Paragraph pNode = (Paragraph)item; // 前面日历已经判断是段落
			int it = pNode.Items.Count - 1;
			Paragraph nextPNode = item.NextSibling as Paragraph;
			if (nextPNode == null)
			{
			    return false;
			}
		    // Inserting at 0 from last to first keeps the order: items a, b, c go in as c, b, a
		    // and end up a, b, c ahead of the next paragraph's own items.
		    for (int j = it; j >= 0; j--)
		    {
		        nextPNode.Items.Insert(0, pNode.Items[j]);
		    }
		    return true;
		}

		#region Internal methods

		/// <summary>
		/// Writes the XML of this instance to document.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void writeXContent()
		{
			// Tables and other body items are written under the same "paragraphs" name as
			// paragraphs.
			this.m_owner.writeXContent("paragraphs", this.m_Items);
		}
#endif

		#endregion
	}
}
