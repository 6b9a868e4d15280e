/*
 * Holds a file name for a PDF file specification, in either absolute or relative form, and writes
 * it out under the "UF" key when saved. The path type chosen in the constructor decides how the
 * FileName setter stores the name and how Save formats it.
 */
using System;
using ComponentPro.Pdf.Specification.Exceptions;
using ComponentPro.Pdf.Collections;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Actions;

namespace ComponentPro.Pdf.Annotations
{
    internal class PdfPathFileSpecification : PdfFileSpecificationBase
    {
        public PdfPathFileSpecification(string fileName, PdfFilePathType pathType) : base(fileName)
        {
            // _pathType must be set before FileName, because the setter reads it to choose between
            // resolving and keeping the name.
            _pathType = pathType;
            FileName = fileName;
        }

        public override string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FileName");
                }

                if (value.Length == 0)
                {
                    throw new ArgumentException("FileName can't be empty");
                }

                if (_pathType == PdfFilePathType.Absolute)
                {
                    // GetFullPath resolves a relative name against the process's current directory
                    // and throws on a malformed path, so the stored name is always rooted.
                    _fileName = System.IO.Path.GetFullPath(value);
                }
                else if (_pathType == PdfFilePathType.Relative)
                {
                    _fileName = value;
                }
            }
        }

        protected override void Save()
        {
            // The same path type decides whether FormatFileName treats the stored name as
            // relative.
            bool isRelative = _pathType == PdfFilePathType.Relative ? true : false;
            string formattedName = FormatFileName(FileName, isRelative);
            c_C6L.c_W5L("UF", new c_T6L(formattedName));
        }

        #region Fields

        PdfFilePathType _pathType;
        string _fileName = string.Empty;
        #endregion
    }
}
