using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace ComponentPro.Word.Silverlight.WordprocessingIO_MSO97
{
	/// <summary>
	/// Essentially a set of character formatting properties, plus some additional information.
	/// </summary>
	[CLSCompliant(false)]
	internal class RunProperties
	{
		/// <summary>
		/// The list of properties.
		/// </summary>
		private SprmListInfo listInfo;

		/// <summary>
		/// Base properties.
		/// </summary>
		private RunProperties baseProperties;

		/// <summary>
		/// Font lookup list.
		/// </summary>
		private FontLookupList fontLookup;

		/// <summary>
		/// Do Inherit properties from transparent style.
		/// </summary>
		private bool inheritFromTransparentStyle = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="RunProperties"/> class.
		/// </summary>
		/// <param name="fontLookup">Font lookup list.</param>
		internal RunProperties(FontLookupList fontLookup)
		{
			listInfo = new SprmListInfo();
			this.fontLookup = fontLookup;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RunProperties"/> class.
		/// </summary>
		/// <param name="listInfo">List of  properties.</param>
		/// <param name="fontLookup">Font lookup list.</param>
		internal RunProperties(SprmListInfo listInfo, FontLookupList fontLookup)
		{
			this.listInfo = listInfo;
			this.fontLookup = fontLookup;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RunProperties"/> class.
		/// </summary>
		/// <param name="listInfo">List of  properties.</param>
		/// <param name="fontLookup">Font lookup list.</param>
		/// <param name="baseProperties">Base properties.</param>
		internal RunProperties(SprmListInfo listInfo, FontLookupList fontLookup, RunProperties baseProperties)
		{
			this.listInfo = listInfo;
			this.baseProperties = baseProperties;

			this.fontLookup = fontLookup;
		}

		/// <summary>
		/// Gets the list of properties.
		/// </summary>
		/// <value>The list of properties.</value>
		internal SprmList Sprms
		{
			get
			{
				if (listInfo == null)
				{
					return null;
				}

				return listInfo.Sprms;
			}
		}

		/// <summary>
		/// Gets the  class instance.
		/// </summary>
		/// <value>The  class instance.</value>
		internal SprmListInfo ListInfo
		{
			get
			{
				return listInfo;
			}
		}

		/// <summary>
		/// Gets or sets the base  property.
		/// </summary>
		/// <value>The base  property.</value>
		internal RunProperties BaseProperties
		{
			get
			{
				return baseProperties;
			}
			set
			{
				baseProperties = value;
			}
		}

		#region Properties

		/// <summary>
		/// Gets or sets the small caps property.
		/// </summary>
		/// <value>The small caps property.</value>
		/// <remarks>
		/// True indicates small caps-validation on.
		/// </remarks>
		internal bool SmallCaps
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.SmallCaps : false;
				return Sprms.GetBool(2178, inherited);
			}
			set
			{
				Sprms.Set(2178, value);
			}
		}

		/// <summary>
		/// Gets or sets the bold property.
		/// </summary>
		/// <value>The bold property.</value>
		/// <remarks>
		/// True indicates bold-validation on.
		/// </remarks>
		internal bool Bold
		{
			get
			{
                // The base is read by its own stored sprm here, not through its Bold getter, so a
                // base's own 128/129 toggle is not resolved against its base. Only one level of
                // inheritance takes part in the toggle.
                bool inherited = baseProperties != null ? baseProperties.Sprms.GetBool(2101, false) : false;
                const byte defaultValue = 0;
				// A missing sprm yields 0, which ToBoolean turns into false regardless of the
				// base. Inheritance happens only when the stored byte is 128 or 129.
				return ToBoolean(Sprms.GetByte(2101, defaultValue), inherited);
			}
			set
			{
				Sprms.Set(2101, value);
			}
		}

		
		/// <summary>
		/// Gets or sets the bold control value.
		/// </summary>
		/// <value>The bold control value.</value>
		/// <remarks>
		/// True indicates bold-validation on.
		/// </remarks>
		internal byte BoldValue
		{
			get
			{
				return Sprms.GetByte(2101, 0);
			}
			set
			{
				// 255 is treated as "no value" and is never stored, so assigning it leaves any
				// existing sprm unchanged. The other *Value setters that check 0xFF follow the
				// same rule.
				if (value != 255)
				{
					Sprms.Set(2101, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the italic property.
		/// </summary>
		/// <value>The italic property.</value>
		/// <remarks>
		/// True indicates italic-validation.
		/// </remarks>
		internal bool Italic
		{
			get
			{
				if (baseProperties != null)
				{
                    // The base check repeats the outer if and is always true here.
                    bool inherited = baseProperties != null ? baseProperties.Sprms.GetBool(2102, false) : false;
                    const byte defaultValue = 0;
					return ToBoolean(Sprms.GetByte(2102, defaultValue), inherited);
				}
				// Without a base, the raw sprm is read as a plain bool and the 128/129 toggle
				// codes are not applied.
				bool fallback = false;
				return Sprms.GetBool(2102, fallback);
			}
			set
			{
				Sprms.Set(2102, value);
			}
		}


		/// <summary>
		/// Gets or sets the Italic control value.
		/// </summary>
		/// <value>The Italic control value.</value>
		/// <remarks>
		/// True indicates Italic-validation on.
		/// </remarks>
		internal byte ItalicValue
		{
			get
			{
				return Sprms.GetByte(2102, 0);
			}
			set
			{
				if (value != 255)
				{
					Sprms.Set(2102, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the underline property.
		/// </summary>
		/// <value>The underline property.</value>
		/// <remarks>
		/// True indicates underline-validation.
		/// </remarks>
		internal bool Underline
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.Underline : false;
				return Sprms.GetBool(2103, inherited);
			}
			set
			{
				Sprms.Set(2103, value);
			}
		}

		/// <summary>
		/// Gets or sets the Stop Spell-Check control value.
		/// </summary>
		/// <value>The Stop Spell-Check control value.</value>
		internal byte NoSpellCheckValue
		{
			get
			{
				return Sprms.GetByte(2105, 0);
			}
			set
			{
				if (value != 255)
				{
					Sprms.Set(2105, value);
				}
			}
		}


		/// <summary>
		/// Gets or sets the underline control value.
		/// </summary>
		/// <value>The underline control value.</value>
		/// <remarks>
		/// True indicates underline-validation on.
		/// </remarks>
		internal byte UnderlineValue
		{
			get
			{
				return Sprms.GetByte(2103, 0);
			}
			set
			{
				if (value != 255)
				{
					Sprms.Set(2103, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the all caps property.
		/// </summary>
		/// <value>The all caps property.</value>
		/// <remarks>
		/// True indicates caps-validation.
		/// </remarks>
		internal bool AllCaps
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.AllCaps : false;
                return Sprms.GetBool(10835, inherited);
			}
			set
			{
				// Turning all caps on also turns small caps off. Setting it to false leaves
				// small caps as it was.
				if (value)
				{
					SmallCaps = false;
				}

				Sprms.Set(10835, value);
			}
		}

		/// <summary>
		/// Gets or sets the font size.
		/// </summary>
		/// <value>The font size.</value>
		internal byte FontSizeCode
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.FontSizeCode : (byte)0;
				return Sprms.GetByte(10814, inherited);
			}
			set
			{
				Sprms.Set(10814, value);
			}
		}

		/// <summary>
		/// Gets or sets the font name.
		/// </summary>
		/// <value>The font name.</value>
		internal string FontName
		{
			get
			{
				// An empty font list returns an empty name instead of indexing. A non-empty list
				// with an index at or beyond Count still throws.
				if (fontLookup.Names.Count == 0)
				{
					return string.Empty;
				}

				return fontLookup.Names[AsciiFontIndex];
			}
			set
			{
				// A known font name sets the ASCII, complex-script and East Asian indexes to its
				// position. The high-ASCII index is left alone.
				int index = fontLookup.IndexOf(value);

				if (index >= 0)
				{
					AsciiFontIndex = ComplexScriptFontIndex = EastAsianFontIndex = (ushort)index;
				}
				else
				{
					// An unknown name gets index Count, then is appended, so it lands at that
					// index. For example, with 5 fonts the new one becomes index 5. The order
					// matters: adding first would make Count one too large.
					AsciiFontIndex = ComplexScriptFontIndex = EastAsianFontIndex = (ushort)fontLookup.Names.Count;
					fontLookup.AddFont(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ASCII font name.
		/// </summary>
		/// <value>The ASCII font name.</value>
		internal string AsciiFontName
		{
			get
			{
				if (fontLookup.Names.Count == 0)
				{
					return string.Empty;
				}

				return fontLookup.Names[AsciiFontIndex];
			}
			set
			{
				int index = fontLookup.IndexOf(value);

				if (index >= 0)
				{
					AsciiFontIndex = (ushort)index;
				}
				else
				{
					AsciiFontIndex = (ushort)fontLookup.Names.Count;
					fontLookup.AddFont(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Complex Script font name.
		/// </summary>
		/// <value>The Complex Script font name.</value>
		internal string ComplexScriptFontName
		{
			get
			{
				if (fontLookup.Names.Count == 0)
				{
					return string.Empty;
				}

				return fontLookup.Names[ComplexScriptFontIndex];
			}
			set
			{
				int index = fontLookup.IndexOf(value);

				if (index >= 0)
				{
					ComplexScriptFontIndex = (ushort)index;
				}
				else
				{
					ComplexScriptFontIndex = (ushort)fontLookup.Names.Count;
					fontLookup.AddFont(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the EastAsian font name.
		/// </summary>
		/// <value>The EastAsian font name.</value>
		internal string EastAsianFontName
		{
			get
			{
				if (fontLookup.Names.Count == 0)
				{
					return string.Empty;
				}

				return fontLookup.Names[EastAsianFontIndex];
			}
			set
			{
				int index = fontLookup.IndexOf(value);

				if (index >= 0)
				{
					EastAsianFontIndex = (ushort)index;
				}
				else
				{
					EastAsianFontIndex = (ushort)fontLookup.Names.Count;
					fontLookup.AddFont(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the High ASCII font name.
		/// </summary>
		/// <value>The High ASCII font name.</value>
		internal string HighAsciiFontName
		{
			get
			{
				if (fontLookup.Names.Count == 0)
				{
					return string.Empty;
				}

				return fontLookup.Names[HighAsciiFontIndex];
			}
			set
			{
				int index = fontLookup.IndexOf(value);

				if (index >= 0)
				{
					HighAsciiFontIndex = (ushort)index;
				}
				else
				{
					HighAsciiFontIndex = (ushort)fontLookup.Names.Count;
					fontLookup.AddFont(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the font index to ASCII run.
		/// </summary>
		/// <value>The font index.</value>
		internal ushort AsciiFontIndex
		{
			get
			{
                ushort inherited = baseProperties != null ? baseProperties.AsciiFontIndex : (ushort)0;
				return Sprms.GetUShort(19023, inherited);
			}
			set
			{
				Sprms.Set(19023, value);
			}
		}

		/// <summary>
		/// Gets or sets the font index to complex script run.
		/// </summary>
		/// <value>The font index.</value>
		internal ushort ComplexScriptFontIndex
		{
			get
			{
                ushort inherited = baseProperties != null ? baseProperties.ComplexScriptFontIndex : (ushort)0;
				return Sprms.GetUShort(19024, inherited);
			}
			set
			{
				Sprms.Set(19024, value);
			}
		}

		/// <summary>
		/// Gets or sets the font index to East Asian run.
		/// </summary>
		/// <value>The font index.</value>
		internal ushort EastAsianFontIndex
		{
			get
			{
                ushort inherited = baseProperties != null ? baseProperties.EastAsianFontIndex : (ushort)0;
				return Sprms.GetUShort(19025, inherited);
			}
			set
			{
				Sprms.Set(19025, value);
			}
		}

		/// <summary>
		/// Gets or sets the font index to High ASCII run.
		/// </summary>
		/// <value>The font index.</value>
		internal ushort HighAsciiFontIndex
		{
			get
			{
                ushort inherited = baseProperties != null ? baseProperties.HighAsciiFontIndex : (ushort)0;
				return Sprms.GetUShort(19038, inherited);
			}
			set
			{
				Sprms.Set(19038, value);
			}
		}

		/// <summary>
		/// Gets or sets the font size in points.
		/// </summary>
		/// <value>The font size.</value>
		/// <seealso cref="FontSizeHalfPoints"/>
		internal float FontSize
		{
			get
			{
				// The value is stored in half-points: 21 half-points gives 10.5 points.
				return FontSizeHalfPoints / 2.0f;
			}
			set
			{
				// The cast truncates anything finer than half a point: 10.7 becomes 21
				// half-points, which reads back as 10.5.
				FontSizeHalfPoints = (ushort)(value * 2);
			}
		}

		/// <summary>
		/// Gets or sets the font size in halfpoints.
		/// </summary>
		/// <value>The font size.</value>
		/// <seealso cref="FontSize"/>
		internal ushort FontSizeHalfPoints
		{
			get
			{
				// With no base the size is 20 half-points, which is 10 points.
				ushort inherited = baseProperties != null ? baseProperties.FontSizeHalfPoints : (ushort)20;
				return Sprms.GetUShort(19011, inherited);
			}
			set
			{
				Sprms.Set(19011, value);
			}
		}

		/// <summary>
		/// Gets or sets highlight color.
		/// </summary>
		/// <value>The highlight color.</value>
		internal byte HighlightColor
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.HighlightColor : (byte)0;
				return Sprms.GetByte(10818, inherited);
			}
			set
			{
				Sprms.Set(10818, value);
			}
		}

		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		/// <value>The text color.</value>
		internal System.Drawing.Color TextColor
		{
			get
			{
                // With no base the fallback is -1 cast to uint, which is uint.MaxValue, the marker
                // tested below.
                uint inherited = (uint)(baseProperties != null ? (int)ColorRefHelper.ToColorRef(baseProperties.TextColor) : -1);
                uint colorRef = Sprms.GetUInt(26736, inherited);

				// uint.MaxValue means no explicit colour, so the colour comes from the highlight
				// index instead.
				if (colorRef == uint.MaxValue)
				{
					return ColorRefHelper.FromHighlightIndex(HighlightColor);
				}

				return ColorRefHelper.FromColorRef(colorRef);
			}
			set
			{
                uint colorRef = ColorRefHelper.ToColorRef(value);
				Sprms.Set(26736, colorRef);
			}
		}

		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		/// <value>The text color.</value>
		internal uint TextColorRef
		{
			get
			{
                // Same fallback as TextColor: uint.MaxValue sends the colour to the highlight
                // index.
                uint inherited = (uint)(baseProperties != null ? (int)baseProperties.TextColorRef : -1);
                uint colorRef = Sprms.GetUInt(26736, inherited);

				if (colorRef == uint.MaxValue)
				{
					return ColorRefHelper.ColorRefFromHighlightIndex(HighlightColor);
				}

				return colorRef;
			}
			set
			{
				Sprms.Set(26736, value);
			}
		}

		/// <summary>
		/// Gets or sets the vertical position.
		/// </summary>
		/// <value>The vertical position.</value>
		internal byte VerticalPosition
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.VerticalPosition : (byte)0;
				return Sprms.GetByte(10764, inherited);
			}
			set
			{
				Sprms.Set(10764, value);
			}
		}

		/// <summary>
		/// Specifies the effect of highlighting run on a glyph-by-glyph basis.
		/// </summary>
		/// <value>The highlighting effect.</value>
		/// <remarks>
		/// HighlightingEffectTypes enumeration type.
		/// </remarks>
		internal byte HighlightingEffect
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.HighlightingEffect : (byte)0;
				return Sprms.GetByte(10824, inherited);
			}
			set
			{
                byte effect = value;

                // Only values 0 to 2 are stored; anything else is ignored without error. The lower
                // bound is always true for a byte.
                if (effect >= 0 && effect <= 2)
                {
                    Sprms.Set(10824, effect);
                }
			}
		}

		/// <summary>
		/// Specifies the indentation of the previous item (in twips).
		/// </summary>
		/// <value>The left indentation of the previous item.</value>
		internal int PreviousIndent
		{
			get
			{
                int inherited = baseProperties != null ? baseProperties.PreviousIndent : 0;
				int indent = 0;

				// The inherited value is used only when this run holds the sprm itself. Otherwise
				// the result is 0, even if the base sets an indent.
				if (Sprms[27139] != null)
				{
					indent = Sprms.GetInt(27139, inherited);
				}

				return indent;
			}
			set
			{
				Sprms.Set(27139, value);
			}
		}

		
		/// <summary>
		/// Gets or sets the hyperlink property.
		/// </summary>
		/// <value>The hyperlink property.</value>
		/// <remarks>
		/// True indicates hyperlink-validation on.
		/// </remarks>
		internal bool Hyperlink
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.Hyperlink : false;
				return Sprms.GetBool(2104, inherited);
			}
			set
			{
				Sprms.Set(2104, value);
			}
		}


		/// <summary>
		/// Gets or sets the Stop Spell-Check property.
		/// </summary>
		/// <value>The Stop Spell-Check property.</value>
		internal bool NoSpellCheck
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.NoSpellCheck : false;
				return Sprms.GetBool(2105, inherited);
			}
			set
			{
				Sprms.Set(2105, value);
			}
		}

		/// <summary>
		/// Gets or sets the Outline property.
		/// </summary>
		/// <value>The Outline property.</value>
		internal bool Outline
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.Outline : false;
				return Sprms.GetBool(2136, inherited);
			}
			set
			{
				Sprms.Set(2136, value);
			}
		}

		/// <summary>
		/// Gets or sets the Outline property's width.
		/// </summary>
		/// <value>The Outline property value.</value>
		internal byte OutlineValue
		{
			get
			{
                // The fallback with no base is 0xFF, the same "no value" marker the setter refuses
                // to store.
                byte inherited = baseProperties != null ? baseProperties.OutlineValue : (byte)0xFF;
				return Sprms.GetByte(2136, inherited);
			}
			set
			{
				if (value != 0xff)
				{
					Sprms.Set(2136, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the character shadow property.
		/// </summary>
		/// <value>The character shadow property.</value>
		internal bool Shadow
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.Shadow : false;
				return Sprms.GetBool(2132, inherited);
			}
			set
			{
				Sprms.Set(2132, value);
			}
		}


		/// <summary>
		/// Gets or sets the character shadow property's width.
		/// </summary>
		/// <value>The character shadow property value.</value>
		internal byte ShadowValue
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.ShadowValue : (byte)0xFF;
				return Sprms.GetByte(2132, inherited);
			}
			set
			{
				if (value != 0xff)
				{
					Sprms.Set(2132, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the strikethrough property.
		/// </summary>
		/// <value>The strikethrough property.</value>
		internal bool Strikethrough
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.Strikethrough : false;
				return Sprms.GetBool(2108, inherited);
			}
			set
			{
				Sprms.Set(2108, value);
			}
		}

		/// <summary>
		/// Gets or sets the double strikethrough property.
		/// </summary>
		/// <value>The double strikethrough property.</value>
		internal bool DoubleStrikethrough
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.DoubleStrikethrough : false;
				return Sprms.GetBool(2106, inherited);
			}
			set
			{
				// Clears Emboss first so the two never both end up true; see Emboss.
				if (value)
				{
					Emboss = false;
				}

				Sprms.Set(2106, value);
			}
		}


		/// <summary>
		/// Gets or sets the emboss property.
		/// </summary>
		/// <value>The emboss property.</value>
		internal bool Emboss
		{
			get
			{
                // Same one-level toggle rule as Bold: the base's stored sprm is read directly
                // rather than its resolved Emboss value.
                bool inherited = baseProperties != null ? baseProperties.Sprms.GetBool(2107, false) : false;
                const byte defaultValue = 0;
				return ToBoolean(Sprms.GetByte(2107, defaultValue), inherited);
			}
			set
			{
				// Emboss and double strikethrough exclude each other. Setting either to true
				// clears the other first, and that setter's own check does not loop back because
				// it is passed false.
				if (value)
				{
					DoubleStrikethrough = false;
				}

				Sprms.Set(2107, value);
			}
		}


		/// <summary>
		/// Gets or sets the emboss/imprint  control value.
		/// </summary>
		/// <value>The emboss/imprint control value.</value>
		/// <remarks>
		/// True indicates emboss-validation on.
		/// </remarks>
		internal byte EmbossValue
		{
			get
			{
				return Sprms.GetByte(2107, 0);
			}
			set
			{
				if (value != 255)
				{
					Sprms.Set(2107, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the font weight (in units of 1/2 of a point).
		/// </summary>
		/// <value>The font weight.</value>
		internal short FontWeight
		{
			get
			{
                short inherited = baseProperties != null ? baseProperties.FontWeight : (short)0;
				return Sprms.GetShort(18501, inherited);
			}
			set
			{
                short weight = value;
                Sprms.Set(18501, weight);
			}
		}

		/// <summary>
		/// Gets or sets the scaling percent.
		/// </summary>
		/// <value>Run character width scaling percent.</value>
		internal short Scaling
		{
			get
			{
                short inherited = baseProperties != null ? baseProperties.Scaling : (short)0;
				return Sprms.GetShort(34880, inherited);
			}
			set
			{
                short scaling = value;
                Sprms.Set(34880, scaling);
			}
		}

		/// <summary>
		/// Gets or sets the vertical position value, in points.
		/// </summary>
		/// <value>The vertical position in points.</value>
		internal PositionValue Position
		{
			get
			{
                // No base fallback: a missing sprm reads as position 0.
                short defaultValue = 0;

				short position = Sprms.GetShort(18534, defaultValue);

				return new PositionValue(position);
			}
			set
			{
				short position = value.ToShort();
				Sprms.Set(18534, position);
			}
		}


		/// <summary>
		/// Gets or sets the mark character.
		/// </summary>
		/// <value>A UTF-8 character encoded as a byte array.</value>
        /// <remarks>
        /// 0xFFFF, 0xFFFF if null.
        /// </remarks>
        internal PositionValue MarkCharacter
		{
			get
			{
				byte[] data = Sprms.GetBytes(51825);
				PositionValue mark = new PositionValue();
                mark.ReadFrom(data, 0);
				return mark;
			}
			set
			{
				byte[] data = value.ToBytes();
				Sprms.Set(51825, data);
			}
		}

		/// <summary>
		/// Gets or sets the language used.
		/// </summary>
		/// <value>The language.</value>
        internal LanguageCode Language
		{
			get
			{
				// LanguageCode is built from the raw operand bytes, and the setter writes a 4-byte
				// buffer.
				byte[] data = Sprms.GetBytes(26725);
				return new LanguageCode(data, 0);
			}
			set
			{
				byte[] data = new byte[4];
                value.WriteTo(data, 0);
				Sprms.Set(26725, data);
			}
		}

		/// <summary>
		/// Gets or sets whether to inherit properties from transparent style.
		/// </summary>
        /// <value>
        /// Whether to inherit properties from transparent style.
        /// </value>
		internal bool InheritFromTransparentStyle
		{
			get
			{
				return inheritFromTransparentStyle;
			}
			set
			{
				inheritFromTransparentStyle = value;
			}
		}
	
		/// <summary>
		/// Gets or sets whether the text is to be consumed by the display in right-to-left order.
		/// </summary>
		/// <value>True, if text direction is right to left, otherwise false.</value>
		internal bool RightToLeft
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.RightToLeft : false;
				return Sprms.GetBool(2133, inherited);
			}
			set
			{
				// False removes the sprm instead of storing 0, so the value falls back to the base
				// again instead of overriding it.
				if (value)
				{
					Sprms.Set(2133, value);
				}
				else
				{
					Sprms.Remove(2133);
				}
			}
		}

        /// <summary>
        /// Gets or sets the animated text effect properties.
        /// </summary>
        /// <value>
        /// The animated text effect properties.
        /// </value>
        internal AnimationProperties TextAnimation
        {
            get
            {
                byte[] data = Sprms.GetBytes(27145);
                AnimationProperties animation = new AnimationProperties();
                // A missing operand yields default animation settings instead of failing.
                if (data != null)
                {
                    animation.Read(data);
                }
                return animation;
            }
            set
            {
                byte[] data = value.ToBytes();
                Sprms.Set(27145, data);
            }
        }
		/// <summary>
		/// Gets or sets the strikethrough control value.
		/// </summary>
		/// <value>The strikethrough control value.</value>
		internal byte StrikethroughValue
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.StrikethroughValue : (byte)0;
				return Sprms.GetByte(2108, inherited);
			}
			set
			{
				if (value != 0xff)
				{
					Sprms.Set(2108, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the All Caps property.
		/// </summary>
		/// <value>The All Caps property.</value>
		internal byte AllCapsValue
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.AllCapsValue : (byte)0;
				return Sprms.GetByte(10835, inherited);
			}
			set
			{
				if (value != 0xff)
				{
					Sprms.Set(10835, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Double-Strike property.
		/// </summary>
		/// <value>The Double-Strike property.</value>
		internal byte DoubleStrikethroughValue
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.DoubleStrikethroughValue : (byte)0;
				return Sprms.GetByte(2106, inherited);
			}
			set
			{
				if (value != 0xff)
				{
					Sprms.Set(2106, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the autofit first line indent.
		/// </summary>
		/// <value>
		/// The autofit first line indent.
		/// </value>
		internal bool AutofitFirstLineIndent
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.AutofitFirstLineIndent : false;
                return Sprms.GetBool(2050, inherited);
			}
			set
			{
				Sprms.Set(2050, value);
			}
		}
        
		/// <summary>
		/// Gets or sets the autofit first line indent control value.
		/// </summary>
		/// <value>The autofit first line indent control value.</value>
		internal byte AutofitFirstLineIndentValue
		{
			get
			{
                byte inherited = baseProperties != null ? baseProperties.AutofitFirstLineIndentValue : (byte)0;
				return Sprms.GetByte(2050, inherited);
			}
			set
			{
				if (value != 0xff)
				{
					Sprms.Set(2050, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ASCII bold property.
		/// </summary>
		/// <value>The ASCII bold property.</value>
		internal bool AsciiBold
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.AsciiBold : false;
				return Sprms.GetBool(2165, inherited);
			}
			set
			{
				Sprms.Set(2165, value);
			}
		}

        /// <summary>
        /// Gets or sets the High Ascii bold property.
        /// </summary>
        /// <value>
        /// The High Ascii bold property.
        /// </value>
        internal bool HighAsciiBold
        {
            get
            {
                bool inherited = baseProperties != null ? baseProperties.HighAsciiBold : false;
                return Sprms.GetBool(10351, inherited);
            }
            set
            {
                Sprms.Set(10351, value);
            }
        }

        /// <summary>
        /// Gets or sets the Complex Script bold property.
        /// </summary>
        /// <value>
        /// The Complex Script bold property.
        /// </value>
        internal bool ComplexScriptBold
        {
            get
            {
                bool inherited = baseProperties != null ? baseProperties.ComplexScriptBold : false;
                return Sprms.GetBool(2049, inherited);
            }
            set
            {
                Sprms.Set(2049, value);
            }
        }

        /// <summary>
        /// Gets or sets the East Asian bold property.
        /// </summary>
        /// <value>
        /// The East Asian bold property.
        /// </value>
        internal bool EastAsianBold
        {
            get
            {
                bool inherited = baseProperties != null ? baseProperties.EastAsianBold : false;
                return Sprms.GetBool(2048, inherited);
            }
            set
            {
                Sprms.Set(2048, value);
            }
        }

		/// <summary>
		/// Gets or sets the character style shading property.
		/// </summary>
		/// <value>The character style shading property.</value>
		internal bool Shading
		{
			get
			{
                if (baseProperties != null)
                {
                    bool inheritedShading = baseProperties.Shading;
                }

                // Character shading is reported only when sprm 51799 is missing and the first byte
                // of 51849 is 1.
                byte[] shading = Sprms.GetBytes(51799);

				if (shading == null)
				{
                    byte[] characterShading = Sprms.GetBytes(51849);

					if (characterShading != null)
					{
						return characterShading[0] == 1;
					}
				}

				return false;
			}
			set
			{
                // Only the first byte is set. It is 1 for on and 0 for off.
                byte[] data = new byte[7];
                data[0] = (byte)(value ? 1 : 0);
				Sprms.Set(51849, data);
			}
		}

		/// <summary>
		/// Gets or sets the E-mail image for default text color.
		/// </summary>
		/// <value>The E-mail image for default text color.</value>
		internal int EmailImageColor
		{
			get
			{
				bool enabled = EmailImageColorEnabled;
                const int notSet = int.MaxValue;

				// The colour is read only while the enable flag resolves to true. Otherwise
				// int.MaxValue is returned, which the setter refuses to store.
				if (enabled)
				{
                    const int fallback = int.MaxValue;
                    int inherited = baseProperties != null ? baseProperties.EmailImageColor : fallback;
					return Sprms.GetInt(26759, inherited);
				}

				return notSet;
			}
			set
			{
				if (value != int.MaxValue)
				{
					Sprms.Set(26759, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the enable E-mail image for default text color property.
		/// </summary>
		/// <remarks>
		/// When a character run is inside a paragraph that has value E-mail
		/// formatting for this run , this attribute identifies whether or not
		/// the instance attribute has been changed by the user.
		/// </remarks>
		/// <value>The enable E-mail image for default text color.</value>
		internal bool EmailImageColorEnabled
		{
			get
			{
                bool inherited = baseProperties != null ? baseProperties.EmailImageColorEnabled : false;
				return Sprms.GetBool(18568, inherited);
			}
			set
			{
				Sprms.Set(18568, value);
			}
		}

        /// <summary>
        /// Gets or sets the run icf (complex script in generic fonts).
        /// </summary>
        /// <value>
        /// The icf.
        /// </value>
        internal bool ComplexScript
        {
            get
            {
                // Same one-level toggle rule as Bold, applied to the complex-script flag.
                bool inherited = baseProperties != null ? baseProperties.Sprms.GetBool(2140, false) : false;
                const byte defaultValue = 0;
                return ToBoolean(Sprms.GetByte(2140, defaultValue), inherited);
            }
            set
            {
                Sprms.Set(2140, value);
            }
        }

        /// <summary>
        /// Gets or sets the run rtl (right to left).
        /// </summary>
        /// <value>
        /// The rtl.
        /// </value>
        internal bool RightToLeftRun
        {
            get
            {
                bool inherited = baseProperties != null ? baseProperties.RightToLeftRun : false;
                return Sprms.GetBool(2141, inherited);
            }
            set
            {
                Sprms.Set(2141, value);
            }
        }

        /// <summary>
        /// Gets or sets the  Language has no proofing property.
        /// </summary>
        /// <value>
        /// The Language has no proofing property.
        /// </value>
        internal bool NoProofing
        {
            get
            {
                bool inherited = baseProperties != null ? baseProperties.NoProofing : false;
                return Sprms.GetBool(2138, inherited);
            }
            set
            {
                Sprms.Set(2138, value);
            }
        }

		/// <summary>
		/// Gets or sets the run spacing (loose and tight) in the text.
		/// </summary>
		/// <value>
		/// The character spacing in point.
		/// </value>
		/// <remarks>
		/// When this value is positive, it is applied as a loose spacing.
		/// When this value is negative, it is applied as a tight spacing.
		/// </remarks>
		internal ushort CharacterSpacing
		{
			get
			{
                ushort inherited = baseProperties != null ? baseProperties.CharacterSpacing : (ushort)1;
				// The stored value is twice the returned spacing, and odd values lose their low
				// bit: 7 reads as 3. With no base the fallback of 1 reads as 0.
				return (ushort)(Sprms.GetUShort(19041, inherited) / 2);
			}
			set
			{
				// The value is doubled on write. Anything of 32768 or more wraps in the ushort
				// cast.
				Sprms.Set(19041, (ushort)(value * 2));
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the  Lookup Font collection.
		/// </summary>
		/// <value>The Lookup Font collection.</value>
		internal FontLookupList FontLookup
		{
			get
			{
				return fontLookup;
			}
			set
			{
				fontLookup = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the text is printed using outline only.
		/// </summary>
		/// <value>The outline property.</value>
		internal bool OutlineOnly
		{
			get
			{
				// Unlike most flags, this one never inherits from the base. A missing sprm means
				// false.
				Sprm sprm = Sprms[2058];
				return sprm != null && sprm.BoolValue;
			}
			set
			{
				Sprms.Set(2058, value);
			}
		}

		/// <summary>
		/// Gets or sets whether a run is to be displayed in a hidden mode.
		/// </summary>
		/// <value>The hidden property.</value>
		internal bool Hidden
		{
			get
			{
                // No base fallback: a missing sprm always reads as not hidden.
                const bool defaultValue = false;
				return Sprms.GetBool(2054, defaultValue);
			}
			set
			{
				Sprms.Set(2054, value);
			}
		}

        /// <summary>
        /// Gets or sets the font identifier.
        /// </summary>
        /// <value>
        /// The font identifier.
        /// </value>
        internal ushort FontId
        {
            get
            {
                const ushort defaultValue = 0;
                return Sprms.GetUShort(18992, defaultValue);
            }
            set
            {
				const ushort defaultValue = 0;

				// 0 is never stored, so assigning 0 leaves an existing sprm in place.
				if (value != defaultValue)
				{
					Sprms.Set(18992, value);
				}
			}
        }



        /// <summary>
        /// Gets or sets the MS bidirectional language ID (LCID).
        /// </summary>
        /// <value>
        /// The MS bidirectional language ID (LCID).
        /// </value>
        internal short BidiLanguage
        {
            get
            {
                // The getter falls back to 1033 while BidiLanguageId reads the same sprm with a
                // fallback of 0. The two differ only when the sprm is absent.
                return Sprms.GetShort(18547, 1033);
            }
            set
            {
				// 32767 is treated as "no value" and is never stored. The other language setters
				// use the same rule.
				if (value != 32767)
				{
					Sprms.Set(18547, value);
				}
			}
        }

		/// <summary>
		/// Gets or sets the MS East Asian language ID (LCID).
		/// </summary>
		/// <value>
		/// The MS East Asian language ID (LCID).
		/// </value>
		internal short EastAsianLanguage
		{
			get
			{
				return Sprms.GetShort(18548, 1033);
			}
			set
			{
				if (value != 32767)
				{
					Sprms.Set(18548, value);
				}
			}
		}

        /// <summary>
        /// Gets or sets the MS bidirectional language ID (LCID).
        /// </summary>
        /// <value>
        /// The MS bidirectional language ID (LCID).
        /// </value>
        internal short BidiLanguageId
        {
            get
            {
                return Sprms.GetShort(18547, 0);
            }
            set
            {
				if (value != 32767)
				{
					Sprms.Set(18547, value);
				}
			}
        }

        /// <summary>
        /// Gets or sets the MS East Asian language ID (LCID).
        /// </summary>
        /// <value>
        /// The MS East Asian language ID (LCID).
        /// </value>
        internal short EastAsianLanguageId
        {
            get
            {
                return Sprms.GetShort(18548, 0);
            }
            set
            {
				if (value != 32767)
				{
					Sprms.Set(18548, value);
				}
			}
        }

        /// <summary>
        /// Gets or sets the MS ASCII language ID (LCID).
        /// </summary>
        /// <value>
        /// The MS ASCII language ID (LCID).
        /// </value>
        internal short AsciiLanguageId
        {
            get
            {
                return Sprms.GetShort(19009, 0);
            }
            set
            {
				if (value != 32767)
				{
					Sprms.Set(19009, value);
				}
			}
        }

        /// <summary>
        /// Gets or sets the general LCID.
        /// </summary>
        /// <value>
        /// LCID.
        /// </value>
        internal short GeneralLanguageId
        {
            get
            {
                return Sprms.GetShort(18527, 0);
            }
            set
            {
				if (value != 32767)
				{
					Sprms.Set(18527, value);
				}
			}
        }

		/// <summary>
		/// Determines whether the Run Properties object contains a  with the specified ID.
		/// </summary>
		/// <param name="id">The ID.</param>
		/// <returns>True, if a  with the specified ID is in the Run Properties object; otherwise, false.</returns>
		internal bool Contains(int id)
		{
			return Sprms[id] != null;
		}

		/// <summary>
		/// Returns a list of unsupport sprms.
		/// </summary>
		/// <returns>The unsupport sprm list.</returns>
		internal SprmList GetUnsupportedSprms()
		{
			SprmList unsupported = new SprmList();

			// Every sprm whose id is not in the handled list below is copied into the result. The
			// list includes 0 and some ids that no property here reads.
			for (int count = Sprms.Items.Count, i = 0; i < count; i++)
			{
				Sprm sprm = Sprms.GetAt(i);

				int id = sprm.Id;

				if (id != 18992 &&
					id != 2101 &&
					id != 2102 &&
					id != 2103 &&
					id != 2108 &&
					id != 2105 &&
					id != 2136 &&
					id != 2132 &&
					id != 10835 &&
					id != 2107 &&
					id != 2106 &&
					id != 2104 &&
					id != 2165 &&
					id != 2138 &&
					id != 2140 &&
					id != 2141 &&
					id != 10814 &&
					id != 10824 &&
					id != 19011 &&
					id != 19041 &&
					id != 18501 &&
					id != 34880 &&
					id != 10818 &&
					id != 26736 &&
					id != 10764 &&
					id != 18534 &&
					id != 51825 &&
					id != 19023 &&
					id != 19024 &&
					id != 19025 &&
					id != 19038 &&
					id != 26725 &&
					id != 18541 &&
					id != 18542 &&
					id != 18547 &&
					id != 18548 &&
					id != 19009 &&
					id != 18527 &&
					id != 10351 &&
					id != 2133 &&
					id != 27145 &&
					id != 27139 &&
					id != 0 &&
					id != 26645 &&
					id != 26646 &&
					id != 26624 &&
					id != 2560 &&
					id != 10752 &&
					id != 26880 &&
					id != 51200 &&
					id != 27136 &&
					id != 18944 &&
					id != 43264 &&
					id != 43520 &&
					id != 43776)
				{
					unsupported.Items.Add(sprm);
				}
			}

			return unsupported;
		}


		/// <summary>
		/// Returns whether a  exists for a property that can exceeds 255.
		/// </summary>
		/// <param name="sprm"> </param>
		/// <returns>True, if a complex  exists, otherwise false.</returns>
		internal bool GetToggleValue(Sprm sprm)
		{
			// With a base, the sprm byte is decoded as a toggle against the base's stored value;
			// without one it is read as a plain bool. A byte of 130 or more throws only in the
			// first case.
			if (baseProperties != null)
			{
                bool inherited = baseProperties != null ? baseProperties.Sprms.GetBool(sprm.Id, false) : false;
				return ToBoolean(sprm.ByteValue, inherited);
			}

			// No Base props.
			return sprm.BoolValue;
		}

		/// <summary>
		/// Returns the font name in a  that represents a font property
		/// </summary>
		/// <param name="sprm"> </param>
		/// <returns>The font name.</returns>
		internal string GetFontName(Sprm sprm)
		{
			// Out-of-range indexes fall back to a fixed font name instead of throwing, which
			// differs from the FontName getters.
			if (sprm.UShortValue >= fontLookup.Names.Count)
			{
				return "Times New Roman";
			}

			return fontLookup.Names[sprm.UShortValue];
		}

        /// <summary>
        /// Returns the language ID (LCID) in a  that represents a language run property.
        /// </summary>
        /// <param name="sprm"></param>
        /// <returns></returns>
        internal LanguageCode GetLanguage(Sprm sprm)
		{
			LanguageCode language = new LanguageCode(sprm.Data, 0);
			return language;
		}

		/// <summary>
		/// Returns a four-byte integer in a  that represents a position property.
		/// </summary>
		/// <param name="sprm"> </param>
		/// <returns></returns>
		internal PositionValue GetPosition(Sprm sprm)
		{
			PositionValue position;
			byte[] data = sprm.Data;

			// A 2-byte operand is read as a short; any other length is parsed by PositionValue.
			if (data.Length == 2)
			{
				position = new PositionValue(sprm.ShortValue);
			}
			else
			{
				position = new PositionValue();
                position.ReadFrom(data, 0);
			}

			return position;
		}

		/// <summary>
		/// Returns the animated text effect in a  that represents an animation property.
		/// </summary>
		/// <param name="sprm"> </param>
		/// <returns></returns>
		internal AnimationProperties GetTextAnimation(Sprm sprm)
		{
            AnimationProperties animation = new AnimationProperties();

			byte[] data = sprm.Data;

			if (data != null)
			{
				animation.Read(data);
			}

			return animation;
		}

		/// <summary>
		/// Returns the color in a  that represents a color property
		/// </summary>
		/// <param name="sprm"> </param>
		/// <returns></returns>
		internal System.Drawing.Color GetColor(Sprm sprm)
		{
			if (baseProperties != null)
			{
                ColorRefHelper.ToColorRef(baseProperties.TextColor);
			}

			uint colorRef = sprm.UIntValue;

			if (colorRef == uint.MaxValue)
			{
				return ColorRefHelper.FromHighlightIndex(HighlightColor);
			}

			return ColorRefHelper.FromColorRef(colorRef);
		}

		/// <summary>
		/// Set the font name of a run property.
		/// </summary>
		/// <param name="fontName">The name of a font, e.g. Times New Roman.</param>
		internal void SetFontName(string fontName)
		{
            int index = fontLookup.IndexOf(fontName);

			Sprm sprm;

			if (index >= 0)
			{
				sprm = new Sprm(19023);
				sprm.UShortValue = (ushort)index;
				Sprms.Add(sprm);

				sprm = new Sprm(19024);
				sprm.UShortValue = (ushort)index;
				Sprms.Add(sprm);

				sprm = new Sprm(19025);
				sprm.UShortValue = (ushort)index;
				Sprms.Add(sprm);
			}
			else
			{
                // The new font's index is taken before AddFont appends it, so the three sprms
                // point at the entry about to be added.
                index = (ushort)fontLookup.Names.Count;

                Sprm asciiSprm = new Sprm(19023);
				asciiSprm.UShortValue = (ushort)index;
				Sprms.Add(asciiSprm);

				// The clones copy the ASCII sprm's operand, so all three font sprms carry the same
				// index and differ only in their id.
				Sprm complexScriptSprm = asciiSprm.Clone();
				complexScriptSprm.Id = 19024;
				Sprms.Add(complexScriptSprm);

				Sprm eastAsianSprm = asciiSprm.Clone();
				eastAsianSprm.Id = 19025;
				Sprms.Add(eastAsianSprm);

				fontLookup.AddFont(fontName);
			}
		}

		/// <summary>
		/// Set font name of other part.
		/// </summary>
		/// <param name="fontName">Font name.	</param>
		/// <param name="id">The   identifier.  </param>
		internal void SetFontName(string fontName, int id)
		{
			int index = fontLookup.IndexOf(fontName);

			Sprm sprm;
							
			if (index >= 0)
			{
				sprm = new Sprm(id);
				sprm.UShortValue = (ushort)index;
				Sprms.Add(sprm);
			}
			else
			{
				// Same rule as the three-font overload: the index is taken from Count before the
				// name is appended.
				index = (ushort)fontLookup.Names.Count;
				Sprm newSprm = new Sprm(id);
				newSprm.UShortValue = (ushort)index;
				Sprms.Add(newSprm);

				fontLookup.AddFont(fontName);
			}
		}

		/// <summary>
		/// Set bool property to ListEntry.
		/// </summary>
		/// <param name="id">The property identifier.</param>
		/// <param name="value">True for setting value.	</param>
		internal void SetProperty(int id, bool value)
		{
			Sprm sprm = new Sprm(id);
			sprm.BoolValue = value;
			Sprms.Add(sprm);
		}

		/// <summary>
		/// Set byte property to ListEntry.
		/// </summary>
		/// <param name="id">The property identifier.</param>
		/// <param name="value"> </param>
		internal void SetProperty(int id, byte value)
		{
			Sprm sprm = new Sprm(id);
			sprm.ByteValue = value;
			Sprms.Add(sprm);
		}

		/// <summary>
		/// Set Ushort property to ListEntry.
		/// </summary>
		/// <param name="id"> </param>
		/// <param name="value"> </param>
		internal void SetProperty(int id, ushort value)
		{
			Sprm sprm = new Sprm(id);
			sprm.UShortValue = value;
			Sprms.Add(sprm);
		}

		/// <summary>
		/// Set short int to ListEntry.
		/// </summary>
		/// <param name="id"> </param>
		/// <param name="value"> </param>
		internal void SetProperty(int id, short value)
		{
			Sprm sprm = new Sprm(id);
			sprm.ShortValue = value;
			Sprms.Add(sprm);
		}

		/// <summary>
		/// Set int property to ListEntry.
		/// </summary>
		/// <param name="id"> </param>
		/// <param name="value"> </param>
		internal void SetProperty(int id, int value)
		{
			Sprm sprm = new Sprm(id);
			sprm.IntValue = value;
			Sprms.Add(sprm);
		}

		/// <summary>
		/// Set base properties for the current properties.
		/// </summary>
		/// <param name="baseProps"> </param>
		internal void SetBaseProperties(RunProperties baseProps)
		{
			// A null base is rejected here, while the BaseProperties setter accepts null.
			if (baseProps == null)
			{
				throw new ArgumentNullException("baseProps");
			}

			baseProperties = baseProps;
		}

        /// <summary>
		/// Return current list info and change current list to new.
        /// </summary>
        /// <returns></returns>
        internal SprmListInfo DetachListInfo()
		{
			SprmListInfo previous = listInfo;
            listInfo = new SprmListInfo();
            
			// The old list is returned and a fresh one is installed. Sprms with a non-null operand
			// are copied into it only when transparent-style inheritance is on, so the run keeps
			// its formatting.
			if (InheritFromTransparentStyle && previous != null)
			{
				for (int i = 0, count = previous.Count; i < count; i++)
				{
					if (previous.Sprms.GetAt(i).Operand != null)
					{
						Sprm copy = previous.Sprms.GetAt(i).Clone();

						if (copy != null)
						{
							listInfo.Sprms.Add(copy);
						}
					}
				}
			}

			return previous;
		}

        /// <summary>
        /// Removes the first property with the specified identifier.
        /// </summary>
        internal void RemoveSprm(int id)
		{
			// remove earlier value
            List<Sprm> items = Sprms.Items;
			// Only the first matching sprm is removed; later duplicates stay.
			for (int i = 0, count = items.Count; i < count; i++)
			{
				if (items[i].Id == id)
				{
					items.RemoveAt(i);
					break;
				}
			}
		}

        /// <summary>
        /// Return weather List info is in current list.
        /// </summary>
        /// <returns></returns>
        internal bool HasListInfo()
		{
			return listInfo != null && listInfo.HasListInfo();
		}

        /// <summary>
        /// Finds the list property with the specified identifier.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal Sprm FindListSprm(int id)
		{
			Sprm sprm = null;
			
			// Only sprms after the list marker 10883 are searched, and they are matched by Code,
			// not by Id. Without a marker the result is null.
			int start = GetListStartIndex();
			if (start == -1)
			{
				return sprm;
			}

			for (int i = start, count = listInfo.Count; i < count; i++)
			{
				sprm = listInfo.Sprms.GetAt(i);
				
				if ((int)sprm.Code == id)
				{
					return sprm;
				}
			}

			return null;
		}

        /// <summary>
        /// Returns the index that follows the list marker property, or -1 if there is none.
        /// </summary>
        /// <returns></returns>
        private int GetListStartIndex()
		{
			Sprm marker = listInfo.Sprms[10883];

			// IndexOf gives the marker's position, and 1 is added so the search starts just past
			// it.
			return marker == null ? -1 : listInfo.Sprms.Items.IndexOf(marker) + 1;
		}

        /// <summary>
        /// Swaps the first and the third byte of a value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int SwapBytes(int value)
		{
            // Byte order follows the platform's endianness, so bytes 0 and 2 are the low and third
            // bytes only on little-endian hardware.
            byte[] bytes = System.BitConverter.GetBytes(value);
            byte first = bytes[0];
            bytes[0] = bytes[2];
            bytes[2] = first;
			return System.BitConverter.ToInt32(bytes, 0);
		}

		/// <summary>
		/// Converts a toggle or normal property to a boolean representation.
		/// </summary>
		/// <param name="value">The toggle or normal value.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>A boolean value representing the toggle or normal value.</returns>
		private static bool ToBoolean(byte value, bool defaultValue)
		{
			// Toggle decoding: below 128 only 1 means on (0 or 2 read as off); 128 copies the
			// inherited value and 129 inverts it. Any other value from 130 upward throws, so
			// callers must pass only stored toggle bytes, never raw data of a wider property.
			if (value < 128)
			{
				return value == 1;
			}

			// 128 means "same as base", so a run with bold 128 over a bold base is bold, and over
			// a plain base is plain.
			if (value == 128)
			{
				return defaultValue;
			}

			// 129 means "opposite of base": over a bold base it yields false, over a plain base it
			// yields true.
			if (value == 129)
			{
				return !defaultValue;
			}

			throw new Exception("Complex boolean value is expected.");
		}

		/// <summary>
		/// Returns a <c>string</c> that represents the current <c>object</c>.
		/// </summary>
		/// <returns>A <c>string</c> that represents the current <c>object</c></returns>
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
