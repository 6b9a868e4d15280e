/*
 * Holds one of two outcomes, either a c_cx node or an error message, and is created only through
 * its two factories. c_cc4afd4e stores a non-null node and c_5bacc597 stores a non-null message.
 * CproBoolean is true exactly when a node is present.
 */
using System;
class c_r
{
    private c_cx targetNode;
    private string errorMessage;
    /// <summary>
    /// Because of these defaults, a node result reports an empty message rather than null, and an
    /// error result has a null node.
    /// </summary>
    private c_r()
    {
        CproIVfsNode1 = null;
        CproString1 = string.Empty;
    }
    public static c_r c_cc4afd4e(c_cx targetNode)
    {
        if (targetNode == null)
        {
            throw new ArgumentNullException("targetNode");
        }
        c_r result = new c_r();
        result.CproIVfsNode1 = targetNode;
        return result;
    }
    public static c_r c_5bacc597(string errorMessage)
    {
        if (errorMessage == null)
        {
            throw new ArgumentNullException("errorMessage");
        }
        c_r result = new c_r();
        result.CproString1 = errorMessage;
        return result;
    }
    public bool CproBoolean
    {
        get
        {
            return CproIVfsNode1 != null;
        }
    }
    public c_cx CproIVfsNode1
    {
        get
        {
            return targetNode;
        }
        private set
        {
            targetNode = value;
        }
    }
    public string CproString1
    {
        get
        {
            return errorMessage;
        }
        private set
        {
            errorMessage = value;
        }
    }
}
