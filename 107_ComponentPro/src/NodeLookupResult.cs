/*
 * Holds the outcome of a node lookup, either a found node or an error message, and is built only
 * through the two factory methods; Success is true exactly when a node is present.
 */
using System;

/// <summary>
/// Result of a node lookup: either the found node or an error message.
/// </summary>
internal class NodeLookupResult
{
	private _WfsNode targetNode;
	private string errorMessage;

	/// <summary>
	/// Defaults leave FromNode results with an empty ErrorMessage and FromError results with a null
	/// TargetNode.
	/// </summary>
	private NodeLookupResult()
	{
		TargetNode = null;
		ErrorMessage = string.Empty;
	}

	public static NodeLookupResult FromNode(_WfsNode targetNode)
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

	public bool Success
	{
		get { return !(TargetNode == null); }
	}

	public _WfsNode TargetNode
	{
		get { return targetNode; }
		private set { targetNode = value; }
	}

	public string ErrorMessage
	{
		get { return errorMessage; }
		private set { errorMessage = value; }
	}
}
