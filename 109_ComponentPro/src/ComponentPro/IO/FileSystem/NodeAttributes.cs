namespace ComponentPro.IO.FileSystem
{
    using System;
    using System.IO;

    /// <summary>
    /// Attributes for directories, files, streams, and links.
    /// </summary>
    public class NodeAttributes : IEquatable<NodeAttributes>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeAttributes"/> class.
        /// </summary>
        /// <param name="fileAttributes"></param>
        public NodeAttributes(FileAttributes fileAttributes)
        {
            // The flags are stored exactly as given; no combination is rejected or normalized.
            this.FileAttributes = fileAttributes;
        }

        /// <summary>
        /// Gets a value indicating whether a file or directory is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // True whenever the ReadOnly flag is set, whatever other flags come with it.
                return (this.FileAttributes & FileAttributes.ReadOnly) != 0;
            }
        }

        /// <summary>
        /// Gets the <see cref="System.IO.FileAttributes"/>.
        /// </summary>
        public FileAttributes FileAttributes { get; private set; }

        /// <summary>
        /// Determines whether the specified <see cref="NodeAttributes"/> is equal to this instance.
        /// </summary>
        /// <param name="other"><see cref="NodeAttributes"/>.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="NodeAttributes"/> is equal to this instance;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(NodeAttributes other)
        {
            // Two instances are equal exactly when their flag values match. A null argument is
            // never equal.
            return !ReferenceEquals(null, other)
                   && (ReferenceEquals(this, other) || this.FileAttributes == other.FileAttributes);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance;
        /// otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The runtime types must match, so a derived instance never equals a base instance,
            // even with identical flags.
            return obj != null
                   && (ReferenceEquals(this, obj) || obj.GetType() == this.GetType() && this.Equals((NodeAttributes)obj));
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The raw flag value is the hash, which stays consistent with Equals comparing only
            // that value. For example, ReadOnly | Hidden hashes to 3.
            return (int)this.FileAttributes;
        }

        /// <summary>
        /// Determines whether the specified <see cref="NodeAttributes"/> instances are equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="NodeAttributes"/> instances are equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(NodeAttributes left, NodeAttributes right)
        {
            // object.Equals checks for null on either side before calling the virtual Equals. Two
            // nulls compare equal, and one null compares unequal.
            return Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="NodeAttributes"/> instances are not equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="NodeAttributes"/> instances are not equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(NodeAttributes left, NodeAttributes right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("FileAttributes: {0}", this.FileAttributes);
        }
    }
}
