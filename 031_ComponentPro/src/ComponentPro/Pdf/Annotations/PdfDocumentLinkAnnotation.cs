using System;
using System.Drawing;

namespace ComponentPro.Pdf.Annotations
{
	/// <summary>
	/// This class represents a link annotation that, when activated, may navigate to a destination 
	/// in the Pdf document.
	/// </summary>
	public class PdfDocumentLinkAnnotation : PdfLinkAnnotation
	{
		private PdfDestination _destination;

		/// <summary>
		/// Gets or sets the destination of the the DocumentLinkAnnotation.
		/// </summary>
		public PdfDestination Destination
		{
			get { return _destination; }
			// Null is rejected, so once a destination is set it cannot be cleared. A new value is
			// stored only when it is a different instance.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Destination");
				}
				if ((object)this._destination != (object)value)
				{
					this._destination = value;
				}
			}
		}

		/// <summary>
		/// Creates a new DocumentLinkAnnotation with the specified bounds.
		/// </summary>
		/// <param name="rectangle">Bounds of the annotation.</param>
		public PdfDocumentLinkAnnotation(RectangleF rectangle)
			: base(rectangle)
		{
		}

		/// <summary>
		/// Creates a new DocumentLinkAnnotation with the specified bounds and the 
		/// specified destination.
		/// </summary>
		/// <param name="rectangle">Bounds of the annotation.</param>
		/// <param name="destination"> Destination of the DocumentLinkAnnotation.</param>
		public PdfDocumentLinkAnnotation(RectangleF rectangle, PdfDestination destination)
			: base(rectangle)
		{
			// Checked here too, so the exception names the constructor's parameter rather than the
			// property.
			if (destination == null)
			{
				throw new ArgumentNullException("destination");
			}
			this.Destination = destination;
		}

		/// <summary>
		/// Saves the DocumentLinkAnnotation and all its child nodes.
		/// </summary>
		protected override void Save()
		{
			base.Save();
			// Dest is left out when the annotation was built without a destination and none has
			// been set since.
			if (this._destination != null)
			{
				this.Dictionary.SetProperty("Dest", this._destination);
			}
		}
	}
}
