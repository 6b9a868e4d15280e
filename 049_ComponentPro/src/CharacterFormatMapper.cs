/*
 * Translates character formatting between the ComponentPro.Word CharacterFormat model and c_G4A
 * run properties, in both directions, and every method except the constructor runs inside one
 * shared lock. ReadFormat gives a c_G4A's property list and fonts to a CharacterFormat and
 * resolves style indexes to names through c_MTW. WriteFormat prunes the format's own list, then
 * merges attributes from format.c_E50 into the target without overwriting opcodes the target
 * already holds. SetProperty maps one numeric property id and its boxed value onto a single c_G4A
 * field, turning points into twentieths where needed. The locks nest safely because Monitor locks
 * are reentrant, so the public methods can call each other and the private helpers while holding
 * SyncRoot.
 */
using ComponentPro.Word;
class CharacterFormatMapper
{
	/// <summary>
	/// Filled on the first read of RetainedAttributeCodes, and that read happens inside SyncRoot in
	/// RemoveUnsupportedAttributes.
	/// </summary>
	private static System.Collections.Generic.List<int> retainedAttributeCodes;	
				
	/// <summary>
	/// Each attribute's c_XFB value is checked against these codes in RemoveUnsupportedAttributes,
	/// and a listed code means the attribute is not passed back there. List.Contains scans the
	/// entries one by one.
	/// </summary>
	private static System.Collections.Generic.List<int> RetainedAttributeCodes 
	{
		get 
		{
			// The list is built once and the same instance is returned afterwards, so a change
			// made by any caller persists for all later calls.
			if (retainedAttributeCodes == null) 
			{
				retainedAttributeCodes = new System.Collections.Generic.List<int>();
				retainedAttributeCodes.Add((int)0);
				retainedAttributeCodes.Add((int)10);
				retainedAttributeCodes.Add((int)15);
				retainedAttributeCodes.Add((int)16);
				retainedAttributeCodes.Add((int)17);
				retainedAttributeCodes.Add((int)30);
				retainedAttributeCodes.Add((int)31);
				retainedAttributeCodes.Add((int)32);
				retainedAttributeCodes.Add((int)33);
				retainedAttributeCodes.Add((int)35);
				retainedAttributeCodes.Add((int)36);
				retainedAttributeCodes.Add((int)40);
				retainedAttributeCodes.Add((int)42);
				retainedAttributeCodes.Add((int)43);
				retainedAttributeCodes.Add((int)44);
				retainedAttributeCodes.Add((int)45);
				retainedAttributeCodes.Add((int)46);
				retainedAttributeCodes.Add((int)50);
				retainedAttributeCodes.Add((int)256);
				retainedAttributeCodes.Add((int)512);
				retainedAttributeCodes.Add((int)2304);
				retainedAttributeCodes.Add((int)2560);
				retainedAttributeCodes.Add((int)3328);
				retainedAttributeCodes.Add((int)3968);
				retainedAttributeCodes.Add((int)4096);
				retainedAttributeCodes.Add((int)4104);
				retainedAttributeCodes.Add((int)4185);
				retainedAttributeCodes.Add((int)4460);
				retainedAttributeCodes.Add((int)4468);
				retainedAttributeCodes.Add((int)6912);
				retainedAttributeCodes.Add((int)7914);
				retainedAttributeCodes.Add((int)8163);
				retainedAttributeCodes.Add((int)8169);
				retainedAttributeCodes.Add((int)8207);
				retainedAttributeCodes.Add((int)8325);
				retainedAttributeCodes.Add((int)8482);
				retainedAttributeCodes.Add((int)8520);
				retainedAttributeCodes.Add((int)8933);
				retainedAttributeCodes.Add((int)8939);
				retainedAttributeCodes.Add((int)8960);
				retainedAttributeCodes.Add((int)9080);
				retainedAttributeCodes.Add((int)9088);
				retainedAttributeCodes.Add((int)9212);
				retainedAttributeCodes.Add((int)9253);
				retainedAttributeCodes.Add((int)9367);
				retainedAttributeCodes.Add((int)9728);
				retainedAttributeCodes.Add((int)9984);
				retainedAttributeCodes.Add((int)10446);
				retainedAttributeCodes.Add((int)10752);
				retainedAttributeCodes.Add((int)10789);
				retainedAttributeCodes.Add((int)10876);
				retainedAttributeCodes.Add((int)11015);
				retainedAttributeCodes.Add((int)11061);
				retainedAttributeCodes.Add((int)11176);
				retainedAttributeCodes.Add((int)11493);
				retainedAttributeCodes.Add((int)11603);
				retainedAttributeCodes.Add((int)11776);
				retainedAttributeCodes.Add((int)12897);
				retainedAttributeCodes.Add((int)12929);
				retainedAttributeCodes.Add((int)13028);
				retainedAttributeCodes.Add((int)13036);
				retainedAttributeCodes.Add((int)13063);
				retainedAttributeCodes.Add((int)13287);
				retainedAttributeCodes.Add((int)13298);
				retainedAttributeCodes.Add((int)13328);
				retainedAttributeCodes.Add((int)13824);
				retainedAttributeCodes.Add((int)17408);
				retainedAttributeCodes.Add((int)19968);
				retainedAttributeCodes.Add((int)20224);
				retainedAttributeCodes.Add((int)21504);
				retainedAttributeCodes.Add((int)21760);
				retainedAttributeCodes.Add((int)22016);
				retainedAttributeCodes.Add((int)24064);
				retainedAttributeCodes.Add((int)24320);
				retainedAttributeCodes.Add((int)26624);
				retainedAttributeCodes.Add((int)27136);
				retainedAttributeCodes.Add((int)27904);
				retainedAttributeCodes.Add((int)29952);
				retainedAttributeCodes.Add((int)30976);
				retainedAttributeCodes.Add((int)31488);
				retainedAttributeCodes.Add((int)32000);
				retainedAttributeCodes.Add((int)32280);
				retainedAttributeCodes.Add((int)32768);
				retainedAttributeCodes.Add((int)33024);
				retainedAttributeCodes.Add((int)33536);
				retainedAttributeCodes.Add((int)34816);
				retainedAttributeCodes.Add((int)35328);
				retainedAttributeCodes.Add((int)35584);
				retainedAttributeCodes.Add((int)35840);
				retainedAttributeCodes.Add((int)38656);
				retainedAttributeCodes.Add((int)40192);
				retainedAttributeCodes.Add((int)40960);
				retainedAttributeCodes.Add((int)41984);
				retainedAttributeCodes.Add((int)42240);
				retainedAttributeCodes.Add((int)42496);
				retainedAttributeCodes.Add((int)43008);
				retainedAttributeCodes.Add((int)43520);
				retainedAttributeCodes.Add((int)43776);
				retainedAttributeCodes.Add((int)44032);
				retainedAttributeCodes.Add((int)44288);
				retainedAttributeCodes.Add((int)45568);
				retainedAttributeCodes.Add((int)45824);
				retainedAttributeCodes.Add((int)46080);
				retainedAttributeCodes.Add((int)46336);
				retainedAttributeCodes.Add((int)47104);
				retainedAttributeCodes.Add((int)47360);
				retainedAttributeCodes.Add((int)47616);
				retainedAttributeCodes.Add((int)47872);
				retainedAttributeCodes.Add((int)48128);
				retainedAttributeCodes.Add((int)49408);
				retainedAttributeCodes.Add((int)52992);
				retainedAttributeCodes.Add((int)53504);
				retainedAttributeCodes.Add((int)58112);
				retainedAttributeCodes.Add((int)58368);
				retainedAttributeCodes.Add((int)58880);
				retainedAttributeCodes.Add((int)59904);
				retainedAttributeCodes.Add((int)60160);
				retainedAttributeCodes.Add((int)60672);
				retainedAttributeCodes.Add((int)61696);
				retainedAttributeCodes.Add((int)64000);
				retainedAttributeCodes.Add((int)64256);
			}
			return retainedAttributeCodes;
		}
	}
	
	/// <summary>
	/// Forwards the run's c_G4A to the main overload. The run must be non-null, or the property
	/// access throws before any lock work matters.
	/// </summary>
	public static void ReadFormat(c_MBB run, ComponentPro.Word.CharacterFormat format)
	{
		lock (SyncRoot)
		{
			ReadFormat(run.c_G4A, format);
		}
	}
	
	public static void ReadFormat(c_G4A source, ComponentPro.Word.CharacterFormat format)
	{
		lock (SyncRoot)
		{
			// If either list is missing, format is left untouched and keeps its earlier
			// PropertySprms, fonts and style names.
			if (source.Chpx == null || source.PropertySprms == null)
			{
				return;
			}
			
			// The list is assigned first because the c_S3W checks and the c_JEC call at the end go
			// through format.PropertySprms.
			format.PropertySprms = source.PropertySprms;
			format.ReadRunFonts(source);
			format.c_TY2(source);
			format.c_XY2(source);
			
			c_Y5A attribute;
			
			// A style index stored under opcode 18992 in the run's list is resolved through
			// c_MTW.c_F4W to its c_OZ name. A missing attribute leaves CharStyleName as it was.
			attribute = source.PropertySprms[18992];
			if (attribute != null)
			{
				format.CharStyleName = source.c_MTW.c_F4W(attribute.UShortValue).c_OZ;
			}
			
			// The same opcode is looked up again, this time through c_WY3, and its resolved name
			// goes to c_EY2 instead.
			attribute = source.c_WY3(18992);
			if (attribute != null)
			{
				format.c_EY2 = source.c_MTW.c_F4W(attribute.UShortValue).c_OZ;
			}
			
			// Only when c_S3W reports both 2101 and 2140 is an extra attribute with opcode 26646
			// and a fixed IntValue added through c_JEC.
			if (format.PropertySprms.c_S3W(2101) && format.PropertySprms.c_S3W(2140))
			{
				attribute = new c_Y5A(26646);
				attribute.IntValue = 13531259;
				format.PropertySprms.c_JEC(attribute);
			}
		}		
	}
	
	public static void WriteFormat(ComponentPro.Word.CharacterFormat format, c_G4A target)
	{
		lock (SyncRoot)
		{
			// PrepareForDocWriter is called with the target's c_MTW before pruning and merging, so
			// both steps work on whatever state it leaves in the format.
			format.PrepareForDocWriter(target.c_MTW);
			
			// Pruning is skipped when the format has no property list. The merge below reads
			// format.c_E50.PropertySprms, not this list.
			if (format.PropertySprms != null)
			{
				RemoveObsoleteAttribute(format.PropertySprms);
				RemoveUnsupportedAttributes(format.PropertySprms);
			}
			c_Y5A attribute = null;
			// An attribute is copied only if the target has no attribute with the same
			// OpcodeValue, so values already on the target take precedence over the format's.
			for (int i = 0, loopTo = format.c_E50.PropertySprms.Count; i < loopTo; i++)
			{
				attribute = format.c_E50.PropertySprms.c_VTY(i);
				if (target.PropertySprms[attribute.OpcodeValue] == null)
				{
					target.PropertySprms.c_XTY.Add(attribute);
				}
			}
			// When format.Document.c_P5W is null and LanguageId80 still holds 32767, all three
			// language ids are set to 1033 together so they agree.
			if (format.Document.c_P5W == null && target.LanguageId80 == 32767)
			{
				target.LanguageId80 = 1033;
				target.LanguageId = 1033;
				target.EastAsianLanguageId = 1033;
			}
		}
	}
	
	/// <summary>
	/// Each case unboxes value to one exact type, so the boxed type must match: a boxed double in a
	/// float case, or an int in a short case, throws InvalidCastException. Ids with no case are
	/// ignored. For example, case 17 with 1.5f stores 30, which is 1.5 × 20 truncated to short.
	/// </summary>
	internal static void SetProperty(int propertyId, object value, c_G4A target, ComponentPro.Word.CharacterFormat format)
	{
		lock (SyncRoot)
		{
			switch (propertyId)
			{
				case 2:
					target.c_VUN = ((string)(value));
					break;
				case 61:
					target.BidiFontName = ((string)(value));
					break;
				case 69:
					target.c_C5W = ((string)(value));
					break;
				case 70:
					target.c_E5W = ((string)(value));
					break;
				case 68:
					target.c_E1W = ((string)(value));
					break;
				case 4:
					target.c_NRH = ((bool)(value));
					break;
				case 5:
					target.c_FRU = ((bool)(value));
					break;
				case 6:
					target.c_HS0 = ((bool)(value));
					break;
				case 50:
					target.c_PF1 = ((bool)(value));
					break;
				case 51:
					target.Emboss = ((bool)(value));
					break;
				case 52:
					target.Imprint = ((bool)(value));
					break;
				case 53:
					target.Hidden = ((bool)(value));
					break;
				case 54:
					target.AllCaps = ((bool)(value));
					break;
				case 55:
					target.SmallCaps = ((bool)(value));
					break;
				case 58:
					target.c_OF1 = ((bool)(value));
					break;
				case 59:
					target.BoldBi = ((bool)(value));
					break;
				case 60:
					target.ItalicBi = ((bool)(value));
					break;
				case 71:
					target.c_B42 = ((bool)(value));
					break;
				case 72:
					target.NoProof = ((bool)(value));
					break;
				case 106:
					target.c_DY2 = ((bool)(value));
					break;
				case 104:
					target.c_O3W = ((bool)(value));
					break;
				case 103:
					target.c_P3W = ((bool)(value));
					break;
				case 105:
					target.c_ZEY = ((bool)(value));
					break;
				case 109:
					target.IsEmbeddedObject = ((bool)(value));
					break;
				case 111:
					target.c_UXW = ((int)(value));
					break;
				case 110:
					target.FontHint = ((byte)(value));
					break;
				case 99: 
					target.ComplexScripts = ((bool)(value));
					break;
				case 1:
					// One colour sets two fields, a byte from c_BZ3 and the full packed value.
					// Both come from the same ToColorRef result, so they cannot disagree.
					System.Drawing.Color color = ((System.Drawing.Color)(value));
					uint colorValue = DocColors.ToColorRef(color);
					target.c_ERH = (byte)(DocColors.c_BZ3(colorValue));
					target.c_CZ3 = colorValue;
					break;
				case 3:
					target.c_JRH = ((float)(value));
					break;
				case 7:
					// Only the enum's numeric value survives, narrowed to a byte.
					target.c_U32 = (byte)((ComponentPro.Word.UnderlineStyle)(value));
					break;
				case 9:
				case 80: 
				case 81: 
					// These three ids rebuild the whole shading from the format's current values
					// rather than from value. Each part is set only when the format holds one of
					// its keys (9/100, 80/101, 81/102), and the result is stored on format.c_E50,
					// not on target.
					ShadingDescriptor shading = new ShadingDescriptor();
					if (format.HasKey(9) || format.HasKey(100)) 
					{
						shading.c_AAL = format.TextBackgroundColor;
					}
					if (format.HasKey(80) || format.HasKey(101)) 
					{
						shading.c_WUN = format.c_WUN;
					}
					if (format.HasKey(81) || format.HasKey(102)) 
					{
						shading.c_LWR = format.c_AWX;
					}
					format.c_E50.c_V92 = shading;
					break;
				case 10:
					target.SubSuperScript = (byte)((ComponentPro.Word.SubSuperScript)(value));
					break;
				case 14:
					target.DoubleStrike = ((bool)(value));
					break;
				case 17:
					// Points become twentieths, truncated toward zero: 2.49f gives 49.8, stored as
					// 49.
					target.c_FCC = (short)((float)(value) * 20.0F);
					break;
				case 18:
					target.c_MK2 = (short)((float)(value) * 20.0F);
					break;
				case 62:
					// Unlike cases 17 and 18, this size is not scaled by 20, so 11.5f is stored as
					// 11.
					target.FontSizeBi = ((ushort)((float)(value)));
					break;
				case 63:
					// Only a palette index is kept, so a colour outside the palette is stored as
					// its nearest entry.
					target.Highlight = (byte)(DocColors.GetNearestColorIndex(((System.Drawing.Color)(value))));
					break;
				case 67:
					// A fresh BorderRecord is used on each call and filled by the paragraph
					// mapper's WriteBorder, which zeroes every field when the border's c_LVX is
					// set.
					BorderRecord border = new BorderRecord();
					ParagraphFormatMapper.WriteBorder(border, ((ComponentPro.Word.Border)(value)));
					target.c_O7M = border;
					break;
				case 73:
					target.LanguageId80 = ((short)(value));
					break;
				case 74:
					target.EastAsianLanguageId80 = ((short)(value));
					break;
				case 75:
					target.LanguageId = ((short)(value));
					break;
				case 76: 
					target.EastAsianLanguageId = ((short)(value));
					break;
				case 77:
					target.Kerning = ((short)(value));
					break;
				case 78:
					target.CharacterScale = ((short)(value));
					break;
				case 79:
					target.c_MEY = ((bool)(value));
					break;
				case 108:
					target.UsePageGridSettings = ((bool)(value));
					break;
				case 107:
					target.c_T2W = ((int)(value));
					break;
			}
		}
	}
	
	private static void RemoveObsoleteAttribute(SprmList attributes)
	{
		lock (SyncRoot)
		{
			c_Y5A attribute;
			// Opcode 27139 is taken out before WriteFormat merges attributes; if it is absent,
			// nothing changes.
			attribute = attributes[27139];
			if (attribute != null)
			{
				attributes.c_XTY.Remove(attribute);
			}
		}
	}
	
	/// <summary>
	/// Removes unnecessary attributes.
	/// </summary>
	private static void RemoveUnsupportedAttributes(SprmList attributes)
	{
		lock (SyncRoot)
		{
			SprmList copy;
			int i;
			int count;
			c_Y5A attribute;
			
			// The loop walks the list returned by c_HBC, which is taken before c_KXB runs on
			// attributes. It passes back through c_JEC only attributes whose c_XFB code is absent
			// from RetainedAttributeCodes. For example, an attribute with c_XFB 10 is not passed
			// back, while one with 11 is.
			copy = attributes.c_HBC();
			attributes.c_KXB();
			
			for (i = 0, count = copy.c_XTY.Count; i < count; i++)
			{
				attribute = copy.c_XTY[i];
				if (!(RetainedAttributeCodes.Contains((int)attribute.c_XFB)))
				{
					attributes.c_JEC(attribute);
				}
			}
			
			copy.c_KXB();
			copy = null;
		}
	}
	
	public CharacterFormatMapper()
	{
	}

	/// <summary>
	/// Although declared last, this static readonly field is initialised before any static method
	/// of the class runs, so every lock uses the same object.
	/// </summary>
	private static readonly object SyncRoot = new object();
}
