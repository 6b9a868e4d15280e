/*
 * Keeps a table of annotation records with their start positions, a list of unique names that
 * records point to by index, and a side table of position ranges keyed by each record's c_K7W id.
 * Read runs the base end and entry passes, then the name list, then the range table. Write follows
 * the same order, and each write pass stores its stream offset and byte length in the Fib fields
 * that the reading side later seeks to. GetStartOffset and GetEndOffset combine a record's start
 * with its range to give distances from the range edges.
 */
using ComponentPro.IO.Word;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Data;

using System.Drawing.Printing;
using System.Drawing.Imaging;

[CLSCompliant(false)]
internal class NamedPositionTable : PositionTableBase {
	/// <summary>
	/// Unique strings in first-seen order; GetName reads a record's c_XP5 as an index into this
	/// list.
	/// </summary>
	private List<string> names;
	private RangeTable rangeTable;
	private AnnotationRecord cachedEntry;
	/// <summary>
	/// Single-slot cache for GetEntry; -1 means nothing is cached yet, so the first call for index
	/// 0 still does a lookup.
	/// </summary>
	private int cachedIndex = -1;

	/// <summary>
	/// The base constructor runs Initialize, which creates names, and then this class's Read
	/// override, which builds rangeTable.
	/// </summary>
	internal NamedPositionTable(Stream stream, Fib info)
		: base(stream, info) {
	}

	/// <summary>
	/// Empty table for building new content: Initialize has already created the lists, and the
	/// range table starts with no ranges.
	/// </summary>
	internal NamedPositionTable() {
		rangeTable = new RangeTable();
	}

	internal override void Read(Stream stream, Fib info) {
		base.Read(stream, info);
		ReadNames(info.c_SB6, info.c_TB6);
		// Shares the base reader; RangeTable seeks on its own to the offsets held in the Fib.
		rangeTable = new RangeTable(reader, info);
	}

	internal override void Write(Stream stream, Fib info) {
		// The base write comes first because it sets totalLength and writes the end and entry
		// tables; names and ranges then follow in the same stream.
		base.Write(stream, info);
		WriteNames();
		rangeTable.Write(writer, info);
	}

	/// <summary>
	/// A record whose c_K7W is -1 gets a start position but no range; any other id has its range
	/// stored so that GetStartOffset and GetEndOffset can find it.
	/// </summary>
	internal void AddEntry(AnnotationRecord entry, int position, int rangeStart, int rangeEnd) {
		AddEntry(entry, position);
		int rangeId = entry.c_K7W;
		if (rangeId != -1) {
			rangeTable.Add(rangeId, new PositionRange(rangeStart, rangeEnd));
		}
	}

	/// <summary>
	/// Keeps entries and startPositions in step, so entry i starts at startPositions[i].
	/// </summary>
	internal void AddEntry(AnnotationRecord entry, int position) {
		entries.Add(entry);
		AddStart(position);
	}

	/// <summary>
	/// Linear search, so repeated names share one index: adding "A", "B", "A" returns 0, 1, 0.
	/// </summary>
	internal int GetOrAddName(string name) {
		int nameIndex = names.IndexOf(name);
		if (nameIndex == -1) {
			nameIndex = names.Count;
			names.Add(name);
		}
		return nameIndex;
	}

	/// <summary>
	/// Remembers the last record looked up, so repeated calls for the same index skip the list
	/// access.
	/// </summary>
	internal AnnotationRecord GetEntry(int index) {
		if ((index != cachedIndex)
            && (index < entries.Count)) {
              cachedEntry = entries[index];
              cachedIndex = index;
        }
		return cachedEntry;
	}

	/// <summary>
	/// Returns an empty string when there is no record or when its c_XP5 points past the name list.
	/// </summary>
	internal string GetName(int index) {
		AnnotationRecord entry = GetEntry(index);

		if (entry == null) {
			return "";
		}

		if (entry.c_XP5 < names.Count) {
			return names[(int)entry.c_XP5].ToString();
		}
		
		return "";
	}

	/// <summary>
	/// Gives the distance from the range start to the record's start: a start of 120 in a range of
	/// 100–150 gives 20. A record with no range, or whose id is missing from rangeTable, gives 0.
	/// </summary>
	internal int GetStartOffset(int index) {
		AnnotationRecord entry = GetEntry(index);
		if (entry.c_K7W == -1) {
			return 0;
		}
		PositionRange range = rangeTable[entry.c_K7W];
		if (range == null) {
			return 0;
		}
		return (startPositions[index] - range.Start);
	}

	/// <summary>
	/// With the same example, the result is 150 - 120 = 30.
	/// </summary>
	internal int GetEndOffset(int index) {
		AnnotationRecord entry = GetEntry(index);
		if (entry.c_K7W == -1) {
			return 0;
		}
		PositionRange range = rangeTable[entry.c_K7W];
		if (range == null) {
			return 0;
		}
		return (range.End - startPositions[index]);
	}

    internal int GetStart(int index) {
        return startPositions[index];
    }

	/// <summary>
	/// The table is a run of 16-bit character counts, each followed by twice that many bytes of
	/// UTF-16 text; a count of 3 reads 6 bytes. Reading stops at a count of zero or less, or once
	/// the stream reaches position + length.
	/// </summary>
	private void ReadNames(int position, int length) {
		if (length > 0) {
			reader.BaseStream.Position = position;
			long tableEnd = (long)position + length;
			int nameLength = reader.ReadInt16();
			while (nameLength > 0) {
				string name = Encoding.Unicode.GetString(reader.ReadBytes(nameLength * 2));
				// Names go through GetOrAddName, so a duplicate in the stream is stored only once.
				GetOrAddName(name);
				if (reader.BaseStream.Position >= tableEnd) {
					nameLength = 0;
				} else {
					nameLength = reader.ReadInt16();
				}
			}
		}
	}

	private void WriteNames() {
		if (names.Count > 0) {
			// Offset and byte length go into the same Fib fields that ReadNames takes; with no
			// names, both fields are left untouched.
			fileInfo.c_SB6 = (int)writer.BaseStream.Position;
			foreach (string name in names) {
				// Writes the character count, not the byte count, matching the doubling in
				// ReadNames.
				writer.Write((short)name.Length);
				writer.Write(Encoding.Unicode.GetBytes(name));
			}
			fileInfo.c_TB6 = (int)(writer.BaseStream.Position - fileInfo.c_SB6);
		}
	}

	protected override void Initialize() {
		base.Initialize();
		names = new List<string>();
	}

	protected override void ReadEnds() {
		int length = fileInfo.c_N95;
		if (length > 0) {
			reader.BaseStream.Position = fileInfo.c_L95;
			// Ends are 4-byte integers, so a byte length of 12 gives 3 ends.
			ReadEnds(length / 4);
		}
	}

	protected override void ReadEntries() {
		int length = fileInfo.c_M95;
		if (length > 0) {
			reader.BaseStream.Position = fileInfo.c_K95;
			// Records are 30 bytes each. base.ReadEntries then appends the remembered closing
			// position, so startPositions ends up one item longer than entries.
			ReadEntries(length, 30);
			base.ReadEntries();
		}
	}

	/// <summary>
	/// Called once per record with the record's position and the next position; the base records
	/// the start, then the record is parsed from entryReader.
	/// </summary>
	protected override void OnEntryRead(BinaryReader entryReader, int position, int nextPosition) {
		base.OnEntryRead(entryReader, position, nextPosition);
		entries.Add(new AnnotationRecord(entryReader));
	}

	protected override void WriteEntries() {
		// Writes the start positions closed by totalLength, then each record's bytes through
		// c_FOB, and stores the table's offset and length for ReadEntries.
		fileInfo.c_K95 = (int)writer.BaseStream.Position;
		WriteStarts(totalLength);
		foreach (AnnotationRecord entry in entries) {
			entry.c_FOB(writer);
		}
		fileInfo.c_M95 = (int)(writer.BaseStream.Position - fileInfo.c_K95);
	}

	protected override void WriteEndTable() {
		// With no ends, nothing is written and c_L95 and c_N95 keep their values.
		if (endPositions.Count > 0) {
			fileInfo.c_L95 = (int)writer.BaseStream.Position;
			WriteEnds();
			fileInfo.c_N95 = (int)(writer.BaseStream.Position - fileInfo.c_L95);
		}
	}

	internal class PositionRange {
		internal PositionRange(int start, int end) {
			this.end = end;
			this.start = start;
		}

		internal int Start {
			get { return start; }
			set { start = value; }
		}

		internal int End {
			get { return end; }
			set { end = value; }
		}

		private int start = -1;
		private int end = -1;
	}

	/// <summary>
	/// Maps range ids to start and end positions: ids[i] names the range at index i of positions,
	/// so both must grow together.
	/// </summary>
	internal class RangeTable {
		private BookmarkPositionTable positions;
		private int count;
		private List<int> ids = new List<int>();

		internal RangeTable(BinaryReader reader, Fib info) {
			Read(reader, info);
		}

		internal RangeTable() {
			positions = new BookmarkPositionTable();
		}

		internal void Read(BinaryReader reader, Fib info) {
			ReadHeader(reader, info.c_UB6, info.c_VB6);
			// A table without ranges (comments on a point) still gets its empty position list, which Add and
			// Write use.
			positions = count > 0 ? new BookmarkPositionTable(reader.BaseStream, count, info.c_EC6, info.c_FC6, info.c_GC6, info.c_HC6) : new BookmarkPositionTable();
		}

		/// <summary>
		/// Appends the start, then sets the end at index c_ZQ5 - 1, so ids, starts and ends stay
		/// aligned.
		/// </summary>
		internal void Add(int id, PositionRange range) {
			ids.Add(id);
			positions.c_JEC(range.Start);
			positions.SetEnd((positions.c_ZQ5 - 1), range.End);
		}

		/// <summary>
		/// Builds a new PositionRange on each call, so changing it does not change the table; an
		/// unknown id gives null.
		/// </summary>
		internal PositionRange this[int id] {
			get {
				if (ids.Contains(id)) {
					int idIndex = ids.IndexOf(id);
					PositionRange range = new PositionRange(positions.GetStart(idIndex), positions.GetEnd(idIndex));
					return range;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// Sorts copies of the starts and carries the ids along, so the header and start table come
		/// out in start order; starts [50, 10] with ids [7, 3] become [10, 50] and [3, 7]. An empty
		/// table writes nothing and leaves its Fib fields as they were.
		/// </summary>
		internal void Write(BinaryWriter writer, Fib info) {
			if (positions.c_ZQ5 == 0) {
				return;
			}
			int total = positions.c_ZQ5;
			int[] starts = new int[(total)];
			int[] sortedIds = new int[(total)];
			int wp;
			for (wp = 0; wp < positions.c_ZQ5; wp++) {
				starts[wp] = positions.GetStart(wp);
				sortedIds[wp] = ids[wp];
			}

            System.Array.Sort(starts, sortedIds, new IntComparer());

			info.c_UB6 = (int)writer.BaseStream.Position;
			WriteHeader(writer, sortedIds);
			info.c_VB6 = (int)(writer.BaseStream.Position - info.c_UB6);
			// The start and end tables are both closed by c_E85 + 2.
			int terminator = info.c_E85 + 2;
			info.c_EC6 = (int)writer.BaseStream.Position;
			WriteStartPositions(writer, starts, sortedIds, terminator);
			info.c_FC6 = (int)(writer.BaseStream.Position - info.c_EC6);
			info.c_GC6 = (int)writer.BaseStream.Position;
			WriteEndPositions(writer, terminator);
			info.c_HC6 = (int)(writer.BaseStream.Position - info.c_GC6);
		}

		/// <summary>
		/// Skips the first 16-bit value, reads the count and a second 16-bit value, then for each
		/// entry keeps only the middle of three 32-bit integers as its id.
		/// </summary>
		private void ReadHeader(BinaryReader reader, int position, int length) {
			if (length > 0) {
				reader.BaseStream.Position = position + 2;
				count = reader.ReadInt16();
				reader.ReadInt16();
				for (int i = 0; i < count; i++) {
					reader.ReadInt32();
					ids.Add(reader.ReadInt32());
					reader.ReadInt32();
				}
			}
		}

		/// <summary>
		/// Mirrors ReadHeader: -1, the count and 10, then three integers per range with the id in
		/// the middle.
		/// </summary>
		private void WriteHeader(BinaryWriter writer, int[] idList) {
			writer.Write((short)-1);
			writer.Write((short)positions.c_ZQ5);
			writer.Write((short)10);
			for (int i = 0; i < idList.Length; i++) {
				writer.Write(0x01000000);
				writer.Write(idList[i]);
				writer.Write(-1);
			}
		}

		/// <summary>
		/// After the sorted starts and the terminator, writes for each start the index of its id in
		/// the unsorted ids list; this ties each start back to its end, which WriteEndPositions
		/// writes in unsorted order.
		/// </summary>
		private void WriteStartPositions(BinaryWriter writer, int[] starts, int[] idList, int terminator) {
			int[] idIndexes = new int[(starts.Length)];
			int next = 0;
			for (int i = 0; i < starts.Length; i++) {
				idIndexes[next] = ids.IndexOf(idList[i]);
				writer.Write(starts[i]);
				next++;
			}
			writer.Write(terminator);
			for (int i = 0; i < starts.Length; i++) {
				writer.Write(idIndexes[i]);
			}
		}

		private void WriteEndPositions(BinaryWriter writer, int terminator) {
			for (int i = 0; i < positions.c_ZQ5; i++) {
				writer.Write(positions.GetEnd(i));
			}
			writer.Write(terminator);
		}

        /// <summary>
        /// Plain ascending order on boxed ints, used to order the keys in Array.Sort.
        /// </summary>
        internal class IntComparer : System.Collections.IComparer {
		    public int Compare(object first, object second) {
			    int i = (int)first;
			    int j = (int)second;
			    if (i > j) {
			        return 1;
			    } else if (i != j) {
			        return -1;
			    } else {
			        return 0;
			    }
		    }
		}
	}
}
