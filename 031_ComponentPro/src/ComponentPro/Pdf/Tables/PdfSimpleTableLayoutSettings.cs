using System;
using ComponentPro.Pdf.Graphics;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// This class specifies layout settings for tables.
	/// </summary>
	public class PdfSimpleTableLayoutSettings : PdfLayoutSettings
	{
		/// <summary>
		/// Gets or sets start column index that specifies ordinal index
		/// of the start column.
		/// </summary>
		/// <value>
		/// Default value is 0.
		/// </value>
		/// <remarks>
		/// <para>If negative value specified start column index is determined
		/// in the following way: StartColumnIndex = StartColumnIndex % Count.
		/// </para>
		/// <para>Using this property it is possible to skip columns during drawing.</para>
		/// <para>Parts of rows and columns may be drawn on different pages. </para>
		/// <para>This property is ignored during measuring.</para>
		/// </remarks>
		public int StartColumnIndex
		{
			get { return startColumnIndex; }
			// No check is made here, so negative values are stored as given.
			set { startColumnIndex = value; }
		}
		private int startColumnIndex = 0;

		/// <summary>
		/// Gets or sets end column index that specifies ordinal index
		/// of the last column to layout on a page.
		/// </summary>
		/// <value>
		/// Default value is 0.
		/// </value>
		/// <remarks>
		/// <para>If <see cref="EndColumnIndex"/> is negative an <see cref="ArgumentOutOfRangeException"/> is thrown.</para>
		/// <para>If <see cref="EndColumnIndex"/> is greater than Count - 1 parameter is normalized to
		/// Count - 1.</para>
		/// <para>Using this property it is possible to skip columns during drawing.</para>
		/// <para>Parts of rows and columns may be drawn on different pages. </para>
		/// <para>This property is ignored during measuring.</para>
		/// <para>If <see cref="StartColumnIndex"/> is greter than <see cref="EndColumnIndex"/> and no columns to layout is
		/// determined an <see cref="ArgumentOutOfRangeException"/> is thrown.</para>
		/// </remarks>
		public int EndColumnIndex
		{
			get { return endColumnIndex; }
			set
			{
				// Only negative values are rejected here; an index past the last column is stored
				// unchanged.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("EndColumnIndex");
				}
				endColumnIndex = value;
			}
		}
		
		/// <summary>
		/// With no initializer this starts at 0, so by default start and end both point at the
		/// first column.
		/// </summary>
		private int endColumnIndex;

		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		public PdfSimpleTableLayoutSettings()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance from the specified layout settings.
		/// </summary>
		/// <param name="baseFormat">The layout settings to copy.</param>
		public PdfSimpleTableLayoutSettings(PdfLayoutSettings baseFormat)
			: base(baseFormat)
		{
		}
	}
}
