using System.Drawing;

namespace Agilent.Instrumentation.Framework.UI.UIComboBox
{
	/// <summary>
	/// The CComboList is referenced to as the dropdown appearance object
	/// </summary>
	public class CcomboList
	{
		#region Public Property Members
		/// <summary>
		/// Stays 0 until assigned.
		/// </summary>
		public int ItemHeight
		{
			get { return m_ItemHeight; }
			set
			{
				// The equality check only skips a write of the same value and has no other effect.
				if (m_ItemHeight != value) m_ItemHeight = value;
			}
		}
		/// <summary>
		/// Stays 0 by 0 until assigned.
		/// </summary>
		public Size Size
		{
			get { return m_Size; }
			set
			{
				if (m_Size != value) m_Size = value;
			}
		}
		/// <summary>
		/// Border returns the held instance, so changing Border.Width or Border.Color alters this
		/// list's border directly. Each list starts with its own instance.
		/// </summary>
		public Cborder Border
		{
			get { return m_Border; }
			set
			{
				if (m_Border != value) m_Border = value;
			}
		}
		public Color BackColor
		{
			get { return m_BackColor; }
			set
			{
				if (m_BackColor != value) m_BackColor = value;
			}
		}
		public Clabel Text
		{
			get
			{
				return m_Text;
			}
			set
			{
				if (m_Text != value) m_Text = value;
			}
		}
		#endregion Public Property Members

		#region Private Member Variables
		/// <summary>
		/// Height, in pixels, of an individual item in the list box.
		/// </summary>
		private int m_ItemHeight;
		/// <summary>
		/// Size of the dropdown including the width and the height
		/// </summary>
		private Size m_Size;
		/// <summary>
		/// This is the dropdown border appearance
		/// </summary>
		private Cborder m_Border = new Cborder(EBorderStyle.FixedSingle, 1, Color.Black);
		/// <summary>
		/// This contains the appearance of the dropdown background
		/// </summary>
		private Color m_BackColor = Color.White;
		/// <summary>
		/// This holds the text appearance objects
		/// </summary>
		private Clabel m_Text = new Clabel();
		#endregion Private Member Variables

	}

	public class CcomboListItems
	{
		#region Public Property Members
		public string Name
		{
			get { return m_Name; }
			set
			{
				if (m_Name != value) m_Name = value;
			}
		}
		/// <summary>
		/// String != compares contents. Null is accepted even though the default is an empty
		/// string.
		/// </summary>
		public string Text
		{
			get { return m_Text; }
			set
			{
				if (m_Text != value)
				{
					m_Text = value;
				}
			}
		}
		public string Subtext
		{
			get { return m_Subtext; }
			set
			{
				if (m_Subtext != value)
				{
					m_Subtext = value;
				}
			}
		}
		/// <summary>
		/// Starts as null, and null can be assigned again, so code that draws an item has to allow
		/// for no picture.
		/// </summary>
		public Cpicture Picture
		{
			get { return m_Picture; }
			set
			{
				if (m_Picture != value) m_Picture = value;
			}
		}
		#endregion Public Property Members

		#region Private Member Variables
		/// <summary>
		/// The name of the item.
		/// </summary>
		private string m_Name = string.Empty;
		/// <summary>
		/// Value of the item text
		/// </summary>
		private string m_Text = string.Empty;
		/// <summary>
		/// The subtext string that appears in
		/// the selected list below the plain text.
		/// </summary>
		private string m_Subtext = string.Empty;
		/// <summary>
		/// Picture shown with the item
		/// </summary>
		private Cpicture m_Picture = null;
		#endregion
	}

  public class Cborder
  {
      #region Private Memeber Variables
      private EBorderStyle m_Style = EBorderStyle.FixedSingle;
      private uint m_Width = 1;
	  private System.Drawing.Color m_Color = System.Drawing.Color.Black;
      #endregion Private Memeber Variables

      #region Public Constructors
      /// <summary>
      /// Parameter names match the fields, so inside this body a bare m_Style means the argument;
      /// values are stored through the property setters and replace the field defaults.
      /// </summary>
      public Cborder(EBorderStyle m_Style, uint m_Width, System.Drawing.Color m_Color)
      {
          this.Style = m_Style;
          this.Width = m_Width;
          this.Color = m_Color;
      }
      #endregion Public Constructors

      #region Public Property Access
      public EBorderStyle Style
      {
          get { return m_Style; }
          set
          {
              if (m_Style != value)
              {
                  m_Style = value;
              }
          }
      }
      /// <summary>
      /// The unsigned type rules out negative border widths.
      /// </summary>
      public uint Width
      {
          get { return m_Width; }
          set
          {
              if (m_Width != value)
              {
                  m_Width = value;
              }
          }
      }
      public System.Drawing.Color Color
      {
          get { return m_Color; }
          set
          {
              if (m_Color != value)
              {
                  m_Color = value;
              }
          }
      }
      #endregion Public Property Access
  }
}
