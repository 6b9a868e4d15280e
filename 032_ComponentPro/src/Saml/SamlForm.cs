/*
 * Builds an HTML page that submits itself on load, posting named hidden fields to ActionUrl, and
 * writes it to a stream. Callers set ActionUrl and add fields, then call Send or ToString.
 * ToString encodes each value and the action URL with SamlUtil.EncodeHtmlAttribute and fills the
 * shared static template. Field names are inserted as given, without encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Represents a HTML form with hidden elements to send SAML messages via HTTP POST binding.
    /// </summary>
    internal class SamlForm
    {
        /// <summary>
        /// {0} receives the action URL and {1} the hidden inputs. The template is static, so
        /// replacing it changes every form. Because AppendFormat fills it, any other braces must be
        /// doubled or formatting throws.
        /// </summary>
        private static string _postBindingHtmlFormTemplate = "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body onload=\"document.forms.theform.submit()\"><noscript><p>Your browser does not support JavaScript. Please press the Continue button to proceed.</p></noscript><form id=\"theform\" action=\"{0}\" method=\"post\"><div>{1}</div><noscript><div><input type=\"submit\" value=\"Continue\"/></div></noscript></form></body></html>";

        private IDictionary<string, string> _hiddenControls = new Dictionary<string, string>();

        public void Add(string name, string value)
        {
            // Dictionary.Add throws ArgumentException if the same name is added twice.
            _hiddenControls.Add(name, value);
        }

        public override string ToString()
        {
            StringBuilder inputElements = new StringBuilder();

            // Inputs appear in the dictionary's enumeration order.
            foreach (string name in _hiddenControls.Keys)
            {
                string value = _hiddenControls[name];
                inputElements.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>",
                    name, SamlUtil.EncodeHtmlAttribute(value));
            }

            StringBuilder form = new StringBuilder();
            form.AppendFormat(_postBindingHtmlFormTemplate,
                SamlUtil.EncodeHtmlAttribute(ActionUrl), inputElements.ToString());

            return form.ToString();
        }

        public void Send(Stream stream)
        {
            try
            {
                string sendForm = this.ToString();
                Diagnostics.SamlTrace.Log(Diagnostics.LogLevel.Verbose,
                    "SAML form to POST: {0}", sendForm);

                // The writer is flushed but not disposed, so the caller's stream stays open after
                // the write.
                StreamWriter writer = new StreamWriter(stream);
                writer.Write(sendForm);
                writer.Flush();
            }
            catch (Exception ex)
            {
                // Any failure, including a FormatException from a replaced template, reaches the
                // caller as a SamlException.
                throw new SamlException(ex, SamlExceptionStatus.UnableToWriteSendPostForm);
            }
        }

        public string ActionUrl { get; set; }
        public bool OpenNewWindow { get; set; }

        public IDictionary<string, string> HiddenControls
        {
            get { return _hiddenControls; }
            // Assigning null makes later Add and ToString calls throw.
            set { _hiddenControls = value; }
        }

        public static string PostBindingHtmlFormTemplate
        {
            get { return _postBindingHtmlFormTemplate; }
            set { _postBindingHtmlFormTemplate = value; }
        }
    }
}
