using System.Collections.Generic;

/// <summary>
/// Entries may be null; Draw and Offset check for that.
/// </summary>
internal class LaidOutWidgetList : List<LaidOutWidget>
{
}
