/// <summary>
/// Chain of handlers linked through the protection field. Each default hook forwards to the next
/// handler, so an action reaches every handler down to one with no successor. Execute runs
/// ProcessData between OnBeginAction and OnEndAction, and overriding hooks in derived classes act
/// on the data. CanLinkTo checks whether a link would form a loop, while set_Protection assigns
/// without checking.
/// </summary>
class ProtectionHandler
{
    private int refCount = 0;
    private ProtectionHandler protection = null;
    /// <summary>
    /// Starts as one element holding None, the enum's 0 value.
    /// </summary>
    private ProtectionAction[] actions = new ProtectionAction[1];

    public ProtectionHandler get_Protection()
    {
        return protection;
    }

    public void set_Protection(ProtectionHandler value)
    {
        protection = value;
    }

    public ProtectionAction[] get_Actions()
    {
        return actions;
    }

    public void set_Actions(ProtectionAction[] value)
    {
        actions = value;
    }

    public int get_RefCount()
    {
        return refCount;
    }

    /// <summary>
    /// Follows the protection links from handler recursively, returning false if it meets this
    /// handler and true on reaching null. For a chain A -&gt; B, B.CanLinkTo(A) is false because A
    /// leads back to B.
    /// </summary>
    public bool CanLinkTo(ProtectionHandler handler)
    {
        bool result = true;
        if (handler == this)
        {
            result = false;
        }
        else if (handler != null)
        {
            result = CanLinkTo(handler.protection);
        }
        return result;
    }
    protected virtual void OnBeginAction(ProtectionAction action)
    {
        if (get_Protection() != null)
        {
            get_Protection().OnBeginAction(action);
        }
    }

    protected virtual void OnEndAction(ProtectionAction action)
    {
        if (get_Protection() != null)
        {
            get_Protection().OnEndAction(action);
        }
    }

    protected virtual void ProcessData(byte[] data, int count, ProtectionAction action)
    {
        if (get_Protection() != null)
        {
            get_Protection().ProcessData(data, count, action);
        }
    }

    /// <summary>
    /// OnEndAction sits in finally, so it still runs when ProcessData throws. The return value is
    /// count, unchanged.
    /// </summary>
    public virtual int Execute(ref byte[] data, int count, ProtectionAction action)
    {
        int result = count;
        OnBeginAction(action);                
        try
        {
            ProcessData(data, count, action);
        }
        finally
        {
            OnEndAction(action);
        }

        return result;
    }

    ~ProtectionHandler()
    {
        set_Protection(null);
    }

}
