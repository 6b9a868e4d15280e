using ComponentPro.IO;
using ComponentPro.Net;


namespace ComponentPro.Net.Mail
{
  #region Abstract nested table nodes

  /// <summary>
  /// This class represent the abstract IMap nested response node
  /// </summary>
  internal abstract class NestedResponseNode: c_NN
  {
    /// <summary>
    /// Constructs a new response node instance.
    /// </summary>
    /// <param name="parent">The parent response node.</param>
    public NestedResponseNode(c_LN parent, c_BN context)
      : base(parent, context)
    {
    }

    /// <summary>
    /// Lets parsing code fetch the described table from any nested node without knowing its
    /// concrete type.
    /// </summary>
    public abstract c_TN GetTable();

  }

  /// <summary>
  /// This class represent the abstract IMap nested response node
  /// </summary>
  internal abstract class NestedTableResponseNode: NestedResponseNode
  {

    public abstract c_TN Table
    {
      get;
    }

    /// <summary>
    /// Constructs a new response node instance.
    /// </summary>
    /// <param name="parent">The parent response node.</param>
    public NestedTableResponseNode(c_LN parent, c_BN context)
      : base(parent, context)
    {
    }

    /// <summary>
    /// Sealed to the Table property here, so subclasses supply the table only by implementing
    /// Table.
    /// </summary>
    public override c_TN GetTable()
    {
      return Table;
    }

  }
  #endregion
}
