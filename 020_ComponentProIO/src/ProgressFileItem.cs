using System;
using System.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{

	#region ProgressFileItem Class

	/// <summary>Represents an item in the filesystem</summary>
	public partial class ProgressFileItem
	{
		internal const long MaxInitialCapacity = -2;

		/// <summary>
		/// Bit 0x01 holds the removed flag and bit 0x02 the create-parent-directories flag; the two
		/// "Not" masks are their complements, used to clear one bit without touching the other.
		/// </summary>
		private byte _Properties;

		private const byte s_PropertiesCreateParentDirectories = 0x02;
		private const byte s_PropertiesRemoved = 0x01;
		private const byte s_PropertiesNotRemoved = 0xFE;
		private const byte s_PropertiesNotCreateParentDirectories = 0xFD;

		private ProgressFileList _Owner;
		private ProgressFileItem _Parent;
		private ProgressFileItem _FirstChild;
		private ProgressFileItem _NextSibling;
		private TransferState _State;

		private int _childrenCount;

		private FileInfoBase _SourceFileInfo;
		private Stream _SourceStream;
		private long _SourceOffset;
		internal long _length = -1;
		private FileInfoBase _DestinationFileInfo;
		private Stream _DestinationStream;
		private long _DestinationOffset;
		internal int _List_Index;
		internal int _CurrentTickCount;
		internal long _CurrentValue;
		internal long _LastValue;
		internal CancelStateInfo _CurrentState;
		internal int _InitialCapacity;
		internal int _CurrentIncrement;
		internal int _ChunkCount;

		private long _BytesPerSecond;
		private Exception _Error;
		private DateTime _Started;
		private DateTime _Ended;
		private object _Tag;
		private int _Priority;
		private FileOverwriteMode? _OverwriteMode;
		private OptionValue _HasFiles = OptionValue.No;

		internal bool _IsFlatten;

		internal System.Threading.ManualResetEvent _ThreadEvent = new System.Threading.ManualResetEvent( false );

		internal object _CurrentChunkLockObject = new object( );

		/// <summary>
		/// Packed into _Properties together with _Removed, so setting one of the two flags never
		/// changes the other.
		/// </summary>
		internal bool _CreateParentDirectory
		{
			get	{ return ( this._Properties & s_PropertiesCreateParentDirectories ) != 0; }
			set
			{
				if ( value )
					this._Properties |= s_PropertiesCreateParentDirectories;
				else
					this._Properties &= s_PropertiesNotCreateParentDirectories;
			}
		}

		internal bool _Removed
		{
			get { return ( this._Properties & s_PropertiesRemoved ) != 0; }
			set
			{
				if ( value )
					this._Properties |= s_PropertiesRemoved;
				else
					this._Properties &= s_PropertiesNotRemoved;
			}
		}

		internal OptionValue HasFiles
		{
			get
			{
				return this._HasFiles;
			}
			// Propagates upward: each ancestor whose value differs is set too, so one change can
			// ripple to the root. The walk stops at the first ancestor that already holds the
			// value.
			set
			{
				this._HasFiles = value;
				if ( this._Parent != null && this._Parent.HasFiles != value )
					this._Parent.HasFiles = value;
			}
		}

		internal ProgressFileItem( )
		{
		}

		/// <summary> Initializes a new instance of the <see cref="ProgressFileItem"/> class.</summary>
		/// <param name="sourceFileInfo">The source file info.</param>
		/// <param name="destFileInfo">The destination file info.</param>
		public ProgressFileItem( FileInfoBase sourceFileInfo, FileInfoBase destFileInfo )
		{
			_SourceFileInfo = sourceFileInfo;
			_DestinationFileInfo = destFileInfo;
		}

		/// <summary>
		/// Only the first child created for a parent is linked as FirstChild; later children leave
		/// the parent's link unchanged and must be chained through NextSibling elsewhere.
		/// </summary>
		internal ProgressFileItem( FileInfoBase item, ProgressFileItem parent, bool createParentDirectory )
		{
			_SourceFileInfo = item;
			_Parent = parent;
			this._CreateParentDirectory = createParentDirectory;
			if ( parent != null && parent.FirstChild == null )
				parent.FirstChild = this;
		}

		/// <summary> Skips this item.</summary>
		public void Skip( )
		{
			if ( this._CurrentState != null )
			{
				this._CurrentState._Value = CancelState.Skip;
				XTrace.WriteLine( ( ITraceSource )null, TraceEventType.Verbose, "ProgressFileList", "Operation scheduled to skip." );
				return;
			}

			this._State = TransferState.ItemSkipped;
		}

		/// <summary> Sets the cancel status for this element to cancel.</summary>
		/// <remarks>
		/// <para>Set this property while the operation is in a transfer to cancel this item. The outcome depends on the state of the item in the transfer pipeline. </para>
		/// </remarks>
		/// <exception cref="InvalidOperationException">This item is cannot be canceled, because it is not in a transfer.</exception>
		public void Cancel( )
		{
			if ( this._CurrentState != null )
			{
				this._CurrentState._Value = CancelState.Cancel;
				XTrace.WriteLine( ( ITraceSource )null, TraceEventType.Verbose, "ProgressFileList", "Operation scheduled to cancel." );
			}
			else
				throw new InvalidOperationException( "Cannot cancel this item when it's not in a transfer.");
		}

		/// <summary>Checks for cancellation and updates state accordingly</summary>
		/// <returns>True if canceled</returns>
		public bool CheckForCancellation( )
		{
			if ( this._CurrentState == null )
				return false;

			if ( this._CurrentState._Value == CancelState.Cancel ||
				( ( SourceFileInfo != null && SourceFileInfo.FileSystem != null && SourceFileInfo.FileSystem.IsTransferAborted( ) ) ||
				  DestinationFileInfo != null && DestinationFileInfo.FileSystem != null && DestinationFileInfo.FileSystem.IsTransferAborted( ) ) )
				throw new FileSystemOperationCanceledException( "The operation was canceled.", this );

			if ( this._CurrentState._Value == CancelState.Skip )
			{
				State = TransferState.ItemSkipped;
				return true;
			}

			return false;
		}

		/// <summary>Returns a <see cref="System.String"/> that represents the object.</summary>
		/// <returns>A <see cref="System.String"/> that represents the object.</returns>
		public override string ToString( )
		{
			if ( SourceFileInfo != null )
			{
				if ( DestinationFileInfo == null )
					return string.Format( "{0} - {1}", State, SourceFileInfo.Name );
				else
					return string.Format( "{4} - {0}({1}) => {2}({3})", SourceFileInfo.FileSystem, SourceFileInfo.Name, DestinationFileInfo.FileSystem, DestinationFileInfo.Name, State );
			}

			return base.ToString( );
		}

		/// <summary>Current state of the progress</summary>
		/// <value>The state.</value>
		public TransferState State
		{
			get { return this._State; }
			internal set { this._State = value; }
		}

		/// <summary>Returns the parent item</summary>
		/// <value>The parent.</value>
		public ProgressFileItem Parent { get { return this._Parent; } internal set { this._Parent = value; } }

		/// <summary>Returns the first child</summary>
		/// <value>The first child.</value>
		public ProgressFileItem FirstChild { get { return this._FirstChild; } internal set { this._FirstChild = value; } }

		/// <summary>Returns the next sibling</summary>
		/// <value>The next sibling.</value>
		public ProgressFileItem NextSibling { get { return this._NextSibling; } internal set { this._NextSibling = value; } }

		/// <summary>Returns the owner-list of this item</summary>
		/// <value>The owner.</value>
		public ProgressFileList Owner { get { return this._Owner; } internal set { this._Owner = value; } }

		/// <summary>Returns the transfer statistics object of this item</summary>
		/// <value>The transfer statistics.</value>
		public FileSystemTransferStatistics TransferStatistics { get { return this._Owner._Statistics; } }

		/// <summary>Returns the number of children</summary>
		/// <value>The children count.</value>
		public int ChildrenCount { get { return this._childrenCount; } internal set { this._childrenCount = value; } }

		/// <summary>Source file item.</summary>
		/// <value>The source file info.</value>
		public FileInfoBase SourceFileInfo { get { return this._SourceFileInfo; } internal set { this._SourceFileInfo = value; } }

		/// <summary>Source stream.</summary>
		/// <value>The source stream.</value>
		public Stream SourceStream { get { return this._SourceStream; } internal set { this._SourceStream = value; } }

		/// <summary>Global source offset.</summary>
		/// <value>The source offset.</value>
		public long SourceOffset { get { return this._SourceOffset; } internal set { this._SourceOffset = value; } }

		/// <summary>Source file length</summary>
		/// <value>The length.</value>
		public long Length
		{
			get
			{
				// When the source length is known, the result is measured from SourceOffset. An
				// explicit _length caps it: source 1000, offset 200, _length 500 gives min(500,
				// 800) = 500. With no _length it gives 800.
				if ( SourceFileInfo != null && SourceFileInfo.Length >= 0 )
				{
					long relativeLength = SourceFileInfo.Length - SourceOffset;
					if ( this._length == -1 )
						return relativeLength;

					// The offset lies past the end of the source, so the length is reported as
					// unknown (-1).
					if ( relativeLength < 0 )
						return -1;

					return Math.Min( this._length, ( SourceFileInfo.Length - SourceOffset ) );
				}
				// The source length is unknown, so only the explicit _length is returned, which
				// may be -1.
				return _length;
			}
		}

		/// <summary>Destination file item.</summary>
		/// <value>The destination file info.</value>
		public FileInfoBase DestinationFileInfo { get { return _DestinationFileInfo; } internal set { _DestinationFileInfo = value; } }

		/// <summary>Destination stream.</summary>
		/// <value>The destination stream.</value>
		public Stream DestinationStream { get { return _DestinationStream; } internal set { _DestinationStream = value; } }

		/// <summary>Global destination offset.</summary>
		/// <value>The destination offset.</value>
		public long DestinationOffset { get { return _DestinationOffset; } internal set { _DestinationOffset = value; } }

		/// <summary>Returns the progress percentage</summary>
		/// <value>The percentage.</value>
		public float Percentage
		{
			get
			{
				if ( this._State == TransferState.FileCopied )
					return 100;
				if ( this._State == TransferState.Copying || this._State == TransferState.StartCopyingFile || this._State == TransferState.Comparing || this._State == TransferState.StartComparingFile )
				{
					// Percentage is counted over the whole file from position 0 when only the
					// source length is known. When _length is set, it counts only the bytes of
					// this range, so offset is reset to 0.
					long total, offset = SourceOffset;
					if ( SourceFileInfo != null && SourceFileInfo.Length > -1 )
					{
						if ( this._length <= -1 )
							total = SourceFileInfo.Length;
						else
						{
							total = this._length;
							offset = 0;
						}
					}
					else
					{
						// Source size is unknown: total is the explicit range end, _length plus
						// SourceOffset. With no _length, progress cannot be computed and 0 is
						// returned.
						total = _length;
						if ( total <= -1 )
							return 0;
						total += SourceOffset;
					}

					if ( _CurrentValue + offset >= total )
						return 100;

					// IgnoreFileSize measures progress only over the bytes after the offset:
					// offset 200, total 1000, 400 done gives 400*100/800 = 50.
					if ( TransferStatistics.IgnoreFileSize )
						return _CurrentValue * 100f / ( total - offset );
					else
					{
						var progress = ( _CurrentValue + offset ) * 100f / total;

						return progress;
					}
				}

				return 0;
			}
		}

		/// <summary>Number of bytes transferred</summary>
		/// <value>The bytes transferred.</value>
		public long BytesTransferred
		{
			get { return _CurrentValue; }
			// Setting resets _LastValue as well, so the next speed sample does not count this jump
			// as transferred bytes.
			internal set
			{
				this._CurrentValue = value;
				this._LastValue = value;
			}
		}

		private bool IsProgressStarted( )
		{
			return this._State == TransferState.Copying || this._State == TransferState.Comparing;
		}

		/// <summary>
		/// Recomputes only after at least BytesPerSecondUpdateInterval ms have passed. The first
		/// sample is taken as is. Later ones blend 60% old and 40% new, then scale by 101/1000: old
		/// 1000, new 2000 gives (6000+8000)*101/1000 = 1414.
		/// </summary>
		internal void ComputeBytesPerSecond( )
		{
			if ( IsProgressStarted( ) )
			{
				int currentTickCount = Environment.TickCount;
				// TickCount wraps around, but the int subtraction still gives the right positive
				// difference over a wrap. The timeDiff > 0 check also rules out division by zero.
				int timeDiff = currentTickCount - this._CurrentTickCount;
				if ( timeDiff > 0 && timeDiff >= FileSystem.BytesPerSecondUpdateInterval )
				{
					long diff = _CurrentValue - this._LastValue;
					long bytesPerSecond = diff * 1000 / timeDiff;
					if ( this._BytesPerSecond == 0 )
						this._BytesPerSecond = bytesPerSecond;
					else
						this._BytesPerSecond = ( this._BytesPerSecond * 6 + bytesPerSecond * 4 ) * 101 / 1000;

					this._CurrentTickCount = currentTickCount;
					this._LastValue = this._CurrentValue;
				}
			}
		}

		/// <summary>Instantaneous number of bytes transferred per second</summary>
		/// <value>The bytes per second.</value>
		public long BytesPerSecond
		{
			get { return this._BytesPerSecond; }
		}

		/// <summary>
		/// Returns zero when the speed is unknown (0) or the work is done. Otherwise remaining
		/// bytes / speed, in 100 ns ticks: 5000 bytes left at 1000 B/s gives 50,000,000 ticks = 5
		/// s.
		/// </summary>
		internal static TimeSpan CalculateRemaining( long total, long transferred, long bytesPerSec )
		{
			if ( bytesPerSec == 0 || transferred >= total )
				return TimeSpan.Zero;

			long bytesDiff = total - transferred;
			long ticks = ( bytesDiff * 10000000L ) / bytesPerSec;
			return new TimeSpan( ticks );
		}

		/// <summary>Estimated remaining time until the operation finishes</summary>
		/// <value>The remaining time.</value>
		public TimeSpan RemainingTime
		{
			get
			{
				if ( IsProgressStarted( ) )
					return CalculateRemaining( this.Length, _CurrentValue, this._BytesPerSecond );
				return TimeSpan.Zero;
			}
		}

		/// <summary>Elapsed time since the operation started</summary>
		/// <value>The elapsed time.</value>
		public TimeSpan ElapsedTime
		{
			get
			{
				if ( this._State == TransferState.Copying || this._State == TransferState.FileCopied )
				{
					// An unset _Ended (MinValue) means the item is still running, so the time is
					// measured to now. An _Ended not after _Started yields zero.
					if ( this._Ended == DateTime.MinValue )
						return DateTime.Now - this._Started;
					else if ( this._Ended > this._Started )
						return this._Ended - this._Started;
				}

				return TimeSpan.Zero;
			}
		}

		/// <summary>Exception, if any</summary>
		/// <value>The error.</value>
		public Exception Error
		{
			get { return this._Error; }
			internal set { this._Error = value; }
		}

		/// <summary>Copy start</summary>
		/// <value>The started.</value>
		public DateTime Started
		{
			get { return this._Started; }
			internal set {this._Started = value;}
		}

		/// <summary>Copy end</summary>
		/// <value>The ended.</value>
		public DateTime Ended
		{
			get { return _Ended; }
			internal set { _Ended = value; }
		}

		/// <summary>
		/// You can attach a custom object to this item using this tag.
		/// </summary>
		/// <value>The tag.</value>
		public object Tag
		{
			get { return _Tag; }
			set { _Tag = value; }
		}

		/// <summary>Gets the value that determines the order that items are processed if the list is not sorted. The default is 0.</summary>
		/// <value>
		/// The priority.
		/// </value>
		public int Priority
		{
			get { return this._Priority; }
			set { this._Priority = value; }
		}

		/// <summary>
		/// Gets or sets the overwrite mode for this file.
		/// </summary>
		/// <value>The overwrite mode.</value>
		public FileOverwriteMode? FileOverwriteMode
		{
			get { return this._OverwriteMode; }
			set { this._OverwriteMode = value; }
		}
	}
	#endregion
}
