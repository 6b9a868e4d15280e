using ComponentPro.Saml2.EasySaml.Configuration;
using HttpContext = System.Web.HttpContextBase;
using System;


namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// Session manager interface.
    /// </summary>
    public interface ISessionManager
    {
        /// <summary>
        /// Load from session.
        /// </summary>
        /// <typeparam name="T">Type.</typeparam>
        /// <param name="context">HttpContext.</param>
        T Load<T>(HttpContext context);

        /// <summary>
        /// Save into session.
        /// </summary>
        /// <typeparam name="T">Type.</typeparam>
        /// <param name="context">HttpContext.</param>
        /// <param name="stateObject">State object.</param>
        void Save<T>(HttpContext context, T stateObject);

        /// <summary>
        /// Get session ID.
        /// </summary>
        /// <param name="context">HttpContext.</param>
        string GetId(HttpContext context);
    }
}
