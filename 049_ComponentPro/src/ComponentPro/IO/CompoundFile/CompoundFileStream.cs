using System.IO;

/// <summary>
/// A named stream inside a compound file storage (<see cref="IPartStorage"/>): the stream classes of ComponentPro.IO
/// (c_KVA, c_JVA, c_MVA) derive from it and give it the entry's name.
/// </summary>
internal abstract class CompoundFileStream : Stream
{
    private readonly string name;

    protected CompoundFileStream(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Gets the name of the stream.
    /// </summary>
    public string c_OZ
    {
        get { return name; }
    }
}
