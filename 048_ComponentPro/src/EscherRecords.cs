/*
 * Reads, writes and copies the binary drawing records of a document: a blip store whose entries
 * lead to bitmap or metafile image records, drawing and drawing-group records with shape counters,
 * raw data records, and a shape property table. Each record class overrides c_YE7 to parse its
 * body from a stream and c_ZE7 to write the body back in the same field order. c_HBC makes a copy,
 * and c_ZNB drops buffers after the base cleanup. The header c_J5O supplies the body length c_QYB,
 * the type c_RJA and the field c_XBG, which some writers refresh just before output. The property
 * table c_O9A reads all fixed six-byte entries first and the variable data of complex properties
 * afterwards, and it writes them in the same two-pass order.
 */
using ComponentPro.Word;
partial class ComplexProperty : c_H8A {
	/// <summary>
	/// Byte count taken from the property's fixed entry at construction. ReadData uses it to size
	/// the buffer, but the writers use data.Length, so replacing c_GBC changes what is written.
	/// </summary>
	int dataLength;
	byte[] data;

	internal byte[] c_GBC {
		get { return data; }
		set { data = value; }
	}

	internal ComplexProperty (int id, bool isBlip, int length) : base (id, isBlip) {
		dataLength = length;
	}

	/// <summary>
	/// Called only after every fixed entry of the table has been read, because complex data follows
	/// the entry block (see c_O9A.c_TYB).
	/// </summary>
	internal void ReadData (System.IO.Stream stream) {
		data = new byte[dataLength];
		stream.Read (data, 0, dataLength);
	}

	/// <summary>
	/// Writes the six-byte fixed entry. The low bits hold the id, 16384 (0x4000) marks a blip and
	/// 32768 (0x8000) marks complex, which matches the masks in c_O9A.c_TYB. The cast to short
	/// keeps the low 16 bits, so the set top bit goes out unchanged. The four-byte value is the
	/// data length, and the bytes themselves follow later through WriteData.
	/// </summary>
	internal override void c_FOB (System.IO.Stream stream) {
		int flags = c_QZB;
		flags |= c_EM7 ? 16384 : 0;
		flags |= 32768;
		BinaryRecord.c_TKE (stream, (short) flags);
		BinaryRecord.c_KRC (stream, data.Length);
	}

	internal void WriteData (System.IO.Stream stream) {
		stream.Write (data, 0, data.Length);
	}

	/// <summary>
	/// Deep copy: the new object gets its own data array, so changing one buffer leaves the other
	/// unchanged.
	/// </summary>
	internal override c_H8A c_HBC () {
		ComplexProperty copy = new ComplexProperty (c_QZB, c_EM7, dataLength);
		copy.data = new byte[data.Length];
		data.CopyTo (copy.data, 0);
		return copy;
	}
}

/// <summary>
/// One blip store entry. Its c_E8A entry holds the image description, and the image record itself
/// either follows inline (hasBlip) or is reached through the offset c_FK7.
/// </summary>
class BlipStoreEntryRecord : EscherRecord {
	c_E8A entry;
	BlipRecord blip;
	bool hasBlip = false;

	internal BlipStoreEntryRecord () : base (OfficeArtRecordType.H, 2) {
		entry = new c_E8A ();
	}

	/// <summary>
	/// A body longer than 36 bytes means the image record follows the entry inline. Otherwise only
	/// the entry is read, and the image can be fetched later with c_TYB.
	/// </summary>
	protected override void c_YE7 (System.IO.Stream stream) {
		entry.c_TYB (stream);
		if (c_J5O.c_QYB > 36) {
			hasBlip = true;
			blip = EscherRecordHeader.ReadRecord (stream) as BlipRecord;
		}
	}

	/// <summary>
	/// When the image is inline, the entry is written once to reserve its place, its length field
	/// c_XNL is refreshed from GetDataLength, and then the stream seeks back to rewrite the entry.
	/// The position reached after GetDataLength is restored afterwards, so later output continues
	/// from there.
	/// </summary>
	protected override void c_ZE7 (System.IO.Stream stream) {
		int entryPosition = System.Convert.ToInt32 (stream.Position);
		entry.c_FOB (stream);
		if (hasBlip && blip != null) {
			entry.c_XNL = blip.GetDataLength (stream);
			int endPosition = System.Convert.ToInt32 (stream.Position);
			// write general properties again
			stream.Position = entryPosition;
			entry.c_FOB (stream);
			stream.Position = endPosition;
		}
	}

	/// <summary>
	/// Loads an image record stored out of line at offset c_FK7. The caller's stream position is
	/// restored afterwards, so a surrounding read loop is not disturbed.
	/// </summary>
	internal void c_TYB (System.IO.Stream stream) {
		long pos = stream.Position;
		stream.Position = entry.c_FK7;
		blip = EscherRecordHeader.ReadRecord (stream) as BlipRecord;
		stream.Position = pos;
	}

	/// <summary>
	/// Records the current stream position as the image offset and the image length (zero when
	/// there is no blip), for images written out of line.
	/// </summary>
	internal void c_FOB (System.IO.Stream stream) {
		entry.c_FK7 = (int)stream.Position;
		entry.c_XNL = 0;
		if (blip != null) {
			entry.c_XNL = blip.GetDataLength (stream);
		}
	}

	/// <summary>
	/// Builds the image record from an image and its encoded bytes. Emf or Wmf gives a
	/// MetafileBlipRecord. Png or Bmp gives a lossless BitmapBlipRecord, and any other format a
	/// lossy one. The entry's type fields and uid are then copied from the new record.
	/// </summary>
	internal void c_DYB (System.Drawing.Image image, byte[] bytes) {
		BlipRecord newBlip;
		if (IsMetafileFormat (image.RawFormat)) {
			newBlip = new MetafileBlipRecord (bytes, image as System.Drawing.Imaging.Metafile);
		} else {
			bool lossless = IsLosslessFormat (image.RawFormat);
			newBlip = BitmapBlipRecord.FromBytes (bytes, lossless);
		}
		c_J5O.c_XBG = (int)newBlip.c_RJA;
		c_GC7.c_CK7 = (int)newBlip.c_RJA;
		c_GC7.c_DK7 = (int)newBlip.c_RJA;
		c_GC7.c_JB7 = newBlip.c_WB7.ToByteArray ();
		c_GC7.c_ERS = 255;
		c_GC7.c_EK7 = 1;
		Blip = newBlip;
	}

	internal BlipRecord Blip {
		get { return blip; }
		set { blip = value; }
	}

	internal c_E8A c_GC7 {
		get { return entry; }
	}

	internal bool c_MM7 {
		get { return hasBlip; }
		set { hasBlip = value; }
	}

	/// <summary>
	/// True for Emf and Wmf only. The format comes from Image.RawFormat, so it reflects how the
	/// image was loaded.
	/// </summary>
	private bool IsMetafileFormat (System.Drawing.Imaging.ImageFormat format) {
		return (format.Equals (System.Drawing.Imaging.ImageFormat.Emf) || format.Equals (System.Drawing.Imaging.ImageFormat.Wmf)) ? true : false;
	}

	private bool IsLosslessFormat (System.Drawing.Imaging.ImageFormat format) {
		return (format.Equals (System.Drawing.Imaging.ImageFormat.Png) || format.Equals (System.Drawing.Imaging.ImageFormat.Bmp)) ? true : false;
	}

	/// <summary>
	/// Copies the entry, the header and the image record, so the copy shares none of them.
	/// </summary>
	internal override EscherRecord c_HBC () {
		BlipStoreEntryRecord copy = new BlipStoreEntryRecord ();
		copy.hasBlip = hasBlip;
		copy.entry = entry.c_HBC ();
		if (blip != null) {
			copy.blip = (BlipRecord)blip.c_HBC ();
		}
		copy.c_J5O = c_J5O.c_HBC ();
		return copy;
	}
}

partial class BlipStoreContainerRecord : EscherContainerRecord {

	internal BlipStoreContainerRecord () : base (OfficeArtRecordType.B) {
	}

	/// <summary>
	/// The header's c_XBG field is set to the number of children before the base writes, so it
	/// always matches what is written.
	/// </summary>
	protected override void c_ZE7 (System.IO.Stream stream) {
		c_J5O.c_XBG = ChildRecords.Count;
		base.c_ZE7 (stream);
	}
}

partial class RawDataRecord : EscherRecord {
	byte[] data;

	internal byte[] Data {
		get { return data; }
		set { data = value; }
	}

	/// <summary>
	/// Rejects a negative length or one larger than the bytes left in the stream before allocating,
	/// so a corrupt header cannot request an oversized buffer.
	/// </summary>
	protected override void c_YE7 (System.IO.Stream stream) {
		if (c_J5O.c_QYB < 0 || c_J5O.c_QYB > stream.Length - stream.Position) {
			throw new System.Exception ("Invalid record length.");
		}
		data = new byte[c_J5O.c_QYB];
		stream.Read (data, 0, c_J5O.c_QYB);
	}

	protected override void c_ZE7 (System.IO.Stream stream) {
		stream.Write (data, 0, data.Length);
	}

	/// <summary>
	/// Copies the byte array and the header into a new record.
	/// </summary>
	internal override EscherRecord c_HBC () {
		RawDataRecord x = new RawDataRecord ();
		x.data = new byte[data.Length];
		data.CopyTo (x.data, 0);
		x.c_J5O = c_J5O.c_HBC ();
		return x;
	}

	internal override void c_ZNB () {
		base.c_ZNB ();
		data = null;
	}
}

partial class ClientAnchorRecord : RawDataRecord {
	internal ClientAnchorRecord () {
		c_J5O.c_RJA = OfficeArtRecordType.R;
	}
}

partial class ClientDataRecord : RawDataRecord {
	internal ClientDataRecord () {
		c_J5O.c_RJA = OfficeArtRecordType.S;
	}
}

partial class ClientTextboxRecord : EscherRecord {
	int value;

	internal int c_QE7 {
		get { return this.value; }
		set { this.value = value; }
	}

	public ClientTextboxRecord () {
		c_J5O.c_RJA = OfficeArtRecordType.O;
	}

	protected override void c_YE7 (System.IO.Stream stream) {
		value = BinaryRecord.c_SKE (stream);
	}

	protected override void c_ZE7 (System.IO.Stream stream) {
		BinaryRecord.c_KRC (stream, value);
	}

	/// <summary>
	/// MemberwiseClone is enough here because the only own field is an int.
	/// </summary>
	internal override EscherRecord c_HBC () {
		ClientTextboxRecord x = (ClientTextboxRecord)this.MemberwiseClone ();
		return x;
	}
}

partial class DrawingRecord : EscherRecord {
	/// <summary>
	/// Defaults to 1 in the constructor. After a read it holds the stored value until c_HG7
	/// recomputes it.
	/// </summary>
	int shapeCount;
	int lastShapeId;

	internal int DrawingId {
		get { return c_J5O.c_XBG; }
		set { c_J5O.c_XBG = value; }
	}

	internal int ShapeCount {
		get { return shapeCount; }
		set { shapeCount = value; }
	}

	internal int LastShapeId {
		get { return lastShapeId; }
		set { lastShapeId = value; }
	}

	internal DrawingRecord () : base (OfficeArtRecordType.J, 0) {
		shapeCount = 1;
	}

	/// <summary>
	/// Body layout: shape count, then the last shape id, each as a 32-bit value. c_ZE7 writes them
	/// in the same order.
	/// </summary>
	protected override void c_YE7 (System.IO.Stream stream) {
		shapeCount = BinaryRecord.c_SKE (stream);
		lastShapeId = BinaryRecord.c_SKE (stream);
	}

	protected override void c_ZE7 (System.IO.Stream stream) {
		BinaryRecord.c_KRC (stream, shapeCount);
		BinaryRecord.c_KRC (stream, lastShapeId);
	}

	internal override EscherRecord c_HBC () {
		DrawingRecord x = (DrawingRecord)this.MemberwiseClone ();
		return x;
	}
}

class DrawingContainerRecord : EscherContainerRecord {
	DrawingPart attachedData;

	internal DrawingRecord Drawing {
		get { return c_WE7 (typeof (DrawingRecord)) as DrawingRecord; }
	}

	internal ShapeGroupContainerRecord ShapeGroup {
		get { return c_WE7 (typeof (ShapeGroupContainerRecord)) as ShapeGroupContainerRecord; }
	}

	internal DrawingPart DrawingPart {
		get { return attachedData; }
		set { attachedData = value; }
	}

	internal DrawingContainerRecord () : base (OfficeArtRecordType.C) {
	}

	/// <summary>
	/// Depth-first walk: every OfficeArtShapeRecord adds one to shapeCount and raises maxShapeId to
	/// its c_SZW. Nested containers are walked recursively, and a record that is both kinds is
	/// handled by both steps. Example: a group holding shapes with ids 1025 and 1030 plus a nested
	/// group holding id 1027 gives a count of 3 and a maximum of 1030.
	/// </summary>
	static void CountShapes (EscherContainerRecord container, ref int shapeCount, ref int maxShapeId) {
		for (int i = 0; i < container.ChildRecords.Count; i++) {
			EscherRecord x = container.ChildRecords[i] as EscherRecord;
			if (x is OfficeArtShapeRecord) {
				OfficeArtShapeRecord y = x as OfficeArtShapeRecord;
				maxShapeId = System.Math.Max (maxShapeId, y.c_SZW);
				shapeCount++;
			}
			if (x is EscherContainerRecord) {
				CountShapes (x as EscherContainerRecord, ref shapeCount, ref maxShapeId);
			}
		}
	}

	/// <summary>
	/// Refreshes the DrawingRecord counters from the current shape tree. Both the
	/// ShapeGroupContainerRecord and the DrawingRecord children must be present.
	/// </summary>
	internal void c_HG7 () {
		int shapeCount = 0;
		int maxShapeId = 0;
		CountShapes (ShapeGroup, ref shapeCount, ref maxShapeId);
		Drawing.ShapeCount = shapeCount;
		Drawing.LastShapeId = maxShapeId;
	}

	/// <summary>
	/// The base copies the children, while the attached DrawingPart is shared by reference.
	/// </summary>
	internal override EscherRecord c_HBC () {
		DrawingContainerRecord x = (DrawingContainerRecord)base.c_HBC ();
		x.attachedData = attachedData;
		return x;
	}
}

class DrawingGroupRecord : EscherRecord {
	int maxShapeId;
	int shapesSaved;
	int drawingsSaved;
	System.Collections.Generic.List<c_F8A> clusters;

	internal int c_AJ7 {
		get { return drawingsSaved; }
		set { drawingsSaved = value; }
	}

	internal System.Collections.Generic.List<c_F8A> Clusters {
		get { return clusters; }
	}

	internal int c_WH7 {
		get { return shapesSaved; }
		set { shapesSaved = value; }
	}

	internal int c_BJ7 {
		get { return maxShapeId; }
		set { maxShapeId = value; }
	}

	internal DrawingGroupRecord () : base (OfficeArtRecordType.G, 0) {
		clusters = new System.Collections.Generic.List<c_F8A>();
		shapesSaved = 1;
	}

	/// <summary>
	/// The second stored value is one more than the number of cluster entries that follow. Example:
	/// a stored 3 means two c_F8A entries are read. c_ZE7 writes clusters.Count + 1 to keep the
	/// same rule.
	/// </summary>
	protected override void c_YE7 (System.IO.Stream stream) {
		maxShapeId = BinaryRecord.c_SKE (stream);
		int clusterCount = BinaryRecord.c_SKE (stream) - 1;
		shapesSaved = BinaryRecord.c_SKE (stream);
		drawingsSaved = BinaryRecord.c_SKE (stream);
		for (int i = 0; i < clusterCount; i++) {
			clusters.Add (new c_F8A (stream));
		}
	}

	protected override void c_ZE7 (System.IO.Stream stream) {
		BinaryRecord.c_KRC (stream, maxShapeId);
		BinaryRecord.c_KRC (stream, clusters.Count + 1);
		BinaryRecord.c_KRC (stream, shapesSaved);
		BinaryRecord.c_KRC (stream, drawingsSaved);
		for (int i = 0; i < clusters.Count; i++) {
			c_F8A x = clusters[i];
			x.c_FOB (stream);
		}
	}

	/// <summary>
	/// The copy gets a new list, but the c_F8A items in it are the same objects as in the original.
	/// </summary>
	internal override EscherRecord c_HBC () {
		DrawingGroupRecord x = (DrawingGroupRecord)MemberwiseClone ();
		x.clusters = new System.Collections.Generic.List<c_F8A> (clusters.Count);
		for (int i = 0, j = clusters.Count; i < j; i++) {
			x.clusters.Add (clusters[i]);
		}
		return x;
	}
}

class DrawingGroupContainerRecord : EscherContainerRecord {
	internal BlipStoreContainerRecord BlipStore {
		get { return c_WE7 (typeof (BlipStoreContainerRecord)) as BlipStoreContainerRecord; }
	}

	internal DrawingGroupRecord DrawingGroup {
		get { return c_WE7 (typeof (DrawingGroupRecord)) as DrawingGroupRecord; }
	}

	internal DrawingGroupContainerRecord () : base (OfficeArtRecordType.A) {
	}
}

abstract class BlipRecord : EscherRecord {
	protected const int c_CT7 = 16;
	System.Guid uid;
	byte[] hash;

	/// <summary>
	/// The header type minus the fixed base 61464 gives the BlipType. Example: a header type of
	/// 61464 + n maps to BlipType n.
	/// </summary>
	internal BlipType c_RJA {
		get { return (BlipType) ((int)c_J5O.c_RJA - 61464); }
	}

	/// <summary>
	/// Any type without a case here throws. The message concatenates the type with the text as
	/// written, without a space.
	/// </summary>
	internal BlipImageKind ImageKind {
		get {
		    switch (c_RJA) {
		    case BlipType.C:
		        return BlipImageKind.C;
		    case BlipType.D:
		        return BlipImageKind.G;
		    case BlipType.F:
		        return BlipImageKind.E;
		    case BlipType.G:
		        return BlipImageKind.F;
		    case BlipType.H:
		        return BlipImageKind.B;
		    default:
		        throw new System.Exception (c_RJA + "is not supported");
		    }
		}
	}

	internal abstract byte[] c_T0W { get; set; }

	/// <summary>
	/// The SHA-256 of the image bytes is computed on first read and cached in hash. Later reads
	/// return the cached array until the setter replaces it. It stays null while c_T0W is null.
	/// </summary>
	internal byte[] c_HW3 {
		get {
		    if (hash == null && c_T0W != null) {
		        System.Security.Cryptography.SHA256Managed sha = new System.Security.Cryptography.SHA256Managed ();
		        hash = sha.ComputeHash (c_T0W);
		    }
		    return hash;
		}
		set { hash = value; }
	}

	internal System.Guid c_WB7 {
		get { return uid; }
		set { uid = value; }
	}

	/// <summary>
	/// True only for BlipType.H. BitmapBlipRecord uses this after reading to prepend a bitmap file
	/// header.
	/// </summary>
	internal bool c_L0W {
		get { return (c_RJA != BlipType.H) ? false : true; }
	}

	protected BlipRecord () {
	}

	/// <summary>
	/// Reads 16 bytes (c_CT7) and builds a Guid from them with the standard byte-order constructor.
	/// c_ZE7 writers use Guid.ToByteArray, which produces the same order.
	/// </summary>
	protected static System.Guid c_ML7 (System.IO.Stream stream) {
		byte[] bytes = new byte[c_CT7];
		stream.Read (bytes, 0, bytes.Length);
		return new System.Guid (bytes);
	}

	internal abstract System.Drawing.Image c_XYA { get; }

	internal abstract override EscherRecord c_HBC ();
}

class BitmapBlipRecord : BlipRecord {
	const int ColorsUsedOffset = 32;
	const int FileHeaderSize = 14;
	const uint PaletteEntrySize = 4;
	byte[] imageData;

	internal override byte[] c_T0W {
		get { return imageData; }
		set { imageData = value; }
	}
	/// <summary>
	/// Each read decodes a new Image from imageData. The MemoryStream is not closed here, because
	/// an Image built from a stream keeps using that stream.
	/// </summary>
	internal override System.Drawing.Image c_XYA {
		get { 
			System.IO.MemoryStream stream = new System.IO.MemoryStream (imageData);
			return System.Drawing.Image.FromStream (stream, true, false);
		}
	}

	internal BitmapBlipRecord () {
	}

	/// <summary>
	/// Saves the image in its own RawFormat. If the encoder throws for that format, the stream is
	/// written again as PNG.
	/// </summary>
	internal BitmapBlipRecord (System.Drawing.Image image) {
		c_J5O.c_RJA = OfficeArtRecordType.CA;
		c_J5O.c_XBG = 1130;
		c_WB7 = System.Guid.NewGuid ();
		System.IO.MemoryStream stream = new System.IO.MemoryStream ();
		try {
		    image.Save (stream, image.RawFormat);
		} catch {
		    image.Save (stream, System.Drawing.Imaging.ImageFormat.Png);
		}

		imageData = stream.ToArray ();
	}

	static readonly byte[] reservedBytes = new byte[4];
	static readonly byte[] bitmapSignature = new byte[] {
		(byte) 'B', (byte) 'M',
	};

	/// <summary>
	/// Body layout: a 16-byte uid, one skipped byte, then the image bytes. The image length is the
	/// body length minus 17. Example: a body of 1017 bytes gives 1000 image bytes. The bounds check
	/// rejects a negative length or one that would run past the stream end.
	/// </summary>
	protected override void c_YE7 (System.IO.Stream stream) {
		c_WB7 = BlipRecord.c_ML7 (stream);
		stream.ReadByte ();
		int length;
		length = c_J5O.c_QYB - 16 - 1;
		if (length < 0 || length > stream.Length - stream.Position) {
			throw new System.Exception ("Invalid record length.");
		}
		imageData = new byte[length];
		stream.Read (imageData, 0, length);
		if (c_L0W) {
		    AddBitmapFileHeader ();
		}
	}

	/// <summary>
	/// Prepends a 14-byte file header: the 'BM' signature, the total size, four reserved zero bytes
	/// and the offset to the pixels. The offset is the info header size (first uint of the data)
	/// plus 14 plus four bytes per palette colour, with the colour count taken from offset 32.
	/// Example: a 40-byte header with 0 colours gives 54, and with 256 colours gives 1078.
	/// </summary>
	void AddBitmapFileHeader () {
		uint headerSize = System.BitConverter.ToUInt32 (imageData, 0);
		uint colorsUsed = System.BitConverter.ToUInt32 (imageData, ColorsUsedOffset);
		int fileSize = imageData.Length + FileHeaderSize;
		System.IO.MemoryStream stream = new System.IO.MemoryStream ();
		byte[] bytes = System.BitConverter.GetBytes (fileSize);
		stream.Write (bitmapSignature, 0, bitmapSignature.Length);
		stream.Write (bytes, 0, bytes.Length);
		stream.Write (reservedBytes, 0, reservedBytes.Length);
		uint offset = headerSize + FileHeaderSize + colorsUsed * PaletteEntrySize;
		bytes = System.BitConverter.GetBytes (offset);
		stream.Write (bytes, 0, bytes.Length);
		stream.Write (imageData, 0, imageData.Length);
		imageData = stream.ToArray ();
		stream.Close ();
	}

	/// <summary>
	/// Mirrors c_YE7: the uid, one byte written as 255, then imageData exactly as held now.
	/// </summary>
	protected override void c_ZE7 (System.IO.Stream stream) {
		byte[] x = c_WB7.ToByteArray ();
		stream.Write (x, 0, x.Length);
		stream.WriteByte (255);
		stream.Write (imageData, 0, imageData.Length);
	}

	/// <summary>
	/// imageData is copied only when it is not null. The uid is rebuilt from its bytes, and the
	/// header is copied.
	/// </summary>
	internal override EscherRecord c_HBC () {
		BitmapBlipRecord copy = new BitmapBlipRecord ();
		if (imageData != null) {
			copy.imageData = new byte[imageData.Length];
			imageData.CopyTo (copy.imageData, 0);
		}
		copy.c_J5O = c_J5O.c_HBC ();
		byte[] uidBytes = c_WB7.ToByteArray ();
		System.Guid newUid = new System.Guid (uidBytes);
		copy.c_WB7 = newUid;
		return copy;
	}

	internal override void c_ZNB () {
		base.c_ZNB ();
		imageData = null;
	}

	/// <summary>
	/// Wraps already encoded bytes without decoding them. The lossless flag selects the header type
	/// (DA or CA) and the c_XBG value (1760 or 1130).
	/// </summary>
	internal static BitmapBlipRecord FromBytes (byte[] bytes, bool lossless) {
		BitmapBlipRecord blip = new BitmapBlipRecord ();
		if (lossless) {
			blip.c_J5O.c_RJA = OfficeArtRecordType.DA;
			blip.c_J5O.c_XBG = 1760;
		} else {
			blip.c_J5O.c_RJA = OfficeArtRecordType.CA;
			blip.c_J5O.c_XBG = 1130;
		}
		blip.c_WB7 = System.Guid.NewGuid ();
		blip.c_T0W = bytes;
		return blip;
	}
}

class MetafileBlipRecord : BlipRecord {
	int savedSize;
	int boundsLeft;
	int boundsTop;
	int boundsRight;
	int boundsBottom;
	int sizeWidth;
	int sizeHeight;
	BlipCompression compression;
	byte filter;
	byte[] savedData;
	byte[] metafileData;

	internal BlipCompression Compression {
		get { return compression; }
	}
	/// <summary>
	/// Decodes lazily: on first read the bytes are produced from savedData by c_GW3 according to
	/// compression, then cached in metafileData.
	/// </summary>
	internal override byte[] c_T0W {
		get {
		    if (metafileData == null) {
		        metafileData = c_GW3 (compression, savedData);
		    }
		    return metafileData;
		}
		set { metafileData = value; }
	}
	internal byte[] SavedData {
		get { return savedData; }
	}
	internal override System.Drawing.Image c_XYA {
		get { 
			System.IO.MemoryStream stream = new System.IO.MemoryStream (c_T0W);
			return System.Drawing.Image.FromStream (stream, true, false);
		}
	}

	internal MetafileBlipRecord () {
	}

	/// <summary>
	/// Re-records the metafile as EMF through c_EN7, tries compression, and stores the header
	/// bounds. Both size fields are the bounds multiplied by 12700.
	/// </summary>
	internal MetafileBlipRecord (System.Drawing.Imaging.Metafile metafile) {
		c_J5O.c_RJA = OfficeArtRecordType.AA;
		c_J5O.c_XBG = 980;
		c_WB7 = System.Guid.NewGuid ();
		metafileData = c_EN7 (metafile);
		System.Drawing.Rectangle bounds = metafile.GetMetafileHeader ().Bounds;
		if (Compress ()) {
			savedSize = savedData.Length;
			compression = BlipCompression.A;
		} else {
			savedSize = metafileData.Length;
			savedData = metafileData;
			compression = BlipCompression.B;
		}
		boundsLeft = bounds.Left;
		boundsTop = bounds.Top;
		boundsRight = bounds.Right;
		boundsBottom = bounds.Bottom;
		sizeWidth = bounds.Width * 12700;
		sizeHeight = bounds.Height * 12700;
		filter = 254;
	}

	/// <summary>
	/// Uses the given bytes as the metafile data. When metafile is null, nothing is set and every
	/// field keeps its default. The sizes are scaled by 72/96 in integer arithmetic. Example: width
	/// 96 gives 96 × 12700 = 1219200, × 72 = 87782400, / 96 = 914400.
	/// </summary>
	internal MetafileBlipRecord (byte[] bytes, System.Drawing.Imaging.Metafile metafile) {
		if (metafile != null) {
			c_J5O.c_RJA = OfficeArtRecordType.AA;
			c_J5O.c_XBG = 980;
			c_WB7 = System.Guid.NewGuid ();
			metafileData = bytes;
			if (Compress ()) {
				savedSize = savedData.Length;
				compression = BlipCompression.A;
			} else {
				savedSize = metafileData.Length;
				savedData = metafileData;
				compression = BlipCompression.B;
			}
			System.Drawing.Rectangle bounds = metafile.GetMetafileHeader ().Bounds;
			boundsLeft = bounds.Left;
			boundsTop = bounds.Top;
			boundsRight = bounds.Right;
			boundsBottom = bounds.Bottom;
			sizeWidth = bounds.Width * 12700 * 72 / 96;
			sizeHeight = bounds.Height * 12700 * 72 / 96;
			filter = 254;
		}
	}

	/// <summary>
	/// A throwaway bitmap of the bounds' size supplies a device context. A new EMF-only Metafile
	/// records into the memory stream against it, and the source is drawn unscaled into it. The
	/// Graphics objects and the new Metafile are disposed before ToArray, which ends the recording.
	/// </summary>
	internal static byte[] c_EN7 (System.Drawing.Imaging.Metafile metafile) {
		byte[] x = null;
		using (System.IO.MemoryStream stream = new System.IO.MemoryStream ()) {
		    System.Drawing.Rectangle bounds = metafile.GetMetafileHeader ().Bounds;
		    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap (bounds.Width, bounds.Height, metafile.PixelFormat);
		    System.Drawing.Graphics bitmapGraphics = System.Drawing.Graphics.FromImage (bitmap);
		    System.IntPtr hdc = bitmapGraphics.GetHdc ();
		    System.Drawing.Imaging.Metafile met =
		    	new System.Drawing.Imaging.Metafile (stream, hdc, System.Drawing.Imaging.EmfType.EmfOnly);
		    bitmapGraphics.ReleaseHdc (hdc);
		    System.Drawing.Graphics metafileGraphics = System.Drawing.Graphics.FromImage (met);
		    metafileGraphics.DrawImageUnscaled (metafile, bounds);
		    bitmapGraphics.Dispose ();
		    metafileGraphics.Dispose ();
		    met.Dispose ();
		    x = stream.ToArray ();
		}
		return x;
	}

	/// <summary>
	/// MemberwiseClone copies the scalar fields. Then savedData is deep-copied, or, when it is
	/// null, the decoded bytes are. Any exception from that copy is swallowed, so the copy may then
	/// share the source's arrays. The header is copied and the uid rebuilt.
	/// </summary>
	internal override EscherRecord c_HBC () {
		MetafileBlipRecord copy = (MetafileBlipRecord)this.MemberwiseClone ();
		try {
			if (savedData != null) {
				copy.savedData = new byte[savedData.Length];
				savedData.CopyTo (copy.savedData, 0);
			} else {
				copy.metafileData = new byte[c_T0W.Length];
				c_T0W.CopyTo (copy.metafileData, 0);
			}
		} catch {}
		copy.c_J5O = c_J5O.c_HBC ();
		byte[] uidBytes = c_WB7.ToByteArray ();
		copy.c_WB7 = new System.Guid (uidBytes);
		return copy;
	}

	internal override void c_ZNB () {
		base.c_ZNB ();
		savedData = null;
		metafileData = null;
	}

	/// <summary>
	/// Fixed fields come first: the 16-byte uid, eight 32-bit values (saved size, four bounds, two
	/// sizes, data length), then the compression and filter bytes, 50 bytes in all. After the data,
	/// the position is set to start plus the body length, so trailing bytes are skipped. Example:
	/// body 150 with 90 data bytes leaves 10 bytes skipped.
	/// </summary>
	protected override void c_YE7 (System.IO.Stream stream) {
		int start = (int)stream.Position;
		c_WB7 = BlipRecord.c_ML7 (stream);
		savedSize = BinaryRecord.c_SKE (stream);
		boundsLeft = BinaryRecord.c_SKE (stream);
		boundsTop = BinaryRecord.c_SKE (stream);
		boundsRight = BinaryRecord.c_SKE (stream);
		boundsBottom = BinaryRecord.c_SKE (stream);
		sizeWidth = BinaryRecord.c_SKE (stream);
		sizeHeight = BinaryRecord.c_SKE (stream);
		int length = BinaryRecord.c_SKE (stream);
		compression = (BlipCompression)stream.ReadByte ();
		filter = (byte)stream.ReadByte ();
		if (length < 0 || length > stream.Length - stream.Position) {
			throw new System.Exception ("Invalid record length.");
		}
		savedData = new byte[length];
		stream.Read (savedData, 0, length);
		stream.Position = start + c_J5O.c_QYB;
	}

	/// <summary>
	/// Same order as c_YE7. The data length field is written as savedData.Length, so savedData must
	/// be set.
	/// </summary>
	protected override void c_ZE7 (System.IO.Stream stream) {
		byte[] x = c_WB7.ToByteArray ();
		stream.Write (x, 0, x.Length);
		BinaryRecord.c_KRC (stream, savedSize);
		BinaryRecord.c_KRC (stream, boundsLeft);
		BinaryRecord.c_KRC (stream, boundsTop);
		BinaryRecord.c_KRC (stream, boundsRight);
		BinaryRecord.c_KRC (stream, boundsBottom);
		BinaryRecord.c_KRC (stream, sizeWidth);
		BinaryRecord.c_KRC (stream, sizeHeight);
		BinaryRecord.c_KRC (stream, savedData.Length);
		stream.WriteByte ((byte)compression);
		stream.WriteByte (filter);
		stream.Write (savedData, 0, savedData.Length);
	}
	/// <summary>
	/// BlipCompression.A is inflated in 4096-byte chunks until the reader returns zero or less. B
	/// returns the same array unchanged, and any other value throws.
	/// </summary>
	internal static byte[] c_GW3 (BlipCompression method, byte[] data) {
		switch (method) {
		case BlipCompression.A:
		    System.IO.MemoryStream input = new System.IO.MemoryStream (data);
		    ZlibInflater decompressor = new ZlibInflater (input);
		    System.IO.MemoryStream output = new System.IO.MemoryStream ();
		    byte[] buffer = new byte[4096];
		    while (true) {
		        int count = decompressor.c_TYB (buffer, 0, buffer.Length);
		        if (count <= 0) break;
		        output.Write (buffer, 0, count);
		    }
		    input.Close ();
		    return output.ToArray ();
		case BlipCompression.B:
		    return data;
		}
		throw new System.Exception ("Unknown metafile compression method.");
	}

	/// <summary>
	/// True when constructing a ZlibInflater over the data does not throw. Nothing beyond that
	/// constructor is decoded.
	/// </summary>
	bool IsValidCompressedData (byte[] data) {
		bool x = true;
		using (System.IO.MemoryStream stream = new System.IO.MemoryStream (data)) {
		    try {
		    	new ZlibInflater (stream);
		    } catch {
		        x = false;
		    }
		}
		return x;
	}

	/// <summary>
	/// Compresses metafileData with GZipStream. leaveOpen keeps the memory stream usable after
	/// Close, which flushes the compressor. The result counts as compressed only if
	/// IsValidCompressedData accepts it. Otherwise the callers store the bytes uncompressed with
	/// BlipCompression.B.
	/// </summary>
	bool Compress () {
		bool x = false;
		if (metafileData != null) {
			System.IO.MemoryStream stream = new System.IO.MemoryStream ();
			System.IO.Compression.GZipStream compressor = new System.IO.Compression.GZipStream (stream, System.IO.Compression.CompressionMode.Compress, true);
			compressor.Write (metafileData, 0, metafileData.Length);
		    compressor.Close ();
		    savedData = stream.ToArray ();
		    stream.Close ();
		    x = IsValidCompressedData (savedData) ? true : false;
		}
		return x;
	}
}

class ShapeOptionsRecord : EscherRecord {
	public const int c_QN7 = 0x0104;
	public const int c_RN7 = 0x0106;
	public const int c_X53 = 0x0080;
	public const int c_SN7 = 0x0085;
	c_O9A properties;

	/// <summary>
	/// Returns null both when c_QN7 is absent and when that id holds something other than a c_J8A.
	/// </summary>
	internal c_J8A c_NJ7 {
		get { return properties.ContainsKey (c_QN7) ? properties[c_QN7] as c_J8A : null; }
	}

	internal c_J8A c_QE7 {
		get {
		    c_J8A result = null;
		    if (properties.ContainsKey (c_X53)) {
		        result = properties[c_X53] as c_J8A;
		    }
		    return result;
		}
	}

	internal c_O9A c_SMG {
		get { return properties; }
		set { properties = value; }
	}

	internal ShapeOptionsRecord () : base (OfficeArtRecordType.L, 3) {
		properties = new c_O9A ();
	}

	/// <summary>
	/// Clears first, so reading into a reused record cannot leave stale entries. The body length
	/// bounds the table read.
	/// </summary>
	protected override void c_YE7 (System.IO.Stream stream) {
		properties.Clear ();
		properties.c_TYB (stream, c_J5O.c_QYB);
	}

	/// <summary>
	/// The header's c_XBG field is set to the property count before writing, so it matches the
	/// entries written.
	/// </summary>
	protected override void c_ZE7 (System.IO.Stream stream) {
		c_J5O.c_XBG = CountProperties ();
		properties.c_FOB (stream);
	}

	/// <summary>
	/// The copy's table holds the same property objects as the original, added again in the order
	/// Values yields them.
	/// </summary>
	internal override EscherRecord c_HBC () {
		ShapeOptionsRecord copy = new ShapeOptionsRecord ();
		c_H8A property = null;
		foreach (object item in properties.Values) {
		    property = (c_H8A)item;
		    copy.properties.c_JEC (property);
		}
		return copy;
	}

	internal override void c_ZNB () {
		base.c_ZNB ();
		if (properties != null) {
		    properties.Clear ();
		    properties = null;
		}
	}

	/// <summary>
	/// Returns uint.MaxValue when the id is absent or not a c_J8A, so a stored value of
	/// uint.MaxValue looks the same as a missing one.
	/// </summary>
	public uint c_R6W (int id) {
		if (c_SMG.ContainsKey (id)) {
		    c_J8A property = c_SMG[id] as c_J8A;
		    if (property != null) {
		        return property.c_GBC;
		    }
		}
		return uint.MaxValue;
	}

	/// <summary>
	/// The id must hold a ComplexProperty; a simple property at that id makes the cast throw.
	/// </summary>
	public byte[] c_WN7 (int id) {
		if (c_SMG.ContainsKey (id)) {
		    ComplexProperty property = (ComplexProperty)c_SMG[id];
		    return property.c_GBC;
		}
		return null;
	}

	int CountProperties () {
		int count = 0;
		c_H8A property;
		foreach (object item in properties.Values) {
		    property = item as c_H8A;
		    if (property != null) {
		        count++;
		    }
		}
		return count;
	}
}

class c_O9A : OrderedMap<int, c_H8A> {
	public const int c_X53 = 0x0080;
	public const uint c_V53 = 12700;
	public const float c_QD3 = 0.75f;
	public const uint c_ZN7 = 0xff000000;
	public const uint c_AO7 = 0x00080000;
	public const uint c_BO7 = 0x00100010;
	public const uint c_CO7 = 0x00100000;
	public const uint c_DO7 = 0x00200020;
	public const uint c_EO7 = 0x00200000;
	public const uint c_Z5X = 0x00020000;
	public const uint c_FO7 = 0x00010001;

	/// <summary>
	/// Id of the last entry read by c_TYB. It is used to detect ids that come out of order.
	/// </summary>
	int previousId;

	public c_O9A () {
	}

	internal void c_JEC (c_H8A property) {
		Add (property.c_QZB, property);
	}

	/// <summary>
	/// Pass one writes every fixed entry and pass two writes the complex data, the layout c_TYB
	/// expects. Keys above 1000 come from reordered ids and are written from a copy with 1000
	/// subtracted, so the stored entry keeps its key. Returns the number of bytes written.
	/// </summary>
	internal int c_FOB (System.IO.Stream stream) {
		int start = (int) stream.Position;

		c_H8A copy;
		foreach (c_H8A x in Values) {
		    if (x.c_QZB > 1000) {
		        copy = x.c_HBC ();
		        copy.c_QZB -= 1000;
		        copy.c_FOB (stream);
		    } else {
		        x.c_FOB (stream);
		    }
		}

		ComplexProperty y;
		foreach (c_H8A x in Values) {
		    y = x as ComplexProperty;
		    if (y != null) {
		        y.WriteData (stream);
		    }
		}

		return (int) (stream.Position - start);
	}

	/// <summary>
	/// Each entry is a two-byte header (id in the low 14 bits, blip flag 0x4000, complex flag
	/// 0x8000) and a four-byte value. A complex entry's value is its data length, and subtracting
	/// it from end stops the loop before the data block. Example: length 30 with one 12-byte
	/// complex property: end drops to start + 18, which is three entries, and the 12 data bytes are
	/// read afterwards.
	/// </summary>
	internal void c_TYB (System.IO.Stream stream, int length) {
		long end = stream.Position + length;
		byte[] buffer;
		while (stream.Position < end) {
		    buffer = new byte[4];
		    stream.Read (buffer, 0, 2);
		    int header = System.BitConverter.ToInt16 (buffer, 0);
		    int id = header & 0x3fff;
		    bool isBlip = (header & 0x4000) != 0;
		    bool isComplex = (header & 0x8000) != 0;
		    stream.Read (buffer, 0, 4);
		    uint value = System.BitConverter.ToUInt32 (buffer, 0);
		    if (isComplex) {
		        if (value > end - stream.Position) {
		            throw new System.Exception ("Invalid complex property length.");
		        }
		        Add (id, new ComplexProperty (id, isBlip, (int) value));
		        // 这里需要减去读取图片的实际长度, 不然会把后边的属性也读取进来
		        end -= value;
		        previousId = id;
		    } else {
		        // A simple id smaller than the previous one is stored under id + 1000, so it gets
		        // a separate key; c_FOB subtracts the 1000 again when writing.
		        if (id < previousId) {//previousId是上一个指针,如果上一个指针大于这个指针
		            previousId = id;
		            id += 1000;
		        } else {
		            previousId = id;
		        }
		        Add (id, new c_J8A (id, isBlip, value));
		    }
		}

		// Data is read in the order Values yields the complex properties, which must match the
		// order their data was stored after the entries.
		ComplexProperty y;
		foreach (c_H8A xx in Values) {
		    y = xx as ComplexProperty;
		    if (y != null) {
		        y.ReadData (stream);
		    }
		}
	}

	/// <summary>
	/// Selects the properties with ids below 118, leaving out id 4, in the order Values yields
	/// them.
	/// </summary>
	internal System.Collections.Generic.List<c_H8A> c_MO7 () {
		System.Collections.Generic.List<c_H8A> result = new System.Collections.Generic.List<c_H8A> ();
		foreach (c_H8A property in Values) {
		    if (property.c_QZB < 118) {
		        if (property.c_QZB != 4) {
		            result.Add (property);
		        }
		    }
		}
		return result;
	}
}
