using System;
using ComponentPro.IO;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Fonts;

namespace ComponentPro.Pdf.Annotations.Forms
{
	/// <summary>
	///		Represents an annotation that to specify an appearance for a field object 
	///		in an interactive form. 
	/// </summary>
	internal partial class WidgetAnnotation : PdfAnnotation
	{
		/// <summary>
		/// Save checks these fields, not the properties. Reading a lazily created property is
		/// enough to change what gets written.
		/// </summary>
		private PdfField _parentField = null;
		private PdfExtendedAppearance _extendedAppearance = null;
		private WidgetDefaultAppearance _defaultAppearance = null;
		private WidgetBorder _border = new WidgetBorder();
		private WidgetAppearanceCharacteristics _appearanceCharacteristics = new WidgetAppearanceCharacteristics();
		private PdfHighlightMode _highlightMode = PdfHighlightMode.Invert;
		private PdfTextAlignment _textAlignment;
		private PdfAnnotationActions _actions = null;
		private PdfAppearance _appearance = null;
		private string _appearanceState = null;
		
		/// <summary>
		/// Gets or sets the parent field object that contains this annotation.
		/// </summary>
		public PdfField ParentField
		{
			get { return _parentField;}
			set
			{
				// The dictionary is touched only on a change. A null parent removes the Parent
				// entry rather than writing an empty reference.
				if(_parentField != value)
				{
					_parentField = value;
					if(_parentField != null)
						DictionaryObject.SetEntry("Parent",new PdfReferenceHolderObject(_parentField));
					else
						DictionaryObject.RemoveEntry("Parent");
				}	
			}
		}

		/// <summary>
		/// Gets or sets extended appearance to be used when drawing the annotation 
		/// in various annotation states. 
		/// </summary>
		public PdfExtendedAppearance ExtendedAppearance
		{
			get 
			{
				// A plain read creates the object. From then on Save writes it as AP, passes null
				// for MK and leaves AS as it is.
				if(_extendedAppearance == null)
				{
					_extendedAppearance = new PdfExtendedAppearance();
				}
				return _extendedAppearance;
			}
			set{ _extendedAppearance = value;}
		}
		
		/// <summary>
		/// Gets the default appearance for text 
		/// in form field and other free text annotations. 
		/// </summary>
		public WidgetDefaultAppearance DefaultAppearance
		{
			get 
			{
				// Once created, Save always writes a DA string from it.
				if(_defaultAppearance == null)
					_defaultAppearance = new WidgetDefaultAppearance();
				return _defaultAppearance;
			}
		}

		/// <summary>
		/// Gets border style and width of the annotation on the page. 
		/// </summary>
		public WidgetBorder Border
		{
			get{ return _border;}
		}

		/// <summary>
		/// Gets color and caption information of the annotation appearance
		/// when it displayed in widget form. 
		/// </summary>
		public WidgetAppearanceCharacteristics AppearanceCharacteristics
		{
			get{ return _appearanceCharacteristics;}
		}

		/// <summary>
		/// Gets or sets an annotation's highlighting mode, which defines the visual effect 
		/// to be used when the mouse button is pressed or held down inside its active area. 
		/// </summary>
		public PdfHighlightMode HighlightMode
		{
			get{ return _highlightMode;}
			set
			{
				// H is written only after a change, so the Invert default never appears in the
				// dictionary.
				if(_highlightMode != value)
				{
					_highlightMode = value;
					DictionaryObject.SetName("H",GetHighlightModeName(_highlightMode));
				}
			}
		}

		/// <summary>
		/// Gets or sets the text alignment of the form element.
		/// </summary>
		public PdfTextAlignment TextAlignment
		{
			get{ return _textAlignment;}
			set
			{
				if(_textAlignment != value)
				{
					_textAlignment = value;
					// Stored as the enum's integer value under Q. The unchanged default is never
					// written.
					DictionaryObject.SetEntry("Q",new PdfIntegerObject((int)_textAlignment));
				}
			}
		}
		
		/// <summary>
		/// Gets actions to be perforemd when the widget annotation is activated.
		/// </summary>
		public PdfAnnotationActions Actions
		{
			get
			{
				// The AA entry is added on first read, even if no action is ever set.
				if(_actions == null)
				{
					_actions = new PdfAnnotationActions();
					DictionaryObject.SetEntry("AA",_actions);
				}
				return _actions;
			}
		}
		
		/// <summary>
		/// Gets or sets appearance to be used when drawing the annotation 
		/// in various annotation states. 
		/// </summary>
		public PdfAppearance Appearance
		{
			get
			{
				if(_appearance == null)
				{
					_appearance = new PdfAppearance(this);
				}
				return _appearance;
			}
			set
			{
				if(_appearance != value)
				{
					_appearance = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets appearance stream's name to be displayed as this appearance's default state.
		/// </summary>
		internal string AppearanceState
		{
			get{ return _appearanceState;}
			set
			{
				// AS survives Save only when an extended appearance exists. The other branch
				// passes null for it.
				if(_appearanceState != value)
				{
					_appearanceState = value;
					DictionaryObject.SetName("AS",value);
				}
			}
		}

		protected override void Initialize()
		{
			base.Initialize ();
			AnnotationFlags |= PdfAnnotationFlags.Print;
			DictionaryObject.SetEntry("Subtype",new PdfNameObject("Widget"));
			DictionaryObject.SetEntry("BS",_border);		
		}		

		private string GetHighlightModeName(PdfHighlightMode mode)
		{
			switch(mode)
			{
				case PdfHighlightMode.NoHighlighting:
					return "N";
				case PdfHighlightMode.Invert:
					return "I";
				case PdfHighlightMode.Outline:
					return "O";
				case PdfHighlightMode.Push:
					return "P";
				default:
					return "I";
			}
		}

		// Event to perform some action befor saving annotation.
		internal event EventHandler BeforeSave;

		protected virtual void OnBeforeSave(EventArgs e)
		{
			if( BeforeSave != null )
				BeforeSave(this, e );
		}

		/// <summary>
		/// Base data is written first, then BeforeSave handlers run. Handlers may still change the
		/// appearance fields read below.
		/// </summary>
		protected override void Save()
		{
			base.Save ();
			OnBeforeSave(new EventArgs());
			if(_extendedAppearance!= null)
			{
				DictionaryObject.SetEntry("AP",_extendedAppearance);
				DictionaryObject.SetEntry("MK",(PdfObject)null);
			}
			else
			{
				// A created appearance whose GetDrawnNormal() gives null is written as a null AP.
				if(_appearance != null && _appearance.GetDrawnNormal() != null)
					DictionaryObject.SetEntry("AP",_appearance);
				else
					DictionaryObject.SetEntry("AP",(PdfObject)null);
				DictionaryObject.SetEntry("MK",_appearanceCharacteristics);
				DictionaryObject.SetEntry("AS",(PdfObject)null);
			}
			if(_defaultAppearance != null)
				DictionaryObject.SetEntry("DA",new PdfStringObject(_defaultAppearance.ToString()));
		}
		
		internal PdfAppearance GetAppearance()
		{
			// Unlike the Appearance getter, this never creates one and may return null.
			return _appearance;
		}	
	}
}
