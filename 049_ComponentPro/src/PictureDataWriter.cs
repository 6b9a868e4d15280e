/// <summary>
/// Writes picture, inline-shape and text-box data into a caller-supplied memory stream as a 68-byte
/// descriptor header followed by a saved shape container or raw bytes. The header records the total
/// size, so most paths reserve 68 bytes, write the body, seek back to write the header, then return
/// to the end. WritePicture and WriteTextBox reuse one shared descriptor, overwriting it on each
/// call; Descriptor exposes the last one written.
/// </summary>
internal class PictureDataWriter
{
    private System.IO.MemoryStream _stream;
    private PictureDescriptor _descriptor = new PictureDescriptor();

    internal PictureDataWriter(System.IO.MemoryStream stream)
    {
        _stream = stream;
    }

    internal System.IO.MemoryStream Stream
    {
        get
        {
            return _stream;
        }
    }

    internal PictureDescriptor Descriptor
    {
        get
        {
            return _descriptor;
        }
    }
    
    internal int WritePicture(ComponentPro.Word.Picture picture, int height, int width)
    {
        _descriptor.SetSize(height, width, picture.HeightScale, picture.WidthScale);
        _descriptor.Offset = 0;
        _descriptor.Percent = 100;
        _descriptor.MappingMode = 8;

        ShapeContainer container = new ShapeContainer();

        container.Load(picture);

        long start = _stream.Position;
        // Reserves room for the header, since its TotalSize is known only after the container is
        // saved.
        _stream.Position += 68;

        container.Save(_stream);

        int end = (int)_stream.Position;

        // TotalSize counts both the header and the body. Starting at position 100 with a 200-byte
        // container, end is 368 and TotalSize is 268.
        _descriptor.TotalSize = (int)(end - start);
        _descriptor.HeaderSize = 68;

        _stream.Position = start;
        _descriptor.Write(_stream);

        _stream.Position = end;

        // Returns the stream position after the block, not the number of bytes written.
        return end;
    }

    internal int WriteInlineShape(ComponentPro.Word.InlineShapeObject shape)
    {
        ShapeContainer container = shape.Container;
        if (container != null)
        {
            // Only a descriptor whose header size is already 68 gets a fresh TotalSize written
            // back. Any other descriptor is written as it is, directly followed by the container.
            if (shape.Descriptor.HeaderSize == 68)
            {
                long start = _stream.Position;
                _stream.Position += 68;

                container.Save(_stream);

                int end = (int)_stream.Position;
                shape.Descriptor.TotalSize = (int)(end - start);
                shape.Descriptor.HeaderSize = 68;

                _stream.Position = start;
                shape.Descriptor.Write(_stream);

                _stream.Position = end;
            }
            else
            {
                shape.Descriptor.Write(_stream);
                container.Save(_stream);
            }
        }
        else if (shape.Descriptor != null && shape.RawData != null)
        {
            // Without a container, the stored raw bytes become the body. If there is no container
            // and the descriptor or the raw data is missing, nothing is written and the current
            // position is returned.
            long start = _stream.Position;
            _stream.Position += 68;

            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(_stream);
            writer.Write(shape.RawData);

            int end = (int)_stream.Position;
            shape.Descriptor.TotalSize = (int)(end - start);
            shape.Descriptor.HeaderSize = 68;

            _stream.Position = start;
            shape.Descriptor.Write(_stream);

            _stream.Position = end;
        }

        return (int)_stream.Position;
    }

    internal int WriteTextBox(ComponentPro.Word.TextBoxFormat format)
    {
        ShapeContainer container = new ShapeContainer();
        container.InitializeTextBox();

        // Height and width are multiplied by 20 and rounded (72.5 becomes 1450), then scaled at
        // 100 percent in both directions.
        int height = (int)System.Math.Round(format.Height * 20.0f);
        int width = (int)System.Math.Round(format.Width * 20.0f);

        _descriptor.SetSize(height, width, 100f, 100f);

        long start = (int)_stream.Position;
        _stream.Position += 68;

        container.Save(_stream);

        long end = (int)_stream.Position;

        _descriptor.TotalSize = (int)(end - start);
        _descriptor.HeaderSize = 68;
        _descriptor.Percent = 100;
        _descriptor.MappingMode = 2;

        _stream.Position = start;
        _descriptor.Write(_stream);

        _stream.Position = end;

        return (int)_stream.Position;
    }
}
