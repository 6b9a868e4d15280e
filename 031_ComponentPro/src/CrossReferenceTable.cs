/*
 * Builds and writes the cross-reference data of a PDF file. It records, per object number, either
 * the byte offset where an object was written or the object stream that holds it, then emits a
 * classic "xref" table with a trailer or a cross-reference stream. When opened from a stream it
 * wraps a c_TKA reader, resolves indirect references on demand, adds their targets to the
 * document's object container, and decrypts them using the object number of the reference being
 * resolved. Write drives a save in this order: header, objects (compressible ones go into object
 * streams of up to 100), the object streams, then the xref section and startxref. New object
 * numbers come from Count through NextObjectNumber; in incremental mode they come through a map
 * from old references to new ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Security;

class CrossReferenceTable : IDisposable {

	/// <summary>
	/// One cross-reference record: free (c_PU.A), in use at a byte offset (c_PU.B), or compressed
	/// inside a c_YKA object stream (c_PU.C), matching the cases in WriteStreamEntries.
	/// </summary>
	public class Entry {

		/// <summary>
		/// For compressed entries this stays 0 until Number looks up the reference of the
		/// containing object stream.
		/// </summary>
		private long number;

		public int Generation;

		/// <summary>
		/// Holds a byte offset for in-use entries. For compressed entries it holds the object's own
		/// number, which Offset passes through the object stream.
		/// </summary>
		private long offset;

		private c_YKA objectStream;

		public c_TKA.c_PU EntryType;

		private CrossReferenceTable owner;

		internal long Number {

			get {
				// The object stream's number is known only once GetReference has assigned it, so
				// it is fetched lazily and cached in number.
				if(number == 0 && objectStream != null) {
					number = 
						owner.GetReference(objectStream).c_YQL;
				}
				return number;
			}
		}

		internal long Offset {

			get {
				long value;
				// For compressed entries, objectStream.c_BRP turns the stored object number into
				// the value written in the entry's third field.
				if(objectStream != null) {
					value = objectStream.c_BRP(offset);
				}
				else {
					value = offset;
				}
				return value;
			}
		}

		/* In-use object.				*/
		public Entry(long offset, c_ELA reference) {
			if(reference == null) {
				throw new ArgumentNullException("reference");
			}
			this.offset = offset;
			Generation = reference.c_UAS;
			number = reference.c_YQL;
			EntryType = c_TKA.c_PU.B;
		}

		public Entry(long offset, c_ELA reference, bool free) : this(offset, reference){
			if(reference == null) {
				throw new ArgumentNullException("reference");
			}
			// Free entries print "f" in the table. The classic table writes Offset as the first
			// field, which is 0 for object 0.
			EntryType = free ? c_TKA.c_PU.A : c_TKA.c_PU.B;
		}

		/* Compressed object.			*/
		public Entry(CrossReferenceTable owner, c_YKA objectStream, c_ELA reference) {
			this.owner = owner; 
			this.objectStream = objectStream;
			// Here offset keeps the object number, not a file position; Offset converts it through
			// the object stream.
			offset = reference.c_YQL;
			EntryType = c_TKA.c_PU.C;
		}
	}

	private c_TKA reader;

	private c_XMA catalog;

	private Stream stream;

	private int count;

	private bool disposed;

	/// <summary>
	/// Keyed by object number. A later AddEntry for the same number replaces the earlier entry.
	/// Write clears it at the start of each save.
	/// </summary>
	private Dictionary<long, Entry> entries = new Dictionary<long, Entry>();

	private c_EOA trailer;

	private PdfDocumentBase document;

	private bool incrementalUpdate;

	/// <summary>
	/// References currently being resolved, innermost on top. Decrypt reads the object number of
	/// the top reference, so nested resolves decrypt each object under its own number.
	/// </summary>
	private Stack<c_ELA> referenceStack = new Stack<c_ELA>();

	/// <summary>
	/// Largest value recorded by AddEntry. It sets widths[2] of the cross-reference stream, so
	/// every third field must fit in that many bytes.
	/// </summary>
	private long maxGeneration;

	/// <summary>
	/// Object stream currently receiving compressed objects. Null means the next compressible
	/// object starts a new one.
	/// </summary>
	private c_YKA currentObjectStream;

	/// <summary>
	/// Incremental mode maps each original reference to a freshly numbered one, so an object keeps
	/// one new number for the whole save.
	/// </summary>
	private Dictionary<c_ELA, c_ELA> referenceMap;

	/// <summary>
	/// Number for the next untracked object in incremental mode. Zero or less means the container
	/// count is used instead.
	/// </summary>
	private int nextObjectNumber;

	private List<ObjectStreamEntry> objectStreams;

	private c_XMA encryptionDictionary;

	private c_GMA objects;

	private bool resolvingEncryption;

	/* Set while the encryption dictionary is being resolved.
	*/
	internal bool IsResolvingEncryption {

		get {

			return resolvingEncryption;
		}

		set {

			resolvingEncryption = value;
		} 
	}

	public c_XMA Catalog {

		get {
			if(catalog == null && reader != null) {
				catalog = 
					Dereference(reader.c_ALN) as c_XMA;
			}
			return catalog;
		}
	}

	internal Stream InputStream {

		get {

			return reader.c_W6M;
		}
	}

	/// <summary>
	/// Each read returns the current Count and then increments it. On an empty table 0 is skipped:
	/// Count 0 becomes 1, the call returns 1, and Count is left at 2.
	/// </summary>
	internal int NextObjectNumber {

		get {

			if(this.Count == 0) { //in this case 0 is an invalid synthetic index
				++Count; //PDF spec says no object numbered 0.
			}
			return Count++;
		}

	}

	internal c_TKA Reader {

		get {

			return reader;
		}
	}

	internal int Count {

		get  {

			// A zero count means not yet loaded. It is read from the Size entry of reader.c_MMN,
			// or set to 0 when there is no reader, so a fresh table rereads it until a value is
			// set.
			if (count == 0) {
				c_EOA sizeEntry = null;
				if(reader != null) {
					sizeEntry = reader.c_MMN["Size"];
				}
				c_DLA size = sizeEntry == null ? new c_DLA(0) : Dereference(sizeEntry) as c_DLA;
				count = size.c_MHN;
			}
			return count;
		}

		set {
			// Zero is refused because the getter treats 0 as "not loaded" and would reload it.
			if (value == 0) {
				throw new ArgumentException("The value can't be 0.", "Count");
			}
			count = value;
		}

	}

	internal PdfDocumentBase Document {

		get {

			return document;
		}

		set {

			if (value == null) {
				throw new ArgumentNullException("Document");
			}
			document = value;
			// Caches the document's c_OMN container; Resolve registers resolved targets in it.
			objects = document.c_OMN;
		}

	}

	internal c_GMA Objects {
		get {

			return objects;
		}
	}

	internal c_XMA Trailer {
		get {

			// The first access takes reader.c_MMN, or a new c_GLA when there is no reader. XRefStm
			// is removed on every access, so a written trailer never contains it.
			if(trailer == null)
				trailer = reader == null ? new c_GLA() : reader.c_MMN;

			if((trailer as c_XMA).c_COL("XRefStm")) { 
				(trailer as c_XMA).c_EOC(new c_BLA("XRefStm"));
			}
			return trailer as c_XMA;
		}
	}

	internal c_ONA Encryptor {

		get {

			return reader.c_DNN;
		}

		set {
			if(value == null) {
				throw new ArgumentNullException("Encryptor");
			}
			reader.c_DNN = value.c_TBC();
		}
	}

	private c_GMA DocumentObjects {

		get {

			return document.c_OMN;
		}
	}

	internal c_XMA EncryptionDictionary {
		get {
			if(encryptionDictionary == null) {
				// The flag is true only while this Dereference runs. Every read of this property
				// resets it to false, cached reads included.
				resolvingEncryption = true;
				encryptionDictionary = Dereference(Trailer["Encrypt"]) as c_XMA;
			}
			resolvingEncryption = false;
			return encryptionDictionary;
		}
	}

	/* Constructors.				*/
	public CrossReferenceTable(Stream stream) {
		if(stream == null)
			throw new ArgumentNullException("stream");

		this.stream = stream;
		reader = new c_TKA(stream, this);
	}

	public CrossReferenceTable() {
	}

	/// <summary>
	/// Constructor for incremental updates. New object numbers start at firstObjectNumber, and the
	/// given encryption dictionary is used instead of one resolved from a trailer.
	/// </summary>
	internal CrossReferenceTable(int firstObjectNumber, c_XMA encryption) : this() {
		nextObjectNumber = firstObjectNumber;
		incrementalUpdate = true;
		encryptionDictionary = encryption;
	}

	~CrossReferenceTable() {
		Dispose(false);
	}


	/* Methods.						*/

	public static c_EOA Dereference(c_EOA obj) {
		// Only a c_FLA wrapper is unwrapped. Anything else, including c_ELA references and null,
		// is returned unchanged, so nothing is loaded from the file.
		c_FLA direct = obj as c_FLA;
		if(direct != null) {
			obj = direct.c_ZNL;
		}
		return obj;
	}

	/* On demand resolve of references by accessing dictionaries or arrays. 
	*/
	public c_EOA Resolve(c_EOA item) {

		// A c_FLA is unwrapped. A c_ELA is pushed, loaded with reader.c_XLF and passed through
		// ReplaceImportedPage. If the target is not yet in the container but its reference is, the
		// instance already collected is used, so one object number maps to one instance. Otherwise
		// the target is registered under the reference.
		c_EOA result = item;
		if(item is c_FLA) { 
			result = (item as c_FLA).c_ZNL;
		}
		else if(item is c_ELA) { 
			c_ELA reference = item as c_ELA;
			referenceStack.Push(item as c_ELA);
			c_EOA target = reader.c_XLF(item);	//target may be a compressed object.
			target = ReplaceImportedPage(target);			//a page will be replaced with a c_DOA if we are out of document context.
			c_GMA container = Objects;
			if(target != null && !container.c_GOC(target)) {
				if(container.c_RAS(reference)) { //replace item with the one already collected.
					int index = container.c_SAS(reference);
					target = container.c_XLF(index);
				}
				else { //add it to the document's object container ...
					container.c_UEC(target, reference);
				}
			}
			result = target;
			
			// When Document.c_NMN is set, a loaded object is decrypted recursively through its
			// dictionary values and array elements.
			if(Document.c_NMN) {
				Decrypt(result);	
			}

		}
		// This runs for every item. When the stack is empty, as for a top-level direct item,
		// Decrypt(c_DOA) does nothing.
		if(Document.c_NMN) {
			c_DOA data = result as c_DOA;
			Decrypt(data);
		}
		// The reference is popped only after decryption, so it stays on top while Decrypt reads
		// its object number.
		if(item is c_ELA) { //pop it after decryption.
			referenceStack.Pop();
		}

		return result;
	}

	/* Decrypts c_DOA obj in the environment of the indirect reference 
	   on the top of the reference stack.
	*/
	private void Decrypt(c_DOA obj) {
		// Decrypts only when decryption is on, the object's c_G6Q flag is false, a reference is
		// being resolved and an encryptor exists. The object number of the innermost reference is
		// passed to c_OMC.
		if(Document.c_NMN && obj != null && obj.c_G6Q == false 
			&& referenceStack.Count > 0 && Encryptor != null) {

			c_ONA encryptor = Encryptor;
			long objectNumber = referenceStack.Peek().c_YQL;
			obj.c_OMC(encryptor, objectNumber);
		}
	}

	/* Decrypts c_EOA obj setting all c_DOA members or items 
	   in the environment of the indirect reference on the top of the reference stack.

	   It recursively calls instance method with 1 parameter.
	*/
	private void Decrypt(c_EOA obj) {	
		// For dictionaries, the values are handled first and then the dictionary itself as c_DOA.
		// For arrays only the elements are handled. Any other object goes straight to the c_DOA
		// overload, where a non-c_DOA becomes null and is skipped.
		c_XMA dictionary = obj as c_XMA;
		c_VMA array = obj as c_VMA;

		if(dictionary != null) {
			foreach(c_EOA value in dictionary.c_DQD) {
				Decrypt(value);
			}
			Decrypt(dictionary as c_DOA);
		}
		else if(array != null) {
			foreach(c_EOA element in array) {
				Decrypt(element);
			}
		}
		else {
			Decrypt(obj as c_DOA);
		}
	}

	/* Forwards the call to the reader.
	*/
	public byte[] GetStreamData(c_EOA streamReference) {

		if(streamReference == null) {
			throw new ArgumentNullException("streamRef");
		}
		return reader.c_LER(streamReference);
	}


	public void AddEntry(long offset, c_ELA reference) {

		if(reference == null) {
			throw new ArgumentNullException("reference");
		}
		// Replaces any existing entry with this number and raises maxGeneration to the reference's
		// generation.
		entries[reference.c_YQL] = new Entry(offset, reference);
		maxGeneration = Math.Max(maxGeneration, reference.c_UAS);
	}

	public void AddEntry(c_YKA objectStream, c_ELA reference) {

		entries[reference.c_YQL] = new Entry(this, objectStream, reference);
		// Compressed entries write Offset into the third stream field, so maxGeneration is raised
		// by the stream's c_HNC, which widens widths[2] to fit.
		maxGeneration = Math.Max(maxGeneration, objectStream.c_HNC);
	}

	public void AddEntry(long offset, c_ELA reference, bool free) {

		if(reference == null) {
			throw new ArgumentNullException("reference");
		}
		entries[reference.c_YQL] = new Entry(offset, reference, free);
		maxGeneration = Math.Max(maxGeneration, reference.c_UAS);
	}

	/// <summary>
	/// The order of steps matters. Entries are rebuilt from scratch while objects are written, so
	/// every offset belongs to this output. Object streams are written after all objects so their
	/// contents are complete. The xref entry is added last, at the offset where the xref section
	/// starts.
	/// </summary>
	public void Write(c_QMA writer) {

		if(writer == null) {
			throw new ArgumentNullException("writer");
		}

		WriteHeader(writer); //Writes PDF file header.

		bool savedIdFlag = false;
		PdfDocumentSecurity security = document.Security;

		/* Clear tracked objects.
		*/
		referenceMap = null;
		if(objectStreams != null) {
			objectStreams.Clear();
		}
		currentObjectStream = null;
		if(entries != null) {
			entries.Clear();
		}

		UntrackTrailerReferences();	//Untracks objects referenced directly from the trailer.

		/* The id's creation loses the sense if the objects 
		   become crypted after that.
		 */
		if(document.FileStructure.CrossReferenceType == PdfCrossReferenceType.CrossReferenceTable && 
			security != null && 
			security.c_L9H && 
			security.c_DNN.c_LMC && 
			document is PdfDocument && 
			security.c_DNN.c_YAS.Length == 0 &&
			security.c_DNN.c_ZAS.Length == 0)
		{
			savedIdFlag = security.c_L9H;
			security.c_L9H = false;
		}
		WriteObjects(writer); //Serializes objects and writes them to output stream adding the tracking information for them.
		if(document.FileStructure.CrossReferenceType == PdfCrossReferenceType.CrossReferenceTable && 
			security != null && 
			savedIdFlag && 
			security.c_DNN.c_LMC && 
			document is PdfDocument && 
			security.c_DNN.c_YAS.Length == 0 &&
			security.c_DNN.c_ZAS.Length == 0)
		{
			security.c_L9H = savedIdFlag;
		}

		// Object streams and the xref stream draw numbers from Count. Restoring Count at the end
		// keeps those draws out of it after the save.
		int savedCount = Count;

		WriteObjectStreams(writer); //Writes the collected object streams.

		// On seekable output the position c_RCC is moved to c_BZB first, so startXref is the
		// offset where the xref section begins.
		if (writer.c_LER().CanSeek) {
			writer.c_RCC = writer.c_BZB;
		}

		long startXref = writer.c_RCC;
		// Generation -1 gives "65535" in the table, because FormatEntry casts it to ushort. In a
		// stream it gives all-0xFF bytes. It doesn't raise maxGeneration, because Math.Max keeps
		// the larger value.
		AddEntry(0L, new c_ELA(0L, -1), true);  //Object 0 is the head of the free list.

		// Prev links to the source file's xref at reader.c_O8R. It is 0, so no Prev is written,
		// when there is no reader or when the save is incremental.
		long previousXref = reader == null ? 0 : reader.c_O8R;

		previousXref = incrementalUpdate ? 0L : previousXref;

		if (UsesCrossReferenceStream(writer.c_DPL)) {
			c_ELA streamReference;
			c_GLA xrefStream = CreateCrossReferenceStream(previousXref, startXref, out streamReference);
			xrefStream.c_M6Q();
			WriteIndirectObject(xrefStream, streamReference, writer);
		}
		else
		{
			writer.c_QOB("xref");
			writer.c_QOB("\r\n");
			WriteCrossReferenceTable(writer);
			WriteTrailer(writer, Count, previousXref);
		}

		WriteStartXref(writer, startXref);

		Count = savedCount;

	}

	internal c_ELA GetReference(c_EOA obj) {
		bool isNew;
		return GetReference(obj, out isNew);
	}

	/// <summary>
	/// Object streams take their reference from objectStreams and report isNew false. Other objects
	/// are unwrapped from c_FLA and c_FOA first, so the container lookup c_AQQ is keyed on the
	/// underlying object.
	/// </summary>
	internal c_ELA GetReference(c_EOA obj, out bool isNew) {

		bool created = false;
		if (obj is c_YKA) {
			c_ELA streamReference = GetObjectStreamReference(obj as c_YKA);
			isNew = created;
			return streamReference;
		}

		if (obj is c_FLA) {
			obj = ((c_FLA)obj).c_ZNL;
		}
		if (obj is c_FOA) {
			obj = ((c_FOA)obj).c_DZ;
		}
		bool found;
		c_ELA reference = null;

		reference = Document.c_OMN.c_AQQ(obj, out found);

		// An untracked object gets a number from nextObjectNumber or, if that is unset, from the
		// container count, clamped to at least 1. The reference is then passed through
		// MapReference, so the returned number always comes from NextObjectNumber; for example an
		// original 12 0 maps to the next free Count value, generation 0.
		if (incrementalUpdate) { // Incremental update.
			if (reference == null) {
				int id;
				if(nextObjectNumber <= 0) {
					id = Document.c_OMN.c_HNC;
				}
				else {
					id = nextObjectNumber++;
				}
				long objectNumber = id;
				if(objectNumber <= 0) {
					objectNumber = 1;
					nextObjectNumber = 2;
				}
				reference = new c_ELA(objectNumber, 0);

				// If c_AQQ found the object, the reference is registered with c_UEC; otherwise
				// c_TBS tracks it.
				if (found) {
					Document.c_OMN.c_UEC(obj, reference);
				}
				else {
					bool tracked;
					Document.c_OMN.c_TBS(obj, reference, out tracked);
				}
			}
			reference = MapReference(reference);
		}
		// A new object gets the next number. If c_TBS neither adds nor replaces, the object's old
		// registration is removed and the add is retried.
		if (reference == null) {
			reference = new c_ELA(NextObjectNumber, 0);
			bool replaced;
			bool added = Document.c_OMN.c_TBS(obj, reference, out replaced);

			if (added == false && replaced == false) {
				// remove old references
				Document.c_OMN.c_UEC(obj);
				added = Document.c_OMN.c_TBS(obj, reference, out replaced);
			}
			created = true;
		}
		// In incremental mode every call reports isNew as true.
		isNew = created || incrementalUpdate;
		return reference;
	}

	/// <summary>
	/// Removes Size and Prev from the source trailer so this save writes its own. Any loaded count
	/// becomes the next object number. Because Size is gone, a later Count read without a set
	/// returns 0.
	/// </summary>
	internal void PrepareIncrementalUpdate() {

		reader.c_MMN.c_EOC("Size");
		reader.c_MMN.c_EOC("Prev");
		if(count > 0) {
			nextObjectNumber = count;
		}
		count = 0;
		incrementalUpdate = true;
	}

	private void UntrackTrailerReferences() {

		foreach(c_EOA e in Trailer.c_DQD) {
			c_FLA direct = e as c_FLA;
			if(direct != null) {
				Document.c_OMN.c_UEC(direct.c_ZNL);
			}
		}
	}

	/* This method is called in the context of indirect object.
	*/
	private c_EOA ReplaceImportedPage(c_EOA obj) {
		// Imported pages pass through unchanged. A dictionary typed /Page without Kids, and not
		// already a PdfPage, is replaced by the c_DZ of the matching page. The cast means this
		// branch expects Document to be a PdfImportedDocument. The same container slot is updated
		// so later lookups find the page object.
		if(obj is PdfImportedPage) {
			return obj;
		}
		c_XMA dictionary = obj as c_XMA;
		if(dictionary != null && !(obj is PdfPage)
			&& dictionary.c_COL("Type")) {
			c_EOA typeEntry = dictionary["Type"];
			// Resolve is re-entered here, so an indirect Type value is loaded and decrypted under
			// its own reference.
			c_BLA type = Resolve(typeEntry) as c_BLA;
			if(type.c_SBC == "Page" && !dictionary.c_COL("Kids")) { //its a page not a pages element
				PdfPageBase page = 
					(Document as PdfImportedDocument).Pages.c_XGQ(dictionary);
				obj = ((c_FOA)page).c_DZ;
				c_GMA container = Document.c_OMN; 
				int index = container.c_Q1J(dictionary);
				if(index >= 0) {
					container.c_M5Q(index, obj);
				}
			}
		}

		return obj;
	}

	private c_GLA CreateCrossReferenceStream(long previousXref, long position, out c_ELA reference) {

		// A trailer that is already a c_GLA is reused as the xref stream, with its old Filter and
		// DecodeParms removed. The stream takes the next number and its own entry, so it is listed
		// in itself.
		c_GLA xrefStream = Trailer as c_GLA;
		if(xrefStream == null) {
			xrefStream = new c_GLA();
		}
		else {
			xrefStream.c_EOC("Filter");
			xrefStream.c_EOC("DecodeParms");
		}

		c_VMA index = new c_VMA();

		reference = new c_ELA(NextObjectNumber, 0);
		AddEntry(position, reference);

		long start = 0L, length = 0L;

		int[] widths = new int[] { 1/*always 1*/, 8/*initial*/, 1/*initial*/ };

		// Example: position 70000 gives 3 bytes (at least 65535 and below 0xffffff), Count 40
		// gives 1, and maxGeneration 0 gives 1, so W is [1 3 1].
		widths[1] = Math.Max(GetByteWidth((ulong)position), GetByteWidth((ulong)Count));
		widths[2] = GetByteWidth((ulong)maxGeneration);

		using(MemoryStream data = new MemoryStream(100)) {
			using(BinaryWriter binaryWriter = new BinaryWriter(data)) {
				// Each contiguous run of entries adds a start and length pair to Index and writes
				// its rows, for example runs 0 to 2 and 5 to 6 give Index [0 3 5 2].
				for(; (length = GetSectionLength(ref start)) > 0; ) {					
					index.c_UEC(new c_DLA(start));
					index.c_UEC(new c_DLA(length));
					WriteStreamEntries(binaryWriter, start, length, widths);
					start += length;
				}
				binaryWriter.Flush();
				xrefStream.c_VMD = data.ToArray();
			}
		}

		xrefStream["Index"] = index;
		// Size is Count after the stream's own number was drawn, so it covers every number
		// written.
		xrefStream["Size"] = new c_DLA(Count);
		if(previousXref != 0) {
			xrefStream["Prev"] = new c_DLA(previousXref);
		}
		xrefStream["Type"] = new c_BLA("XRef"); 
		xrefStream["W"] = new c_VMA(widths); 

		if(reader != null) {
			c_XMA readerTrailer = reader.c_MMN;
			// Keys of the source trailer that the stream lacks are copied over, except Filter and
			// DecodeParms.
			foreach(c_BLA current in readerTrailer.c_HOQ) {
				bool present = xrefStream.c_COL(current);
				if(!present && 
					current.c_SBC != "DecodeParms" && 
					current.c_SBC != "Filter") {
					xrefStream[current] = readerTrailer[current];
				}
			}
		}
		PrepareIds(xrefStream);
		xrefStream.c_LMC = false;	//We don't want to crypt the XRef stream.

		
		return xrefStream;
	}

	/// <summary>
	/// The comparisons are strict, so 254 needs 1 byte, 255 needs 2 and 65535 needs 3. Zero gives
	/// 1. Values of uint.MaxValue or more jump to 8 bytes.
	/// </summary>
	private int GetByteWidth(ulong value) {
		int width = 0;

		if(value < uint.MaxValue) {
			if (value < UInt16.MaxValue) {
				if (value < Byte.MaxValue) {
					width = 1;
				}
				else {
					width = 2;
				}
			}
			else if(value < 0xffffff) { //24 bits is useless but spec doesn't disallow it...
				width = 3;
			}
			else { 
				width = 4;
			}
		}
		else { 
			width = 8;
		}
		return width;
	}

	private void WriteStreamEntries(BinaryWriter binaryWriter, long start, long length, int[] widths) {
		// Each row is one type byte followed by two big-endian fields of widths[1] and widths[2]
		// bytes. GetSectionLength ensures every number in the range has an entry.
		for(long c = start; c < start + length; ++c) {
			Entry entry = entries[c];
			binaryWriter.Write((byte)entry.EntryType);
			switch(entry.EntryType) {
				case c_TKA.c_PU.A: //Free entry.
					WriteBigEndian(binaryWriter, entry.Number, widths[1]);
					WriteBigEndian(binaryWriter, entry.Generation, widths[2]);
					break;
				case c_TKA.c_PU.B: //In-use entry.
					WriteBigEndian(binaryWriter, entry.Offset, widths[1]);
					WriteBigEndian(binaryWriter, entry.Generation, widths[2]);
					break;
				case c_TKA.c_PU.C: //Compressed entry.
					WriteBigEndian(binaryWriter, entry.Number, widths[1]);
					WriteBigEndian(binaryWriter, entry.Offset, widths[2]);
					break;
				default:
					throw new PdfDocumentException("Internal error: Undefined object type.");
			}
		}
	}

	/// <summary>
	/// Writes the lowest length bytes, most significant first. For example 0x1234 with length 2
	/// gives 0x12 then 0x34; higher bytes are dropped.
	/// </summary>
	private void WriteBigEndian(BinaryWriter binaryWriter, long value, int length) { 
		for(int shift = length - 1; shift >= 0; --shift) {
			byte b = (byte)((value >> (shift << 3))  & 0xff);
			binaryWriter.Write(b);
		}
	}

	/// <summary>
	/// The trailer itself is never encrypted. When c_DNN.c_LMC is set, an encryption dictionary is
	/// found or created and registered in the container, then filled by c_JCS. ID and Encrypt are
	/// placed in the trailer, with Encrypt set as a direct c_FLA wrapper.
	/// </summary>
	private void PrepareEncryption() {
		PdfDocumentSecurity security = document.Security;
		Trailer.c_LMC = false;
		if(security.c_DNN.c_LMC) {
			c_XMA encryption = EncryptionDictionary;
			
			if(encryption == null) {
				encryption = new c_XMA();
				encryption.c_LMC = false;
				document.c_OMN.c_UEC(encryption);
				c_FLA direct = new c_FLA(encryption);
				Trailer["Encrypt"] = direct;
			}
			security.c_DNN.c_JCS(encryption);
			Trailer["ID"] = security.c_DNN.c_KCS;
			Trailer["Encrypt"] = new c_FLA(encryption);
		}
	}

	private void WriteObjects(c_QMA writer) {

		if(writer == null) {
			throw new ArgumentNullException("writer");
		}
		c_GMA container = DocumentObjects;
		// Incremental saves restart numbering at 1 and drop earlier mappings, so references are
		// renumbered densely from 1.
		if (incrementalUpdate) {
			Count = 1;
			referenceMap = null;
		}
		
		
		PrepareEncryption();

		// c_HNC is read again on each pass, so items added to the container at indices not yet
		// passed are also written. Only items with c_PZO set are written, or all items in
		// incremental mode; the trailer is skipped.
		for(int i = 0; i < container.c_HNC; ++i) {
			c_GMA.c_HMA item = container[i];
			if (item.c_PZO || incrementalUpdate) {
				c_EOA obj = item.c_ZNL;
				if(obj != Trailer) {
					WriteObject(obj, writer);
				}
			}
		}
	}

	private void WriteObjectStreams(c_QMA writer) {

		if(objectStreams != null) {

			// A stream that nothing referenced yet gets its number here. The entry is recorded at
			// the current output position before the stream is written.
			foreach(ObjectStreamEntry item in objectStreams) {
				c_ELA reference = item.Reference;
				if(reference == null) {
					reference = new c_ELA(NextObjectNumber, 0);
					item.Reference = reference;
				}
				document.c_PMN = reference;	//Target.
				if(writer.c_LER().CanSeek && writer.c_RCC != writer.c_BZB) {
					writer.c_RCC = writer.c_BZB;
				}
				AddEntry(writer.c_RCC, reference);
				WriteIndirectObject(item.Stream, reference, writer);
			}
		}
	}

	/// <summary>
	/// The first request for a reference draws a new number with generation 0. Later requests for
	/// the same key return that same mapped reference.
	/// </summary>
	private c_ELA MapReference(c_ELA reference) {
		if(reference == null) {
			return null;
		}
		if(referenceMap == null) {
			referenceMap = new Dictionary<c_ELA, c_ELA>(100);
		}

		c_ELA mapped = referenceMap.ContainsKey(reference) ? referenceMap[reference] : null;
		if(mapped == null) {
			mapped = new c_ELA(NextObjectNumber, 0);
			referenceMap[reference] = mapped;
		}
		return mapped;
	}

	/// <summary>
	/// Searches objectStreams in order, so it expects the stream to have been registered by
	/// AddToObjectStream. The reference is created on first use and stored, so Entry.Number and
	/// WriteObjectStreams reuse it.
	/// </summary>
	private c_ELA GetObjectStreamReference(c_YKA objectStream) {
		int i = 0;
		ObjectStreamEntry entry = null;
		for(int n = objectStreams.Count; i < n; i++) {
				entry = objectStreams[i];
				if(entry.Stream == objectStream) {
					break;
				}
			}
		c_ELA reference = entry.Reference;
		if(reference == null) { 
			reference = new c_ELA(NextObjectNumber, 0);
		}
		entry.Reference = reference;
		return reference;
	}

	internal void WriteObject(c_EOA obj, c_QMA writer) {

		if(writer == null) {
			throw new ArgumentNullException("writer");
		}
		if(obj == null) {
			throw new ArgumentNullException("obj");
		}
		if(obj is c_ONA && 
			((c_ONA)obj).c_LMC == false) {
			return; //don't crypt encryption dictionaries.
		}
		
		c_ELA reference = GetReference(obj); 

		// The c_FKA object becomes the trailer's Root. Under PDF/A-1b or PDF/X-1a:2001 conformance
		// the trailer also gets the security ID.
		if(obj is c_FKA) {
			Trailer["Root"] = reference;
			if(PdfDocument.c_B4M == 
				PdfDocumentConformanceLevel.Pdf_A1B ||
				PdfDocument.c_B4M == 
				PdfDocumentConformanceLevel.Pdf_X1A2001
				) {

				PdfDocumentSecurity security = 
					document.Security;
				Trailer["ID"] = security.c_DNN.c_KCS;
			}
		}

		document.c_PMN = reference;	//Target.
		// Dictionaries follow their c_GCR flag; other objects count as compressible. Streams
		// (c_GLA), c_FKA and c_SJA objects are always written directly.
		bool compressible = 
			obj is c_XMA ? 
				((c_XMA)obj).c_GCR : true;
		bool useObjectStream = 
			(!(obj is c_GLA) &&
			compressible != false &&
			!(obj is c_FKA) &&  
			!(obj is c_SJA)); //No recursion support for sub-streams.

		 
		// Objects go into an object stream only when xref streams are used and the generation is
		// 0.
		if(useObjectStream && 
			 UsesCrossReferenceStream(writer.c_DPL) && 
			 reference.c_UAS == 0) {
			AddToObjectStream(obj, reference, writer); //object will be serialized to an object stream.
			return;
		}
		if(writer.c_LER().CanSeek && writer.c_RCC != writer.c_BZB) {
			writer.c_RCC = writer.c_BZB;
		}
		AddEntry(writer.c_RCC, reference);
		WriteIndirectObject(obj, reference, writer);
		// When the current object stream itself is written directly, it is cleared so the next
		// compressible object starts a new one.
		if(obj == currentObjectStream) {
			//Destroy the container so it will be recreated later.
			currentObjectStream = null;
		}
	}

	private void AddToObjectStream(c_EOA obj, c_ELA reference, c_QMA writer) {
		// A new stream is registered without a reference, which GetReference assigns later. Its
		// entry is recorded before the object is added, and the stream is closed to new objects
		// once c_AAS reaches 100.
		if(currentObjectStream == null) {
			currentObjectStream = new c_YKA(document);
			RegisterObjectStream(writer);
		}
		
		AddEntry(currentObjectStream, reference);
		
		currentObjectStream.c_XYL(obj, reference);
		if(currentObjectStream.c_AAS >= 100) {
			currentObjectStream = null;
		}
	}

	private void RegisterObjectStream(c_QMA writer) {

		ObjectStreamEntry entry = new ObjectStreamEntry(null, currentObjectStream);
		if(objectStreams == null) {
			objectStreams = new List<ObjectStreamEntry>(10);
		}
		objectStreams.Add(entry);
	}

	/// <summary>
	/// Writes the header "N G obj" (for example "5 0 obj"), the object body through c_OBC, an extra
	/// CRLF after c_BLA, c_DLA or c_CLA values, then "endobj".
	/// </summary>
	private void WriteIndirectObject(c_EOA obj, c_ELA reference, c_QMA writer) {

		long position = writer.c_BZB; 
		if(writer.c_LER().CanSeek
			&& writer.c_RCC != position) {
			writer.c_RCC = position;
		}
		
		writer.c_QOB(reference.c_YQL.ToString(CultureInfo.InvariantCulture));
		writer.c_QOB(" ");
		writer.c_QOB(reference.c_UAS.ToString(CultureInfo.InvariantCulture));
		writer.c_QOB(" ");
		writer.c_QOB("obj");
		writer.c_QOB("\r\n");
		obj.c_OBC(writer);

		if(obj as c_BLA != null || obj as c_DLA != null || obj as c_CLA != null) {
			writer.c_QOB("\r\n");
		}
		writer.c_QOB("endobj");
		writer.c_QOB("\r\n");
	}

	private c_XMA GetPagesDictionary() {

		c_XMA pages = null;
			// The Pages value is used as the indexer returns it. A missing value and a
			// non-dictionary value both raise the same format error.
			c_EOA pagesEntry = Catalog["Pages"];
			if(pagesEntry == null) {
				throw new PdfDocumentException("Invalid/Unknown/Unsupported format");
			}
			pages = pagesEntry as c_XMA;
			if(pages == null) {
				throw new PdfDocumentException("Invalid/Unknown/Unsupported format");
			}
			return pages;
	}

	private void WriteCrossReferenceTable(c_QMA writer) {
		
		if(writer == null) {
			throw new ArgumentNullException("writer");
		} 

		long start = 0L; //begin index.
		long length = 0L; //element count.

		// Writes one subsection per run of consecutive entries and stops when GetSectionLength
		// finds nothing more. The last call passes length 0, which WriteTableSection ignores.
		for(; ;) {
			length = GetSectionLength(ref start);
			WriteTableSection(writer, start, length);
			start += length;

			if (length == 0) { //no more elements
				break;
			}
		}
	}

	/// <summary>
	/// Moves start past any gap to the next existing entry, then counts the consecutive run from
	/// there. With entries {0,1,2,5,6} and Count 7: start 0 gives 3, start 3 moves to 5 and gives
	/// 2, and start 7 gives 0. If Count is zero or less, the container size plus one is the upper
	/// bound.
	/// </summary>
	private long GetSectionLength(ref long start) {
		
		long c = 0;
		long n = Count;
		if (n <= 0) {
			n = Document.c_OMN.c_HNC + 1;
		}
		if(start >= n) {
			return c;
		}

		long i = start;
		for(; i < n; ++i) {
			if (entries.ContainsKey(i)) {
				break;
			}
		}
		start = i;
		for(; i < n; ++i) {
			if(!entries.ContainsKey(i)) {
				break;
			}
			++c;
		}
		return c;
	}

	private void WriteTableSection(c_QMA writer, long start, long length) {

		if(writer == null) {
			throw new ArgumentNullException("writer");
		}
		// Empty runs and runs starting at or beyond Count write nothing, not even the subsection
		// header.
		if(length <= 0 || start >= Count) {
			return;
		}
		writer.c_QOB(String.Format("{0} {1}{2}", start, length, "\r\n"));
		for(long c = start; c < start + length; ++c) {
			Entry entry = entries[c];
			String s = 
				FormatEntry(entry.Offset, entry.Generation, entry.EntryType == c_TKA.c_PU.A);
			writer.c_QOB(s);
		}
	}

	/// <summary>
	/// Builds a fixed 20-byte line: a 10-digit offset, a 5-digit generation, f or n, and CRLF. For
	/// example offset 1234, generation 0, in use gives "0000001234 00000 n" followed by CRLF.
	/// </summary>
	internal static string FormatEntry(long offset, long generation, bool free) {
		StringBuilder sb = new StringBuilder();
		sb.Append(offset.ToString("0000000000 "));
		sb.Append(((ushort)generation).ToString("00000 "));
		sb.Append(free ? "f" : "n");
		sb.Append("\r\n");
		return sb.ToString();
	}

	private void WriteTrailer(c_QMA writer, long size, long previousXref) {

		if(writer == null) {
			throw new ArgumentNullException("writer");
		}
		writer.c_QOB("trailer\r\n");
		c_XMA c = Trailer;
		if(previousXref != 0L) {
			c["Prev"] = new c_DLA(previousXref);
		}
		PrepareIds(c);

		// Size comes from the count field. The trailer is then copied into a new c_XMA with c_LMC
		// false before it is written.
		c["Size"] = new c_DLA(count);
		c = new c_XMA(c);
		c.c_LMC = false;
		c.c_OBC((c_GOA)writer);
	}

	private void PrepareIds(c_XMA dictionary) {
		c_VMA ids = Dereference(dictionary["ID"]) as c_VMA;
		if(ids != null) {
			// Each ID string gets mode c_JLA.B and a c_BDS call before being written.
			foreach(c_HLA c in ids) {
				c.c_EDC = c_HLA.c_JLA.B;
				c.c_BDS();
			}
		}
	}

	private void WriteStartXref(c_QMA writer, long startXref) {
		if(writer == null) {
			throw new ArgumentNullException("writer");
		} 
		// startxref is followed by the offset of the xref section, then %%EOF.
		writer.c_QOB("\r\nstartxref\r\n");
		writer.c_QOB(startXref + "\r\n");
		writer.c_QOB("%%EOF\r\n");
	}

	private void WriteHeader(c_QMA writer) {

		byte[] bs = new byte[]{(byte)'%', 0x83, 0x92, 250, 254};
		// The version line is followed by a second line holding the fixed bytes in bs.
		writer.c_QOB("%PDF-");
		String s = GetVersionString(writer.c_DPL);
		writer.c_QOB(s);
		writer.c_QOB("\r\n");
		writer.c_QOB(bs);
		writer.c_QOB("\r\n");
	}

	private String GetVersionString(PdfDocumentBase pdfDocument) {
		if(pdfDocument == null) {
			throw new ArgumentNullException("document");
		}
		// The Version enum's integer value becomes the minor version; for example a value of 4
		// gives "1.4".
		int c = (int)pdfDocument.FileStructure.Version;
		String s = "1." + c;
		return s;
	}

	private bool UsesCrossReferenceStream(PdfDocumentBase pdfDocument) {
		if(pdfDocument == null) {
			throw new ArgumentNullException("document");
		}
		bool b = false;
		// With a reader, the choice follows the source file: an xref stream is used when its
		// trailer is a c_GLA. Without a reader, FileStructure.CrossReferenceType decides.
		if(reader != null) { //At merge or page rebuilding process reader is null.
			b = reader.c_MMN is c_GLA;
		}
		else { //When we create a document from scratch.
			b = pdfDocument.FileStructure.CrossReferenceType == 
				PdfCrossReferenceType.CrossReferenceStream;
		}
		return b;
	}

	public void Dispose() 
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public void Dispose(bool disposing) {

		// Runs only once, since disposed blocks repeat calls. It closes the stream and drops the
		// entries, reader, document and container references.
		if (!disposed) { 
			if(stream != null) {
				stream.Close();
				stream = null;
			}
			if(entries != null) {
				entries.Clear();
				entries = null;
			}
			reader = null;
			catalog = null;
			trailer = null;
			document = null;
			disposed = true;
			objects = null;
		}
	}

	/* Helper class.				*/
	internal class ObjectStreamEntry {
		public c_ELA Reference;
		public c_YKA Stream;

		public ObjectStreamEntry(c_ELA reference, c_YKA objectStream) {
			Reference = reference;
			Stream = objectStream;
		}
	}

}
