/*
 * Holds an embedded field's storage location and a flag, and stores them as the StoragePicLocation
 * and Ole2Object attributes, next to the attributes the base field reads and writes. Reading and
 * writing are paired: the writer emits both only for a positive location, and the reader takes
 * both only when StoragePicLocation is present.
 */
namespace ComponentPro.Word
{
    internal class EmbeddedField : WordField
    {
        protected internal int c_JP3 = 0;
        protected internal bool c_KP3 = false;

        public override NodeType NodeType
        {
            get { return NodeType.EmbededField; }
        }

        internal int c_W1W
        {
            get { return c_JP3; }
            set { c_JP3 = value; }
        }
        internal bool c_VXW
        {
            get { return c_KP3; }
            set { c_KP3 = value; }
        }

        internal EmbeddedField(WordDocument doc):base(doc)
        {
            parentItemType = ParagraphItemType.EmbedField;
        }


        internal override void c_LU1()
        {
            base.c_LU1();
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            // Ole2Object is read only together with StoragePicLocation, so without it both keep 0
            // and false.
            if (reader.HasAttribute("StoragePicLocation"))
            {
                c_JP3 = reader.ReadInt32("StoragePicLocation");
                c_KP3 = reader.ReadBoolean("Ole2Object");
            }
        }

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            // A location of 0 or below writes neither attribute, so the flag is not written
            // either.
            if (c_JP3 > 0)
            {
				writer.WriteAttribute("StoragePicLocation", c_JP3);
                writer.WriteAttribute("Ole2Object", c_KP3);
            }
        }

        internal override object c_NV1()
        {
            // The copy comes from the base clone, and nothing here changes it.
            EmbeddedField ff = (EmbeddedField)base.c_NV1();
            return ff;
        }
    }
}
