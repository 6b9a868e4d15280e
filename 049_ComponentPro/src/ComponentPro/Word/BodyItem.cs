using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents an item inside a body object. Body items in the current version of Word are <see cref="Paragraph"/> or <see cref="Table"/> objects.
    /// </summary>
    public abstract partial class BodyItem : WidgetBase
    {
        /// <summary>
        /// Finds the first text that matches the given pattern.
        /// </summary>
        /// <param name="pattern">The pattern to search for.</param>
        /// <returns>The selection of the found text.</returns>
        public abstract TextSelection Find(Regex pattern);

        /// <summary>
        /// Replaces all texts that match the given pattern with the given text.
        /// </summary>
        /// <param name="pattern">The pattern to search for.</param>
        /// <param name="replace">The replacement text.</param>
        /// <returns>The number of replacements made.</returns>
        public abstract int Replace(Regex pattern, string replace);

        /// <summary>
        /// Replaces all occurrences of the given text with the replacement text.
        /// </summary>
        /// <param name="given">The text to search for.</param>
        /// <param name="replace">The replacement text.</param>
        /// <param name="caseSensitive">Whether the search is case sensitive.</param>
        /// <param name="wholeWord">Whether only whole words are matched.</param>
        /// <returns>The number of replacements made.</returns>
        public abstract int Replace(string given, string replace, bool caseSensitive, bool wholeWord);

        /// <summary>
        /// Replaces all texts that match the given pattern with the given text selection.
        /// </summary>
        /// <param name="pattern">The pattern to search for.</param>
        /// <param name="textSelection">The replacement text selection.</param>
        /// <returns>The number of replacements made.</returns>
        public abstract int Replace(Regex pattern, TextSelection textSelection);

        /// <summary>
        /// Replaces all texts that match the given pattern with the given text selection.
        /// </summary>
        /// <param name="pattern">The pattern to search for.</param>
        /// <param name="textSelection">The replacement text selection.</param>
        /// <param name="saveFormatting">Whether the formatting of the replaced text is kept.</param>
        /// <returns>The number of replacements made.</returns>
        public abstract int Replace(Regex pattern, TextSelection textSelection, bool saveFormatting);

        /// <summary>
        /// Subclasses supply these; the revision properties and NextItem below only forward to
        /// them.
        /// </summary>
        internal abstract c_GDB FindFirst(Regex pattern);
        internal abstract BodyItem GetNextItem();
        internal abstract void Cleanup();
        internal abstract void UpdateRevisions(bool accept);
        internal abstract bool GetIsInsertRevision();
        internal abstract bool GetIsDeleteRevision();
        internal abstract bool GetHasFormatRevision();
        internal abstract bool GetHasChildRevisions();
        internal abstract void AcceptInsertRevisions();
        internal abstract void RejectInsertRevisions();
        internal abstract void AcceptDeleteRevisions();
        internal abstract void RejectDeleteRevisions();
        internal abstract bool HasRevision();
        internal abstract void SetFormatRevision(bool value);
        internal abstract void SetChildRevisions(bool value);
        internal abstract void SetDeleteRevision(bool value);
        internal abstract void SetInsertRevision(bool value);
        
        #region BodyItem Members

        /// <summary>
        /// Gets the owner body.
        /// </summary>
        /// <value>The owner body.</value>
        public Body OwnerBody
        {
            get
            {
                // Null when there is no owner or the owner is not a Body.
                return Owner as Body;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is inserted revision.
        /// </summary>
        /// <value><c>true</c> if IsInsertRevision; otherwise, <c>false</c>.</value>
        public bool IsInsertRevision
        {
            get
            {
                // Each read calls the subclass again; nothing is cached here.
                return GetIsInsertRevision();
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether this is deleted revision.
        /// </summary>
        /// <value><c>true</c> if IsDeleteRevision; otherwise, <c>false</c>.</value>
        public bool IsDeleteRevision
        {
            get
            {
                return GetIsDeleteRevision();
            }
        }

        internal bool HasFormatRevision
        {
            get
            {
                return GetHasFormatRevision();
            }
        }

        internal bool HasChildRevisions
        {
            get
            {
                return GetHasChildRevisions();
            }
        }

        internal BodyItem NextItem
        {
            get
            {
                return GetNextItem();
            }
        }

        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="BodyItem"/> class.
		/// </summary>
		public BodyItem(WordDocument doc) : base(doc, null) { }

		/// <summary>
		/// get the first body item from the next section.
		/// </summary>
		protected BodyItem GetNextInSection(Section section)
		{
			// A null section yields null rather than throwing.
			if (section == null) {
				return null;
			}

			// Only the immediately following sibling is checked: if it is not a Section or its
			// body has no items, the result is null even when later sections hold items.
			Section nextSection = section.NextSibling as Section;
			if ((nextSection != null) && (nextSection.Body.c_FTD.Count > 0)) {
				// The first item of the next section's body; items of the given section itself are
				// never returned.
				return nextSection.Body.c_FTD[0];
			}
			return null;
		}
    }
}
