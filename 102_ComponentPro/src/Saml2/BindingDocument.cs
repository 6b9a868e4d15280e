/*
 * Renders an HTML page whose form posts name/value pairs as hidden inputs to an action URL and
 * submits itself on load, then writes that page to a stream. Callers fill the hidden controls and
 * set ActionUrl. ToString escapes each name, value and the URL with SamlUtil.EscapeXmlText and
 * fills them into the static template. Write calls ToString, logs the page and sends it out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ComponentPro.Saml.Diagnostics;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
    /// <summary>
    /// Class<c>BindingDocument</c> is created to abstract the development on bindings. It's
    /// mainly for POST/POST-SimpleSign/Redirect bindings
    /// The output of this class is an HTML form, which can used to generate SAMLRequest or
    /// SAMLResponse in a web browser over the selected SSO profile. 
    /// </summary>
    internal class BindingDocument
    {
        /// <summary>
        /// The template is static and settable, so replacing it changes the output of every
        /// instance. {0} receives the action URL and {1} the hidden inputs; any other brace in a
        /// replacement must be doubled, or string formatting throws.
        /// </summary>
        private static string _postBindingHtmlFormTemplate = "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body onload=\"document.forms.theform.submit()\"><noscript><p>" +
            "Your browser does not support JavaScript. Please press the Continue button to proceed.</p></noscript><form id=\"theform\" " +
            "action=\"{0}\" method=\"post\"><div>{1}</div><noscript><div><input type=\"submit\" value=\"Continue\"/></div></noscript></form></body></html>";

        private string _actionUrl;
        private bool _openNewWindow;
        private IDictionary<string, string> _hiddenControls = new Dictionary<string, string>();

        /// <summary>
        /// With the default Dictionary, adding a name that is already present throws, so each
        /// control name can be added only once.
        /// </summary>
        public void AddHiddenControl( string name, string value )
        {
            _hiddenControls.Add( name, value );
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach ( string key in _hiddenControls.Keys )
            {
                String value = _hiddenControls[key];
                stringBuilder.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", SamlUtil.EscapeXmlText( key ), SamlUtil.EscapeXmlText( value ) );
            }

            StringBuilder htmlForm = new StringBuilder();
            // A null ActionUrl stays null instead of being escaped, and string formatting then
            // renders an empty action attribute.
            String actionUrl = _actionUrl == null ? null : SamlUtil.EscapeXmlText( _actionUrl );
            htmlForm.AppendFormat(_postBindingHtmlFormTemplate, actionUrl, stringBuilder.ToString());

            return htmlForm.ToString();
        }

        public void Write( Stream stream )
        {
            try
            {
                String postForm = ToString();

                SamlTrace.Log( LogLevel.Info, "SAML form to POST: {0}", postForm);
                
                // The writer is flushed but not disposed, so the caller's stream stays open and
                // remains the caller's to close.
                StreamWriter writer = new StreamWriter( stream );
                writer.Write( postForm );
                writer.Flush();
            }
            catch ( Exception ex )
            {
                // Any failure surfaces as a SamlException with this status that wraps the original
                // exception. This includes a format error from a replaced template.
                throw new SamlException( ex, SamlExceptionStatus.UnableToWriteSendPostForm );
            }
        }

        public string ActionUrl
        {
            get { return _actionUrl; }
            set { _actionUrl = value; }
        }

        public bool OpenNewWindow
        {
            get { return _openNewWindow; }
            set { _openNewWindow = value; }
        }

        public IDictionary<string, string> HiddenControls
        {
            get { return _hiddenControls; }
            set { _hiddenControls = value; }
        }

        public static string PostBindingHtmlFormTemplate
        {
            get { return _postBindingHtmlFormTemplate; }
            set { _postBindingHtmlFormTemplate = value; }
        }
    }
}
