/*
 * Tags a NetDataEventArgs with the FTP channel it came from, copying its event type, direction and
 * message. One constructor also copies the raw data array from index 0 through its full length.
 */
using System;

namespace ComponentPro.Net
{
    [Serializable]
    internal class FtpClientEventArgs : NetDataEventArgs
    {
        private readonly FtpMonitorTarget _target;

        public FtpMonitorTarget Target
        {
            get { return _target; }
        }

        public FtpClientEventArgs(FtpMonitorTarget target, NetDataEventArgs source) : base(source.EventType, source.Direction, source.Message)
        {
            _target = target;
        }

        internal FtpClientEventArgs(FtpMonitorTarget target, NetDataEventArgs source, byte[] data) : base(source.EventType, source.Direction, source.Message, data, 0, data.Length)
        {
            _target = target;
        }
    }
}
