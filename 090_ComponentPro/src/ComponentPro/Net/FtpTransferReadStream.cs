/*
 * Read-direction data stream on top of FtpTransferStream; it reports CanRead as true and, after a
 * transfer, checks the server's reply that arrives on the control connection.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ComponentPro.Net
{
    internal class FtpTransferReadStream : FtpTransferStream
    {
        private bool _abortedDownload;
        private bool _checkForDataDisconnect;
        private int _readBufferOffset;
        private int _readBufferSize;
        private bool _resetConnection;

        public FtpTransferReadStream(bool resultShouldExists, Ftp ftp, FtpTransferStream stream, string afterTransferCommand, long offset, long maxLength, AsyncOperation asyncOp)
            : base(resultShouldExists, ftp, stream, afterTransferCommand, offset, null, maxLength, asyncOp)
        {
        }

        /// <summary>
        /// If the reply held before this read is not 1xx, the new reply is unexpected and the
        /// connection is reset. Otherwise the new reply must be 1xx or 2xx, or the transfer is
        /// reset as failed. A null read leaves _response as it was.
        /// </summary>
        private void DoPostTransferChores()
        {
            var result = _owner.ReceiveControlStream(true, _asyncOp);
            if (result != null)
            {
                if (_response.Group != 1)
                {
                    _response = result;
                    ResetConnection(FtpResetReason.UnexpectedReply);
                    throw new FtpException(_response);
                }

                _response = result;
                if (_response.Group != 1 && _response.Group != 2)
                {
                    ResetConnection(FtpResetReason.TransferFailed);
                    throw new FtpException(_response);
                }
            }
        }

        public override bool CanRead
        {
            get { return true; }
        }

    }
}
