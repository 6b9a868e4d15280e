/*
 * Converts paragraph, border, tab and table-row formatting between the ComponentPro.Word model and
 * ParagraphFormatCache, BorderRecord and TabStopChanges records. Lengths are floats in points on
 * the model side and integer twentieths on the record side, so readers divide by 20 and writers
 * multiply by 20, mostly rounding. WriteFormat merges the format's property list into the target
 * without overwriting opcodes already present, then resolves alignment from several sources.
 * SetProperty maps one property id at a time, using WriteTabs, WriteBackColor and WriteBorders as
 * helpers. Unlike the character mapper, nothing here takes a lock.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using ComponentPro.Word;
class ParagraphFormatMapper
{
	/// <summary>
	/// Reverses WriteBorder, bringing width and space back in points: a stored c_HZ3 of 30 gives
	/// LineWidth 1.5.
	/// </summary>
	internal static void ReadBorder(BorderRecord source, ComponentPro.Word.Border border)
	{
		border.BorderType = (ComponentPro.Word.BorderStyle)(source.c_RYA);
		border.Color = source.c_GZ3;
		border.LineWidth = source.c_HZ3 / 20f;
		border.Space = source.c_ATH / 20f;
		border.Shadow = source.c_PF1;
	}
	
	/// <summary>
	/// Width and space are rounded to twentieths and stored in bytes, so only values up to 12.75
	/// points (255/20) fit; for example, LineWidth 0.75 gives 15. The colour is stored twice, as
	/// the nearest palette index and as the full colour.
	/// </summary>
	internal static void WriteBorder(BorderRecord target, ComponentPro.Word.Border border)
	{
		// When c_LVX is set, the record is reset to zeros with an empty colour, whatever the
		// border's other properties hold.
		if (!border.c_LVX)
		{
			target.c_JZ3 = (byte)(DocColors.GetNearestColorIndex(border.Color));
			target.c_GZ3 = border.Color;
			target.c_RYA = (byte)((int)border.BorderType);
			target.c_HZ3 = (byte)(System.Math.Round((double)(border.LineWidth * 20f)));
			target.c_ATH = (byte)(System.Math.Round((double)(border.Space * 20f)));
			target.c_PF1 = border.Shadow;
		}
		else
		{
			target.c_JZ3 = 0;
			target.c_GZ3 = System.Drawing.Color.Empty;
			target.c_RYA = 0;
			target.c_HZ3 = 0;
			target.c_ATH = 0;
			target.c_PF1  = false;
		}
	}
	
	internal static void ReadTabs(TabStopChanges source, ComponentPro.Word.TabCollection tabs)
	{
		// Stops 0 to c_LZ3−1 are read from parallel arrays, c_MZ3 for position and c_KZ3 for
		// descriptor. A null descriptor is replaced by one built from 0, so justification and
		// leader still get values. For example, c_MZ3[i] of 1440 gives Position 72.
		for (int i = 0; i < source.c_LZ3; i++)
		{
			TabStopDescriptor descriptor = source.c_KZ3[i];
			if (descriptor == null)
			{
				descriptor = new TabStopDescriptor((byte)0);
			}
			ComponentPro.Word.Tab tab = tabs.AddTab();
			tab.Position = source.c_MZ3[i] / 20f;
			tab.Justification = descriptor.c_LK2;
			tab.TabLeader = descriptor.c_ZF1;
		}
		// Each deleted position becomes its own Tab with only DeletePosition set. The value is
		// copied raw, not divided by 20, just as WriteTabs stores it unscaled.
		if (source.c_NZ3 != null)
		{
			for (int i = 0; i < source.c_NZ3.Length; i++)
			{
				ComponentPro.Word.Tab tab = tabs.AddTab();
				tab.DeletePosition = source.c_NZ3[i];
			}
		}
	}
	
	private static ComponentPro.Word.BorderCollection GetBorders(ComponentPro.Word.BorderCollection borders, ComponentPro.Word.ParagraphFormat format)
	{
		// Falls back to the format's Borders only when null is passed.
		if (borders == null)
		{
			borders = format.Borders;
		}
		return borders;
	}
	
	/// <remarks>
	/// Sets the Paragraph Formatting to the document.
	/// </remarks>
	/// <param name="format">The document paragraph format to which the attributes are set.</param>
	/// <param name="source">The wplib paragraph format to get the attribute values from.</param>
	public static void ReadParagraphFormat(ParagraphFormatCache source, ComponentPro.Word.ParagraphFormat format)
	{
		format.PropertySprms = source.PropertySprms;
	}
	
	public static void WriteFormat(ParagraphFormatCache target, ComponentPro.Word.ParagraphFormat format, ComponentPro.Word.Paragraph paragraph)
	{
		// A missing list is created, so after this call the format always holds one. c_K4W(25703)
		// is applied to it before the merge, and an attribute is copied only when target.c_QZ3
		// reports its opcode absent.
		if (format.PropertySprms == null)
		{
			format.PropertySprms = new SprmList();
		}
		c_Y5A attribute = null;
		format.PropertySprms.c_K4W(25703);
		for (int i = 0, loopTo = format.PropertySprms.Count; i < loopTo; i++)
		{
			attribute = format.PropertySprms.c_VTY(i);
			if (!(target.c_QZ3(attribute.OpcodeValue)))
			{
				target.PropertySprms.c_XTY.Add(attribute);
			}
		}

		// When IsInList is set and a paragraph is given, the value for Alignment is looked up in order of
		// priority. The order is this format's PropertyCache, then the paragraph's own format, then its
		// c_JZX's format. Within each level 9219 is checked before 9313, and the format's own
		// c_LK2 is the final fallback.
		if (target.IsInList && paragraph != null)
		{
			// Bidi formats, and targets whose list already has 9313, keep their alignment
			// untouched.
			if (!(format.Bidi) && !(target.PropertySprms.c_OF0(9313)))
			{
				if (format.PropertyCache.PropertySprms.c_OF0(9219))
				{
					target.Alignment = format.PropertyCache.c_LK2;
				}
				else if (format.PropertyCache.PropertySprms.c_OF0(9313))
				{
					target.Alignment = format.PropertyCache.Alignment;
				}
				else if (paragraph.ParagraphFormat.PropertySprms.c_OF0(9219))
				{
					target.Alignment = paragraph.ParagraphFormat.PropertyCache.c_LK2;
				}
				else if (paragraph.ParagraphFormat.PropertySprms.c_OF0(9313))
				{
					target.Alignment = paragraph.ParagraphFormat.PropertyCache.Alignment;
				}
				else if (paragraph.c_JZX != null && paragraph.c_JZX.ParagraphFormat.PropertySprms.c_OF0(9219))
				{
					target.Alignment = paragraph.c_JZX.ParagraphFormat.PropertyCache.c_LK2;
				}
				else if (paragraph.c_JZX != null && paragraph.c_JZX.ParagraphFormat.PropertySprms.c_OF0(9313))
				{
					target.Alignment = paragraph.c_JZX.ParagraphFormat.PropertyCache.Alignment;
				}
				else
				{
					target.Alignment = format.PropertyCache.c_LK2;
				}
			}

		}
		else if (!(format.Bidi) && !(target.PropertySprms.c_OF0(9313))) 
		{
			target.Alignment = format.PropertyCache.c_LK2;
		}
		
		// After alignment is set, a non-Bidi list paragraph whose target holds both 9219 and 9313
		// has only 9313 passed to c_K4W.
		if (!(format.Bidi) && target.IsInList && paragraph != null && target.PropertySprms.c_OF0(9219) && target.PropertySprms.c_OF0(9313))
		{
			target.PropertySprms.c_K4W(9313);
		}
		
		// With 9281 present and toggled on, and c_S3W false for 9219, Left becomes
		// JustificationCode.C and Right becomes JustificationCode.A. Center leaves c_LK2 as it is,
		// and any other alignment returns unchanged.
		if (target.PropertySprms.c_OF0(9281) && !(target.PropertySprms.c_S3W(9219)) && target.PropertySprms[9281].ToggleValue)
		{
			switch (format.HorizontalAlignment)
			{
				case ComponentPro.Word.HorizontalAlignment.Center:
					break;
				case ComponentPro.Word.HorizontalAlignment.Left:
					target.c_LK2 = JustificationCode.C;
					break;
				case ComponentPro.Word.HorizontalAlignment.Right:
					target.c_LK2 = JustificationCode.A;
					break;
				default:
					return;
			}
		}
	}
	
	public static void WriteFormat(ParagraphFormatCache target, ComponentPro.Word.TableRow row)
	{
		// Raw row properties in c_AM2 are parsed from offset 0 only when the array holds 1 to 399
		// bytes; a null, empty or larger array is skipped. Parsed attributes are added only for
		// opcodes the target lacks.
		if (row.c_AM2 != null && row.c_AM2.Length < 400 && row.c_AM2.Length > 0)
		{
			SprmList attributes = new SprmList(row.c_AM2, 0);
			for (int i = 0, loopTo = attributes.Count; i < loopTo; i++)
			{
				if (!(target.c_QZ3(attributes[i].OpcodeValue)))
				{
					target.PropertySprms.c_XTY.Add(attributes[i]);
				}
			}
		}

		// Height goes to twentieths, with the sign carrying the height type: 15 points gives 300
		// when HeightType is 0 and −300 before the ushort cast otherwise. A zero height leaves
		// c_TZ3 unchanged.
		if (row.Height != 0f)
		{
			target.c_TZ3 = (ushort)System.Math.Round((double)(row.Height * 20f * ((int)(row.HeightType) == 0 ? 1 : -1)));
		}
		// Alignment 0 is not written, so the target keeps its existing c_UZ3.
		if ((int)(row.RowFormat.HorizontalAlignment) != 0 )
		{
			target.c_UZ3 = (JustificationCode)(row.RowFormat.HorizontalAlignment);
		}
		// Both flags are set together when rows may not break across pages. They are not cleared
		// here when IsBreakAcrossPages is true.
		if (!(row.RowFormat.IsBreakAcrossPages)) 
		{
			target.c_VZ3  = true;
			target.c_WZ3 = true;
		}
		// The value is written when WidthBefore is non-zero, or when LeftIndent is 0 (in which case the
		// zero is written too).
		if (row.RowFormat.WidthBefore != 0f || row.RowFormat.LeftIndent == 0)
		{
			// Truncated rather than rounded, unlike the other twentieths in this file.
			target.c_XZ3 = (short)(row.RowFormat.WidthBefore * 20f);
		}

	}
	
	/// <remarks>
	///   Paragraph format property mapping between Wplib and Doc model.
	/// </remarks>
	internal static void SetProperty(int propertyId, object value, ParagraphFormatCache target, ComponentPro.Word.ParagraphFormat format)
	{
		LineSpacingDescriptor spacing;
		LineSpacingDescriptor ruleSpacing;
		// Ids not listed are ignored. Each value is unboxed to one exact type, so a mismatched
		// boxed type throws InvalidCastException.
		switch (propertyId)
		{
			case 0:
				
				// For Bidi formats, alignment value 0 is written as JustificationCode.C and Right
				// as JustificationCode.A; any other value, and every value for non-Bidi formats,
				// is cast straight across. c_LK2 and Alignment always receive the same code.
				if (format.Bidi)
				{
					if ((int)(ComponentPro.Word.HorizontalAlignment)value == 0)
					{
						target.c_LK2 = JustificationCode.C;
						target.Alignment = JustificationCode.C;
					}
					else if ((ComponentPro.Word.HorizontalAlignment)value == ComponentPro.Word.HorizontalAlignment.Right)
					{
						target.c_LK2 = JustificationCode.A;
						target.Alignment = JustificationCode.A;
					}
					else
					{
						target.c_LK2 = (JustificationCode)((ComponentPro.Word.HorizontalAlignment)value);
						target.Alignment = (JustificationCode)((ComponentPro.Word.HorizontalAlignment)value);
					}
				}
				else
				{
					target.c_LK2 = (JustificationCode)((ComponentPro.Word.HorizontalAlignment)value);
					target.Alignment = (JustificationCode)((ComponentPro.Word.HorizontalAlignment)value);
				}
				break;
			case 6:
				
				target.KeepLinesTogether = ((bool) value);
				break;
			case 10:
				
				target.KeepWithNext = ((bool) value);
				break;
			case 12:
				
				target.PageBreakBefore = ((bool) value);
				break;
			case 11:
				
				target.WidowControl = ((bool) value);
				break;
			case 2: 
				// Ids 2, 3 and 5 set both the 80 field and the plain field, while ids 68 to 70 set
				// only the plain one. For example, 1.25f points gives 25 twentieths in each.
				target.LeftIndent80 = (short)(System.Math.Round((double)((float)value * 20f)));
				target.LeftIndent = (short)(System.Math.Round((double)( ((float)value * 20f))));
				break;
			case 3: 
				target.RightIndent80 = (short)(System.Math.Round((double)((float)value * 20f)));
				target.RightIndent = (short)(System.Math.Round((double)( ((float)value * 20f))));
				break;
			case 5:
				target.FirstLineIndent80 = (short)(System.Math.Round((double)((float)value * 20f)));
				target.FirstLineIndent = (short)(System.Math.Round((double)( ((float)value * 20f))));
				break;
			case 68:
				target.LeftIndent = (short)(System.Math.Round((double)((float)value * 20f)));
				break;
			case 69: 
				target.RightIndent = (short)(System.Math.Round((double)((float)value * 20f)));
				break;
			case 70:
				target.FirstLineIndent = (short)(System.Math.Round((double)((float)value * 20f)));
				break;
			case 8:
				// SpaceBefore and SpaceAfter are unsigned, so a negative point value does not fit.
				target.SpaceBefore = (ushort)(System.Math.Round((double)((float)value * 20f)));
				break;
			case 9:
				target.SpaceAfter = (ushort)(System.Math.Round((double)((float)value * 20f)));
				break;
			case 52:
				// Spacing and rule share one descriptor. Id 52 pairs the new spacing with the
				// format's current LineSpacingRule, and id 53 pairs the new rule with the format's
				// current LineSpacing; each replaces the whole descriptor.
				spacing = new LineSpacingDescriptor();
				spacing.c_MK2 = (short)(System.Math.Round((double)((float)value * 20f)));
				spacing.c_P92 = format.LineSpacingRule;
				target.LineSpacingDescriptor = spacing;
				break;
			case 56:
				target.OutlineLevel = (byte)(value);
				break;
			case 53:
				ruleSpacing = new LineSpacingDescriptor();
				ruleSpacing.c_MK2 = (short)(System.Math.Round((double)((float)format.LineSpacing * 20f)));
				ruleSpacing.c_P92 = ((ComponentPro.Word.LineSpacingRule)value);
				target.LineSpacingDescriptor = ruleSpacing;
				break;
			case 30:
				// value must be a TabCollection, since null or any other type reaches WriteTabs as
				// null and throws at tabs.Count.
				WriteTabs(value as ComponentPro.Word.TabCollection, target);
				break;
			case 31: 
				target.c_OF1 = ((bool)(value));
				break;
			case 54:
				// Booleans are stored as the bytes 1 or 0.
				target.SpaceBeforeAuto = (byte)(((bool) value)? 1 :0);
				break;
			case 55: 
				target.SpaceAfterAuto = (byte)(((bool) value)? 1 :0);
				break;
			case 71:
				target.c_YFY = ((bool) value);
				break;
			case 65:
				target.c_ZEY = ((bool) value);
				break;
			case 21:
				// value is ignored: the colour is read from the format, and nothing is written
				// when it is Color.Empty.
				WriteBackColor(format, target);
				break;
			case 20:
				WriteBorders(value as ComponentPro.Word.BorderCollection, target);
				break;
			case 33:
				// Unlike id 21, this writes the shading even when BackColor is empty, and the same
				// descriptor goes to both c_OWR and c_V92.
				var shading = new ShadingDescriptor();
				shading.c_AAL = format.BackColor;
				shading.c_WUN = format.c_WUN;
				shading.c_LWR = format.c_AWX;
				target.c_OWR = shading;
				target.c_V92 = shading;
				break;
		}
	}

	private static void WriteTabs(ComponentPro.Word.TabCollection tabs, ParagraphFormatCache target)
	{
		// An empty collection writes nothing, leaving any existing TabStopChanges on the target.
		if (tabs.Count > 0)
		{
			bool hasDeleted = false;
			int tabCount = 0;
			int deletedIndex = 0;
			int tabIndex = 0;
			int i;
			// The first pass counts stops whose DeletePosition is 0, and every other entry is a
			// deletion. For example, three tabs with one DeletePosition of 100 give tabCount 2 and
			// one deleted slot.
			for (i = 0; i < tabs.Count; i++)
			{
				if (tabs[i].DeletePosition == 0)
				{
					tabCount++;
				}
			}
			
			TabStopChanges tabStops = new TabStopChanges((byte)tabCount);
			// Both sizes depend on counts narrowed to byte, so collections above 255 entries do
			// not fit.
			short[] deletedPositions = new short[(byte)tabs.Count - tabCount];
			for (int index = 0, loopTo = tabs.Count; index < loopTo; index++)
			{
				ComponentPro.Word.Tab tab = tabs[index];
				if (tab.DeletePosition != 0)
				{
					hasDeleted = true;
					deletedPositions[deletedIndex] = (short)(tab.DeletePosition);
					deletedIndex++;
				}
				else if (tabCount > 0)
				{
					// Regular stops fill c_MZ3 and c_KZ3 at the same index, with positions rounded
					// to twentieths.
					tabStops.c_MZ3[tabIndex] = (short)((System.Math.Round((double)((tab.Position) * 20f))));
					tabStops.c_KZ3[tabIndex] = new TabStopDescriptor(tab.Justification, tab.TabLeader);
					tabIndex++;
				}
			}
			
			// c_NZ3 is set only when at least one deletion exists; otherwise it keeps whatever the
			// TabStopChanges constructor gave it.
			if (hasDeleted)
			{
				tabStops.c_NZ3 = deletedPositions;
			}
			target.TabStopChanges = tabStops;
		}
	}

	private static void WriteBackColor(ComponentPro.Word.ParagraphFormat format, ParagraphFormatCache target)
	{
		if (format.BackColor != System.Drawing.Color.Empty)
		{
			var shading = new ShadingDescriptor();
			shading.c_AAL = format.BackColor;
			shading.c_WUN = format.c_WUN;
			shading.c_LWR = format.c_AWX;
			target.c_OWR = shading;
			target.c_V92 = shading;
		}
	}

	private static void WriteBorders(ComponentPro.Word.BorderCollection borders, ParagraphFormatCache target)
	{
		// Each side is written through WriteBorder into border and then assigned. Top, Left,
		// Bottom and Right each go to two target fields, while Horizontal and Vertical go to one.
		BorderRecord border = new BorderRecord();
		WriteBorder(border, borders.Top);
		target.c_NQH = border;
		target.c_J03 = border;
		WriteBorder(border, borders.Left);
		target.c_QQH = border;
		target.c_K03 = border;
		WriteBorder(border, borders.Bottom);
		target.c_PQH = border;
		target.c_M03 = border;
		WriteBorder(border, borders.Right);
		target.c_OQH = border;
		target.c_L03 = border;
		WriteBorder(border, borders.Horizontal);
		target.c_N03 = border;
		WriteBorder(border, borders.Vertical);
		target.c_O03 = border;
	}
	
	public ParagraphFormatMapper()
	{
	}
}
