/*
 * Base for position tables that hold a list of end positions, a list of start positions paired
 * with records, and the Fib whose fields locate each table in the stream. Constructing with a
 * stream calls Initialize and then the virtual Read, which runs ReadEnds before ReadEntries. Write
 * computes totalLength from Fib lengths, then calls WriteEndTable and WriteEntries. Subclasses
 * choose the table locations and use the protected read and write helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using System.Drawing.Printing;
using System.Drawing.Imaging;
using ComponentPro.Word;

[CLSCompliant(false)]
internal abstract class PositionTableBase  {
	protected Fib fileInfo;
	protected List<int> endPositions;
	protected List<int> startPositions;
	protected List<AnnotationRecord> entries;
	protected List<short> shortValues;

	protected BinaryReader reader;
	protected BinaryWriter writer;

	protected int lastEndIndex;
	protected int reservedValue1;
	protected int reservedValue2;
	/// <summary>
	/// Sum of seven Fib lengths, set by Write; subclasses write it as the closing start position.
	/// </summary>
	protected int totalLength;

	/// <summary>
	/// Initialize runs first so the lists exist before Read; because Read is virtual, a subclass
	/// override runs before the subclass constructor body.
	/// </summary>
	internal PositionTableBase(Stream stream, Fib info) :this() {
		Read(stream, info);
	}

	/// <summary>
	/// The position after the last record read, held until ReadEntries adds it as the final start;
	/// it stays -1 when no record was read.
	/// </summary>
	private int lastEntryEnd = -1;

	internal PositionTableBase() {
		Initialize();
	}

	internal bool ContainsStart(int position) {
		return startPositions.Contains(position);
	}

	internal bool ContainsEnd(int position) {
		return endPositions.Contains(position);
	}

	internal virtual void Read(Stream stream, Fib info) {
		fileInfo = info;
		reader = new BinaryReader(stream);
		ReadEnds();
		ReadEntries();
	}

	internal virtual void Write(Stream stream, Fib info) {
		fileInfo = info;
		writer = new BinaryWriter(stream);
		totalLength = fileInfo.c_E85 + fileInfo.c_F85 + fileInfo.c_G85 + fileInfo.c_J85 + fileInfo.c_K85 + fileInfo.c_M85 + fileInfo.c_L85;
		WriteEndTable();
		WriteEntries();
	}

	internal virtual void AddEnd(int position) {
		endPositions.Add(position);
	}

	/// <summary>
	/// Returns 0 when the list is empty; otherwise index must be in range.
	/// </summary>
	internal virtual int GetEnd(int index) {
		if (endPositions.Count != 0) {
			return endPositions[index];
		} else {
			return 0;
		}
	}

	protected virtual void ReadEntries() {
		if (lastEntryEnd != -1) {
			AddStart(lastEntryEnd);
		}
	}

	protected void ReadEntries(int length, int entrySize) {
		// Passes each record to OnEntryRead through the c_P5A delegate.
		PlcReader.c_TYB(reader, length, entrySize, new c_P5A(OnEntryRead));
	}

	protected void AddStart(int position) {
		startPositions.Add(position);
	}

	protected virtual void Initialize() {
		endPositions = new List<int>();
		startPositions = new List<int>();
		entries = new List<AnnotationRecord>();
		shortValues = new List<short>();
	}

	protected void ReadEnds(int count) {
		// Index of the last end read, which is -1 when count is 0.
		lastEndIndex = count - 1;
		for (int i = 0; i < count; i++) {
			AddEnd(reader.ReadInt32());
		}
	}

	protected void WriteEnds() {
		foreach (int i in endPositions) {
			writer.Write(i);
		}
	}

	protected virtual void WriteStarts(int finalPosition) {
		// One start per entry: after a read the list also holds the read closing position, which
		// finalPosition replaces.
		int count = System.Math.Min(startPositions.Count, entries.Count);
		for (int i = 0; i < count; i++) {
			writer.Write(startPositions[i]);
		}
		if (count > 0) {
			writer.Write(finalPosition);
		}
	}

	/// <summary>
	/// Records each record's start and keeps the following position, so the last one can close the
	/// list.
	/// </summary>
	protected virtual void OnEntryRead(BinaryReader entryReader, int position, int nextPosition) {
		AddStart(position);
		lastEntryEnd = nextPosition;
	}

	protected abstract void WriteEntries();
	protected abstract void ReadEnds();
	protected abstract void WriteEndTable();

	internal int LastEndIndex {
		get { return lastEndIndex; }
	}
}
