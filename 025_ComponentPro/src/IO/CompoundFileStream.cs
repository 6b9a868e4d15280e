/*
 * Base for streams inside a compound file. A flag fixed at construction decides whether each
 * sector operation goes to the owner's short-sector table and short stream, or to its regular
 * ones. Subclasses supply only the first sector id. Everything else sends allocation, position
 * lookup, table access and sector size on to the owner.
 */
namespace ComponentPro.IO {
	internal abstract class CompoundFileStream : global::OutlookMsgFileStream {
		internal CompoundFileStream(CompoundFile owner, bool isShortStream)
			: base() {
			this._owner = owner;
			this._isShortStream = isShortStream;
		}

		internal void AddToSat(int sectorId) {
			if (this._isShortStream) {
				this._owner.AddToShortSat(sectorId);
			} else {
				this._owner.AddToSat(sectorId);
			}
		}

		internal long GetPosition(int sectorId) {
			return this._isShortStream ? this._owner.GetShortPosition(sectorId) : this._owner.GetPosition(sectorId);
		}

		internal abstract int FirstSectorId {
			get;
		}

		internal AutoSeekableStream Inner {
			get {
				// The wrapper is created on first access and cached, so it wraps whichever owner
				// stream was current at that moment.
				if (this._inner == null) {
					this._inner = new AutoSeekableStream(this._isShortStream ? this._owner.ShortStream : this._owner.Inner);
				}
				return this._inner;
			}
		}

		internal bool IsShortStream {
			get {
				return this._isShortStream;
			}
		}

		internal CompoundFile Owner {
			get {
				return this._owner;
			}
		}

		internal System.Collections.Generic.List<int> SAT {
			get {
				return this._isShortStream ? this._owner.SSAT : this._owner.SAT;
			}
		}

		internal int SectorSize {
			get {
				return this._isShortStream ? this._owner.ShortSectorSize : this._owner.SectorSize;
			}
		}

		private AutoSeekableStream _inner;
		private bool _isShortStream;
		private CompoundFile _owner;
	}
}
