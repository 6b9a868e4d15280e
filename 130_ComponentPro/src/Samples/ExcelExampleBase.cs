/*
 * Adds an output format to the sample base, defaulting to Excel2007, which examples read when
 * naming their saved file.
 */
using ComponentPro.Excel;

namespace ComponentPro.Samples
{
	internal abstract class ExcelExampleBase : ExampleBase
	{
		private ExcelVersion _saveAsFormat = ExcelVersion.Excel2007;

		#region Construct
		protected ExcelExampleBase(string commonDataPath, string outputDir, string xmlFile) : base(commonDataPath, outputDir, xmlFile) { }
		protected ExcelExampleBase(string commonDataPath, string outputDir) : base(commonDataPath, outputDir) { }
		#endregion

		#region Properties
		public ExcelVersion SaveAsFormat
		{
			get { return _saveAsFormat; }
			set { _saveAsFormat = value; }
		}
		#endregion

		/// <summary>
		/// Only Excel97To2003 maps to ".xls"; every other version, such as Excel2013, falls to the
		/// default and gets ".xlsx".
		/// </summary>
		public virtual string GetExtension(ComponentPro.Excel.ExcelVersion format)
		{
		  switch (format)
		  {
		    case ComponentPro.Excel.ExcelVersion.Excel97To2003: return ".xls";
		    default: return ".xlsx";
		  }
		}
	}
}
