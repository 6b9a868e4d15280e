using ComponentPro.IO;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Annotations;

namespace ComponentPro.Pdf.Annotations.Forms
{
	/// <summary>
	/// Represents an MK dictionary for presenting the annotation on the page.
	/// </summary>
	internal class WidgetAppearanceCharacteristics:IPdfObjectHolder
	{
		private PdfColor _borderColor = new PdfColor(0,0,0);
		private PdfColor _backgroundColor = new PdfColor(255,255,255);
		private string _caption = string.Empty;
		private PdfDictionaryObject _dictionary = new PdfDictionaryObject();

		/// <summary>
		/// Gets or sets border color of the widget annotation.
		/// </summary>
		public PdfColor BorderColor
		{
			get{ return _borderColor; }
			set
			{
				if(_borderColor != value)
				{
					_borderColor = value;
					_dictionary.SetEntry("BC",_borderColor.ToPdfArray());
				}
			}
		}

		/// <summary>
		/// Gets or sets background color of the widget annotation.
		/// </summary>
		public PdfColor BackgroundColor
		{
			get{	return _backgroundColor; }
			set
			{
				if(_backgroundColor != value)
				{
					_backgroundColor = value;
					_dictionary.SetEntry("BG",_backgroundColor.ToPdfArray());
				}
			}
		}

		/// <summary>
		/// Gets or sets the text to be displayed in the annotation presentation.
		/// </summary>
		public string Caption
		{
			get{	return _caption; }
			set
			{
				// CA stays absent until the caption first differs from the empty default.
				if(_caption != value)
				{
					_caption = value;
					_dictionary.SetString("CA",_caption);
				}
			}
		}

		public WidgetAppearanceCharacteristics()
		{
			// Setters write only on a change. The default black border and white background are
			// therefore written here so they are present from the start.
			_dictionary.SetEntry("BC",_borderColor.ToPdfArray());
			_dictionary.SetEntry("BG",_backgroundColor.ToPdfArray());
		}
		
		#region IPdfObjectHolder Members

		PdfObject IPdfObjectHolder.HeldObject
		{
			get { return _dictionary; }
		}

		#endregion
	}
}
