/*
 * Adds an output file format to the example base. The format starts as Excel 2007, and MainForm
 * sets it from its version combo box before each Execute. GetExtension turns a format into the
 * file extension that examples append to their output names.
 */
using ComponentPro.Excel;

namespace ComponentPro.Samples
{
    abstract class ExcelExampleBase : ExampleBase
    {
        private ExcelVersion m_saveAsFormat = ExcelVersion.Excel2007;

        protected ExcelExampleBase(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        protected ExcelExampleBase(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        public ExcelVersion SaveAsFormat
        {
            get
            {
                return m_saveAsFormat;
            }
            set
            {
                m_saveAsFormat = value;
            }
        }

        /// <summary>
        /// Only Excel97To2003 maps to ".xls". The default label falls through to the Excel2016
        /// case, so any value not listed also gets ".xlsx".
        /// </summary>
        public virtual string GetExtension(ExcelVersion format)
        {
            switch (format)
            {
                case ExcelVersion.Excel97To2003: return ".xls";
                case ExcelVersion.Excel2007: return ".xlsx";
                case ExcelVersion.Excel2010: return ".xlsx";
                case ExcelVersion.Excel2013: return ".xlsx";
                default:
                case ExcelVersion.Excel2016: return ".xlsx";
            }
        }
    }
}
