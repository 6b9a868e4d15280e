/*
 * Carries the data for the provider's send and receive events: the SAML message object and a
 * parameter dictionary. Both are settable, and one instance goes to the before and after events of
 * a single operation, so a handler sees any values set by earlier handlers.
 */
using System;
using System.Collections.Generic;

namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Represents the event data provided for SAML provider events.
    /// </summary>
    public class SamlProviderEventArgs : EventArgs
    {
        /// <summary>
        /// The outgoing logout request or response when sending; null during receive events.
        /// </summary>
        private object m_object;

        /// <summary>
        /// On send it holds "relayState" and "url"; on receive it starts and stays empty.
        /// </summary>
        private IDictionary<string, object> m_parameters;

        /// <summary>
        /// Creates an instance of SamlProviderEventArgs.
        /// </summary>
        /// <param name="obj">An object containing event data.</param>
        /// <param name="parameters">A dictionary containing event parameters.</param>
        public SamlProviderEventArgs(object obj, IDictionary<string, object> parameters)
        {
            Object = obj;
            Parameters = parameters;
        }

        /// <summary>
        /// Gets or sets an object containing event data.
        /// </summary>
        /// <value>Represents an object containing event data.</value>
        public object Object
        {
            get { return m_object; }

            set { m_object = value; }
        }

        /// <summary>
        /// Gets or sets a dictionary containing event parameters.
        /// </summary>
        /// <value>Represents a dictionary containing event parameters.</value>
        public IDictionary<string, object> Parameters
        {
            get { return m_parameters; }

            set { m_parameters = value; }
        }
    }
}
