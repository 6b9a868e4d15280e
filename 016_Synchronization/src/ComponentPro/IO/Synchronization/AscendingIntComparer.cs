using System;
using System.Collections;


namespace ComponentPro.IO.Synchronization
{
  /// <summary>
  /// Compares two boxed <see cref="Int32"/> values in ascending order.
  /// </summary>
  class AscendingIntComparer : IComparer
  {
    /// <summary>
    /// Both arguments must be boxed Int32 values. A null argument or any other boxed type makes the
    /// unboxing throw.
    /// </summary>
    public int Compare(object x, object y)
    {
      int primaryInt = (int)x;
      int secondaryInt = (int)y;
            
        // Callers should rely only on the sign of the result, not its magnitude.
        return primaryInt - secondaryInt;
    }
  }
}
