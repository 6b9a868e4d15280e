/*
 * Replays the EMF+ records of a GDI+ metafile onto a PDF canvas. Graphics.EnumerateMetafile calls
 * the delegate from getCallback once per record. metafileRecordCallback copies the record's bytes
 * into a managed array and lets callRecordLog route embedded GDI records to the base renderer. It
 * then dispatches on the record type to an m_ handler. Object records decode pens, brushes, paths,
 * regions, fonts, images and string formats into objectStack, under the slot given by the low byte
 * of the flags, and later drawing records look them up there by the same slot; Save and
 * BeginContainer records also park canvas states there for Restore and EndContainer. Any exception
 * a handler throws is swallowed, so playback moves on to the next record.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using ComponentPro.Pdf.Graphics;

class EmfPlusRecordRenderer : MetafileRecordRenderer {

	/// <summary>
	/// Bits 8 to 15 of an Object record's flags. m_Object casts the masked value to
	/// EmfPlusObjectType without shifting it, so a type matches only if its enum value already sits
	/// in these bits.
	/// </summary>
	const int AttributeTypeMask		= 0x0000ff00;
	/// <summary>
	/// The low byte of the flags selects an object slot from 0 to 255. GetArgb extracts it, so
	/// flags 0x8003 select slot 3.
	/// </summary>
	const int FlagPointer			= 0x000000ff;	// Index to an object or brush

	/// <summary>
	/// GetParameterWordCountForFlags turns this bit into a per-coordinate width of 2 bytes when set
	/// and 4 bytes when clear. An uncompressed rectangle therefore takes 16 bytes and a compressed
	/// one takes 8.
	/// </summary>
	const int FlagCompressed		= 0x00004000;	// When set, points, point lists, rects and rect lists are saved with 16 bits
	/// <summary>
	/// Tested by isColor. When the bit is set, brushFromData reads an inline 4-byte BGRA color;
	/// when it is clear, it reads a 4-byte slot index. Either way the read advances 4 bytes.
	/// </summary>
	const int FlagColor				= 0x00008000;	// When set, the brush is given as a color
	/// <summary>
	/// getFillMode reuses this same bit: when it is set the fill mode is Winding, and when it is
	/// clear it is Alternate.
	/// </summary>
	const int FlagMatrixOrderPrep	= 0x00002000;	// Append matrix order flag; clear means Prepend


	/// <summary>
	/// Built from the PDF page width in both constructors.
	/// </summary>
	private ComponentPro.Pdf.Graphics.PdfUnitConvertor widthConvertor;

	/// <summary>
	/// Built from the PDF page height in both constructors.
	/// </summary>
	private ComponentPro.Pdf.Graphics.PdfUnitConvertor heightConvertor;

	/// <summary>
	/// Set by the first constructor. callRecordLog compares it with EmfPlusDual to decide whether a
	/// GetDC record starts forwarding GDI records.
	/// </summary>
	MetafileType metafileType;

	/// <summary>
	/// Becomes true after a GetDC record in a metafile that is not EmfPlusDual. It stays true until
	/// a record whose type lies outside 1 to 122 arrives. While it is true, callRecordLog forwards
	/// records to the base renderer and the default branch of the switch does not forward them a
	/// second time.
	/// </summary>
	bool recordingGdiRecords;

	/// <summary>
	/// Holds the custom end-cap path of the most recently decoded pen. PenFromData clears it at the
	/// start of every pen decode, and m_DrawCurve passes its points to Canvas.DrawCurve.
	/// </summary>
	GraphicsPath okPath;

	public override MetafileType MetafileType { get { return metafileType; } }

	/// <summary>
	/// Every handler reaches the object slots and saved states through this accessor, which returns
	/// objectStack.
	/// </summary>
	private MetafileObjectStack EnhMetaPlusStack { 
			
		get { return objectStack;} 
			
	}

	/// <summary>
	/// One table per renderer instance. It maps record slot indices to decoded objects and to the
	/// states returned by Save and BeginContainer.
	/// </summary>
	private MetafileObjectStack objectStack = new MetafileObjectStack();

	/// <summary>
	/// Hands the PDF page size to the base renderer, records the metafile type for callRecordLog,
	/// and builds the width and height convertors from the page's width and height.
	/// </summary>
	public EmfPlusRecordRenderer (System.Drawing.Imaging.MetafileType EnhMetaPlusType, SizeF pdfPageSize) : base(pdfPageSize){

		this.metafileType = EnhMetaPlusType;
		
		this.widthConvertor = new ComponentPro.Pdf.Graphics.PdfUnitConvertor(pdfPageSize.Width);
		
		this.heightConvertor = new ComponentPro.Pdf.Graphics.PdfUnitConvertor(pdfPageSize.Height);

	}
    
    
    /// <summary>
    /// Builds the renderer over an existing parent context and creates the two convertors from the
    /// given size. The metafile type is not assigned here.
    /// </summary>
    public EmfPlusRecordRenderer(MetafileRendererContext parent, SizeF p) : base(parent) {

		this.widthConvertor = new ComponentPro.Pdf.Graphics.PdfUnitConvertor(p.Width);
		this.heightConvertor = new ComponentPro.Pdf.Graphics.PdfUnitConvertor(p.Height);		

	}
	
	/// <summary>
	/// Generates the callback that will be used by Graphics.EnumerateMetafile
	/// </summary>
	/// <returns></returns>
	protected override System.Drawing.Graphics.EnumerateMetafileProc getCallback() {
		// The delegate is bound to this instance, so each record handler shares this renderer's
		// canvas, object stack and GDI-forwarding flag.
		return new System.Drawing.Graphics.EnumerateMetafileProc(this.metafileRecordCallback);
	}

	/// <summary>
	/// Handles one enumerated record: it copies the payload, updates GDI-forwarding mode,
	/// dispatches on the record type, and returns true.
	/// </summary>
	private bool metafileRecordCallback(EmfPlusRecordType recordType, int flags,
										int dataSize, IntPtr recordData,
										PlayRecordCallback callbackData) {

		// The array always has dataSize entries. When recordData is IntPtr.Zero, nothing is copied
		// and the array stays zero-filled, so handlers still get a non-null array.
		byte[] bRecordData = new byte[dataSize];
		
		if (recordData != IntPtr.Zero) {
			Marshal.Copy(recordData, bRecordData, 0, dataSize);
		}

		// This runs before the switch for every record, so recordingGdiRecords is already current
		// when the default branch reads it.
		callRecordLog(recordType, flags, dataSize, recordData, callbackData);
		
		try{
			switch (recordType) {
				case EmfPlusRecordType.Header:
					m_Header(bRecordData, flags);
					break;
				case EmfPlusRecordType.EmfHeader:
					m_EmfHeader(bRecordData);
					break;
				case EmfPlusRecordType.EmfEof:
					m_EndOfFile();
					break;
				// The EMF+ EndOfFile record does nothing. The EmfEof case above instead calls
				// m_EndOfFile, which pops the state that m_EmfHeader pushed.
				case EmfPlusRecordType.EndOfFile:
					break;
				case EmfPlusRecordType.BeginContainer:
					m_BeginContainer(bRecordData, flags);
					break;
				case EmfPlusRecordType.BeginContainerNoParams:
					m_BeginContainerNoParams(bRecordData);
					break;
				case EmfPlusRecordType.Clear:
					m_Clear(bRecordData);
					break;
				case EmfPlusRecordType.DrawArc:
					m_DrawArc(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawBeziers:
					m_DrawBeziers(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawClosedCurve:
					m_DrawClosedCurve(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawCurve:
					m_DrawCurve(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawEllipse:
					m_DrawEllipse(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawImage:
					m_DrawImage(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawImagePoints:
					m_DrawImagePoints(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawLines:
					m_DrawLines(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawPath:
					m_DrawPath(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawPie:
					m_DrawPie(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawRects:
					m_DrawRects(bRecordData, flags);
					break;
				case EmfPlusRecordType.DrawString:
					m_DrawString(bRecordData, flags);
					break;
				case EmfPlusRecordType.FillClosedCurve:
					m_FillClosedCurve(bRecordData, flags);
					break;
				case EmfPlusRecordType.FillEllipse:
					m_FillEllipse(bRecordData, flags);
					break;
				case EmfPlusRecordType.FillPath:
					m_FillPath(bRecordData, flags);
					break;
				case EmfPlusRecordType.FillPie:
					m_FillPie(bRecordData, flags);
					break;
				case EmfPlusRecordType.FillPolygon:
					m_FillPolygon(bRecordData, flags);
					break;
				case EmfPlusRecordType.FillRects:
					m_FillRects(bRecordData, flags);
					break;
				case EmfPlusRecordType.FillRegion:
					m_FillRegion(bRecordData, flags);
					break;
				case EmfPlusRecordType.Object:
					m_Object(bRecordData, flags);
					break;
				case EmfPlusRecordType.MultiplyWorldTransform:
					m_MultiplyWorldTransform(bRecordData, flags);
					break;
				case EmfPlusRecordType.OffsetClip:
					m_OffsetClip(bRecordData);
					break;
				case EmfPlusRecordType.ResetClip:
					m_ResetClip(bRecordData);
					break;
				case EmfPlusRecordType.ResetWorldTransform:
					m_ResetWorldTransform(bRecordData);
					break;
				case EmfPlusRecordType.Restore:
					m_Restore(bRecordData);
					break;
				case EmfPlusRecordType.RotateWorldTransform:
					m_RotateWorldTransform(bRecordData, flags);
					break;
				case EmfPlusRecordType.Save:
					m_Save(bRecordData);
					break;
				case EmfPlusRecordType.ScaleWorldTransform:
					m_ScaleWorldTransform(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetAntiAliasMode:
					m_SetAntiAliasMode(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetClipPath:
					m_SetClipPath(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetClipRect:
					m_SetClipRect(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetClipRegion:
					m_SetClipRegion(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetCompositingMode:
					m_SetCompositingMode(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetCompositingQuality:
					m_SetCompositingQuality(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetInterpolationMode:
					m_SetInterpolationMode(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetPageTransform:
					// PageTransformApplied lives on the canvas, so only the first SetPageTransform
					// record seen by that canvas is applied and every later one is ignored.
					if (!this.Canvas.PageTransformApplied) {
						this.Canvas.PageTransformApplied = true;
						m_SetPageTransform(bRecordData, flags);
					}
					break;
				case EmfPlusRecordType.SetPixelOffsetMode:
					m_SetPixelOffsetMode(bRecordData, flags);
					break;
				case EmfPlusRecordType.SetRenderingOrigin:
					m_SetRenderingOrigin(bRecordData);
					break;
				case EmfPlusRecordType.SetTextContrast:
					m_SetTextContrast(flags);
					break;
				case EmfPlusRecordType.SetTextRenderingHint:
					m_SetTextRenderingHint(flags);
					break;
				case EmfPlusRecordType.EndContainer:
					m_EndContainer(bRecordData);
					break;
				case EmfPlusRecordType.SetWorldTransform:
					m_SetWorldTransform(bRecordData);
					break;
				case EmfPlusRecordType.TranslateWorldTransform:
					m_TranslateWorldTransform(bRecordData, flags);
					break;
				// Record types not handled here go to the base renderer, unless callRecordLog already
				// forwarded them. A false result throws, and the catch below swallows that too.
				default:
					if (!this.recordingGdiRecords && !base.metafileRecordCallback(recordType, flags, dataSize, recordData, callbackData)) {
						throw new Exception("Record not properly implemented");
					}
					break;
			}
		} catch {}
		
		// Returning true for every record keeps the enumeration going, even after a handler threw
		// and the catch swallowed the exception.
		return true;
	}


	/// <summary>
	/// Ignores the record payload. It copies the renderer's pageUnit and pageScale onto the canvas,
	/// but only when they differ from Display and from 1 respectively.
	/// </summary>
	void m_Header(byte[] data, int flags) {
		if (this.pageUnit != GraphicsUnit.Display) {
			this.Canvas.PageUnit = this.pageUnit;
		}
		if (this.pageScale != 1.0f) {
			this.Canvas.PageScale = this.pageScale;
		}
	}

	/// <summary>
	/// Reads the leading header of the EMF payload. It keeps the first rectangle as frame, then
	/// reads past and discards the second rectangle and ten 32-bit fields. From frame it scales and
	/// offsets the canvas so the metafile fits, and then it saves the canvas state.
	/// </summary>
	void m_EmfHeader(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int count = SizeOf.Int32;
		int index = 0;
		// readRectangle reads four 32-bit integers and advances index by 16.
		Rectangle frame = readRectangle(data, ref index);
		readRectangle(data, ref index);
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;
		BitConverter.ToInt32(data, index);
		index += count;

		// topLeft keeps the original origin for the offset computed below. When the origin is not
		// at zero, the frame grows by one unit each way and is moved to the origin.
		System.Drawing.PointF topLeft = (System.Drawing.PointF)frame.Location;
		if (topLeft != System.Drawing.PointF.Empty) {
			frame.Width += 1;
			frame.Height += 1;
			frame.Location = System.Drawing.Point.Empty;	//later we use offset
		}

		GraphicsPath p = new GraphicsPath();
		// On an EMF canvas the target size is the frame's own size, which makes both ratios 1.
		// Otherwise the target size is the page bounds.
		SizeF metasize = this.Canvas.IsEmf ? (SizeF)frame.Size : this.Canvas.PageBounds.Size;

		// The width ratio maps the frame onto the target. For example, a page 600 wide and a frame
		// 300 wide give 2, and equal widths give exactly 1.
		float ratioWidth = metasize.Width == frame.Width ? 1 : metasize.Width / frame.Width;
		// The height ratio is 1 when metasize.Height plus topLeft.Y equals the frame height.
		// Otherwise it is metasize.Height divided by frame.Height.
		float ratioHeight = (metasize.Height + topLeft.Y) == frame.Height ? 1 : metasize.Height / frame.Height;
		PointF offsetTopLeft = PointF.Empty;

		// A negative origin coordinate recomputes that ratio over the extent reduced by the
		// origin. For example, X = -10 with a width of 600 and a frame of 301 gives 590/301. The
		// offset is the negated origin plus 2.
		if (topLeft != System.Drawing.PointF.Empty) {
			if (topLeft.X < 0) {
				ratioWidth = (metasize.Width + topLeft.X) == frame.Width ? 1 : (metasize.Width + topLeft.X) / frame.Width;
			}

			if (topLeft.Y < 0) {
				ratioHeight = (metasize.Height + topLeft.Y) == frame.Height ? 1 : (metasize.Height + topLeft.Y) / frame.Height;
			}
			offsetTopLeft = new PointF(-topLeft.X + 2, -topLeft.Y + 2);
		}
		// Canvas.Transform runs only when neither origin coordinate is negative. With an origin of
		// (5, 5) and a 100 by 100 frame, the frame becomes 101 by 101 and the offset becomes (-3,
		// -3).
		if (topLeft.X >= 0 && topLeft.Y >= 0) {
			this.Canvas.Transform(offsetTopLeft, new SizeF(ratioWidth, ratioHeight));
		}
		// Pushed after the transform, so the RestoreState in m_EndOfFile undoes both this
		// transform and anything applied later.
		m_SaveState();
	}

	void m_SaveState() {
		this.Canvas.SaveState();
	}
	
	void m_EndOfFile() {
		this.Canvas.RestoreState();
	}

	/// <summary>
	/// On an EMF canvas this returns at once, and so does m_EndContainer, which keeps the two calls
	/// paired. The payload holds two 16-byte float rectangles followed by the state index at byte
	/// 32.
	/// </summary>
	void m_BeginContainer(byte[] data, int flags) {
		if (this.Canvas.IsEmf) {
			return;
		}
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		
		int index = 0;
		int count = SizeOf.Float;
		RectangleF dest = readRectangleF(data, ref index, count);
		RectangleF src = readRectangleF(data, ref index, count);
		// The unit is taken from the high byte of the flags.
		GraphicsUnit unit = (GraphicsUnit)((flags >> 8) & 0xff);
		GraphicsContainer container = this.Canvas.BeginContainer(dest, src, unit);

		// readInt32 does not advance index. No later read depends on it here.
		int stackIndex = readInt32(data, ref index);

		// Stores the container under the record's index so that the EndContainer record with the
		// same index can find it.
		EnhMetaPlusStack.SetState(stackIndex, container);
	}

	/// <summary>
	/// The payload is only the 4-byte state index, and the container opens with the canvas's
	/// current settings.
	/// </summary>
	void m_BeginContainerNoParams(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}

		GraphicsContainer container = this.Canvas.BeginContainer();
		int off = 0;
		int index = readInt32(data, ref off);

		EnhMetaPlusStack.SetState(index, container);
	}

	/// <summary>
	/// The payload is a single BGRA color, which is passed to Canvas.Clear.
	/// </summary>
	void m_Clear(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		Color c = readColor(data, ref index);
		this.Canvas.Clear(c);
	}

	/// <summary>
	/// The pen comes from the slot in the flags' low byte. A missing slot, or one holding something
	/// other than a Pen, skips the record. The payload holds the start angle, the sweep angle, and
	/// then a rectangle whose coordinate width follows the compressed bit.
	/// </summary>
	void m_DrawArc(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
	
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;
		
		if (pen != null) {
		
			int count = SizeOf.Float;
		
			int index = 0;
		
			float st = readFloat(data, index, count);
		
			index += count;
		
			float swp = readFloat(data, index, count);
		
			index += count;
		
			// From here on the coordinate width changes. With the compressed bit set, the
			// rectangle takes bytes 8 to 15 instead of 8 to 23.
			count = GetParameterWordCountForFlags(flags);
		
			RectangleF rect = readRectangleF(data, ref index, count);

			this.Canvas.DrawArc(pen, rect, st, swp);
		
		}
	}
	/// <summary>
	/// The payload is a 32-bit point count followed by the points. readPointFArray checks that the
	/// points fit before it allocates.
	/// </summary>
	void m_DrawBeziers(byte[] data, int flags) {
		
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;
		
		if (pen != null) {
			
			int index = 0;
			
			int count = SizeOf.Int32;

			int size = BitConverter.ToInt32(data, index);
			
			index += count;
			
			count = GetParameterWordCountForFlags(flags);

			PointF[] points = readPointFArray(data, ref index, size, count);
			
			this.Canvas.DrawBeziers(pen, points);
		
		}
	}
	
	/// <summary>
	/// The tension is read as a 4-byte float, followed by a point count and the points. The fill
	/// mode is always Winding, whatever the flags hold.
	/// </summary>
	void m_DrawClosedCurve(byte[] data, int flags) {
		
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;

		int index = 0;

		float tens = readFloat(data, index, SizeOf.Int32);
		
		index += SizeOf.Int32;
		
		int size = BitConverter.ToInt32(data, index);
		
		index += SizeOf.Int32;
		
		PointF[] points = readPointFArray(data, ref index, size, GetParameterWordCountForFlags(flags));

		PdfFillMode mode = PdfFillMode.Winding;

		this.Canvas.DrawClosedCurve(pen, points, tens, mode);
	}

	/// <summary>
	/// The payload is a 16-byte header of tension, start offset, segment count and point count,
	/// followed by the points.
	/// </summary>
	void m_DrawCurve(byte[] data, int flags)
	{
		if (data == null)
		{
			throw new ArgumentNullException("data");
		}
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;
		int index = 0;
		float tens = readFloat(data, index, SizeOf.Int32);
		index += SizeOf.Int32;
		int st = BitConverter.ToInt32(data, index);
		index += SizeOf.Int32;
		int nt = BitConverter.ToInt32(data, index);
		index += SizeOf.Int32;
		int size = BitConverter.ToInt32(data, index);
		index += SizeOf.Int32;
		PointF[] points = readPointFArray(data, ref index, size,
										GetParameterWordCountForFlags(flags));
		// The points of the last pen's custom end cap go along with the curve. Null means that pen
		// had no custom end cap.
		PointF[] path = null;
		if (this.okPath != null) {
			path = this.okPath.PathPoints;
		}
		// The start offset and the segment count are passed as read.
		this.Canvas.DrawCurve(pen, points, path, st, nt, tens);
	}

	/// <summary>
	/// Uses the pen from the flags' slot and a single rectangle whose coordinate width follows the
	/// compressed bit.
	/// </summary>
	void m_DrawEllipse(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;
		if (pen != null) {
			int index = 0;
			int count = GetParameterWordCountForFlags(flags);
			RectangleF rect = readRectangleF(data, ref index, count);

			this.Canvas.DrawEllipse(pen, rect);
		}
	}

	/// <summary>
	/// The image comes from the flags' slot. The payload holds an attributes slot index, a
	/// GraphicsUnit, a source rectangle of 4-byte floats, and a destination rectangle whose width
	/// follows the compressed bit.
	/// </summary>
	void m_DrawImage(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		Image img = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Image;
		if (img != null) {
			int index = 0;
			int count = SizeOf.Int32;
			int attrStackIndex = BitConverter.ToInt32(data, index);
			if (attrStackIndex >= 0) {
				EnhMetaPlusStack.GetObject(attrStackIndex);
			}

			index += count;

			int unitPoint = BitConverter.ToInt32(data, index);
			GraphicsUnit unit = (GraphicsUnit)unitPoint;

			index += count;
			count = SizeOf.Float;
			RectangleF srcRect = readRectangleF(data, ref index, count);
			count = GetParameterWordCountForFlags(flags);
			RectangleF destRect = readRectangleF(data, ref index, count);

			MemoryStream ms = null;
			// A Bitmap is re-encoded to PNG and reloaded from that stream before drawing. If the
			// conversion throws, ms is null and the original image is drawn instead.
			if (img is Bitmap) {
				PNGBitmapConverter(img,out ms);
			}

			if (ms != null) {
				img = Image.FromStream(ms);
				this.Canvas.DrawImage(img, destRect, srcRect, unit);
				// The stream is disposed once DrawImage has returned.
				ms.Dispose();
			} else {
				this.Canvas.DrawImage(img, destRect, srcRect, unit);
			}

		}
	}

	/// <summary>
	/// Laid out like m_DrawImage, except that a point count and a list of destination points
	/// replace the destination rectangle.
	/// </summary>
	void m_DrawImagePoints(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		Image img = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Image;
		if (img != null) {
			int index = 0;
			int count = SizeOf.Int32;
			int attrStackIndex = BitConverter.ToInt32(data, index);
			index += count;
			if (attrStackIndex >= 0) {
				EnhMetaPlusStack.GetObject(attrStackIndex);
			}
			int unitPoint = BitConverter.ToInt32(data, index);
			
			index += count;
			GraphicsUnit unit = (GraphicsUnit)unitPoint;
			count = SizeOf.Float;			
			RectangleF srcRect = this.readRectangleF(data, ref index, count);
			// The point count follows the source rectangle. The index advances by count, which at
			// this point is the 4-byte float width, the same width as the integer.
			int size = BitConverter.ToInt32(data, index);
			index += count;
			count = GetParameterWordCountForFlags(flags);
			PointF[] destPoints = this.readPointFArray(data, ref index, size, count);
			bool ok = false;
			int sum = 0;
			// When every destination point is (0, 0), nothing is drawn. Three empty points give
			// sum 3, which equals the length. An empty array gives 0 equal to 0, so it is also
			// skipped.
			for (int i = 0; i < destPoints.Length; i++) {
				if (destPoints[i] == PointF.Empty) {
					sum++;
				}
			}
			if (sum == destPoints.Length) {
				ok = true;
			}
			if (!ok) {
				this.Canvas.DrawImage(img, destPoints, srcRect, unit);
			}
		}
	}


	/// <summary>
	/// The payload is a point count and the points, and the lines are drawn with the pen from the
	/// flags' slot.
	/// </summary>
	void m_DrawLines(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;
		if (pen != null) {
			int index = 0;
			int count = SizeOf.Int32;
			int size = BitConverter.ToInt32(data, index);
			index += count;
			count = GetParameterWordCountForFlags(flags);
			PointF[] points = readPointFArray(data, ref index, size, count);

			this.Canvas.DrawLines(pen, points);
		}
	}

	/// <summary>
	/// The pen slot comes from the first 4 bytes of the payload, while the path slot comes from the
	/// flags. The drawing happens only when both slots hold the expected types.
	/// </summary>
	void m_DrawPath(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int penIndex = BitConverter.ToInt32(data, 0);
		Pen pen = EnhMetaPlusStack.GetObject(penIndex) as Pen;

		GraphicsPath path = EnhMetaPlusStack.GetObject(GetArgb(flags)) as GraphicsPath;
		if (pen != null && path != null) {
			this.Canvas.DrawPath(pen, path);
		}
	}

	/// <summary>
	/// The first float is stored in swp and the second in st, and they reach Canvas.DrawPie in that
	/// same order.
	/// </summary>
	void m_DrawPie(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;
		if (pen != null) {
			int index = 0;
			int count = SizeOf.Float;
			float swp = readFloat(data, index, count);
			index += count;
			float st = readFloat(data, index, count);
			index += count;
			count = GetParameterWordCountForFlags(flags);
			RectangleF rect = readRectangleF(data, ref index, count);
			this.Canvas.DrawPie(pen, rect, swp, st);
		}
	}

	/// <summary>
	/// ensureAvailable checks for count * 4 bytes per rectangle before the array is allocated.
	/// Three uncompressed rectangles need 48 bytes after the count. A count that is too large
	/// throws here, and the dispatcher drops the record.
	/// </summary>
	void m_DrawRects(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		Pen pen = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Pen;
		if (pen != null) {
			int index = 0;
			int count = SizeOf.Int32;
			int size = BitConverter.ToInt32(data, index);
			index += count;
			count = GetParameterWordCountForFlags(flags);
			ensureAvailable(data, index, size, count * 4);
			RectangleF[] al_ = new RectangleF[size];
			for (int i = 0; i < size; i++) {
				RectangleF rect = readRectangleF(data, ref index, count);
				al_[i] = rect;
			}
			this.Canvas.DrawRectangles(pen, al_);
		}
	}

	/// <summary>
	/// The font comes from the flags' slot. The payload holds a brush (an inline color or a slot,
	/// depending on bit 0x8000), a string-format slot where a negative value means none, a
	/// character count, a layout rectangle of 4-byte floats, and UTF-16 text.
	/// </summary>
	void m_DrawString(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int count = 0;
		int size = SizeOf.Float;
		int argb = GetArgb(flags);
		bool faceProblem = false;
		Font font = EnhMetaPlusStack.GetFont(argb);
		Brush brush = this.brushFromData(data, ref count, flags);
		int sf_index = BitConverter.ToInt32(data, count);
		count += SizeOf.Int32;
		StringFormat sf = sf_index >= 0 ? EnhMetaPlusStack.GetObject(sf_index) as StringFormat : null;
		int length = BitConverter.ToInt32(data, count);
		count += SizeOf.Int32;
		RectangleF layoutRect = readRectangleF(data, ref count, size);
		// Each character takes two bytes, so a length of 5 reads 10 bytes.
		char[] chars = System.Text.Encoding.Unicode.GetChars(data, count, length * 2);
		string strText = new string(chars);
		// For complex-script text, the string is first measured with a PDF TrueType font built
		// from the record's font. If that measurement throws, the font is replaced by a fallback
		// face of the same size and style, chosen by right-to-left formatting or by the current
		// face name.
		if (ScriptDetector.IsComplexScript(strText)){
			PdfFont templateFont = new PdfTrueTypeFont(font);
			try{
				templateFont.MeasureString(strText);
			}
			catch{
				if (sf != null && (sf.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0) {
					font = new Font("Times New Roman", font.Size, font.Style);
				}
				if (font.Name.ToLower().Equals("microsoft sans serif")) {
					font = new Font("Arial Unicode MS", font.Size, font.Style);
				}
			}
			// Text containing Devanagari characters is filled as glyph outlines instead of being
			// drawn as text.
			faceProblem = ContainsDevanagariCharacters(strText);
		}
		if (!faceProblem) {
			// A layout rectangle with any NaN component, or a null font, results in no drawing.
			if (sf != null && font != null && this.IsValidRectF(layoutRect)) {
				this.Canvas.DrawString (strText, font, brush, layoutRect, sf);
			} else if (font != null && this.IsValidRectF(layoutRect)) {
				this.Canvas.DrawString(strText, font, brush, layoutRect);
			}
		} else {
			GraphicsPath p = new GraphicsPath();
			// The outlines use font.Size as the em size inside the layout rectangle, and they are
			// filled with the record's brush.
			p.AddString(strText, font.FontFamily, (int)font.Style,
				font.Size, layoutRect, sf);
			this.Canvas.FillPath(brush, p);
			p.Dispose();
		}
	}

	/// <summary>
	/// Does nothing on an EMF canvas, matching m_BeginContainer. Otherwise it ends the container
	/// stored under the index at byte 0.
	/// </summary>
	void m_EndContainer(byte[] data) {
		if (this.Canvas.IsEmf) {
			return;
		}
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = BitConverter.ToInt32(data, 0);
		GraphicsContainer container = EnhMetaPlusStack.TakeState(index)
										as GraphicsContainer;

		this.Canvas.EndContainer(container);
	}

	/// <summary>
	/// The fill mode comes from bit 0x2000. The payload holds a brush, a tension, a point count and
	/// the points.
	/// </summary>
	void m_FillClosedCurve(byte[] data, int flags) {
		FillMode fillMode = getFillMode(flags);
		int index2 = 0;
		Brush brush = this.brushFromData(data, ref index2, flags);
		float s = readFloat(data, index2, SizeOf.Float);
		index2 += SizeOf.Float;
		int count2 = BitConverter.ToInt32(data, index2);
		index2 += SizeOf.Int32;
		int flags2 = GetParameterWordCountForFlags(flags);
		PointF[] points = readPointFArray(data, ref index2, count2, flags2);

		this.Canvas.FillClosedCurve(brush, points,fillMode, s);
	}

	/// <summary>
	/// The payload holds a brush followed by one rectangle whose coordinate width follows the
	/// compressed bit.
	/// </summary>
	void m_FillEllipse(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException ("data");
		}
		int index = 0;
		Brush brush = this.brushFromData(data, ref index, flags);
		int count = GetParameterWordCountForFlags(flags);
		RectangleF rect = readRectangleF(data, ref index, count);
		this.Canvas.FillEllipse (brush, rect);
	}

	/// <summary>
	/// The brush is read even when the slot does not hold a path. The fill happens only when the
	/// slot holds a GraphicsPath.
	/// </summary>
	void m_FillPath(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		GraphicsPath gp = EnhMetaPlusStack.GetObject(GetArgb(flags)) as GraphicsPath;
		int index = 0;
		Brush localBrush = this.brushFromData(data, ref index, flags);
		if (gp != null) {
			this.Canvas.FillPath(localBrush, gp);
		}
	}

	/// <summary>
	/// The payload holds a brush, then two angle floats passed in read order, then a rectangle. The
	/// rectangle's four components are passed separately.
	/// </summary>
	void m_FillPie(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		Brush brush = this.brushFromData(data, ref index, flags);
		int count = SizeOf.Float;
		float swp = readFloat(data, index, count);
		index += count;
		float st = readFloat(data, index, count);
		index += count;
		count = GetParameterWordCountForFlags(flags);
		RectangleF rect = readRectangleF(data, ref index, count);
		
		this.Canvas.FillPie(brush, rect.X, rect.Y, rect.Width, rect.Height, swp, st);
	}

	/// <summary>
	/// The payload holds a brush, a point count and the points, and the polygon is filled through
	/// Canvas.FillPolygon.
	/// </summary>
	void m_FillPolygon(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		Brush brush = this.brushFromData(data, ref index, flags);
		int count = SizeOf.Int32;
		int size = BitConverter.ToInt32(data, index);
		index += count;
		count = GetParameterWordCountForFlags(flags);
		FillMode mode = getFillMode(flags);
		PointF[] points = readPointFArray(data, ref index, size, count);

		this.Canvas.FillPolygon(brush, points);
	}

	/// <summary>
	/// Mirrors m_DrawRects, except that a brush is read at the start instead of a pen coming from
	/// the flags.
	/// </summary>
	void m_FillRects(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		Brush brush = this.brushFromData(data, ref index, flags);
		int count = SizeOf.Int32;
		int size = BitConverter.ToInt32(data, index);
		index += count;
		count = GetParameterWordCountForFlags(flags);
		ensureAvailable(data, index, size, count * 4);
		RectangleF[] rects = new RectangleF[size];
		for (int i = 0; i < size; i++) {
			RectangleF rect = readRectangleF(data, ref index, count);
			rects[i] = rect;
		}

		this.Canvas.FillRectangles(brush, rects);
	}

	/// <summary>
	/// The brush comes from the payload and the region from the flags' slot. The fill happens only
	/// when that slot holds a Region.
	/// </summary>
	void m_FillRegion(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		Brush brush = this.brushFromData(data, ref index, flags);
		Region region = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Region;
		if (region != null) {
			this.Canvas.FillRegion(brush, region);
		}
	}

	/// <summary>
	/// The payload holds six floats forming a matrix. Bit 0x2000 decides whether the matrix is
	/// appended or prepended.
	/// </summary>
	void m_MultiplyWorldTransform(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		int count = SizeOf.Float;
		Matrix matrix = readMatrix(data, ref index, count);
		MatrixOrder mo = readMatrixOrder(flags);
		this.Canvas.MultiplyTransform(matrix, mo);
	}

	/// <summary>
	/// Decodes one graphics object and stores it under the slot in the flags' low byte, where later
	/// records find it. Each decoder starts reading at byte 0 of the payload and advances offset
	/// itself.
	/// </summary>
	void m_Object(byte[] data, int flags){
	if (data == null){ 
		throw new ArgumentNullException("data");
	}
	
	int type = flags & AttributeTypeMask;
	EmfPlusObjectType etype = (EmfPlusObjectType)type; 
	
	int index = GetArgb(flags);
	int offset = 0;
	object obj = null;
	switch (etype){
		case EmfPlusObjectType.Pen:
			obj = this.PenFromData(data, ref offset);
			break;
		case EmfPlusObjectType.Image:
			obj = this.ImageFromData(data, ref offset);
			break;
		case EmfPlusObjectType.Path:
			obj = this.PathFromData(data,ref offset);
			break;
		case EmfPlusObjectType.Region:
			obj = this.RegionFromData(data, ref offset);
			break;
		case EmfPlusObjectType.Font:
			obj = this.FontFromData(data, ref offset);
			break;
		case EmfPlusObjectType.StringFormat:
			obj = this.StringFormatFromData(data, ref offset);
			break;
		case EmfPlusObjectType.Brush:
			obj = this.BrushFromData(data, ref offset);
			break;
	}
	// A null result leaves whatever the slot held before. This covers an object type with no case
	// above, an image of type 0, and a brush of an unknown type.
	if (obj != null) {
			EnhMetaPlusStack.SetObject(index, obj);
	}

}	

	/// <summary>
	/// Moves the current clip by the two float offsets in the payload.
	/// </summary>
	void m_OffsetClip(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		int count = SizeOf.Float;
		float x = readFloat(data, index, count);
		index += count;
		float y = readFloat(data, index, count);
		index += count;
		
		this.Canvas.TranslateClip(x, y);
	}

	void m_ResetClip(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		this.Canvas.ResetClip();
	}

	void m_ResetWorldTransform(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		this.Canvas.ResetTransform();
	}

	/// <summary>
	/// Restores the canvas to the state that the Save record stored under the same index.
	/// </summary>
	void m_Restore(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = BitConverter.ToInt32(data, 0);
		GraphicsState gs = EnhMetaPlusStack.TakeState(index) as GraphicsState;

		this.Canvas.Restore(gs);
	}

	/// <summary>
	/// The payload holds one float angle, and bit 0x2000 chooses the order.
	/// </summary>
	void m_RotateWorldTransform(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		int count = SizeOf.Float;
		float angle = readFloat(data, index, count);
		MatrixOrder mo = readMatrixOrder(flags);
		this.Canvas.RotateTransform(angle, mo);
	}

	/// <summary>
	/// The state returned by Canvas.Save is kept under the record's index until the Restore record
	/// with that index takes it.
	/// </summary>
	void m_Save(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException ("data");
		}
		int index = BitConverter.ToInt32(data, 0);
		EnhMetaPlusStack.SetState(index, this.Canvas.Save());
	}

	/// <summary>
	/// The payload holds the x and y scale factors as floats, and bit 0x2000 chooses the order.
	/// </summary>
	void m_ScaleWorldTransform(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		int count = SizeOf.Float;
		float sx = readFloat(data, index, count);
		index += count;
		float sy = readFloat(data, index, count);
		index += count;
		MatrixOrder o = readMatrixOrder(flags);
		
		this.Canvas.ScaleTransform(sx,sy, o);
	}


	void m_SetAntiAliasMode(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
	}

	/// <summary>
	/// The combine mode comes from bits 8 to 15 and the path from the low byte. For example, flags
	/// 0x0105 give combine mode 1 with the path in slot 5.
	/// </summary>
	void m_SetClipPath(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		CombineMode combine = getCombineMode(flags);
		GraphicsPath gp = EnhMetaPlusStack.GetObject(
			GetArgb(flags)) as GraphicsPath;
		if (gp != null) {
			this.Canvas.IntersectClip(gp, combine);
		}
	}

	/// <summary>
	/// The rectangle is always read as 4-byte floats, whatever the compressed bit holds, and it is
	/// then combined using the mode from bits 8 to 15.
	/// </summary>
	void m_SetClipRect(byte[] data, int flags)
	{
		if (data == null)
		{
			throw new ArgumentNullException("data");
		}
		int index = 0;
		int count = SizeOf.Float;
		RectangleF clipRect = readRectangleF(data, ref index, count);
		CombineMode combine = getCombineMode(flags);
		this.Canvas.IntersectClip(clipRect, combine);
	}

	/// <summary>
	/// Combines the current clip with the region in the flags' slot, using the mode from bits 8 to
	/// 15. A slot that does not hold a Region is ignored.
	/// </summary>
	void m_SetClipRegion(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		CombineMode combine = getCombineMode(flags);
		Region r = EnhMetaPlusStack.GetObject(GetArgb(flags)) as Region;
		if (r != null) {
			this.Canvas.IntersectClip(r, combine);
		}
	}

	void m_SetCompositingMode(byte[] data, int flags) {}

	void m_SetCompositingQuality(byte[] data, int flags){}

	void m_SetInterpolationMode(byte[] data, int flags) {}

	/// <summary>
	/// The whole flags value is cast to a unit, and the scale float is read from byte 0. World
	/// leaves the canvas unchanged, Point is kept as it is, and any other unit becomes Pixel. For
	/// example, Millimeter becomes Pixel with the scale as read.
	/// </summary>
	void m_SetPageTransform(byte[] data, int flags){
	if (data == null){
		throw new ArgumentNullException("data");
	}
	GraphicsUnit unit = (GraphicsUnit)flags;
	float scale = BitConverter.ToSingle(data, 0);

	if (unit != GraphicsUnit.World){
		this.Canvas.PageUnit = unit == GraphicsUnit.Point ? unit : GraphicsUnit.Pixel;
		this.Canvas.PageScale = scale;
	}
}

	void m_SetPixelOffsetMode(byte[] data, int flags) {}
	/// <summary>
	/// The payload holds two 32-bit integers, x and then y.
	/// </summary>
	void m_SetRenderingOrigin(byte[] data) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		int xPoint = SizeOf.Int32;
		int x = BitConverter.ToInt32(data, index);
		index += xPoint;
		int y = BitConverter.ToInt32(data, index);
		Point pt = new Point(x, y);
		this.Canvas.SetRenderingOrigin(pt);
	}

	void m_SetTextContrast(int flags) { }
	/// <summary>
	/// The whole flags value is cast to a hint and set directly on the canvas's native Graphics.
	/// </summary>
	void m_SetTextRenderingHint(int flags) {
		TextRenderingHint hint = (TextRenderingHint)flags;
		this.Canvas.NativeGraphics.TextRenderingHint = hint;
	}

	/// <summary>
	/// The payload holds six floats, which replace the world transform outright.
	/// </summary>
	void m_SetWorldTransform(byte[] data) {
		int index = 0;
		int count = SizeOf.Float;
		Matrix matrix = readMatrix(data, ref index, count);
		this.Canvas.WorldTransform = matrix;
	}


	/// <summary>
	/// The payload holds the x and y offsets as floats, and bit 0x2000 chooses the order.
	/// </summary>
	void m_TranslateWorldTransform(byte[] data, int flags) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int index = 0;
		int count = SizeOf.Float;
		float x = readFloat(data, index, count);
		index += count;
		float y = readFloat(data, index, count);
		index += count;
		MatrixOrder mo = readMatrixOrder(flags);
		this.Canvas.TranslateTransform(x, y, mo);
	}

	/// <summary>
	/// The payload starts with a leading word kept as pendata, a word that is skipped, the pen-data
	/// flags, a skipped unit word, and the width. Optional fields then follow in the order of the
	/// flag tests below, and the brush comes last. Each field is read only if its flag is set, so
	/// this test order must match the data layout.
	/// </summary>
	private Pen PenFromData(byte[] data, ref int offset) {
	if (data == null)
	{
		throw new ArgumentNullException("data");
	}
	// Cleared first, so that a pen without a custom end cap does not inherit the cap path of the
	// previous pen.
	this.okPath = null;
	Pen pen = null;
	int pendata = BitConverter.ToInt32(data, offset);

	offset += SizeOf.Int32;
	offset += SizeOf.Int32;

	int count = SizeOf.Float ;
	int penType = BitConverter.ToInt32(data, offset);
	offset += SizeOf.Int32;
	EnhMetaPlusPenType t = (EnhMetaPlusPenType)penType;
	offset += SizeOf.Int32;
	float width = readFloat(data, offset, count);
	offset += count;
	// The color starts out empty because the pen's brush, read at the end, supplies its color.
	pen = new Pen(Color.Empty, width);
	if ((t & EnhMetaPlusPenType.TRANSFORM) != 0) {
		Matrix matrix = readMatrix(data, ref offset, SizeOf.Float);
		pen.Transform = matrix;
	}
	if ((t & EnhMetaPlusPenType.STARTCAP) != 0) {
		int startCapValue = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		LineCap startCap = (LineCap)startCapValue;
		pen.StartCap = startCap;
	}
	if ((t & EnhMetaPlusPenType.ENDCAP) != 0) {
		int endCapValue = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		LineCap endCap = (LineCap)endCapValue;
		pen.EndCap = endCap;
	}
	if ((t & EnhMetaPlusPenType.JOIN) != 0) {
		int joinValue = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		LineJoin joinValue2 = (LineJoin)joinValue;
		pen.LineJoin = joinValue2;
	}
	if ((t & EnhMetaPlusPenType.MITERLIMIT) != 0) {
		float limit = BitConverter.ToSingle(data, offset);
		offset += SizeOf.Float;
		pen.MiterLimit = limit;
	}
	if ((t & EnhMetaPlusPenType.LINESTYLE) != 0) {
		int lineStyleValue2 = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		DashStyle lineStyle = (DashStyle)lineStyleValue2;
		pen.DashStyle = lineStyle;
	}
	if ((t & EnhMetaPlusPenType.DASHEDCAP) != 0) {
		DashCap cap = (DashCap)BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		pen.DashCap = cap;
	}
	if ((t & EnhMetaPlusPenType.DASHOFFSET) != 0) {
		float offsetValue = BitConverter.ToSingle(data, offset);
		offset += SizeOf.Float;
		pen.DashOffset = offsetValue;
	}
	if ((t & EnhMetaPlusPenType.DASHPATTERN) != 0) {
		float[] dashPattern = this.readFloatArray(data, ref offset, SizeOf.Float);
		pen.DashPattern = dashPattern;
	}
	if ((t & EnhMetaPlusPenType.PENALIGNMENT) != 0) {
		PenAlignment alignment = (PenAlignment)BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		pen.Alignment = alignment;
	}
	if ((t & EnhMetaPlusPenType.COMPOUNDLINE) != 0) {
		float[] floatValues = this.readFloatArray(data, ref offset, SizeOf.Float);
		pen.CompoundArray = floatValues;
	}
	// The custom start cap is skipped by its byte size, and only the offset moves.
	if ((t & EnhMetaPlusPenType.CUSTOMSTARTCAP) != 0) {
		int customCapSize = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		offset += customCapSize;
	}
	// Four words are skipped and the end-cap value is read at the fifth. The offset then steps
	// forward 4 bytes at a time until it reaches a word equal to pendata, and the cap path is read
	// from that point. If no such word exists, BitConverter throws at the end of the array and the
	// record is dropped.
	if ((t & EnhMetaPlusPenType.CUSTOMENDCAP) != 0){
		BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		offset += SizeOf.Int32;
		offset += SizeOf.Int32;
		offset += SizeOf.Int32;
		LineCap value = (LineCap)BitConverter.ToInt32(data, offset);
		int n;
		do{
			offset += SizeOf.Int32;
			n = BitConverter.ToInt32(data, offset);
		}while(n != pendata);
		// The pen flags are passed as the path flags, so their compressed bit decides the width of
		// the cap's coordinates.
		GraphicsPath cap = getGraphicsPath(data, ref offset, (int)t);
		this.okPath = new GraphicsPath(cap.PathPoints,cap.PathTypes);
		pen.Width = width;
		pen.EndCap = value;
	}

	// BrushFromData skips its own leading word before reading the brush type.
	Brush brush = this.BrushFromData(data, ref offset);
	pen.Brush = brush;
	return pen;
	}


	/// <summary>
	/// Reads a cap path at offset. It skips one word, reads the point count, and skips another
	/// word. It then reads the points and one type byte per point, and leaves offset just after the
	/// type bytes.
	/// </summary>
	GraphicsPath getGraphicsPath(byte[] data, ref int offset, int flags) {
		GraphicsPath gp = null;
		PointF[] points = null;
		int pointSize = 0;
		offset += SizeOf.Int32;
		pointSize = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		BitConverter.ToInt32(data, offset);
		// This checks for pointSize bytes, one per point, after the skipped word. readPointFArray
		// separately checks that the coordinates fit.
		ensureAvailable(data, offset + SizeOf.Int32, pointSize, 1);
		points = new PointF[pointSize];
		offset += SizeOf.Int32;
		points = readPointFArray(data, ref offset, pointSize, GetParameterWordCountForFlags(flags));
		byte[] datagram = new byte[pointSize];
		Array.Copy(data, offset, datagram, 0, pointSize);
		gp = new GraphicsPath(points, datagram);
		offset += pointSize;
		return gp;
	}

	/// <summary>
	/// Skips a leading word and reads the image type. Type 0 returns null. A bitmap with non-zero
	/// width, height and stride is rebuilt from its raw pixel rows. Any other bitmap, and any
	/// metafile, is decoded from its bytes by Image.FromStream.
	/// </summary>
	private Image ImageFromData(byte[] data, ref int offset)
	{
		if (data == null)
		{
			throw new ArgumentNullException("data");
		}
		offset += SizeOf.Int32;
		int n = SizeOf.Int32;
		Image img = null;
		int type = BitConverter.ToInt32(data, offset);
		offset += n;
		EnhMetaPlusImageDataType t = (EnhMetaPlusImageDataType)type;
		if ((int)t == 0)
		{
			return img;
		}
		bool isBitmap = false;
		int length = 0;
		if (t == EnhMetaPlusImageDataType.Bitmap)
		{
			int width = BitConverter.ToInt32(data, offset);
			offset += n;
			int height = BitConverter.ToInt32(data, offset);
			offset += n;
			int stride = BitConverter.ToInt32(data, offset);
			offset += n;
			int bitsPerPixel = BitConverter.ToInt32(data, offset);
			// The value is cast directly to a PixelFormat, so it must be a PixelFormat value
			// rather than a plain bit count.
			PixelFormat format = (PixelFormat)bitsPerPixel;
			offset += n;
			isBitmap = width != 0 && height != 0 && stride != 0;
			offset += SizeOf.Int32;
			if (isBitmap)
			{
				// Each row must fit in the stride. A width of 100 at 32 bits per pixel needs a
				// stride of at least 400. Negative sizes are also rejected before any allocation
				// happens.
				if (width < 0 || height < 0 || stride < 0 ||
					(long)width * Image.GetPixelFormatSize(format) > (long)stride * 8)
				{
					throw new ArgumentOutOfRangeException("data");
				}
				// height rows of stride bytes must remain in data. For example, 50 rows of 400
				// bytes need 20000 bytes from offset.
				ensureAvailable(data, offset, height, stride);
				length = stride * height;
				byte[] bytes = new byte[length];
				Array.Copy(data, offset, bytes, 0, length);
				// A temporary Bitmap is built over this unmanaged buffer and copied, so the buffer
				// can be freed afterwards.
				IntPtr ptr = Marshal.AllocHGlobal(length);
				try {
					Marshal.Copy(bytes, 0, ptr, length);
					using (Bitmap view = new Bitmap(width, height, stride, format, ptr )) {
						img = new Bitmap(view);
					}
				} finally {
					Marshal.FreeHGlobal(ptr);
				}
			}
			else
            {
				// Non-raw bitmap data takes up the rest of the payload.
				length = data.Length - offset;
			}
		}
		else if (t == EnhMetaPlusImageDataType.Metafile)
		{
			// One word is skipped and the next gives the metafile's byte length.
			offset += SizeOf.Int32;
			length = BitConverter.ToInt32(data, offset);
			offset += SizeOf.Int32;
		}
		if (!isBitmap)
		{
			// The stream wraps the payload array in place. It is not disposed here, because a GDI+
			// image loaded from a stream reads from that stream during its lifetime.
			MemoryStream ms = new MemoryStream(data, offset, length);
			img = Image.FromStream(ms);
		}
		return img;
	}

	/// <summary>
	/// Skips a leading word and reads the point count and the path flags. The flags give the fill
	/// mode (bit 0x2000) and the coordinate width (bit 0x4000). A count of zero or less yields an
	/// empty path with that fill mode.
	/// </summary>
	private GraphicsPath PathFromData(byte[] data,ref int offset) {

		if (data == null) {
			throw new ArgumentNullException ("data");
		}
		offset += SizeOf.Int32;
		GraphicsPath path = null;
		int count = SizeOf.Float;
		int pointSize = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		int flags = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		FillMode mode = getFillMode(flags);
		if (pointSize > 0) {
			count = GetParameterWordCountForFlags(flags);
			PointF[] points = readPointFArray(data, ref offset, pointSize, count);
			byte[] datagram = new byte[pointSize];
			Array.Copy(data, offset, datagram, 0, pointSize);
			path = new GraphicsPath(points, datagram);
			offset += pointSize;
			// The type bytes are padded to a 4-byte boundary. Five points use 5 type bytes plus 3
			// padding bytes, so the offset moves by 8.
			int rem = pointSize % 4;
			if (rem > 0) {
				offset += (4 - rem);
			}
		} else {
			path = new GraphicsPath();
		}

		path.FillMode = mode;
		return path;
	}

	/// <summary>
	/// Reads a node count and halves it to get the number of combine modes, then reads that many
	/// modes into the array from the back to the front. It next reads the first node and folds each
	/// further node into the running region with the next mode.
	/// </summary>
	private Region RegionFromData(byte[] data, ref int offset){
	
		if (data == null) {
			throw new ArgumentNullException ("data");
		}
		Region region = null;
		offset += SizeOf.Int32;
		int count = SizeOf.Int32;

		int numRegion = BitConverter.ToInt32(data, offset);

		offset += count;
		numRegion = numRegion / 2;
		ensureAvailable(data, offset, numRegion, count);
		CombineMode[]modes = new CombineMode[numRegion];
		for (int i = 0; i < numRegion; i++) {
			int cliMode = BitConverter.ToInt32(data, offset);
			offset += count ;
			CombineMode r = (CombineMode)cliMode;
			// With a node count of 5, two modes m0 and m1 are read and stored as [m1, m0]. The
			// result is (A m1 B) m0 C.
			modes[modes.Length - 1 - i] = r;	//more regions from right to left
		}
		region = this.RegionNodeFromData(data, ref offset, count);

		// Combining stops early once the payload runs out, even if some modes remain.
		if (offset < data.Length && modes.Length > 0) {
			for (int k = 0; k < modes.Length; k++) {
				if (offset >= data.Length) {
					break;
				}
				CombineMode comb = modes[k];
				Region augReg = this.RegionNodeFromData(data, ref offset, count);
				region = this.PerformRegionOperation(region, augReg, comb);
			}
		}
		return region;
	}
		

	/// <summary>
	/// The payload holds a leading word, the em size, the unit, the style, a skipped word, the name
	/// length in characters, and the UTF-16 face name.
	/// </summary>
	private Font FontFromData(byte[] data, ref int offset) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		offset += SizeOf.Int32 ;
		int count = SizeOf.Float;
		float emSize = readFloat(data, offset, count);
		offset += count;
		// The em size is divided by the canvas's page scale. A size of 12 with a scale of 2
		// becomes 6.
		emSize = emSize / this.Canvas.PageScale;
		int unit = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;

		GraphicsUnit gu = (GraphicsUnit)unit;
		int style = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;

		FontStyle font = (FontStyle)style;
		offset += SizeOf.Int32;
		int lengths = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		// The length is in UTF-16 characters, so it is doubled to give bytes. Eight characters
		// read 16 bytes.
		int size = (lengths << 1);
		char[] charValues = Encoding.Unicode.GetChars(data, offset, size);
		offset += size;
		string strValues = new string(charValues);

		Font f = new Font(strValues, emSize, font, gu);
		return f;
	}

	/// <summary>
	/// Reads the fields in a fixed order: flags, a skipped word, alignment, line alignment, digit
	/// substitution, culture, first tab offset, hotkey prefix, 12 skipped bytes, trimming, then the
	/// tab-stop and range counts. The tab stops and the ranges follow, in that order.
	/// </summary>
	private StringFormat StringFormatFromData(byte[] data, ref int offset) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		offset += SizeOf.Int32;
		int count = SizeOf.Int32;
		int flagValue = BitConverter.ToInt32(data, offset);
		offset += count;
		StringFormatFlags stringflags = (StringFormatFlags)flagValue;
		StringFormat stringFormat = new StringFormat(stringflags);
		offset += count;
		flagValue = BitConverter.ToInt32(data, offset); // alignment
		offset += count;
		StringAlignment alignment = (StringAlignment)flagValue;
		stringFormat.Alignment = alignment;
		flagValue = BitConverter.ToInt32(data, offset); // line alignment
		offset += count;
		StringAlignment lineAlignment = (StringAlignment)flagValue;
		stringFormat.LineAlignment = lineAlignment;
		flagValue = BitConverter.ToInt32(data, offset);	// digitalSubstitution
		offset += count;
		StringDigitSubstitute digitalSubsitution = (StringDigitSubstitute)flagValue;		
		// Only the low 16 bits are used as the culture for digit substitution.
		int cultureValue = (BitConverter.ToInt32(data, offset) & 0xffff);
		offset += count;
		stringFormat.SetDigitSubstitution(cultureValue, digitalSubsitution);
		float firstTabOffset = BitConverter.ToSingle(data, offset);
		offset += SizeOf.Float;
		flagValue = BitConverter.ToInt32(data, offset);
		offset += count;
		HotkeyPrefix prefix = (HotkeyPrefix)flagValue;
		stringFormat.HotkeyPrefix = prefix;
		offset += 12;
		flagValue = BitConverter.ToInt32(data, offset);
		offset += count;
		StringTrimming triming = (StringTrimming)flagValue;
		stringFormat.Trimming = triming;

		int numTabStops = BitConverter.ToInt32(data, offset);
		offset += count;
		int numRanges = BitConverter.ToInt32(data, offset);
		offset += count;


		if (numTabStops > 0) {
			// Each tab stop is a 4-byte float, and the count is checked against the payload before
			// the array is allocated.
			ensureAvailable(data, offset, numTabStops, SizeOf.Float);
			float[] tabStops = new float[numTabStops];
			for (int i = 0; i < numTabStops; i++) {
				tabStops[i] = BitConverter.ToSingle(data, offset);
				offset += SizeOf.Float;
			}
			stringFormat.SetTabStops(firstTabOffset, tabStops);
		}

		if (numRanges > 0) {
			ensureAvailable(data, offset, numRanges, SizeOf.Int32 * 2);
			CharacterRange[] ranges = new CharacterRange[numRanges];
			for (int i = 0; i < numRanges; i++) {
				int first = BitConverter.ToInt32(data, offset);
				offset += SizeOf.Int32;
				int last = BitConverter.ToInt32(data, offset);
				offset += SizeOf.Int32;
				// Each range is stored as a first and last position and turned into a start and
				// length. For example, 2 and 5 become a start of 2 and a length of 3.
				ranges[i] = new CharacterRange(first, last - first);
			}

			stringFormat.SetMeasurableCharacterRanges(ranges);
		}

		return stringFormat;
	}

	/// <summary>
	/// Decodes a full brush object, as opposed to brushFromData, which resolves an inline color or
	/// a slot. It skips a leading word and reads the brush type. An unknown type returns null.
	/// </summary>
	private Brush BrushFromData(byte[] data, ref int offset) {
		offset += SizeOf.Int32;
		EmfPlusBrushType brushType = (EmfPlusBrushType)BitConverter.ToInt32(data,offset);
		offset += SizeOf.Int32;
		Brush brush = null;
		
		switch (brushType) {
			case EmfPlusBrushType.SolidColor:
				Color c = readColor(data, ref offset);
				brush = new SolidBrush(c);
				break;
			case EmfPlusBrushType.Texture: 
				brush = TextureBrushFromData(data, ref offset);
				break;
			case EmfPlusBrushType.Hatch:
				brush = this.HatchBrushFromData(data, ref offset);
				break;
			case EmfPlusBrushType.LinearGradient:
				brush = this.gradBrushFromData(data, ref offset);
				break;
			case EmfPlusBrushType.PathGradient:
				brush = this.pthGradBrushFromData(data, ref offset);
				break;
		}
		return brush;
	}

	/// <summary>
	/// The payload holds the hatch style followed by the foreground and background colors in BGRA
	/// order.
	/// </summary>
	private Brush HatchBrushFromData(byte[] data, ref int offset) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int count = SizeOf.Int32;
		int brushhatchStyle = BitConverter.ToInt32(data, offset);
		offset += count;
		HatchStyle iHatchStyle = (HatchStyle)brushhatchStyle;
		Color foreColor = readColor(data, ref offset);
		Color backColor = readColor(data, ref offset);
		HatchBrush brush = new HatchBrush(iHatchStyle, foreColor, backColor);
		
		
		return brush;
	}

	/// <summary>
	/// Reads the linear gradient brush data from the specified offset
	/// </summary>
	/// <param name="data">datagram</param>
	/// <param name="offset">offset from where to read</param>
	/// <returns>the LinearGradientBrush</returns>
	private Brush gradBrushFromData(byte[] data, ref int offset) {
		
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		
		// Four 4-byte colors are read so that the offset lands after them. The brush itself uses
		// only the first two.
		int count = 4;

		int size = SizeOf.Int32;
		

		// read the brush data flags
		EnhMetaPlusBrushDataFlags dataFlags = readEnhMetaPlusBrushDataFlags(data, ref offset);
		// read the wrap mode
		WrapMode mode = readWrapMode(data, ref offset);
		
		// read the rectangle
		size = SizeOf.Float;
		RectangleF rect = readRectangleF(data, ref offset, size);
		
		// read the colors
		Color[] colors = new Color[count];
		for (int i = 0; i < count; i++) {
			Color c = readColor(data, ref offset);
			colors[i] = c;
		}
		
		//create the brush
		LinearGradientBrush lbrush = new LinearGradientBrush(rect, 
									colors[0], colors[1], 0f);
		// A fresh Blend is set before the optional sections, and bit 8 replaces it. The bits are
		// tested in the order their data appears: transform, blend factors, preset colors.
		Blend blend = new Blend();
		lbrush.Blend = blend;
		lbrush.WrapMode = mode;
		if (((int)dataFlags & 2) > 0) {
			// read the tranformation matrix
			Matrix matrix = readMatrix(data, ref offset, size);
			lbrush.Transform = matrix;
		}
		if (((int)dataFlags & 8) > 0) {
			// read the blend data
			float[] positions;
			float[] factors;
			offset = readFloatArrays(data, offset, SizeOf.Float, out positions,out factors );
			Blend lBlend = new Blend();
			lBlend.Factors = factors;
			lBlend.Positions = positions;
			lbrush.Blend = lBlend;
		}
		// Preset colors are read only while payload bytes remain after the earlier sections.
		if (((int)dataFlags & 4) > 0 && offset < data.Length) {
			ColorBlend cBlend = readColorBlendArray(data, ref offset,
														SizeOf.Float);
			lbrush.InterpolationColors = cBlend;
		}
		//set gammaCorrection.
		if (((int)dataFlags & 128) > 0) {
			lbrush.GammaCorrection = true;
		}
		else {
			lbrush.GammaCorrection = false;
		}
		return lbrush;
	}

	/// <summary>
	/// Reads the flags, wrap mode, center color, center point, and the surround colors with their
	/// count. It then skips one word and reads the boundary through PathFromData, which skips
	/// another word. Optional sections follow in the order transform, blend factors, preset colors,
	/// focus scales.
	/// </summary>
	private Brush pthGradBrushFromData(byte[] data, ref int offset) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		int flag = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		EnhMetaPlusBrushDataFlags dataFlags = (EnhMetaPlusBrushDataFlags)flag;
		WrapMode mode = readWrapMode(data, ref offset);
		Color centerColor = readColor(data, ref offset);
		PointF centerPt = readPointF(data, ref offset, SizeOf.Float);
		int surroundCount = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		// Each surround color takes 4 bytes, and the count is checked before the array is
		// allocated.
		ensureAvailable(data, offset, surroundCount, SizeOf.Int32);
		Color[] surroundColors = new Color[surroundCount];
		for (int i = 0; i < surroundCount; i++) {
			Color c = readColor(data, ref offset);
			surroundColors[i] = c;
		}
		BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;

		GraphicsPath path = this.PathFromData(data, ref offset);
		// Only the boundary path's points shape the brush. The path's point types are not passed
		// on.
		PathGradientBrush pgBrush = new PathGradientBrush(path.PathPoints, mode);
		pgBrush.CenterColor = centerColor;
		pgBrush.CenterPoint = centerPt;
		pgBrush.SurroundColors = surroundColors;
		Blend blend = new Blend();
		pgBrush.Blend = blend;

		if ((dataFlags & EnhMetaPlusBrushDataFlags.Transform) != 0) {
			Matrix matrix = readMatrix(data, ref offset, SizeOf.Float);
			pgBrush.Transform = matrix;
		}

		if ((dataFlags & EnhMetaPlusBrushDataFlags.BlendFactors) != 0) {
			float[] positions;
			float[] f;
			offset = readFloatArrays(data, offset, SizeOf.Float, out positions, out f);
			Blend blend1 = new Blend();
			blend1.Factors = f;
			blend1.Positions = positions;
			pgBrush.Blend = blend1;
		}

		if ((dataFlags & EnhMetaPlusBrushDataFlags.PresetColors) != 0) {
			ColorBlend colorBlend = readColorBlendArray(data, ref offset,
															SizeOf.Float);

			pgBrush.InterpolationColors = colorBlend;
		}
		if ((dataFlags & EnhMetaPlusBrushDataFlags.FocusScales) != 0) {
			// The focus-scale section starts with a skipped word, followed by the x and y scales
			// as floats.
			offset += SizeOf.Int32;
			PointF sp = readPointF(data, ref offset, SizeOf.Float);
			pgBrush.FocusScales = sp;
		}
		return pgBrush;
	}


	/// <summary>
	/// Reads the flags, the wrap mode, a matrix present only when bit 2 is set, and then the image
	/// through ImageFromData, which skips the image's leading word.
	/// </summary>
	Brush TextureBrushFromData(byte[] data, ref int offset) {

		int flag = BitConverter.ToInt32(data, offset);

		offset += SizeOf.Int32;

		bool transform = !((flag & 2) == 0);
		
		WrapMode mode = readWrapMode(data, ref offset);

		Matrix matrix = null;
		if (transform){
			matrix = readMatrix(data, ref offset, SizeOf.Float);
		}
		
		Image img = ImageFromData(data, ref offset);

		TextureBrush localBrush = new TextureBrush(img, mode);
		if (transform) {
			localBrush.Transform = matrix;
		}
		
		return localBrush;
	}


	/// <summary>
	/// Returns the byte width of one coordinate: 2 when bit 0x4000 is set and 4 otherwise. The
	/// point and rectangle readers receive this value as count.
	/// </summary>
	int GetParameterWordCountForFlags(int flags){
		int count = ((flags & FlagCompressed) == 0) ? SizeOf.Float : SizeOf.Int16;
		return count;
	}

	/// <summary>
	/// Reads a 32-bit value, casts it to WrapMode, and advances 4 bytes.
	/// </summary>
	WrapMode readWrapMode(byte[] data, ref int offset){
		int flag = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		WrapMode mode = (WrapMode)flag;
		return mode;
	}

	EnhMetaPlusBrushDataFlags readEnhMetaPlusBrushDataFlags(byte[]data, ref int offset) {
		int flag = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		EnhMetaPlusBrushDataFlags dataFlags = (EnhMetaPlusBrushDataFlags)flag;
		return dataFlags;
	}

	/// reads the offset,positions and factors from a specified offset
	/// to be used in linear Gradient and path Gradient brushes
	int readFloatArrays(byte[] data, int offset, int count,
									out float[] positions,out float[] factors){
		// Unlike the ref-based readers, this returns the new offset, which callers assign back.
		// The layout is a count, then all the positions, then all the factors.
		int o = offset;

		int numberOfArrays = BitConverter.ToInt32(data, o);
		o += SizeOf.Int32;
		// The check covers 8 bytes per entry, a position plus a factor, before either array is
		// allocated.
		ensureAvailable(data, o, numberOfArrays, SizeOf.Float * 2);
		positions = new float[numberOfArrays];
		factors = new float[numberOfArrays];
		for (int i = 0; i < numberOfArrays; i++) {
			positions[i] = readFloat(data, o, SizeOf.Float);
			o += SizeOf.Float;
		}
		for (int k = 0; k < numberOfArrays; k++) {
			factors[k] = readFloat(data, o, SizeOf.Float);
			o += SizeOf.Float;
		}
		// The sort orders the positions and moves each factor with its position. Positions [1, 0]
		// with factors [0.2, 0.8] become [0, 1] and [0.8, 0.2].
		Array.Sort(positions,factors);
		return o;
	}

	/// reads the BlendPoints and factors of the gradient brush from the specified offset
	/// the BlendPoints are first sorted and then assigned to the brush
	ColorBlend readColorBlendArray(byte[] data, ref int offset, int count) {
		// The layout is a count, then the positions at count bytes each, then 4-byte colors. The
		// check covers count + 4 bytes per entry.
		int size = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		ensureAvailable(data, offset, size, count + 4);
		float[] positions = new float[size];
		for (int i = 0; i < size; i++) {
			float f = readFloat(data, offset, count);
			offset += count;
			positions[i] = f;
		}
		Color[] colors = new Color[size];
		for (int i = 0; i < size; i++) {
			Color c = readColor(data, ref offset);
			colors[i] = c;
		}
		ColorBlend cBlend = new ColorBlend(size);
		// The sort orders the positions and moves each color with its position, so the blend is
		// assigned in ascending order.
		Array.Sort(positions, colors);
		cBlend.Positions = positions;
		cBlend.Colors = colors;
		return cBlend;
	}

	/// reads an array of PointF from the specified offset
	PointF[] readPointFArray(byte[] data, ref int offset, int length, int count) {

		// Each point takes two coordinates of count bytes. Ten compressed points need 40 bytes,
		// and a negative length throws before allocation.
		ensureAvailable(data, offset, length, count * 2);
		PointF[] points = new PointF[length];

		for (int i = 0; i < length; i++)
		{
			points[i] = readPointF(data, ref offset, count);
		}
		
		return points;
	}


	/// reads the PointF from a specified offset
	PointF readPointF(byte[] data, ref int offset, int count) {
		// Each coordinate advances offset by count, so a point takes 4 or 8 bytes.
		float x = readFloat (data, offset, count);
		offset += count;
		float y = readFloat (data, offset, count);
		offset += count;
		
		PointF p = new PointF(x, y);
		return p;			
	}


	/// reads the RectangleF from the specified offset
	RectangleF readRectangleF(byte[] data, ref int offset, int count) {
		// The four components are read in the order left, top, width, height, and offset advances
		// by 4 * count.
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		float left = readFloat(data, offset, count);

		offset += count;

		float top = readFloat(data, offset, count);

		offset += count;

		float width = readFloat(data, offset, count);

		offset += count;

		float height = readFloat(data, offset, count);

		offset += count;

		return new RectangleF(left, top, width, height);
	}

	/// reads int from a given offset
	int readInt32(byte[] data, ref int offset) {

		// The offset is left unchanged even though it is passed by ref.
		int val = BitConverter.ToInt32(data, offset);

		return val;
	}

	/// reads the Color from the specified offset
	Color readColor(byte[] data, ref int offset) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
	
		// The bytes are stored as blue, green, red, alpha. The bytes 0x10, 0x20, 0x30, 0xFF
		// produce A 255, R 0x30, G 0x20, B 0x10.
		byte blue = data[offset]; 
		offset++;
		byte green = data[offset]; 
		offset++;
		byte red = data[offset]; 
		offset++;
		byte alpha = data[offset]; 
		offset++;
		
		Color c = Color.FromArgb(alpha, red, green, blue);
		return c;

	}

	/// reads the matrix from the specified offset
	Matrix readMatrix(byte[] data, ref int offset, int count) {
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		// matrix is represented by 6 numbers (array)
		float[] els = new float[6];
		int i;
		
		for (i = 0; i < els.Length; i++) {
			float f = readFloat(data, offset, count);
			offset += count;
			els[i] = f;
		}
		
		// The six values are taken in the order of the Matrix constructor: m11, m12, m21, m22, dx,
		// dy.
		Matrix m = new Matrix(els[0], els[1], els[2], els[3], els[4], els[5]);
		return m;
	}

	/// gets the CombineMode which defines the behaviour of interaction
	/// with the existing clip region from the specified parameter
	CombineMode getCombineMode(int flags)
	{
		
		// Bits 8 to 15 are cast directly. Flags 0x0100 give CombineMode.Intersect, and 0x0000 give
		// Replace.
		int cliMode = (flags >> 8) & 0xff;
		
		CombineMode com = (CombineMode)cliMode;
		return com;
	}

	/// reads the matrix order from the specified parameter
	MatrixOrder readMatrixOrder(int flags)
	{
	
		// When bit 0x2000 is clear the order is Prepend, and when it is set the order is Append.
		MatrixOrder mtxOrder = ((flags & FlagMatrixOrderPrep) == 0) ? 
						MatrixOrder.Prepend : MatrixOrder.Append;
		
		return mtxOrder;

	}
	/// reads the array of floats from the specified offset
	float[] readFloatArray(byte[] data, ref int offset, int count){
		
		if (data == null) {
			throw new ArgumentNullException("data");
		}
		// Count-prefixed. The count is checked against count bytes per element before allocation.
		int size = BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;
		ensureAvailable(data, offset, size, count);
		float[] fArray = new float[size];

		for (int i = 0; i < size; i++)
		{
			float f = readFloat(data, offset, count);
			offset += count;
			fArray[i] = f;
		}
		return fArray;
	}

	/// reads the Graphicspath from the specified offset
	GraphicsPath readGraphicsPath(byte[] data, ref int offset, int count){
		
		if (data == null) {
			throw new ArgumentNullException("data");
		}

		// One word is skipped here, and PathFromData then skips its own leading word.
		BitConverter.ToInt32(data, offset);
		offset += SizeOf.Int32;

		GraphicsPath path = this.PathFromData(data, ref offset);
		
		return path;
	}

	/// reads the region from a specified offset
	Region RegionNodeFromData(byte[] data, ref int offset, int count){

		if (data == null)
		{
			throw new ArgumentNullException("data");
		}
		Region region = null;

		// A node of an unrecognized type returns null. Passed on to PerformRegionOperation, that
		// null throws ArgumentNullException, and the record is dropped.
		int type = BitConverter.ToInt32(data, offset);

		offset += SizeOf.Int32;

		EnhMetaPlusRegionType el = (EnhMetaPlusRegionType)type;

		switch (el)
		{
			case EnhMetaPlusRegionType.Rect:
				RectangleF rect = readRectangleF(data, ref offset, count);
				region = new Region(rect);
				break;
			case EnhMetaPlusRegionType.Path:
				GraphicsPath localRegionPath = readGraphicsPath(data, ref offset, count);
				if (localRegionPath != null)
				{
					region = new Region(localRegionPath);
				}
				break;
			case EnhMetaPlusRegionType.Empty:
				// Built from an empty rectangle and then explicitly emptied.
				region = new Region(RectangleF.Empty);
				region.MakeEmpty();
				break;
			case EnhMetaPlusRegionType.Infinite:
				region = new Region();
				region.MakeInfinite();
				break;
		}
		return region;
	}
	/// performs the region operation on two seperate regions
	/// references exists in the .NET reference for GraphicsPath
	Region PerformRegionOperation(Region srcRegion, Region dstRegion, CombineMode rf){
		if (srcRegion == null) {
			throw new ArgumentNullException("srcRegion");
		}
		if (dstRegion == null) {
			throw new ArgumentNullException("dstRegion");
		}
		CombineMode comb = rf;
		// Every mode except Replace changes srcRegion in place. Replace returns a clone of
		// dstRegion instead. A mode not listed here returns srcRegion unchanged.
		switch (comb)
		{
			case CombineMode.Complement:
				srcRegion.Complement(dstRegion);
				break;
			case CombineMode.Exclude:
				srcRegion.Exclude(dstRegion);
				break;
			case CombineMode.Intersect:
				srcRegion.Intersect(dstRegion);
				break;
			case CombineMode.Replace:
				srcRegion = dstRegion.Clone();
				break;
			case CombineMode.Union:
				srcRegion.Union(dstRegion);
				break;
			case CombineMode.Xor:
				srcRegion.Xor(dstRegion);
				break;
		}
		return srcRegion;
	}

	/// Gets the ArgbIndex from a specified record flag. 
	/// Refer Emf+ Documentation
	int GetArgb(int flags)
	{
		// Keeps only the low byte. Flags 0x4207 give slot 7.
		int index = (flags & FlagPointer);
		return index;
	}

	/// Returns a boolean indicating whether data indicates 
	/// color or brush
	bool isColor(int flags)
	{
		// True when bit 0x8000 is set.
		bool retFlag = (flags & FlagColor) > 0;
		return retFlag;
	}

	/// Gets the fillmode from a specified Flags
	FillMode getFillMode(int flags){
		FillMode fillMode;
		
		// This is the same bit that readMatrixOrder uses, here read as a fill-mode switch.
		if ((flags & FlagMatrixOrderPrep) != 0) {
			fillMode = FillMode.Winding;
		} else {
			fillMode = FillMode.Alternate;
		}

		return fillMode;
	}

	/// creates brush object either from the stack or from data
	Brush brushFromData(byte[] data, ref int offset, int flags){
		Brush brush;
		if (isColor(flags)) {
			Color color = readColor(data, ref offset);
			brush = new SolidBrush(color);
		} else {
			int index = BitConverter.ToInt32(data, offset); 
			
			offset += SizeOf.Int32;
			brush = EnhMetaPlusStack.GetBrush (index);
		}
		return brush;
	}


	/// <summary>
	/// Four 32-bit integers are read into the Rectangle's x, y, width and height, and offset
	/// advances by 16.
	/// </summary>
	Rectangle readRectangle(byte[] data, ref int offset)
	{
		int count = SizeOf.Int32;
		int left = BitConverter.ToInt32(data, offset);
		offset += count;
		int top = BitConverter.ToInt32(data, offset);
		offset += count;
		int width = BitConverter.ToInt32(data, offset);
		offset += count;
		int height = BitConverter.ToInt32(data, offset);
		offset += count;
		Rectangle r = new Rectangle(left, top, width, height);
		return r;
	}

	void callRecordLog(EmfPlusRecordType recordType, int flags,
											int dataSize, IntPtr recordData,
											PlayRecordCallback callbackData) { 

		// A GetDC record starts forwarding only in metafiles that are not EmfPlusDual. The GetDC
		// record itself is not forwarded.
		if(recordType == System.Drawing.Imaging.EmfPlusRecordType.GetDC && this.metafileType != System.Drawing.Imaging.MetafileType.EmfPlusDual) { 
			this.recordingGdiRecords = true; 
			return; 
		} 
		else if(this.recordingGdiRecords) { 
			// Once forwarding is on, each record whose type lies in 1 to 122 goes to the base
			// renderer. The first record outside that range switches forwarding off, is not
			// forwarded, and then reaches the switch as usual.
			bool isValidRecord = ((int)recordType >= 1 && (int)recordType <= 122); 

			if(!isValidRecord) { 
				this.recordingGdiRecords = false; 
				return;
			} 

			base.metafileRecordCallback(recordType, flags, dataSize, recordData, callbackData); 
		}

	}

	/// <summary>
	/// Only NaN is rejected. Infinite or negative sizes pass.
	/// </summary>
	bool IsValidRectF(RectangleF r) {
		return !Single.IsNaN(r.X) && !Single.IsNaN(r.Y) && !Single.IsNaN(r.Width) && !Single.IsNaN(r.Height);
	}

	/// <summary>
	/// Encodes the image as PNG into a new stream, with a quality parameter of 100. If anything
	/// throws, sm is null. If no PNG encoder is registered, sm is returned empty instead.
	/// </summary>
	void PNGBitmapConverter(Image bmp, out MemoryStream sm) {
		try{
			EncoderParameter ep = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
			EncoderParameters epar = new EncoderParameters(1);
			epar.Param[0] = ep;

			//Getting Image codecs and searching PNG mime types
			ImageCodecInfo[] codec = ImageCodecInfo.GetImageEncoders();
			ImageCodecInfo imageCodecInfo = null;

			sm = new MemoryStream();
			foreach (ImageCodecInfo item in codec) {
				if(item.MimeType == "image/png") {
					imageCodecInfo = item;
					break;
				}
			}

			//If reference of Image Codec is not NULL then saving
			if(imageCodecInfo != null) {
				bmp.Save(sm, imageCodecInfo, epar);
			}
		}
		catch (Exception) {
			sm = null;
	}
	}

	/// makes sure that itemCount items of itemSize bytes fit in data from offset on
	void ensureAvailable(byte[] data, int offset, int itemCount, int itemSize) {
		// The arithmetic is done in long, so a huge count times size cannot wrap around. For
		// example, 1,000,000 items of 8 bytes need 8,000,000 bytes from offset, or the method
		// throws ArgumentOutOfRangeException.
		if (itemCount < 0 || offset < 0 ||
			(long)itemCount * itemSize > (long)data.Length - offset) {
			throw new ArgumentOutOfRangeException("itemCount");
		}
	}

	bool ContainsDevanagariCharacters(string text) {
		// The code points 2304 through 2431 are the Unicode Devanagari block, U+0900 to U+097F.
		// The first such character found returns true.
		foreach (char ets in text)
			if (ets >= 2304 && ets <= 2431) {
				return true;
			}
		return false;
	}
}
