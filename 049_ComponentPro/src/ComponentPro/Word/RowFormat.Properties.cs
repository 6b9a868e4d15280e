/*
 * Keeps table-row formatting as keyed values on top of an optional sprm list. A read goes through
 * GetValue and EnsurePropertyLoaded: the first time a key is read, LoadProperty decodes it from
 * the sprm list and writes it into the keyed store, with values in twentieths of a point divided
 * by 20. A write goes through SetValue and ApplyProperty, which hands the key to c_B0A.c_JS2
 * together with the TableRowProperties built from the same list, and then marks the format
 * changed. Borders, paddings and positioning are child formats; their edits come back through
 * OnChange, and isUpdating mutes that path while loaders fill them. c_TS2 copies another
 * RowFormat, and the attribute and element members persist either the raw sprm bytes or individual
 * attributes.
 */
using System;

namespace ComponentPro.Word
{
    /// <summary>Defines formatting options of table rows. </summary>
    public partial class RowFormat : FormatBase
    {
        #region Constants


        /// <summary>
        /// Keys share one value store with the keys of TablePositioning, so a new key must not
        /// clash with any key used through GetValue or GetDefaultValue here. TextureStyleKey (110) and
        /// PatternColorKey (111) already reuse the numbers of VertPositionAbsKey and
        /// HorizPositionKey.
        /// </summary>
        internal const int BordersKey = 1;
        internal const int HeightKey = 2;
        internal const int PaddingsKey = 3;

        internal const int CellSpacingKey = 52;

        internal const int LeftIndentKey = 53;

        internal const int RepeatHeaderKey = 102;
        internal const int IsAutoResizedKey = 103;
        internal const int IsBreakAcrossPagesKey = 106;
        internal const int BidiKey = 104;
        internal const int HorizontalAlignmentKey = 105;
        internal const int WidthBeforeKey = 107;

        internal const int BackColorKey = 108;

        internal const int PatternColorKey = 111;

        internal const int TextureStyleKey = 110;

        internal const int SpareKey = 6;
        internal const int WrapTextAroundKey = 119;
        internal const int PositioningKey = 120;

        /// <summary>
        /// PaddingLeftKey and PaddingRightKey are keys in the Paddings store, not in this one, so
        /// their numbers can repeat keys used here; only SetDefaultPaddings uses them.
        /// </summary>
        private const int PaddingLeftKey = 1;
        private const int PaddingRightKey = 4;

        #endregion
        #region Fields
        /// <summary>
        /// Built from sprmList by EnsureTableProperties the first time it is needed. It stays null
        /// while sprmList is null, and c_ZNB clears it so the next access rebuilds it.
        /// </summary>
        private TableRowProperties tableProps;
        /// <summary>
        /// Set by SetValue and by OnChange. c_TS2 reads the source's value to choose between taking
        /// the raw sprm list and re-encoding from tableProps.
        /// </summary>
        private bool isChanged;
        /// <summary>
        /// True only while a loader pushes decoded values into a child composite, so OnChange and
        /// TablePositioning.SetValue ignore those writes.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// c_TS2 sets this on both the source and the target when they end up holding the same
        /// list. ApplyProperty then replaces sprmList with sprmList.c_HBC() before it writes.
        /// </summary>
        private bool isSharedSprms;

        /// <summary>
        /// Starts at 100 and is only read and written through WidthPercent.
        /// </summary>
        private float widthPercent = 100;
        private c_Q1A rowInfo;

        #endregion
        /// <summary>Initializes a new instance of the <see cref="RowFormat"/> class. </summary>
        public RowFormat()
        { }
        internal RowFormat(WordDocument document)
            : base(document)
        { }
        #region Properties

        /// <summary>Gets or sets background (shading) color of the row. </summary>
        public System.Drawing.Color BackColor
        {
            // The cast needs a stored value or a default from GetDefaultValue for this key; a key with no
            // default there throws ArgumentOutOfRangeException.
            get { return (System.Drawing.Color)GetValue(BackColorKey); }
            set { SetValue(BackColorKey, value); }
        }


        internal TextureStyle Texture
        {
            get { return (TextureStyle)(GetValue(TextureStyleKey)); }
            set { SetValue(TextureStyleKey, value); }
        }

        /// <summary>Gets collection of borders of the table row. </summary>
        public BorderCollection Borders
        {
            // On first read with sprms present, LoadBorders fills the collection from sprm 54803.
            // The as-cast gives null if the stored value is not a BorderCollection.
            get { return GetValue(BordersKey) as BorderCollection; }
        }
        /// <summary>Gets left, right, top and botoom paddings of the the table row. </summary>
        public Paddings Paddings
        {
            // On first read with sprms present, LoadPaddings fills the stored Paddings through
            // tableProps.
            get { return GetValue(PaddingsKey) as Paddings; }
        }

        /// <summary>Gets or sets the spacing between the cells of the specified row. </summary>
        public float CellSpacing
        {
            // Falls back to -1 when LoadCellSpacing finds no usable 6-byte operand.
            get { return (float)GetValue(CellSpacingKey); }
            set { SetValue(CellSpacingKey, value);}
        }

        /// <summary>Gets or sets left margin of the row. </summary>
        public float LeftIndent
        {
            // Loaded as tableProps.c_FDY divided by 20, so 720 gives 36.
            get { return (float)GetValue(LeftIndentKey); }
            set { SetValue(LeftIndentKey, value); }
        }

        /// <summary>Gets or sets whether the table row size should be automatically adjusted to fit row contents.</summary>
        public bool IsAutoResized
        {
            get { return (bool)GetValue(IsAutoResizedKey); }
            set { SetValue(IsAutoResizedKey, value); }
        }

        /// <summary>Gets or sets whether to break across pages. </summary>
        public bool IsBreakAcrossPages
        {
            // The loaded value is the inverse of toggle sprm 13315, so a set toggle gives false.
            // With no sprm the default is true.
            get { return (bool)GetValue(IsBreakAcrossPagesKey); }
            set { SetValue(IsBreakAcrossPagesKey, value); }
        }

        /// <summary>Gets or sets whether row cells must be displayed in right to left direction.</summary>
        public bool Bidi
        {
            get { return (bool)GetValue(BidiKey); }
            set { SetValue(BidiKey, value); }
        }

        /// <summary>Gets or sets how the row should be justified horizontally. </summary>
        public RowAlignment HorizontalAlignment
        {
            // Loaded as the Int16 of sprm 21504 cast to RowAlignment; it is 0 when the sprm is
            // absent.
            get { return (RowAlignment)GetValue(HorizontalAlignmentKey); }
            set { SetValue(HorizontalAlignmentKey, value); }
        }

        /// <summary>Gets or sets how the table should be wrapped around the text. </summary>
        public bool WrapTextAround
        {
            // Reading this key runs LoadPositioning, the same loader used for Positioning.
            get { return (bool)GetValue(WrapTextAroundKey); }
            set { SetValue(WrapTextAroundKey, value); }
        }

        /// <summary>Gets formatting options related to floating tables. </summary>
        public TablePositioning Positioning
        {
            // The TablePositioning composite comes from GetDefComposite with this format as owner;
            // its own values live in this format's store.
            get { return GetValue(PositioningKey) as TablePositioning; }
        }

        /// <summary>
        /// Replacing the list does not reset tableProps, because EnsureTableProperties only builds
        /// when tableProps is null.
        /// </summary>
        internal SprmList Sprms
        {
            get { return sprmList; }
            set { sprmList = value; }
        }
        internal TableRowProperties TableProperties
        {
            get
            {
                // Stays null when sprmList is null, because EnsureTableProperties returns early
                // then.
                if (tableProps == null) {
                    EnsureTableProperties();
                }
                return tableProps;
            }
            set { tableProps = value; }
        }

        internal bool IsChanged
        {
            get { return isChanged; }
            set { isChanged = value; }
        }

        internal float WidthBefore
        {
            get
            {
                // The stored value is in twentieths of a point and converts to points, e.g. 360
                // gives 18. Int16.MinValue marks "not stored", so the default from GetDefaultValue applies
                // instead.
                if (!HasKey(WidthBeforeKey)) {
                    Int16 width = ReadWidthBefore();
                    if (width != Int16.MinValue) {
                        this[WidthBeforeKey] = width / 20f;
                    }
                }
                return (float)this[WidthBeforeKey];
            }
            // Writes the store directly, skipping ApplyProperty, so isChanged is not set and
            // nothing goes back into the sprm list.
            set { this[WidthBeforeKey] = value; }
        }

        internal bool HasRowMarker
        {
            // Reads the first operand byte of sprm 54887.
            get { return ReadRowMarker(); }
            // Setting false does nothing; the marker can only be added here, and cleared through
            // AcceptChanges.
            set
            {
                if (value) {
                    WriteRowMarker();
                }
            }
        }

        /// <summary>
        /// Plain field access; nothing in this class derives it from the sprm list.
        /// </summary>
        internal float WidthPercent
        {
            get { return widthPercent; }
            set { widthPercent = value; }
        }

        internal c_Q1A RowInfo
        {
            get { return rowInfo; }
            set { rowInfo = value; }
        }

        internal TableRow Row
        {
            // Null whenever the owner c_NLW is not a TableRow; OnChange, for instance, treats the
            // owner as a Table.
            get { return c_NLW as TableRow; }
        }

        internal float Height
        {
            // Loaded from sprm 37895 in twentieths of a point, e.g. 300 gives 15; it is 0 when
            // absent.
            get { return (float)GetValue(HeightKey); }
            set { SetValue(HeightKey, value); }
        }
        internal bool IsUpdating
        {
            // Read by TablePositioning.SetValue, which then skips pushing a value back during a
            // load.
            get { return isUpdating; }
        }
        #endregion
        #region Functions
        #region Format funkiotns

        /// <summary>
        /// Does nothing without a sprm list or when tableProps already exists, so one
        /// TableRowProperties serves the list until c_ZNB clears it.
        /// </summary>
        private void EnsureTableProperties()
        {
            if (sprmList == null)
                return;
            if (tableProps != null)
                return;
            tableProps = new TableRowProperties(sprmList);
        }

        /// <summary>
        /// Loading happens before the indexer read, so the store holds the decoded sprm value if
        /// there is one; otherwise the indexer gives what was set, or the default.
        /// </summary>
        internal object GetValue(int key)
        {
            EnsurePropertyLoaded(key);
            return this[key];
        }
        /// <summary>
        /// The value is stored before ApplyProperty runs, and ApplyProperty passes this format to
        /// c_B0A.c_JS2.
        /// </summary>
        internal void SetValue(int key, object value)
        {
            this[key] = value;
            ApplyProperty(key);
            isChanged = true;
        }

        internal void EnsurePropertyLoaded(int key)
        {
            // The update flag means the key was already loaded or written, so a value set later is
            // never overwritten by a reload.
            if (IsPropertyUpdated(key)) {
                return ;
            }
            // Without sprms no flag is set, and every read returns the stored value or the
            // default.
            if (Sprms != null) {
                EnsureTableProperties();
                // The flag is set before LoadProperty so loaders that read back through GetValue
                // stop early. LoadPositioning reads Positioning, which calls
                // GetValue(PositioningKey); with the flag already set, that call returns instead
                // of loading again.
                SetPropUpdateFlag(key);
                LoadProperty(key);
            }
        }

        internal void ApplyProperty(int key)
        {
            // A list shared with another RowFormat is replaced by its c_HBC() result before this
            // format writes into it.
            if (isSharedSprms && (sprmList != null)) {
                sprmList = sprmList.c_HBC();
            }
            EnsureTableProperties();
            // The flag is set even when there are no sprms, so a later GetValue keeps the written
            // value.
            SetPropUpdateFlag(key);
            if (Sprms == null) {
                return;
            }
            c_B0A.c_JS2(key, this, tableProps);
        }


        internal bool HasSprms()
        {
            return (sprmList != null);
        }
        #endregion
        #region Custom props

        /// <summary>
        /// Gives the Int16 at operand offset 1 of sprm 63073 only when the operand is exactly 3
        /// bytes. A missing list, sprm or operand, or any other length, gives the Int16.MinValue
        /// sentinel.
        /// </summary>
        private Int16 ReadWidthBefore()
        {
            if (sprmList == null) {
                return Int16.MinValue;
            }
            c_Y5A sprm = sprmList[63073];
            if (sprm == null || sprm.Operand == null) {
                return Int16.MinValue;
            }
            if (sprm.Operand.Length == 3) {
                return BitConverter.ToInt16(sprm.Operand, 1);
            }
            return Int16.MinValue;
        }

        /// <summary>
        /// Borders and Paddings ignore the keyed store and count as set only when their sprm from
        /// GetSprmOption is present. Other keys count if stored, or if their mapped sprm exists;
        /// unmapped keys (Int32.MaxValue) count only if stored.
        /// </summary>
        internal override bool IsSet(int key)
        {
            switch (key) {
                case BordersKey:
                case PaddingsKey:
                    break;
                default:
                    if (HasKey(key)) {
                        return true;
                    }
                    break;
            }
            if (sprmList == null || sprmList.Count == 0) {
                return false;
            }
            int num = GetSprmOption(key);
            if (num == Int32.MaxValue) {
                return false;
            }
            c_Y5A sprm = sprmList[num];
            if (sprm == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only three keys map to a sprm code; Int32.MaxValue means "no sprm", and IsSet treats it
        /// that way.
        /// </summary>
        protected override Int32 GetSprmOption(Int32 propertyKey)
        {
            switch (propertyKey) {
                case IsBreakAcrossPagesKey:
                    return 0x3403;
                case PaddingsKey:
                    return 0xD634;
                case HeightKey:
                    return 0x9407;
            }
            return Int32.MaxValue;
        }
        private bool ReadRowMarker()
        {
            // An empty list gives false without indexing it.
            if (sprmList == null || (sprmList != null && sprmList.Count == 0)) {
                return false;
            }
            c_Y5A sprm = sprmList[54887];
            if (sprm != null) {
                byte[] data = sprm.Operand;
                return data[0] == 1;
            }
            return false;
        }
        /// <summary>
        /// Sets operand byte 0 of sprm 54887 to 1 and passes the sprm to c_JEC. A new sprm gets an
        /// 8-byte operand, and a missing list is created first, so after this call the list always
        /// exists.
        /// </summary>
        private void WriteRowMarker()
        {
            if (sprmList != null) {
                c_Y5A sprm = sprmList[54887];
                if (sprm == null) {
                    sprm = new c_Y5A(54887);
                    sprm.Operand = new byte[8];
                }
                byte[] data = sprm.Operand;
                data[0] = 0x1;
                sprmList.c_JEC(sprm);
            }
            else {
                sprmList = new SprmList();
                c_Y5A sprm = new c_Y5A(54887);
                sprm.Operand = new byte[8];
                sprm.Operand[0] = 0x1;
                sprmList.c_JEC(sprm);
            }
        }
        /// <summary>clear the formatting settings in the collection</summary>
        internal override void AcceptChanges()
        {
            // Removes sprm 54887, the row marker, and 13928, then defers to the base. When the
            // list is null or c_QYB is 0, the base AcceptChanges is not called at all.
            if (sprmList != null && this.sprmList.c_QYB > 0) {
                sprmList.c_K4W(54887);
                sprmList.c_K4W(13928);
                base.AcceptChanges();
            }
        }
        #endregion
        /// <summary>
        /// Only composites already in the store are ensured; Positioning is not handled here.
        /// </summary>
        protected internal override void EnsureComposites()
        {
            if (HasKey(BordersKey)) {
                EnsureComposites(BordersKey);
            }
            if (HasKey(PaddingsKey)) {
                EnsureComposites(PaddingsKey);
            }
        }

        /// <summary>
        /// Each composite is created with this format as owner and its key. Keys other than these
        /// three get null.
        /// </summary>
        protected override FormatBase GetDefComposite(Int32 key)
        {
            switch (key) {
                case BordersKey:
                    return GetDefComposite(BordersKey, new BorderCollection(this, BordersKey));
                case PaddingsKey:
                    return GetDefComposite(PaddingsKey, new Paddings(this, PaddingsKey));
                case PositioningKey:
                    return GetDefComposite(PositioningKey, new TablePositioning(this, PositioningKey));
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Also serves the TablePositioning keys, since TablePositioning.GetDefaultValue forwards
        /// here. Any key not listed throws ArgumentOutOfRangeException, so GetValue on such a key
        /// fails unless a value was stored first.
        /// </summary>
        internal override object GetDefaultValue(int key)
        {
            switch (key) {
                case CellSpacingKey:
                    return -1f;
                case LeftIndentKey:
                    return 0f;

                case RepeatHeaderKey:
                    return 0f;
                case IsAutoResizedKey:
                    return false;
                case BidiKey:
                    return false;
                case IsBreakAcrossPagesKey:
                    return true;
                case HorizontalAlignmentKey:
                    return RowAlignment.Left;

                case WidthBeforeKey:
                    return 0f;

                case BackColorKey:
                    return System.Drawing.Color.Empty;
                case HeightKey:
                    return 0f;

                case TablePositioning.HorizPositionAbsKey:
                    return AbsoluteHorizontalPosition.Left;
                case TablePositioning.VertPositionAbsKey:
                    return AbsoluteVerticalPosition.None;

                case TablePositioning.HorizPositionKey:
                case TablePositioning.VertPositionKey:
                case TablePositioning.DistanceFromTopKey:
                case TablePositioning.DistanceFromBottomKey:
                    return 0f;

                case TablePositioning.DistanceFromLeftKey:
                case TablePositioning.DistanceFromRightKey:
                    return 9f;
                case TablePositioning.HorizRelationToKey:
                    return RelativeHorizontalPosition.Column;
                case TablePositioning.VertRelationToKey:
                    return RelativeVerticalPosition.Paragraph;

                case WrapTextAroundKey:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("key");
            }
        }

        /// <summary>
        /// Each attribute that is present goes through its property setter, and so through
        /// SetValue, marking the format changed. The stored names differ from the property names:
        /// LeftOffset maps to LeftIndent and BidiTable to Bidi.
        /// </summary>
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);

            if (reader.HasAttribute("CellSpacing")) {
                this.CellSpacing = reader.ReadSingle("CellSpacing");
            }
            if (reader.HasAttribute("LeftOffset")) {
                this.LeftIndent = reader.ReadSingle("LeftOffset");
            }
            if (reader.HasAttribute("HAlignment")) {
                this.HorizontalAlignment = (RowAlignment)reader.ReadEnum("HAlignment", typeof(RowAlignment));
            }
            if (reader.HasAttribute("IsAutoResized")) {
                this.IsAutoResized = reader.ReadBoolean("IsAutoResized");
            }
            if (reader.HasAttribute("IsBreakAcrossPages")) {
                this.IsBreakAcrossPages = reader.ReadBoolean("IsBreakAcrossPages");
            }
            if (reader.HasAttribute("BidiTable")) {
                this.Bidi = reader.ReadBoolean("BidiTable");
            }
        }

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            // With a sprm list, no attributes are written, not even the base ones; c_GU1 writes
            // the raw list as internal-data instead.
            if(sprmList != null) {
                return;
            }
            base.c_EU1(writer);

            // Each field is written only when it differs from its default in GetDefaultValue, and the reader
            // only sets fields it finds, so a missing field comes back as the default.
            if (this.CellSpacing != -1f) {
                writer.WriteAttribute("CellSpacing", this.CellSpacing);
            }
            if (this.LeftIndent != 0) {
                writer.WriteAttribute("LeftOffset", this.LeftIndent);
            }
            if (this.HorizontalAlignment != RowAlignment.Left) {
                writer.WriteAttribute("HAlignment", this.HorizontalAlignment);
            }
            if (this.IsAutoResized) {
                writer.WriteAttribute("IsAutoResized", this.IsAutoResized);
            }
            if (!this.IsBreakAcrossPages) {
                writer.WriteAttribute("IsBreakAcrossPages", this.IsBreakAcrossPages);
            }
            if (this.Bidi) {
                writer.WriteAttribute("BidiTable", this.Bidi);
            }
        }

        internal override void c_LU1()
        {
            // Borders and Paddings are handed to c_K1A only when no sprm list exists, matching the
            // case in which c_EU1 writes attributes.
            if (sprmList == null) {
                c_K1A.SetStoreValue("borders", this.Borders);
                c_K1A.SetStoreValue("Paddings", this.Paddings);
            }
        }

        internal override void c_GU1(INodeElementWriter writer)
        {
            base.c_GU1(writer);
            if (this.sprmList != null) {
                // The buffer is sized from c_QYB, the same size that AcceptChanges checks before clearing.
                byte[] arr = new byte[sprmList.c_QYB];
                sprmList.c_CBC(arr, 0);
                writer.WriteBase64("internal-data", arr);
            }
        }

        internal override bool c_JU1(INodeXmlReader reader)
        {
            bool rez = base.c_JU1(reader);

            // An internal-data element rebuilds sprmList from its base64 bytes, and the method
            // then reports the element as handled.
            if (reader.LocalName == "internal-data") {
                byte[] data = reader.ReadBase64();
                sprmList = new SprmList(data);
                rez = true;
            }

            return rez;
        }

        #region IChanged Members

        /// <summary>
        /// The order matters. Loader writes (isUpdating) and document loading are ignored first. An
        /// owning Table is then notified even when there are no sprms. Only with sprms is the
        /// Borders or Paddings flag set, so a later GetValue does not reload them over the child's
        /// edit.
        /// </summary>
        protected override void OnChange(FormatBase format, Int32 propKey)
        {
            if (isUpdating) {
                return;
            }
            if (c_NLW != null && c_NLW.Document.isLoading) {
                return;
            }
            if (c_NLW != null && c_NLW is Table) {
                (c_NLW as Table).OnFormatChanged(format, propKey);
            }
            if (sprmList == null) {
                return;
            }
            int key = int.MinValue;
            // A single Border counts as a borders change; any other format, such as
            // TablePositioning, leaves the key at Int32.MinValue and flags nothing.
            if (format is Border || format is BorderCollection) {
                key = BordersKey;
            }
            else if (format is Paddings) {
                key = PaddingsKey;
            }
            if (key != Int32.MinValue) {
                SetPropUpdateFlag(key);
                isChanged = true;
            }
        }

        #endregion

        /// <summary>
        /// Chooses one of four paths. When the document's c_W41 or c_X41 is set and the source is
        /// unchanged with sprms, both formats share one list. When the source is unchanged with
        /// sprms, its list is copied through c_HBC. When it is changed and has tableProps, those
        /// are written into a copy or a new list. Otherwise the keyed values are copied.
        /// </summary>
        internal override void c_TS2(FormatBase source)
        {
            base.c_TS2(source);

            if (source is RowFormat) {
                RowFormat rf = source as RowFormat;
                if ((Document != null) && (Document.c_W41 || Document.c_X41) && (rf.IsChanged == false)) {
                    if (rf.Sprms != null) {
                        sprmList = rf.Sprms;
                        isSharedSprms = true;
                        rf.isSharedSprms = true;
                        return;
                    }
                }
                if (rf.IsChanged == false && rf.Sprms != null) {
                    sprmList = rf.sprmList.c_HBC();
                    return;
                }
                else {
                    if (rf.tableProps != null) {
                        if (rf.sprmList != null)
                            sprmList = rf.sprmList.c_HBC();
                        else
                            sprmList = new SprmList();
                        // rf.tableProps.c_CBC writes into the list; afterwards sprm 54803 from the
                        // source list, when present, is added again as a c_HBC copy.
                        rf.tableProps.c_CBC(sprmList);
                        if (rf.sprmList != null && rf.sprmList.c_S3W(54803)) {
                            sprmList.c_JEC(rf.sprmList[54803].c_HBC());
                        }
                    }
                    else {
                        // Without sprms or tableProps the keyed values are copied, composites are
                        // ensured, and c_LVX is cleared.
                        CopyValues(rf);
                        EnsureComposites();
                        c_LVX = false;
                    }
                }
            }
        }

        internal override void c_TF2()
        {
            // Removes seven fixed sprm codes, and only from a non-empty list.
            if (sprmList != null && sprmList.Count > 0) {
                sprmList.c_K4W(13837);
                sprmList.c_K4W(37902);
                sprmList.c_K4W(37903);
                sprmList.c_K4W(37919);
                sprmList.c_K4W(37904);
                sprmList.c_K4W(37918);
                sprmList.c_K4W(37905);
            }
        }

        internal override void c_ZNB()
        {
            base.c_ZNB();
            // Dropping tableProps makes the next EnsureTableProperties build it again from the
            // current sprmList.
            tableProps = null;
        }


        /// <summary>
        /// Keys not listed here leave the store untouched, so their reads return the stored value
        /// or GetDefaultValue. This method is only reached when Sprms is not null.
        /// </summary>
        private void LoadProperty(int key)
        {
            switch (key) {
                case BordersKey:
                    LoadBorders();
                    break;
                case PaddingsKey:
                    LoadPaddings();
                    break;
                case CellSpacingKey:
                    LoadCellSpacing();
                    break;
                case LeftIndentKey:
                    this[LeftIndentKey] = tableProps.c_FDY / 20f;
                    break;
                case HeightKey:
                    this[HeightKey] = sprmList.GetInt16(37895, 0) / 20f;
                    break;
                case IsAutoResizedKey:
                    this[IsAutoResizedKey] = sprmList.GetToggle(13845, false);
                    break;
                case IsBreakAcrossPagesKey:
                    this[IsBreakAcrossPagesKey] = !sprmList.GetToggle(13315, false);
                    break;
                case BidiKey:
                    this[BidiKey] = sprmList.GetToggle(22027, false);
                    break;
                case HorizontalAlignmentKey:
                    this[HorizontalAlignmentKey] = (RowAlignment)sprmList.GetInt16(21504, 0);
                    break;
                case BackColorKey:
                    // BackColor is stored only when tableProps.c_FC3 exists; otherwise the default
                    // Color.Empty applies.
                    if (tableProps.c_FC3 != null) {
                        this[BackColorKey] = tableProps.c_FC3.c_AAL;
                    }
                    break;
                case PositioningKey:
                case WrapTextAroundKey:
                    LoadPositioning();
                    break;
            }
        }
        /// <summary>
        /// Reads six 8-byte border records from operand 54803 at offsets 0, 8 through 40; record 3,
        /// for example, starts at 24. A missing operand is read as 48 zero bytes.
        /// </summary>
        internal void LoadBorders()
        {
            byte[] arr = Sprms.GetOperand(54803);

            BorderSet arrBrds = new BorderSet();

            if (arr == null) {
                arr = new byte[48];
            }

            for (int i = 0; i < 6; i++)
            {
                arrBrds[i] = new BorderRecord();
                arrBrds[i].ReadBrc(arr, i * 8);
            }
            // isUpdating mutes OnChange while c_B0A.c_KC3 fills the collection, so loading does
            // not flag the key or mark the format changed.
            isUpdating = true;
            c_B0A.c_KC3(arrBrds, this[BordersKey] as BorderCollection);
            isUpdating = false;
        }


        /// <summary>
        /// tableProps must read the cell paddings from the list before c_B0A.c_BT2 copies c_LC3
        /// into the Paddings composite.
        /// </summary>
        private void LoadPaddings()
        {
            tableProps.ReadCellPaddings(sprmList);
            isUpdating = true;
            c_B0A.c_BT2(tableProps.c_LC3, this[PaddingsKey] as Paddings);
            isUpdating = false;
        }

        /// <summary>
        /// Reads Positioning, which re-enters GetValue; the recursion ends because the update flag
        /// is set before LoadProperty.
        /// </summary>
        private void LoadPositioning()
        {
            tableProps.ReadPositioning(sprmList);
            isUpdating = true;
            c_B0A.c_OC3(tableProps, Positioning);
            isUpdating = false;
        }

        /// <summary>
        /// Only a 6-byte operand of sprm 54835 is used. Its UInt16 at offset 4 is divided by 20, so
        /// 144 gives 7.2. Any other operand leaves the -1 default.
        /// </summary>
        private void LoadCellSpacing()
        {
            byte[] data = sprmList.GetOperand(54835);

            if (data != null && data.Length == 6) {
                float rowSpace = BitConverter.ToUInt16(data, 4) / 20f;
                if (rowSpace >= 0) {
                    this[CellSpacingKey] = rowSpace;
                }
            }
        }

        /// <summary>setting the default paddings</summary>
        internal void SetDefaultPaddings()
        {
            // 5.4 points is applied only to sides not already stored in Paddings, through its
            // setters, so explicit values are kept.
            if (!this.Paddings.HasKey(PaddingLeftKey)) {
                this.Paddings.Left = (float)5.4;
            }
            if (!this.Paddings.HasKey(PaddingRightKey)) {
                this.Paddings.Right = (float)5.4;
            }
        }
    }
}
