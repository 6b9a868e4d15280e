// Written from its callers (Picture, TextBox, MergeFieldLine, UnknownXmlObject, c_F3A): the layout contracts of the model's items and a plain page-by-page layout document.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>What an element's layout keeps between measuring and drawing.</summary>
    internal interface ILayoutInfo
    {
        /// <summary>Whether the element's lines take line numbers.</summary>
        bool lineNumberingSpan { get; }
    }

    /// <summary>What a layout information belongs to.</summary>
    internal enum LayoutType
    {
        Layout,
        Body
    }

    /// <summary>How a text box's content flows.</summary>
    internal enum LayoutFlowKind
    {
        Default
    }

    /// <summary>The layout information of an element: whether a space goes before it, whether it takes line numbering, whether it floats.</summary>
    internal class LayoutInfo : ILayoutInfo
    {
        internal readonly LayoutType Type;
        internal bool HasPrevSpace;
        public bool lineNumberingSpan { get; set; }
        internal bool FloatingObject;

        internal LayoutInfo() : this(LayoutType.Layout)
        {
        }

        internal LayoutInfo(LayoutType type)
        {
            Type = type;
        }
    }

    /// <summary>The layout information of a body.</summary>
    internal class BodyLayoutInformation : LayoutInfo
    {
        internal BodyLayoutInformation(LayoutType type) : base(type)
        {
        }
    }

    /// <summary>The layout information of a text box: how its content flows.</summary>
    internal class TextBoxLayoutInfo : LayoutInfo
    {
        internal readonly LayoutFlowKind FlowKind;

        internal TextBoxLayoutInfo(LayoutFlowKind flowKind)
        {
            FlowKind = flowKind;
        }
    }

    /// <summary>An element that the layout document measures and draws.</summary>
    internal interface ILayoutElement
    {
        ILayoutInfo LayoutInfo { get; }
        SizeF Measure(LayoutDocument layoutDoc);
        void Draw(RenderContext context, LayoutArea area);
    }

    /// <summary>An element that lays its own items out into a container.</summary>
    internal interface ILayoutItemHolder : ILayoutElement
    {
        void LayoutItems(LayoutDocument layoutDoc, ILayoutContainer layoutContainer);
    }

    /// <summary>Where laid-out elements are placed: the free area and the placed elements.</summary>
    internal interface ILayoutContainer
    {
        RectangleF Bounds { get; }
        void AddElement(ILayoutElement element, RectangleF bounds);
    }

    /// <summary>The graphics a layout draws to.</summary>
    internal class RenderContext
    {
        internal Graphics Graphics;
        internal RenderContext(Graphics graphics) { Graphics = graphics; }
    }

    /// <summary>
    /// A plain layout of a document: each page of a section's page size holds the elements placed one
    /// under another in the area inside the margins; a new page begins where the next one would not fit.
    /// </summary>
    internal class LayoutDocument
    {
        internal class Page : ILayoutContainer
        {
            internal readonly SizeF Size;
            private readonly RectangleF bounds;
            internal readonly List<KeyValuePair<ILayoutElement, RectangleF>> Elements = new List<KeyValuePair<ILayoutElement, RectangleF>>();
            internal float Used;

            internal Page(SizeF size, RectangleF bounds) { Size = size; this.bounds = bounds; }

            public RectangleF Bounds { get { return bounds; } }

            public void AddElement(ILayoutElement element, RectangleF area)
            {
                Elements.Add(new KeyValuePair<ILayoutElement, RectangleF>(element, area));
                Used = Math.Max(Used, area.Bottom - bounds.Top);
            }
        }

        private readonly List<Page> pages = new List<Page>();

        internal List<Page> Pages { get { return pages; } }

        internal Page AddPage(SizeF size, RectangleF bounds)
        {
            Page page = new Page(size, bounds);
            pages.Add(page);
            return page;
        }

        /// <summary>Places the element below what the container holds; a new page of the same size takes it when it does not fit.</summary>
        internal void LayoutItems(ILayoutElement element, ILayoutContainer container, bool newPageWhenFull)
        {
            SizeF size = element.Measure(this);
            Page page = container as Page;
            float top = container.Bounds.Top + (page != null ? page.Used : 0);
            if (page != null && newPageWhenFull && page.Used > 0 && top + size.Height > container.Bounds.Bottom)
            {
                page = AddPage(page.Size, page.Bounds);
                container = page;
                top = container.Bounds.Top;
            }
            container.AddElement(element, new RectangleF(container.Bounds.Left, top, size.Width, size.Height));
        }

        /// <summary>The picture's size in points, as its format scales it.</summary>
        internal SizeF MeasurePicture(Picture picture)
        {
            return new SizeF(picture.Width, picture.Height);
        }

        /// <summary>The text box's size in points.</summary>
        internal SizeF MeasureTextBox(TextBox textBox)
        {
            return new SizeF(textBox.TextBoxFormat.Width, textBox.TextBoxFormat.Height);
        }
    }

    /// <summary>The device an XML object measures and draws on: its graphics and the fonts of character formats.</summary>
    public interface IDevice
    {
        Graphics Graphics { get; }
        Font GetFont(CharacterFormat format);
    }

    /// <summary>Where an XML object is drawn.</summary>
    public class DrawParam
    {
        internal RectangleF Bounds;
        internal DrawParam(RectangleF bounds) { Bounds = bounds; }
    }

    /// <summary>An object with a size on a device, that draws itself there.</summary>
    internal interface IMeasurable
    {
        SizeF GetSize(IDevice dc);
        void Draw(IDevice dc, DrawParam param);
    }

    /// <summary>One measured line of a text box: its text, width and place among the box's lines.</summary>
    internal class MeasuredLine
    {
        internal string mText;
        internal float mWidth;
        internal LineFlags mFlags;
    }

    /// <summary>Where a measured line stands in its box.</summary>
    [Flags]
    internal enum LineFlags
    {
        None = 0,
        FirstOfBox = 1,
        LastOfBox = 2,
        ContainsEnd = 4
    }
}
