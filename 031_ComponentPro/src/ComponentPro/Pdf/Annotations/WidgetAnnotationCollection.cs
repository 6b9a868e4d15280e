using System;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Annotations.Forms;

namespace ComponentPro.Pdf.Annotations
{
	/// <summary>
	/// Represents a collection of <see cref="WidgetAnnotation"/> object.
	/// </summary>
	internal class WidgetAnnotationCollection : PdfCollectionBase,c_S5L
	{	
		/// <summary>
		/// Gets an annotation at specified index. 
		/// </summary>
		public WidgetAnnotation this[int index]
		{
			get{return (WidgetAnnotation)List[index];}
		}

		/// <summary>
		/// Holds a wrapper for each annotation in step with List. Every change goes through the
		/// helpers below so both stay aligned by index. The same annotation may be added twice.
		/// </summary>
		private c_E6L _array = new c_E6L();	
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WidgetAnnotationCollection"/> class.
		/// </summary>
		public WidgetAnnotationCollection()
		{
		}
				
		/// <summary>
		/// Adds an annotation to the collection.
		/// </summary>
		/// <param name="annotation">
		///		An annotation to add.
		/// </param>
		/// <returns>
		///		 The zero-based index of the added annotation in the 
		///		collection.
		/// </returns>
		public int Add(WidgetAnnotation annotation)
		{
			if(annotation == null)
				throw new ArgumentNullException("annotation");
			
			return AddInternal(annotation);
		}

		/// <summary>
		/// Inserts a annotation into the collection at the specified index.
		/// </summary>
		/// <param name="index">
		///		The zero-based index at which <paramref name="annotation"/> should be inserted.
		/// </param>
		/// <param name="annotation">
		///		The annotation to insert.
		/// </param>
		public void Insert(int index,WidgetAnnotation annotation)
		{
			if(annotation == null)
				throw new ArgumentNullException("annotation");
			InsertInternal(index,annotation);
		}
		
		/// <summary>
		/// Removes the first occurrence of a specific 
		/// annotation from the collection.
		/// </summary>
		/// <param name="annotation">
		///		The annotation to remove from the form element collection.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///		The value of annotation is null.
		/// </exception>
		public void Remove(WidgetAnnotation annotation)
		{
			if(annotation == null)
				throw new ArgumentNullException("annotation");
		
			RemoveInternal(annotation);
		}

		/// <summary>
		/// Removes the annotation at the specified index from the collection.
		/// </summary>
		/// <param name="index">
		///		The zero-based index of the annotation to remove.
		///	</param> 
		public void RemoveAt(int index)
		{
			RemoveAtInternal(index);
		}

		/// <summary>
		/// Determines the index of a specific annotation in the collection.
		/// </summary>
		/// <param name="annotation">
		///		The annotation to locate in the collection.
		/// </param>
		/// <returns>
		///		The index of annotation if found in the collection; -1 otherwise.
		/// </returns>
		public int IndexOf(WidgetAnnotation annotation)
		{
			// Null throws here rather than returning -1.
			if(annotation == null)
				throw new ArgumentNullException("annotation");

			return List.IndexOf(annotation);
		}

		/// <summary>
		/// Determines whether the collection contains a specific annotation.
		/// </summary>
		/// <param name="annotation">
		///		The annotation to locate in the collection.
		/// </param>
		/// <returns>
		///		True if the collection contains the annotation; false  otherwise.
		/// </returns>
		public bool Contains(WidgetAnnotation annotation)
		{
			// Null throws rather than giving false.
			if(annotation == null)
				throw new ArgumentNullException("annotation");

			return List.Contains(annotation);
		}
		
		/// <summary>
		/// Removes all annotations from the collection.
		/// </summary>
		public void Clear()
		{
			ClearInternal();
		}
		
		private int AddInternal(WidgetAnnotation annotation)
		{
			// The array stores a c_X5L wrapper, not the annotation itself. List.Add's index is the
			// one returned.
			_array.c_WD(new c_X5L(annotation));
			return List.Add(annotation);
		}

		private void InsertInternal(int index,WidgetAnnotation annotation)
		{
			_array.c_CD(index,new c_X5L(annotation));
			List.Insert(index,annotation);
		}

		private void RemoveInternal(WidgetAnnotation annotation)
		{
			// Only the first occurrence is removed, from both lists at that index. The annotation
			// must be a member: a missing one yields -1, which goes on to both removals.
			int index = List.IndexOf(annotation);
		
			_array.c_XQB(index);

			List.RemoveAt(index);
		}

		private void RemoveAtInternal(int index)
		{
			// The array is updated before List, matching the order used by the other helpers.
			_array.c_XQB(index);

			List.RemoveAt(index);
		}

		private void ClearInternal()
		{
			_array.c_FE();

			List.Clear();
		}

		c_Z5L c_S5L.c_D6L
		{
			// Exposes the wrapper array, not List.
			get { return _array;}
		}
	}
}
