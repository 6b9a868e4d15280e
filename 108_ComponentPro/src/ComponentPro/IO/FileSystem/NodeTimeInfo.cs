using System;

namespace ComponentPro.IO.FileSystem
{
	/// <summary>
	/// Time information of a node, which contains creation-, last access- and last write- time.
	/// </summary>
	public class NodeTimeInfo : IEquatable< NodeTimeInfo >
	{
		#region Constants

		private const int HashPrime = 397;

		#endregion
		#region Constructors

		/// <summary>
		/// DateTime.MinValue has Unspecified kind, so AdjustToUtc rebuilds it as UTC with the same
		/// ticks.
		/// </summary>
		static NodeTimeInfo()
		{
			Empty = new NodeTimeInfo( DateTime.MinValue, DateTime.MinValue, DateTime.MinValue );
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="NodeTimeInfo"/> class.
		/// </summary>
		/// <param name="createTime">The create time.</param>
		/// <param name="lastAccessTime">The last access time.</param>
		/// <param name="lastWriteTime">The last write time.</param>
		public NodeTimeInfo( DateTime? createTime, DateTime? lastAccessTime, DateTime? lastWriteTime )
		{
			// A null argument means the current UTC time, so missing times never produce Empty.
			CreationTime = AdjustToUtc( createTime ?? System.DateTime.UtcNow );
			LastAccessTime = AdjustToUtc( lastAccessTime ?? System.DateTime.UtcNow );
			LastWriteTime = AdjustToUtc( lastWriteTime ?? System.DateTime.UtcNow );
		}

		/// <summary>
		/// Unspecified is taken to be UTC already and is not shifted. Rebuilding from its parts
		/// drops everything below one second, so 12:00:00.750 becomes 12:00:00 UTC. Local is
		/// converted, and Utc keeps its full precision.
		/// </summary>
		private DateTime AdjustToUtc( DateTime time )
		{
			if ( time.Kind == DateTimeKind.Unspecified )
				return new DateTime( time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, DateTimeKind.Utc );

			if ( time.Kind == DateTimeKind.Local )
				return time.ToUniversalTime();
			return time;

		}
		/// <summary>
		/// Determines whether the specified NodeTimeInfo is equal to this instance.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public bool Equals( NodeTimeInfo other )
		{
			if ( !ReferenceEquals( null, other ) )
			{
				if ( !ReferenceEquals( this, other ) )
				{
					// DateTime.Equals compares ticks only and ignores Kind.
					return CreationTime.Equals( other.CreationTime ) && LastAccessTime.Equals( other.LastAccessTime ) && LastWriteTime.Equals( other.LastWriteTime );
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns>
		/// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals( object obj )
		{
			if ( ReferenceEquals( null, obj ) )
				return false;
			if ( ReferenceEquals( this, obj ) )
				return true;
			return obj.GetType() == GetType() && Equals( (NodeTimeInfo)obj );
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			unchecked {
				int hashCode = CreationTime.GetHashCode();
				// Runs unchecked, so the multiply by HashPrime wraps on overflow instead of
				// throwing.
				hashCode = (hashCode * HashPrime) ^ LastAccessTime.GetHashCode();
				return (hashCode * HashPrime) ^ LastWriteTime.GetHashCode();
			}
		}

		/// <summary>
		/// Determines whether the specified node time info is null or empty.
		/// </summary>
		/// <param name="timeInfo">The time info.</param>
		/// <returns>
		/// 	<c>true</c> if reference is null or equals to NodeTimeInfo.Empty; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsNullOrEmpty( NodeTimeInfo timeInfo )
		{
			// object.Equals calls the overridden Equals, so this is a value comparison with
			// Empty's three MinValue times.
			return timeInfo == null || Equals( timeInfo, Empty );
		}

		/// <summary>
		/// Equals operator.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator ==( NodeTimeInfo left, NodeTimeInfo right )
		{
			// Uses object.Equals rather than ==, because == would call this operator again.
			return Equals( left, right );
		}

		/// <summary>
		/// Not equals operator.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns></returns>
		public static bool operator !=( NodeTimeInfo left, NodeTimeInfo right )
		{
			return !Equals( left, right );
		}
		/// <summary>
		/// Generates a string representation.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
		return string.Format("CreateTime: {0}, LastAccessTime: {1}, LastWriteTime: {2}", CreationTime, LastAccessTime, LastWriteTime);
		}
		/// <summary>
		/// Creates a new NodeTimeInfo with updated creation time.
		/// </summary>
		/// <param name="createTime">The create time.</param>
		/// <returns></returns>
		public NodeTimeInfo WithCreateTime( DateTime createTime )
		{
			// The new value goes through AdjustToUtc again. The kept values are already UTC, so
			// they pass through unchanged.
			return new NodeTimeInfo( createTime, LastAccessTime, LastWriteTime );
		}

		/// <summary>
		/// Creates a new NodeTimeInfo with updated last access time.
		/// </summary>
		/// <param name="lastAccessTime">Last access time.</param>
		/// <returns></returns>
		public NodeTimeInfo WithLastAccessTime( DateTime lastAccessTime )
		{
			return new NodeTimeInfo( CreationTime, lastAccessTime, LastWriteTime );
		}

		/// <summary>
		/// Creates a new NodeTimeInfo with updated last write time.
		/// </summary>
		/// <param name="lastWriteTime">Last write time.</param>
		/// <returns></returns>
		public NodeTimeInfo WithLastWriteTime( DateTime lastWriteTime )
		{
			return new NodeTimeInfo( CreationTime, LastAccessTime, lastWriteTime );
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets the creation time of a node, in UTC.
		/// </summary>
		public DateTime CreationTime
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets empty NodeTimeInfo where all properties are equal to DateTime.MinValue.
		/// </summary>
		public static NodeTimeInfo Empty
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets last access time of a node, in UTC.
		/// </summary>
		public DateTime LastAccessTime
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the last write time of a node, in UTC.
		/// </summary>
		public DateTime LastWriteTime
		{
			get;
			private set;
		}

		#endregion
	}
}
