using System;
using System.IO;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents a picture or a drawing object.
	/// </summary>
	public partial class InlineShapeObject : ShapeObject
	{
		#region Fields

		/// <summary>
		/// Stores picture descriptor.
		/// </summary>
		private PictureDescriptor pictureDescriptor;

		/// <summary>
		/// Stores shape container object.
		/// </summary>
		private ShapeContainerRecord shapeContainer;

		/// <summary>
		/// Used to check wether this shape is OLEObject or not.
		/// </summary>
		private Boolean isOle;

		/// <summary>
		/// Blip shape object when shape is DrawingObject.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		private BlipStoreEntryRecord shapeBlip = new BlipStoreEntryRecord();
#endif

		/// <summary>
		/// Store Id of ole container stream.
		/// </summary>
		private int oleContainerId = -1;

        /// <summary>
        /// Stores OLE Object data if IsOLE is true
        /// </summary>
        private Byte[] oleData = null;

        #endregion

        #region Internal Properties

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal PictureDescriptor c_R0W
        {
            get
            {
                return this.pictureDescriptor;
            }
            set
            {
                this.pictureDescriptor = value;
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal ShapeContainerRecord c_J0W
        {
            get { return shapeContainer; }
            set { shapeContainer = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal Boolean c_LEX
        {
            get { return isOle; }
            set { isOle = true; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal int c_NEX
        {
            get { return oleContainerId; }
            set { oleContainerId = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal Byte[] c_KEX
        {
            get { return oleData; }
            set { oleData = value; }
        }
#endif

        #endregion

        #region Constructors

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal InlineShapeObject(WordDocument doc)
            : base(doc)
        {
            shapeContainer = new ShapeContainerRecord();
            this.pictureDescriptor = new PictureDescriptor();
        }
#endif

        #endregion

        #region Methods

        /// <summary>
        /// The copy gets its own picture descriptor and shape container, so edits to the copy leave
        /// this shape's binary records untouched.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object c_NV1()
        {
            InlineShapeObject sc = (InlineShapeObject)base.c_NV1();
            sc.pictureDescriptor = c_R0W.c_HBC();
            if (c_J0W != null)
                sc.c_J0W = (ShapeContainerRecord)c_J0W.c_HBC();

            // The copy is flagged with c_P1W; c_WNW later clears that flag once the copy has been
            // registered with a document.
            sc.c_P1W = true;
            return sc;
        }
#endif

        #region Write

        /// <summary>
        /// Each binary part is written to a memory stream and saved as a named byte entry; c_JU1
        /// matches these same names on reload.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_GU1(INodeElementWriter writer)
        {
            base.c_GU1(writer);
            Byte[] data = null;
            if (pictureDescriptor != null)
            {
                MemoryStream memory = new MemoryStream();
                pictureDescriptor.c_FOB(memory);
                data = memory.ToArray();
                memory.Close();
                writer.WriteBase64("PictureDescriptor", data);
            }

            if (c_J0W != null)
            {
                MemoryStream memory = new MemoryStream();
                c_J0W.GetDataLength(memory);
                data = memory.ToArray();
                memory.Close();
                writer.WriteBase64("ShapeContainer", data);

                // The blip is taken from the current container, so the saved "ShapeBlip" and
                // "ShapeFbse" entries always describe the container just written.
                shapeBlip = c_J0W.c_M0W;
                if (shapeBlip != null)
                {
                    MemoryStream memory1 = new MemoryStream();
                    shapeBlip.c_FOB(memory1);
                    byte[] shpblipData = memory1.ToArray();
                    writer.WriteBase64("ShapeBlip", shpblipData);

                    MemoryStream memory2 = new MemoryStream();
                    shapeBlip.GetDataLength(memory2);
                    byte[] shpfbseData = memory2.ToArray();
                    writer.WriteBase64("ShapeFbse", shpfbseData);

                    memory1.Close();
                    memory2.Close();
                }
            }
        }
#endif

        #endregion

        #region Read

        /// <summary>
        /// Reading handles one named entry per call. "ShapeFbse" loads into the blip read from
        /// "ShapeBlip" and into an existing container, so it has to arrive after those entries.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override bool c_JU1(INodeXmlReader reader)
        {
            bool read = base.c_JU1(reader);
            if (reader.LocalName == "PictureDescriptor")
            {
                byte[] data = reader.ReadBase64();
                // An empty entry keeps the descriptor made by the constructor, not a blank one.
                if (data.Length != 0)
                {
                    MemoryStream ms = new MemoryStream(data, 0, data.Length);
                    BinaryReader r = new BinaryReader(ms);
                    pictureDescriptor.c_TYB(r);
                    ms.Close();
                }
            }

            if (reader.LocalName == "ShapeContainer")
            {
                byte[] data = reader.ReadBase64();
                // An empty container entry keeps the existing container and leaves the result as
                // the base class reported.
                if (data.Length != 0)
                {
                    MemoryStream memory = new MemoryStream(data, 0, data.Length);
                    c_J0W = new ShapeContainerRecord();
                    memory.Position = 0;
                    c_J0W.c_MG3(memory);
                    memory.Close();
                    read = true;
                }
            }
            if (reader.LocalName == "ShapeBlip")
            {
                byte[] data = reader.ReadBase64();
                MemoryStream memory = new MemoryStream(data, 0, data.Length);
                BlipStoreEntryRecord ds = new BlipStoreEntryRecord();
                ds.c_TYB(memory);
                shapeBlip = ds;
            }
            if (reader.LocalName == "ShapeFbse")
            {
                byte[] data = reader.ReadBase64();
                MemoryStream memory = new MemoryStream(data, 0, data.Length);
                shapeBlip.c_MG3(memory);
                // The container gets the same blip instance, not a copy.
                c_J0W.c_M0W = new BlipStoreEntryRecord();
                c_J0W.c_M0W = shapeBlip;
            }
            return read;
        }
#endif

        #endregion

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XT1(INodeAttributeReader reader)
        {
            if (reader.HasAttribute("IsOLE"))
                isOle = reader.ReadBoolean("IsOLE");
            if (reader.HasAttribute("OLEContainerId"))
                oleContainerId = reader.ReadInt32("OLEContainerId");
        }
#endif

        /// <summary>
        /// IsOLE and OLEContainerId are written only for OLE shapes; c_XT1 checks for each name, so
        /// plain pictures keep false and -1.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            writer.WriteAttribute("type", ParagraphItemType.InlineShapeObject);
            if (c_LEX)
            {
                writer.WriteAttribute("IsOLE", c_LEX);
                writer.WriteAttribute("OLEContainerId", c_NEX);
            }
        }
#endif

        #endregion

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_WNW(WordDocument doc, OwnerHolder holder)
        {
            Document.c_Q1W(doc, this);
            c_P1W = false;
        }
#endif
    }
}
