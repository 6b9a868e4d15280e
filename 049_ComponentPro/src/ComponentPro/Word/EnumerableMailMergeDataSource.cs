using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ComponentPro.Word
{
	/// <summary>
	/// Provides mail merge data from an enumerated collection of objects, using their public properties as fields.
	/// </summary>
	internal class EnumerableMailMergeDataSource : IMailMergeDataSource
	{
		#region Private Members
		/// <summary>
		/// The enumerator over the source objects.
		/// </summary>
		private IEnumerator enumerator;

		/// <summary>
		/// The names of the available fields.
		/// </summary>
		private string[] fieldNames;

		/// <summary>
		/// The number of rows in the source.
		/// </summary>
		private int rowCount;

		/// <summary>
		/// The type of the source objects.
		/// </summary>
		private Type itemType;

		/// <summary>
		/// The index of the current row.
		/// </summary>
		private int currentIndex = -1;

		/// <summary>
		/// The name of the merge group.
		/// </summary>
		private string groupName = string.Empty;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the index of the current row.
		/// </summary>
		public int CurrentIndex
		{
			get { return currentIndex; }
		}

		/// <summary>
		/// Gets the number of rows.
		/// </summary>
		public int RowCount
		{
			get { return rowCount; }
		}

		/// <summary>
		/// Gets the name of the merge group.
		/// </summary>
		public string GroupName
		{
			get { return groupName; }
		}

		/// <summary>
		/// Gets whether the current position is past the last row.
		/// </summary>
		public bool IsEof
		{
			// Before the first MoveNext, currentIndex is -1, so neither IsEof nor IsLastRow is
			// true for a non-empty source.
			get { return currentIndex >= RowCount; }
		}

		/// <summary>
		/// Gets whether the current row is the last one.
		/// </summary>
		public bool IsLastRow
		{
			get { return currentIndex >= RowCount - 1; }
		}

		/// <summary>
		/// Gets the current source object.
		/// </summary>
		protected object Current
		{
			get
			{
				if (enumerator == null)
					return null;

				return enumerator.Current;
			}
		}

		/// <summary>
		/// Gets the names of the available fields.
		/// </summary>
		public string[] FieldNames
		{
			get { return fieldNames; }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="EnumerableMailMergeDataSource"/> class.
		/// </summary>
		/// <param name="table">The mail merge data table.</param>
		public EnumerableMailMergeDataSource(MailMergeDataTable table)
		{
			groupName = table.GroupName;
			// The enumerator is advanced once so Current holds the first item, whose type defines
			// the fields for every row. The source must not be empty.
			table.SourceData.MoveNext();
			enumerator = table.SourceData;
			// GetValue reads properties from itemType on every row, so all items are expected to
			// share the first item's type.
			itemType = enumerator.Current.GetType();
			ReadFieldNames(enumerator);
			// CountRows, Reset and GetValue all call enumerator.Reset, so the source enumerator
			// must support it.
			CountRows();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Moves back to the position before the first row.
		/// </summary>
		public void Reset()
		{
			enumerator.Reset();
			currentIndex = -1;
		}

		/// <summary>
		/// Moves to the next row.
		/// </summary>
		/// <returns>True if a row is available, otherwise false.</returns>
		public bool MoveNext()
		{
			// The index stops at RowCount, so MoveNext keeps returning false after the end. For
			// example, with 3 rows the calls return true at 0, 1 and 2, then false with the index
			// held at 3.
			if (currentIndex < RowCount)
				currentIndex++;

			return !IsEof;
		}

		/// <summary>
		/// Gets the value of the given field in the current row.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <returns>The field value, or null if the field doesn't exist.</returns>
		public object GetValue(string fieldName)
		{
			// The enumerator is rewound and moved currentIndex + 1 times on every call, so reading
			// row i costs i + 1 moves.
			enumerator.Reset();
			for (int i = 0; i <= currentIndex; i++)
				enumerator.MoveNext();

			PropertyInfo[] properties = itemType.GetProperties();
			for (int i = 0, count = properties.Length; i < count; i++)
			{
				PropertyInfo property = properties[i];
				// The name match is case-sensitive. Null is returned both for an unknown field and
				// for a property whose value is null.
				if (property.Name == fieldName)
					return property.GetValue(enumerator.Current, null);
			}

			return null;
		}

		/// <summary>
		/// Reads the field names from the public properties of the source objects.
		/// </summary>
		/// <param name="source">The source enumerator.</param>
		private void ReadFieldNames(IEnumerator source)
		{
			List<string> names = new List<string>();
			PropertyInfo[] properties = itemType.GetProperties();
			for (int i = 0, count = properties.Length; i < count; i++)
				names.Add(properties[i].Name);

			fieldNames = names.ToArray();
		}

		/// <summary>
		/// Counts the rows of the source.
		/// </summary>
		private void CountRows()
		{
			// The enumerator is rewound before counting and again after it, leaving it positioned
			// before the first row.
			enumerator.Reset();
			while (enumerator.MoveNext())
				rowCount++;

			enumerator.Reset();
		}
		#endregion
	}
}
