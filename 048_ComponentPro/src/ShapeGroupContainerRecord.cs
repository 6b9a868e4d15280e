/*
 * A container record of type D that exposes c_K0W from its first child when that child is a
 * ShapeContainerRecord, and null otherwise.
 */
using ComponentPro.Word;
internal class ShapeGroupContainerRecord : EscherContainerRecord
{
    // Properties
    internal OfficeArtShapeRecord c_K0W
    {
        get
        {
            ShapeContainerRecord shape = this.ChildRecords[0] as ShapeContainerRecord;
            if (shape != null)
            {
                return shape.c_K0W;
            }
            
            return null;
        }
    }
    
    
    // Methods
    internal ShapeGroupContainerRecord() : base(OfficeArtRecordType.D)
    {
        return;
    }
}
