/*
 * EmbeddedField is a WordField tagged as an embedded field. It also carries a picture location and
 * an OLE2 flag, which it saves and loads next to the base field data. Both are written only when
 * the location is positive, and read back only when the "StoragePicLocation" entry exists.
 */
namespace ComponentPro.Word
{
    internal class EmbeddedField : WordField
    {
        protected internal int m_picLocation;
        protected internal bool m_isOle2Object;

        internal EmbeddedField( WordDocument document ) :
			base( document )
		{
            // Sets the paragraph item type the base class exposes to EmbedField.
            c_MN3 = ParagraphItemType.EmbedField;
		}

        internal override void c_LU1()
        {
            base.c_LU1();
        }

        internal override void c_XT1( c_D1A reader )
        {
            base.c_XT1( reader );
            // A saved field without this entry keeps its defaults of 0 and false. Ole2Object is
            // read only when the location entry is present.
            if ( !reader.c_YT1( "StoragePicLocation" ) )
                return;

            this.m_picLocation = reader.c_LW1( "StoragePicLocation" );
            this.m_isOle2Object = reader.c_SHE( "Ole2Object" );
        }

        internal override void c_EU1( c_C1A writer )
        {
            base.c_EU1( writer );    
            // A location of zero or below writes neither entry, so m_isOle2Object is lost on save
            // in that case.
            if ( m_picLocation <= 0 )
                return;

            writer.c_FU1( "StoragePicLocation", m_picLocation );
            writer.c_FU1( "Ole2Object", m_isOle2Object );
        }

        public override NodeType NodeType
        {
            get
            {
              return   NodeType.EmbededField;
            }
        }

        internal int PicLocation
        {
            get
            {
                return this.m_picLocation;
            }
            set
            {
                this.m_picLocation = value;
            }
        }
        internal bool IsOle2Object
        {
            get
            {
                return this.m_isOle2Object;
            }
            set
            {
                this.m_isOle2Object = value;
            }
        }


        internal override object c_NV1()
        {
            EmbeddedField clone = (EmbeddedField)base.c_NV1();
            return clone;
        }
    }
}
