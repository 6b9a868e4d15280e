using System.Collections.Generic;
using ComponentPro.Pdf.StreamFilter;
namespace ComponentPro.Pdf.Annotations
{
	/// <summary>
	/// Defines the thickness of the border drawn around the Annotation.
	/// </summary>
	public class PdfAnnotationBorder : IPdfPrimitiveWrapper
	{
		private float _width = 1;
		/// <summary>
		/// Gets or sets the width of border drawn around the annotation.
		/// </summary>
		public float Width
		{
			get
			{
				return _width;
			}
			set
			{
				// The array is written only when the value actually changes.
				if (this._width != value)
				{
					this._width = value;
					SetNumber(2, value);
				}
			}
		}
		private float _horizontalRadius = 0;
		/// <summary>
		/// Gets or sets the horizontal corner radius of border drawn around the annotation.
		/// </summary>
		public float HorizontalRadius
		{
			get
			{
				return _horizontalRadius;
			}
			set
			{
				if (this._horizontalRadius != value)
				{
					this._horizontalRadius = value;
					SetNumber(0, value);
				}
			}
		}
		private float _verticalRadius = 0;
		/// <summary>
		/// Gets or sets the vertical corner radius of border drawn around the annotation.
		/// </summary>
		public float VerticalRadius
		{
			get
			{
				return _verticalRadius;
			}
			set
			{
				if (this._verticalRadius != value)
				{
					this._verticalRadius = value;
					SetNumber(1, value);
				}
			}
		}
		readonly PdfArrayPrimitive _borderArray = new PdfArrayPrimitive();
		/// <summary>
		/// Creates a new border with width of 1.
		/// </summary>
		public PdfAnnotationBorder()
		{
			// Field initializers have already run, so this passes width 1 and both radii 0.
			Initialize(_width, _horizontalRadius, _verticalRadius);
		}
		/// <summary>
		/// Creates a new border with specified width.
		/// </summary>
		/// <param name="borderWidth">Width of the border.</param>
		public PdfAnnotationBorder(float borderWidth)
		{
			Initialize(borderWidth, _horizontalRadius, _verticalRadius);
		}
		/// <summary>
		/// Creates a new border with specified width, and corner radii.
		/// </summary>
		/// <param name="borderWidth">Width of the border.</param>
		/// <param name="horizontalRadius">Horizontal corner radius.</param>
		/// <param name="verticalRadius">Vertical corner radius.</param>
		public PdfAnnotationBorder(float borderWidth, float horizontalRadius, float verticalRadius)
		{
			Initialize(borderWidth, horizontalRadius, verticalRadius);
		}

		private void Initialize(float width, float horizontalRadius, float verticalRadius)
		{
			this._width = width;
			this._horizontalRadius = horizontalRadius;
			this._verticalRadius = verticalRadius;
			// Array order is horizontal radius, vertical radius, width, and the setters' SetNumber
			// indexes 0, 1 and 2 depend on it. For example, new PdfAnnotationBorder(2) yields [0 0
			// 2].
			this._borderArray.AddRange(new IPdfPrimitive[] { new PdfNumberPrimitive(horizontalRadius), new PdfNumberPrimitive(verticalRadius), new PdfNumberPrimitive((width)) });
		}

		/// <summary>
		/// Updates the existing number in place, so it is only valid after Initialize has filled
		/// all three slots.
		/// </summary>
		private void SetNumber(int index, float value)
		{
			PdfNumberPrimitive w = this._borderArray[index] as PdfNumberPrimitive;
			w.Value = value;
		}

		/// <summary>
		/// Exposes the live array, so later setter changes show without rebuilding it.
		/// </summary>
		IPdfPrimitive IPdfPrimitiveWrapper.Element
		{
			get { return this._borderArray; }
		}
	}
}
