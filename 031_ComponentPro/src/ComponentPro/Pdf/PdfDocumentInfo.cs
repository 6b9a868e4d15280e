/*
 * Keeps the document information values in typed fields and copies each change into a backing
 * dictionary, which is exposed through the interface property.
 */
using System;
using ComponentPro.Pdf.Security;

namespace ComponentPro.Pdf
{
	internal class PdfDocumentInfo : c_S5L
	{
        private int _size = 0;
        private DateTime _creationDate = DateTime.Now;
        private DateTime _modDate = DateTime.Now;
		private c_T5L _dictionary = new c_T5L();

		public PdfDocumentInfo()
		{
			// The field initializers don't touch the dictionary, so the dates are set again here
			// to write both entries.
			CreationDate = DateTime.Now;
			ModDate = DateTime.Now;
		}

		public DateTime CreationDate
		{
			get 
			{
				return _creationDate;
			}
			set 
			{
				_creationDate = value;
				_dictionary.c_SLP("CreationDate", value);
			}
		}

		public DateTime ModDate
		{
			get 
			{
				return _modDate;
			}
			set 
			{
				_modDate = value;
				_dictionary.c_SLP("ModDate", value);
			}
		}

		internal int Size
		{
			get
			{
				return _size;
			}
			set
			{
				// Because _size starts at 0, setting Size to 0 writes no "Size" entry.
				if (_size != value)
				{
					_size = value;
					_dictionary.c_M8L("Size", _size);
				}
			}
		}

		c_Z5L c_S5L.c_D6L
		{
			get
			{
				return _dictionary;
			}
		}
	}
}
