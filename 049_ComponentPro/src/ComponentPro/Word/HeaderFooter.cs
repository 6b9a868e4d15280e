using ComponentPro.Word.Layout;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents an header or footer of a section.
	/// </summary>
	public partial class HeaderFooter : Body
	{
		private HeaderFooterType m_type;

		private bool isHeaderDefined;
		// Determines whether the header or footer is linked to previous section's header or footer.
		private bool m_LinkToPrevious;

		#region Constructors

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal HeaderFooter(Section section, HeaderFooterType type)
			: base(section)
		{
			this.m_type = type;
			this.m_LinkToPrevious = true;
		}
#endif
		#endregion

		#region Properties

		/// <summary>
		/// Gets the <see cref="NodeType"/> of this node.
		/// </summary>
		/// <value></value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public override NodeType NodeType
		{
			get
			{
				return NodeType.HeaderFooter;
			}
		}
#endif

		/// <summary>
		/// Gets or sets the type of this header or footer.
		/// </summary>
		internal HeaderFooterType m_Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		internal bool m_UsedInSection
		{
			get
			{
				Section section = m_OwnerNode as Section;
				// Used when explicitly defined, or when none of the section's even, odd or
				// first-page headers is predefined.
				if (isHeaderDefined)
				{
				    return true;
				}
			    if ((section != null) 
                    && !section.HeadersFooters.EvenHeader.IsHeaderPredefined() 
                    && !section.HeadersFooters.OddHeader.IsHeaderPredefined() 
                    && !section.HeadersFooters.FirstPageHeader.IsHeaderPredefined())
			    {
			        return true;
			    }
			    return false;
			}
			set { isHeaderDefined = value; }
		}

		/// <summary>
		///  Gets or sets a value indicating whether header or footer is linked to previous section's header or footer.
		/// </summary>
		/// <value><c>true</c> if link to previous; otherwise, <c>false</c>.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public bool LinkToPrevious
		{
			get
			{
				return this.isLinkToPrevious();
			}
			set
			{
				this.linkToPrevious(value);
			}
		}
#endif

		#endregion

		internal bool IsHeaderPredefined()
		{
			return isHeaderDefined;
		}

		#region Private methods

		/// <summary>
		/// Gets a value indicating whether this instance is link to previous.
		/// </summary>
		/// <returns></returns>
		private bool isLinkToPrevious()
		{
			Section section = this.m_OwnerNode as Section;
			if (section == null)
			{
			    return false;
			}
			int index = section.GetIndex();
			// The first section never links to a previous one.
			if (index == 0)
			{
			    this.m_LinkToPrevious = false;
			}
		    else if (index > 0)
			{
				// The result depends only on whether this header/footer has child nodes: empty
				// means linked. Reading stores the flag, so a value set earlier holds only while
				// it agrees with the content.
				for (int i = 0; i < 6; i++)
				{
				    if (this.m_Nodes.Count > 0)
				    {
				        this.m_LinkToPrevious = false;
				        break;
				    }
				    m_LinkToPrevious = true;
				}
			}
			return this.m_LinkToPrevious;
		}

		/// <summary>
		/// Links to previous.
		/// </summary>
		/// <param name="isLinkToPre">if set to <c>true</c> [is link to pre].</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private void linkToPrevious(bool isLinkToPre)
		{
			if (isLinkToPre)
			{
				// The section now holds a fresh, empty HeaderFooter of the same type, which starts
				// linked; this instance is no longer the section's.
				this.m_Items.Clear();
				(this.m_OwnerNode as Section).HeadersFooters[m_type] = new HeaderFooter(this.m_OwnerNode as Section, m_type);
			}
			else
			{
				// Content is copied from the nearest earlier section not linked to previous,
				// matching by type, and appended to the current items; with no such section
				// nothing is copied.
				Section preSection = this.getPrevious();

				if (preSection != null)
				{
					foreach (HeaderFooter headerFooter in preSection.HeadersFooters)
					{
					    // isObject runs before the type check can fail, so it can be skipped for
					    // other types.
					    if ((m_type == headerFooter.m_type) && this.isObject(headerFooter))
					    {
					        headerFooter.m_Items.CloneTo(this.m_Items);
					    }
					}
				}
			}
			this.m_LinkToPrevious = isLinkToPre;
		}
#endif

		/// <summary>
		/// Get the previous section which headerfooter is not linked to previous.
		/// </summary>
		private Section getPrevious()
		{
			Section preSection = (this.m_OwnerNode as Section).PreviousSibling as Section;
			while (preSection != null)
			{
				HeaderFooterManager headerFooter = preSection.HeadersFooters;
			    if (!headerFooter.LinkToPrevious)
			    {
			        return preSection;
			    }
				preSection = preSection.PreviousSibling as Section;
			}
			return preSection;
		}

		/// <summary>
		/// Determines whether this instance is objects of <see cref="HeaderFooter"/> . 
		/// </summary>
		/// <param name="headFooter">The head footer.</param>
		/// <returns>
		/// 	<c>true</c> if this instance is object; otherwise, <c>false</c>.
		/// </returns>
		private bool isObject(HeaderFooter headFooter)
		{
			// Pictures and text boxes are marked to clone as objects; any other ShapeObject stops
			// the copy, but marks already set stay.
			foreach(Paragraph paragraph in headFooter.Paragraphs)
			{
				foreach(ParagraphItem obj in paragraph.Items)
				{
					if(obj is Picture || obj is TextBox)
					{
						obj.m_CloneAsObject = true;
					}
					else if(obj is ShapeObject)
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
