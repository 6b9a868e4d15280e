/*
 * Base type for decoded PKCS structures, with a loader that picks the concrete type from the
 * content type. Load copies the input into a c_CM stream built on a ContentReader. When the
 * reader's CreateContent sees the signed-data or enveloped-data identifier, it builds a c_ZN or
 * c_UL, gives it the context and option, remembers it and returns it as the object to fill. After
 * the copy both streams are closed and the remembered object is returned.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Security.Cryptography.Pkcs
{
    /// <summary>
    /// 表示PKCS數據的基類。
    /// </summary>
    public abstract class PkcsBase
    {
        internal static void CopyStream(System.IO.Stream input,System.IO.Stream output) {
            Byte[] buffer=new Byte[4096];
            while(true) {
                // Each pass reads up to 4096 bytes; a read of zero marks the end of the stream, so
                // everything before it is copied.
                Int32 read=input.Read(buffer,0,buffer.Length);
                if(read==0) {
                    break;
                }
                output.Write(buffer,0,read);
            }
        }

        internal static PkcsBase Load(Stream input,c_ZL context,Boolean option) {
            if(input==null) {
                throw new ArgumentNullException("input");
            }
            ContentReader reader=new ContentReader(context,option);
            System.IO.Stream output=new c_CM(reader);
            CopyStream(input,output);
            // Both streams are closed here, the caller's input included, and only then is Result
            // read.
            output.Close();
            input.Close();
            // Result stays null if the content type matched neither handled identifier.
            return reader.Result;
        }

        /// <summary>
        /// 初始化PkcsBase類的新實例。
        /// </summary>
        protected PkcsBase() {
        }

        class ContentReader:global::ContentInfoItem
        {
            private readonly c_ZL context;
            private readonly Boolean option;
            private PkcsBase result;

            public PkcsBase Result {
                get {
                    return result;
                }
            }

            /// <summary>
            /// Passing false means the content is not ignored, so the base calls CreateContent when
            /// the content element is reached.
            /// </summary>
            public ContentReader(c_ZL context,Boolean option) : base(false) {
                this.context=context;
                this.option=option;
            }

            protected override c_ZK CreateContent() {
                switch(ContentType.c_ZNC) {
                    case "1.2.840.113549.1.7.2":
                        c_ZN signedData=new c_ZN();
                        signedData.c_WL=context;
                        signedData.c_T4D=option;
                        signedData.c_CED(this);
                        result=signedData;
                        return signedData;
                    case "1.2.840.113549.1.7.3":
                        c_UL envelopedData=new c_UL();
                        envelopedData.c_WL=context;
                        envelopedData.c_T4D=option;
                        envelopedData.c_CED(this);
                        result=envelopedData;
                        return envelopedData;
                }
                return null;
            }
        }
    }
}
