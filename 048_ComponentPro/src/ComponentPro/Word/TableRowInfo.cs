/*
 * Holds one table row's cell layout, shading, borders, floating position and flags, and converts
 * them to and from a sprm list (c_W5A). FromSprms reads the cell definitions first, because the
 * cellCount, cells and cellBoundaries set there size every later read. ToSprms writes the sprms in
 * a fixed order, and WriteCellDefinitions resets cellCount from the cells array. Cell widths are
 * never stored; they are the differences between neighbouring entries of cellBoundaries. The count
 * constructor builds default cells whose widths are spread evenly over 8000 units.
 */
using System;
using System.Text;

using System.Drawing;
using ComponentPro.IO;
namespace ComponentPro.Word {
	///	<summary>
	///	Represents table information in word file.
	///	</summary>
	[CLSCompliant(false)]
    internal class TableRowInfo {
		// cell array:
		int cellCount; // cell count
		/// <summary>
		/// Cell descriptors; on read each comes from a cellDescriptorSize-byte block of the 0xD608
		/// data.
		/// </summary>
		c_D7A[] cells; // array of cell data
		/// <summary>
		/// One shading per cell, written both as 2-byte words under 0xD609 and as 10-byte entries
		/// by WriteCellShadings.
		/// </summary>
		c_V5A[] cellShadings; // shading definitions

		// row shading:
		c_V5A rowShading;

		// widths:
		internal int cellDescriptorSize = 20; // size of table cell descriptor
        /// <summary>
        /// WriteCellShadings splits the cells into runs of at most this many, one sprm code per
        /// run; under the count constructor's cap of 63 cells, 63 cells give runs of 22, 22 and 19.
        /// </summary>
        internal int maxShadingCells = 22; // cells can be stored in an array of maxShadingCells size;
		/// <summary>
		/// Holds cellCount + 1 edge positions; cell i spans from entry i to entry i + 1.
		/// </summary>
		short[] cellBoundaries; // cell width definition

		// borders:
		c_Z5A[] cellBorders; // cell borders
		c_Z5A rowBorders; // row borders

		bool headerRow;

		float reservedWidth = 149.21f;
		float reservedHeight = 257.72f;
		/// <summary>
		/// A value of -1 or below means no tag, and ToSprms writes the 0xD633 sprm only when this
		/// is 0 or more.
		/// </summary>
		int rowTag = -1;

		bool autoFit;
		/// <summary>
		/// Zero means unset, so ToSprms writes no height sprm.
		/// </summary>
		short rowHeight = 0;

		bool rightToLeft;

		bool allowOverlap = false;

		AbsoluteHorizontalPosition horizontalPosition = AbsoluteHorizontalPosition.None; // sprmTPc
		AbsoluteVerticalPosition verticalPosition = AbsoluteVerticalPosition.None; // sprmTPc
		short horizontalOffset=0; // sprmTDxaAbs
		short verticalOffset=0; //sprmTDyaAbs

		RelativeHorizontalPosition horizontalAnchor = RelativeHorizontalPosition.None; // sprmTPc
		RelativeVerticalPosition verticalAnchor = RelativeVerticalPosition.None; // sprmTPc
		short distanceTop=0;
		short distanceBottom=0;

		short distanceLeft = 0;
		short distanceRight = 0;

		/// <summary>
		/// Set by ReadPosition as soon as any position sprm appears; WritePosition writes nothing
		/// while this is false.
		/// </summary>
		bool isFloating = false;
		short preferredWidth = 0;

		/// <summary>
		/// Cell index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		internal c_D7A this[int index] {
			get {
				return cells[index];
			}
		}

		/// <summary>
		/// Gets row background.
		/// </summary>
		internal c_V5A RowShading {
			get {
				return rowShading;
			}
		}

		/// <summary>
		/// Gets cell backgrounds.
		/// </summary>
		internal c_V5A[] CellShadings {
			get {
				return cellShadings;
			}
		}

		internal int CellCount {
			get {
				return cellCount;
			}
			set {
				cellCount = value;
			}
		}

		internal short LeftBoundary {
			get {
				return cellBoundaries[0];
			}
			set {
				// Every boundary moves by the same amount, so cell widths are kept; e.g. edges {0,
				// 4000, 8000} set to 100 become {100, 4100, 8100}.
				short width = cellBoundaries[0];

				cellBoundaries[0]    = value;

				for (int i = 1; i < cellBoundaries.Length; i++) {
					// Each sum is cast to short, so an edge past 32767 wraps around.
					cellBoundaries[i] += (short) (value - width);
				}
			}
		}

		/// <summary>
		/// Cell borders.
		/// </summary>
		internal c_Z5A[] CellBorders {
			get {
				return cellBorders;
			}
		}

		internal c_Z5A RowBorders {
			get {
				return rowBorders;
			}
		}

		internal bool HeaderRow {
			get {
				return headerRow;
			}
			set {
				headerRow = value;
			}
		}

		internal int RowTag {
			get {
				return rowTag;
			}
			set {
				rowTag = value;
			}
		}

		internal bool AutoFit {
			get {
				return autoFit;
			}
			set {
				autoFit = value;
			}
		}

		internal short RowHeight {
			get {
				return rowHeight;
			}
			set {
				rowHeight = value;
			}
		}


		internal bool RightToLeft {
			get {
				return rightToLeft;
			}
			set {
				rightToLeft = value;
			}
		}

		internal bool AllowOverlap {
			get {
				return allowOverlap;
			}
			set {
				allowOverlap = value;
			}
		}

		internal short PreferredWidth {
			get {
				return preferredWidth;
			}
			set {
				preferredWidth = value;
			}
		}

		internal bool IsFloating {
			get {
				return isFloating;
			}
			set {
				isFloating = value;
			}
		}


		internal AbsoluteHorizontalPosition HorizontalPosition {
			get {
				return horizontalPosition;
			}
			set {
				horizontalPosition = value;
			}
		}

		internal AbsoluteVerticalPosition VerticalPosition {
			get {
				return verticalPosition;
			}
			set {
				verticalPosition = value;
			}
		}

		internal short HorizontalOffset {
			get {
				return horizontalOffset;
			}
			set {
				horizontalOffset = value;
			}
		}

		internal short VerticalOffset {
			get {
				return verticalOffset;
			}
			set {
				verticalOffset = value;
			}
		}

		internal RelativeHorizontalPosition HorizontalAnchor {
			get {
				return horizontalAnchor;
			}
			set {
				horizontalAnchor = value;
			}
		}

		internal RelativeVerticalPosition VerticalAnchor {
			get {
				return verticalAnchor;
			}
			set {
				verticalAnchor = value;
			}
		}

		internal short DistanceTop {
			get {
				return distanceTop;
			}
			set {
				distanceTop = value;
			}
		}

		internal short DistanceBottom {
			get {
				return distanceBottom;
			}
			set {
				distanceBottom = value;
			}
		}

		internal short DistanceLeft {
			get {
				return distanceLeft;
			}
			set {
				distanceLeft = value;
			}
		}

		internal short DistanceRight {
			get {
				return distanceRight;
			}
			set {
				distanceRight = value;
			}
		}

		/// <summary>
		/// Allocates an initial TableRowInfo object with the given number of cells.
		/// </summary>
		/// <param name="count">Number of table cells.</param>
		internal TableRowInfo(int count) {
			// More than 63 cells are rejected with a general Exception before anything is
			// allocated.
			if (count > 63) {
				throw new Exception("Not supported more than 63 cells.");
			}
			cellCount = count;
			cells = new c_D7A[cellCount];
			cellShadings = new c_V5A[cellCount];
			rowShading = new c_V5A();
			cellBorders = new c_Z5A[cellCount];
			rowBorders = new c_Z5A();

			for (int i = 0; i < cellCount; i++) {
				cells[i] = new c_D7A();
				cellShadings[i] = new c_V5A();
				cellBorders[i] = new c_Z5A();
				// Each cell's border object is given its own cell index.
				cellBorders[i].c_TU6 = i;
			}

			cellBoundaries = new short[cellCount + 1];

			short fceil = 0;

			if (cellCount > 0) {
				// Integer division can leave a shortfall: 3 cells give a step of 2666 and edges 0,
				// 2666, 5332, 7998. With 0 cells the step stays 0 and the array is just {0}.
				fceil = (short) (8000 / cellCount);
			}

			cellBoundaries[0] = 0;

			for (int i = 1; i < cellCount + 1; i++) {
				cellBoundaries[i] = (short)(cellBoundaries[i - 1] + fceil);
			}
		}

/// <summary>
/// Allocates a TableRowInfo object from the table sprms in the pap sprms list.
/// </summary>
/// <param name="sprms">Sprm List.</param>	
internal TableRowInfo(c_W5A sprms) {
    FromSprms(sprms);
}

		/// <summary>
		/// Leaves every array null, so the indexer, CellShadings and the width members fail until
		/// FromSprms has filled them.
		/// </summary>
		internal TableRowInfo() {
		}

		/// <summary>
		/// Converts the TableRowInfo to table sprms in to the given sprm list.
		/// </summary>
		/// <param name="sprms">Sprm List.</param>
		internal void ToSprms(c_W5A sprms) {
			c_W5A target = sprms;

			// Written first on every call with a fixed two-byte payload, ahead of all other row
			// sprms.
			int gapSprm = 0x9602;
			byte[] gapData = {108, 0};

			target.c_TMG(gapSprm, gapData);

			if (this.HeaderRow) {
				// Inside this branch HeaderRow is true, so the value written is always 1.
				sprms.c_TMG(0x3404, (HeaderRow ? (byte) 1 : (byte) 0));
			}

			if (this.rowHeight != 0) {
				sprms.c_TMG(0x9407, this.rowHeight);
			}

			// column width:
			WriteCellDefinitions(sprms);

			int i = 0;
			// One short per cell taken from each shading's c_CBC; Buffer.BlockCopy lays the shorts
			// into the byte array in machine byte order.
			short[] wb = new short[cellCount];

			for (; i < cellCount; i++) {
				wb[i] = cellShadings[i].c_CBC();
			}

			byte[] colors = new byte[cellCount * 2];

			Buffer.BlockCopy(wb, 0, colors, 0, colors.Length);

			// The same code ReadShadings takes its 2-byte-per-cell words from.
			sprms.c_TMG(0xD609, colors);

			if (rightToLeft) {
				sprms.c_TMG(0x560B, rightToLeft);
			}

			WriteCellShadings(sprms);

			WritePosition(sprms);

			byte[] widthData = new byte[3];
			// Byte 0 is 1 for AutoFit and 3 otherwise; bytes 1 and 2 carry PreferredWidth in
			// BitConverter byte order.
			if (AutoFit) {
				widthData[0] = 1;
			}
			else {
				widthData[0] = 3;
			}

			byte[] widthBytes = BitConverter.GetBytes(PreferredWidth);

			widthData[1] = widthBytes[0];
			widthData[2] = widthBytes[1];

			sprms.c_TMG(0xF614, widthData);

			// Only written when true; FromSprms falls back to false when the sprm is absent.
			if (this.autoFit) {
				sprms.c_TMG(0x3615, autoFit);
			}

			WriteCellExtents(sprms);

			// These two distances are written here, each only when non-zero, while WritePosition
			// writes the left and top ones.
			if (DistanceRight != 0) {
				sprms.c_TMG(0x941E, DistanceRight);
			}
			

			if (DistanceBottom != 0) {
				sprms.c_TMG(0x941F, DistanceBottom);
			}

			WriteCellBorders(sprms);

			// Bytes 4 and 5 of the six-byte payload are replaced by rowTag cut to a ushort;
			// FromSprms reads a tag only from a payload of exactly this length, at the same
			// offset.
			if (rowTag >= 0) {
				byte[] tagData = {0x00, 0x01, 0x0F, 0x03, 00, 00};
				byte[] tagBytes = BitConverter.GetBytes((ushort)rowTag);

				tagBytes.CopyTo(tagData, 4);
				sprms.c_TMG(0xD633, tagData);
			}

			WriteRowBorders(sprms);

			// Row shading is written only when the shading's c_AAL color is not Color.Empty.
			if (rowShading != null && rowShading.c_AAL != Color.Empty) {
				byte[] shadingData = rowShading.c_EV5();
				sprms.c_TMG(0xD660, shadingData);
			}
		}

/// <summary>
/// Fills the TableRowInfo members with a table sprm list.
/// </summary>
/// <param name="sprms" >Struct List.</param>
internal void FromSprms(c_W5A sprms) {
    // Must come first: it sets cellCount and cells, which the following reads depend on, and it
    // throws when 0xD608 is missing or its count is 0.
    ReadCellDefinitions(sprms);
    ReadShadings(sprms);
    ReadCellBorders(sprms);
    ReadRowBorders(sprms);
    ReadPosition(sprms);
    // True only when the stored value is 1; an absent sprm gives the default 0.
    HeaderRow = sprms.c_BQG(0x3404, 0) == 1;
    byte[] fbl = sprms.c_HC3(0xD633);
    if (fbl != null && fbl.Length == 6) {
        rowTag = BitConverter.ToUInt16(fbl, 4);
    }

    // Absent sprms leave height 0 and both flags false.
    rowHeight = sprms.c_DC3(0x9407, 0);
    autoFit = sprms.c_AC3(0x3615, false);
    rightToLeft = sprms.c_AC3(0x560B, false);
    // Runs last because it writes into the cells created by ReadCellDefinitions.
    ReadCellExtents(sprms);
}

		internal short GetCellWidth(int cellIndex) {
			// The highest valid index is cellCount - 1; a negative index gets past this check and
			// fails on the array access.
			if (cellIndex > cellBoundaries.Length - 2) {
				throw new ArgumentOutOfRangeException("cellIndex");
			}
			// E.g. edges {0, 2666, 5332} give cell 1 a width of 2666.
			return (short) (cellBoundaries[cellIndex + 1] - cellBoundaries[cellIndex]);
		}

		internal void SetCellWidth(int cellIndex, short width) {
			if (cellIndex > cellBoundaries.Length - 2) {
				throw new ArgumentOutOfRangeException("cellIndex");
			}
			// Only the right edge moves, so the next cell absorbs the change: edges {0, 2666,
			// 5332} with cell 0 set to 3000 become {0, 3000, 5332}, and cell 1 shrinks to 2332.
			cellBoundaries[cellIndex + 1] = (short)(width + cellBoundaries[cellIndex]);
		}

		internal void ReadCellDefinitions(c_W5A sprms) {
			int i = 0;
			// Layout: byte 0 is the cell count, then count + 1 boundary shorts, then one
			// cellDescriptorSize-byte descriptor per cell.
			byte[] data = sprms.c_HC3(0xD608);

			if (data == null) {
				throw new ArgumentException ();

			}
			cellCount = data[0];
			// Since the count is one byte, only 0 is rejected here; a single cell is accepted.
			if (cellCount < 1) {
				throw new ArgumentException(" Number of cells " + cellCount + " must be greater than 1");
			}

			cells = new c_D7A[cellCount];

			// column width array:
			byte[] wb = new byte[(cellCount + 1) * 2];

			// Offset of the first descriptor; e.g. 2 cells put it at 1 + 6 = 7.
			int j = (1 + 2 * (cellCount + 1));
			int l = 1 + 2 * (cellCount + 1);

			// Copying stops at the end of the data, so boundaries missing from short data stay 0.
			for (i = 1; i < l && i < data.Length; i++) {
				wb[i - 1] = data[i];
			}

			cellBoundaries = new short[cellCount + 1];
			Buffer.BlockCopy(wb, 0, cellBoundaries, 0, wb.Length);

			for (i = 0; i < cellCount; i++) {
				// A descriptor that would run past the data gets a default c_D7A instead of a
				// partial read.
				if (j + cellDescriptorSize > data.Length) {
					cells[i] = new c_D7A();
				}
				else {
					cells[i] = new c_D7A(data, j);
				}
				j += cellDescriptorSize;
			}
		}

		private void ReadShadings(c_W5A sprms) {
			//row shading
			c_Y5A sprm = sprms[0xD660];

			// A 2-byte payload is read through its c_X8W short and a 10-byte one through c_DV5;
			// any other length keeps the new default shading. With no sprm the previous rowShading
			// is kept.
			if (sprm != null) {
				rowShading = new c_V5A();
            if (sprm.c_JT2.Length == 2) {
                rowShading.c_TYB(sprm.c_X8W);
            } else if (sprm.c_JT2.Length == 10) {
                rowShading.c_DV5(sprm.c_JT2, 0);
            }
			}

			int j = 0;
			int i = 0;

			// Every cell starts with a default so cells that the data does not reach are never
			// null.
			cellShadings = new c_V5A[cellCount];

			int ll;

			for (ll = 0; ll < cellShadings.Length; ll++) {
				cellShadings[ll] = new c_V5A();
			}

			// Cell shading:
			byte[] shadingData = sprms.c_HC3(0xD609);

			if (shadingData != null) {
				// Two bytes per cell; the loop stops at cellCount or at the end of the data.
				for (; i < cellCount && shadingData.Length > j; j += 2, i++) {
					cellShadings[i] = new c_V5A(BitConverter.ToInt16(shadingData, j));
				}
			}

			// 0xD670 wins; 0xD612 is used only when 0xD670 is absent. Its 10-byte entries override
			// the 0xD609 values for the cells they cover. Of the three codes WriteCellShadings
			// uses, only 0xD612 is read here.
			byte[] extendedData = sprms.c_HC3(0xD670);

			if (extendedData == null) {
				extendedData = sprms.c_HC3(0xD612);
			}

			if (extendedData != null) {
				int cellIndex = 0;
				j = 0;
				for (; cellIndex < cellCount && extendedData.Length > j; j += 10, cellIndex++) {
					cellShadings[cellIndex].c_DV5(extendedData, j);
				}
			}

		}

		private void ReadCellBorders(c_W5A sprms) {
			// Starts empty, so cells no 0xD632 sprm covers stay null and WriteCellBorders skips
			// them.
			cellBorders = new c_Z5A[cellCount];

			foreach (c_Y5A sprm in sprms) {
				if (sprm.c_WTY == 0xD632) {
					byte[] borderData = sprm.c_JT2;
					if (borderData == null || borderData.Length < 2) {
						continue;
					}

					// The sprm covers cells from first up to, but not including, last.
					byte first = borderData[0];
					byte last = borderData[1];

					if (first >= cellCount) {
						continue;
					}

					// A second sprm for the same first cell is merged with c_ZCC rather than
					// replacing the first.
					if (cellBorders[first] == null) {
						cellBorders[first] = new c_Z5A(sprm);
					}
					else {
						cellBorders[first].c_ZCC(sprm);
					}

					// E.g. first 1 and last 4 give cells 2 and 3 the result of c_HBC on cell 1's
					// borders; the end is clamped to cellCount, and last values not above first +
					// 1 copy nothing.
					if (first + 1 != last) {
						int end = Math.Min((int)last, cellCount);
						for (int k = first + 1; k < end; k++) {
							cellBorders[k] = cellBorders[first].c_HBC();
						}
					}
				}
			}
		}

		/// <summary>
		/// Every 0xD634 sprm is merged into one object; one created by the count constructor is
		/// merged into rather than replaced.
		/// </summary>
		internal void ReadRowBorders(c_W5A sprms) {
			foreach (c_Y5A sprm in sprms) {
				if (sprm.c_WTY == 0xD634) {
					if (rowBorders == null) {
						rowBorders = new c_Z5A(sprm);
					}
					else {
						rowBorders.c_ZCC(sprm);
					}
				}
			}
		}

		private void ReadCellExtents(c_W5A sprms) {
			// These start as cellCount zeros, so the length checks below always pass; a missing or
			// wrongly sized sprm leaves zeros for that side, and they are still copied into every
			// cell.
			uint[] leftValues = new uint[cellCount];
			uint[] topValues = new uint[cellCount];
			uint[] rightValues = new uint[cellCount];
			uint[] bottomValues = new uint[cellCount];

			ReadUIntArray(sprms, 0xD61A, ref leftValues);
			ReadUIntArray(sprms, 0xD61B, ref topValues);
			ReadUIntArray(sprms, 0xD61C, ref rightValues);
			ReadUIntArray(sprms, 0xD61D, ref bottomValues);

			if (leftValues != null && leftValues.Length == cellCount &&
				topValues != null && topValues.Length == cellCount &&
				rightValues != null && rightValues.Length == cellCount &&
				bottomValues != null && bottomValues.Length == cellCount) {

				for (int i = 0; i < cellCount; i++) {
					cells[i].c_C43 = leftValues[i];
					cells[i].c_B43 = topValues[i];
					cells[i].c_Z33 = rightValues[i];
					cells[i].c_D43 = bottomValues[i];
				}
			}
		}

		private void ReadUIntArray(c_W5A sprms, int sprmCode, ref uint[] values) {
			byte[] data = sprms.c_HC3(sprmCode);

			// Values are replaced only when the data holds exactly 4 bytes per cell.
			if (data != null && data.Length == cellCount * 4 && cellCount > 0) {
				values = new uint[cellCount];

				for (int i = 0; i < cellCount; i++) {
					uint value = BitConverter.ToUInt32(data, i * 4);
					values[i] = value;
				}
			}
		}

		internal void WriteCellDefinitions(c_W5A sprms) {
			int i = 0;
			// cellCount is reset from cells.Length, overriding any CellCount set without resizing
			// the cells.
			cellCount = cells.Length;
			if (cellCount == 0) {
				return;
			}

			// One count byte, (count + 1) boundary shorts and count descriptors: 2 cells give 1 +
			// 6 + 40 = 47 = 2 * 22 + 3.
			int size = cellCount * (cellDescriptorSize + 2) + 3;

			byte[] data = new byte[size];

			// Two more bytes than the boundaries need; they are zero and land where the first
			// descriptor starts, at dlen.
			byte[] wb = new byte[cellBoundaries.Length * 2 + 2]; // (cellCount + 1) words

			int dlen = 1 + 2 * (cellCount + 1);

			Buffer.BlockCopy(cellBoundaries, 0, wb, 0, cellBoundaries.Length * 2);

			data[0] = (byte) cellCount;
			wb.CopyTo(data, 1);

			i = 0;
			for (; i < cellCount; i++) {
				// Border normalization happens on every write, before each cell is serialized.
				NormalizeCellBorders(i);
				cells[i].c_CBC(data, dlen);

				dlen += cellDescriptorSize;
			}

			sprms.c_TMG(0xD608, data);
		}

		private void WriteCellShadings(c_W5A sprms) {
			int sprmIndex = 0;
			int start = 0;

			int[] sprmCodes = {0xD612, 0xD616, 0xD60C};

			// Each run of up to maxShadingCells cells gets the next code from sprmCodes.
			while (start < cellCount) {
				int count = maxShadingCells;
				if (cellCount - start < maxShadingCells) {
					count = cellCount - start;
				}
				WriteShadingRange(sprms, sprmCodes[sprmIndex], start, count);
				start += count;
				sprmIndex++;
			}
		}

		private void WriteShadingRange(c_W5A sprms, int sprmCode, int start, int count) {
			int end = start + count;
			// Ten bytes per cell; each c_EV5 result is placed at a 10-byte step.
			byte[] data = new byte[count * 10];
			int offset = 0;
			for (int i = start; i < end; i++) {
				byte[] shading = cellShadings[i].c_EV5();
				shading.CopyTo(data, offset);
				offset += 10;
			}
			sprms.c_TMG(sprmCode, data);
		}

		private void WriteCellBorders(c_W5A sprms) {
			if (cellBorders != null) {
				for (int i = 0; i < cellBorders.Length; i++) {
					// Null borders and those whose c_GUD is true are not written.
					if (cellBorders[i] != null && !cellBorders[i].c_GUD) {
						cellBorders[i].c_CBC(sprms, 0xD632, i);
					}
				}
			}
		}

		private void WriteRowBorders(c_W5A sprms) {
			if (rowBorders != null && !rowBorders.c_GUD) {
				rowBorders.c_CBC(sprms, 0xD634, 0);
			}
		}

		private void WriteCellExtents(c_W5A sprms) {
			// Each array takes one side's value from every cell; all four sprms are written
			// whenever there is at least one cell.
			uint[] leftValues = new uint[cellCount];
			uint[] topValues = new uint[cellCount];
			uint[] rightValues = new uint[cellCount];
			uint[] bottomValues = new uint[cellCount];

			for (int i = 0; i < cellCount; i++) {
				leftValues[i] = cells[i].c_C43;
				topValues[i] = cells[i].c_B43;
				rightValues[i] = cells[i].c_Z33;
				bottomValues[i] = cells[i].c_D43;
			}

			WriteUIntArray(sprms, 0xD61A, leftValues);
			WriteUIntArray(sprms, 0xD61B, topValues);
			WriteUIntArray(sprms, 0xD61C, rightValues);
			WriteUIntArray(sprms, 0xD61D, bottomValues);
		}

		private void WriteUIntArray(c_W5A sprms, int sprmCode, uint[] values) {
			// Nothing is written for a row with no cells.
			if (cellCount > 0) {
				byte[] data = new byte[cellCount * 4];

				for (int i = 0; i < cellCount; i++) {
					byte[] bytes = BitConverter.GetBytes(values[i]);
					bytes.CopyTo(data, i * 4);
				}

				sprms.c_TMG(sprmCode, data);
			}
		}

		/// <summary>
		/// For each of the four border members of a cell, when both c_HZ3 and c_RYA are 0xFF, c_JZ3
		/// and c_T33 are set to 0xFF as well.
		/// </summary>
		private void NormalizeCellBorders(int cellIndex) {
			if (cells[cellIndex].c_F43.c_HZ3 == 0xFF && cells[cellIndex].c_F43.c_RYA == 0xFF) {
				cells[cellIndex].c_F43.c_JZ3 = 0xFF;
				cells[cellIndex].c_F43.c_T33 = 0xFF;
			}

			if (cells[cellIndex].c_E43.c_HZ3 == 0xFF && cells[cellIndex].c_E43.c_RYA == 0xFF) {
				cells[cellIndex].c_E43.c_JZ3 = 0xFF;
				cells[cellIndex].c_E43.c_T33 = 0xFF;
			}

			if (cells[cellIndex].c_H43.c_HZ3 == 0xFF && cells[cellIndex].c_H43.c_RYA == 0xFF) {
				cells[cellIndex].c_H43.c_JZ3 = 0xFF;
				cells[cellIndex].c_H43.c_T33 = 0xFF;
			}

			if (cells[cellIndex].c_G43.c_HZ3 == 0xFF && cells[cellIndex].c_G43.c_RYA == 0xFF) {
				cells[cellIndex].c_G43.c_JZ3 = 0xFF;
				cells[cellIndex].c_G43.c_T33 = 0xFF;
			}
		}

		private void WritePosition(c_W5A sprms) {
			if (!IsFloating) {
				return;
			}

			// Horizontal anchor goes to bits 6-7 and vertical to bits 4-5, the positions
			// SetAnchors reads back; e.g. values 2 and 1 give (8 | 1) << 4 = 0x90.
			int anchors = (byte) HorizontalAnchor << 2;
			anchors = (anchors | (byte) VerticalAnchor) << 4;

			sprms.c_TMG(0x360D, (ushort) anchors); // sprmTPc

			// A positive offset with no named position is written as it stands; named positions
			// are written as the negative codes that SetHorizontalPosition maps back, and any
			// other case writes the offset unchanged.
			if (HorizontalOffset>0 && HorizontalPosition ==  0) {
				sprms.c_TMG(0x940E, HorizontalOffset); // sprmTDxaAbs
			}
			else if (HorizontalPosition == AbsoluteHorizontalPosition.Center) {
				sprms.c_TMG(0x940E, (short) - 4);
			}
			else if (HorizontalPosition == AbsoluteHorizontalPosition.Right) {
				sprms.c_TMG(0x940E, (short) - 8);
			}
			else if (HorizontalPosition == AbsoluteHorizontalPosition.Inside) {
				sprms.c_TMG(0x940E, (short) - 12);
			}
			else if (HorizontalPosition == AbsoluteHorizontalPosition.Outside) {
				sprms.c_TMG(0x940E, (short) - 16);
			}
			else {
				sprms.c_TMG(0x940E, HorizontalOffset); 
			}

			// Same scheme as the horizontal case, with vertical codes from -4 to -20 that
			// SetVerticalPosition maps back.
			if (VerticalOffset > 0 && VerticalPosition == 0) {
				sprms.c_TMG(0x940F, VerticalOffset); // sprmTDyaAbs
			}
			else if (VerticalPosition == AbsoluteVerticalPosition.Top) {
				sprms.c_TMG(0x940F, (short) - 4);
			}
			else if (VerticalPosition == AbsoluteVerticalPosition.Center) {
				sprms.c_TMG(0x940F, (short) - 8);
			}
			else if (VerticalPosition == AbsoluteVerticalPosition.Bottom) {
				sprms.c_TMG(0x940F, (short) - 12);
			}
			else if (VerticalPosition == AbsoluteVerticalPosition.Inside) {
				sprms.c_TMG(0x940F, (short) - 16);
			}
			else if (VerticalPosition == AbsoluteVerticalPosition.Outside) {
				sprms.c_TMG(0x940F, (short) - 20);
			}
			else {
				sprms.c_TMG(0x940F, VerticalOffset); 
			}
			// The left distance is always written for a floating row, the top one only when
			// non-zero.
			sprms.c_TMG(0x9410, DistanceLeft); // sprmTDxaFromText
			
			if (DistanceTop != 0) {
				sprms.c_TMG(0x9411, DistanceTop); // sprmTDyaFromText
			}
		}

		internal void ReadPosition(c_W5A sprms) {
			// Every matched case sets IsFloating, so one position sprm is enough to make the row
			// floating.
			foreach (c_Y5A sprm in sprms) {
				switch (sprm.c_LW5) {
					case c_N7A.CM:
						IsFloating = true;
						SetAnchors(sprm.c_FU2);
						break;
					case c_N7A.JM:
						IsFloating = true;
						DistanceTop = sprm.c_X8W;
						break;
					case c_N7A.FM:
						IsFloating = true;
						DistanceBottom = sprm.c_X8W;
						break;
					case c_N7A.GM:
						IsFloating = true;
						DistanceLeft = sprm.c_X8W;
						break;
					case c_N7A.HM:
						IsFloating = true;
						DistanceRight = sprm.c_X8W;
						break;
					case c_N7A.DM:
						IsFloating = true;
						SetHorizontalPosition(sprm.c_X8W);
						break;
					case c_N7A.EM:
						IsFloating = true;
						SetVerticalPosition(sprm.c_X8W);
						break;
				}
			}
		}

		private void SetAnchors(byte value) {
			// The top two bits give the horizontal anchor; e.g. 0x90 gives 2 here and 1 for the
			// vertical part. Values 0 and 3 leave the current anchor unchanged.
			int horizontal = value >> 6;
			if (horizontal == 1) {
				HorizontalAnchor = RelativeHorizontalPosition.Margin;
			}
			else if (horizontal == 2) {
				HorizontalAnchor = RelativeHorizontalPosition.Page;
			}
			int vertical = (value >> 4) & (0x3);
			if (vertical == 1) {
				VerticalAnchor = RelativeVerticalPosition.Page;
			}
			else if (vertical == 2) {
				VerticalAnchor = RelativeVerticalPosition.Paragraph;
			}
		}

		private void SetVerticalPosition(short value) {
			// Positive values are offsets and the listed negative codes are named positions; 0 and
			// other negatives are kept as offsets. Neither branch resets the other field.
			if (value > 0) {
				VerticalOffset = value;
			}
			else if (value==-4) {
				VerticalPosition = AbsoluteVerticalPosition.Top;
			}
			else if (value == -8) {
				VerticalPosition = AbsoluteVerticalPosition.Center;
			}
			else if (value == -12) {
				VerticalPosition = AbsoluteVerticalPosition.Bottom;
			}
			else if (value == -16) {
				VerticalPosition = AbsoluteVerticalPosition.Inside;
			}
			else if (value == -20) {
				VerticalPosition = AbsoluteVerticalPosition.Outside;
			}
			else {
				VerticalOffset = value;
			}
		}

		private void SetHorizontalPosition(short value) {
			// Mirrors SetVerticalPosition but stops at -16; -20 and other unlisted values are kept
			// as offsets.
			if (value > 0) {
				HorizontalOffset = value;
			}
			else if (value == -4) {
				HorizontalPosition = AbsoluteHorizontalPosition.Center;
			}
			else if (value == -8) {
				HorizontalPosition = AbsoluteHorizontalPosition.Right;
			}
			else if (value == -12) {
				HorizontalPosition = AbsoluteHorizontalPosition.Inside;
			}
			else if (value == -16) {
				HorizontalPosition = AbsoluteHorizontalPosition.Outside;
			}
			else {
				HorizontalOffset = value;
			}
		}
	}
}
