using System;
using System.Drawing;

using ComponentPro.Word;

/// <summary>
/// Base of the element layouters. c_LUN is the element being laid out; c_HE5 starts as the same
/// element and is what c_LC5 hands on as the next content.
/// </summary>
internal abstract class ElementLayouter
{
    #region Variables
    protected ILayoutWidget c_HE5;
    protected ILayoutWidget c_LUN;
    protected LayoutState c_GE5;
    protected LaidOutWidget c_TC4;
    protected bool c_JE5;
    protected WidgetLayoutArea c_KE5;
    protected IWidgetLayoutReceiver c_ME5;
    protected bool c_LE5 = false;
    #endregion
    #region Properties
    public ILayoutWidget c_LC5
    {
        get
        {
            if (c_HE5 == null)
                return null;
            return c_HE5;
        }
    }
    public LayoutState c_QB
    {
        get { return c_GE5; }
    }
    public c_P2A c_N2A
    {
        get { return c_LUN.c_N2A; }
    }
    public WidgetLayoutArea WidgetLayoutArea
    {
        get { return c_KE5; }
    }
    public DocumentRenderer c_J0A
    {
        get { return c_ME5.c_J0A; }
    }
    /// <summary>
    /// Right extent of c_GDY plus c_WJ2, as c_SE5 stores Right in c_ZBG. For example, 4 + 6 gives
    /// 10. c_PE5 is the bottom counterpart.
    /// </summary>
    public double c_OE5
    {
        get
        {
            return c_LUN.c_N2A.c_GDY.c_ZBG + c_LUN.c_N2A.c_WJ2.c_ZBG;
        }
    }
    public double c_PE5
    {
        get
        {
            return c_LUN.c_N2A.c_GDY.c_P5L + c_LUN.c_N2A.c_WJ2.c_P5L;
        }
    }
    public ILayoutWidget c_P9M
    {
        get { return c_LUN; }
    }

    public bool c_QE5
    {
        get { return c_LE5; }
    }
    #endregion
    #region Constructors
    public ElementLayouter(ILayoutWidget widget, IWidgetLayoutReceiver owner)
    {
        this.c_LUN = widget;
        this.c_HE5 = widget;
        this.c_ME5 = owner;
    }
    #endregion
    #region Methods
    public abstract LaidOutWidget c_P0N(RectangleF bounds);
    
    public bool c_MC5()
    {
        // True only in state C with content still left.
        return c_QB == LayoutState.C && c_LC5 != null;
    }
    protected virtual void c_RE5()
    {
    }

    protected void c_SE5(RectangleF bounds)
    {
        if (c_JE5)
            c_KE5 = new WidgetLayoutArea(bounds);
        else
            c_KE5 = new WidgetLayoutArea(bounds, this.c_N2A);
    }

    /// <summary>
    /// Overwrites c_GDY with the given paddings before building the area.
    /// </summary>
    protected void c_SE5(RectangleF bounds, Paddings paddings)
    {
        this.c_N2A.c_GDY.c_YBG = paddings.Left;
        this.c_N2A.c_GDY.c_ZBG = paddings.Right;
        this.c_N2A.c_GDY.c_O5L = paddings.Top;
        this.c_N2A.c_GDY.c_P5L = paddings.Bottom;
        c_KE5 = new WidgetLayoutArea(bounds, this.c_N2A);
    }

    /// <summary>
    /// Places the result node at location shifted by the c_WJ2 left and top values, with an empty
    /// size. For example, (100, 50) with 10 and 5 gives (110, 55).
    /// </summary>
    protected void c_TE5(PointF location)
    {
        c_TC4 = new LaidOutWidget(c_LUN);
        RectangleF t = c_TC4.c_XON;
        location.X += (float)this.c_N2A.c_WJ2.c_YBG;
        location.Y += (float)this.c_N2A.c_WJ2.c_O5L;
        t.Location = location;
        c_TC4.c_XON = t;
    }

    /// <summary>
    /// Picks the layouter for an element. Paragraphs are checked first, and a text box is converted
    /// with c_CX3. Unknown types throw ArgumentException; a null widget throws on GetType.
    /// </summary>
    public static ElementLayouter c_WUB(ILayoutWidget widget, IWidgetLayoutReceiver owner)
    {
        if (widget is ILayoutWidgetContainer)
        {
            var paragraph = widget as ILayoutWidgetContainer;
            if (paragraph.c_N2A.c_OJ2)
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
