/*
 * Holds the content of a file to embed in a PDF, plus a PDF stream whose dictionary carries the
 * EmbeddedFile type, a Params entry and an optional Subtype. Each constructor sets up that
 * dictionary and hooks the stream's BeforeWrite event. The bytes are copied into the stream only
 * when that event fires, so Data and FileName can still change until the stream is written. If no
 * bytes were supplied by then, the file named by FileName is read from disk at that point.
 */
using System;
using System.IO;

internal class EmbeddedFileStream : IPdfObjectProvider
{
    public EmbeddedFileStream(string fileName)
    {
        if (fileName == null)
            throw new ArgumentNullException("fileName");

        Initialize();

        FileName = fileName;
    }

    public EmbeddedFileStream(string fileName, byte[] data)
        : this(fileName)
    {
        if (data == null)
            throw new ArgumentNullException("data");

        Data = data;
    }

    public EmbeddedFileStream(string fileName, Stream stream)
        : this(fileName)
    {
        if (stream == null)
            throw new ArgumentNullException("stream");

        int len = (int)stream.Length;
        int pos = 0;
        int read = 0;

        data = new byte[stream.Length];
        stream.Position = 0;
        // Read may return fewer bytes than asked, so pos moves forward and len shrinks until the
        // buffer is full; if Read returns zero early, the rest of the buffer stays zero.
        while (len > 0)
        {
            read = stream.Read(data, pos, len);
            if (read <= 0)
                break;
            pos += read;
            len -= read;
        }
    }

    /// <summary>
    /// Gets the file path.
    /// </summary>
    public string FileName
    {
        get { return fileName; }
        set
        {
            if (fileName != value)
            {
                fileName = value;
            }
        }
    }

    /// <summary>
    /// Gets the file content in byte array format.
    /// </summary>
    public byte[] Data
    {
        get { return data; }
        set
        {
            data = value;
        }
    }

    public string Subtype
    {
        get { return subtype; }
        set
        {
            if (subtype != value)
            {
                subtype = value;
                stream.SetName("Subtype", subtype, true);
            }
        }
    }

    internal EmbeddedFileParameters Parameters
    {
        get { return parameters; }
    }

    protected void Initialize()
    {
        stream.SetValue("Type", new PdfName("EmbeddedFile"));
        stream.SetValue("Params", parameters);
        stream.BeforeWrite += new BeforeWriteEventHandler(OnBeforeWrite);
    }

    protected void WriteContent()
    {
        // Only the path-only constructor, or setting Data to null, leaves data empty here, so only
        // then is the file opened.
        if (data == null)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName,
                System.IO.FileMode.Open,
                System.IO.FileAccess.Read))
            {
                data = PdfStream.ReadAll(fs);
            }
        }

        stream.ClearData();
        stream.DataStream.Write(data, 0, data.Length);

        // Size is set on every write from the bytes just copied: for example, a 1,024-byte file
        // gives a Size of 1024.
        parameters.Size = data.Length;
    }

    private void OnBeforeWrite(object sender, BeforeWriteEventArgs e)
    {
        WriteContent();
    }

    #region IPdfObjectProvider Members

    PdfObject IPdfObjectProvider.PdfObject
    {
        get { return stream; }
    }

    #endregion

    private byte[] data;

    private string fileName = string.Empty;
    private string subtype = string.Empty;

    EmbeddedFileParameters parameters = new EmbeddedFileParameters();

    PdfStream stream = new PdfStream();
}
