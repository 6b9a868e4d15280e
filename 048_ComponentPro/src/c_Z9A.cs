/// <summary>
/// Subclass whose c_OS7 override installs a c_BBB as c_PS7. Its c_BBB property returns that object
/// typed, or null if c_PS7 holds anything else.
/// </summary>
[System.CLSCompliant(false)]
internal class c_Z9A : c_W9A
{
    // Properties
    internal c_BBB c_BBB
    {
        get
        {
            return (c_BBB)(this.c_NDX as c_BBB);
        }
    }
    
    
    // Methods
    internal c_Z9A()
    {
        return;
    }
    
    protected internal override void c_OS7()
    {
        this.c_PS7 = new c_BBB();
        return;
    }
}
