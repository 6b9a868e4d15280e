using System;
using System.Drawing;

using ComponentPro.Word;

/// <summary>
/// Base of the element layouters. layoutElement is the element being laid out; nextContent starts as the same
/// element and is what NextContent hands on as the next content.
/// </summary>
internal abstract class ElementLayouter
{
    #region Variables
    protected ILayoutWidget nextContent;
    protected ILayoutWidget layoutElement;
    protected LayoutState layoutState;
    protected LaidOutWidget layoutResult;
    protected bool ignoreSpacing;
    protected WidgetLayoutArea layoutArea;
    protected IWidgetLayoutReceiver layoutOwner;
    protected bool tallerThanArea = false;
    #endregion
    #region Properties
    public ILayoutWidget NextContent
    {
        get
        {
            if (nextContent == null)
                return null;
            return nextContent;
        }
    }
    public LayoutState State
    {
        get { return layoutState; }
    }
    public IWidgetLayoutInfo WidgetLayoutInfo
    {
        get { return layoutElement.WidgetLayoutInfo; }
    }
    public WidgetLayoutArea WidgetLayoutArea
    {
        get { return layoutArea; }
    }
    public DocumentRenderer Renderer
    {
        get { return layoutOwner.Renderer; }
    }
    /// <summary>
    /// Right extent of Paddings plus Margins, as CreateLayoutArea stores Right in Right. For example, 4 + 6 gives
    /// 10. BottomSpacing is the bottom counterpart.
    /// </summary>
    public double RightSpacing
    {
        get
        {
            return layoutElement.WidgetLayoutInfo.Paddings.Right + layoutElement.WidgetLayoutInfo.Margins.Right;
        }
    }
    public double BottomSpacing
    {
        get
        {
            return layoutElement.WidgetLayoutInfo.Paddings.Bottom + layoutElement.WidgetLayoutInfo.Margins.Bottom;
        }
    }
    public ILayoutWidget Widget
    {
        get { return layoutElement; }
    }

    public bool IsTallerThanArea
    {
        get { return tallerThanArea; }
    }
    #endregion
    #region Constructors
    public ElementLayouter(ILayoutWidget widget, IWidgetLayoutReceiver owner)
    {
        this.layoutElement = widget;
        this.nextContent = widget;
        this.layoutOwner = owner;
    }
    #endregion
    #region Methods
    public abstract LaidOutWidget Layout(RectangleF bounds);
    
    public bool c_MC5()
    {
        // True only in state C with content still left.
        return State == LayoutState.C && NextContent != null;
    }
    protected virtual void c_RE5()
    {
    }

    protected void CreateLayoutArea(RectangleF bounds)
    {
        if (ignoreSpacing)
            layoutArea = new WidgetLayoutArea(bounds);
        else
            layoutArea = new WidgetLayoutArea(bounds, this.WidgetLayoutInfo);
    }

    /// <summary>
    /// Overwrites Paddings with the given paddings before building the area.
    /// </summary>
    protected void CreateLayoutArea(RectangleF bounds, Paddings paddings)
    {
        this.WidgetLayoutInfo.Paddings.Left = paddings.Left;
        this.WidgetLayoutInfo.Paddings.Right = paddings.Right;
        this.WidgetLayoutInfo.Paddings.Top = paddings.Top;
        this.WidgetLayoutInfo.Paddings.Bottom = paddings.Bottom;
        layoutArea = new WidgetLayoutArea(bounds, this.WidgetLayoutInfo);
    }

    /// <summary>
    /// Places the result node at location shifted by the Margins left and top values, with an empty
    /// size. For example, (100, 50) with 10 and 5 gives (110, 55).
    /// </summary>
    protected void CreateResult(PointF location)
    {
        layoutResult = new LaidOutWidget(layoutElement);
        RectangleF t = layoutResult.Bounds;
        location.X += (float)this.WidgetLayoutInfo.Margins.Left;
        location.Y += (float)this.WidgetLayoutInfo.Margins.Top;
        t.Location = location;
        layoutResult.Bounds = t;
    }

    /// <summary>
    /// Picks the layouter for an element. Paragraphs are checked first, and a text box is converted
    /// with c_CX3. Unknown types throw ArgumentException; a null widget throws on GetType.
    /// </summary>
    public static ElementLayouter CreateLayouter(ILayoutWidget widget, IWidgetLayoutReceiver owner)
    {
        if (widget is ILayoutWidgetContainer)
        {
            var paragraph = widget as ILayoutWidgetContainer;
            if (paragraph.WidgetLayoutInfo.IsLineLayout)
                return new LineLayouter(paragraph, owner);
            return new FlowItemsLayouter(paragraph, owner);
        }
        if (widget is IMeasurableWidget)
        {
            return new LeafLayouter(widget as IMeasurableWidget, owner);
        }

        ITableWidget tb = null;
        if (widget is ITableWidget)
            tb = widget as ITableWidget;
        else if (widget is ComponentPro.Word.TextBox)
            tb = (widget as ComponentPro.Word.TextBox).ConvertToTable();
        
        if (tb != null)
        {
            return new TableLayouter(tb, owner);
        }

        if (widget is SplitTableRest)
        {
            return new TableLayouter(widget as SplitTableRest, owner);
        }


        throw new ArgumentException("Invalid widget type: " + widget.GetType());
    }
    #endregion
}
