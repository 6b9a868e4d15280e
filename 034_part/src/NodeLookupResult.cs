/*
 * Holds the outcome of a node lookup. Instances come only from FromNode or FromError, so each one
 * holds either a non-null node or an error message, never both.
 */
using System;
internal class NodeLookupResult
{
    private IVfsNode targetNode;
    private string errorMessage;
    private NodeLookupResult()
    {
        this.TargetNode = null;
        this.ErrorMessage = string.Empty;
    }
    public static NodeLookupResult FromNode(IVfsNode targetNode)
    {
        if (targetNode == null)
        {
            throw new ArgumentNullException("targetNode");
        }
        NodeLookupResult result = new NodeLookupResult();
        result.TargetNode = targetNode;
        return result;
    }
    public static NodeLookupResult FromError(string errorMessage)
    {
        if (errorMessage == null)
        {
            throw new ArgumentNullException("errorMessage");
        }
        NodeLookupResult result = new NodeLookupResult();
        result.ErrorMessage = errorMessage;
        return result;
    }
    /// <summary>
    /// Success depends only on the node, so FromError with an empty message still reports failure.
    /// A successful result has an empty, not null, ErrorMessage.
    /// </summary>
    public bool Success
    {
        get
        {
            return !(this.TargetNode == null);
        }
    }
    public IVfsNode TargetNode
    {
        get
        {
            return this.targetNode;
        }
        private set
        {
            this.targetNode = value;
        }
    }
    public string ErrorMessage
    {
        get
        {
            return this.errorMessage;
        }
        private set
        {
            this.errorMessage = value;
        }
    }
}
