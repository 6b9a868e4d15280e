using System.Collections.Generic;

/// <summary>
/// Entries may be null; c_PQL and Offset check for that.
/// </summary>
internal class LaidOutWidgetList : List<LaidOutWidget>
{
}
