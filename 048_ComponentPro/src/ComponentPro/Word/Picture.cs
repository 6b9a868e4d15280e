namespace ComponentPro.Word
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Xml;

	/// <summary>
	/// Represents InlineShape
	/// </summary>
	public partial class Picture : ParagraphItem, ILayoutItemHolder, ILayoutElement
	{

		#region Private Members

		/// <summary>
		/// The size of the vbitmap
		/// </summary>
		private SizeF size = SizeF.Empty;

		/// <summary>
		/// The image
		/// </summary>
		
		private Image image = null;

		/// <summary>
		/// The bitmap bytes (049's imageBytes, which ImageBytes returns and LoadImage(byte[]) sets)
		/// </summary>
		private byte[] _imageBytes { get { return imageBytes; } set { imageBytes = value; } }

		/// <summary>
		/// hashCode of imageBytes
		/// </summary>
		private byte[] imageHashCode;

		/// <summary>
		/// Is the image a metafile
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private bool isMetafile;
#endif

		/// <summary>
		/// Horizontal Origin
		/// </summary>
		private HorizontalOrigin horizontalOrigin;

		/// <summary>
		/// Vertical Origin.
		/// </summary>
		private VerticalOrigin verticalOrigin;

		/// <summary>
		/// xposition
		/// </summary>
		private float xposition;

		/// <summary>
		/// yposition
		/// </summary>
		private float yposition;

		/// <summary>
		/// Text wrapping style.
		/// </summary>
		private TextWrappingStyle wrappingStyle;

		private TextWrappingType wrappingType;

		/// <summary>
		/// Horizontal Alignment.
		/// </summary>
		private WordHorizontalAlignment horizontalAlignment;

		/// <summary>
		/// vertical alignment 
		/// </summary>
		private WordVerticalAlignment verticalAlignment;

		/// <summary>
		/// IsBelowText
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private bool isBelowText;
#endif

		/// <summary>
		/// xscale
		/// </summary>
		private float widthScale = 100;

		/// <summary>
		/// yscale
		/// </summary>
		private float heigthScale = 100;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private int shapeID;
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private bool isHeader;
#endif

		private InlineShapeObject inlineObject;

		/// <summary>
		/// Is picture linked.
		/// </summary>
		private bool isLinked;

		/// <summary>
		/// Streams from docx to  be saved.
		/// </summary>
		private List<Stream> parts = null;

		/// <summary>
		/// List of sml which represents position of picture saved in parts.
		/// </summary>
		private List<XmlNode> xmlLayout = null;

		private string alternativeText;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private string title;
#endif

		private int zOrder = Int32.MaxValue;

		/// <summary>
		/// Text box representation of picture.
		/// </summary>
		private Body textBoxBody;

		/// <summary>
		/// Is picture representation of the text box.
		/// </summary>
		private bool isTextBox;

		/// <summary>
		/// Represents picture border collection.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private BorderCollection borders;
#endif

		/// <summary>
		/// Is Locked Anchor.
		/// </summary>
		private bool isLockedAnchor;

		/// <summary>
		/// Is allowed to overlap other floating objects.
		/// </summary>
		private bool isClipped;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the node type.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public override NodeType NodeType
		{
			get { return NodeType.Picture; }
		}
#endif

		/// <summary>
		/// Gets or sets the height of the picture in points.
		/// </summary>
		/// <value>The height.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public float Height
		{
			get { return DefinedSize.Height; }
			set
			{

				// Sizing first keeps the other dimension at the image default. Otherwise a later
				// InitSize would see its sentinel and overwrite the height set here.
				InitSize();				
				size.Height = value;
			}
		}
#endif

		/// <summary>
		/// Gets or sets the width of the picture in points.
		/// </summary>
		/// <value>The width.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public float Width
		{
			get { return DefinedSize.Width; }
			set
			{

				// Same ordering as Height: fill the default size first so the width set here
				// survives.
				InitSize();
				size.Width = value;
			}
		}
#endif

		/// <summary>
		/// Gets or sets the picture scaling factor vertically.
		/// <para>A floating-point percentage value that specifies the amount
		/// that the picture was scaled vertically. 100 represents no scale.</para>
		/// </summary>
		/// <value>The scaling factor vertically.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public float HeightScale
		{
			get { return heigthScale; }
			set
			{
				// Zero and negative percentages are rejected. For example, 50 draws the picture at
				// half height.
				if (value <= 0)
					throw new ArgumentOutOfRangeException("Scale factor must be greater than 0");
				this.heigthScale = value;

			}
		}
#endif

		/// <summary>
		/// Gets or sets the picture scaling factor horizontally.
		/// <para>A floating-point percentage value that specifies the amount
		/// that the picture was scaled horizontally. 100 represents no scale.</para>
		/// </summary>
		/// <value>The scaling factor horizontally.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public float WidthScale
		{
			get { return widthScale; }
			set
			{
				// Zero and negative percentages are rejected, as for HeightScale.
				if (value <= 0)
					throw new ArgumentOutOfRangeException("Scale factor must be greater than 0");
				this.widthScale = value;
			}
		}
#endif
		
		/// <summary>
		/// Returns the <see>System.Drawing.Image</see> holded inside this object.
		/// </summary>
		public Image Image
		{
			get
			{
				if (image == null)
					image = LoadNativeImage();
				return image;
			}
		}

		/// <summary>
		/// Gets the image bytes.
		/// </summary>
		/// <value>The image bytes.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public byte[] ImageBytes
		{
			get
			{
				// Linked bytes are resolved on first access. The flag is then cleared so the
				// loading happens only once.
				if (isLinked)
					LoadLinkedImage();
				return _imageBytes;
			}
		}
#endif

		/// <summary>
		/// Gets the hash code of image bytes.
		/// </summary>
		/// <value>The hash code of image bytes.</value>
		internal byte[] ImageHashCode
		{
			get
			{
				// The hash is computed lazily and stays null while there are no image bytes.
				if (imageHashCode == null && ImageBytes != null)
				{

					SHA256Managed sha = new SHA256Managed();
					imageHashCode = sha.ComputeHash(ImageBytes);
				}
				return imageHashCode;
			}
			set
			{
				imageHashCode = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal origin.
		/// </summary>
		/// <value>The horizontal origin.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public HorizontalOrigin HorizontalOrigin
		{
			get { return horizontalOrigin; }
			set { horizontalOrigin = value; }
		}
#endif

		/// <summary>
		/// Gets or sets the vertical origin.
		/// </summary>
		/// <value>The vertical origin</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public VerticalOrigin VerticalOrigin
		{
			get { return verticalOrigin; }
			set { verticalOrigin = value; }
		}
#endif

		/// <summary>
		/// Gets or sets the horizontal position.
		/// </summary>
		/// <value>The horizontal position.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public float HorizontalPosition
		{
			get { return xposition; }
			set { xposition = value; }
		}
#endif

		/// <summary>
		/// Gets or sets the vertical position.
		/// </summary>
		/// <value>The vertical position.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public float VerticalPosition
		{
			get { return yposition; }
			set { yposition = value; }
		}
#endif


		/// <summary>
		/// Gets or sets the <see cref="ComponentPro.Word.TextWrappingStyle">TextWrappingStyle</see>.
		/// </summary>
		/// <remarks>
		/// The default <b>TextWrappingStyle</b> is <b>Inline</b>.
		/// </remarks>
		/// <value>The wrapping style.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public TextWrappingStyle TextWrappingStyle
		{
			get { return wrappingStyle; }
			set { wrappingStyle = value; }
		}
#endif


		/// <summary>
		/// Gets or sets the wrapping type.
		/// </summary>
		/// <value>The wrapping type.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public TextWrappingType TextWrappingType
		{
			get { return wrappingType; }
			set { wrappingType = value; }
		}
#endif

		/// <summary>
		/// Gets or sets the horizontal alignment.
		/// </summary>
		/// <value>The horizontal alignment.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public WordHorizontalAlignment HorizontalAlignment
		{
			get { return horizontalAlignment; }
			set { horizontalAlignment = value; }
		}
#endif

		/// <summary>
		/// Gets or sets the vertical alignment.
		/// </summary>
		/// <value>The vertical alignment.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public WordVerticalAlignment VerticalAlignment
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; }
		}
#endif

		/// <summary>
		/// Gets or sets a value indicating whether [is below text].
		/// </summary>
		/// <value><c>true</c> if [is below text]; otherwise, <c>false</c>.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public bool IsBelowText
		{
			get { return isBelowText; }
			set { isBelowText = value; }
		}
#endif

		internal CharacterFormat FormatWW
		{
			get { return charFormat; }
			set { charFormat = value; }
		}

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal int ShapeID
		{
			get { return shapeID; }
			set { shapeID = value; }
		}
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal bool IsHeader
		{
			get { return isHeader; }
			set { isHeader = value; }
		}
#endif

		internal InlineShapeObject InlineObject
		{
			get { return ShapeFormat; }
			set { ShapeFormat = value; }
		}

		internal SizeF DefinedSize
		{
			get
			{
				InitSize();
				return size;
			}
			set
			{
				size = value;
			}
		}


		internal bool IsLinked
		{
			get { return isLinked; }
			set { isLinked = value; }
		}

		internal byte[] ImageRawBytes
		{
			get { return _imageBytes; }
		}


		/// <summary>
		/// Gets or sets a value indicating whether this instance is layout item.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is layout item; otherwise, <c>false</c>.
		/// </value>
		internal bool IsLayoutItem
		{
			get { return isMetafile; }
			set { isMetafile = true; }
		}

		internal List<Stream> Parts
		{
			get
			{
				if (parts == null)
					parts = new List<Stream>();
				return parts;
			}
		}

		internal List<XmlNode> XmlLayout
		{
			get
			{
				if (xmlLayout == null)
					xmlLayout = new List<XmlNode>();
				return xmlLayout;
			}
		}

		/// <summary>
		/// Gets or sets the alternative text.
		/// </summary>
		/// <value>The alternative text.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public string AlternativeText
		{
			get { return this.alternativeText; }
			set { this.alternativeText = value; }
		}
#endif

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public string Title
		{
			get { return title; }
			set { title = value; }
		}
#endif

		internal Body TextBoxBody
		{
			get { return textBoxBody; }
			set { textBoxBody = value; }
		}

		internal bool IsTextBox
		{
			get { return isTextBox; }
			set { isTextBox = value; }
		}

		internal int ZOrder
		{
			get { return zOrder; }
			set { zOrder = value; }
		}

		internal BorderCollection Borders
		{
			get
			{
				if (borders == null)
					borders = new BorderCollection();
				return borders;
			}
		}

		internal bool IsLockedAnchor
		{
			get { return isLockedAnchor; }
			set { isLockedAnchor = value; }
		}

		internal bool IsClipped
		{
			get { return isClipped; }
			set { isClipped = value; }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the Picture class.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Picture(WordDocument doc):base(doc)
		{
			format = new CharacterFormat(doc);
			format.SetOwner(this);
			inlineObject = new InlineShapeObject(doc);
			// float.MinValue marks the size as not yet defined, so the first read takes the
			// default size from the image.
			size.Height = float.MinValue;
			size.Width = float.MinValue;
		}
#endif

		#endregion

		#region Methods
		/// <summary>
		/// Loads the image directly from <see cref="T:System.Drawing.Image">System.Drawing.Image</see> image.
		/// </summary>
		/// <param name="image">An Image within the file.</param>
		public void LoadImage(Image image)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			
			// This object keeps the caller's image and disposes it in Dispose, unless LoadTiffBmp
			// drops it in favour of the PNG bytes.
			this.image = image;
			// Size, link and metafile state are reset before the new content is stored.
			Init();


			// Metafile ?
			if (image is Metafile)
			{
				isMetafile = true;
				_imageBytes = GetMetafileRasterBytes(image as Metafile);
			}
			else if (image.RawFormat.Equals(ImageFormat.Tiff) || image.RawFormat.Equals(ImageFormat.Bmp))
			{
				// The stored bytes become PNG and the image is cleared, so Image decodes from
				// those bytes on the next access.
				LoadTiffBmp(image);
			}
			else
			{
				_imageBytes = GetImageBytes(image);
			}
			// The hash is taken from the bytes actually stored, after any TIFF/BMP conversion to
			// PNG.
			SHA256Managed sha = new SHA256Managed();
			ImageHashCode = sha.ComputeHash(_imageBytes);
		}

		/// <summary>
		/// Loads an image from buffer.
		/// </summary>
		/// <param name="imageBytes">The image bytes.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public void LoadImage(byte[] imageBytes)
		{
			Init();
			SHA256Managed sha = new SHA256Managed();
			byte[] hashCode = sha.ComputeHash(imageBytes);
            LoadInternal(imageBytes, hashCode, false, false);
            // LoadInternal cleared the image, so this access decodes it from the new bytes. If
            // decoding fails, the picture keeps the bytes with isMetafile false.
            if (Image != null)
            {
                if (Image.RawFormat.Equals(ImageFormat.Tiff) || Image.RawFormat.Equals(ImageFormat.Bmp))
                {
                    LoadTiffBmp(Image);
                    ImageHashCode = sha.ComputeHash(_imageBytes);
                    return;
                }
            }
            isMetafile = (Image is Metafile);
		}
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Paragraph AddCaption(string name, NumberingFormat format, ImageCaptionPosition captionPosition)
		{
			// When the owner paragraph is not directly in a Body, nothing is inserted and null is
			// returned.
			Body body = this.OwnerParagraph.Owner as Body;
			Paragraph newParagraph = null;
			if (body != null)
			{
				int index = body.Paragraphs.IndexOf(this.OwnerParagraph);
				//Caption text
				newParagraph = new Paragraph(Document);
				// The visible label keeps its spaces; only the sequence name gets underscores.
				newParagraph.AppendText(name + " ");

				// The sequence name must be a single word. For example, "My Figure" is shown as
				// "My Figure " but numbered under "My_Figure".
				name = name.Replace(" ", "_");
				SequenceField sequenceField = (SequenceField)newParagraph.AppendField(name, FieldType.FieldSequence);
				sequenceField.CaptionName = name;
				sequenceField.NumberFormat = format;


				// Move the image and caption 
				int itemIndex = OwnerParagraph.Items.IndexOf(this);
				if (ImageCaptionPosition.AboveItem == captionPosition)
				{
					// KeepFollow keeps a caption placed above on the same page as the picture.
					newParagraph.ParagraphFormat.KeepFollow = true;

					// If the picture is the first item, the caption goes before the owner
					// paragraph. Otherwise it goes after it, and the picture moves into its own
					// paragraph after the caption. Items following the picture stay in the
					// original paragraph.
					int insertIndex = itemIndex == 0 ? index : index + 1;
					body.Paragraphs.Insert(insertIndex, newParagraph);

					if (itemIndex > 0)
					{
						// The picture is removed before being inserted elsewhere so it never
						// belongs to two paragraphs.
						OwnerParagraph.Items.RemoveAt(itemIndex);

						Paragraph newParagraph1 = new Paragraph(Document);
						newParagraph1.Items.Insert(0, this);
						body.Paragraphs.Insert(insertIndex + 1, newParagraph1);
					}
				}
				else
				{

					// With the caption below, the picture's paragraph is kept with the caption
					// that follows.
					OwnerParagraph.ParagraphFormat.KeepFollow = true;
					body.Paragraphs.Insert(index + 1, newParagraph);
				}
			}
			return newParagraph;
		}
#endif
		#endregion

		/// <summary>
		/// Clones this instance.Returns <see cref="T:System.Object">System.Object</see>
		/// </summary>
		/// <returns>cloned object</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override object Clone()
		{
			Picture pic = (Picture)base.Clone();
			// A picture without image bytes cannot be cloned, and null is returned.
			if (pic.ImageBytes == null)
				return null;
			pic.format = new CharacterFormat(Document);
			pic.format.ApplyFormat(format);
			pic.inlineObject = (InlineShapeObject)this.InlineObject.Clone();
			// The clone gets its own copy of the image bytes, not a shared buffer.
			int len = _imageBytes.Length;
			byte[] imgBytes = new byte[len];
			for (int i = 0; i < len; i++)
				imgBytes[i] = _imageBytes[i];

			pic.LoadInternal(imgBytes, pic.ImageHashCode, this.isLinked, this.isMetafile);

			// LoadInternal reset the clone's size to the sentinel, so a defined size is restored
			// only when both dimensions were set.
			if (size.Width != float.MinValue && size.Height != float.MinValue)
				pic.DefinedSize = size;
			if (textBoxBody != null)
				pic.textBoxBody = (Body)textBoxBody.Clone();
			pic.resolved = true;
			return pic;
		}
#endif


#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void Resolve(WordDocument doc, OwnerHolder owner)
		{

			// The picture is marked as a header picture when either the owner or its owner base is
			// a HeaderFooter.
			if (owner.OwnerBase != null && (owner.OwnerBase is HeaderFooter) || owner is HeaderFooter)
				isHeader = true;
			Document.ResolvePicture(doc, this);
			inlineObject.Resolve(doc, owner);
			resolved = false;
			if (textBoxBody != null)
				textBoxBody.Resolve(doc, owner);
		}
#endif


		#region Serialization Helpers


		/// <summary>
		/// Called before child objects are saved.
		/// </summary>
		/// <param name="info">The serialization info.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void BeforeWriteXml(ObjectWriteInfo info)
		{
			base.BeforeWriteXml(info);
			info.Add("type", ParagraphItemType.Picture);
			info.Add("width", DefinedSize.Width);
			info.Add("height", DefinedSize.Height);
			info.Add("WidthScale", widthScale);
			info.Add("HeightScale", heigthScale);
			// The flag comes from the decoded image type. OnLoadXml relies on isMetafile to choose
			// between Metafile and Bitmap.
			info.Add("IsMetafile", Image is Metafile);
			// Positioning and wrapping values are written only for floating pictures. Inline
			// pictures keep the field defaults on reading because every read below checks Contains
			// first.
			if (wrappingStyle != TextWrappingStyle.Inline)
			{
				info.Add("HorizontalOrigin", horizontalOrigin);
				info.Add("VerticalOrigin", verticalOrigin);
				info.Add("VerticalPosition", yposition);
				info.Add("HorizontalPosition", xposition);
				info.Add("WrappingStyle", wrappingStyle);
				info.Add("WrappingType", wrappingType);
				info.Add("IsBelowText", isBelowText);
				info.Add("HorizontalAlignment", horizontalAlignment);
				info.Add("VerticalAlignment", verticalAlignment);
				info.Add("ShapeID", shapeID);

				// IsHeader is written only when true, so its absence reads back as false.
				if (isHeader)
					info.Add("IsHeader", isHeader);
			}

		}
#endif

		/// <summary>
		/// Called after child objects have been read during serialization. 
		/// </summary>
		/// <param name="info">The serialization info.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void AfterReadXml(ObjectReadInfo info)
		{
			base.AfterReadXml(info);

			size.Width = info.GetSingle("width");
			size.Height = info.GetSingle("height");
			widthScale = info.GetSingle("WidthScale");
			heigthScale = info.GetSingle("HeightScale");
			if (info.Contains("IsMetafile"))
				isMetafile = info.GetBoolean("IsMetafile");

			if (info.Contains("HorizontalOrigin"))
				horizontalOrigin = (HorizontalOrigin)info.Get("HorizontalOrigin", typeof(HorizontalOrigin));

			if (info.Contains("VerticalOrigin"))
				verticalOrigin = (VerticalOrigin)info.Get("VerticalOrigin", typeof(VerticalOrigin));

			if (info.Contains("VerticalPosition"))
				yposition = info.GetSingle("VerticalPosition");

			if (info.Contains("HorizontalPosition"))
				xposition = info.GetSingle("HorizontalPosition");

			if (info.Contains("WrappingStyle"))
				wrappingStyle = (TextWrappingStyle)info.Get("WrappingStyle", typeof(TextWrappingStyle));

			if (info.Contains("WrappingType"))
				wrappingType = (TextWrappingType)info.Get("WrappingType", typeof(TextWrappingType));

			if (info.Contains("IsBelowText"))
				isBelowText = info.GetBoolean("IsBelowText");

			if (info.Contains("HorizontalAlignment"))
				horizontalAlignment = (WordHorizontalAlignment)info.Get("HorizontalAlignment", typeof(WordHorizontalAlignment));

			if (info.Contains("VerticalAlignment"))
				verticalAlignment = (WordVerticalAlignment)info.Get("VerticalAlignment", typeof(WordVerticalAlignment));

			if (info.Contains("ShapeID"))
				shapeID = info.GetInt32("ShapeID");

			if (info.Contains("IsHeader"))
				isHeader = info.GetBoolean("IsHeader");

		}
#endif
		/// <summary>
		/// Extend the Save method
		/// </summary>
		/// <param name="info">The serialization info.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void OnSaveXml(ObjectSaveInfo info)
		{
			base.OnSaveXml(info);
			//Save image
			if (ImageBytes != null)
				info.AddCompressed("image", _imageBytes);

		}
#endif

		/// <summary>
		/// Extend the load
		/// </summary>
		/// <param name="info">The SerObjectInfo</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override bool OnLoadXml(ObjectLoadInfo info)
		{
			base.OnLoadXml(info);
			string name = info.Name;
			if (name == "image")
			{
				_imageBytes = info.ReadCompressedBytes();
				// The stream is left open because a GDI+ image built from a stream needs that
				// stream for its whole lifetime.
				MemoryStream reader = new MemoryStream(_imageBytes);

				if (isMetafile)
					image = new Metafile(reader);
				else
					image = new Bitmap(reader);
				
				return true;
			}
			return false;
		}
#endif


		/// <summary>
		/// Prepare child item for serialization.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void PrepareChildItemsForSerialize()
		{
			this.objInfo.AddNotZero("character-format", format);
			this.objInfo.AddNotZero("shape-format", inlineObject);
		}
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override void Dispose()
		{
			base.Dispose();
			// Dispose releases the decoded image and the text box body and drops the bytes.
			if (image != null)
			{
				image.Dispose();
				image = null;
			}
			_imageBytes = null;
			if (textBoxBody != null)
			{
				textBoxBody.Dispose();
				textBoxBody = null;
			}
		}
#endif
#endif

		#endregion

		#region private methods

		/// <summary>
		/// Initializes a bitmap from a buffer.
		/// </summary>
		internal void LoadInternal(byte[] imageBytes, byte[] hashCode, bool isLinked, bool isMetafile)
		{
			image = null;
			if (imageBytes == null)
				throw new ArgumentNullException("image");

			_imageBytes = imageBytes;
			// A new image resets the size to the sentinel, so its default size applies until one
			// is set.
			size = new SizeF(Single.MinValue, Single.MinValue);
			image = null;

			imageHashCode = hashCode;
			this.isLinked = isLinked;
			this.isMetafile = isMetafile;
		}





		/// <summary>
		/// Gets the image bytes from metafile.
		/// </summary>
		/// <param name="metaFile">The meta file.</param>
		internal static byte[] GetMetafileRasterBytes(Metafile metaFile)
		{
			// Get the size of the originating image
			Rectangle r = metaFile.GetMetafileHeader().Bounds;
			Bitmap b = null;
			try
			{
				// The bitmap matches the metafile bounds and pixel format. Any failure here, such
				// as empty bounds, surfaces as an ArgumentException.
				b = new Bitmap(r.Width, r.Height, metaFile.PixelFormat);
			}
			catch
			{
				throw new ArgumentException("Ivalid metafile format ");
			}
			Graphics g = Graphics.FromImage(b);
			// The bitmap's device context is the reference device for the new EMF. It is released
			// right after the metafile is created, before any further GDI+ drawing.
			IntPtr bHdc = g.GetHdc();
			MemoryStream ms = new MemoryStream();
			Metafile workMetafile = new Metafile(ms, bHdc, EmfType.EmfOnly);
			g.ReleaseHdc(bHdc);
			Graphics workGraphics = Graphics.FromImage(workMetafile);
			workGraphics.DrawImageUnscaled(metaFile, r);
			workGraphics.Dispose();
			// The recording metafile is disposed before ToArray so the EMF data in the stream is
			// complete.
			workMetafile.Dispose();
			byte[] res = ms.ToArray();
			ms.Close();
			return res;
		}

		/// <summary>
		/// Gets the image bytes from an Image.
		/// </summary>
		/// <param name="img">Image.</param>
		/// <returns>Returns <see cref="T:System.Byte">System.Byte</see>[]</returns>
		internal static byte[] GetImageBytes(Image img)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				try
				{
					// TIFF and BMP are re-encoded as PNG. Other formats keep their raw format. If
					// saving fails, for example for an in-memory bitmap whose raw format has no
					// encoder, PNG is the fallback.
					if (img.RawFormat.Equals(ImageFormat.Tiff) || img.RawFormat.Equals(ImageFormat.Bmp))
						img.Save(ms, ImageFormat.Png); //save in PNG
					else
						img.Save(ms, img.RawFormat);
				}
				catch
				{
					img.Save(ms, ImageFormat.Png);
				}
				return ms.ToArray();
			}
		}


		private Image LoadNativeImage()
		{
			Image image = null;
			if (ImageBytes != null)
			{
				// The stream is kept open for the same reason as in OnLoadXml. Decode failures are
				// swallowed, so Image returns null and decoding is tried again on the next access.
				MemoryStream imgStream = new MemoryStream(_imageBytes);
				try
				{
					// Embedded color management is used and image data validation is skipped.
					image = Image.FromStream(imgStream, true, false);
				}
				catch (Exception)
				{

				}
			}

			return image;
		}

		private void LoadTiffBmp(Image img)
		{
			_imageBytes = null;
			_imageBytes = Picture.GetImageBytes(img);
			this.image = null;
		}


		/// <summary>
		/// Loads the linked image.
		/// </summary>
		private void LoadLinkedImage()
		{
			// The stored bytes are handed over and replaced with the loaded result.
			_imageBytes = WMF_Emf_WPG_ImageConverter.Save(ImageRawFormat.Default, _imageBytes);
			isLinked = false;

		}

		private void Init()
		{
			// Init also clears the inline shape parameters so none carry over from the previous
			// image.
			InlineObject.Parameters = null;
			isMetafile = false;
			size = new SizeF(Single.MinValue, Single.MinValue);
			isLinked = false;
		}


#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal bool Equals(Picture pic)
		{
			// The cheaper checks on length and size run before the hash comparison. Height and
			// Width may decode the image to fill in a default size.
			return (this.ImageBytes.Length == pic.ImageBytes.Length &&
				this.Height == pic.Height &&
				this.Width == pic.Width
				&&
				CompareImageHashcodes(ImageHashCode, pic.ImageHashCode));
		}
#endif


		void ILayoutItemHolder.LayoutItems(LayoutDocument layoutDoc, ILayoutContainer layoutContainer)
		{
			layoutDoc.LayoutItems(this, layoutContainer, true);
		}

		SizeF ILayoutElement.Measure(LayoutDocument layoutDoc)
		{
			return layoutDoc.MeasurePicture(this);
		}

		ILayoutInfo ILayoutElement.LayoutInfo
		{
			get
			{
				if (layoutInfo == null)
					CreateLayoutInfo();
				return layoutInfo;
			}
		}

		void ILayoutElement.Draw(RenderContext context, LayoutArea area) {}
		protected override void CreateLayoutInfo()
		{
			this.layoutInfo = new LayoutInfo(LayoutType.Layout);
			// A preceding field mark or OLE object gives the picture a leading space in layout.
			if ((this.PreviousSibling is FieldMark || this.PreviousSibling is OleObject))
			{
				layoutInfo.HasPrevSpace = true;
			}
			if (this.OwnerParagraph.IsInCell)
			{
				// Line numbering span is taken from the owning paragraph or its table cell.
				if (((ILayoutItemHolder)this.OwnerParagraph).LayoutInfo.lineNumberingSpan || 
					(this.OwnerParagraph.OwnerBase as TableCell).HasLineNumberingSpan)
				{
					layoutInfo.lineNumberingSpan = true; 
				}
			}

			// Any wrapping style other than Inline lays the picture out as a floating object.
			if (this.TextWrappingStyle != TextWrappingStyle.Inline)
			{
				layoutInfo.FloatingObject = true;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// The image must not be null. The result is in points.
		/// </summary>
		internal static SizeF GetDefaultImageSize(Image image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			SizeF imgSize = (SizeF)image.Size;
			// Resize Indexed formats or 32 bpp formats with 16 bpp
			if (image.PixelFormat == PixelFormat.Format8bppIndexed ||
				image.PixelFormat == PixelFormat.Format4bppIndexed ||
				image.PixelFormat == PixelFormat.Format1bppIndexed ||
				image is Metafile && image.PixelFormat == PixelFormat.Format32bppRgb)
			{
				UnitsConvertor UC = UnitsConvertor.Instance;
				imgSize = UC.ConvertFromPixels(
					(SizeF)image.Size, PrintUnits.Point, image.HorizontalResolution);
			}
			else
			{
				// Other formats convert at the resolution of a Graphics created on the image. The
				// using block releases it.
				using (Graphics g = Graphics.FromImage(image))
				{
					UnitsConvertor UC = new UnitsConvertor(g);
					imgSize = UC.ConvertFromPixels(
						image.Size, PrintUnits.Point);
				}
			}
			return imgSize;
		}

		private void InitSize()
		{
			// Single.MinValue in either dimension means the size was never set. Both dimensions
			// are then replaced by the image's default size. When no image can be decoded, the
			// sentinel stays and is returned as is.
			if (size.Width == Single.MinValue || size.Height == Single.MinValue)
			{
				if (Image != null)
					size = GetDefaultImageSize(Image);
			}
		}

		private bool CompareImageHashcodes(byte[] first, byte[] second)
		{
			bool equal = true;

			for (int i = 0; i < first.Length && i < second.Length; i++)
			{
				if (first[i] != second[i])
					{
					equal = false;
					break;
				}
			}
			return equal;
		}


		#endregion
	}
}
