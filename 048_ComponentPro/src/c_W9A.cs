/*
 * Base class that builds its c_PS7 object in the constructor through the virtual c_OS7. The base
 * version throws, so every subclass must override it, and the override runs before the subclass
 * constructor body.
 */
using ComponentPro.Word;
[System.CLSCompliant(false)]
internal class c_W9A
{
    // Properties
    internal c_U7A c_NDX
    {
        get
        {
            return this.c_PS7;
        }
    }
    
    
    // Methods
    internal c_W9A()
    {
        this.c_OS7();
        return;
    }
    
    protected internal virtual void c_OS7()
    {
        throw new System.NotImplementedException("Not implemented");
    }
    
    
    // Fields
    protected c_U7A c_PS7;
}
