using System;
using ComponentPro.IO;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Forms;

namespace ComponentPro.Pdf.Annotations.Forms
{
	/// <summary>
	///		Represents a border dictionary for specifying border style 
	///		and border thickness of the widget anntoation.
	/// </summary>
	internal class WidgetBorder:IPdfObjectHolder
	{
		private ComponentPro.Pdf.Forms.PdfBorderStyle _style;
		/// <summary>
		/// Width starts at 1, but W is written only when BorderWidth is set. The constructor never
		/// writes it.
		/// </summary>
		private int _width = 1;
		private PdfDictionaryObject _dictionary = new PdfDictionaryObject();
		/// <summary>
		/// Gets or sets border width.
		/// </summary>
		public int BorderWidth
		{
			get{ return _width;}
			set
			{ 
				// Unlike the other widget setters, this writes even when the value is unchanged.
				_width = value;
				_dictionary.SetNumber("W",_width);
			}
		}

		/// <summary>
		/// Gets or sets border style of the widget annotation. 
		/// </summary>
		public PdfBorderStyle BorderStyle
		{
			get{ return _style;}
			set
			{ 
				_style = value;
				_dictionary.SetName("S",GetBorderStyleName(_style));
			}
		}

		public WidgetBorder()
		{
			_dictionary.SetEntry("Type",new PdfNameObject("Border"));
			_dictionary.SetName("S",GetBorderStyleName(_style));
		}

		private string GetBorderStyleName(ComponentPro.Pdf.Forms.PdfBorderStyle style)
		{
			switch (style)
			{
				case PdfBorderStyle.Solid:
					return "S";
				case PdfBorderStyle.Beveled:
					return "B";
				case PdfBorderStyle.Dashed:
					return "D";
				case PdfBorderStyle.Inset:
					return "I";
				case PdfBorderStyle.Underline:
					return "U";
				// Unknown styles are written as solid.
				default:
					return "S";
			}
		}

		#region IPdfObjectHolder Members

		PdfObject IPdfObjectHolder.HeldObject
		{
			get { return _dictionary; }
		}

		#endregion
	}
}
