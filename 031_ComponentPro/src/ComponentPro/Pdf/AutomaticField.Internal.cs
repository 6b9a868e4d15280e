/*
 * Records where and at what scale an automatic field is to be drawn, and keeps those records in a
 * collection. AutomaticFieldInfo pairs a non-null field with a location and X and Y scale factors,
 * matching the location and scaling arguments that the fields' PerformDraw methods take. The
 * collection accepts only non-null entries, so code reading it back need not check for null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Security;
using Microsoft.Win32;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Fields;
using ComponentPro.Pdf.Outline;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Collections;
using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Actions;
using ComponentPro.Pdf.Exceptions;
using ComponentPro.Pdf.Interactive;
using ComponentPro.Pdf.Layers;

namespace ComponentPro.Pdf
{
	// represent field's drawing information
	internal class AutomaticFieldInfo
	{
		#region member variables
		private PdfAutomaticField field = null;
		private PointF location = PointF.Empty;
		/// <summary>
		/// Scale factors default to 1.0, which draws the field at its natural size; in PerformDraw
		/// a template 100 wide with scalingX 0.5 is drawn 50 wide.
		/// </summary>
		private float scalingX = 1.0f;
		private float scalingY = 1.0f;
		#endregion

		#region ctors
		public AutomaticFieldInfo(PdfAutomaticField field, PointF location)
		{
			if(field == null)
			{
				throw new ArgumentNullException("field");
			}
			this.field = field;
			this.location = location;
		}

		public AutomaticFieldInfo(PdfAutomaticField field, PointF location, float scalingX, float scalingY)
		{
			if(field == null)
			{
				throw new ArgumentNullException("field");
			}
			this.field = field;
			this.location = location;
			this.scalingX = scalingX;
			this.scalingY = scalingY;
		}

		/// <summary>
		/// The field reference is shared, not cloned, so both infos point at the same field object.
		/// </summary>
		public AutomaticFieldInfo(AutomaticFieldInfo fieldInfo)
		{
			if(fieldInfo == null)
			{
				throw new ArgumentNullException("fieldInfo");
			}
			this.field = fieldInfo.Field;
			this.location = fieldInfo.Location;
			this.scalingX = fieldInfo.ScalingX;
			this.scalingY = fieldInfo.ScalingY;
		}
		#endregion

		#region properties

		public PointF Location
		{
			get
			{
				return this.location;
			}

			set
			{
				this.location = value;
			}
		}

		public PdfAutomaticField Field
		{
			get
			{
				return this.field;
			}

			// Keeps the non-null rule that every constructor enforces.
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("Field");
				}
				this.field = value;
			}
		}

		public float ScalingX
		{
			get
			{
				return this.scalingX;
			}

			set
			{
				this.scalingX = value;
			}
		}

		public float ScalingY
		{
			get
			{
				return this.scalingY;
			}

			set
			{
				this.scalingY = value;
			}
		}
		#endregion
	}

	internal class AutomaticFieldInfoCollection : PdfCollectionBase
	{
		public AutomaticFieldInfoCollection()
		{
		}

		/// <summary>
		/// Returns the index that List.Add reports for the new entry.
		/// </summary>
		public int Add(AutomaticFieldInfo fieldInfo)
		{
			if(fieldInfo == null)
			{
				throw new ArgumentNullException("fieldInfo");
			}
			return List.Add(fieldInfo);
		}
	}
}
