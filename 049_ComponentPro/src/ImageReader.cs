using System;
using System.IO;
using System.Windows.Media.Imaging;

// this class gets the image width and height, type and the raw image data given a 
// stream that has an image in it
internal class ImageReader : IDisposable
{
	// the file header bytes for the various image types
	// the different types can be identified by comparing the file header bytes
	private static readonly string GifSignature = "GIF8";

	/// <summary>
	/// The TIFF header puts the value 42 right after the two byte-order bytes; IsTiff compares it
	/// with the third header byte for little-endian files and the fourth for big-endian files.
	/// </summary>
	private const int TiffMagicNumber = 42;

	private Stream stream;

	private bool tiffBigEndian;

	private int height = 0;
	private int width = 0;

	private c_YYA imageType = c_YYA.None;
	private byte[] imageData;
	private float dpi;

	public int Width
	{
		get
		{
			return width;
		}
	}

	public int Height
	{
		get
		{
			return height;
		}
	}

	public c_YYA ImageType
	{
		get
		{
			return this.imageType;
		}
	}

	public System.Drawing.Size Size
	{
		get
		{
			return new System.Drawing.Size(width, height);
		}
	}

	internal byte[] ImageData
	{
		get
		{
			return imageData;
		}
	}

	public c_YYA Format
	{
		get
		{
			return imageType;
		}
	}

	public float Dpi
	{
		get
		{
			return dpi;
		}
	}

	public bool IsMetafile
	{
		get
		{
			// Only the two types chosen inside IsMetafileHeader count as metafiles.
			if ((Format != c_YYA.C) && (Format != c_YYA.G)) {
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Each signature is compared byte by byte from offset 0, and the first mismatch rejects that
	/// format.
	/// </summary>
	private byte[] pngSignature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };
	private byte[] jpegSignature = new byte[] { 255, 216 };
	private byte[] bmpSignature = new byte[] { 66, 77 };
	private byte[] tiffLittleEndianSignature = new byte[] { 73, 73 };
	private byte[] tiffBigEndianSignature = new byte[] { 77, 77 };

	// assumes image stream is positioned at the start of the image
	public ImageReader(Stream imageStream)
	{
		// Every detection step rewinds to position 0, so a stream that cannot both read and seek
		// is rejected before detection starts.
		if (!imageStream.CanRead || !imageStream.CanSeek) {
			throw new ArgumentException("Stream");
		}

		stream = imageStream;

		// an alternative to calling this method would be to pass the image type into the constructor explicitly but 
		// this can lead to inadvertent errors
		DetectImageType();

		if (imageType == c_YYA.None) {
			throw new ArgumentException("The given image stream is either unsupported or not a valid image stream");
		}
	}

	internal ImageReader()
	{
	}

	/// <summary>
	/// Each check after the first runs only while imageType is still None, so the first matching
	/// signature wins and later checks are never tried.
	/// </summary>
	private void DetectImageType()
	{
		// do the reading in the probable order of proportion
		if (IsPng()) {
			imageType = c_YYA.F;
			ReadPngSize();
		}

		if ((imageType == c_YYA.None) && IsJpeg()) {
			imageType = c_YYA.E;
			ReadJpegSize();
		}

		if ((imageType == c_YYA.None) && IsGif()) {
			imageType = c_YYA.D;
			ReadGifSize();
		}

		// Unlike the other checks, IsMetafileHeader sets imageType itself, choosing between the
		// two metafile types.
		if ((imageType == c_YYA.None) && IsMetafileHeader()) {
			ReadMetafileSize();
		}

		if ((imageType == c_YYA.None) && IsIcon()) {
			imageType = c_YYA.H;
			ReadIconSize();
		}

		if ((imageType == c_YYA.None) && IsBmp()) {
			imageType = c_YYA.B;
			ReadBmpSize();
		}

		if ((imageType == c_YYA.None) && IsTiff()) {
			imageType = c_YYA.J;
			ReadTiffSize();
		}

		// The copy always starts at position 0 and spans the whole stream, whatever position the
		// caller left it at.
		if (imageType != c_YYA.None) {
			Rewind();
			imageData = new byte[stream.Length];
			stream.Read(imageData, 0, imageData.Length);
		}
	}

	private bool IsTiff()
	{
		Rewind();

		byte[] header = new byte[4];
		stream.Read(header, 0, header.Length);
		if ((header[0] == tiffLittleEndianSignature[0]) && (header[1] == tiffLittleEndianSignature[1])) {
			if (header[2] == TiffMagicNumber) {
				tiffBigEndian = false;
				return true;
			}
		}
		if ((header[0] == tiffBigEndianSignature[0]) && (header[1] == tiffBigEndianSignature[1])) {
			if (header[3] == TiffMagicNumber) {
				tiffBigEndian = true;
				return true;
			}
		}

		return false;
	}

	// Bitmap file stream
	private bool IsBmp()
	{
		Rewind();

		for (int i = 0; i < bmpSignature.Length; i++) {
			if (bmpSignature[i] != stream.ReadByte()) {
				return false;
			}
		}

		return true;
	}

	private void ReadBmpSize()
	{
		Rewind();

		// After the 14-byte file header comes a 4-byte field that is skipped, so width is read at
		// offset 18 and height at offset 22.
		int fileHeaderSize = 14;
		byte[] fileHeader = new byte[fileHeaderSize];
		stream.Read(fileHeader, 0, fileHeaderSize);

		ReadInt32LittleEndian();

		width = ReadInt32LittleEndian();
		height = ReadInt32LittleEndian();
	}

	// Icon File
	private bool IsIcon()
	{
		Rewind();

		int reserved = ReadWord();
		int type = ReadWord();

		if ((reserved == 0) && (type == 1)) {
			return true;
		}

		return false;
	}

	private bool IsPng()
	{
		Rewind();

		for (int i = 0; i < pngSignature.Length; i++) {
			if (pngSignature[i] != stream.ReadByte()) {
				return false;
			}
		}

		return true;
	}

	private bool IsJpeg()
	{
		Rewind();

		for (int i = 0; i < jpegSignature.Length; i++) {
			if (jpegSignature[i] != stream.ReadByte()) {
				return false;
			}
		}

		return true;
	}

	private bool IsGif()
	{
		Rewind();

		string header = ReadString(6);

		if (header.StartsWith(GifSignature)) {
			return true;
		}

		return false;
	}

	private bool IsMetafileHeader()
	{
		Rewind();

		// for EMF
		if (ReadInt32LittleEndian() == 1) {
			imageType = c_YYA.C;
			return true;
		}

		// for Metafile
		Rewind();
		// 0x9AC6CDD7
		if (ReadInt32LittleEndian() == -1698247209) {
			// WMF file
			imageType = c_YYA.G;
			return true;
		}

		return false;
	}

	/* 
	 * Following are implementations for determining image type / metadata for each individual 
	 * image type
	 * */

	// PNG
	private void ReadPngSize()
	{
		Rewind();

		BitmapImage bitmap = new BitmapImage();

		// SetSource reads from the stream and moves its position; the full copy afterwards rewinds
		// first.
		bitmap.SetSource(stream);

		width = bitmap.PixelWidth;
		height = bitmap.PixelHeight;
	}

	// JPEG Header
	private void ReadJpegSize()
	{
		// orient the image at the right location first
		Rewind();

		BitmapImage bitmap = new BitmapImage();

		bitmap.SetSource(stream);

		width = bitmap.PixelWidth;
		height = bitmap.PixelHeight;
	}

	// GIF
	private void ReadGifSize()
	{
		// No Rewind here: IsGif has just read 6 bytes, so the two little-endian 16-bit values come
		// from offsets 6 and 8.
		width = ReadUInt16LittleEndian();
		height = ReadUInt16LittleEndian();
	}

	private void ReadIconSize()
	{
		Rewind();

		// skip the rest of the fields first
		byte[] header = new byte[6];
		stream.Read(header, 0, header.Length);

		width = stream.ReadByte();
		height = stream.ReadByte();
	}

	private void ReadMetafileSize()
	{
		Rewind();

		if (imageType == c_YYA.C) {
			// EMF
			byte[] header = new byte[16];
			stream.Read(header, 0, header.Length);
			width = ReadInt32LittleEndian();
			height = ReadInt32LittleEndian();
		} else if (ImageType == c_YYA.G) {
			// WMF
			// Read more
			byte[] header = new byte[10];
			stream.Read(header, 0, header.Length);

			width = ReadSignedWord();
			height = ReadSignedWord();
		}
	}

	// TIFF
	private void ReadTiffSize()
	{
		// defines "marker" id 's
		int widthTag = 256;
		int heightTag = 257;

		// read til offset 4
		stream.Position = 4;

		int directoryOffset = tiffBigEndian ? ReadInt32BigEndian() : ReadInt32LittleEndian();

		// An offset outside the stream throws instead of seeking past the end.
		if ((directoryOffset < 0) || (directoryOffset > stream.Length)) {
			// corrupted tiff, expecting a 4 byte section, move on
			throw new Exception("Tiff image file corrupted");
		}

		stream.Position = directoryOffset + 2;

		// read the entries of the first directory
		while (stream.Position < stream.Length) {
			// Each entry is 12 bytes: the tag, a 16-bit field type, a 32-bit count that is ignored,
			// then a 32-bit value.
			int tag = tiffBigEndian ? ReadInt16BigEndian() : ReadUInt16LittleEndian();
			int fieldType = tiffBigEndian ? ReadInt16BigEndian() : ReadUInt16LittleEndian();
			ReadInt32LittleEndian();

			int value = tiffBigEndian ? ReadInt32BigEndian() : ReadInt32LittleEndian();
			if (tiffBigEndian && (fieldType == 3)) {
				// a 16-bit value sits in the first two bytes of the field
				value = (value >> 16) & 0xFFFF;
			}

			if (tag == widthTag) {
				width = value;
			} else if (tag == heightTag) {
				height = value;
			} else {
				// Once height is set, the first tag that is neither width nor height ends the
				// scan; otherwise it runs to the end of the stream.
				if (height != 0) {
					return;
				}
			}
		}
	}

	// returns a 4 byte integer with bytes in big endian ordering
	// network ordered  ie. bytes appear left to right 
	private int ReadInt32BigEndian()
	{
		byte[] buffer = new byte[4];
		stream.Read(buffer, 0, 4);

		return ((int)buffer[0] << 24) + (buffer[1] << 16) + (buffer[2] << 8) + buffer[3];
	}

	// returns a 4 bytes integer with bytes in little-endian ordering 
	private int ReadInt32LittleEndian()
	{
		byte[] buffer = new byte[4];
		stream.Read(buffer, 0, 4);

		// Bytes 01 00 00 00 give 1; a top byte of 128 or more gives a negative result, which is
		// why the metafile check compares with a negative number.
		return (int)buffer[0] + (buffer[1] << 8) + (buffer[2] << 16) + (buffer[3] << 24);
	}

	// returns a 2 byte integer with bytes in big endian ordering
	// network ordered  ie. bytes appear left to right 
	private int ReadInt16BigEndian()
	{
		byte[] buffer = new byte[2];
		stream.Read(buffer, 0, 2);

		return ((int)buffer[0] << 8) + buffer[1];
	}

	// TIFF, GIF: returns a 2 byte integer with bytes in little endian ordering
	private int ReadUInt16LittleEndian()
	{
		byte[] buffer = new byte[2];
		stream.Read(buffer, 0, 2);

		return (int)(buffer[0] | buffer[1] << 8);
	}

	// ICO, WMF
	private int ReadWord()
	{
		int low = stream.ReadByte();
		// + binds tighter than &, so the mask applies to the combined value: bytes 34 12 give
		// 0x1234.
		return low + (stream.ReadByte() << 8) & 0xFFFF;
	}

	private int ReadSignedWord()
	{
		int value = ReadWord();
		// Example: 0xFFFE is 65534, and 65534 - 65536 gives -2.
		if (value > 0x7FFF) {
			value = value - 0x10000;
		}

		return value;
	}

	private string ReadString(int length)
	{
		char[] chars = new char[length];

		for (int i = 0; i < length; i++) {
			// Each byte becomes one char directly, with no text encoding applied.
			chars[i] = (char)stream.ReadByte();
		}

		return new String(chars);
	}

	// rewind image stream to the start
	private void Rewind()
	{
		stream.Position = 0;
	}

	internal static ImageReader FromStream(MemoryStream imageStream)
	{
		return new ImageReader(imageStream);
	}

	internal void Initialize(MemoryStream imageStream, c_YYA type)
	{
	}

	/// <summary>
	/// Disposing also disposes the stream passed to the constructor.
	/// </summary>
	public void Dispose()
	{
		imageData = null;
		if (stream != null) {
			stream.Dispose();
			stream = null;
		}
	}
}

// WMF image reader
internal sealed class WmfImageReader : ImageReader
{
	public WmfImageReader(Stream imageStream)
		: base()
	{
	}

	public WmfBounds GetBounds()
	{
		return null;
	}
}

// no impl at the moment
internal sealed class WmfBounds
{
	public System.Drawing.Rectangle Bounds
	{
		get
		{
			return new System.Drawing.Rectangle();
		}
	}
}
