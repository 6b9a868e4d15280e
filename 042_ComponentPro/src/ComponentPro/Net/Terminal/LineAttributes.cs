/*
 * A [Flags] line attribute; Wrapped is the only bit defined besides None.
 */
using System;

namespace ComponentPro.Net.Terminal
{
    [Flags]
    internal enum LineAttributes
    {
        None = 0,
        Wrapped = 1,
    }
}
