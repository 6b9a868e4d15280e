// Written from their callers (RtfDocumentReader and its story readers): WordChunkWriter's state under the names
// the .doc readers use.
using System.Collections.Generic;
using ComponentPro.Word;

internal partial class c_RWA
{
    /// <summary>The body item being filled (a section's is dropped when the section ends).</summary>
    protected BodyItem c_VKW
    {
        get { return currentItem; }
        set { currentItem = value; }
    }

    /// <summary>Whether a body is finished (its tables closed, its pending bookmark added) when its end is read;
    /// the header and footer reader, which reads a section's stories slot after slot, clears it.</summary>
    protected bool c_L9W
    {
        get { return finishAtEnd; }
        set { finishAtEnd = value; }
    }

    /// <summary>The bodies the open tables were entered from (cleared after each text box's body).</summary>
    protected Stack<Body> c_J9W
    {
        get { return bodyStack; }
    }
}
