/*
 * Builds and reads the records of one drawing shape in a Word document. The Create methods fill
 * ChildRecords with a shape record, an options record of numbered properties, and anchor and
 * client records. Picture shapes also get a blip store entry, which is kept outside ChildRecords.
 * The getters read options properties by number and map them to the Word background and gradient
 * enums, and the Apply methods write the same numbers back, mostly through SetProperty and
 * SetPropertyBit. Read and WriteTo handle the container together with its trailing blip entry.
 */
using ComponentPro.Word;
/// <summary>
/// Container for one drawing shape. It holds its child records (shape, options, anchor, client
/// data) in ChildRecords, plus an optional blip entry that is written right after the container. Members
/// such as Options and Anchor look their record up by type, so a record must be added to ChildRecords
/// before its property is used.
/// </summary>
internal class ShapeContainer : EscherContainerRecord
{
	public const int FixedOne = 65536;
	public const string PictureWatermarkName = "WordPictureWatermark";
	public const string TextWatermarkName = "PowerPlusWaterMarkObject";
	/// <summary>
	/// Kept outside ChildRecords, so Read, WriteTo, GetBlip and c_HBC each handle it separately
	/// from the child list.
	/// </summary>
	private BlipStoreEntryRecord blipEntry;
	private bool isProcessed;
	internal BlipStoreEntryRecord BlipEntry
	{
		get
		{
			return this.blipEntry;
		}
		set
		{
			this.blipEntry = value;
		}
	}
	/// <summary>
	/// Reads and writes c_GBC of the options' c_NJ7 entry. The getter returns -1 when there is no
	/// such entry; the setter expects the entry to exist.
	/// </summary>
	internal int BlipId
	{
		get
		{
			if (this.Options.c_NJ7 != null)
			{
				return (int)this.Options.c_NJ7.c_GBC;
			}
			return -1;
		}
		set
		{
			this.Options.c_NJ7.c_GBC = (uint)value;
		}
	}
	/// <summary>
	/// The getter finds the first OfficeArtShapeRecord in ChildRecords by type. It returns null
	/// when no such record has been added yet.
	/// </summary>
	internal OfficeArtShapeRecord ShapeRecord
	{
		get
		{
			return this.c_WE7(typeof(OfficeArtShapeRecord)) as OfficeArtShapeRecord;
		}
		set
		{
			OfficeArtShapeRecord current = (OfficeArtShapeRecord)this.c_WE7(typeof(OfficeArtShapeRecord));
		}
	}
	internal ShapeOptionsRecord Options
	{
		get
		{
			return this.c_WE7(typeof(ShapeOptionsRecord)) as ShapeOptionsRecord;
		}
	}
	/// <summary>
	/// The getter reads c_QE7 and returns -1 when it is absent. The setter writes property 128
	/// directly and throws if the options or that property are missing. ApplyTextBoxFormat is what
	/// adds property 128.
	/// </summary>
	internal int TextId
	{
		get
		{
			if (this.Options.c_QE7 != null)
			{
				return (int)this.Options.c_QE7.c_GBC;
			}
			return -1;
		}
		set
		{
			if (this.Options == null)
			{
				throw new System.ArgumentNullException("Shape options are null.");
			}
			c_J8A property = this.Options.c_SMG[128] as c_J8A;
			if (property == null)
			{
				throw new System.ArgumentException("Txid property does not exist.");
			}
			property.c_GBC = (uint)value;
		}
	}
	internal TertiaryOptionsRecord Anchor
	{
		get
		{
			return this.c_WE7(typeof(TertiaryOptionsRecord)) as TertiaryOptionsRecord;
		}
	}
	internal bool IsProcessed
	{
		get
		{
			return this.isProcessed;
		}
		set
		{
			this.isProcessed = value;
		}
	}
	internal ShapeContainer() : base(OfficeArtRecordType.E)
	{
	}
	/// <summary>
	/// Callers in this class treat uint.MaxValue (4294967295) as "not set". A container without an
	/// options record reports that same value for every id.
	/// </summary>
	public uint GetPropertyValue(int propertyId)
	{
		ShapeOptionsRecord options = this.Options;
		if (options != null)
		{
			return options.c_R6W(propertyId);
		}
		return uint.MaxValue;
	}
	/// <summary>
	/// Returns null when there is no options record; otherwise the lookup is passed on to c_WN7.
	/// </summary>
	public byte[] GetComplexPropertyData(int propertyId)
	{
		ShapeOptionsRecord options = this.Options;
		if (options != null)
		{
			return options.c_WN7(propertyId);
		}
		return null;
	}
	/// <summary>
	/// A missing property 447 counts as filled. When it is present, only the mask-16 bit decides.
	/// For example, 1048592 &amp; 16 = 16 gives true, while 1048576 gives false.
	/// </summary>
	internal bool IsFilled()
	{
		bool result = false;
		if (!this.Options.c_SMG.ContainsKey(447))
		{
			return true;
		}
		uint num = this.GetPropertyValue(447);
		if (num != 4294967295u)
		{
			result = ((num & 16u) == 16u);
		}
		return result;
	}
	/// <summary>
	/// With no fill-type property, this falls back to EscherFillType.A.
	/// </summary>
	internal EscherFillType GetFillType()
	{
		uint num = this.GetPropertyValue(384);
		if (num != 4294967295u)
		{
			return (EscherFillType)num;
		}
		return EscherFillType.A;
	}
	/// <summary>
	/// Maps property 384 through EscherFillType. C gives Texture, D gives Picture and B gives
	/// NoBackground, and any other present value gives Gradient. An absent property gives
	/// NoBackground, so Color is never returned from here.
	/// </summary>
	internal ComponentPro.Word.BackgroundType GetBackgroundType()
	{
		uint num = this.GetPropertyValue(384);
		if (num != 4294967295u)
		{
			EscherFillType fillType = (EscherFillType)num;
			switch (fillType)
			{
			case EscherFillType.C:
				return ComponentPro.Word.BackgroundType.Texture;
			case EscherFillType.D:
				return ComponentPro.Word.BackgroundType.Picture;
			case EscherFillType.B:
				return ComponentPro.Word.BackgroundType.NoBackground;
			default:
				return ComponentPro.Word.BackgroundType.Gradient;
			}
		}
		return ComponentPro.Word.BackgroundType.NoBackground;
	}
	/// <summary>
	/// Property 390 is a 1-based index into the document's blip store; ApplyBackground stores the
	/// count after appending, so this matches. A value of 3 selects ChildRecords[2]. A value of 0
	/// wraps to 4294967295 in num - 1u and fails the bounds test. Exceptions thrown while reading
	/// the image are swallowed and give null.
	/// </summary>
	internal System.Drawing.Image GetFillImage(c_D8A escherData)
	{
		uint num = this.GetPropertyValue(390);
		if (num != 4294967295u && (long)(num - 1u) < escherData.DrawingGroup.BlipStore.ChildRecords.Count)
		{
			BlipStoreEntryRecord entry = (BlipStoreEntryRecord)escherData.DrawingGroup.BlipStore.ChildRecords[(int)num - 1];
			if (entry.Blip != null)
			{
				try
				{
					return entry.Blip.c_XYA;
				}
				catch
				{
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Same index rule as GetFillImage, but returns the blip's bytes from c_T0W instead of the
	/// image.
	/// </summary>
	internal byte[] GetFillImageBytes(c_D8A escherData)
	{
		uint num = this.GetPropertyValue(390);
		if (num != 4294967295u && (long)(num - 1u) < escherData.DrawingGroup.BlipStore.ChildRecords.Count)
		{
			BlipStoreEntryRecord entry = (BlipStoreEntryRecord)escherData.DrawingGroup.BlipStore.ChildRecords[(int)num - 1];
			if (entry.Blip != null)
			{
				try
				{
					return entry.Blip.c_T0W;
				}
				catch
				{
				}
			}
		}
		return null;
	}
	/// <summary>
	/// A true backColor reads property 387, otherwise 385 is read. An absent value gives White,
	/// which is why ApplyGradient skips writing white colors: they read back unchanged.
	/// </summary>
	internal System.Drawing.Color GetFillColor(bool backColor)
	{
		System.Drawing.Color result = System.Drawing.Color.White;
		int propertyId = (!backColor) ? 385 : 387;
		uint num = this.GetPropertyValue(propertyId);
		if (num != 4294967295u)
		{
			result = DocColors.FromColorRef(num);
		}
		return result;
	}
	/// <summary>
	/// Fill types F and G decide the style before property 395 is looked at. Otherwise 395 is
	/// matched against the three values ApplyShadingAngle writes. An absent or unmatched value
	/// gives Horizontal, which is the style ApplyShadingAngle writes nothing for.
	/// </summary>
	internal ComponentPro.Word.GradientShadingStyle GetGradientShadingStyle(EscherFillType fillType)
	{
		if (fillType == EscherFillType.F)
		{
			return ComponentPro.Word.GradientShadingStyle.FromCorner;
		}
		if (fillType == EscherFillType.G)
		{
			return ComponentPro.Word.GradientShadingStyle.FromCenter;
		}
		uint num = this.GetPropertyValue(395);
		if (num != 4294967295u)
		{
			uint num2 = num;
			if (num2 != 4286119936u)
			{
				if (num2 != 4289069056u)
				{
					if (num2 == 4292018176u)
					{
						return ComponentPro.Word.GradientShadingStyle.DiagonalDown;
					}
					return ComponentPro.Word.GradientShadingStyle.Horizontal;
				}
				return ComponentPro.Word.GradientShadingStyle.Vertical;
			}
			else
			{
				return ComponentPro.Word.GradientShadingStyle.DiagonalUp;
			}
		}
		return ComponentPro.Word.GradientShadingStyle.Horizontal;
	}
	/// <summary>
	/// Reverses ApplyShadingFocus for property 396: 50 gives ShadingMiddle, 4294967246 (-50 as a
	/// signed value) gives ShadingOut, and any other present value, such as 100, gives ShadingUp.
	/// Absent gives ShadingDown, which ApplyShadingFocus never writes. FromCorner reads the fill
	/// rectangle instead.
	/// </summary>
	internal ComponentPro.Word.GradientShadingVariant GetGradientShadingVariant(ComponentPro.Word.GradientShadingStyle style)
	{
		if (style != ComponentPro.Word.GradientShadingStyle.FromCorner)
		{
			uint num = this.GetPropertyValue(396);
			if (num != 4294967295u)
			{
				uint num2 = num;
				if (num2 != 50u)
				{
					if (num2 == 4294967246u)
					{
						return ComponentPro.Word.GradientShadingVariant.ShadingOut;
					}
				}
				else
				{
					return ComponentPro.Word.GradientShadingVariant.ShadingMiddle;
				}
				return ComponentPro.Word.GradientShadingVariant.ShadingUp;
			}
			return ComponentPro.Word.GradientShadingVariant.ShadingDown;
		}
		return this.GetCornerShadingVariant();
	}
	/// <summary>
	/// Fills this container with a background shape: shape id 1025, five fixed option properties,
	/// then the anchor and client data records in that order. It returns this same instance for
	/// chaining.
	/// </summary>
	internal ShapeContainer CreateBackground()
	{
		OfficeArtShapeRecord shape = new OfficeArtShapeRecord();
		shape.c_GXA = c_BAB.AE;
		shape.IsChild = true;
		shape.HasShapeType = true;
		shape.IsBackground = true;
		shape.c_SZW = 1025;
		ShapeOptionsRecord options = new ShapeOptionsRecord();
		options.c_SMG.c_JEC(new c_J8A(447, false, 1048576u));
		options.c_SMG.c_JEC(new c_J8A(459, false, 0u));
		options.c_SMG.c_JEC(new c_J8A(511, false, 524288u));
		options.c_SMG.c_JEC(new c_J8A(772, false, 9u));
		options.c_SMG.c_JEC(new c_J8A(831, false, 65537u));
		// c_XBG is set to the number of properties added above.
		options.c_J5O.c_XBG = options.c_SMG.Count;
		ClientDataRecord anchorData = new ClientDataRecord();
		anchorData.Data = new byte[]
		{
			1,
			0,
			0,
			0
		};
		TertiaryOptionsRecord anchor = new TertiaryOptionsRecord();
		anchor.GroupShapeFlags = 6291520u;
		this.ChildRecords.Add(shape);
		this.ChildRecords.Add(options);
		this.ChildRecords.Add(anchor);
		this.ChildRecords.Add(anchorData);
		return this;
	}
	/// <summary>
	/// NoBackground returns before the drawing group is touched. The document's c_QWW is read only
	/// after EnsureDrawingGroup, because that call may replace it. Texture and Picture need bytes
	/// or a picture, or no blip is added. For every type except Color, property 447 is set to
	/// 1310740 at the end, even when the picture branch added nothing. This container's Options
	/// must already exist.
	/// </summary>
	internal void ApplyBackground(ComponentPro.Word.WordDocument document, ComponentPro.Word.Background background)
	{
		if (background.Type == ComponentPro.Word.BackgroundType.NoBackground)
		{
			return;
		}
		this.EnsureDrawingGroup(document);
		c_D8A escherData = document.c_QWW;
		switch (background.Type)
		{
		case ComponentPro.Word.BackgroundType.Color:
			this.ApplyColor(background.Color);
			break;
		case ComponentPro.Word.BackgroundType.Gradient:
			this.ApplyGradient(background.Gradient);
			break;
		case ComponentPro.Word.BackgroundType.Texture:
		case ComponentPro.Word.BackgroundType.Picture:
		{
			if (background.c_T0W == null && background.Picture == null)
			{
				break;
			}
			// Properties 390 and 384 are removed first, so ApplyPictureFill re-adds them with the
			// new values.
			this.blipEntry = new BlipStoreEntryRecord();
			this.blipEntry.c_DYB(background.c_XYA, background.c_T0W);
			this.Options.c_SMG.Remove(390);
			this.Options.c_SMG.Remove(384);
			escherData.DrawingGroup.BlipStore.ChildRecords.Add(this.blipEntry);
			// The new entry is last in the store, so the count is its 1-based index. A store with
			// 2 entries becomes 3, 390 is set to 3, and GetFillImage reads ChildRecords[2].
			int blipCount = escherData.DrawingGroup.BlipStore.ChildRecords.Count;
			this.ApplyPictureFill(background, blipCount);
			break;
		}
		}
		if (background.Type != ComponentPro.Word.BackgroundType.Color)
		{
			this.SetProperty(this.Options.c_SMG, 1310740u, 447, false);
		}
	}
	/// <summary>
	/// The four shading steps write properties 395, 384, 397 to 400, and 396.
	/// GetGradientShadingStyle and GetGradientShadingVariant read those same properties back.
	/// </summary>
	internal void ApplyGradient(ComponentPro.Word.BackgroundGradient gradient)
	{
		if (gradient.Color1 != System.Drawing.Color.White)
		{
			uint value = DocColors.ToColorRef(gradient.Color1);
			this.SetProperty(this.Options.c_SMG, value, 385, false);
		}
		if (gradient.Color2 != System.Drawing.Color.White)
		{
			uint value2 = DocColors.ToColorRef(gradient.Color2);
			this.SetProperty(this.Options.c_SMG, value2, 387, false);
		}
		this.ApplyShadingAngle(gradient.ShadingStyle);
		this.ApplyShadingFillType(gradient.ShadingStyle);
		this.ApplyShadingFillRect(gradient.ShadingStyle, gradient.ShadingVariant);
		this.ApplyShadingFocus(gradient.ShadingStyle, gradient.ShadingVariant);
	}
	/// <summary>
	/// Picture writes 3 and Texture writes 2 into property 384. A non-white c_WT1 goes into 387.
	/// The blip index is added as a blip-id property, and 392 is set to 2.
	/// </summary>
	internal void ApplyPictureFill(ComponentPro.Word.Background background, int blipIndex)
	{
		if (background.Type == ComponentPro.Word.BackgroundType.Picture)
		{
			this.SetProperty(this.Options.c_SMG, 3u, 384, false);
		}
		else
		{
			this.SetProperty(this.Options.c_SMG, 2u, 384, false);
		}
		if (background.c_WT1 != System.Drawing.Color.White)
		{
			uint value = DocColors.ToColorRef(background.c_WT1);
			this.SetProperty(this.Options.c_SMG, value, 387, false);
		}
		this.SetProperty(this.Options.c_SMG, (uint)blipIndex, 390, true);
		this.SetProperty(this.Options.c_SMG, 2u, 392, false);
	}
	/// <summary>
	/// When the converted color equals 4278190080, only the mask-16 field of 447 is cleared, or
	/// 1048576 is inserted, and no color is written. Otherwise the field is set, or 1048592
	/// (1048576 + 16) is inserted, and then the color and opacity follow.
	/// </summary>
	internal void ApplyColor(System.Drawing.Color color)
	{
		uint num = DocColors.ToColorRef(color);
		if (num == 4278190080u)
		{
			this.SetPropertyBit(this.Options.c_SMG, 447, 16, 4, 0, 1048576u);
			return;
		}
		uint num2 = DocColors.ToColorRef(System.Drawing.Color.White, true);
		this.SetPropertyBit(this.Options.c_SMG, 447, 16, 4, 1, 1048592u);
		if (num != num2)
		{
			this.SetProperty(this.Options.c_SMG, num, 385, false);
		}
		// GetOpacity returns uint.MaxValue for alpha 255, so a fully opaque color writes no
		// property 386.
		uint num3 = this.GetOpacity(color.A);
		if (num3 != 4294967295u)
		{
			this.SetProperty(this.Options.c_SMG, num3, 386, false);
		}
	}
	/// <summary>
	/// Builds a text watermark shape. The text (192) and font name (197) are stored as
	/// null-terminated UTF-16. The name property (896) is the constant plus the index, without a
	/// terminator: index 2 gives "PowerPlusWaterMarkObject2". Records are added as shape, options,
	/// anchor, client anchor, client data.
	/// </summary>
	internal void CreateTextWatermark(int index, ComponentPro.Word.TextWatermark watermark)
	{
		OfficeArtShapeRecord shape = new OfficeArtShapeRecord();
		shape.c_GXA = c_BAB.DG;
		shape.HasShapeType = true;
		shape.IsChild = true;
		ShapeOptionsRecord options = new ShapeOptionsRecord();
		if (watermark.Layout == ComponentPro.Word.WatermarkLayout.Diagonal)
		{
			options.c_SMG.c_JEC(new c_J8A(4, false, 20643840u));
		}
		byte[] bytes = System.Text.Encoding.Unicode.GetBytes(watermark.Text + "\0");
		ComplexProperty textProperty = new ComplexProperty(192, false, bytes.Length);
		textProperty.c_GBC = bytes;
		options.c_SMG.c_JEC(textProperty);
		// The size goes into the upper 16 bits, so a size of 36 becomes 36 << 16 = 2359296.
		uint num = (uint)((int)watermark.Size << 16);
		options.c_SMG.c_JEC(new c_J8A(195, false, num));
		byte[] bytes2 = System.Text.Encoding.Unicode.GetBytes(watermark.FontName + "\0");
		ComplexProperty fontProperty = new ComplexProperty(197, false, bytes2.Length);
		fontProperty.c_GBC = bytes2;
		options.c_SMG.c_JEC(fontProperty);
		uint num2 = DocColors.ToColorRef(watermark.Color);
		options.c_SMG.c_JEC(new c_J8A(385, false, num2));
		if (watermark.Semitransparent)
		{
			options.c_SMG.c_JEC(new c_J8A(386, false, 32768u));
		}
		options.c_SMG.c_JEC(new c_J8A(447, false, 1048592u));
		options.c_SMG.c_JEC(new c_J8A(511, false, 524288u));
		options.c_SMG.c_JEC(new c_J8A(959, false, 2097184u));
		string s = TextWatermarkName + index.ToString();
		byte[] bytes3 = System.Text.Encoding.Unicode.GetBytes(s);
		ComplexProperty nameProperty = new ComplexProperty(896, false, bytes3.Length);
		nameProperty.c_GBC = bytes3;
		options.c_SMG.c_JEC(nameProperty);
		options.c_J5O.c_XBG = options.c_SMG.Count;
		TertiaryOptionsRecord anchor = new TertiaryOptionsRecord();
		anchor.HorizontalPosition = 2u;
		anchor.VerticalPosition = 2u;
		anchor.HorizontalRelativeTo = 0u;
		anchor.VerticalRelativeTo = 0u;
		anchor.AllowOverlap = false;
		ClientAnchorRecord clientData = new ClientAnchorRecord();
		clientData.Data = new byte[]
		{
			2,
			0,
			0,
			0
		};
		ClientDataRecord anchorData = new ClientDataRecord();
		anchorData.Data = new byte[]
		{
			1,
			0,
			0,
			0
		};
		this.ChildRecords.Add(shape);
		this.ChildRecords.Add(options);
		this.ChildRecords.Add(anchor);
		this.ChildRecords.Add(clientData);
		this.ChildRecords.Add(anchorData);
	}
	/// <summary>
	/// Uses the same option and anchor layout as the text watermark, except that the anchor record
	/// is added last. A blip entry is built only when c_R01 is -1; otherwise BlipEntry is left as
	/// it was.
	/// </summary>
	internal void CreatePictureWatermark(int index, ComponentPro.Word.PictureWatermark watermark)
	{
		BlipRecord blip = null;
		OfficeArtShapeRecord shape = new OfficeArtShapeRecord();
		shape.c_GXA = c_BAB.ZC;
		shape.HasShapeType = true;
		shape.IsChild = true;
		ShapeOptionsRecord options = new ShapeOptionsRecord();
		options.c_SMG.c_JEC(new c_J8A(260, true, 1u));
		options.c_SMG.c_JEC(new c_J8A(262, false, 2u));
		if (watermark.Washout)
		{
			options.c_SMG.c_JEC(new c_J8A(264, false, 19661u));
			options.c_SMG.c_JEC(new c_J8A(265, false, 22938u));
		}
		options.c_SMG.c_JEC(new c_J8A(511, false, 524288u));
		options.c_SMG.c_JEC(new c_J8A(959, false, 2097184u));
		string s = PictureWatermarkName + index.ToString();
		byte[] bytes = System.Text.Encoding.Unicode.GetBytes(s);
		ComplexProperty nameProperty = new ComplexProperty(896, false, bytes.Length);
		nameProperty.c_GBC = bytes;
		options.c_SMG.c_JEC(nameProperty);
		options.c_J5O.c_XBG = options.c_SMG.Count;
		if (watermark.c_R01 == -1)
		{
			// The format is tested on watermark.Picture, but the blip is built from the bytes and
			// image of c_O3X.
			if (this.IsMetafile(watermark.Picture.RawFormat))
			{
				blip = new MetafileBlipRecord(watermark.c_O3X.ImageBytes, watermark.c_O3X.Image as System.Drawing.Imaging.Metafile);
			}
			else
			{
				bool lossless = this.IsLosslessBitmap(watermark.Picture.RawFormat);
				blip = BitmapBlipRecord.FromBytes(watermark.c_O3X.ImageBytes, lossless);
			}
			System.Guid uid = blip.c_WB7;
			BlipStoreEntryRecord entry = new BlipStoreEntryRecord();
			// c_RJA is copied into three size-style fields. The blip's c_WB7 GUID bytes go into
			// c_JB7.
			entry.c_J5O.c_XBG = (int)blip.c_RJA;
			entry.c_GC7.c_CK7 = (int)blip.c_RJA;
			entry.c_GC7.c_DK7 = (int)blip.c_RJA;
			entry.c_GC7.c_JB7 = uid.ToByteArray();
			entry.c_GC7.c_ERS = 255;
			entry.c_GC7.c_EK7 = 1;
			entry.Blip = blip;
			this.BlipEntry = entry;
		}
		TertiaryOptionsRecord anchor = new TertiaryOptionsRecord();
		anchor.HorizontalPosition = 2u;
		anchor.VerticalPosition = 2u;
		anchor.HorizontalRelativeTo = 0u;
		anchor.VerticalRelativeTo = 0u;
		anchor.AllowOverlap = false;
		ClientAnchorRecord clientData = new ClientAnchorRecord();
		clientData.Data = new byte[]
		{
			2,
			0,
			0,
			0
		};
		ClientDataRecord anchorData = new ClientDataRecord();
		anchorData.Data = new byte[]
		{
			1,
			0,
			0,
			0
		};
		this.ChildRecords.Add(shape);
		this.ChildRecords.Add(options);
		this.ChildRecords.Add(clientData);
		this.ChildRecords.Add(anchorData);
		this.ChildRecords.Add(anchor);
	}
	/// <summary>
	/// Options are added to ChildRecords before ApplyPictureFormat, because that method reaches them
	/// through this.Options. The count in c_XBG is taken after formatting for the same reason.
	/// </summary>
	public ShapeContainer CreatePicture(ComponentPro.Word.Picture picture, PictureAnchorLayout format)
	{
		BlipRecord blip;
		if (this.IsMetafile(picture.Image.RawFormat))
		{
			blip = new MetafileBlipRecord(picture.ImageBytes, picture.Image as System.Drawing.Imaging.Metafile);
		}
		else
		{
			bool lossless = this.IsLosslessBitmap(picture.Image.RawFormat);
			blip = BitmapBlipRecord.FromBytes(picture.ImageBytes, lossless);
		}
		blip.c_HW3 = picture.c_HW3;
		OfficeArtShapeRecord shape = new OfficeArtShapeRecord();
		shape.c_GXA = c_BAB.ZC;
		shape.HasShapeType = true;
		shape.IsChild = true;
		this.ChildRecords.Add(shape);
		ShapeOptionsRecord options = new ShapeOptionsRecord();
		this.ChildRecords.Add(options);
		this.ApplyPictureFormat(format);
		options.c_J5O.c_XBG = options.c_SMG.Count;
		BlipStoreEntryRecord entry = new BlipStoreEntryRecord();
		entry.c_J5O.c_XBG = (int)blip.c_RJA;
		entry.c_GC7.c_CK7 = (int)blip.c_RJA;
		entry.c_GC7.c_DK7 = (int)blip.c_RJA;
		entry.c_GC7.c_JB7 = blip.c_WB7.ToByteArray();
		entry.c_GC7.c_ERS = 255;
		entry.c_GC7.c_EK7 = 1;
		entry.Blip = blip;
		this.BlipEntry = entry;
		ClientAnchorRecord clientData = new ClientAnchorRecord();
		clientData.Data = new byte[4];
		ClientDataRecord anchorData = new ClientDataRecord();
		anchorData.Data = new byte[]
		{
			1,
			0,
			0,
			0
		};
		this.ChildRecords.Add(clientData);
		this.ChildRecords.Add(anchorData);
		// ShapeRecord and Anchor resolve by type lookup, so the shape and anchor records must
		// already be in ChildRecords at this point.
		this.ShapeRecord.c_SZW = format.ShapeId;
		TertiaryOptionsRecord anchor = new TertiaryOptionsRecord();
		this.ChildRecords.Add(anchor);
		this.Anchor.HorizontalPosition = (uint)format.c_PZW;
		this.Anchor.HorizontalRelativeTo = (uint)format.HorizontalOrigin;
		this.Anchor.VerticalPosition = (uint)format.c_QZW;
		this.Anchor.VerticalRelativeTo = (uint)format.VerticalOrigin;
		return this;
	}
	/// <summary>
	/// Only shape, options and client anchor records are added, with no anchor or client data
	/// record. The blip entry differs from CreatePicture only in having c_MM7 set to true.
	/// Alternative text replaces any existing property 897.
	/// </summary>
	public ShapeContainer CreateInlinePicture(ComponentPro.Word.Picture picture)
	{
		OfficeArtShapeRecord shape = new OfficeArtShapeRecord();
		shape.c_GXA = c_BAB.ZC;
		shape.HasShapeType = true;
		shape.IsChild = true;
		ShapeOptionsRecord options = new ShapeOptionsRecord();
		options.c_SMG.c_JEC(new c_J8A(260, true, 1u));
		options.c_SMG.c_JEC(new c_J8A(262, false, 2u));
		if (!string.IsNullOrEmpty(picture.AlternativeText))
		{
			if (options.c_SMG.ContainsKey(897))
			{
				options.c_SMG.Remove(897);
			}
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(picture.AlternativeText + "\0");
			ComplexProperty textProperty = new ComplexProperty(897, false, bytes.Length);
			textProperty.c_GBC = bytes;
			options.c_SMG.c_JEC(textProperty);
		}
		options.c_J5O.c_XBG = options.c_SMG.Count;
		BlipRecord blip;
		if (this.IsMetafile(picture.Image.RawFormat))
		{
			blip = new MetafileBlipRecord(picture.ImageBytes, picture.Image as System.Drawing.Imaging.Metafile);
		}
		else
		{
			bool lossless = this.IsLosslessBitmap(picture.Image.RawFormat);
			blip = BitmapBlipRecord.FromBytes(picture.ImageBytes, lossless);
		}
		System.Guid uid = blip.c_WB7;
		BlipStoreEntryRecord entry = new BlipStoreEntryRecord();
		entry.c_J5O.c_XBG = (int)blip.c_RJA;
		entry.c_GC7.c_CK7 = (int)blip.c_RJA;
		entry.c_GC7.c_DK7 = (int)blip.c_RJA;
		entry.c_GC7.c_JB7 = uid.ToByteArray();
		entry.c_GC7.c_ERS = 255;
		entry.c_GC7.c_EK7 = 1;
		entry.c_MM7 = true;
		entry.Blip = blip;
		ClientAnchorRecord clientData = new ClientAnchorRecord();
		clientData.Data = new byte[]
		{
			0,
			0,
			0,
			128
		};
		this.ChildRecords.Add(shape);
		this.ChildRecords.Add(options);
		this.ChildRecords.Add(clientData);
		this.BlipEntry = entry;
		return this;
	}
	/// <summary>
	/// The options record is added before ApplyTextBoxFormat, which reaches it through
	/// this.Options, and the property count is taken afterwards. The anchor is added before it is
	/// configured for the same lookup reason. Inline wrapping overrides the origins with 3 and sets
	/// fixed group and diagram flags.
	/// </summary>
	public ShapeContainer CreateTextBox(ComponentPro.Word.TextBoxFormat format)
	{
		OfficeArtShapeRecord shape = new OfficeArtShapeRecord();
		shape.c_GXA = c_BAB.UE;
		shape.HasShapeType = true;
		shape.IsChild = true;
		this.ChildRecords.Add(shape);
		ShapeOptionsRecord options = new ShapeOptionsRecord();
		this.ChildRecords.Add(options);
		this.ApplyTextBoxFormat(format);
		options.c_J5O.c_XBG = options.c_SMG.Count;
		ClientAnchorRecord clientData = new ClientAnchorRecord();
		clientData.Data = new byte[4];
		ClientDataRecord anchorData = new ClientDataRecord();
		anchorData.Data = new byte[]
		{
			1,
			0,
			0,
			0
		};
		ClientTextboxRecord textbox = new ClientTextboxRecord();
		// The text id c_C0W goes both into the client textbox record and into option property 128
		// through ApplyTextBoxFormat.
		textbox.c_QE7 = (int)format.c_C0W;
		this.ChildRecords.Add(clientData);
		this.ChildRecords.Add(anchorData);
		this.ChildRecords.Add(textbox);
		TertiaryOptionsRecord anchor = new TertiaryOptionsRecord();
		this.ChildRecords.Add(anchor);
		this.Anchor.HorizontalPosition = (uint)format.HorizontalAlignment;
		this.Anchor.VerticalPosition = (uint)format.VerticalAlignment;
		if (format.TextWrappingStyle == ComponentPro.Word.TextWrappingStyle.Inline)
		{
			this.Anchor.HorizontalRelativeTo = 3u;
			this.Anchor.VerticalRelativeTo = 3u;
			this.Anchor.GroupShapeFlags = 6291456u;
			this.Anchor.DiagramFlags = 65537u;
		}
		else
		{
			this.Anchor.HorizontalRelativeTo = (uint)format.HorizontalOrigin;
			this.Anchor.VerticalRelativeTo = (uint)format.VerticalOrigin;
		}
		this.ShapeRecord.c_SZW = format.c_CC2;
		return this;
	}
	public bool IsMetafile(System.Drawing.Imaging.ImageFormat format)
	{
		return format.Equals(System.Drawing.Imaging.ImageFormat.Emf) || format.Equals(System.Drawing.Imaging.ImageFormat.Wmf);
	}
	/// <summary>
	/// PNG, BMP and MemoryBmp count as lossless. Every other non-metafile format, such as JPEG or
	/// GIF, is passed as lossy to BitmapBlipRecord.FromBytes.
	/// </summary>
	private bool IsLosslessBitmap(System.Drawing.Imaging.ImageFormat format)
	{
		return format.Equals(System.Drawing.Imaging.ImageFormat.Png) || format.Equals(System.Drawing.Imaging.ImageFormat.Bmp) || format.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp);
	}
	/// <summary>
	/// GetDataLength is called with the stream on the container and then on the blip entry, in that
	/// order, matching the layout Read expects.
	/// </summary>
	public void WriteTo(System.IO.Stream stream)
	{
		this.GetDataLength(stream);
		if (this.BlipEntry != null)
		{
			this.BlipEntry.GetDataLength(stream);
		}
	}
	/// <summary>
	/// Creates a minimal inline shape: one property 127, a diagram-flagged anchor and a client
	/// anchor, with no blip entry.
	/// </summary>
	internal ShapeContainer CreateInlineShape()
	{
		OfficeArtShapeRecord shape = new OfficeArtShapeRecord();
		shape.c_GXA = c_BAB.ZC;
		shape.HasShapeType = true;
		shape.IsChild = true;
		ShapeOptionsRecord options = new ShapeOptionsRecord();
		options.c_SMG.c_JEC(new c_J8A(127, false, 20971840u));
		options.c_J5O.c_XBG = options.c_SMG.Count;
		ClientAnchorRecord clientData = new ClientAnchorRecord();
		clientData.Data = new byte[]
		{
			0,
			0,
			0,
			128
		};
		TertiaryOptionsRecord anchor = new TertiaryOptionsRecord();
		anchor.DiagramFlags = 65537u;
		this.ChildRecords.Add(shape);
		this.ChildRecords.Add(options);
		this.ChildRecords.Add(anchor);
		this.ChildRecords.Add(clientData);
		return this;
	}
	/// <summary>
	/// Adds an options record only when none exists. It holds the same 260/262 pair that the
	/// picture builders use.
	/// </summary>
	internal void EnsureOptions()
	{
		if (this.Options == null)
		{
			ShapeOptionsRecord options = new ShapeOptionsRecord();
			options.c_SMG.c_JEC(new c_J8A(260, true, 1u));
			options.c_SMG.c_JEC(new c_J8A(262, false, 2u));
			options.c_J5O.c_XBG = options.c_SMG.Count;
			this.ChildRecords.Add(options);
		}
	}
	/// <summary>
	/// The first parsed record becomes the container. A second record is attached as its blip entry
	/// only when it is a BlipStoreEntryRecord, and is otherwise dropped through the null cast.
	/// </summary>
	public static ShapeContainer Read(int length, System.IO.Stream stream)
	{
		DrawingContainerList records = new DrawingContainerList();
		records.c_TYB(stream, length);
		ShapeContainer container = records[0] as ShapeContainer;
		if (container != null && records.Count > 1)
		{
			container.BlipEntry = (records[1] as BlipStoreEntryRecord);
		}
		return container;
	}
	/// <summary>
	/// Throws for null or non-shape records. It returns a blip only for ZC-type shapes that carry
	/// an entry, which are the shapes the picture, watermark and inline-shape builders create.
	/// </summary>
	public static BlipRecord GetBlip(EscherRecord record)
	{
		if (record == null)
		{
			throw new System.NullReferenceException("Container is null");
		}
		ShapeContainer container = record as ShapeContainer;
		if (container == null)
		{
			throw new System.ArgumentException("Container is not a shape container.");
		}
		OfficeArtShapeRecord shape = container.ShapeRecord;
		if (shape.c_GXA != c_BAB.ZC || container.BlipEntry == null)
		{
			return null;
		}
		return container.BlipEntry.Blip;
	}
	/// <summary>
	/// The blip entry lives outside ChildRecords, so it is cloned here and given to the copy.
	/// </summary>
	internal override EscherRecord c_HBC()
	{
		ShapeContainer clone = (ShapeContainer)base.c_HBC();
		if (this.blipEntry != null)
		{
			clone.BlipEntry = (BlipStoreEntryRecord)this.blipEntry.c_HBC();
		}
		return clone;
	}
	/// <summary>
	/// Clears shape flag IsOle, drops property 267, and sets bit 1 of property 319 when that
	/// property exists.
	/// </summary>
	internal void ResetPictureProperties()
	{
		this.ShapeRecord.IsOle = false;
		if (this.Options.c_SMG.ContainsKey(267))
		{
			this.Options.c_SMG.Remove(267);
		}
		c_J8A property = (c_J8A)this.Options.c_SMG[319];
		if (property != null)
		{
			property.c_GBC = (uint)BinaryRecord.ReplaceBits((int)property.c_GBC, 1, 1, 0);
		}
	}
	/// <summary>
	/// Property 128 is always rewritten with c_C0W, while 138 is rewritten only if it already
	/// exists. Line width, dashing, style, color and margins are written only when they differ from
	/// the defaults checked here. A line width of 1.5 becomes 1.5 * 12700 = 19050.
	/// </summary>
	internal void ApplyTextBoxFormat(ComponentPro.Word.TextBoxFormat format)
	{
		c_O9A properties = this.Options.c_SMG;
		if (format.TextWrappingStyle == ComponentPro.Word.TextWrappingStyle.Inline)
		{
			this.SetPropertyBit(properties, 127, 64, 6, 0, 20971840u);
		}
		if (properties.ContainsKey(128))
		{
			properties.Remove(128);
		}
		properties.c_JEC(new c_J8A(128, false, (uint)format.c_C0W));
		if (properties.ContainsKey(138))
		{
			properties.Remove(138);
			properties.c_JEC(new c_J8A(138, false, (uint)format.c_CC2));
		}
		float num = format.LineWidth * 12700f;
		if (format.LineWidth != 0.75f)
		{
			this.SetProperty(properties, (uint)num, 459, false);
		}
		if (format.LineDashing != ComponentPro.Word.DashStyle.Solid)
		{
			this.SetProperty(properties, (uint)format.LineDashing, 462, false);
		}
		if (format.LineStyle != ComponentPro.Word.TextBoxLineStyle.Simple)
		{
			this.SetProperty(properties, (uint)format.LineStyle, 461, false);
		}
		uint num2 = DocColors.ToColorRef(format.LineColor);
		uint num3 = DocColors.ToColorRef(System.Drawing.Color.Black);
		// Black lines write nothing. Other colors are re-converted with the extra flag before
		// being stored in 448, with opacity in 449.
		if (num2 != num3)
		{
			num2 = DocColors.ToColorRef(format.LineColor, true);
			this.SetProperty(properties, num2, 448, false);
			uint num4 = this.GetOpacity(format.LineColor.A);
			if (num4 != 4294967295u)
			{
				this.SetProperty(properties, num4, 449, false);
			}
		}
		if (format.NoLine)
		{
			this.SetPropertyBit(properties, 511, 8, 3, 0, 524288u);
		}
		// Inline wrapping clears the mask-1 field of 959. Otherwise c_NZW sets the mask-32 field.
		// When 959 is absent, the whole default value is inserted instead.
		if (format.TextWrappingStyle == ComponentPro.Word.TextWrappingStyle.Inline)
		{
			this.SetPropertyBit(properties, 959, 1, 0, 0, 2097152u);
		}
		else if (format.c_NZW)
		{
			this.SetPropertyBit(properties, 959, 32, 5, 1, 2097184u);
		}
		uint value = 0u;
		// Margins are rounded to whole units. A left margin of 7.2 gives Round(7.2 * 12700) =
		// 91440 in property 129.
		if (format.InternalMargin.Left != 7.087f)
		{
			value = (uint)System.Math.Round((double)(format.InternalMargin.Left * 12700f));
			this.SetProperty(properties, value, 129, false);
		}
		if (format.InternalMargin.Right != 7.087f)
		{
			value = (uint)System.Math.Round((double)(format.InternalMargin.Right * 12700f));
			this.SetProperty(properties, value, 131, false);
		}
		if (format.InternalMargin.Top != 3.685f)
		{
			value = (uint)System.Math.Round((double)(format.InternalMargin.Top * 12700f));
			this.SetProperty(properties, value, 130, false);
		}
		if (format.InternalMargin.Bottom != 3.685f)
		{
			value = (uint)System.Math.Round((double)(format.InternalMargin.Bottom * 12700f));
			this.SetProperty(properties, value, 132, false);
		}
		// Fill effects are applied last and only with a document, because ApplyBackground may
		// create or extend the document's drawing group.
		if (format.Document != null)
		{
			this.ApplyBackground(format.Document, format.FillEfects);
		}
	}
	/// <summary>
	/// Properties 260 and 262 are added only if missing, so existing values survive. Alternative
	/// text replaces 897, and c_NZW sets the mask-32 field of 959.
	/// </summary>
	internal void ApplyPictureFormat(PictureAnchorLayout format)
	{
		c_O9A properties = this.Options.c_SMG;
		if (!properties.ContainsKey(260))
		{
			this.SetProperty(properties, 1u, 260, true);
		}
		if (!properties.ContainsKey(262))
		{
			this.SetProperty(properties, 2u, 262, false);
		}
		if (!string.IsNullOrEmpty(format.c_UZW))
		{
			if (properties.ContainsKey(897))
			{
				properties.Remove(897);
			}
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(format.c_UZW + "\0");
			ComplexProperty textProperty = new ComplexProperty(897, false, bytes.Length);
			textProperty.c_GBC = bytes;
			properties.c_JEC(textProperty);
		}
		if (format.c_NZW)
		{
			this.SetPropertyBit(properties, 959, 32, 5, 1, 2097184u);
		}
	}
	/// <summary>
	/// An existing entry is cast to c_J8A and only its value changes. isBlipId is used only when a
	/// new entry is created.
	/// </summary>
	private void SetProperty(c_O9A properties, uint value, int propertyId, bool isBlipId)
	{
		if (properties.ContainsKey(propertyId))
		{
			c_J8A property = (c_J8A)properties[propertyId];
			if (property.c_GBC != value)
			{
				property.c_GBC = value;
			}
			return;
		}
		properties.c_JEC(new c_J8A(propertyId, isBlipId, value));
	}
	/// <summary>
	/// When the property is absent, the whole defaultValue is inserted rather than just the bit.
	/// Callers pass defaults whose bit already matches, such as 2097184 = 2097152 + 32 for mask 32
	/// set to 1. Otherwise the field picked by mask and shift is replaced only if it differs.
	/// </summary>
	private void SetPropertyBit(c_O9A properties, int propertyId, int mask, int shift, int bitValue, uint defaultValue)
	{
		if (!properties.ContainsKey(propertyId))
		{
			properties.c_JEC(new c_J8A(propertyId, false, defaultValue));
			return;
		}
		c_J8A property = (c_J8A)properties[propertyId];
		int num = (int)BinaryRecord.ExtractBits(property.c_GBC, mask, shift);
		if (num != bitValue)
		{
			property.c_GBC = (uint)BinaryRecord.ReplaceBits((int)property.c_GBC, mask, shift, bitValue);
		}
	}
	/// <summary>
	/// alpha 128 gives 100 - 128 / 2.55 ≈ 49.80, and then (100 - 49.80) * 655.35 = 32896. alpha 0
	/// gives 0. alpha 255 gives 0 for num, and then the uint.MaxValue sentinel, which callers skip.
	/// </summary>
	private uint GetOpacity(byte alpha)
	{
		float num = (float)(100.0 - (double)alpha / 2.55);
		if (num == 0f)
		{
			return 4294967295u;
		}
		return (uint)System.Math.Round((double)(100f - num) * 655.35);
	}
	/// <summary>
	/// A missing or empty drawing store is replaced with a new one. An existing store without a
	/// blip store BlipStore gets one added.
	/// </summary>
	private void EnsureDrawingGroup(ComponentPro.Word.WordDocument document)
	{
		if (document == null)
		{
			return;
		}
		c_D8A escherData = document.c_QWW;
		if ((escherData != null && escherData.Drawings.Count == 0) || escherData == null)
		{
			escherData = new c_D8A();
			escherData.c_W6W();
			document.c_QWW = escherData;
			return;
		}
		if (escherData.DrawingGroup.BlipStore == null)
		{
			escherData.DrawingGroup.ChildRecords.Add(new BlipStoreContainerRecord());
		}
	}
	/// <summary>
	/// Reverses the FromCorner branch of ApplyShadingFillRect. 397 alone gives ShadingDown and 400
	/// alone gives ShadingOut. Both give ShadingMiddle, and neither gives ShadingUp.
	/// </summary>
	private ComponentPro.Word.GradientShadingVariant GetCornerShadingVariant()
	{
		uint num = this.GetPropertyValue(397);
		uint num2 = this.GetPropertyValue(400);
		if (num == 4294967295u && num2 == 4294967295u)
		{
			return ComponentPro.Word.GradientShadingVariant.ShadingUp;
		}
		if (num != 4294967295u && num2 != 4294967295u)
		{
			return ComponentPro.Word.GradientShadingVariant.ShadingMiddle;
		}
		if (num != 4294967295u)
		{
			return ComponentPro.Word.GradientShadingVariant.ShadingDown;
		}
		return ComponentPro.Word.GradientShadingVariant.ShadingOut;
	}
	/// <summary>
	/// Horizontal writes nothing and reads back through the default. Every style other than
	/// DiagonalUp and Vertical, including FromCorner and FromCenter, gets 4292018176. Those two
	/// styles are still recognized first by fill type when read back.
	/// </summary>
	private void ApplyShadingAngle(ComponentPro.Word.GradientShadingStyle style)
	{
		if (style != ComponentPro.Word.GradientShadingStyle.Horizontal)
		{
			uint value = 0u;
			switch (style)
			{
			case ComponentPro.Word.GradientShadingStyle.DiagonalUp:
				value = 4286119936u;
				break;
			case ComponentPro.Word.GradientShadingStyle.Vertical:
				value = 4289069056u;
				break;
			default:
				value = 4292018176u;
				break;
			}
			this.SetProperty(this.Options.c_SMG, value, 395, false);
		}
	}
	/// <summary>
	/// The value 0 means "write nothing", which is what ShadingDown gets, and the getter maps
	/// absence back to ShadingDown. FromCorner always writes 100.
	/// </summary>
	private void ApplyShadingFocus(ComponentPro.Word.GradientShadingStyle style, ComponentPro.Word.GradientShadingVariant variant)
	{
		uint value = 0u;
		if (style != ComponentPro.Word.GradientShadingStyle.FromCorner)
		{
			switch (variant)
			{
			case ComponentPro.Word.GradientShadingVariant.ShadingMiddle:
				value = 50u;
				break;
			case ComponentPro.Word.GradientShadingVariant.ShadingUp:
				value = 100u;
				break;
			case ComponentPro.Word.GradientShadingVariant.ShadingOut:
				value = 4294967246u;
				break;
			}
		}
		else
		{
			value = 100u;
		}
		if (value != 0u)
		{
			this.SetProperty(this.Options.c_SMG, value, 396, false);
		}
	}
	private void ApplyShadingFillType(ComponentPro.Word.GradientShadingStyle style)
	{
		uint value = 0u;
		switch (style)
		{
		case ComponentPro.Word.GradientShadingStyle.FromCorner:
			value = 5u;
			break;
		case ComponentPro.Word.GradientShadingStyle.FromCenter:
			value = 6u;
			break;
		default:
			value = 7u;
			break;
		}
		this.SetProperty(this.Options.c_SMG, value, 384, false);
	}
	/// <summary>
	/// For FromCorner, ShadingDown sets 397/399, ShadingOut sets 398/400, ShadingMiddle sets all
	/// four, and ShadingUp sets none, so GetCornerShadingVariant can tell them apart from 397 and
	/// 400. Other styles write 32768, half of FixedOne, to all four.
	/// </summary>
	private void ApplyShadingFillRect(ComponentPro.Word.GradientShadingStyle style, ComponentPro.Word.GradientShadingVariant variant)
	{
		uint left = 0u;
		uint right = 0u;
		uint top = 0u;
		uint bottom = 0u;
		if (style == ComponentPro.Word.GradientShadingStyle.FromCorner)
		{
			if (variant == ComponentPro.Word.GradientShadingVariant.ShadingDown)
			{
				left = (right = 65536u);
			}
			if (variant == ComponentPro.Word.GradientShadingVariant.ShadingOut)
			{
				top = (bottom = 65536u);
			}
			if (variant == ComponentPro.Word.GradientShadingVariant.ShadingMiddle)
			{
				right = (left = (top = (bottom = 65536u)));
			}
		}
		else
		{
			bottom = (top = (right = (left = 32768u)));
		}
		if (left != 0u)
		{
			this.SetProperty(this.Options.c_SMG, left, 397, false);
		}
		if (right != 0u)
		{
			this.SetProperty(this.Options.c_SMG, right, 399, false);
		}
		if (top != 0u)
		{
			this.SetProperty(this.Options.c_SMG, top, 398, false);
		}
		if (bottom != 0u)
		{
			this.SetProperty(this.Options.c_SMG, bottom, 400, false);
		}
	}
}
