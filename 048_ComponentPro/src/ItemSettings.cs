/*
 * ItemSettings holds settings for one item as plain values: a kind byte, a size, a scale, and
 * seven flags. All flags start false and the numbers start at zero. One constructor hands an owner
 * to the c_N2A base. The other takes no owner and sets only the relative flag and the size.
 */
using ComponentPro.Word;
using System.Drawing;

internal class ItemSettings : c_N2A
{
	#region Field
	private byte m_kind;
    private double m_size;
    private bool m_isEnabled = false;
    private bool m_isVisible = false;
    private bool m_isLocked = false;
    private bool m_isRelative = false;
    private bool m_isHidden = false;
    private bool m_isDefault = false;
    private bool m_isChanged = false;
    private float m_scale;
	#endregion

	#region Property
	public bool IsDefault 
    {
        get { return m_isDefault; }
        set { m_isDefault = value; }
    }

    public bool IsHidden
    {
        get { return m_isHidden; }
        set { m_isHidden = value; }
    }
	
	public bool IsRelative
    {
        get { return m_isRelative; }
        set { m_isRelative = value; }
    }

	public bool IsLocked
    {
        get { return m_isLocked; }
        set { m_isLocked = value; }
    }

	public bool IsVisible
    {
        get { return m_isVisible; }
        set { m_isVisible = value; }
    }
	
	public bool IsEnabled 
    {
        get { return m_isEnabled; }
        set { m_isEnabled = value; }
    }

	public bool IsChanged
    {
        get { return m_isChanged; }
        set { m_isChanged = value; }
    }

	public float Scale
    {
        get { return m_scale; }
        set { m_scale = value; }
    }

    public double Size
    {
        get { return m_size; }
        set { m_size = value; }
    }

    public byte Kind
    {
        get { return m_kind; }
        set { m_kind = value; }
    }
	#endregion

	#region Functions
	public ItemSettings(c_N3A owner): base(owner)
	{
	}

    /// <summary>
    /// The float size is widened to the double field. This constructor calls the parameterless base
    /// constructor.
    /// </summary>
    public ItemSettings(bool isRelative, float size)
    {
        m_isRelative = isRelative;
        m_size = size;
    }
	#endregion
}
