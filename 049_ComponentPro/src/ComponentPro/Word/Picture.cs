using System;
using System.Windows;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents a picture object.
	/// </summary>
	public partial class Picture : ParagraphItem
	{
		#region Members

		#region Private Members
		/// <summary>
		/// Holds the picture image size.
		/// </summary>
		private SizeF imageSize;

		/// <summary>
		/// Holds image wrapper object.
		/// </summary>
		SimpleImage imageWrapper;

		/// <summary>
		/// Holds a byte array which represent the picture image.
		/// </summary>
		byte[] imageBytes;

		/// <summary>
		/// Holds the image hash id.
		/// </summary>
		byte[] imageWMFDrawingHookId;

		/// <summary>
		/// Holds picture scale status.
		/// True for metafile images.
		/// False otherwise.
		/// </summary>
		private bool isMetafile;

		/// <summary>
		/// Specifies picture horizontal origin.
		/// </summary>
		HorizontalOrigin horzOrigin;

		/// <summary>
		/// Specifies picture vertical origin.
		/// </summary>
		VerticalOrigin vertOrigin;

		/// <summary>
		/// Specifes picture horizontal position.
		/// </summary>
		float horzPos;

		/// <summary>
		/// Specifes picture vertical position.
		/// </summary>
		float vertPos;

		/// <summary>
		/// Specifes picture text wrapping style.
		/// </summary>
		TextWrappingStyle textWrappingStyle;

		/// <summary>
		/// Gets or sets the wrapping type, which specifies the type of wrapping used around an object.
		/// </summary>
		TextWrappingType textWrappingType;

		/// <summary>
		/// Gets or sets the horizontal alignment of an object.
		/// </summary>
		WordHorizontalAlignment wordHorzAlign;

		/// <summary>
		/// Gets or sets the vertical alignment of an object.
		/// </summary>
		WordVerticalAlignment wordVertAlign;

		/// <summary>
		/// Gets or sets whether the object appears behind text.
		/// </summary>
		bool isBelowText;

		/// <summary>
		/// Specifies vertical scale coefficient.
		/// </summary>
		private float vertScale = 100;

		/// <summary>
		/// Specifies horizontal scale coefficient.
		/// </summary>
		private float horzScale = 100;

		/// <summary>
		/// Holds the maximum source file size.
		/// </summary>
		private int srcMaxFileSize = int.MaxValue;

		/// <summary>
		/// ShapeID use for shape wrapping.
		/// </summary>
		private int shapeID;

		/// <summary>
		/// Specifies if is placed in header.
		/// </summary>
		bool isHeader;

		/// <summary>
		/// Specifies the shape's settings.
		/// </summary>
		InlineShapeObject shapeFormat;

		/// <summary>
		/// Holds a flag indicated whether the image has been modified.
		/// </summary>
		bool isModified;

		/// <summary>
		/// List of chart file names
		/// </summary>
		private List<Stream> chartContentStreams;
		private List<Stream> chartContentRelations;

		/// <summary>
		/// Alternative Text
		/// </summary>
		private string altText;

		/// <summary>
		/// Title
		/// </summary>
		private string title;

		/// <summary>
		/// Picture group body
		/// </summary>
		private Body pictureGroup;

		/// <summary>
		/// Holds the border collection.
		/// </summary>
		private BorderCollection borders;

		private bool convertToFloating;

		/// <summary>
		/// Specifies whether the picture is an OLE packager picture.
		/// </summary>
		private bool olePackagerFormPict;
		private bool allowImageOverwriteMode;
		/// <summary>
		/// The character format of the picture's run, and whether the picture is a copy not yet placed.
		/// </summary>
		private CharacterFormat charFormat;
		private bool isInternalClone;

		#endregion

		#endregion

		#region Public Members

		/// <summary>
		/// Specifies the type of current node object.
		/// </summary>
		public override NodeType NodeType
		{
			get { return NodeType.Picture; }
		}

		/// <summary>
		/// Gets or sets the height of the picture image.
		/// </summary>
		public float Height
		{
			get
			{
				// Reading goes through ImageSize, so an unknown (Single.MinValue) size is first
				// replaced by the decoded image's size.
				return ImageSize.Height;
			}
			set
			{
				// Resolve both dimensions from the image before assigning one. Otherwise the other
				// dimension would keep the Single.MinValue marker, and the next read of ImageSize
				// would recompute the whole size and discard the value set here.
				EnsureImageOnlySize();

				imageSize.Height = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the picture image.
		/// </summary>
		public float Width
		{
			get
			{
				return ImageSize.Width;
			}
			set
			{
				// Resolve the size first so the other dimension isn't still the unknown marker,
				// which would make the next read replace this width.
				EnsureImageOnlySize();
				imageSize.Width = value;
			}
		}

		/// <summary>
		/// Gets or sets the height scale factor.
		/// </summary>
		public float HeightScale
		{
			get { return vertScale; }
			set
			{
				// Zero and negative factors are rejected. The default is 100, set in the field
				// initializer.
				if (value <= 0)
					throw new ArgumentOutOfRangeException("Scale factor must be greater than 0");

				vertScale = value;
			}
		}

		/// <summary>
		/// Gets or sets the width scale factor.
		/// </summary>
		public float WidthScale
		{
			get { return horzScale; }

			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("Scale factor must be greater than 0");

				horzScale = value;
			}
		}

		/// <summary>
		/// Gets the image of this picture.
		/// </summary>
		internal SimpleImage SimpleImage
		{
			get
			{
				// The wrapper is decoded lazily from the bytes. It stays null if decoding fails,
				// because CreateSimpleImage swallows the error, so every access retries the
				// decode.
				if (imageWrapper == null)
					imageWrapper = CreateSimpleImage();

				return imageWrapper;
			}
		}

		/// <summary>
		/// Gets or sets the byte array which represent the picture image.
		/// </summary>
		/// <remarks>
		/// You should add the picture to the document body before setting its ImageBytes property. If you want to set image for a floating picture, you should add it to a 
		/// body using Body.FloatingItems property.
		/// </remarks>
		public byte[] ImageBytes
		{
			get
			{
				// Pending changes are converted into imageBytes and isModified is cleared before
				// the bytes are handed out.
				if (isModified)
					FlushImage();

				return imageBytes;
			}
		}

		internal byte[] ImageWMFDrawingHookId
		{
			get
			{
				// if the image hash hasn't been created yet
				if ((imageWMFDrawingHookId == null) && (ImageBytes != null))
				{
					// The hash is computed once from ImageBytes and then cached. It is rebuilt
					// only after something resets the field to null.
					SHA256Managed sha256 = new SHA256Managed();
					imageWMFDrawingHookId = sha256.ComputeHash(ImageBytes);
				}
				return imageWMFDrawingHookId;
			}
			set { imageWMFDrawingHookId = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal origin of the picture.
		/// </summary>
		public HorizontalOrigin HorizontalOrigin
		{
			get { return horzOrigin; }
			set { horzOrigin = value; }
		}

		/// <summary>
		/// Gets or sets the vertical origin of the picture.
		/// </summary>
		public VerticalOrigin VerticalOrigin
		{
			get { return vertOrigin; }
			set { vertOrigin = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal position of the picture.
		/// </summary>
		public float HorizontalPosition
		{
			get { return horzPos; }
			set { horzPos = value; }
		}

		/// <summary>
		/// Gets or sets the vertical position of the picture.
		/// </summary>
		public float VerticalPosition
		{
			get { return vertPos; }
			set { vertPos = value; }
		}

		/// <summary>
		/// Gets or sets the text wrapping style.
		/// </summary>
		public TextWrappingStyle TextWrappingStyle
		{
			get { return textWrappingStyle; }
			set { textWrappingStyle = value; }
		}

		/// <summary>
		/// Gets or sets the wrapping type, which specifies the type of wrapping used around an object.
		/// </summary>
		public TextWrappingType TextWrappingType
		{
			get { return textWrappingType; }
			set { textWrappingType = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of an object.
		/// </summary>
		public WordHorizontalAlignment HorizontalAlignment
		{
			get { return wordHorzAlign; }
			set { wordHorzAlign = value; }
		}

		/// <summary>
		/// Gets or sets the vertical alignment of an object.
		/// </summary>
		public WordVerticalAlignment VerticalAlignment
		{
			get { return wordVertAlign; }
			set { wordVertAlign = value; }
		}

		/// <summary>
		/// Gets or sets whether the object appears behind text.
		/// </summary>
		public bool IsBelowText
		{
			get { return isBelowText; }
			set { isBelowText = value; }
		}

		/// <summary>
		/// Gets or sets the character format for the content of the object.
		/// </summary>
		internal CharacterFormat CharFormat
		{
			get { return this.charFormat; }
			set { this.charFormat = value; }
		}

		/// <summary>
		/// Gets or sets the shape object identifier.
		/// </summary>
		internal int ShapeID
		{
			get { return this.shapeID; }
			set { this.shapeID = value; }
		}

		/// <summary>
		/// Gets or sets whether the shape is floated like header.
		/// </summary>
		internal bool IsHeader
		{
			get { return this.isHeader; }
			set { this.isHeader = value; }
		}

		/// <summary>
		/// Gets or sets the shape's settings.
		/// </summary>
		internal InlineShapeObject ShapeFormat
		{
			get { return shapeFormat; }
			set { shapeFormat = value; }
		}

		/// <summary>
		/// Gets the size of the image of this picture.
		/// </summary>
		internal SizeF ImageSize
		{
			get
			{
				EnsureImageOnlySize();
				return imageSize;
			}
			set
			{
				imageSize = value;
			}
		}

		/// <summary>
		/// Gets whether picture has image changes.
		/// </summary>
		internal bool HasImageChanges
		{
			get { return isModified; }
			set { isModified = value; }
		}

		#region Shape Group Members 
		/// <summary>
		/// Gets the images byte.
		/// </summary>
		internal byte[] Image_GetBytes
		{
			get { return imageBytes; }
		}

		/// <summary>
		/// Gets or sets whether image is metafile.
		/// </summary>
		internal bool Image_isMetafile
		{
			get { return isMetafile; }
			set { isMetafile = true; }
		}
		#endregion

		/// <summary>
		/// Gets chart content streams
		/// </summary>
		internal List<Stream> ChartContentStreams
		{
			get
			{
				if (chartContentStreams == null)
					chartContentStreams = new List<Stream>();
				return chartContentStreams;
			}
		}

		/// <summary>
		/// Gets chart content relations
		/// </summary>
		internal List<Stream> ChartContentRelations
		{
			get
			{
				if (chartContentRelations == null)
					chartContentRelations = new List<Stream>();
				return chartContentRelations;
			}
		}

		/// <summary>
		/// Gets or sets the alternative text for the picture.
		/// </summary>
		public string AlternativeText
		{
			get { return altText; }
			set { altText = value; }
		}

		/// <summary>
		/// Gets or sets the title for the picture.
		/// </summary>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// Gets or sets the picture group containing this picture object
		/// </summary>
		internal Body PictureGroup
		{
			get { return pictureGroup; }
			set { pictureGroup = value; }
		}

		/// <summary>
		/// Gets or sets whether the picture should be converted to floating.
		/// </summary>
		internal bool ConvertToFloating
		{
			get { return convertToFloating; }
			set { convertToFloating = value; }
		}

		internal int Wp8SrcMaxFileSize
		{
			get { return srcMaxFileSize; }
			set { srcMaxFileSize = value; }
		}

		/// <summary>
		/// Gets the borders collection for pictures.
		/// </summary>
		internal BorderCollection Outline
		{
			get
			{
				if (borders == null)
					borders = new BorderCollection();
				return borders;
			}
		}

		#region Ole Object Members
		/// <summary>
		/// Gets or sets whether picture is olepackager.
		/// </summary>
		internal bool OlePackagerFormPict
		{
			get { return olePackagerFormPict; }
			set { olePackagerFormPict = value; }
		}

		/// <summary>
		/// Image Overwrite mode for Fast Save.
		/// </summary>
		internal bool AllowImageOverwriteMode
		{
			get { return allowImageOverwriteMode; }
			set { allowImageOverwriteMode = value; }
		}
		#endregion

		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="Picture"/> class.
		/// </summary>
		/// <param name="doc">Containing document object.</param>
		public Picture(WordDocument doc)
			: base(doc)
		{
			charFormat = new CharacterFormat(doc);
			// Set parent to store an format properties.
			charFormat.SetOwner(this);

			//Init the shapeFormat;
			shapeFormat = new InlineShapeObject(doc);
			// Single.MinValue in either dimension means the size is unknown. EnsureImageOnlySize
			// replaces it with the image's size on the first read.
			imageSize.Height = Single.MinValue;
			imageSize.Width = Single.MinValue;
		}
		#endregion

		#region Methods

		#region Public Methods

		#region LoadImage
		/// <summary>
		/// Loads image from the byte array.
		/// </summary>
		/// <param name="imageBytes">A byte array containing image.</param>
		/// <remarks>
		/// Since all stream methods are called with a Stream object, you can internally 
		/// use the same methods to read XImage from a Stream and a file.
		/// </remarks>
		public void LoadImage(byte[] imageBytes)
		{
			// Clears the metafile flag, the size and the modified flag so the new image inherits
			// none of them from the previous one.
			Reset();
			// Set the image info along with the raw data.
			SHA256Managed sha256 = new SHA256Managed();
			// ComputeHash throws ArgumentNullException when imageBytes is null, so a null array is
			// rejected here before any state is replaced.
			byte[] simpleImageHashId = sha256.ComputeHash(imageBytes);
			// This drops the decoded wrapper and marks the size unknown. The next two lines decode
			// the new bytes and then fill in the real metafile flag and size.
			SetSimpleImageAndImageBytes(imageBytes, simpleImageHashId, false, false);
			isMetafile = this.SimpleImage.IsMetafile;
			// The size is converted from the image's pixel size with PrintUnits.Point.
			this.imageSize = MakeImageSizeTwips(this.SimpleImage);
		}

		/// <summary>
		/// Loads image file from the given stream.
		/// </summary>
		/// <param name="imageStream">A stream containing image.</param>
		/// <remarks>
		/// Since all stream methods are called with a Stream object, you can internally use the same 
		/// methods to read Cell image from a Stream and a file.Constructor
		/// </remarks>
		public void LoadImage(Stream imageStream)
		{
			if (imageStream == null)
				throw new ArgumentNullException("imageStream");

			// The stream overload keeps this decoded image as the wrapper. The size stays unknown
			// until it is first read.
			SimpleImage image = new SimpleImage(imageStream);
			SetSimpleImageAndHashId(image);
		}

		#endregion

		#region AddCaption
		/// <summary>
		/// Add a caption with specified caption label and caption position to the picture.
		/// </summary>
		/// <param name="name">The caption label. It can be customized.</param>
		/// <param name="format">The format of caption number.</param>
		/// <param name="captionPosition">The position of the caption.</param>
		/// <returns>The added caption entity.</returns>
		public Paragraph AddCaption(string name, NumberingFormat format, ImageCaptionPosition captionPosition)
		{
			// A caption is only added when the owner paragraph sits directly in a Body. Otherwise
			// null is returned and nothing changes.
			Body body = OwnerParagraph.Owner as Body;
			Paragraph captionParagraph = null;
			if (body != null)
			{
				int currentIndex = body.Paragraphs.IndexOf(OwnerParagraph);
				captionParagraph = new Paragraph(Document);
				// The visible label keeps its spaces, but the sequence field name uses
				// underscores. For example, "My Figure" gives the text "My Figure " and the field
				// name "My_Figure".
				captionParagraph.AppendText(name + " ");
				name = name.Replace(" ", "_");
				SequenceField seqField = (SequenceField)captionParagraph.AppendField(name, FieldType.FieldSequence);
				seqField.CaptionName = name;
				seqField.NumberFormat = format;
				int pictureIndex = OwnerParagraph.Items.IndexOf(this);
				// if add caption above the picture, then keep the caption with the picture
				if (captionPosition == ImageCaptionPosition.Above)
				{
					// KeepFollow keeps the caption paragraph with the picture paragraph that
					// follows it.
					captionParagraph.ParagraphFormat.KeepFollow = true;
					// if add caption to the first picture in the paragraph, then add the caption paragraph directly above current paragraph
					int captionPos = pictureIndex == 0 ? currentIndex : currentIndex + 1;
					// Example: the owner paragraph is at index 3. If the picture is the
					// paragraph's first item, the caption goes in at 3 and pushes the picture
					// paragraph to 4. Otherwise the caption goes in at 4, and the picture is moved
					// into a new paragraph at 5, so the earlier items stay above the caption.
					body.Paragraphs.Insert(captionPos, captionParagraph);
					if (pictureIndex > 0)
					{
						OwnerParagraph.Items.RemoveAt(pictureIndex);
						Paragraph newParagraph = new Paragraph(Document);
						newParagraph.Items.Insert(0, this);
						body.Paragraphs.Insert(captionPos + 1, newParagraph);
					}
				}
				// add caption below the picture
				else
				{
					// The picture paragraph is kept with the caption inserted right after it.
					OwnerParagraph.ParagraphFormat.KeepFollow = true;
					body.Paragraphs.Insert(currentIndex + 1, captionParagraph);
				}
			}
			return captionParagraph;
		}
		#endregion

		#endregion

		#region Internal Methods

		/// <summary>
		/// Overrides CloneNodeCore
		/// </summary>
		internal override object c_NV1()
		{
			// The base clone copies fields shallowly. Reference-type state is replaced with copies
			// below.
			Picture returnPic = (Picture)base.c_NV1();

			// A picture without image bytes is not cloned and null is returned. Reading ImageBytes
			// here may flush the clone's pending changes.
			if (returnPic.ImageBytes == null)
				return null;

			returnPic.charFormat = new CharacterFormat(Document);
			returnPic.charFormat.Assign(charFormat);
			// Clone the shape format
			returnPic.shapeFormat = (InlineShapeObject)this.ShapeFormat.Clone();

			// The clone gets its own byte array, so changes to one picture's bytes never show in
			// the other.
			int length = imageBytes.Length;
			byte[] newImageBytes = new byte[length];
			for (int i = 0; i < length; i++)
				newImageBytes[i] = imageBytes[i];
			// This call resets the clone's size to unknown, which is why the known size is copied
			// back afterwards.
			returnPic.SetSimpleImageAndImageBytes(newImageBytes, returnPic.ImageWMFDrawingHookId, isModified, isMetafile);
			// Only copy the imageOnlySize if it is not (MinSingle, MinSingle)
			if (imageSize.Width != Single.MinValue && imageSize.Height != Single.MinValue)
				returnPic.imageSize = this.imageSize;

			if (pictureGroup != null)
				returnPic.PictureGroup = (Body)pictureGroup.Clone();

			// The flag marks the clone as not yet attached. InternalClone clears it once the clone
			// is placed in a document.
			returnPic.isInternalClone = true;
			return returnPic;
		}

		/// <summary>
		/// Overrides InternalClone.
		/// </summary>
		/// <param name="doc">doc that will own the cloned doc items.</param>
		/// <param name="ownerHolder">The owner holder of the cloned items.</param>
		internal override void c_WNW(WordDocument doc, OwnerHolder ownerHolder)
		{
			// A picture cloned into a header or footer, directly or through its owner, is flagged
			// as a header picture. The flag is then written as IsHeader.
			if ((ownerHolder.Owner != null && ownerHolder.Owner is HeaderFooter) || ownerHolder is HeaderFooter)
				isHeader = true;
			// The check runs before the shape format and the picture group are cloned into the
			// target document.
			Document.CheckInsertNode(doc, this);

			shapeFormat.c_WNW(doc, ownerHolder);

			//Clear the InternalClone flag in Picture.
			isInternalClone = false;

			// Recursively clones the body of picture
			if (pictureGroup != null)
				pictureGroup.c_WNW(doc, ownerHolder);
		}

		/// <summary>
		/// Override Write2()
		/// </summary>
		/// <param name="writer">WordWriter</param>
		internal override void c_EU1(INodeAttributeWriter writer)
		{
			#region Write attribute
			base.c_EU1(writer);
			// Width and height go through ImageSize, which may decode the image to resolve an
			// unknown size. IsMetafile is written from the wrapper's type, not from the isMetafile
			// field.
			writer.WriteAttribute("type", ParagraphItemType.Picture);
			//write width
			writer.WriteAttribute("width", ImageSize.Width);
			//write height
			writer.WriteAttribute("height", ImageSize.Height);
			//write xscale
			writer.WriteAttribute("WidthScale", this.horzScale);
			//write yScale
			writer.WriteAttribute("HeightScale", this.vertScale);
			//write whether is metafile
			writer.WriteAttribute("IsMetafile", this.SimpleImage is SimpleMetafile);
			//write origin attribute if is float picture
			if (textWrappingStyle != TextWrappingStyle.Inline)
			{
				// Only floating pictures write these attributes. Read treats each one as optional,
				// so inline pictures keep the field defaults.
				writer.WriteAttribute("HorizontalOrigin", this.horzOrigin);
				writer.WriteAttribute("VerticalOrigin", this.vertOrigin);
				writer.WriteAttribute("VerticalPosition", this.vertPos);
				writer.WriteAttribute("HorizontalPosition", this.horzPos);
				writer.WriteAttribute("WrappingStyle", this.textWrappingStyle);
				writer.WriteAttribute("WrappingType", this.textWrappingType);
				writer.WriteAttribute("IsBelowText", this.isBelowText);
				writer.WriteAttribute("HorizontalAlignment", this.wordHorzAlign);
				writer.WriteAttribute("VerticalAlignment", this.wordVertAlign);
				writer.WriteAttribute("ShapeID", shapeID);
				// IsHeader is written only when true. Read leaves it false when the attribute is
				// absent.
				if (isHeader)
					writer.WriteAttribute("IsHeader", isHeader);
			}
			#endregion
		}

		/// <summary>
		/// Override Read(Reader word)
		/// </summary>
		/// <param name="word">WordReader</param>
		internal override void c_XT1(INodeAttributeReader word)
		{
			// Width, height and both scales are read unconditionally because Write2 always writes
			// them. The remaining attributes are read only if present.
			base.c_XT1(word);
			//read picture size
			imageSize.Width = (float)word.ReadSingle("width");
			imageSize.Height = (float)word.ReadSingle("height");
			horzScale = (float)word.ReadSingle("WidthScale");
			vertScale = (float)word.ReadSingle("HeightScale");
			//picture is meta file
			if (word.HasAttribute("IsMetafile"))
				isMetafile = word.ReadBoolean("IsMetafile");

			//picture is floating
			if (word.HasAttribute("HorizontalOrigin"))
				horzOrigin = (HorizontalOrigin)word.ReadEnum("HorizontalOrigin", typeof(HorizontalOrigin));
			if (word.HasAttribute("VerticalOrigin"))
				vertOrigin = (VerticalOrigin)word.ReadEnum("VerticalOrigin", typeof(VerticalOrigin));
			if (word.HasAttribute("VerticalPosition"))
				vertPos = (float)word.ReadSingle("VerticalPosition");
			if (word.HasAttribute("HorizontalPosition"))
				horzPos = (float)word.ReadSingle("HorizontalPosition");
			if (word.HasAttribute("WrappingStyle"))
				textWrappingStyle = (TextWrappingStyle)word.ReadEnum("WrappingStyle", typeof(TextWrappingStyle));
			if (word.HasAttribute("WrappingType"))
				textWrappingType = (TextWrappingType)word.ReadEnum("WrappingType", typeof(TextWrappingType));
			if (word.HasAttribute("IsBelowText"))
				isBelowText = word.ReadBoolean("IsBelowText");
			if (word.HasAttribute("HorizontalAlignment"))
				wordHorzAlign = (WordHorizontalAlignment)word.ReadEnum("HorizontalAlignment", typeof(WordHorizontalAlignment));
			if (word.HasAttribute("VerticalAlignment"))
				wordVertAlign = (WordVerticalAlignment)word.ReadEnum("VerticalAlignment", typeof(WordVerticalAlignment));
			if (word.HasAttribute("ShapeID"))
				shapeID = word.ReadInt32("ShapeID");
			if (word.HasAttribute("IsHeader"))
				isHeader = word.ReadBoolean("IsHeader");
		}

		/// <summary>
		/// Override WriteElement()
		/// </summary>
		/// <param name="writer">WordWriter</param>
		internal override void c_GU1(INodeElementWriter writer)
		{
			base.c_GU1(writer);
			// The ImageBytes getter flushes pending changes, so the field written next holds the
			// current bytes.
			if (ImageBytes != null)
			{
				writer.WriteBase64("image", imageBytes);
			}
		}

		/// <summary>
		/// Reads the images ojects.
		/// </summary>
		/// <param name="word">Word reader value.</param>
		/// <returns>Returns true if it has super classes otherwise false.</returns>
		internal override bool c_JU1(INodeXmlReader word)
		{
			base.c_JU1(word);
			// Image data has no child nodes to read beyond the base, so false is always returned.
			return false;
		}

		/// <summary>
		/// Overrides CreateFormatObjectList abstract method of the base class.
		/// </summary>
		internal override void c_LU1()
		{
			this.c_K1A.SetStoreValue("character-format", charFormat);
			this.c_K1A.SetStoreValue("shape-format", shapeFormat);
		}

		/// <summary>
		/// Overrides Dispose().
		/// </summary>
		internal override void c_ZNB()
		{
			base.c_ZNB();
			// Disposing the wrapper releases the decoded image. The fields are then nulled so
			// later access sees no image.
			if (imageWrapper != null)
			{
				imageWrapper.Dispose();	// Release the image memory
				imageWrapper = null;
			}
			imageBytes = null;
			if (pictureGroup != null)
			{
				pictureGroup.Dispose();
				pictureGroup = null;
			}
		}

		/// <summary>
		/// Sets the SimpleImage and computes the hash id of its raw data.
		/// </summary>
		/// <param name="image">The image to set.</param>
		internal void SetSimpleImageAndHashId(SimpleImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			// Reset runs before the new image is stored so the old size and flags don't carry
			// over. The size stays unknown until it is first read.
			Reset();
			imageWrapper = image;
			isMetafile = image.IsMetafile;
			// The bytes and the hash both come from the image's raw data. ComputeHash throws if
			// RawBytes is null.
			imageBytes = image.RawBytes;
			SHA256Managed sha256 = new SHA256Managed();
			ImageWMFDrawingHookId = sha256.ComputeHash(imageBytes);
		}

		/// <summary>
		/// Sets the SimpleImage.
		/// </summary>
		/// <param name="imageBytes">The raw byte data.</param>
		/// <param name="hashId">Hash id of image byte stream.</param>
		internal void SetSimpleImageAndImageBytes(byte[] imageBytes, byte[] hashId, bool isModified, bool isMetafile)
		{
            // The old wrapper is dropped even when the null check below throws, so decoded data
            // never outlives a replacement attempt.
            imageWrapper = null;
            if (imageBytes == null)
				throw new ArgumentNullException("image");

			this.imageBytes = imageBytes;
			// Marks the size unknown so it is recomputed from the new bytes on the next read.
			this.imageSize = new SizeF(Single.MinValue, Single.MinValue);
			this.imageWrapper = null;
			this.imageWMFDrawingHookId = hashId;
			this.isModified = isModified;
			this.isMetafile = isMetafile;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Creates the simple image from the image byte array.
		/// </summary>
		/// <returns>SimpleImage object.</returns>
		private SimpleImage CreateSimpleImage()
		{
			SimpleImage image = null;

			if (this.ImageBytes != null)
			{
				MemoryStream imageStream = new MemoryStream(this.imageBytes);

				try
				{
					// Decode failures are swallowed and null is returned. EnsureImageOnlySize and
					// the SimpleImage property both tolerate null.
					image = SimpleImage.FromStream(imageStream);
				}
				catch (Exception)
				{
				}
			}

			return image;
		}

		/// <summary>
		/// Flushes the image to the SimpleImage to the imgeBytes.
		/// </summary>
		private void FlushImage()
		{
			// The bytes are replaced by the converter's output for ImageRawFormat.Default, and the
			// pending-change flag is cleared.
			this.imageBytes = WMF_Emf_WPG_ImageConverter.Save(ImageRawFormat.Default, this.imageBytes);
			this.isModified = false;
		}

		/// <summary>
		/// Call before reloading the image completely.
		/// </summary>
		private void Reset()
		{
			shapeFormat.ImagedataParsePicture = null;
			isMetafile = false;
			this.imageSize = new SizeF(System.Single.MinValue, System.Single.MinValue);
			this.isModified = false;
		}

		/// <summary>
		/// Verifies image content equality.
		/// </summary>
		/// <param name="comparePict">The picture to compare with.</param>
		/// <returns>Returns true if it's equal otherwise false.</returns>
		internal bool Equals(Picture comparePict)
		{
			// Both pictures must hold image bytes. Byte length, displayed size and hash must all
			// match. Reading Height and Width may resolve an unknown size first.
			if (this.ImageBytes.Length == comparePict.ImageBytes.Length
				&& (this.Height == comparePict.Height) && (this.Width == comparePict.Width) && EqualsHashBytes(this.ImageWMFDrawingHookId, comparePict.ImageWMFDrawingHookId))
			{
				// Verify the contents
				return true;
			}

			return false;
		}

		/// <summary>
		/// Makes image size in twips.
		/// </summary>
		/// <param name="image">The image to caculate the size in.</param>
		/// <returns>Image size in twips.</returns>
		internal static SizeF MakeImageSizeTwips(SimpleImage image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			UnitsConvertor unitsConvertor = UnitsConvertor.Instance;
			// The pixel size is converted with PrintUnits.Point.
			SizeF sz = unitsConvertor.ConvertFromPixels(image.ImageSize, PrintUnits.Point);
			return sz;
		}

		/// <summary>
		/// Ensures that the image only size is correct
		/// </summary>
		private void EnsureImageOnlySize()
		{
			// Only an unknown dimension triggers a recompute. If the image can't be decoded, the
			// marker remains and callers see Single.MinValue.
			if (imageSize.Width == Single.MinValue || imageSize.Height == Single.MinValue)
				if (SimpleImage != null)
					imageSize = MakeImageSizeTwips(SimpleImage);
		}

		/// <summary>
		/// Verifies hash bytes content equality.
		/// </summary>
		/// <param name="first">First hash bytes.</param>
		/// <param name="second">Second hash bytes.</param>
		/// <returns>Returns true if it's equal otherwise false.</returns>
		private bool EqualsHashBytes(byte[] first, byte[] second)
		{
			bool equals = true;

			// Only the first min(first.Length, second.Length) bytes are compared. Two SHA-256
			// hashes are both 32 bytes, so these are compared in full.
			for (int i = 0; i < first.Length && i < second.Length; i++)
			{
				if (first[i] != second[i])
				{
					equals = false;
					break;
				}
			}

			return equals;
		}
		#endregion
		#endregion

	}
}
