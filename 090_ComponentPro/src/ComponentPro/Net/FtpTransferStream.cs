/*
 * Base stream for one FTP data transfer: it holds the data socket, an optional secure socket, the
 * transfer mode, the channel settings and the owning Ftp object. A new stream can take over the
 * previous transfer's open data connection, and PrepareDataSocket then decides whether to reuse
 * that connection or replace it. Read, Write, Seek, SetLength and Position all throw, and the Can*
 * properties are false, so a subclass overrides the direction it supports. Dispose calls OnClose
 * and then resets the connection.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ComponentPro.Net
{
	internal abstract partial class FtpTransferStream : Stream
	{
        protected AsyncOperation _asyncOp;
        private long _length;
        protected byte[] _blockBuffer;
        protected string _afterTransferCommand;
        protected bool _socketHandedOver;
        protected Ftp _owner;
        protected int _lastActivity;
        protected bool _resultShouldExist;
        protected string _command;
        protected FtpResponse _response;
        protected FtpDataChannelSettings _channelSettings;
        protected long _offset;
        private TlsSession _session;
        protected ISocket _dataSocket;
        protected ISocket _secureDataSocket;
        protected long _transferred;
        protected FtpTransferMode _transferMode;

        public FtpTransferStream(bool resultShouldExist, Ftp ftp, FtpTransferStream previous, string afterTransferCommand, long offset, string command, long maxLength, AsyncOperation asyncOp)
        {
            _asyncOp = asyncOp;
            _length = maxLength;
            _owner = ftp;
            _resultShouldExist = resultShouldExist;

            if (previous != null)
            {
                // Take over the data connection of the previous transfer when it is still open
                if (previous._dataSocket != null && previous._dataSocket.Connected)
                {
                    _lastActivity = previous._lastActivity;
                    _transferMode = previous._transferMode;
                    _blockBuffer = previous._blockBuffer;
                    _channelSettings = previous._channelSettings;
                    _dataSocket = previous._dataSocket;
                    previous._dataSocket = null;
                    _secureDataSocket = previous._secureDataSocket;
                    previous._secureDataSocket = null;
                    previous._socketHandedOver = true;
                }
                else
                {
                    // The previous data connection is gone, so that stream is reset with reason
                    // DataSocketLost.
                    previous.ResetConnection(FtpResetReason.DataSocketLost);
                }
            }

            _afterTransferCommand = afterTransferCommand;
            _offset = offset;
            _command = command;
        }

        public IAsyncResult BeginAccept()
        {
            // Active mode needs a socket that can accept; BeginAccept is called with no callback
            // and no state.
            ISocketExt socket = _dataSocket as ISocketExt;
            if (socket == null)
                throw new FtpException("Active mode not supported on this socket type.", FtpExceptionStatus.OperationFailed);

            return socket.BeginAccept(null, null);
        }

        internal bool IsExtendedSocketMissing(ISocket socket)
        {
            // True when either this stream's data socket or the given socket is not an ISocketExt.
            return !(_dataSocket is ISocketExt) || !(socket is ISocketExt);
        }

        protected override void Dispose(bool disposing)
        {
            // Runs only when disposing; the finalizer path does nothing.
            if (disposing)
            {
                OnClose();
                ResetConnection(FtpResetReason.StreamDisposed);
            }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException(FtpMessages.Unreadable);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException(FtpMessages.Unseekable);
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException(FtpMessages.Unseekable);
        }

        internal void SetResponse(FtpResponse response)
        {
            _response = response;
        }

        /// <summary>
        /// Prepares the data socket for a transfer. Returns <c>true</c> when the open data connection can be reused.
        /// </summary>
        public bool PrepareDataSocket(FtpTransferMode mode, ISocketFactory socketFactory, FtpDataChannelSettings settings)
        {
            // Reuse needs block mode, the same mode and settings, and a connected socket last used
            // less than 300000 ms ago: for example _lastActivity 1000 and TickCount 200000 give
            // 199000, so it is reused.
            if (_transferMode == mode && _channelSettings == settings && _transferMode == FtpTransferMode.Block)
            {
                int elapsed = Environment.TickCount - _lastActivity;
                if (_dataSocket.Connected && elapsed < 300000)
                    return true;
            }

            // When a secure socket exists, only it is closed, and both references are cleared.
            if (_secureDataSocket != null)
            {
                _secureDataSocket.Close();
                _secureDataSocket = null;
                _dataSocket = null;
            }
            else if (_dataSocket != null)
            {
                _dataSocket.Close();
                _dataSocket = null;
            }

            _transferMode = mode;
            _channelSettings = settings;

            // Without a factory, the owner's proxy creates the socket within the owner's
            // DataPortRange.
            if (socketFactory != null)
                _dataSocket = socketFactory.CreateSocket();
            else
                _dataSocket = _owner.ActiveProxy.CreateSocket(_owner.DataPortRange);

            _dataSocket.Timeout = _owner.Timeout;

            // Allocated only once, then kept across reuse and handover.
            if (_transferMode == FtpTransferMode.Block && _blockBuffer == null)
                _blockBuffer = new byte[16387];

            return false;
        }

        /// <summary>
        /// Polls until done, running the owner's pending requests between sleeps of sleepTime ms.
        /// </summary>
        protected void WaitForCompletion(IAsyncResult ar, int sleepTime)
        {
            while (!ar.IsCompleted)
            {
                _owner.ExecutePendingRequests();
                Thread.Sleep(sleepTime);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException(FtpMessages.Unwritable);
        }

		public override bool CanRead
		{
			get
			{
				return false;
			}
		}

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            // The maxLength passed in at construction.
            get { return _length; }
        }

        public override long Position
        {
            get { throw new NotSupportedException(FtpMessages.Unseekable); }
            set { throw new NotSupportedException(FtpMessages.Unseekable); }
        }

        public FtpResponse Response
        {
            get { return _response; }
        }

        public TlsSession Session
        {
            get { return _session; }
        }
    }
}
