using ComponentPro.Word;
internal class c_U9A : c_A8A
{
    // Properties
    internal c_R9A c_K0W
    {
        get
        {
            c_S9A shape = this.ChildRecords[0] as c_S9A;
            if (shape != null)
            {
                return shape.c_K0W;
            }
            
            return null;
        }
    }
    
    
    // Methods
    internal c_U9A() : base(OfficeArtRecordType.D)
    {
        return;
    }
}
