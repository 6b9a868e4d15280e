/*
 * Describes one protocol event: its type, direction and level, and optionally the bytes involved.
 * Depending on the constructor, the data is null, the serialized form of a TlsMessage, or a copy
 * of a buffer slice. GetData returns that array itself.
 */
using System;
using System.ComponentModel;

using ComponentPro.Security.Certificates;

internal class ProtocolEventArgs : EventArgs
{
    c_HI eventType;
    c_II direction;
    c_JI level;
    byte[] data;

    public c_HI EventType
    {
        get { return eventType; }
    }

    public c_GI Category
    {
        // The category is the upper 16 bits of the event type; for example, 0x00030005 gives 3.
        get { return (c_GI)(((int)eventType) >> 0x10); }
    }

    public c_II Direction
    {
        get { return direction; }
    }

    public c_JI Level
    {
        get { return level; }
    }

    public byte[] GetData()
    {
        return data;
    }

    public ProtocolEventArgs(c_HI type, c_II messageDirection, c_JI messageLevel)
    {
        eventType = type;
        direction = messageDirection;
        level = messageLevel;
        data = null;
    }

    internal ProtocolEventArgs(c_HI type, c_II messageDirection, c_JI messageLevel, TlsMessage message)
    {
        eventType = type;
        direction = messageDirection;
        level = messageLevel;
        data = message.ToArray();
    }

    public ProtocolEventArgs(c_HI type, c_II messageDirection, c_JI messageLevel, byte[] buffer, int offset, int count)
    {
        eventType = type;
        direction = messageDirection;
        level = messageLevel;
        data = new byte[count];
        // The slice is copied, so the caller can reuse its buffer after creating the event.
        Array.Copy(buffer, offset, data, 0, count);
    }
}
