using System;
using System.Diagnostics.CodeAnalysis;

namespace ComponentPro.Word
{
	public partial class RowFormat : FormatBase
	{
		internal const int RK_Borders = 1;
		internal const int RK_CellMargins = 3;
		internal const int RK_Gaps = 4;
		internal const int RK_GapsBefore = 5;
		internal const int RK_Height = 6;
		internal const int RK_CellSpacing = 7;
		internal const int RK_IsTableHeader = 8;
		internal const int RK_RowAlignment = 9;
		internal const int RK_BackColor = 10;
		internal const int RK_ForeColor = 11;
		internal const int RK_TextureStyle = 12;
		
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal System.Drawing.Color BackColor
		{
			get
			{
				return (System.Drawing.Color)GetValue(RK_BackColor);
			}
			
			set
			{
				SetValue(RK_BackColor, value);
			}
		}
#endif
		
		internal System.Drawing.Color ForeColor
		{
			get
			{
				return (System.Drawing.Color)GetValue(RK_ForeColor);
			}
			
			set
			{
				SetValue(RK_ForeColor, value);
			}
		}
		
		internal TextureStyle Style
		{
			get
			{
				return (TextureStyle)GetValue(RK_TextureStyle);
			}
			
			set
			{
				SetValue(RK_TextureStyle, value);
			}
		}
		
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal BorderCollection Borders
		{
			get
			{return this.GetValue(RK_Borders) as BorderCollection;}
		}
#endif
		
		internal Paddings CellMargins
		{
			get
			{return this.GetValue(RK_CellMargins) as Paddings;}
		}
		
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal float CellSpacing
		{
			get
			{
				return (float)GetValue(RK_CellSpacing);
			}
			
			set
			{
				SetValue(RK_CellSpacing, value);
			}
		}
#endif
		
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal float Height
		{
			get
			{
				return (float)GetValue(RK_Height);
			}
			
			set
			{
				SetValue(RK_Height, value);
			}
		}
#endif
		
		internal bool IsTableHeader
		{
			get
			{
				return (bool)GetValue(RK_IsTableHeader);
			}
			
			set
			{
				SetValue(RK_IsTableHeader, value);
			}
		}
		
		internal RowAlignment RowAlignment
		{
			get
			{
				return (RowAlignment)GetValue(RK_RowAlignment);
			}
			
			set
			{
				SetValue(RK_RowAlignment, value);
			}
		}
		
		internal long Gaps
		{
			get
			{
				return (long)GetValue(RK_Gaps);
			}
			
			set
			{
				SetValue(RK_Gaps, value);
			}
		}
		
		internal long GapsBefore
		{
			get
			{
				return (long)GetValue(RK_GapsBefore);
			}
			
			set
			{
				SetValue(RK_GapsBefore, value);
			}
		}
		
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal RowFormat( WordDocument document ) : base(document)
		{
		}
#endif
		
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal object GetValue( int key )
		{
			EnsureProperty( key );
			return this[key];
		}
#endif
		
		/// <summary>
		/// There is no type check here. The getters unbox with an exact cast, so Gaps and
		/// GapsBefore must be stored as long and Height and CellSpacing as float. An int stored
		/// under RK_Gaps makes Gaps throw InvalidCastException.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal void SetValue( int key, object value )
		{
			this[key] = value;
		}
#endif
		
		internal void EnsureProperty( int key )
		{
			IsPropertyUpdated(key);
		}
		
		/// <summary>
		/// Returns true only when a value is stored for the key, so a default value never counts as
		/// updated.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override bool IsUpdated( int key )
		{
			if (this.HasKey( key ))
				return true;
			return false;
		}
#endif
		
		/// <summary>
		/// Borders and margins are handled only once a value is stored for them.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		protected internal override void EnsureComposites()
		{
			if (HasKey( RK_Borders ))
				EnsureComposites( new int[] {RK_Borders} );
			
			if (HasKey( RK_CellMargins ))
				EnsureComposites( new int[] {RK_CellMargins} );
		}
#endif
		
		/// <summary>
		/// Scalar defaults for keys with no stored value. Any other key, including RK_Borders and
		/// RK_CellMargins, throws NotImplementedException, so each new scalar key needs a case
		/// here.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049) under its c_ name, which is kept
		internal override object GetDefault( int key )
		{
			switch (key)
			{
				case RK_Gaps:
				    return 1L;
				case RK_GapsBefore:
				    return 1L;
				case RK_Height:
				    return -1.0f;
				case RK_CellSpacing:
				    return 0.0f;
				case RK_IsTableHeader:
				    return false;
				case RK_RowAlignment:
				    return RowAlignment.Left;
				case RK_BackColor:
				    return System.Drawing.Color.Empty;
				case RK_ForeColor:
				    return System.Drawing.Color.Empty;
				case RK_TextureStyle:
				    return TextureStyle.TextureNil;
				default:
				    throw new NotImplementedException();
			}
		}
#endif
		
		/// <summary>
		/// Only borders and margins are composite; any other key gets null.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		protected override FormatBase GetDefComposite( int key )
		{
			switch (key)
			{
				case RK_Borders:
				    return GetDefComposite( RK_Borders, new BorderCollection( this, RK_Borders ) );
				case RK_CellMargins:
				    return GetDefComposite( RK_CellMargins, new Paddings( this, RK_CellMargins ) );
				default:
				    return null;
			}
		}
#endif
	}
}
