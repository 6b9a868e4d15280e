// Written from its callers (Background, MailMerge, c_V9A, DocContentWriter): an image as the model keeps it, its bytes, kind and size.
using System;
using System.Drawing;
using System.IO;

/// <summary>
/// An image read from a stream: the bytes kept as they are, the kind told by their signature (PNG, JPEG,
/// GIF, EMF, WMF, icon, BMP, TIFF), and the size in pixels.
/// </summary>
internal class c_XYA
{
    private readonly byte[] data;
    private readonly BlipImageKind kind;
    private readonly int width;
    private readonly int height;

    internal c_XYA(Stream stream)
    {
        MemoryStream copy = new MemoryStream();
        if (stream.CanSeek) stream.Position = 0;
        stream.CopyTo(copy);
        data = copy.ToArray();
        kind = Detect(data);
        if (kind == BlipImageKind.None) throw new ArgumentException("The given image stream is either unsupported or not a valid image stream");
        using (Image image = Image.FromStream(new MemoryStream(data)))
        {
            width = image.Width;
            height = image.Height;
        }
    }

    /// <summary>The image decoded (a new one each time, which the caller owns).</summary>
    public static implicit operator Image(c_XYA image)
    {
        return image == null ? null : Image.FromStream(new MemoryStream(image.data));
    }

    /// <summary>An image's bytes in its own format (PNG for one made in memory).</summary>
    public static implicit operator c_XYA(Image image)
    {
        if (image == null) return null;
        MemoryStream data = new MemoryStream();
        System.Drawing.Imaging.ImageFormat format = image.RawFormat;
        if (format.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid) format = System.Drawing.Imaging.ImageFormat.Png;
        image.Save(data, format);
        data.Position = 0;
        return new c_XYA(data);
    }

    internal static c_XYA c_J01(Stream stream)
    {
        return new c_XYA(stream);
    }

    /// <summary>The image's bytes.</summary>
    internal byte[] c_KZ1 { get { return data; } }

    /// <summary>The height in pixels.</summary>
    internal int c_PYL { get { return height; } }

    /// <summary>The width in pixels.</summary>
    internal int c_VQH { get { return width; } }

    internal BlipImageKind Kind { get { return kind; } }

    /// <summary>Whether the image is a metafile (EMF or WMF).</summary>
    internal bool c_MDX { get { return kind == BlipImageKind.C || kind == BlipImageKind.G; } }

    private static bool StartsWith(byte[] data, params byte[] signature)
    {
        if (data.Length < signature.Length) return false;
        for (int i = 0; i < signature.Length; i++) if (data[i] != signature[i]) return false;
        return true;
    }

    private static BlipImageKind Detect(byte[] data)
    {
        if (StartsWith(data, 137, 80, 78, 71, 13, 10, 26, 10)) return BlipImageKind.F;
        if (StartsWith(data, 255, 216)) return BlipImageKind.E;
        if (StartsWith(data, 71, 73, 70, 56)) return BlipImageKind.D;
        if (data.Length >= 44 && BitConverter.ToUInt32(data, 0) == 1 && BitConverter.ToUInt32(data, 40) == 0x464D4520) return BlipImageKind.C;
        if (StartsWith(data, 0xD7, 0xCD, 0xC6, 0x9A) || StartsWith(data, 1, 0, 9, 0) || StartsWith(data, 2, 0, 9, 0)) return BlipImageKind.G;
        if (StartsWith(data, 0, 0, 1, 0)) return BlipImageKind.H;
        if (StartsWith(data, 66, 77)) return BlipImageKind.B;
        if (StartsWith(data, 73, 73, 42, 0) || StartsWith(data, 77, 77, 0, 42)) return BlipImageKind.J;
        return BlipImageKind.None;
    }
}
