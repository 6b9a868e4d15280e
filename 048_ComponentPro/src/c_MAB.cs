/// <summary>
/// Writes picture entries into a shared MemoryStream at its current position. Each writer skips 68
/// bytes, writes the shape data, then seeks back to write a PictureDescriptor whose TotalLength
/// spans both parts, and returns to the end. It returns the end position, so consecutive calls
/// append one entry after another. c_CWW and c_ZT7 reuse the same descriptor object, so any field a
/// call does not set keeps the value from an earlier call.
/// </summary>
internal class c_MAB
{
    // Properties
    internal System.IO.MemoryStream c_ZCG
    {
        get
        {
            return this.stream;
        }
    }
    
    internal PictureDescriptor c_XT7
    {
        get
        {
            return this.header;
        }
    }
    
    
    // Methods
    internal c_MAB(System.IO.MemoryStream source)
    {
        PictureDescriptor newHeader = new PictureDescriptor();
        this.header = newHeader;
        this.stream = source;
        return;
    }
    
    internal int c_CWW(ComponentPro.Word.Picture picture, int height, int width)
    {
        long start;
        int end;
        ShapeContainerRecord shape;
        // The goal size comes from the given height and width, scaled by the picture's own height
        // and width scales.
        this.header.SetGoalSize(height, width, picture.HeightScale, picture.WidthScale);
        this.header.c_ER6 = 0;
        this.header.MappingMode = 100;
        this.header.c_EQ6 = 8;
        shape = new ShapeContainerRecord();
        shape.c_QR7(picture);
        start = this.stream.Position;
        // Leaves a gap for the descriptor. HeaderLength is set to 68 below to match this gap.
        this.stream.Position = this.stream.Position + 68;
        shape.c_TR7(this.stream);
        end = (int)this.stream.Position;
        // The total counts the descriptor plus the shape. For example, start 1000 and end 1500
        // give 500, of which 432 bytes are shape data.
        this.header.TotalLength = (int)(end - start);
        this.header.HeaderLength = 68;
        // Seek back and write the descriptor into the gap, then restore Position to the end so the
        // next entry appends after it.
        this.stream.Position = start;
        this.header.c_FOB(this.stream);
        this.stream.Position = end;
        return end;
    }
    
    internal int c_YT7(ComponentPro.Word.InlineShapeObject shapeObject)
    {
        ShapeContainerRecord shape = shapeObject.c_J0W;
        if (shape != null)
        {
            // Only a 68-byte descriptor gets fresh lengths. Any other descriptor is written
            // exactly as stored, followed by the shape, so its lengths are not recomputed.
            if (shapeObject.c_R0W.HeaderLength == 68)
            {
                long start = this.stream.Position;
                this.stream.Position = this.stream.Position + 68;
                shape.c_TR7(this.stream);
                int end = (int)this.stream.Position;
                PictureDescriptor shapeHeader = shapeObject.c_R0W;
                shapeHeader.TotalLength = (int)(end - start);
                shapeHeader.HeaderLength = 68;
                this.stream.Position = start;
                shapeHeader.c_FOB(this.stream);
                this.stream.Position = end;
            }
            else
            {
                PictureDescriptor shapeHeader = shapeObject.c_R0W;
                shapeHeader.c_FOB(this.stream);
                shape.c_TR7(this.stream);
            }
        }
        else if (shapeObject.c_R0W != null && shapeObject.c_KEX != null)
        {
            long start = this.stream.Position;
            this.stream.Position = this.stream.Position + 68;
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(this.stream);
            writer.Write(shapeObject.c_KEX);
            int end = (int)this.stream.Position;
            PictureDescriptor shapeHeader = shapeObject.c_R0W;
            shapeHeader.TotalLength = (int)(end - start);
            shapeHeader.HeaderLength = 68;
            this.stream.Position = start;
            shapeHeader.c_FOB(this.stream);
            this.stream.Position = end;
        }
        
        // If there is neither a shape nor raw bytes, nothing is written and the current position
        // is returned.
        return (int)this.stream.Position;
    }
    
    internal int c_ZT7(ComponentPro.Word.TextBoxFormat textBox)
    {
        ShapeContainerRecord shape;
        int height;
        int width;
        int end;
        int start;
        shape = new ShapeContainerRecord();
        shape.c_UR7();
        // Multiplies by 20 and rounds. For example, 72.5 becomes 1450.
        height = (int)System.Math.Round((double)(textBox.Height * ((float)20)));
        width = (int)System.Math.Round((double)(textBox.Width * ((float)20)));
        // Scale is fixed at 100 for both axes.
        this.header.SetGoalSize(height, width, 100, 100);
        start = (int)this.stream.Position;
        this.stream.Position = this.stream.Position + 68;
        shape.c_TR7(this.stream);
        end = (int)this.stream.Position;
        this.header.TotalLength = (int)(end - start);
        this.header.HeaderLength = 68;
        this.header.MappingMode = 100;
        // c_ZT7 sets c_EQ6 to 2, while c_CWW sets it to 8. c_ZT7 does not set c_ER6, so c_ER6
        // keeps its previous value.
        this.header.c_EQ6 = 2;
        this.stream.Position = start;
        this.header.c_FOB(this.stream);
        this.stream.Position = end;
        return (int)this.stream.Position;
    }
    
    
    // Fields
    private System.IO.MemoryStream stream;
    private PictureDescriptor header;
}
