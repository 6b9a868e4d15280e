namespace ComponentPro.IO.FileSystem
{
    using System;

    /// <summary>
    ///     Provides creation, access and modification time for files.
    /// </summary>
    public class NodeTimeInfo : IEquatable<NodeTimeInfo>
    {
        /// <summary>
        /// The three times are kept in UTC by the constructor; the setters are private, so an
        /// instance never changes after construction.
        /// </summary>
        private DateTime creationTime;
        /// <summary>
        /// Used to mix the three hash codes in GetHashCode.
        /// </summary>
        private const int HashMultiplier = 397;
        private static NodeTimeInfo empty;

        private DateTime lastAccessTime;
        private DateTime lastWriteTime;

        /// <summary>
        ///     Represents the algebric identity for this type.
        /// </summary>
        static NodeTimeInfo()
        {
            // All three times are MinValue, which has Unspecified kind; ToUtc only relabels it as
            // Utc at the same tick, so Empty compares equal to any instance built from three
            // MinValue times.
            Empty = new NodeTimeInfo(DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="NodeTimeInfo" /> class.
        /// </summary>
        /// <param name="createTime">The creation time.</param>
        /// <param name="lastAccessTime">The last access time.</param>
        /// <param name="lastWriteTime">The last write time.</param>
        public NodeTimeInfo(DateTime? createTime = null, DateTime? lastAccessTime = null, DateTime? lastWriteTime = null)
        {
            // A null time defaults to the current UTC time, not to MinValue, so new NodeTimeInfo()
            // is not Empty.
            CreationTime = ToUtc(createTime ?? DateTime.UtcNow);
            LastAccessTime = ToUtc(lastAccessTime ?? DateTime.UtcNow);
            LastWriteTime = ToUtc(lastWriteTime ?? DateTime.UtcNow);
        }

        /// <summary>
        ///     Converts the given time to UTC; a time of unspecified kind is taken as UTC to whole seconds.
        /// </summary>
        /// <param name="timeInfo">The time to convert.</param>
        /// <returns>The date time calculated based on Kind.</returns>
        private DateTime ToUtc(DateTime timeInfo)
        {
            // Unspecified times are taken to be UTC; only Local times are actually shifted.
            switch (timeInfo.Kind)
            {
                case DateTimeKind.Unspecified:
                {
                    // Rebuilding from the date and time fields drops everything below whole
                    // seconds: 12:00:05.750 becomes 12:00:05 UTC.
                    return new DateTime(timeInfo.Year, timeInfo.Month, timeInfo.Day, timeInfo.Hour, timeInfo.Minute,
                        timeInfo.Second, DateTimeKind.Utc);
                }
                case DateTimeKind.Local:
                {
                    // Local times are shifted to UTC using the host time zone; Utc times are kept
                    // exactly, including fractions of a second.
                    return timeInfo.ToUniversalTime();
                }
                default:
                {
                    return timeInfo;
                }
            }
        }

        #region Overridden Members from Object

        /// <summary>
        ///     Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        ///     <c>true</c> if the current object is equal to the other parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(NodeTimeInfo other)
        {
            if (!ReferenceEquals(null, other))
            {
                // Compares DateTime ticks, so times that differ only in sub-second precision are
                // not equal.
                return ReferenceEquals(this, other) ||
                       CreationTime.Equals(other.CreationTime) &&
                       LastAccessTime.Equals(other.LastAccessTime) &&
                       LastWriteTime.Equals(other.LastWriteTime);
            }

            return false;
        }

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj.GetType() == GetType() && Equals((NodeTimeInfo) obj);
        }

        /// <summary>
        ///     Serves as a hash function for this type.
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="T:ComponentPro.IO.FileSystem.NodeTimeInfo" />.
        /// </returns>
        public override int GetHashCode()
        {
            // Overflow from the multiplications wraps around by design; an unchecked context keeps
            // it from throwing.
            unchecked
            {
                var hashCode = CreationTime.GetHashCode();
                // Each earlier hash is multiplied before the next one is XOR-ed in, so the order
                // of the fields matters: swapping the creation and write times changes the hash.
                hashCode = (hashCode*HashMultiplier) ^ LastAccessTime.GetHashCode();
                return (hashCode*HashMultiplier) ^ LastWriteTime.GetHashCode();
            }
        }

        #endregion

        #region Public Members

        /// <summary>
        ///     Returns a value indicating whether the given time info is empty.
        /// </summary>
        /// <param name="timeInfo">The target value to check.</param>
        public static bool IsNullOrEmpty(NodeTimeInfo timeInfo)
        {
            // Because both arguments are NodeTimeInfo, Equals here is object.Equals, which calls
            // the virtual Equals.
            return timeInfo == null || Equals(timeInfo, Empty);
        }

        /// <summary>
        ///     Indicates whether two instances of the <see cref="NodeTimeInfo" /> are equal to each other.
        /// </summary>
        /// <param name="left">The first <see cref="NodeTimeInfo" />.</param>
        /// <param name="right">The second <see cref="NodeTimeInfo" />.</param>
        /// <returns>
        ///     <c>true</c> if the specified <paramref name="left" /> is equal to the specified <paramref name="right" />;
        ///     otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>This method calls the <see cref="Equals(NodeTimeInfo)" /> method of <see cref="NodeTimeInfo" />.</remarks>
        public static bool operator ==(NodeTimeInfo left, NodeTimeInfo right)
        {
            return Equals(left, right);
        }

        /// <summary>
        ///     Indicates whether two instances of the <see cref="NodeTimeInfo" /> are not equal to each other.
        /// </summary>
        /// <param name="left">The first <see cref="NodeTimeInfo" />.</param>
        /// <param name="right">The second <see cref="NodeTimeInfo" />.</param>
        /// <returns>
        ///     <c>true</c> if the specified <paramref name="left" /> is not equal to the specified <paramref name="right" />;
        ///     otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        ///     This method calls the <see cref="Equals(NodeTimeInfo)" /> method of <see cref="NodeTimeInfo" />.
        /// </remarks>
        public static bool operator !=(NodeTimeInfo left, NodeTimeInfo right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        ///     Returns a string representation of the current instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return $"CreateTime: {CreationTime}, LastAccessTime: {LastAccessTime}, LastWriteTime: {LastWriteTime}";
        }

        /// <summary>
        ///     Builds new instance of the <see cref="NodeTimeInfo" /> with the given <paramref name="createTime" />.
        /// </summary>
        /// <param name="createTime">The create time to be set on new instance.</param>
        /// <returns>The new instance with the given creation time.</returns>
        public NodeTimeInfo WithCreateTime(DateTime createTime)
        {
            // Goes back through the constructor, so the new time is converted by ToUtc and an
            // Unspecified input loses its sub-second part.
            return new NodeTimeInfo(createTime, LastAccessTime, LastWriteTime);
        }

        /// <summary>
        ///     Builds new instance of the <see cref="NodeTimeInfo" /> with the given <paramref name="lastAccessTime" />.
        /// </summary>
        /// <param name="lastAccessTime">The last access time to be set on new instance.</param>
        /// <returns>The new instance with the given access time.</returns>
        public NodeTimeInfo WithLastAccessTime(DateTime lastAccessTime)
        {
            return new NodeTimeInfo(CreationTime, lastAccessTime, LastWriteTime);
        }

        /// <summary>
        ///     Builds new instance of the <see cref="NodeTimeInfo" /> with the given <paramref name="lastWriteTime" />.
        /// </summary>
        /// <param name="lastWriteTime">The last write time to be set on new instance.</param>
        /// <returns>The new instance with the given write time.</returns>
        public NodeTimeInfo WithLastWriteTime(DateTime lastWriteTime)
        {
            return new NodeTimeInfo(CreationTime, LastAccessTime, lastWriteTime);
        }

        /// <summary>
        ///     Gets a date and time of the creation time for the file or directory.
        /// </summary>
        public DateTime CreationTime
        {
            get => creationTime;
            private set => creationTime = value;
        }

        /// <summary>
        ///     Gets an instance of the empty/identity version of this type.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once UnusedMember.Global
        public static NodeTimeInfo Empty
        {
            get => empty;
            private set => empty = value;
        }

        /// <summary>
        ///     Gets a date and time of the last access time for the file or directory.
        /// </summary>
        public DateTime LastAccessTime
        {
            get => lastAccessTime;
            private set => lastAccessTime = value;
        }

        /// <summary>
        ///     Returns the last write access time for the file or directory.
        /// </summary>
        public DateTime LastWriteTime
        {
            get => lastWriteTime;
            private set => lastWriteTime = value;
        }

        #endregion
    }
}
