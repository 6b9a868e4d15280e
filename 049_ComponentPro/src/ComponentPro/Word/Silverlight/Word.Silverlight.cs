/*
 * Reads and writes a header table through a binary stream, keeping header numbers in iNum and
 * offsets in iPos. Read stores the fib and a reader, has the subclass parse the table, then
 * LoadReferences appends the end offset that ParsePap recorded, if any. Write sums the text counts
 * into totalLength before the subclass builds references and saves.
 */
using System;
using System.IO;
using ComponentPro.DocCommon;
using System.Collections.Generic;
namespace ComponentPro.Word.Silverlight {
	[CLSCompliant(false)]
	abstract class HeaderTableBase {
		protected FibBase fib;
		protected List<int> iPos;
		protected List<int> iNum;
		protected List<ParagraphPropertiesPlex> ppPls;
		protected List<short> iSTD;
		protected BinaryReader br;
		protected BinaryWriter bw;
		protected int iCurrentPpPlx;
		protected int totalLength;
		protected int iStdbaseOffset;		// the offset of base stds
		protected int iStdOffset;
		protected abstract void SaveToFile();
		protected abstract void ParseHeaderTable();
		protected abstract void InitReferences();
		internal int RgFcLcbOffset {
			get {
				return iCurrentPpPlx;
			}
		}
		/// <summary>
		/// Chaining to this() creates the lists before Read fills them.
		/// </summary>
		internal HeaderTableBase(Stream _Stream,FibBase _fib) : this() {
			Read(_Stream,_fib);
		}
		/// <summary>
		/// -1 means ParsePap never ran, so LoadReferences adds nothing.
		/// </summary>
		int iPlcfHddOffset = -1;
		internal HeaderTableBase() {
			Init();
		}
		internal bool ContainsHeaderPosition(int _Position) {
			return iPos.Contains(_Position);
		}
		internal bool ContainsHeaderNumber(int _Number) {
			return iNum.Contains(_Number);
		}
		internal virtual void Read(Stream _Stream,FibBase _fib) {
			fib = _fib;
			br = new BinaryReader(_Stream);
			ParseHeaderTable();
			LoadReferences();
		}
		internal virtual void Write(Stream _Stream,FibBase _fib) {
			fib = _fib;
			bw = new BinaryWriter(_Stream);
			// totalLength is set before InitReferences and SaveToFile so both can use it.
			totalLength = fib.CcpText + fib.CcpFtn + fib.CcpHdd + fib.CcpAtn + fib.CcpEdn + fib.CcpTxbx + fib.CcpHdrTxbx;
			InitReferences();
			SaveToFile();
		}
		internal virtual void AddHeaderNumber(int _Number) {
			iNum.Add(_Number);
		}
		internal virtual int HeaderTableNumber(int _Index) {
			// With no numbers, any index gives 0; otherwise an index out of range throws.
			if (iNum.Count != 0) {
				return iNum[_Index];
			} else return 0;
		}
		protected virtual void LoadReferences() {
			if (iPlcfHddOffset != -1) {
				LoadCHPXFKPs(iPlcfHddOffset);
			}
		}
		protected void LoadPpPlxs(int _Offset,int _Length) {
			PlcfUtil.ParsePlcfW6(br,_Offset,_Length,new ParsePlcfDelegate(ParsePap));
		}
		protected void LoadCHPXFKPs(int _Offset) {
			iPos.Add(_Offset);
		}
		protected virtual void Init() {
			iNum = new List<int>();
			iPos = new List<int>();
			ppPls = new List<ParagraphPropertiesPlex>();
			iSTD = new List<short>();
		}
		protected void ParseHeaderTable(int _Length) {
			// For _Length 3 this reads 12 bytes and sets iCurrentPpPlx to 2; for 0 it reads
			// nothing and sets -1.
			iCurrentPpPlx = _Length-1;
			for (int i=0; i<_Length; i++) {
				AddHeaderNumber(br.ReadInt32());
			}
		}
		protected void WriteHeaderNumbers() {
			foreach (int number in iNum) {
				bw.Write(number);
			}
		}
		protected virtual void WriteFCreferences(int _TempPos) {
			foreach (int number in iPos) {
				bw.Write(number);
			}
			// The trailing _TempPos is written only after at least one position, so an empty table
			// writes nothing.
			if (iPos.Count>0) {
				bw.Write(_TempPos);
			}
		}
		/// <summary>
		/// Each call appends its start and overwrites the end offset, so only the last end is kept.
		/// </summary>
		protected virtual void ParsePap(System.IO.BinaryReader _Reader,int _StartPos,int _EndPos) {
			LoadCHPXFKPs(_StartPos);
			iPlcfHddOffset = _EndPos;
		}
	}
}
