namespace ComponentPro.IO.FileSystem
{
    using System;

    /// <summary>
    /// The NodeTimeInfo struct.
    /// </summary>
    public class NodeTimeInfo : IEquatable<NodeTimeInfo>
    {
        /// <summary>
        /// The hash code multiplier <see cref="int"/>.
        /// </summary>
        private const int HashMultiplier = 397;

        /// <summary>
        /// The create time private member.
        /// </summary>
        private DateTime m_creationTime;

        /// <summary>
        /// The last access time private member.
        /// </summary>
        private DateTime m_lastAccessTime;

        /// <summary>
        /// The last write time private member.
        /// </summary>
        private DateTime m_lastWriteTime;

        /// <summary>
        /// The empty private member.
        /// </summary>
        private static NodeTimeInfo m_empty;

        /// <summary>
        /// Initializes static members of the <see cref="NodeTimeInfo"/> class.
        /// </summary>
        static NodeTimeInfo()
        {
            // All three times are DateTime.MinValue. ToUtc relabels them as UTC without changing
            // their ticks, and IsNullOrEmpty compares against this instance.
            Empty = new NodeTimeInfo(DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeTimeInfo"/> class.
        /// </summary>
        /// <param name="createTime">
        /// The create time.
        /// </param>
        /// <param name="lastAccessTime">
        /// The last access time.
        /// </param>
        /// <param name="lastWriteTime">
        /// The last write time.
        /// </param>
        public NodeTimeInfo(DateTime? createTime = null, DateTime? lastAccessTime = null, DateTime? lastWriteTime = null)
        {
            // A null argument defaults to the current UTC time. Each default reads the clock on
            // its own, so three defaults can differ by a few ticks. Every value is normalized to
            // UTC.
            this.CreationTime = ToUtc(createTime ?? DateTime.UtcNow);
            this.LastAccessTime = ToUtc(lastAccessTime ?? DateTime.UtcNow);
            this.LastWriteTime = ToUtc(lastWriteTime ?? DateTime.UtcNow);
        }

        /// <summary>
        /// Converts the specified time to UTC.
        /// </summary>
        /// <param name="dateTime">The time.</param>
        /// <returns>The UTC time.</returns>
        private DateTime ToUtc(DateTime dateTime)
        {
            // An Unspecified time is taken to be UTC already. The clock reading is kept, the kind
            // becomes Utc and the fraction of a second is dropped. For example, 10:15:30.750
            // becomes 10:15:30 UTC.
            if (dateTime.Kind == DateTimeKind.Unspecified)
            {
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, DateTimeKind.Utc);
            }

            if (dateTime.Kind == DateTimeKind.Local)
            {
                // A Local time is converted using the machine's current time zone rules.
                return dateTime.ToUniversalTime();
            }

            // A Utc time passes through unchanged, milliseconds included.
            return dateTime;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(NodeTimeInfo other)
        {
            if (!ReferenceEquals(other, null))
            {
                if (!ReferenceEquals(this, other))
                {
                    // DateTime.Equals compares ticks only and ignores Kind. After the constructor,
                    // every stored value is UTC anyway.
                    return this.CreationTime.Equals(other.CreationTime)
                           && this.LastAccessTime.Equals(other.LastAccessTime)
                           && this.LastWriteTime.Equals(other.LastWriteTime);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified <see cref="object"/> is equal to the current <see cref="object"/>; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="object"/> to compare with the current <see cref="object"/>.</param>
        public override bool Equals(object obj)
        {
            // The runtime types must match, so a derived instance never equals a base one.
            return obj != null
                   && (ReferenceEquals(this, obj) || obj.GetType() == this.GetType() && this.Equals((NodeTimeInfo)obj));
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing in a checked
            // build. The three hashes are combined in a fixed order with the multiplier 397, so
            // swapping two of the times changes the result.
            unchecked
            {
                int num1 = this.CreationTime.GetHashCode();
                int num2 = ((num1 * HashMultiplier) ^ this.LastAccessTime.GetHashCode());
                int num3 = ((num2 * HashMultiplier) ^ this.LastWriteTime.GetHashCode());
                return num3;
            }
        }

        /// <summary>
        /// The is null or empty.
        /// </summary>
        /// <param name="timeInfo">
        /// The time info.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool IsNullOrEmpty(NodeTimeInfo timeInfo)
        {
            // Empty means all three times equal DateTime.MinValue. A null instance also counts as
            // empty.
            return timeInfo == null || Equals(timeInfo, Empty);
        }

        /// <summary>
        /// Determines whether the specified left is equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// <c>true</c> if the specified left is equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(NodeTimeInfo left, NodeTimeInfo right)
        {
            // object.Equals handles nulls: two nulls are equal, and a single null is not.
            return Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified left is equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// <c>true</c> if the specified left is equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(NodeTimeInfo left, NodeTimeInfo right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return string.Format("CreateTime: {0}, LastAccessTime: {1}, LastWriteTime: {2}", this.CreationTime, this.LastAccessTime, this.LastWriteTime);
        }

        /// <summary>
        /// The with create time.
        /// </summary>
        /// <param name="createTime">
        /// The create time.
        /// </param>
        /// <returns>
        /// The <see cref="NodeTimeInfo"/>.
        /// </returns>
        public NodeTimeInfo WithCreateTime(DateTime createTime)
        {
            // Every With method goes through the constructor. The new time is therefore normalized
            // to UTC, and the original instance is left unchanged.
            return new NodeTimeInfo(createTime, this.LastAccessTime, this.LastWriteTime);
        }

        /// <summary>
        /// The with last access time.
        /// </summary>
        /// <param name="lastAccessTime">
        /// The last access time.
        /// </param>
        /// <returns>
        /// The <see cref="NodeTimeInfo"/>.
        /// </returns>
        public NodeTimeInfo WithLastAccessTime(DateTime lastAccessTime)
        {
            return new NodeTimeInfo(this.CreationTime, lastAccessTime, this.LastWriteTime);
        }

        /// <summary>
        /// The with last write time.
        /// </summary>
        /// <param name="lastWriteTime">
        /// The last write time.
        /// </param>
        /// <returns>
        /// The <see cref="NodeTimeInfo"/>.
        /// </returns>
        public NodeTimeInfo WithLastWriteTime(DateTime lastWriteTime)
        {
            return new NodeTimeInfo(this.CreationTime, this.LastAccessTime, lastWriteTime);
        }

        /// <summary>
        /// Gets the create time.
        /// </summary>
        /// <value>
        /// </value>
        public DateTime CreationTime
        {
            get
            {
                return this.m_creationTime;
            }

            private set
            {
                this.m_creationTime = value;
            }
        }

        /// <summary>
        /// Gets empty.
        /// </summary>
        /// <value>
        /// </value>
        public static NodeTimeInfo Empty
        {
            get
            {
                return m_empty;
            }

            private set
            {
                m_empty = value;
            }
        }

        /// <summary>
        /// Gets the last access time.
        /// </summary>
        /// <value>
        /// </value>
        public DateTime LastAccessTime
        {
            get
            {
                return this.m_lastAccessTime;
            }

            private set
            {
                this.m_lastAccessTime = value;
            }
        }

        /// <summary>
        /// Gets the last write time.
        /// </summary>
        /// <value>
        /// </value>
        public DateTime LastWriteTime
        {
            get
            {
                return this.m_lastWriteTime;
            }

            private set
            {
                this.m_lastWriteTime = value;
            }
        }
    }
}
