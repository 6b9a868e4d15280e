/*
 * Models an embedded or linked OLE object inside a paragraph. Its data lives in a storage named
 * "_" + OleStorageName inside an "ObjectPool" compound storage, which is held as a byte array on
 * c_U7Q.ObjectPool. An optional picture is used for measuring and drawing, and the field type
 * follows the link type. Reads are lazy: Container copies the storage into a standalone compound
 * document stream, and OleData parses the pool into OleObjectData, whose values NativeData,
 * PackageFileName and OleType prefer. CreateObjectData picks a random storage id and adds an empty
 * storage to the pool through CreateObjectStorage. OleObjectData then fills that storage and
 * returns the new pool bytes. c_NV1 copies the picture, container bytes, field and XML item, and
 * c_WNW pushes the container into a target document's pool.
 */
using System;
using System.IO;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents OLE (Object Linking and Embedding) object in a document.
    /// </summary>
    public class OleObject : ParagraphItem, IMeasurableWidget, ILayoutWidget
    {
        const string ObjectPoolName = "ObjectPool";

        internal Picture picture;


        private Stream m_Container;
        private WordField field;
        private string storgeName;
        private string type;
        private string linkPath;

        private OleObjectType m_OleType;
        internal OleLinkType linkType;

        private KeptXmlItem m_Ole2;
        private OleObjectData m_Ole1;
        /// <summary>
        /// Shared by every instance. NextStorageId creates it on first use, seeded with the current
        /// millisecond (0 to 999).
        /// </summary>
        private static Random random;
        private byte[] nativeData;


        /// <summary>
        /// Gets or sets whether it displays as icon.
        /// </summary>
        public bool DisplayAsIcon
        {
            get { return displayAsIcon; }
            set { displayAsIcon = value; }
        }

        /// <summary>
        /// Gets the OLE object picture.
        /// </summary>
        public Picture OlePicture
        {
            get { return picture; }
        }

        /// <summary>
        /// Gets the type of the DocumentNode.
        /// </summary>
        public override NodeType NodeType
        {
            get { return ComponentPro.Word.NodeType.OleObject; }
        }

        /// <summary>
        /// Gets the stream storing native OLE object.
        /// </summary>
        public Stream Container
        {
            get
            {
                // Loaded only when the pool has bytes. If ReadContainer yields null, the next
                // access tries again.
                if (this.m_Container == null && this.c_U7Q.ObjectPool != null
                    && this.c_U7Q.ObjectPool.Length > 0)
                {
                    this.m_Container = this.ReadContainer();
                }

                return m_Container;
            }
        }

        internal WordField c_NKL
        {
            get
            {
                // The field must exist before SetFieldType runs, because SetFieldType sets its type without a
                // null check. Each access rebinds the field to this object.
                if (field == null)
                    field = new WordField(this.c_U7Q);

                if (field.FieldType == FieldType.FieldNone)
                    this.SetFieldType();

                field.c_DNW(this);
                return field;
            }

            set
            {
                this.field = value;
            }
        }
        /// <summary>
        /// Gets or set the name of the storage for this OLE object.
        /// </summary>
        public string OleStorageName
        {
            get
            {
                // The constructor sets this empty, so the first read generates a random
                // non-negative number and keeps it. c_WNW parses the name with int.Parse, so any
                // value set here must be an integer string.
                if (string.IsNullOrEmpty(storgeName))
                    storgeName = new Random().Next().ToString();

                return storgeName;
            }
            set
            {
                storgeName = value;
            }
        }

        /// <summary>
        /// Gets or sets the link path.
        /// </summary>
        public string LinkPath
        {
            get
            {
                // An empty path triggers a parse of the existing field. With no field, the path
                // stays empty.
                if (string.IsNullOrEmpty(linkPath))
                    this.ParseLinkField();

                return linkPath;
            }
            set
            {
                // Path.GetFullPath resolves relative paths against the current directory and
                // throws on null or empty input.
                value = Path.GetFullPath(value);

                linkPath = value;
            }
        }

        /// <summary>
        /// Gets the link type of OLE object.
        /// </summary>
        public OleLinkType LinkType
        {
            get { return this.linkType; }
        }

        internal KeptXmlItem XmlItem
        {
            get { return m_Ole2; }
            set { m_Ole2 = value; }
        }

        internal OleObjectType OleType
        {
            get
            {
                // Reading OleData can trigger LoadOleData. Parsed data wins unless its type is
                // Unknown; otherwise the locally stored type is used.
                if (this.OleData != null && this.OleData.ObjectType != OleObjectType.Unknown)
                    return this.m_Ole1.ObjectType;

                return this.m_OleType;
            }
            set { this.m_OleType = value; }
        }

        /// <summary>
        /// Gets or sets the type of the OLE object.
        /// </summary>
        public string ObjectType
        {
            get
            {
                // An explicitly set name takes priority over the name derived from OleType.
                if (type != null)
                    return type;

                return OleProgIds.c_EQC(this.OleType, false);
            }
            set
            {
                // Also updates the stored type, so OleType agrees with the new name.
                type = value;
                this.m_OleType = OleProgIds.GetTypeByProgId(value);
            }
        }

        /// <summary>
        /// Gets the raw OLE object native data.
        /// </summary>
        public byte[] NativeData
        {
            get
            {
                // When nothing is parsed, the raw bytes are read once from m_Container (not the
                // Container property), starting at the stream's current position. Parsed native
                // data always takes precedence.
                if (this.OleData == null && this.nativeData == null && this.m_Container != null)
                {
                    nativeData = new byte[this.m_Container.Length];
                    this.m_Container.Read(this.nativeData, 0, this.nativeData.Length);
                }

                if (this.OleData != null)
                    return this.m_Ole1.NativeData;

                return this.nativeData;
            }
        }

        private OleObjectData OleData
        {
            get
            {
                if (this.m_Ole1 == null)
                    this.LoadOleData();

                return this.m_Ole1;
            }
        }

        /// <summary>
        /// Gets the file name of the packaged OLE object.
        /// </summary>
        public string PackageFileName
        {
            get
            {
                if (this.OleData != null)
                    return this.OleData.PackageFileName;

                return this.packageFileName;
            }
        }

        private string packageFileName = "";
        private string packageExtension = "";
        private bool displayAsIcon = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="OleObject"/> class.
        /// </summary>
        /// <param name="doc">The owner document.</param>
        public OleObject(WordDocument doc)
            : base(doc)
        {
            this.storgeName = string.Empty;
            this.linkPath = string.Empty;
        }

        /// <summary>
        /// Each read returns a new non-negative number from the shared generator. These numbers
        /// serve as storage names, and nothing checks them against names already in the pool.
        /// </summary>
        private static int NextStorageId
        {
            get
            {
                if (random == null)
                {
                    DateTime dt = DateTime.Now;
                    random = new Random(dt.Millisecond);
                }
                return random.Next();
            }
        }

        /// <summary>
        /// Opens storage "_" + OleStorageName inside "ObjectPool" and writes it, via CompoundStorageNode.CopyContents,
        /// as a standalone document stream positioned at 0. Errors before that stream is created
        /// return null.
        /// </summary>
        private Stream ReadContainer()
        {
            if (this.c_U7Q.ObjectPool == null || this.c_U7Q.ObjectPool.Length == 0)
                return null;

            MemoryStream ms = null;
            CompoundStorageNode doc = null;
            CompoundStorageNode objectPool = null;
            CompoundStorageNode storage = null;
            CompoundStorageNode OleDocument = null;
            MemoryStream oleMs = null;
            try
            {
                ms = new MemoryStream(this.c_U7Q.ObjectPool);
                doc = new CompoundStorageNode(ms);
                objectPool = doc.OpenStorage(ObjectPoolName);
                storage = objectPool.OpenStorage("_" + this.OleStorageName);
                OleDocument = CompoundStorageNode.CreateNew();
                CompoundStorageNode.CopyContents(storage, OleDocument);
                oleMs = new MemoryStream();
                OleDocument.WriteTo(oleMs);
                oleMs.Position = 0;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Every intermediate stream and node is closed here. oleMs is left open because it
                // is returned to the caller, who then owns it.
                if (ms != null)
                {
                    ms.Close();
                    ms.Dispose();
                }
                if (doc != null)
                {
                    doc.Close();
                    doc.Dispose();
                }

                if (objectPool != null)
                {
                    objectPool.Close();
                    objectPool.Dispose();
                }
                if (storage != null)
                {
                    storage.Close();
                    storage.Dispose();
                }
                if (OleDocument != null)
                {
                    OleDocument.Close();
                    OleDocument.Dispose();
                }
            }

            return oleMs;

        }

        /// <summary>
        /// Splits the field value at double quotes. The text before the first quote is trimmed and
        /// used as a prog id, and the text between the first and second quote is the path. For
        /// example, Word.Document.12 "a.doc" splits into ["Word.Document.12 ", "a.doc", ""], giving
        /// the type from "Word.Document.12" and the path "a.doc". The type is set only while it is
        /// still Unknown, and the path only while it is empty. This method never creates the field.
        /// </summary>
        private void ParseLinkField()
        {
            if (this.field != null)
            {
                string fieldDataStr = field.FieldValue;
                char[] splitor = new char[] { '\"' };
                string[] nodeArray = fieldDataStr.Split(splitor);
                if (this.m_OleType == OleObjectType.Unknown)
                {
                    this.m_OleType = OleProgIds.GetTypeByProgId(nodeArray[0].Trim());
                }
                if (string.IsNullOrEmpty(this.linkPath))
                    if (nodeArray.Length > 1)
                        this.linkPath = nodeArray[1];

            }

        }


        internal void c_FG2(Stream stream)
        {
            this.m_Container = stream;
        }

        internal void SetOleData(OleObjectData ole)
        {
            this.m_Ole1 = ole;
        }

        internal void SetNativeData(byte[] data)
        {
            this.nativeData = data;
        }

        internal void SetPicture(Picture picture)
        {
            this.picture = picture;
        }

        internal void SetLinkType(OleLinkType linkType)
        {
            this.linkType = linkType;
        }

        /// <summary>
        /// Link maps to FieldLink, and every other link type maps to FieldEmbed. Callers must make
        /// sure field exists first.
        /// </summary>
        internal void SetFieldType()
        {
            if (this.linkType == OleLinkType.Link)
                field.FieldType = FieldType.FieldLink;
            else
                field.FieldType = FieldType.FieldEmbed;
        }

        /// <summary>
        /// Any failure is swallowed and leaves m_Ole1 null, so OleData retries the load on its next
        /// access.
        /// </summary>
        private void LoadOleData()
        {
            if (this.c_U7Q.ObjectPool != null && this.c_U7Q.ObjectPool.Length > 0)
            {
                try
                {
                    string storageName = "_" + this.OleStorageName;
                    this.m_Ole1 = new OleObjectData(this.c_U7Q.ObjectPool, storageName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// When the pool is empty, a new compound document with an "ObjectPool" storage is created.
        /// Otherwise the existing pool bytes are opened and the storage inside them is used.
        /// </summary>
        private byte[] CreateObjectStorage(string storageName)
        {
            MemoryStream ms = null;
            OleCompoundFile eo2 = null;
            CompoundStorageNode doc = null;
            CompoundStorageNode root = null;
            if (this.c_U7Q.ObjectPool == null || this.c_U7Q.ObjectPool.Length == 0)
            {
                doc = CompoundStorageNode.CreateNew();
                root = doc.CreateStorage(ObjectPoolName);
            }
            else
            {
                ms = new MemoryStream(this.c_U7Q.ObjectPool);
                doc = new CompoundStorageNode((Stream)ms, StorageMode.C | StorageMode.G);
                root = doc.OpenStorage(ObjectPoolName, StorageMode.C | StorageMode.G);

            }
            // Builds a one-storage document named storageName, then passes that storage to
            // CompoundStorageNode.CopyContents with the pool.
            eo2 = new OleCompoundFile("Storage", true);
            eo2.c_YUV.c_CVV(storageName);
            // Directory entry 1 of the new one-storage file receives the class id for the current
            // OleType.
            eo2.CompoundFileDirectory.c_O7V[1].c_T7V = OleProgIds.GetClassId(this.OleType);
            MemoryStream mms = new MemoryStream();
            eo2.c_BOB();
            eo2.c_CBC(mms);
            eo2.Dispose();
            mms.Flush();
            byte[] objData = mms.ToArray();
            mms.Close();

            // The written bytes are reopened as a compound node so that the named storage can be
            // opened and copied into the pool root.
            mms = new MemoryStream(objData);
            MemoryStream outMs = new MemoryStream();
            CompoundStorageNode objStorage = new CompoundStorageNode((Stream)mms);
            CompoundStorageNode storage = objStorage.OpenStorage(storageName);
            CompoundStorageNode.CopyContents(storage, root);
            // Flush comes before WriteTo writes the document out. The written bytes replace the pool
            // data and are returned.
            doc.Flush();
            doc.WriteTo(outMs);
            outMs.Position = 0;
            this.c_U7Q.ObjectPool = outMs.ToArray();
            objStorage.Close();
            objStorage.Dispose();
            storage.Close();
            storage.Dispose();
            doc.Close();
            doc.Dispose();
            root.Close();
            root.Dispose();
            outMs.Close();
            outMs.Dispose();
            mms.Close();
            mms.Dispose();
            if (ms != null)
            {
                ms.Close();
                ms.Dispose();
            }
            return this.c_U7Q.ObjectPool;
        }

        internal void CreateObjectData(string source)
        {
            this.storgeName = OleObject.NextStorageId.ToString();
            // The new storage is created empty first. OleObjectData then fills it from the source, using
            // the current link type and object type.
            byte[] objData = CreateObjectStorage("_" + this.storgeName);
            this.m_Ole1 = new OleObjectData();
            // The pool bytes returned by c_CBC replace the ones CreateObjectStorage just stored.
            this.c_U7Q.ObjectPool = this.m_Ole1.c_CBC(objData, source, "_" + this.storgeName, this.linkType, this.m_OleType);
        }


        internal void CreateObjectData(byte[] data, string name)
        {
            // A null name is stored as empty. The package name and extension set earlier through
            // SetPackageName go into the package.
            name = name == null ? string.Empty : name;
            this.storgeName = OleObject.NextStorageId.ToString();
            byte[] objData = CreateObjectStorage("_" + this.storgeName);
            this.m_Ole1 = new OleObjectData();
            this.m_Ole1.SetPackageName(this.packageFileName, this.packageExtension);
            this.c_U7Q.ObjectPool = this.m_Ole1.c_CBC(objData, data, name, "_" + this.storgeName, this.linkType, this.m_OleType);
            // The object type is taken back from the built data, so OleType reflects what
            // OleObjectData detected.
            this.m_OleType = this.m_Ole1.ObjectType;
        }


        internal void c_AJ3(string value)
        {
        }

        internal void SetPackageName(string fileName, string extension)
        {
            this.packageFileName = fileName;
            this.packageExtension = extension;
        }

        /// <summary>
        /// Layout treats the object as a single box.
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            this.c_T41 = new BoxLayoutInfo(c_Q3A.A);
            this.c_T41.c_UJ2 = true;
        }

        /// <summary>
        /// The picture is cloned and rebound to the new object. The container bytes are copied into
        /// a fresh MemoryStream, and the source stream is rewound to 0 both before and after the
        /// read. Reading Container here may load it from the pool. Only the resolved OleType is
        /// carried over, not the parsed OleObjectData. The copy is marked with c_P1W = true.
        /// </summary>
        internal override object c_NV1()
        {
            OleObject newObject = (OleObject)base.c_NV1();

            if (this.picture != null)
            {
                newObject.SetPicture(this.picture.Clone() as Picture);
                newObject.OlePicture.c_DNW(newObject);
            }

            if (this.Container != null)
            {
                byte[] buffer = new byte[this.m_Container.Length];
                this.m_Container.Position = 0;
                this.m_Container.Read(buffer, 0, buffer.Length);
                this.m_Container.Position = 0;
                MemoryStream ms = new MemoryStream(buffer);
                newObject.c_FG2(ms);
            }

            newObject.m_OleType = this.OleType;

            if (this.field != null)
                newObject.c_NKL = this.field.Clone() as WordField;

            if (this.m_Ole2 != null)
                newObject.XmlItem = this.m_Ole2.Clone() as KeptXmlItem;

            newObject.c_P1W = true;

            return newObject;
        }

        internal override void c_WNW(WordDocument doc, OwnerHolder owner)
        {
            base.c_WNW(doc, owner);
            // Throws if the storage name is not an integer string. Names that were generated
            // automatically are always numeric.
            int storgeId = int.Parse(this.OleStorageName);
            if (this.Container != null)
            {
                // The container is handed to WordBinaryFile.AddObjectToPool with the storage id, then closed.
                // Container later re-reads from the pool bytes.
                WordBinaryFile.AddObjectToPool(this.Container, storgeId, doc);
                // The stream is closed and dropped, so a later Container read rebuilds it from the
                // pool bytes.
                m_Container.Close();
                m_Container = null;
            }
            this.c_P1W = false;

        }

        /// <summary>
        /// Drops the references to the picture, native data, field and kept XML item.
        /// </summary>
        internal override void c_ZNB()
        {
            if (picture != null)
            {
                picture.Clone();
                picture = null;
            }

            nativeData = null;
            field = null;
            m_Ole2 = null;
        }

        /// <summary>
        /// Any scale percentage is folded into the size once, and the scale is then reset to 100 so
        /// that later measurements do not shrink the picture again. For example, Height 200 with
        /// HeightScale 50 becomes Height 100 with scale 100. Measuring therefore changes the
        /// picture. Without a picture, the size is SizeF.Empty.
        /// </summary>
        SizeF IMeasurableWidget.Measure(DocumentRenderer context)
        {
            if (picture != null)
            {
                if (picture.HeightScale != 100)
                {
                    picture.Height = picture.Height * picture.HeightScale / 100;
                    picture.HeightScale = 100;
                }
                if (picture.WidthScale != 100)
                {
                    picture.Width = picture.Width * picture.WidthScale / 100;
                    picture.WidthScale = 100;
                }

                return picture.c_RYL;
            }
            else
            {
                return SizeF.Empty;
            }
        }

        /// <summary>
        /// Nothing is drawn when the object has no picture.
        /// </summary>
        void ILayoutWidget.Draw(DocumentRenderer context, LaidOutWidget layout)
        {
            if (this.picture != null)
                context.DrawPicture(picture, layout, true);
        }
    }

}
