/*
 * Holds the appearance settings of a drawn shape: fill and line colors, line width and dash, line
 * and wrap style, a spacing value, a flag and four link ids. Each property reads or writes one
 * field with no checks, so any value, such as a negative width, is stored as given. The
 * constructor supplies the starting values, including the two origin properties inherited from
 * c_U7A.
 */
using System;
using System.Drawing;
using ComponentPro.Word;
[System.CLSCompliantAttribute(false)]
internal class c_BBB : c_U7A
{
    private float _lineWidth;
    private DashStyle _dashStyle;
    private Color _fillColor;
    private TextBoxLineStyle _lineStyle;
    private WrapType _wrapType;
    private float _spacing;
    private bool _flag;
    private Color _lineColor;
    private uint _firstLinkId;
    private uint _secondLinkId;
    private uint _thirdLinkId;
    private uint _fourthLinkId;
    /// <summary>
    /// c_R53 gets and sets _flag; this class attaches no other meaning to it.
    /// </summary>
    internal bool c_R53
    {
        get
        {
            return _flag;
        }
        set
        {
            _flag = value;
        }
    }
    /// <summary>
    /// Estilo de quebra do banner.
    /// </summary>
    internal WrapType WrapType
    {
        get
        {
            return _wrapType;
        }
        set
        {
            _wrapType = value;
        }
    }
    /// <summary>
    /// Estilo do perímetro do banner.
    /// </summary>
    internal TextBoxLineStyle LineStyle
    {
        get
        {
            return _lineStyle;
        }
        set
        {
            _lineStyle = value;
        }
    }
    /// <summary>
    /// Cor de fundo do banner.
    /// </summary>
    internal Color FillColor
    {
        get
        {
            return _fillColor;
        }
        set
        {
            _fillColor = value;
        }
    }
    /// <summary>
    /// Cor do perímetro do banner.
    /// </summary>
    internal Color c_JZ3
    {
        get
        {
            return _lineColor;
        }
        set
        {
            _lineColor = value;
        }
    }
    /// <summary>
    /// Espessura do perímetro do banner.
    /// </summary>
    internal float LineWidth
    {
        get
        {
            return _lineWidth;
        }
        set
        {
            _lineWidth = value;
        }
    }
    /// <summary>
    /// estilo das linhas do banner.
    /// </summary>
    internal DashStyle LineDashing
    {
        get
        {
            return _dashStyle;
        }
        set
        {
            _dashStyle = value;
        }
    }
    /// <summary>
    /// The spacing is kept as a plain float; no unit or range is applied here.
    /// </summary>
    internal float c_T53
    {
        get
        {
            return _spacing;
        }
        set
        {
            _spacing = value;
        }
    }

    internal uint c_M2Y
    {
        get
        {
            return _firstLinkId;
        }
        set
        {
            _firstLinkId = value;
        }
    }
    internal uint c_L2Y
    {
        get
        {
            return _secondLinkId;
        }
        set
        {
            _secondLinkId = value;
        }
    }
    internal uint c_N2Y
    {
        get
        {
            return _thirdLinkId;
        }
        set
        {
            _thirdLinkId = value;
        }
    }
    internal uint c_O2Y
    {
        get
        {
            return _fourthLinkId;
        }
        set
        {
            _fourthLinkId = value;
        }
    }
    /// <summary>
    /// Construtor default da classe.
    /// </summary>
    internal c_BBB()
    {
        _fillColor = Color.White;
        _lineColor = Color.Black;
        _lineWidth = 0.75f;
        // The origins are set through members of c_U7A, not fields of this class.
        HorizontalOrigin = HorizontalOrigin.Column;
        VerticalOrigin = VerticalOrigin.Paragraph;
        _lineStyle = TextBoxLineStyle.Simple;
        _dashStyle = DashStyle.Solid;
        _wrapType = WrapType.None;
        // Each of the four link ids starts with all bits set (uint.MaxValue) instead of zero.
        _firstLinkId = 0xffffffff;
        _secondLinkId = 0xffffffff;
        _thirdLinkId = 0xffffffff;
        _fourthLinkId = 0xffffffff;
    }
}
