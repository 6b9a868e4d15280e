/*
 * Exposes paragraph formatting as typed properties over the keyed value store inherited from
 * FormatBase, backed by a list of binary property records (sprmList) and a ParagraphFormatCache
 * (paraProps) that decodes them. Reads go through GetPropValue, which on the first access per key
 * runs LoadProperty to copy the decoded record value into the store. Writes go through
 * SetPropValue and UpdateSprms, which store the value and pass it with the cache to c_ZZA.c_JS2.
 * After EnsureParaProps runs, sprmList and paraProps share one record set. Copying from another
 * format (c_TS2) can defer a second clone of the records until the first write, and serialization
 * emits either attributes or a base64 "internal-data" element.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
namespace ComponentPro.Word {
	using System;
	using System.Windows;

	public partial class ParagraphFormat : FormatBase {
		/// <summary>
		/// Property keys used with the indexer, GetDefaultValue, GetSprmOption and LoadProperty.
		/// Their values must stay distinct, because several switch statements use them as case
		/// labels and duplicate labels do not compile.
		/// </summary>
		internal const short c_WDZ = 0;
		internal const short c_UBZ = 2;
		internal const short c_E62 = 68;
		internal const short c_YDZ = 3;
		internal const short c_F62 = 69;
		internal const short c_ZDZ = 5;
		internal const short c_YD1 = 70;
		internal const short c_FDZ = 6;
		internal const short c_AEZ = 8;
		internal const short c_CEZ = 9;
		internal const short c_EDZ = 10;
		internal const short c_KDZ = 11;
		internal const short c_GDZ = 12;
		internal const short c_AE1 = 13;
		internal const short c_PBZ = 20;
		internal const short c_BU0 = 21;
		internal const short c_XD1 = 22;
		internal const short c_T1Z = 30;
		internal const short c_NEY = 31;
		internal const short c_WBZ = 32;
		internal const short c_XBZ = 33;
		internal const short c_G62 = 50;
		internal const short c_EEZ = 52;
		internal const short c_H62 = 53;
		internal const short c_BEZ = 54;
		internal const short c_DEZ = 55;
		internal const short c_TDZ = 56;
		internal const short c_MEZ = 57;
		internal const short c_PEZ = 58;
		internal const short c_JEZ = 59;
		internal const short c_NEZ = 60;
		internal const short c_LEZ = 61;
		internal const short c_QEZ = 62;
		internal const short c_KEZ = 63;
		internal const short c_OEZ = 64;
		internal const short c_QX2 = 65;
		internal const short c_REZ = 66;
		internal const short c_SEZ = 67;
		internal const short c_RDZ = 71;
		internal const short c_XEZ = 72;
		internal const short c_AFZ = 73;
		internal const short c_CFZ = 74;
		/// <summary>
		/// Built lazily by EnsureParaProps. The PropertySprms setter and c_TS2 reset it to null, so
		/// the next use rebuilds it around the current sprmList.
		/// </summary>
		private ParagraphFormatCache paraProps;
		/// <summary>
		/// Set to true only while LoadBorders runs, so that filling the border objects does not
		/// make OnChange write them back into the records.
		/// </summary>
		private bool suppressChange;
		/// <summary>
		/// Set by c_TS2 on its first branch. UpdateSprms then clones the records once, before the
		/// first write, and clears the flag.
		/// </summary>
		private bool copySprmsOnWrite;
		private bool extraFlag;

		public bool Bidi {
			get { return (bool) GetPropValue(ParagraphFormat.c_NEY); }
			set { 
				SetPropValue(ParagraphFormat.c_NEY, value); 
			}
		}

		/// <summary>
		/// GetSprmOption has no record code for c_T1Z, so IsSet is true here only once the key is
		/// stored. The empty collection is stored first. GetPropValue then runs LoadTabs once per
		/// key, which replaces the collection when a tab record exists.
		/// </summary>
		public TabCollection Tabs {
			get {
				if(!IsSet(ParagraphFormat.c_T1Z))
					c_U1Z(); 
				return (TabCollection) GetPropValue(ParagraphFormat.c_T1Z); 
			}
		}

		public bool Keep {
			get { return (bool) GetPropValue(ParagraphFormat.c_FDZ); }
			set { 
				SetPropValue(ParagraphFormat.c_FDZ, value); 
			}
		}
	
		public bool KeepFollow {
			get { return (bool) GetPropValue(ParagraphFormat.c_EDZ); }
			set { 
				SetPropValue(ParagraphFormat.c_EDZ, value); 
			}
		}

		public bool PageBreakBefore {
			get { return (bool) GetPropValue(ParagraphFormat.c_GDZ); }
			set { 
				SetPropValue(ParagraphFormat.c_GDZ, value); 
			}
		}

		/// <summary>
		/// This value lives only in the indexer and never in the records, so a missing key reads as
		/// false. For the same reason c_TS2 copies it explicitly and c_EU1 writes it even when
		/// records exist.
		/// </summary>
		public bool PageBreakAfter {
			get { return this[ParagraphFormat.c_AE1] != null && (bool) this[ParagraphFormat.c_AE1]; }
			set { 
				this[ParagraphFormat.c_AE1]=value; 
			}
		}

		public bool WidowControl {
			get { return (bool) GetPropValue(ParagraphFormat.c_KDZ); }
			set { 
				SetPropValue(ParagraphFormat.c_KDZ, value); 
			}			
		}

		public HorizontalAlignment HorizontalAlignment {
			get { return (HorizontalAlignment) GetPropValue(ParagraphFormat.c_WDZ); }
			set { 
				SetPropValue(ParagraphFormat.c_WDZ,value); 
			}
		}

		public float LeftIndent {
			get { return (float) GetPropValue(ParagraphFormat.c_UBZ); }
			set { 
				SetPropValue(ParagraphFormat.c_UBZ,value); 
			}
		}

		/// <summary>
		/// Loaded from paraProps.LeftIndent divided by 20, whereas LeftIndent is loaded from
		/// LeftIndent80.
		/// </summary>
		internal float c_XS0 {
			get { return (float) GetPropValue(ParagraphFormat.c_E62);}
			set { SetPropValue(ParagraphFormat.c_E62,value);}
		}

		public float RightIndent {
			get { return (float) GetPropValue(ParagraphFormat.c_YDZ); }
			set { 
				SetPropValue(ParagraphFormat.c_YDZ,value); 
			}
		}

		internal float c_BE1 {
			get { return (float) GetPropValue(ParagraphFormat.c_F62);}
			set { SetPropValue(ParagraphFormat.c_F62,value);}
		}

		public float FirstLineIndent {
			get { return (float) GetPropValue(ParagraphFormat.c_ZDZ); }
			set { 
				SetPropValue(ParagraphFormat.c_ZDZ, value); 
			}
		}

		internal float c_ZD1 {
			get {return (float) GetPropValue(ParagraphFormat.c_YD1);}
			set {SetPropValue(ParagraphFormat.c_YD1, value);}
		}

		public float BeforeSpacing {
			get { return (float) GetPropValue(ParagraphFormat.c_AEZ); }
			set { 
				SetPropValue(ParagraphFormat.c_AEZ, value); 
			}
		}

		public float AfterSpacing {
			get { return (float) GetPropValue(ParagraphFormat.c_CEZ); }
			set { 
				SetPropValue(ParagraphFormat.c_CEZ, value); 
			}
		}

		/// <summary>
		/// No setter. The first read runs LoadBorders through LoadPropertyOnce, and the as-cast
		/// yields null if the stored value is not a BorderCollection.
		/// </summary>
		public BorderCollection Borders  {
			get { return GetPropValue(ParagraphFormat.c_PBZ) as BorderCollection; }
		}
		
		public System.Drawing.Color BackColor {
			get { return (System.Drawing.Color) GetPropValue(ParagraphFormat.c_BU0); }
			set { 
				SetPropValue(ParagraphFormat.c_BU0,value); 
			}
		}

		public bool ColumnBreakAfter {
			get {return this[ParagraphFormat.c_XD1] != null && (bool) this[ParagraphFormat.c_XD1];}
			set { this[ParagraphFormat.c_XD1] = value; }
		}

		/// <summary>
		/// Clearing paraProps makes the next EnsureParaProps build a cache attached to the new list
		/// instead of the old one.
		/// </summary>
		internal SprmList PropertySprms {
			get { return base.sprmList; }
			set{
				paraProps=null;
				base.sprmList=value;
			}
		}

		/// <summary>
		/// LineSpacing and LineSpacingRule share one record code, so LoadLineSpacing fills both
		/// keys whichever is read first.
		/// </summary>
		public float LineSpacing {
			get{return (float) GetPropValue(ParagraphFormat.c_EEZ);}
			set{SetPropValue(ParagraphFormat.c_EEZ,value);}
		}

		public LineSpacingRule LineSpacingRule {
			get{return (LineSpacingRule) GetPropValue(ParagraphFormat.c_H62);}
			set{SetPropValue(ParagraphFormat.c_H62,value);}
		}
		
		internal System.Drawing.Color c_WUN {
			get { return (System.Drawing.Color)GetPropValue(ParagraphFormat.c_WBZ); }
			set { }
		}

		internal TextureStyle c_AWX {
			get { return (TextureStyle)GetPropValue(ParagraphFormat.c_XBZ); } 
			set { SetPropValue(ParagraphFormat.c_XBZ, value);}
		}

		/// <summary>
		/// Reading this builds the cache on first use, so it does not return null once called.
		/// </summary>
		internal ParagraphFormatCache PropertyCache {
			get { EnsureParaProps(); return paraProps; }
		}

		public bool SpaceBeforeAuto {
			get {return (bool)GetPropValue(ParagraphFormat.c_BEZ);}
			set{SetPropValue(ParagraphFormat.c_BEZ,value);}
		}

		public bool SpaceAfterAuto {
			get{return (bool)GetPropValue(ParagraphFormat.c_DEZ);}
			set{SetPropValue(ParagraphFormat.c_DEZ,value);}
		}

		/// <summary>
		/// Any missing key or stored value outside 0 to 9 reads as BodyText. This includes the 255
		/// default from GetDefaultValue.
		/// </summary>
		public OutlineLevel OutlineLevel {
			get {
				if(!IsSet(ParagraphFormat.c_TDZ)) return OutlineLevel.BodyText;
				byte val=(byte)GetPropValue(ParagraphFormat.c_TDZ);
				if(val>=(byte)0 && val<=(byte)9)
					return (OutlineLevel)Enum.ToObject(typeof(OutlineLevel),val);
				return ComponentPro.Word.OutlineLevel.BodyText;
			}
			// The enum is stored as a byte so that the getter's byte cast succeeds. A value read
			// from records is also stored as a byte.
			set{SetPropValue(ParagraphFormat.c_TDZ,(byte)value);}
		}

		/// <summary>
		/// These five properties bypass the key store and UpdateSprms. They read and write cache
		/// fields directly, after EnsureParaProps guarantees the cache exists.
		/// </summary>
		internal bool c_AGY {
			get {EnsureParaProps(); return paraProps.c_AGY;}
			set {EnsureParaProps(); paraProps.c_AGY=value;}
		}

		internal byte c_HGY {
			get {EnsureParaProps(); return paraProps.c_HGY;}
			set {EnsureParaProps(); paraProps.c_HGY=value;}
		}

		internal byte c_FGY {
			get {EnsureParaProps(); return paraProps.c_FGY;}
			set {EnsureParaProps(); paraProps.c_FGY=value;}
		}

		internal short c_KGY {
			get {EnsureParaProps(); return paraProps.FrameX;}
			set {EnsureParaProps(); paraProps.FrameX=value;}
		}

		internal short c_LGY {
			get {EnsureParaProps(); return paraProps.FrameY;}
			set {EnsureParaProps(); paraProps.FrameY=value;}
		}
		/// <summary>
		/// True only when a record with code 0x460B is present in sprmList. It is false when there
		/// is no list at all.
		/// </summary>
		internal bool c_WEZ {
			get{
				if(sprmList!=null){
					if(sprmList[0x460B]!=null)
						return true;
					return false;
				}
				return false;
			}
		}	
		
		internal bool c_ZEY {
			get {return (bool) GetPropValue(ParagraphFormat.c_QX2);}
			// Only true is stored. Assigning false leaves the current value, and AcceptChanges is
			// what resets key 65 to false.
			set {if (value) SetPropValue(ParagraphFormat.c_QX2, value);}
		}

		internal bool c_YFY {
			get {return (bool) GetPropValue(ParagraphFormat.c_RDZ);}
			set {SetPropValue(ParagraphFormat.c_RDZ,value);}
		}

		internal bool c_OGY {
			get {return extraFlag;}
			set {extraFlag=value;}
		}
  		public ParagraphFormat() : base(){}
		public ParagraphFormat(WordDocument document) : base(document) {}

		/// <summary>
		/// Loads the key from the records at most once, then returns whatever the indexer holds for
		/// it.
		/// </summary>
		private object GetPropValue(int key) {
			LoadPropertyOnce(key);
			return this[key];
		}

		/// <summary>
		/// The flag is set before LoadProperty, so a key whose record is missing still counts as
		/// loaded and is not looked up again. UpdateSprms sets the same flag, so a later read never
		/// overwrites an assigned value with the record's value.
		/// </summary>
		internal void LoadPropertyOnce(int key){
			if(IsPropertyUpdated(key))
				return;
			EnsureParaProps();
			this.SetPropUpdateFlag(key);
			LoadProperty(key);
		}

		/// <summary>
		/// Builds paraProps on first use. With no record set, a fresh one is created and adopted as
		/// sprmList. Otherwise the existing sprmList is attached to the new ParagraphFormatCache, so reads and writes
		/// share one record set.
		/// </summary>
		private void EnsureParaProps(){
			if(paraProps==null){
				if(sprmList==null){
					paraProps=new ParagraphFormatCache();
					sprmList=paraProps.PropertySprms;
				}
				else{
					paraProps=new ParagraphFormatCache();
					paraProps.Papx.Sprms=sprmList;
				}
			}
		}

		/// <summary>
		/// The value goes into the indexer first, so it is readable even if the record update that
		/// follows does not produce a matching record.
		/// </summary>
		private void SetPropValue(int key, object value) {
			this[key] = value;
			UpdateSprms(key, value);
		}

		/// <summary>
		/// Every setter funnels through here. If c_TS2 set copySprmsOnWrite, the first write
		/// replaces sprmList with the result of c_HBC and clears the flag. All later writes then go
		/// straight to that record set.
		/// </summary>
		private void UpdateSprms(int key, object value) {
			if(copySprmsOnWrite && sprmList!=null){
				sprmList=sprmList.c_HBC();
				copySprmsOnWrite=false;
				if(paraProps!=null)
					paraProps.Papx.Sprms=sprmList;
			}
			// Runs after a possible clone. If no cache existed yet, the new one attaches to the
			// cloned list.
			EnsureParaProps();
			this.SetPropUpdateFlag(key);
			c_ZZA.c_JS2(key,value,paraProps,this);
		}

		/// <summary>
		/// Stores the collection and pushes it into the records, the same way a property setter
		/// does.
		/// </summary>
		internal void c_TQW(TabCollection tabs) {
			this[ParagraphFormat.c_T1Z] = tabs;
			UpdateSprms(ParagraphFormat.c_T1Z, tabs);
		}
		
		/// <summary>
		/// Stores an empty collection without touching the records or the update flag, so a
		/// following LoadPropertyOnce can still load tabs.
		/// </summary>
		internal void c_U1Z() {
			this[ParagraphFormat.c_T1Z] = new TabCollection(base.c_U7Q, this);
		}

		/// <summary>
		/// Composites are prepared only for the border key, and only once it is stored.
		/// </summary>
		protected internal override void EnsureComposites() {
			if (HasKey(ParagraphFormat.c_PBZ))
				this.EnsureComposites(new int[] { ParagraphFormat.c_PBZ });
		}

		/// <summary>
		/// Supplies the value for a key with nothing stored. Keys without a case, such as c_MEZ
		/// (57) or c_PBZ (20), throw ArgumentException.
		/// </summary>
		internal override object GetDefaultValue(int key) {
			switch(key){ 
				case ParagraphFormat.c_WDZ :
					return ComponentPro.Word.HorizontalAlignment.Left;
				case ParagraphFormat.c_UBZ :
				case ParagraphFormat.c_YDZ :
				case ParagraphFormat.c_ZDZ :
				case ParagraphFormat.c_E62 :
				case ParagraphFormat.c_F62 :
				case ParagraphFormat.c_YD1 :
					return 0f;
				case ParagraphFormat.c_FDZ :
				case ParagraphFormat.c_EDZ :
				case ParagraphFormat.c_KDZ :
				case ParagraphFormat.c_GDZ :
				case ParagraphFormat.c_AE1 :
				case ParagraphFormat.c_XD1 :
				case ParagraphFormat.c_NEY :
				case ParagraphFormat.c_QX2 :
					return false;
				case ParagraphFormat.c_AEZ :
				case ParagraphFormat.c_CEZ :
					return 0f;
				case ParagraphFormat.c_BU0 :
				case ParagraphFormat.c_WBZ :
					return System.Drawing.Color.Empty;
				case ParagraphFormat.c_G62 :
					return null;
				case ParagraphFormat.c_EEZ :
					return 0f;
				case ParagraphFormat.c_H62 :
					return ComponentPro.Word.LineSpacingRule.AtLeast;
				case ParagraphFormat.c_T1Z :
					// Returns a new empty collection on each call.
					return new TabCollection(Document,this);
				case ParagraphFormat.c_XBZ :
					return TextureStyle.TextureNil;
				case ParagraphFormat.c_BEZ:
				case ParagraphFormat.c_DEZ:
				case ParagraphFormat.c_RDZ:
					return false;
				case ParagraphFormat.c_TDZ:
					// 255 lies outside 0 to 9, so the OutlineLevel getter reports BodyText for it.
					return (byte)255;
				default :
					throw new ArgumentException("key has invalid value");
			}

		}

		/// <summary>
		/// Only the border key yields a composite: a BorderCollection owned by this format. All
		/// other keys return null.
		/// </summary>
		protected override FormatBase GetDefComposite(int key) {
			switch(key){
				case ParagraphFormat.c_PBZ :
					return GetDefComposite(key, new BorderCollection(this,key));
			}
			return null;
		}

		/// <summary>
		/// There are two paths. When Document.c_W41 or c_X41 is true, the source records are
		/// cloned, copySprmsOnWrite is set and paraProps is kept. Otherwise paraProps is dropped,
		/// the records are cloned and c_ST2 is cleared. In both paths the two break flags are
		/// copied through the indexer, because they are not held in records.
		/// </summary>
		internal override void c_TS2(FormatBase format) {
			base.c_TS2(format);
			ParagraphFormat source=format as ParagraphFormat;
			if(source!=null){
				if(Document.c_W41 || Document.c_X41){
					if(source.PropertySprms!=null){
						sprmList=source.PropertySprms.c_HBC();
						copySprmsOnWrite=true;
					}
				}
				else{
					if(source.PropertySprms!=null){
						paraProps=null;
						sprmList=source.PropertySprms.c_HBC();
					}
					c_ST2=null;
				}
				this[ParagraphFormat.c_AE1]=source.PageBreakAfter;
				this[ParagraphFormat.c_XD1]=source.ColumnBreakAfter;
			}
		}
		 
		/// <summary>
		/// Each attribute that is present goes through its public setter, so the value lands in
		/// both the store and the records. Absent attributes leave the current value.
		/// </summary>
		internal override void c_XT1(INodeAttributeReader reader) {
			base.c_XT1(reader);
			if(reader.HasAttribute("Bidi"))
				this.Bidi=reader.ReadBoolean("Bidi");
			if(reader.HasAttribute("HrAlignment"))
				this.HorizontalAlignment=(HorizontalAlignment)reader.ReadEnum("HrAlignment",typeof(HorizontalAlignment));
			if(reader.HasAttribute("LeftIndent"))
				this.LeftIndent=reader.ReadSingle("LeftIndent");
			if(reader.HasAttribute("RightIndent"))
				this.RightIndent=reader.ReadSingle("RightIndent");
			if(reader.HasAttribute("FirstLineIndent"))
				this.FirstLineIndent=reader.ReadSingle("FirstLineIndent");
			if(reader.HasAttribute("Keep"))
				this.Keep=reader.ReadBoolean("Keep");
			if(reader.HasAttribute("BeforeSpacing"))
				this.BeforeSpacing=reader.ReadSingle("BeforeSpacing");
			if(reader.HasAttribute("AfterSpacing"))
				this.AfterSpacing=reader.ReadSingle("AfterSpacing");
			if(reader.HasAttribute("KeepFollow"))
				this.KeepFollow=reader.ReadBoolean("KeepFollow");
			if(reader.HasAttribute("WidowControl"))
				this.WidowControl=reader.ReadBoolean("WidowControl");
			if(reader.HasAttribute("PageBreakBefore"))
				this.PageBreakBefore=reader.ReadBoolean("PageBreakBefore");
			if(reader.HasAttribute("PageBreakAfter"))
				this.PageBreakAfter=reader.ReadBoolean("PageBreakAfter");
			if(reader.HasAttribute("BackColor"))
				this.BackColor=reader.ReadColor("BackColor");
			if (reader.HasAttribute("ColumnBreakAfter"))
				this.ColumnBreakAfter=reader.ReadBoolean("ColumnBreakAfter");
			if (reader.HasAttribute("LineSpacing"))
				this.LineSpacing = reader.ReadSingle("LineSpacing");
			if (reader.HasAttribute("LineSpacingRule"))
				this.LineSpacingRule = (LineSpacingRule)reader.ReadEnum("LineSpacingRule", typeof(LineSpacingRule));
			if (reader.HasAttribute("ForeColor"))
				this.c_WUN = reader.ReadColor("ForeColor");
			if (reader.HasAttribute("Texture"))
				this.c_AWX= (TextureStyle) reader.ReadEnum("Texture", typeof(TextureStyle));
		}
		
		/// <summary>
		/// The break flags are written whenever stored. Every other attribute is skipped when
		/// records exist, because c_GU1 then writes the records as base64 instead.
		/// </summary>
		internal override void c_EU1(INodeAttributeWriter writer) {
			base.c_EU1(writer);
			if(HasKey(ParagraphFormat.c_AE1))
				writer.WriteAttribute("PageBreakAfter",PageBreakAfter);
			if(HasKey(ParagraphFormat.c_XD1))
				writer.WriteAttribute("ColumnBreakAfter",this.ColumnBreakAfter);
			if(sprmList!=null)
				return;
			if(IsSet(ParagraphFormat.c_NEY))
				writer.WriteAttribute("Bidi",Bidi);
			if(IsSet(ParagraphFormat.c_WDZ))
				writer.WriteAttribute("HrAlignment",this.HorizontalAlignment);
			if(IsSet(ParagraphFormat.c_UBZ))
				writer.WriteAttribute("LeftIndent",LeftIndent);
			if(IsSet(ParagraphFormat.c_YDZ))
				writer.WriteAttribute("RightIndent",RightIndent);
			if(IsSet(ParagraphFormat.c_ZDZ))
				writer.WriteAttribute("FirstLineIndent",FirstLineIndent);
			if(IsSet(ParagraphFormat.c_FDZ))
				writer.WriteAttribute("Keep",Keep);
			if(IsSet(ParagraphFormat.c_AEZ))
				writer.WriteAttribute("BeforeSpacing",BeforeSpacing);
			if(IsSet(ParagraphFormat.c_CEZ))
				writer.WriteAttribute("AfterSpacing",AfterSpacing);
			if(IsSet(ParagraphFormat.c_EDZ))
				writer.WriteAttribute("KeepFollow",KeepFollow);
			if(IsSet(ParagraphFormat.c_KDZ))
				writer.WriteAttribute("WidowControl",WidowControl);
			if(IsSet(ParagraphFormat.c_GDZ))
				writer.WriteAttribute("PageBreakBefore",PageBreakBefore);
			// BackColor is tested by IsEmpty rather than IsSet, so reading it here can trigger
			// LoadShading.
			if (!BackColor.IsEmpty)
				writer.WriteAttribute("BackColor",BackColor);
			if(IsSet(ParagraphFormat.c_EEZ))
				writer.WriteAttribute("LineSpacing",LineSpacing);
			if(IsSet(ParagraphFormat.c_H62))
				writer.WriteAttribute("LineSpacingRule",LineSpacingRule);
			if (c_WUN!=System.Drawing.Color.Empty)
				writer.WriteAttribute("ForeColor",c_WUN);
			// Written only when the loaded value differs from default(TextureStyle).
			if(c_AWX!=default(TextureStyle))
				writer.WriteAttribute("Texture", this.c_AWX);
		}
		
		/// <summary>
		/// The buffer length comes from c_QYB, and c_CBC fills it from offset 0. Nothing is written
		/// when there are no records.
		/// </summary>
		internal override void c_GU1(INodeElementWriter writer) {
			base.c_GU1(writer);
			if(sprmList!=null){
				byte[] data=new byte[PropertySprms.c_QYB];
				PropertySprms.c_CBC(data,0);
				writer.WriteBase64("internal-data",data);
			}
		}
		
		/// <summary>
		/// On an "internal-data" element, a new SprmList is built from the bytes and attached to
		/// any existing cache, and true is returned to mark the element as handled. For other
		/// elements the base result is passed through.
		/// </summary>
		internal override bool c_JU1(INodeXmlReader  reader) {
			bool flag=base.c_JU1(reader);
			if(reader.LocalName=="internal-data"){
				byte[] tmpArray=reader.ReadBase64();
				sprmList=new SprmList(tmpArray);
				flag=true;
				if(paraProps!=null)
					paraProps.Papx.Sprms=sprmList;
			}
			return flag;
		}

		/// <summary>
		/// Runs only without records. Reading Borders and Tabs here forces them to load or be
		/// created before they are stored under these names.
		/// </summary>
		internal override void c_LU1() {
			if(sprmList==null){
				c_K1A.SetStoreValue("borders",Borders);
				c_K1A.SetStoreValue("Tabs",Tabs);
			}
		}

		/// <summary>
		/// Only border changes are written back here. Other properties write through their own
		/// setters. Changes are ignored while borders load, or while the owner's document has isLoading
		/// set.
		/// </summary>
		protected override void OnChange(FormatBase format, int propKey) {
			
			// Guard against writes caused by LoadBorders filling the border objects.
			if(suppressChange)
				return;			
			if(c_NLW!=null && c_NLW.Document.isLoading)
				return;
			// int.MinValue means no key applies. A change from any other kind of format object is
			// ignored.
			int key=int.MinValue;
			if(format is Border || format is BorderCollection)
				key=(int)ParagraphFormat.c_PBZ;
			if(key!=int.MinValue)
				UpdateSprms(key, this[key]);
		}

		/// <summary>
		/// Key 65 is c_QX2 and is reset to false. The records are edited, and base.AcceptChanges runs, only
		/// when a non-empty record set exists.
		/// </summary>
		internal override void AcceptChanges() {
			// This reset runs even when there is no record set.
			this[65]=false;
			if(sprmList!=null && sprmList.c_QYB>0){
				sprmList.c_K4W(0x2664);
				sprmList.c_K4W(0xC63F);
				sprmList.c_K4W(0xC66F);
				base.AcceptChanges();
			}
		}

		/// <summary>
		/// Acts only when the list has records. Three of the six codes passed to c_K4W (0x261B,
		/// 0x8418, 0x8419) are the codes that GetSprmOption returns for c_XEZ, c_AFZ and c_CFZ.
		/// </summary>
		internal override void c_TF2(){
			if(sprmList!=null && sprmList.Count>0){
				sprmList.c_K4W(0x261B); 
				sprmList.c_K4W(0x2423); 
				sprmList.c_K4W(0x8418);
				sprmList.c_K4W(0x8419); 
				sprmList.c_K4W(0x842F);
				sprmList.c_K4W(0x4622);
			}
		}

		/// <summary>
		/// The props link is made only when the document has isLoading set. source is cast with as and
		/// must be a ParagraphFormat.
		/// </summary>
		internal override void c_KZX(FormatBase format){
			base.c_KZX(format);
			// Outside loading, nothing beyond the base call happens.
			if(Document.isLoading){
				ParagraphFormat source=format as ParagraphFormat;
				if(source.PropertyCache==null)
					return;
				PropertyCache.Parent=source.PropertyCache;
			}
		}

		/// <summary>
		/// A stored key wins. Otherwise the key counts as set only if it maps to a record code and
		/// that record is present. For example, c_T1Z maps to int.MaxValue and so is set only when
		/// stored.
		/// </summary>
		internal override bool IsSet(int key) {
			
			if(HasKey(key)){
				return true;
			}
			if(sprmList==null || sprmList.Count==0){
				return false;
			}
			int num=GetSprmOption(key);
			if(num==int.MaxValue){
				return false;
			}
			c_Y5A sprm=sprmList[num];
			if(sprm==null){
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same lookup as IsSet, except that the local check uses HasBoolKey instead of HasKey.
		/// </summary>
		internal bool c_L72(int key) {
			if(HasBoolKey(key)){
				return true;
			}
			if(sprmList==null || sprmList.Count==0){
				return false;
			}
			int num=GetSprmOption(key);
			
			if(num==int.MaxValue){
				return false;
			}
			c_Y5A sprm=sprmList[num];
			return sprm!=null;
		}

		/// <summary>
		/// On a local miss, the parent format's props are linked through Parent and queried by
		/// record code.
		/// </summary>
		internal bool IsSetOrInherited(int key) {
			bool flag=IsSet(key);
			if(!flag){
				if(BaseFormat!=null){
					int num=GetSprmOption(key);
					// The Parent link is reassigned on every call, so it follows the current
					// BaseFormat.
					PropertyCache.Parent=(BaseFormat as ParagraphFormat).PropertyCache;
					if(PropertyCache.IsSet(num))
						return true;
				}
			}
			return flag;
		}

		/// <summary>
		/// The parent's value counts only when its record exists and its ToggleValue is set.
		/// </summary>
		internal bool IsToggleSetOrInherited(int key) {
			bool flag=c_L72(key);
			if(!flag){
				if(BaseFormat!=null){
					int num=GetSprmOption(key);
					PropertyCache.Parent=(BaseFormat as ParagraphFormat).PropertyCache;
					// The parent's value is read through ToggleValue only after c_S3W confirms the
					// key, and it counts only if that record is also set.
					if(PropertyCache.PropertySprms.c_S3W(key)){
						bool hasValue=PropertyCache.PropertySprms[num].ToggleValue;
						if(PropertyCache.IsSet(num)){
							if(hasValue)
								return true;
						}
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Needs paraProps to exist already, because this method does not call EnsureParaProps
		/// before reading it. Local records are checked first, then the parent's through the Parent
		/// link.
		/// </summary>
		internal bool HasShadingSprm() {
			if(paraProps.PropertySprms[0xC64D]!=null || paraProps.PropertySprms[0x442D]!=null)
				return true;
			if(BaseFormat!=null){
				PropertyCache.Parent=(BaseFormat as ParagraphFormat).PropertyCache;
				if(PropertyCache.IsSet(0xC64D) || PropertyCache.IsSet(0x442D))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Maps a property key to the code of the record that holds it. int.MaxValue means no
		/// record, as for c_T1Z, c_PBZ and c_BU0, so IsSet for those keys depends only on the
		/// store.
		/// </summary>
		protected override int GetSprmOption(int propertyKey){
			switch(propertyKey){
				case ParagraphFormat.c_NEY :
					return 0x2441;
				case ParagraphFormat.c_FDZ :
					return 0x2405;
				case ParagraphFormat.c_EDZ :
					return 0x2406;
				case ParagraphFormat.c_GDZ :
					return 0x2407;
				case ParagraphFormat.c_KDZ :
					return 0x2431;
				case ParagraphFormat.c_UBZ :
					return 0x840F;
				case ParagraphFormat.c_YDZ :
					return 0x840E;
				case ParagraphFormat.c_ZDZ :
					return 0x8411;
				case ParagraphFormat.c_AEZ :
					return 0xA413;
				case ParagraphFormat.c_CEZ :
					return 0xA414;
				case ParagraphFormat.c_EEZ :
				// Both keys share code 0x6412, so one record answers IsSet for both.
				case ParagraphFormat.c_H62 :
					return 0x6412;
				case ParagraphFormat.c_WDZ :
					return 0x2403;
				case ParagraphFormat.c_DEZ :
					return 0x245C;
				case ParagraphFormat.c_BEZ :
					return 0x245B;
				case ParagraphFormat.c_TDZ :
					return 0x2640;
				case ParagraphFormat.c_MEZ :
					return 0x6425;
				case ParagraphFormat.c_LEZ :
					return 0xC64F;
				case ParagraphFormat.c_PEZ :
					return 0x6427;
				case ParagraphFormat.c_QEZ :
					return 0xC651;
				case ParagraphFormat.c_JEZ :
					return 0x6424;
				case ParagraphFormat.c_KEZ :
					return 0xC64E;
				case ParagraphFormat.c_NEZ :
					return 0x6426;
				case ParagraphFormat.c_OEZ :
					return 0xC650;
				case ParagraphFormat.c_REZ :
					return 0x6428;
				case ParagraphFormat.c_SEZ :
					return 0x6629;
				case ParagraphFormat.c_XEZ :
					return 0x261B;
				case ParagraphFormat.c_AFZ :
					return 0x8418;
				case ParagraphFormat.c_CFZ :
					return 0x8419;
				case ParagraphFormat.c_RDZ :
					return 0x246D;
				default :
					return int.MaxValue;
			}
		}

		/// <summary>
		/// When a parent format exists, its props are linked through Parent before any lookup. Each
		/// simple case returns without storing anything when its record is absent, so the default
		/// from GetDefaultValue stays in effect.
		/// </summary>
		private void LoadProperty(int key){					
			if(BaseFormat!=null){
				PropertyCache.Parent=(BaseFormat as ParagraphFormat).PropertyCache;
			}
			switch(key){
				case ParagraphFormat.c_WDZ :
					LoadAlignment();
					break;
				case ParagraphFormat.c_FDZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_FDZ]=paraProps.KeepLinesTogether;
					break;
				case ParagraphFormat.c_EDZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_EDZ]=paraProps.KeepWithNext;
					break;
				case ParagraphFormat.c_GDZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_GDZ]=paraProps.PageBreakBefore;
					break;
				case ParagraphFormat.c_KDZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_KDZ]=paraProps.WidowControl;
					break;
				case ParagraphFormat.c_UBZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					// The record value is divided by 20. For example, a LeftIndent80 of 720 loads
					// as 36f, and the same scaling applies to the other indent and spacing cases.
					this[ParagraphFormat.c_UBZ]=paraProps.LeftIndent80/20f;
					break;
				case ParagraphFormat.c_YDZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_YDZ]=paraProps.RightIndent80/20f;
					break;
				case ParagraphFormat.c_ZDZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_ZDZ]=paraProps.FirstLineIndent80/20f;
					break;
				case ParagraphFormat.c_AEZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_AEZ]=paraProps.SpaceBefore/20f;
					break;
				case ParagraphFormat.c_CEZ :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_CEZ]=paraProps.SpaceAfter/20f;
					break;
				case ParagraphFormat.c_PBZ :
					LoadBorders();
					break;
				case ParagraphFormat.c_BU0 :
				case ParagraphFormat.c_WBZ :
				case ParagraphFormat.c_XBZ :
					LoadShading();
					break;
				case ParagraphFormat.c_T1Z :
					this.LoadTabs();
					break;
				case ParagraphFormat.c_NEY :
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_NEY]=paraProps.c_OF1;
					break;
				case ParagraphFormat.c_BEZ:
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					// Only a stored 1 reads as true. Any other value, including 2, loads as false.
					this[ParagraphFormat.c_BEZ]=paraProps.SpaceBeforeAuto==1;
					break;
				case ParagraphFormat.c_DEZ:
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_DEZ]=paraProps.SpaceAfterAuto==1;
					break;
				case ParagraphFormat.c_QX2:
					LoadSideBySide();
					break;
				case ParagraphFormat.c_EEZ:
				case ParagraphFormat.c_H62:
					LoadLineSpacing();
					break;
				case ParagraphFormat.c_TDZ:
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_TDZ]=paraProps.OutlineLevel;
					break;
				case ParagraphFormat.c_RDZ:
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_RDZ]=paraProps.c_YFY;
					break;
				case ParagraphFormat.c_E62:
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_E62]=paraProps.LeftIndent/20f;
					break;
				case ParagraphFormat.c_F62:
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_F62]=paraProps.RightIndent/20f;
					break;
				case ParagraphFormat.c_YD1:
					if(paraProps.PropertySprms[GetSprmOption(key)]==null)
						return;
					this[ParagraphFormat.c_YD1]=paraProps.FirstLineIndent/20f;
					break;
			}
		}

		/// <summary>
		/// Code 0x2403 is preferred and decoded through c_LK2. If it is absent, 0x2461 is tried and
		/// decoded through Alignment. With neither present, nothing is stored and the Left default
		/// applies.
		/// </summary>
		private void LoadAlignment() {
			c_Y5A sprm=paraProps.PropertySprms[0x2403];
			if(sprm==null){
				sprm=paraProps.PropertySprms[0x2461];
				if(sprm!=null)
					this[ParagraphFormat.c_WDZ]=paraProps.Alignment;					
			}
			else{
				this[ParagraphFormat.c_WDZ]=paraProps.c_LK2;
			}
		}

		/// <summary>
		/// Either of the two codes causes c_ZEY to be stored. These are two of the codes
		/// AcceptChanges removes.
		/// </summary>
		private void LoadSideBySide() {
			c_Y5A sprm=paraProps.PropertySprms[0xC63F];
			if(sprm==null){
				sprm=paraProps.PropertySprms[0xC66F];
			}
			if(sprm!=null)
				this[ParagraphFormat.c_QX2]=paraProps.c_ZEY;
		}

		/// <summary>
		/// The format's own record is tried first. If it is missing and the owner is a Paragraph
		/// with a style, the style chain is searched. Both keys are stored together; for example, a
		/// c_MK2 of 240 loads as 12f.
		/// </summary>
		private void LoadLineSpacing() {
			c_Y5A sprm=paraProps.PropertySprms[0x6412];
			if(sprm==null && c_NLW is Paragraph) {
				Paragraph para=c_NLW as Paragraph;
				ParagraphStyle pStyle=para.c_JZX;
				if(pStyle!=null)
					FindStyleLineSpacing(pStyle,out sprm);
			}
			if(sprm!=null){
				LineSpacingDescriptor lineSpacing=paraProps.c_O92(sprm);
				this[ParagraphFormat.c_EEZ]=lineSpacing.c_MK2/20f;
				this[ParagraphFormat.c_H62]=lineSpacing.c_P92;
			}
		}

		/// <summary>
		/// Code 0xC60D decoded through TabStopChanges is preferred, and 0xC615 decoded through
		/// c_DZA is the fallback. Without either, the stored collection stays as it was.
		/// </summary>
		private void LoadTabs() {
			bool flag=false;
			c_Y5A sprm=paraProps.PropertySprms[0xC60D];
			if(sprm==null){
				sprm=paraProps.PropertySprms[0xC615];
				flag=true;
			}
			if(sprm!=null){
				TabStopChanges tabData=flag?paraProps.c_DZA:paraProps.TabStopChanges;
				TabCollection tabs=new TabCollection(Document,this);
				// c_QQW is held true only while c_T92 fills the collection, and is reset after the
				// collection is stored.
				tabs.c_QQW=true;
				c_ZZA.c_T92(tabData,tabs);
				this[ParagraphFormat.c_T1Z]=tabs;
				tabs.c_QQW=false;
			}
		}

		/// <summary>
		/// c_V92 is used when c_U92 is non-null; otherwise c_OWR is used when c_W92 is non-zero.
		/// All three shading keys are stored together, so reading any one of them fills the other
		/// two.
		/// </summary>
		private void LoadShading() {
			ShadingDescriptor shading=null;
			if(paraProps.c_U92!=null){
				shading=paraProps.c_V92;
			}
			else if(paraProps.c_W92!=0){
				shading=paraProps.c_OWR;
			}
			if(shading!=null){
				this[ParagraphFormat.c_BU0]=shading.c_AAL;
				this[ParagraphFormat.c_WBZ]=shading.c_WUN;
				this[ParagraphFormat.c_XBZ]=shading.c_LWR;
			}
		}

		/// <summary>
		/// Wrapping the calls in suppressChange keeps the border updates from running back through
		/// OnChange into UpdateSprms. The order of the calls does not matter, because each side is
		/// written independently.
		/// </summary>
		private void LoadBorders() {
			suppressChange=true;
			LoadBorder(0x6424,0xC64E,ParagraphBorderSide.A);
			LoadBorder(0x6426,0xC650,ParagraphBorderSide.B);
			LoadBorder(0x6427,0xC651,ParagraphBorderSide.D);
			LoadBorder(0x6425,0xC64F,ParagraphBorderSide.C);
			LoadBorder(0x6428,0x4620,ParagraphBorderSide.E);
			LoadBorder(0x6629,0x4621,ParagraphBorderSide.F);
			suppressChange=false;
		}

		/// <summary>
		/// altSprmCode is checked before sprmCode. If neither record exists, the side keeps its
		/// current value. The matching record is decoded and copied into the border chosen by side.
		/// </summary>
		private void LoadBorder(int sprmCode, int altSprmCode, ParagraphBorderSide side) {
			BorderCollection borders=null;
			c_Y5A sprm=paraProps.PropertySprms[altSprmCode];
			if(sprm==null)
				sprm=paraProps.PropertySprms[sprmCode];
			if(sprm!=null){
				borders=this[(int)ParagraphFormat.c_PBZ] as BorderCollection;
				BorderRecord border=paraProps.c_FQQ(sprm);
				switch(side){
					case ParagraphBorderSide.A:
						c_ZZA.c_N42(border,borders.Top);
						break;
					case ParagraphBorderSide.B:
						c_ZZA.c_N42(border,borders.Bottom);
						break;
					case ParagraphBorderSide.C:
						c_ZZA.c_N42(border,borders.Left);
						break;
					case ParagraphBorderSide.D:
						c_ZZA.c_N42(border,borders.Right);
						break;
					case ParagraphBorderSide.E:
						c_ZZA.c_N42(border,borders.Horizontal);
						break;
					case ParagraphBorderSide.F:
						c_ZZA.c_N42(border,borders.Vertical);
						break;
				}
			}
		}

		/// <summary>
		/// Walks up the BaseStyle chain until some style has the 0x6412 record. sprm stays null if
		/// the chain ends without one.
		/// </summary>
		private void FindStyleLineSpacing(ParagraphStyle style,out c_Y5A sprm){			
			sprm=style.ParagraphFormat.PropertyCache.PropertySprms[0x6412];
			if(sprm==null && style.BaseStyle!=null){
				FindStyleLineSpacing(style.BaseStyle,out sprm);
			}
		}
	}
}
