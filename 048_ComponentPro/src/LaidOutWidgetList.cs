using System.Collections.Generic;

/// <summary>
/// Entries may be null; c_PQL and c_TD4 check for that.
/// </summary>
internal class LaidOutWidgetList : List<LaidOutWidget>
{
}
