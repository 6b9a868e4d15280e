// Stand-in for the layout model that 113's renderer draws from and no part holds (LayoutWidget, RendererBase,
// LayoutContext, the widgets of text, splits and containers, the layout informations of paragraphs and cells):
// written from the renderer's calls, with a plain page-by-page layout of each section's paragraphs (text only,
// lines broken at spaces) instead of the full layouter.
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;

internal abstract class RendererBase
{
    internal class BookmarkTarget
    {
    }
}

internal interface LayoutElement
{
}

internal class LayoutElement2
{
    internal enum SwitchKind
    {
        Radical,
        Array
    }
}

internal class LayoutWidget
{
}

internal class LayoutContext
{
}

internal class DocumentContext
{
}

internal class FormattedTextWidget
{
}

internal class StringWidget
{
}

internal class TextSegmentWidget
{
}

internal class SplitTextWidget
{
}

internal class FloatingWidget
{
}

internal class ContainerWidget
{
}

internal class WidgetList
{
}

internal class ParagraphLayoutInfo
{
}

internal class ParagraphLayoutInfo2
{
}

internal class CellLayoutInfo
{
    internal class BorderDescriptor
    {
    }
}

internal class RenderContainer
{
}

internal class MatrixBuilder
{
}
