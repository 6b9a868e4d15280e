using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.IO.FileSystem
{
    /// <summary>
    /// <para>Contains data represented by <see cref="Node"/>.</para>
    /// </summary>
    /// <remarks>
    /// <para>The content is either read-only or can be modified.</para>
    /// </remarks>
    public sealed partial class NodeContent : IDisposable, IHasExtendedProperties
    {
        private bool _disposed;
        /// <summary>
        /// The property bag is created only when ExtendedProperties or BaseNode is first read.
        /// </summary>
        private readonly Lazy<BaseNode> _baseNode = new Lazy<BaseNode>(() => new BaseNode());
        private readonly NodeContentType _type;
        private LockableResource<Stream> _stream;
        private Node _node;

        /// <summary>
        /// <para>The key used to indicate that there was a detection of a last error occurence in FS handle in NodeContent.</para>
        /// </summary>
        internal const string AspNsFsClose = "DetectedLastErrorInFsHandleClose";

        private void DisposedValidation()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        private void Dispose(Boolean disposing)
        {
            if (disposing && _stream != null)
            {
                _stream.Object.Dispose();
            }
        }

        internal static NodeContent CreateMemoryNodeContent()
        {
            // Memory-backed content whose stream is never wrapped, since only DelayedWrite has
            // HasStream set.
            return new NodeContent(new MemoryStream(), NodeContentType.ImmediateWrite);
        }

        /// <summary>
        /// <para>Gets read-only version of the instance.</para>
        /// </summary>
        /// <remarks>
        /// <para>If current <see cref="NodeContent"/> instance is readonly, the result is the same instance.</para>
        /// <para>If current <see cref="NodeContent"/> instance is not readonly, the result is a new 
        /// readonly instance, the current instance is no more valid (subsequent call to any function will throw).</para>
        /// </remarks>
        /// <returns>The result.</returns>
        internal NodeContent ConvertToReadOnly()
        {
            DisposedValidation();

            // Read-only content is returned itself and nothing is copied.
            if (IsReadOnly)
            {
                return this;
            }

            // readonly swap
            var newContent = CreateReadOnlyContent(GetStream());
            _stream = null; // to invalidate possible further calls
            return newContent;
        }

        /// <summary>
        /// <para>Creates <see cref="NodeContent"/> with delayed write content bound to a node.</para>
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="node">The parent node.</param>
        /// <returns>The result.</returns>
        internal static NodeContent CreateNodeContentFromStream(Stream stream, Node node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // The node is assigned after construction so that the Node setter wraps the
            // delayed-write stream.
            var nodeContent = new NodeContent(stream, NodeContentType.DelayedWrite);
            nodeContent.Node = node;
            return nodeContent;
        }

        /// <summary>
        /// <para>Creates <see cref="NodeContent"/> with delayed update behavior.</para>
        /// </summary>
        public static NodeContent CreateDelayedWriteContent(Stream stream)
        {
            return new NodeContent(stream, NodeContentType.DelayedWrite);
        }

        /// <summary>
        /// <para>Creates <see cref="NodeContent"/> with immediate update behavior.</para>
        /// </summary>
        public static NodeContent CreateImmediateWriteContent(Stream stream)
        {
            return new NodeContent(stream, NodeContentType.ImmediateWrite);
        }

        /// <summary>
        /// <para>Creates the <see cref="NodeContent"/> instance with read-only content.</para>
        /// </summary>
        public static NodeContent CreateReadOnlyContent(Stream stream)
        {
            return new NodeContent(stream, NodeContentType.ReadOnly);
        }

        /// <summary>
        /// Releases the content stream.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            // _disposed is set only after Dispose(true) returns, so if it throws a later Dispose
            // runs it again.
            Dispose(true);
            _disposed = true;
        }

        /// <summary>
        /// <para>Returns a stream with node data.</para>
        /// </summary>
        public Stream GetStream()
        {
            DisposedValidation();
            return LockableResource<Stream>.c_a44305c9(_stream);
        }

        private Boolean HasStream
        {
            // Only DelayedWrite content has its stream wrapped when a node is assigned.
            get
            { DisposedValidation(); return _type == NodeContentType.DelayedWrite; }
        }

        /// <summary>
        /// <para>Gets the value that determines whether the content is read-only.</para>
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            { DisposedValidation(); return _type == NodeContentType.ReadOnly; }
        }

        IDictionary<object, object> IHasExtendedProperties.ExtendedProperties
        {
            get { DisposedValidation(); return _baseNode.Value; }
        }

        /// <summary>
        /// <para>Gets or sets the <see cref="Node"/> that contains this <see cref="NodeContent"/> instance.</para>
        /// </summary>
        /// <remarks>
        /// <para>For delayed write content, setting the node wraps the stream so that the node is kept up to date.</para>
        /// </remarks>
        internal Node Node
        {
            get { DisposedValidation(); return _node; }
            set
            {
                DisposedValidation();
                _node = value;
                // Each assignment wraps the current stream object, so assigning again wraps the
                // previous wrapper.
                if (HasStream)
                {
                    var stream = _stream.Object;
                    _stream.SetObject(NodeContentStreamWrapper.Create(stream, _node, this));
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="BaseNode"/>.
        /// </summary>
        internal BaseNode BaseNode
        {
            get { DisposedValidation(); return _baseNode.Value; }
        }

        /// <summary>
        /// Distinct bit values. The type is fixed at construction because _type is readonly.
        /// </summary>
        private enum NodeContentType
        {
            ReadOnly = 1,
            DelayedWrite = 1 << 1,
            ImmediateWrite = 1 << 2
        }
    }
}
