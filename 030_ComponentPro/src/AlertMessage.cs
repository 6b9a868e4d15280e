/*
 * Holds a two-byte alert body, a level byte then a description byte, and classifies it. IsFatal
 * treats level 1 with one of a fixed set of description codes as non-fatal and everything else as
 * fatal, while IsCloseNotify looks only at the description. Both constructors store the bytes as
 * given, and Write emits them in that order.
 */
using System;
using System.Net.Sockets;

using ComponentPro.Net;

[ Serializable()]
    class AlertMessage : TlsMessage
    {
        private byte level;
        private byte description;

        public byte Level { get { return level; } }
        public byte Description { get { return description; } }

        public bool IsFatal
        {
            get
            {
                // Any level other than 1 is fatal whatever the description; with level 1, a
                // description outside the list below is still fatal.
                if (level == 0x01)
                {
                    switch (description)
                    {
                        case 0x0:
                        case 0x2A:
                        case 0x2B:
                        case 0x2C:
                        case 0x2D:
                        case 0x2E:
                        case 0x33:
                        case 0x5A:
                        case 0x64:
                            return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Only the description is checked, so a description of 0 counts as close-notify at any
        /// level.
        /// </summary>
        public bool IsCloseNotify { get { return description == 0x00; } }
        public override int Length { get { return 2; } }

        public override void Write(byte[] buffer, int offset)
        {
            buffer[offset] = level;
            buffer[offset + 1] = description;
        }

		public AlertMessage(c_MJ alertLevel, c_LJ alertDescription)
			: base(c_JJ.B)
		{
			// The enum values are cast straight to bytes, so only their low byte is kept.
			level = (byte)alertLevel;
			description = (byte)alertDescription;
		}

		public AlertMessage(byte alertLevel, byte alertDescription)
			: base(c_JJ.B)
		{
			level = alertLevel;
			description = alertDescription;
		}
    }
