namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Represents a row.
	/// </summary>
	public class PdfRow
	{
		/// <summary>
		/// Creates an instance of the <see cref="PdfRow">PdfRow</see> class.
		/// </summary>
		internal PdfRow()
		{
		}

		/// <summary>
		/// Creates an instance of the <see cref="PdfRow">PdfRow</see> class with the
		/// specified values.
		/// </summary>
		internal PdfRow(object[] values)
			: this()
		{
			// The array reference is stored as given, not copied, so later changes to the caller's
			// array show in this row.
			this.Values = values;
		}

		/// <summary>
		/// Stays null for rows made with the parameterless constructor until Values is set.
		/// </summary>
		private object[] Values_ = null;

		/// <summary>
		/// Gets or sets an array of <see cref="Object">Object</see> that specify
		/// values for a row.
		/// </summary>
		/// <value>An array of <see cref="Object">Object</see> that specifies values
		/// for a row.</value>
		public object[] Values
		{
			get { return Values_; }
			set { Values_ = value; }
		}
	}
}
