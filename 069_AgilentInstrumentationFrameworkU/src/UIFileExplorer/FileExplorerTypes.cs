namespace Agilent.Instrumentation.Framework.UI.UIFileExplorer
{
    /// <summary>
    /// Order of the entries in the file explorer.
    /// </summary>
    public enum sortOrderEnum
    {
        ASC,
        DESC
    }

    /// <summary>
    /// A change made to a folder, for UpdateList.
    /// </summary>
    public enum OperationType
    {
        Rename,
        Paste,
        Delete
    }
}
