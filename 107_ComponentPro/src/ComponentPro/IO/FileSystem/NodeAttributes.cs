using System;
using System.IO;

namespace ComponentPro.IO.FileSystem
{
    /// <summary>
    /// <para>Contains attributes of a virtual file system node.</para>
    /// </summary>
    public class NodeAttributes : IEquatable<NodeAttributes>
    {
        /// <summary>
        /// Equality and hashing depend only on these flags, and they cannot change after
        /// construction.
        /// </summary>
        private FileAttributes _fileAttributes;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeAttributes"/> class.
        /// </summary>
        /// <param name="fileAttributes">The attributes of the file or directory.</param>
        public NodeAttributes(FileAttributes fileAttributes)
        {
            this.FileAttributes = fileAttributes;
        }

        /// <summary>
        /// <para>Compares current <see cref="NodeAttributes"/> instance to specified instance.</para>
        /// </summary>
        /// <param name="other">The <see cref="NodeAttributes"/> instance for comparison.</param>
        /// <returns><see langword="true"/> if two <see cref="NodeAttributes"/> are identical, <see langword="false"/> if 
        /// two <see cref="NodeAttributes"/> are not identical or if <paramref name="other"/> is <see langword="null"/>.</returns>
        public bool Equals(NodeAttributes other)
        {
            // Two instances are equal exactly when their flag values match.
            return !ReferenceEquals(null, other) && (ReferenceEquals(this, other) || FileAttributes == other.FileAttributes);
        }

        /// <summary>
        /// <para>Compares current <see cref="NodeAttributes"/> instance to specified object.</para>
        /// </summary>
        /// <param name="obj">The object for comparison.</param>
        /// <returns><see langword="true"/> if two objects are identical, <see langword="false"/> if 
        /// two objects are not identical or if <paramref name="obj"/> is not of type <see cref="NodeAttributes"/>.</returns>
        public override bool Equals(object obj)
        {
            // The exact type must match, so a subclass instance never equals a base-class
            // instance.
            return !ReferenceEquals(null, obj) && (ReferenceEquals(this, obj) || obj.GetType() == GetType() && Equals((NodeAttributes) obj));
        }

        /// <summary>
        /// Gets the hash code for the object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // The hash is the raw flag value, which keeps it consistent with Equals.
            return (int) FileAttributes;
        }

        /// <summary>
        /// Evaluates wether two <see cref="NodeAttributes"/> instances are equal.
        /// </summary>
        public static bool operator ==(NodeAttributes left, NodeAttributes right)
        {
            // object.Equals handles null on either side: two nulls are equal, one null is not.
            return Equals(left, right);
        }

        /// <summary>
        /// Evaluates wether two <see cref="NodeAttributes"/> instances are different.
        /// </summary>
        public static bool operator !=(NodeAttributes left, NodeAttributes right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns string that represents current instance.
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            return string.Format("FileAttributes: {0}", FileAttributes);
        }

        /// <summary>
        /// <para>Attributes of the file or directory.</para>
        /// </summary>
        public FileAttributes FileAttributes
        {
            get
            {
                return _fileAttributes;
            }
            private set
            {
                _fileAttributes = value;
            }
        }

        /// <summary>
        /// <para>Specifies if the file can be only read or read and written to.</para>
        /// </summary>
        public Boolean IsReadOnly
        {
            // Only the ReadOnly flag is tested. Other flags do not affect the result.
            get
            { return (FileAttributes & FileAttributes.ReadOnly) != 0; }
        }
    }
}
