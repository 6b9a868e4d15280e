namespace ComponentPro.IO.FileSystem
{
    using System;
    using System.IO;

    /// <summary>
    /// Node content (used only for files).
    /// </summary>
    public sealed partial class NodeContent : IDisposable, INode
    {
        /// <summary>
        /// The detected last error in fs handle close.
        /// </summary>
        internal const string DetectedLastErrorInFsHandleClose = nameof(DetectedLastErrorInFsHandleClose);

        /// <summary>
        /// The disposed.
        /// </summary>
        private bool disposed;
        private readonly Lazy<VfsBaseNode> vfsBaseNode;
        private readonly Type contentType;
        private ObjectHolder<Stream> m_stream;
        private Node m_Vnode;

        /// <summary>
        /// The i dispose.
        /// </summary>
        void IDispose()
        {
            // Every member below calls this guard first, so any use after Dispose throws
            // ObjectDisposedException.
            if (disposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }

        /// <summary>
        /// The managed dispose.
        /// </summary>
        /// <param name="managed">
        /// The managed.
        /// </param>
        void ManagedDispose(bool managed)
        {
            // Only the held stream is released. Once CreateReadOnlyContent has set m_stream to
            // null, there is nothing left to dispose here.
            if (managed && this.m_stream != null)
            {
                this.m_stream.Object.Dispose();
            }
        }

        /// <summary>
        /// The create empty content.
        /// </summary>
        /// <returns>
        /// The <see cref="NodeContent"/>.
        /// </returns>
        internal static NodeContent CreateEmptyContent()
        {
            // This is backed by a new in-memory stream and is created without a node, so Vnode's
            // proxy wrapping never applies to it.
            return new NodeContent(new MemoryStream(), Type.ImmediateWrite);
        }

        /// <summary>
        /// The create read only content.
        /// </summary>
        /// <returns>
        /// The <see cref="NodeContent"/>.
        /// </returns>
        internal NodeContent CreateReadOnlyContent()
        {
            this.IDispose();
            // Content that is already read-only is returned as the same instance, not copied.
            if (this.IsReadOnly)
            {
                return this;
            }

            // The stream passes to the new read-only content and the reference here is dropped.
            // After that, disposing this instance no longer disposes a stream that the new content
            // owns.
            var result = CreateReadOnlyContent(this.GetStream());
            this.m_stream = null;
            return result;
        }

        /// <summary>
        /// The create content.
        /// </summary>
        /// <param name="stream">
        /// The stream.
        /// </param>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <returns>
        /// The <see cref="NodeContent"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        internal static NodeContent CreateContent(Stream stream, Node node)
        {
            // Content made here is always delayed-write. Assigning Vnode then wraps its stream,
            // and that wrapping needs a node.
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            var content = new NodeContent(stream, Type.DelayedWrite) { Vnode = node };
            return content;
        }

        private static VfsBaseNode CreateVfsBaseNode()
        {
            return new VfsBaseNode();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeContent"/> class which has delayed write access to it's content <paramref name="stream"/>.
        /// The content will be written to its node when the node is closed.
        /// </summary>
        /// <param name="stream"><see cref="System.IO.Stream" />.</param>
        /// <returns>
        /// The <see cref="NodeContent" />.
        /// </returns>
        public static NodeContent CreateDelayedWriteContent(Stream stream)
        {
            return new NodeContent(stream, Type.DelayedWrite);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeContent"/> class which has immediate write access to it's content <paramref name="stream"/>.
        /// The content will be written to its node as long as the stream is written.
        /// </summary>
        /// <param name="stream"><see cref="System.IO.Stream" />.</param>
        /// <returns>
        /// The <see cref="NodeContent" />.
        /// </returns>
        public static NodeContent CreateImmediateWriteContent(Stream stream)
        {
            return new NodeContent(stream, Type.ImmediateWrite);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeContent"/> class which has read-only access to it's content <paramref name="stream"/>.
        /// </summary>
        /// <param name="stream"><see cref="System.IO.Stream" />.</param>
        /// <returns>
        /// The <see cref="NodeContent" />.
        /// </returns>
        public static NodeContent CreateReadOnlyContent(Stream stream)
        {
            return new NodeContent(stream, Type.ReadOnly);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing.
            if (this.disposed)
            {
                return;
            }

            // disposed is set only after the stream is released. If releasing throws, the instance
            // is not marked disposed and a later Dispose tries again.
            this.ManagedDispose(true);
            this.disposed = true;
        }

        /// <summary>
        /// Gets the content <see cref="System.IO.Stream"/>.
        /// You should always dispose the stream when you have finished accessing it.
        /// </summary>
        public Stream GetStream()
        {
            this.IDispose();
            return ObjectHolder<Stream>.GetObject(this.m_stream);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has a stream.
        /// </summary>
        private bool HasStream
        {
            get
            {
                this.IDispose();
                // Despite the name, this is true only for delayed-write content. Read-only and
                // immediate-write content also hold a stream, but they are never wrapped.
                return this.contentType == Type.DelayedWrite;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Node"/>.
        /// </summary>
        internal Node Vnode
        {
            get
            {
                this.IDispose();
                return this.m_Vnode;
            }

            set
            {
                this.IDispose();
                this.m_Vnode = value;
                // Only delayed-write content gets its stream wrapped in a ProxyStream bound to the
                // node and to this content. Each assignment wraps whatever object is held at that
                // moment.
                if (this.HasStream)
                {
                    var stream = this.m_stream.Object;
                    this.m_stream.SetObject(ProxyStream.Create(stream, this.m_Vnode, this));
                }
            }
        }

        internal VfsBaseNode VfsBaseNode
        {
            get
            {
                this.IDispose();
                // The Lazy creates its value on first access, and only after the disposed check
                // passes.
                return this.vfsBaseNode.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="NodeContent"/> is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                this.IDispose();
                return this.contentType == Type.ReadOnly;
            }
        }

        ExtendedProperties INode.ExtendedProperties
        {
            get
            {
                this.IDispose();
                return this.VfsBaseNode;
            }
        }

        /// <summary>
        /// The type enum.
        /// </summary>
        private enum Type
        {
            /// <summary>
            /// The values are distinct powers of two, but every factory shown passes exactly one of
            /// them.
            /// </summary>
            ReadOnly = 1,
            DelayedWrite = 2,
            ImmediateWrite = 4
        }
    }
}
