using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Represents an HTML form that contains input fields and is serialized into an HTTP.
    /// </summary>
    internal class HttpPostForm
    {
        #region Private members

        private string m_Action;
        private IDictionary<string, string> fields = new Dictionary<string, string>();

        private static string htmlDocFormat = "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body onload=\"document.forms.theform.submit()\"><noscript><p>Your browser does not support JavaScript. Please press the Continue button to proceed.</p></noscript><form id=\"theform\" action=\"{0}\" method=\"post\"><div>{1}</div><noscript><div><input type=\"submit\" value=\"Continue\"/></div></noscript></form></body></html>";
        private bool m_EncodeMessage;

        #endregion

        #region Implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="T:HttpPostForm"/> class.
        /// </summary>
        public HttpPostForm()
        {

        }

        /// <summary>
        /// Adds the form field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldValue">The field value.</param>
        public void AddField(string fieldName, string fieldValue)
        {
            fields.Add(fieldName, fieldValue);
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents this instance.</returns>
        public override string ToString()
        {
            StringBuilder sbFields = new StringBuilder();
            string fieldValue;
            foreach (string fieldName in fields.Keys)
            {
                fieldValue = fields[fieldName];
                sbFields.AppendFormat(
                "<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", fieldName, Util.HtmlEncode(fieldValue));
            }
            StringBuilder htmlDoc = new StringBuilder();
            htmlDoc.AppendFormat(htmlDocFormat, Util.HtmlEncode(m_Action), sbFields);

            return htmlDoc.ToString();
        }

        /// <summary>
        /// Posts the form to a stream.
        /// </summary>
        /// <param name="output">Output stream to post form to.</param>
        public void PostForm(Stream output)
        {
            string htmlDoc = ToString();
            if (Util.Debug) Util.Write("SAML form to POST: " + htmlDoc);
            StreamWriter sw = new StreamWriter(output);
            sw.Write(htmlDoc);
            sw.Flush();

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a string that contains the URL to send the form.
        /// </summary>
        public string Action
        {
            get { return m_Action; }
            set { m_Action = value; }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the message should be encoded.
        /// </summary>
        public bool EncodeMessage
        {
            get { return m_EncodeMessage; }
            set { m_EncodeMessage = value; }
        }

        /// <summary>
        /// Gets or sets a collection of form fields.
        /// </summary>
        public IDictionary<string, string> Fields
        {
            get { return fields; }
            set { fields = value; }
        }
        /// <summary>
        /// Gets or sets the document format.
        /// </summary>
        /// <value>The document format.</value>
        public static string DocumentFormat
        {
            get { return htmlDocFormat; }
            set { htmlDocFormat = value; }
        }
        #endregion
    }
}
