/*
 * Keeps an inline shape's binary records together with two OLE attributes, and round-trips them
 * through the node reader and writer as base64 elements. The records are a PictureDescriptor, a
 * ShapeContainerRecord and a blip store entry; the attributes are the IsOLE flag and the OLE
 * container id. c_GU1 writes the elements PictureDescriptor, ShapeContainer, ShapeBlip and
 * ShapeFbse in that order. c_JU1 is called per element and branches on LocalName. Two links tie
 * the blip to the container record: it is taken from the container record when writing and
 * attached back to it when ShapeFbse is read. ShapeFbse therefore only makes sense after ShapeBlip
 * and ShapeContainer have been read.
 */
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents an inline object that acts as a character within a text line.
    /// </summary>
    public partial class InlineShapeObject : ShapeObject
    {
        /// <summary>
        /// Both records are created up front because c_JU1 fills m_ShapeContainer in place through
        /// c_TYB without a null check. m_PictureDescriptor is only replaced when a non-empty
        /// ShapeContainer element arrives.
        /// </summary>
        internal InlineShapeObject(WordDocument doc) : base(doc)
        {
            this.m_ShapeContainer = new PictureDescriptor();
            this.m_PictureDescriptor = new ShapeContainerRecord();
        }

        private PictureDescriptor m_ShapeContainer ;
        internal PictureDescriptor c_R0W
        {
            get { return m_ShapeContainer; }
            set { m_ShapeContainer = value; }
        }


        private ShapeContainerRecord m_PictureDescriptor;
        internal ShapeContainerRecord c_J0W
        {
            get { return m_PictureDescriptor; }
            set { m_PictureDescriptor = value; }
        }

        /// <summary>
        /// Overwritten from the container record during writing, and by a new record when a
        /// ShapeBlip element is read.
        /// </summary>
        private BlipStoreEntryRecord shapeBlip = new BlipStoreEntryRecord();

        private bool b_IsOle = false;
        internal bool c_LEX
        {
            get { return b_IsOle; }
            set { b_IsOle = value; }
        }

        /// <summary>
        /// Defaults to -1; c_EU1 writes it only when the IsOLE flag is set.
        /// </summary>
        private int m_OLEContainerId = -1;
        internal int c_NEX
        {
            get
            {
                return m_OLEContainerId;
            }
            set
            {
                m_OLEContainerId = value;
            }
        }

        private byte[] m_OleContainer;
        internal byte[] c_KEX
        {
            get { return m_OleContainer; }
            set { m_OleContainer = value; }
        }


        /// <summary>
        /// Only the two records are deep-copied here, through c_HBC. m_ShapeContainer is
        /// dereferenced without a check, so it must not have been set to null. The clone is marked
        /// with c_P1W = true.
        /// </summary>
        internal override object c_NV1()
        {
            InlineShapeObject ShapeObj = (InlineShapeObject)base.c_NV1();
            ShapeObj.m_ShapeContainer = (PictureDescriptor)this.m_ShapeContainer.c_HBC();
            if (this.m_PictureDescriptor != null)
            {
                ShapeObj.m_PictureDescriptor = (ShapeContainerRecord)(object)this.m_PictureDescriptor.c_HBC();
            }
            ShapeObj.c_P1W = true;
            return ShapeObj;
        }

        /// <summary>
        /// Each record is serialized into a temporary MemoryStream and written as one base64
        /// element after the base data. A null record produces no element.
        /// </summary>
        internal override void c_GU1(INodeElementWriter writer)
        {
            base.c_GU1(writer);
            byte[] picDesData = null;
            MemoryStream DesMs;
            if (this.c_R0W != null)
            {
                DesMs = new MemoryStream();
                this.c_R0W.c_FOB(DesMs);
                picDesData = DesMs.ToArray();
                DesMs.Close();
                writer.WriteBase64("PictureDescriptor", picDesData);
            }

            byte[] ShapeContainerBytes = null;
            if (this.m_PictureDescriptor != null)
            {
                MemoryStream Ms;
                Ms = new MemoryStream();
                // Whatever GetDataLength leaves in Ms is what gets written as the ShapeContainer
                // element.
                this.m_PictureDescriptor.GetDataLength(Ms);
                ShapeContainerBytes = Ms.ToArray();
                Ms.Close();
                writer.WriteBase64("ShapeContainer", ShapeContainerBytes);

                // The blip comes from the container record, so the two blip elements appear only
                // when that record holds one. The same blip is serialized twice: c_FOB produces
                // ShapeBlip and GetDataLength produces ShapeFbse.
                this.shapeBlip = this.m_PictureDescriptor.c_M0W;
                if (shapeBlip != null)
                {
                    MemoryStream LEMs = new MemoryStream();
                    shapeBlip.c_FOB(LEMs);
                    byte[] ArrayBlib = LEMs.ToArray();
                    writer.WriteBase64("ShapeBlip", ArrayBlib);

                    MemoryStream fbseMs = new MemoryStream();
                    shapeBlip.GetDataLength(fbseMs);
                    byte[] arrayFbse = fbseMs.ToArray();
                    writer.WriteBase64("ShapeFbse", arrayFbse);

                    LEMs.Close();
                    fbseMs.Close();
                }
            }
        }

        /// <summary>
        /// Returns the base result, forced to true only when a non-empty ShapeContainer element is
        /// consumed. An empty PictureDescriptor payload leaves the existing record untouched.
        /// </summary>
        internal override bool c_JU1(INodeXmlReader reader)
        {
            bool bReturn = base.c_JU1(reader);
            if (reader.LocalName == "PictureDescriptor")
            {
                byte[] picDesData = reader.ReadBase64();
                if (picDesData.Length != 0)
                {
                    MemoryStream Stream = new MemoryStream(picDesData, 0, picDesData.Length);
                    BinaryReader BinReader = new BinaryReader(Stream);
                    this.m_ShapeContainer.c_TYB(BinReader);
                    Stream.Close();
                }
            }

            if (reader.LocalName == "ShapeContainer")
            {
                byte[] shapeContainerBytes = reader.ReadBase64();
                if (shapeContainerBytes.Length != 0)
                {
                    MemoryStream ShapeContainerStream = new MemoryStream(shapeContainerBytes, 0, shapeContainerBytes.Length);
                    this.m_PictureDescriptor = new ShapeContainerRecord();
                    ShapeContainerStream.Position = 0;
                    this.m_PictureDescriptor.c_MG3(ShapeContainerStream);
                    ShapeContainerStream.Close();
                    bReturn = true;
                }
            }

            // A fresh blip is built here, and the later ShapeFbse branch reads into that same
            // object through c_MG3.
            if (reader.LocalName == "ShapeBlip")
            {
                byte[] blipBytes = reader.ReadBase64();
                MemoryStream blipStream = new MemoryStream(blipBytes, 0, blipBytes.Length);
                BlipStoreEntryRecord Blip = new BlipStoreEntryRecord();
                Blip.c_TYB(blipStream);
                this.shapeBlip = Blip;
            }
            if (reader.LocalName == "ShapeFbse")
            {
                byte[] fbseBytes = reader.ReadBase64();
                MemoryStream fbseStream = new MemoryStream(fbseBytes, 0, fbseBytes.Length);
                shapeBlip.c_MG3(fbseStream);

                // The blip just completed is attached to whichever container record is current at
                // this point.
                this.m_PictureDescriptor.c_M0W = new BlipStoreEntryRecord();
                this.m_PictureDescriptor.c_M0W = this.shapeBlip;
            }
            return bReturn;
        }

        /// <summary>
        /// Missing attributes leave the defaults in place: false and -1.
        /// </summary>
        internal override void c_XT1(INodeAttributeReader reader)
        {
            if (reader.HasAttribute("IsOLE"))
            {
                this.b_IsOle = reader.ReadBoolean("IsOLE");
            }
            if (reader.HasAttribute("OLEContainerId"))
            {
                this.m_OLEContainerId = reader.ReadInt32("OLEContainerId");
            }
        }

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            // The type attribute is always written. The OLE pair is written only when c_LEX is
            // true, so a reader otherwise keeps its -1 default.
            writer.WriteAttribute("type", ParagraphItemType.InlineShapeObject);
            if (c_LEX)
            {
                writer.WriteAttribute("IsOLE", c_LEX);
                writer.WriteAttribute("OLEContainerId", m_OLEContainerId);
            }
        }

        /// <summary>
        /// Unlike the other overrides, this does not call the base. It passes itself to
        /// Document.c_Q1W for the target document, then clears the c_P1W mark that c_NV1 set on
        /// clones.
        /// </summary>
        internal override void c_WNW(WordDocument doc, OwnerHolder owner)
        {
            Document.c_Q1W(doc, this);
            c_P1W = false;
        }
    }
}
