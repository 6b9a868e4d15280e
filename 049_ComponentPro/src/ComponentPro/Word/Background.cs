/*
 * Holds a document or page background: a fill kind (plain color, picture or texture, or gradient)
 * plus the colors and image data that kind needs. The document constructors read the fill from a
 * shape record through Initialize, which picks the kind and loads only the data that kind uses. A
 * picture is kept both as raw bytes and as a decoded c_XYA, and the decoded form is rebuilt lazily
 * from the bytes when missing. The SerializableNode hooks write and read the same state as XML
 * attributes and an image element, and c_LU1 publishes the gradient into the node's store.
 */
using System;
using System.Drawing;
using System.IO;

namespace ComponentPro.Word
{
    ///<summary>
    /// Information about the background.
    ///</summary>
    public partial class Background : SerializableNode
    {
        #region Constructors

        /// <summary>
        /// Type-only constructor with no document or owner; c_HBC uses it and then copies the
        /// remaining state by hand.
        /// </summary>
        internal Background(BackgroundType type) : base(null, null)
        {
            this.backgroundType = type;
        }

        internal Background(WordDocument document) : base(document, null)
        {
            // The container is set before Initialize because picture and texture fills resolve
            // their image data through it.
            container = document.c_QWW;
            // Reads the document's first main shape and lets Initialize fall back to the
            // document-level default when that shape reports no background.
            Initialize(container.FirstMainShape, true);
        }

        internal Background(WordDocument document, ShapeContainerRecord properties) : base(document, null)
        {
            container = document.c_QWW;
            // Uses the given record as is; unlike the document constructor, a NoBackground result
            // stays NoBackground.
            Initialize(properties, false);
        }

        #endregion

        #region Events

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of background fill.
        /// </summary>
        /// <value>
        /// The type of background fill. The default value is NoBackground.
        /// </value>
        public BackgroundType Type {
            get { return backgroundType; }
            set { backgroundType = value; }
        }

        /// <summary>
        /// Gets or sets the background image.
        /// </summary>
        public byte[] Picture
        {
            get
            {
                // With no decoded picture yet, LoadPicture decodes pictureBytes if present and
                // caches the result; null is returned when there are no bytes either.
                if (picture == null)
                {
                    c_XYA loaded = LoadPicture();
                    return loaded == null ? null : loaded.c_KZ1;
                }
                return picture.c_KZ1;
            }
            set
            {
                // Assigning a picture also sets the stored fill kind to EscherFillType.D; Type
                // itself is left unchanged.
                blipType = EscherFillType.D;
                // A null value fails in the MemoryStream constructor with ArgumentNullException
                // before SetPicture is reached; SetPicture then keeps the image and takes its
                // c_KZ1 as the raw bytes, so both forms stay in step.
                c_XYA image = new c_XYA(new MemoryStream(value));
                SetPicture(image);
            }
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        internal c_XYA c_XYA
        {
            get
            {
                // Same lazy decode as Picture, but this getter hands back the c_XYA object itself.
                if (picture == null)
                {
                    picture = LoadPicture();
                }
                return picture;
            }
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        /// <value>
        /// A Color object that the returned background color.
        /// </value>
        public Color Color {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Gets the gradient formatting for the background.
        /// </summary>
        public BackgroundGradient Gradient {
            get { return gradient; }
            set { gradient = value; }
        }

        #endregion

        #region Public Methods

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns a cloned <see cref="Background"/>.
        /// </summary>
        /// <returns> A cloned <see cref="Background"/></returns>
        internal Background c_HBC()
        {
            // The clone gets no document or owner, its own copy of the raw picture bytes, a cloned
            // gradient and the same color; its decoded picture is rebuilt from the copied bytes on
            // first access.
            Background clone = new Background(Type);
            if (c_T0W != null)
            {
                clone.c_T0W = new byte[c_T0W.Length];
                c_T0W.CopyTo(clone.c_T0W, 0);
            }
            // Gradient.Clone is called unconditionally, so Gradient must be non-null here; the
            // field starts as a new BackgroundGradient.
            clone.Gradient = Gradient.Clone();

            clone.Color = Color;
            return clone;
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            // Each attribute is read only when present, so an absent one keeps the field's initial
            // value, such as White for both colors.
            if (reader.HasAttribute("Type"))
            {
                backgroundType = (BackgroundType)reader.ReadEnum("Type", typeof(BackgroundType));
            }
            if (reader.HasAttribute("IsMetafile"))
            {
                isMetafile = reader.ReadBoolean("IsMetafile");
            }
            if (reader.HasAttribute("FillColor"))
            {
                color = reader.ReadColor("FillColor");
            }
            if (reader.HasAttribute("FillBackgroundColor"))
            {
                fillBackgroundColor = reader.ReadColor("FillBackgroundColor");
            }
        }

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            // Type is always written; the others are written only when they differ from the values
            // c_XT1 leaves in place when they are missing, so an omitted FillColor reads back as
            // White.
            writer.WriteAttribute("Type", this.backgroundType);
            if (this.isMetafile)
            {
                writer.WriteAttribute("IsMetafile", this.isMetafile);
            }
            if (this.color != Color.White)
            {
                writer.WriteAttribute("FillColor", this.color);
            }
            if (this.fillBackgroundColor != Color.White)
            {
                writer.WriteAttribute("FillBackgroundColor", this.fillBackgroundColor);
            }
        }

        internal override void c_GU1(INodeElementWriter writer)
        {
            base.c_GU1(writer);
            // Raw bytes are preferred. Without them the decoded picture goes to the writer, which
            // must then be a XmlDocumentSerializer.
            if (pictureBytes != null)
            {
                writer.WriteBase64("image", pictureBytes);
            }
            else
            {
                (writer as XmlDocumentSerializer).c_CWW(picture);
            }
        }

        internal override bool c_JU1(INodeXmlReader reader)
        {
            bool flag = base.c_JU1(reader);
            if (reader.LocalName == "image")
            {
                // Only the raw bytes are stored here; LoadPicture decodes them on first access.
                // The base result is returned unchanged even when this element was consumed.
                pictureBytes = reader.ReadBase64();
            }
            return flag;
        }

        internal override void c_LU1()
        {
            base.c_LU1();
            // Runs when the c_K1A getter finds its store cleared, so the store's gradient entry is
            // refreshed from the field each time.
            this.c_K1A.SetStoreValue("gradient", gradient);
        }

        #endregion

        #region Private Methods

        private void Initialize(ShapeContainerRecord properties, bool useDocumentDefault)
        {
            // Nothing is read unless the record exists and c_PU1 reports true, leaving every field
            // at its initial value.
            if (properties != null && properties.c_PU1())
            {
                // blipType is taken from the record before the kind is decided, so it is set even
                // when the result is NoBackground.
                blipType = properties.c_QU1();
                backgroundType = properties.c_RU1();
                if (backgroundType == BackgroundType.NoBackground && useDocumentDefault)
                {
                    // Only the document constructor asks for this fallback, which can turn an
                    // empty first shape into a Color background.
                    backgroundType = GetDefaultType(c_U7Q.c_Q5W);
                }
                if (backgroundType != BackgroundType.NoBackground)
                {
                    switch (backgroundType)
                    {
                        case BackgroundType.Color:
                            color = properties.c_TU1(false);
                            // A white fill is treated as no background: a record giving Color with
                            // White ends as NoBackground, while color still holds White.
                            if (backgroundType == BackgroundType.Color && color == Color.White)
                            {
                                backgroundType = BackgroundType.NoBackground;
                            }
                            break;
                        case BackgroundType.Texture:
                        case BackgroundType.Picture:
                            // Texture and picture fills keep the decoded image, its raw bytes and
                            // the second color from c_TU1(true); isMetafile is taken from the
                            // decoded image.
                            picture = properties.c_UU1(container);
                            pictureBytes = properties.c_VU1(container);
                            fillBackgroundColor = properties.c_TU1(true);
                            isMetafile = picture.c_MDX;
                            break;
                        case BackgroundType.Gradient:
                            // A gradient fill replaces the initial empty gradient with one built
                            // from the record.
                            gradient = new BackgroundGradient(Document, properties);
                            break;
                    }
                }
            }
        }

        private c_XYA LoadPicture()
        {
            // Without raw bytes the cached picture, possibly null, is returned unchanged; with
            // bytes, any decoding failure surfaces as ArgumentException.
            if (pictureBytes != null)
            {
                MemoryStream memoryStream = new MemoryStream(pictureBytes);
                try
                {
                    picture = c_XYA.c_J01(memoryStream);
                }
                catch
                {
                    throw new ArgumentException("Argument is not image byte array");
                }
            }
            return picture;
        }

        private void SetPicture(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("image");
            }
            MemoryStream stream = new MemoryStream(data);
            // Keeps the given array itself as the raw bytes and decodes it; a decoding failure
            // here is not rewrapped, unlike in LoadPicture.
            pictureBytes = data;
            picture = c_XYA.c_J01(stream);
        }

        private void SetPicture(c_XYA image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            pictureBytes = image.c_KZ1;
            picture = image;
        }

        private BackgroundType GetDefaultType(DocumentPropertiesRecord source)
        {
            // Returns Color only when the array has more than 98 bytes and the byte at index 98
            // has its high bit set: 0xC0 gives Color, while 0x7F, or an array of exactly 98 bytes,
            // gives NoBackground.
            if (source.c_Y6W == null || source.c_Y6W.Length <= 98)
            {
                return BackgroundType.NoBackground;
            }
            byte flags = c_U7Q.c_Q5W.c_Y6W[98];
            if ((flags & 128) != 128)
            {
                return BackgroundType.NoBackground;
            }
            return BackgroundType.Color;
        }

        #endregion

        #region Fields

        private BackgroundType backgroundType;

        /// <summary>
        /// White matches both the value c_EU1 omits and the color Initialize treats as no fill.
        /// </summary>
        private Color color = System.Drawing.Color.White;

        private c_XYA picture;

        private EscherFillType blipType;

        private byte[] pictureBytes;

        private bool isMetafile;

        private BackgroundGradient gradient = new BackgroundGradient();

        private Color fillBackgroundColor = System.Drawing.Color.White;

        private c_D8A container;

        private Stream sourceStream;

        private System.Xml.XmlNode keptFill;

        private byte[] cachedData;

        internal byte[] c_T0W {
            get { return pictureBytes; }
            set { pictureBytes = value; }
        }

        internal EscherFillType c_VT1 {
            get { return blipType; }
            set { blipType = value; }
        }

        internal Color c_WT1 {
            get { return fillBackgroundColor; }
        }

        internal Stream c_W5X
        {
            get { return sourceStream; }
            set { sourceStream = value; }
        }

        internal System.Xml.XmlNode c_R1Y
        {
            get { return keptFill; }
            set { keptFill = value; }
        }

        internal byte[] c_X5X
        {
            get { return cachedData; }
            set { cachedData = value; }
        }
        #endregion 
    }
}
