namespace Agilent.Instrumentation.Framework.UI.UIGridView
{
    /// <summary>
    /// Turns a grid item into the text shown for it.
    /// </summary>
    public delegate string UIGridViewItemToStringDelegate(UIGridViewItem item);
}

namespace Agilent.Instrumentation.Framework.UI.UIImageButton
{
}
