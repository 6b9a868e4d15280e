/*
 * Sets up a barcode whose character table gives each digit its own value and '-' the value 10,
 * with '*' stored at value 0. CalculateCheckDigit weights Text from the right, reduces the sum
 * modulo 11, and maps the result back to a character through GetCharByCheckValue, which searches
 * that same table. A second check character is added when the text is long enough.
 */
using System;
using System.Collections;

namespace ComponentPro.Pdf.Graphics.Barcode
{
    public class PdfCode11 : PdfSingleDimensionalBarcode
    {
        public PdfCode11()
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
        ///    Initializes a new instance of the <see cref="ComponentPro.Pdf.Graphics.Barcode.PdfCode11"/> class with a
        ///    specified text.
        ///		</para>
        /// 	</summary>
        /// <param name="text"> A <see cref="string"/> that represents the text of barcode. </param>
        public PdfCode11(String text)
            : this()
        {
            this.Text = text;
        }

        /// <summary>
        /// Returns only the appended check characters, one or two of them, never Text itself. A
        /// null Text throws at value.Length. An empty Text gives a sum of 0.
        /// </summary>
        protected internal override char[] CalculateCheckDigit()
        {
            String value = this.Text;
            
            // flag is 0 on the first pass and 1 on the second pass; -1 ends the loop.
            int flag = 0;
            while (flag != -1)
            {
                int factor = 1;
                int[] weight = new int[value.Length];
                int length = value.Length;
                // Weights count up from 1 at the rightmost character and wrap back to 1 after 10
                // on the first pass, or after 9 on the second pass. That second pass also weights
                // the check character just appended.
                for (int i = length - 1; i >= 0; --i)
                {
                    weight[i] = factor;
                    ++factor;
                    if(factor == 11 && flag == 0)
                    {
                        factor = 1;
                    }
                    if (factor == 10 && flag == 1)
                    {
                        factor = 1;
                    }
                }
                int sum = 0;
                for (int i = value.Length - 1; i >= 0; --i)
                {
                    // A hyphen counts as 10, matching its table value.
                    if (value[i] == '-')
                    {
                        sum += 10 * weight[i];
                        continue;
                    }
                    // Any other non-digit character makes Int32.Parse throw a FormatException.
                    int digit = Int32.Parse(value[i].ToString());
                    sum += digit * weight[i];
                }
                // For example, "123-45" gives 5·1+4·2+10·3+3·4+2·5+1·6 = 71, and 71 mod 11 = 5, so
                // '5' is appended. That value has length 7, which is under 10, so the loop stops.
                sum %= 11;
                char checkChar = this.GetCharByCheckValue(sum);
                value += checkChar.ToString();
                // A second pass happens only once: after the first pass, if Text has at least 9
                // characters.
                if (value.Length >= 10 && value.Length - this.Text.Length <= 2 && flag != 1)
                {
                    flag++;
                }
                else
                {
                    flag = -1;
                }
            }
            // Cuts off the original Text, leaving just the characters this method appended.
            char[] checkDigits = value.ToCharArray(this.Text.Length, value.Length - this.Text.Length);
			return checkDigits;
        }

        private void Initialize()
        {
            this.c_UKN = '*';
            this.c_VKN = '*';
            // Accepts one or more ASCII digits or hyphens; '*' is not accepted.
            this.c_WKN = "^[\\x30-\\x39\\-]+$";
            this.c_XKN['0'] = new c_FKN('0', 0, new byte[]{1, 1, 1, 1, 2});
            this.c_XKN['1'] = new c_FKN('1', 1, new byte[]{2, 1, 1, 1, 2});
            this.c_XKN['2'] = new c_FKN('2', 2, new byte[]{1, 2, 1, 1, 2});
            this.c_XKN['3'] = new c_FKN('3', 3, new byte[]{2, 2, 1, 1, 1});
            this.c_XKN['4'] = new c_FKN('4', 4, new byte[]{1, 1, 2, 1, 2});
            this.c_XKN['5'] = new c_FKN('5', 5, new byte[]{2, 1, 2, 1, 1});
            this.c_XKN['6'] = new c_FKN('6', 6, new byte[]{1, 2, 2, 1, 1});
            this.c_XKN['7'] = new c_FKN('7', 7, new byte[]{1, 1, 1, 2, 2});
            this.c_XKN['8'] = new c_FKN('8', 8, new byte[]{2, 1, 1, 2, 1});
            this.c_XKN['9'] = new c_FKN('9', 9, new byte[]{2, 1, 1, 1, 1});
            this.c_XKN['-'] = new c_FKN('-', 10, new byte[]{1, 1, 2, 1, 1});
            this.c_XKN['*'] = new c_FKN('*', 0, new byte[]{1, 1, 2, 2, 1});
        }

        /// <summary>
        /// Returns the character of the first table entry whose c_NKN equals checkValue. Sums
        /// modulo 11 fall in 0–10, and each of those values has an entry.
        /// </summary>
        private char GetCharByCheckValue(int checkValue)
        {
            foreach (DictionaryEntry entry in this.c_XKN)
            {
                c_FKN symbol = (c_FKN)entry.Value;
                if (symbol.c_NKN == checkValue)
                {
                    return symbol.c_LKN;
        		}
            }
            // Reached only if no entry carries checkValue.
            return '\0';
        }
    }
}
