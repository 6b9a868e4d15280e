/*
 * Event data raised by the SAML providers: an arbitrary object plus a name-to-value parameter map.
 * Both are settable, so a handler can replace them.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Collections.Generic;

    public class SamlProviderEventArgs : EventArgs
    {
        private object obj;
        private IDictionary<string, object> parameters;

        public SamlProviderEventArgs(object obj, IDictionary<string, object> parameters)
        {
            // Neither argument is checked, so both may be null.
            this.Object = obj;
            this.Parameters = parameters;
        }

        public object Object
        {
            get { return obj; }
            set { obj = value; }
        }

        public IDictionary<string, object> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }
    }
}
