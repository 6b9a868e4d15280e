/*
 * Sets up a barcode type whose accepted-text pattern and character table are filled in by
 * Initialize. Both constructors run Initialize first, so the table exists before any text is
 * assigned. Each table entry pairs a character with the value 0 and a seven-element byte array.
 */
using System;

namespace ComponentPro.Pdf.Graphics.Barcode
{
    public class PdfCodabar : PdfSingleDimensionalBarcode
    {
        public PdfCodabar()
        {
            this.Initialize();
        }

        ///		<overload> 
        ///		 <para>
        ///    The constructor takes a String parameter which sets barcode
        ///    text.
        ///		</para>
        ///	 </overload>
        /// <summary>
        /// 		<para>
        ///    Initializes a new instance of the <see cref="ComponentPro.Pdf.Graphics.Barcode.PdfCodabar"/> class with a
        ///    specified text.
        ///		</para>
        /// 	</summary>
        /// <param name="text"> A <see cref="string"/> that represents the text of barcode. </param>
        public PdfCodabar(String text) : this()
        {
            // Runs after this(), so Initialize has already filled c_XKN and c_WKN when Text is
            // set.
            this.Text = text;
        }

        private void Initialize()
        {
            // Both characters assigned here also have entries at the end of the table below.
            this.c_UKN = 'A';
            this.c_VKN = 'B';
            // Matches one or more characters, each a decimal digit or one of - $ : / . +. The
            // letters A and B are not accepted by it, though they have table entries.
            this.c_WKN = "^[\\d\\-\\$\\:\\/\\.\\+]+$";
            // Entries are keyed by their own character, and the second argument is 0 for every
            // one. So, unlike a table with distinct values, no entry here can be found by value.
            this.c_XKN['0'] = new c_FKN('0', 0, new byte[]{1, 1, 1, 1, 1, 2, 2});
            this.c_XKN['1'] = new c_FKN('1', 0, new byte[]{1, 1, 1, 1, 2, 2, 1});
            this.c_XKN['2'] = new c_FKN('2', 0, new byte[]{1, 1, 1, 2, 1, 1, 2});
            this.c_XKN['3'] = new c_FKN('3', 0, new byte[]{2, 2, 1, 1, 1, 1, 1});
            this.c_XKN['4'] = new c_FKN('4', 0, new byte[]{1, 1, 2, 1, 1, 2, 1});
            this.c_XKN['5'] = new c_FKN('5', 0, new byte[]{2, 1, 1, 1, 1, 2, 1});
            this.c_XKN['6'] = new c_FKN('6', 0, new byte[]{1, 2, 1, 1, 1, 1, 2});
            this.c_XKN['7'] = new c_FKN('7', 0, new byte[]{1, 2, 1, 1, 2, 1, 1});
            this.c_XKN['8'] = new c_FKN('8', 0, new byte[]{1, 2, 2, 1, 1, 1, 1});
            this.c_XKN['9'] = new c_FKN('9', 0, new byte[]{2, 1, 1, 2, 1, 1, 1});
            this.c_XKN['-'] = new c_FKN('-', 0, new byte[]{1, 1, 1, 2, 2, 1, 1});
            this.c_XKN['$'] = new c_FKN('$', 0, new byte[]{1, 1, 2, 2, 1, 1, 1});
            this.c_XKN[':'] = new c_FKN(':', 0, new byte[]{2, 1, 1, 1, 2, 1, 2});
            this.c_XKN['/'] = new c_FKN('/', 0, new byte[]{2, 1, 2, 1, 1, 1, 2});
            this.c_XKN['.'] = new c_FKN('.', 0, new byte[]{2, 1, 2, 1, 2, 1, 1});
            this.c_XKN['+'] = new c_FKN('+', 0, new byte[]{1, 1, 2, 1, 2, 1, 2});
            this.c_XKN['A'] = new c_FKN('A', 0, new byte[]{1, 1, 2, 2, 1, 2, 1});
            this.c_XKN['B'] = new c_FKN('B', 0, new byte[]{1, 2, 1, 2, 1, 1, 2});
        }
    }
}
