/*
 * Typed lists for override and definition records, the definition list adding lookup by Id.
 */
using System;
using System;
using System.Collections.Generic;
using System.Windows;
using ComponentPro;
using ComponentPro.Windows;
using ComponentPro.Windows.Controls;
using ComponentPro.Word;

namespace ComponentPro.Word
{
	class ListOverrideCollection : System.Collections.Generic.List<ListOverride>
	{
		public ListOverrideCollection() : base() { }
		new internal ListOverride this[int index]
		{
			get { return ((ListOverride)base[index]); }
			set { base[index] = value; }
		}
	}

	class ListDefinitionCollection : System.Collections.Generic.List<ListDefinition>
	{

		public ListDefinitionCollection() : base() { }

		/// <summary>
		/// Linear scan that returns the first record with the id, or null when none matches.
		/// </summary>
		internal ListDefinition Find(int id)
		{
			for (int i = 0; i < base.Count; i++)
			{
				if (this[i].Id == id)
					return this[i];
			}

			return null;
		}

		/// <summary>
		/// Like Find, but a missing id throws ArgumentException instead of returning null.
		/// </summary>
		internal ListDefinition Get(int id)
		{
			ListDefinition result = Find(id);
			if (result == null)
				throw new ArgumentException("List data with the specified id could not be found.");
			return result;
		}

		new internal ListDefinition this[int index]
		{
			get { return ((ListDefinition)base[index]); }
			set { base[index] = value; }
		}
	}
}
