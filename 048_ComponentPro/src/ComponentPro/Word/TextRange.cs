using System;
using System.Drawing;
using ComponentPro.Word.Layout;

namespace ComponentPro.Word
{
    public partial class TextRange : ParagraphItem, ITextSpan, ISpan, IExtent, ILaidoutParaItem, ICharacterSource
    {
#if WORD_DUPLICATE // the same member stands in this class's other copy (049), which is kept
        public override NodeType NodeType
        {
            get { return NodeType.TextRange; }
        }
#endif

        string _text = string.Empty;
        int _nLength;

        /// <summary>
        /// Gets or sets the text of the text range.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (049), which is kept
        public virtual string Text
        {
            get
            {
                if (!_isComparing && this.OwnerParagraph != null)
                {
                    string paraText = OwnerParagraph.Text;
                    // Outside comparison mode the text is sliced from the owner paragraph's text
                    // by start and length, so the paragraph text is authoritative and _text is
                    // only a cached copy.
                    _text = paraText.Substring(m_nStart, _nLength);
                }
                // The backup is refreshed on first read, and afterwards only when not paginating
                // and the backup is not fixed; during pagination it keeps the text from before
                // layout.
                if (_backuptext == string.Empty || (!Utils.isPaginating && !_FixedBackupText))
                {
                    _backuptext = _text;
                    _FixTextBackup = true;
                }
                return _text;
            }
            set
            {
                if (_isComparing || this.OwnerParagraph == null)
                {
                    _text = value;
                }
                else if (value != this.Text)
                {
                    // The paragraph is updated before the cached length, because
                    // ChangeParaItemText may depend on the old length to replace the right slice.
                    this.OwnerParagraph.ChangeParaItemText(this, value);
                    _nLength = value.Length;
                }
                _backuptext = _text;
                _isCompRundescrdirty = Document.TrackRunDescriptions;
            }
        }
#endif
        internal bool _FixedBackupText;
#if WORD_DUPLICATE // the same member stands in this class's other copy (049), which is kept
        internal bool _FixTextBackup
        {
            get { return _FixedBackupText; }
            // Pagination must not change whether the backup is fixed.
            set { if (!Utils.isPaginating) _FixedBackupText = value; }
        }
#endif
        internal string _backuptext = string.Empty;
        internal string _backupText { get { return _backuptext; } set { _backuptext = value; } }

        /// <summary>
        /// Gets the character format of the source.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (049), which is kept
        public CharacterFormat CharacterFormat
        {
            get { return m_charFormat; }
            internal set { m_charFormat = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (049), which is kept
        internal int TextLength
        {
            get
            {
                // In comparison mode the text is not tied to the paragraph, so the length comes
                // from the local string.
                if (_isComparing)
                    return _text.Length;
                return _nLength;
            }
            set { _nLength = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override int EndRange
        {
            get
            {
                return base.EndRange + _nLength;
            }
        }
#endif

        private bool _isCompRundescrdirty;
        internal bool _isRunDescrDirty
        {
            get { return _isCompRundescrdirty; }
            set { _isCompRundescrdirty = value; }
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (049), which is kept
        public TextRange(WordDocument doc)
            : base(doc)
        {
            m_charFormat = new CharacterFormat(this.Document);
            m_charFormat.SetOwner(this);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override void Init(Paragraph owner, int pos)
        {
            // The length is cleared before re-attaching, so that assigning the kept text below
            // inserts it into the new owner's text rather than replacing a stale slice.
            this._nLength = 0;
            base.Init(owner, pos);
            //  Sets the text with new Owner set.
            Text = _text;
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override void Reset()
        {
            base.Reset();
            if (this.OwnerParagraph != null)
            {
                // The text is cached before the paragraph's slice is emptied, so the run keeps its
                // text while detached.
                this._text = this.Text;
                OwnerParagraph.ChangeParaItemText(this, string.Empty);
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override object Clone()
        {
            TextRange textRange = (TextRange)base.Clone();
            textRange._text = Text;
            return (object)textRange;
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override void InitComparability(WordDocument doc, OwnerHolder owner)
        {
            base.InitComparability(doc, owner);
        }
#endif

        /// <summary>
        /// Applies the text format to the text.
        /// </summary>
        /// <param name="charFormat">The character format you want to apply.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (049), which is kept
        public void ApplyCharacterFormat(CharacterFormat charFormat)
        {
            if (charFormat != null)
                m_charFormat = charFormat.Clone() as CharacterFormat;
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override void SerializeProperties()
        {
            properties.AddSchemaValue("character-format", m_charFormat);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override void Serialize(XDLWriter writer)
        {
            base.Serialize(writer);
            writer.WriteValue("text", this.Text);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
        internal override bool Deserialize(XDLReader reader)
        {
            if (reader.NodeName == "text")
            {
                // The run is appended, so it starts at the current end of the paragraph text
                // before its content is assigned.
                if (this.OwnerParagraph != null)
                    m_nStart = this.OwnerParagraph.Text.Length;
                Text = reader.ReadContent();
                // For empty content the reader is advanced once more.
                if (Text == "")
                    reader.DocumentReader.Read();
                _isCompRundescrdirty = true;
                return true;
            }
            return false;
        }
#endif

        /// <summary>
        /// Create an paragraph item layout information corresponding to this paragraph item
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            // A run whose text is exactly one tab character is laid out as a tab stop; all other
            // runs get plain left-to-right layout info.
            this._layoutInfo = (Text == "\t") ? (ParagraphItemLayoutInfo)new TabRenderInfo(this) : new ParagraphItemLayoutInfo(LayoutDirection.LTR);
            if (this.PreviousSibling == null && this.NextSibling is FieldMark)
            {
                FieldMark fm = new FieldMark(this.NextSibling as FieldMark, this.Document);
                if (fm.Type == FieldMarkType.FieldEnd)
                    this._layoutInfo.breakAfter = true;
            }
            if (this.NextSibling != null && this.NextSibling is Break && (this.NextSibling as Break).BreakType == BreakType.LineBreak)
                this._layoutInfo.NoNewLine = true;

            // A positive position raises the text by that amount and a negative one lowers it by
            // its absolute value; zero sets neither.
            if (CharacterFormat.Position > 0)
                this._layoutInfo.splitTextRenderInfo.RaisedHeight = CharacterFormat.Position;

            if (this.CharacterFormat.Position < 0)
                this._layoutInfo.splitTextRenderInfo.LoweredHeight = -this.CharacterFormat.Position;

            if (this.PreviousSibling != null && this.PreviousSibling.NodeType == NodeType.FieldMark)
            {
                WordField wordField = this.PreviousSibling.PreviousSibling as WordField;
                if (wordField != null)
                {
                    // After a page field, or a hyperlink field whose bookmark is missing or does
                    // not start with "_Toc", a break is forced after this run.
                    if (wordField.FieldType == FieldType.FieldPage || (wordField.FieldType == FieldType.FieldHyperlink && (new Hyperlink(wordField).BookmarkName == null ||
                        !new Hyperlink(wordField).BookmarkName.StartsWith("_Toc"))))
                        this._layoutInfo.breakAfter = true;
                }
            }

        }

        void ILaidoutParaItem.Draw(ParagraphLayouter layouter, DrawingContext context)
        {
            String drawtext = context._drawText != null ? context._drawText : this.Text;
            ((ITextSpan)this).Draw(layouter, context, drawtext);
        }

        void ITextSpan.Draw(ParagraphLayouter layouter, DrawingContext context, string disptext)
        {
            layouter.DrawTextRange(this, context, disptext);
            DrawRenderShape(layouter, context);
        }

        SizeF ICharacterSource.Measure(ParagraphLayouter g, string spanText)
        {
            return g.MeasureText(this, spanText);
        }

        double ITextSpan.GetLeftSideBearing(ParagraphLayouter g)
        {
            return g.GetLeftSideBearing(this);
        }

        int ITextSpan.GetCharFit(ParagraphLayouter g, double width, string paraText)
        {
            float right = GetRightShade();
            TabLayoutInfo info = this._layoutInfo as TabLayoutInfo;
            // Without tab layout info, a fit of zero characters is accepted.
            bool acceptNoCharfit = info != null ? info._acceptNoCharfit : true;
            return g.FitCharRange(paraText, this, width, !acceptNoCharfit, this.OwnerParagraph.IsInCell, right);
        }

        /// <summary>
        /// Returns zero when the run has no owner, or when a table or the root is reached before a
        /// section. Otherwise returns the section's client width minus the left indent plus the
        /// first-line indent.
        /// </summary>
        internal float GetRightShade()
        {
            Section owner = null;
            float shade = 0;
            if (this.Owner != null)
            {
                Node parent = this.Owner;
                while (!(parent is Section))
                {
                    if (parent is Table || parent.Owner == null)
                        break;
                    parent = parent.Owner;
                }
                if (parent is Section)
                {
                    owner = (Section)parent;
                    shade = owner.PageSetup.ClientWidth - this.OwnerParagraph.ParagraphFormat.LeftIndent + this.OwnerParagraph.ParagraphFormat.FirstLineIndent;
                }
                else shade = 0;
            }
            return shade;
        }

        ISpan[] ISpan.Split(ParagraphLayouter g, SizeF availableSize)
        {
            return Layouter.Span.Break(g, availableSize.Width, (ITextSpan)this, null);
        }

        SizeF IExtent.Measure(ParagraphLayouter g)
        {
            // An empty run is measured with "." to get a line height, and its width is then set to
            // zero.
            if (Text.Equals(string.Empty))
            {
                SizeF empty = g.MeasureText(this, ".");
                empty.Width = 0;
                return empty;
            }
            else
                return g.MeasureText(this, this.Text);
        }

        internal class TabRenderInfo : TabForLayout
        {
            public TabRenderInfo(TextRange range)
                : base(LayoutDirection.LTR)
            {
                // Creating tab layout info clears the run's text, so the tab character itself is
                // never measured or drawn as a glyph.
                range.Text = string.Empty;
                float marginset = range.Document.LastSection.PageSetup.Margins.Left;
                // A left margin of exactly -0.05 is treated as no margin, so tab stops are not
                // shifted by it.
                marginset = marginset != -0.05f ? marginset : 0;
                this._defaultTabSpacing = range.Owner.Document.LastSection.PageSetup.DefaultTabWidth;
                this._marginset = marginset;
                Paragraph paragraph = range.OwnerParagraph;
                ParagraphFormat paraFormat = paragraph.ParagraphFormat;
                ParagraphStyle style = paragraph.GetStyle();
                if (style == null)
                {
                    style = range.Document.Styles.FindByName("Normal", StyleType.ParagraphStyle) as ParagraphStyle;
                    if (style == null)
                        style = (ParagraphStyle)Style.CreateBuiltinStyle(StyleIdentifier.Normal, range.Document);
                }
                // The style's tab stops are used only when the style has any; otherwise the
                // paragraph's own stops are loaded twice, and the matching pass below then only
                // overwrites the same entries.
                if (style.ParagraphFormat.Tabs.Count > 0)
                    paraFormat = style.ParagraphFormat;
                // Style tab stops are loaded first, offset by the left margin. A tab with no
                // position is placed at DeletePosition / 20 (e.g. 1440 / 20 = 72) unless
                // DeletePosition is also zero, in which case it is skipped.
                for (int i = 0, count = paraFormat.Tabs.Count; i < count; i++)
                {
                    Tab tab = paraFormat.Tabs[i];
                    if (tab.Position != 0 || tab.DeletePosition == 0)
                        this.Add((tab.Position != 0 ? tab.Position : (tab.DeletePosition / 20)) + _marginset, (Alignment)tab.Justification, (TabLeader)tab.TabLeader);
                }
                paraFormat = paragraph.ParagraphFormat;
                // Paragraph tab stops are merged over the style's stops. Positions are compared
                // after truncation to whole units, so 72.4 and 72.9 count as the same stop.
                for (int i = 0, count = paraFormat.Tabs.Count; i < count; i++)
                {
                    Tab tab = paraFormat.Tabs[i];
                    bool foundTabPos = false;
                    bool foundDelTabPos = false;
                    int index = 0;
                    if (this.items.Count != 0)
                    {
                        for (int ij = 0; ij < this.items.Count; ij++)
                        {
                            if (Math.Truncate(items[ij]._position) == Math.Truncate(tab.Position + _marginset))
                            {
                                foundTabPos = true;
                                index = ij;
                                break;
                            }
                            else if (Math.Truncate(items[ij]._position) == Math.Truncate((tab.DeletePosition / 20) + _marginset))
                            {
                                foundDelTabPos = true;
                                index = ij;
                                break;
                            }
                        }
                    }
                    if (tab.Position != 0 || tab.DeletePosition == 0)
                    {
                        if (!foundDelTabPos && !foundTabPos)
                            this.Add((tab.Position != 0 ? tab.Position : (tab.DeletePosition / 20)) + _marginset, (Alignment)tab.Justification, (TabLeader)tab.TabLeader);
                    }
                    // A paragraph tab whose delete position matches an existing stop removes that
                    // stop; a match on position instead overwrites alignment, position and leader
                    // in place.
                    if (foundDelTabPos)
                        this.items.RemoveAt(index);
                    else if (foundTabPos)
                    {
                        this.items[index]._tablmnt = (Alignment)tab.Justification;
                        this.items[index]._position = (tab.Position != 0 ? tab.Position : (tab.DeletePosition / 20)) + _marginset;
                        this.items[index]._tabldr = (TabLeader)tab.TabLeader;
                    }
                }
            }
        }
    }
}
