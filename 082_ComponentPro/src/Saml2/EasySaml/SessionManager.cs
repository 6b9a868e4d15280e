/*
 * Stores provider state in the ASP.NET Core session as JSON, under a key made from the session ID
 * and a type name; a missing entry loads as default.
 */
using ComponentPro.Saml;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml2.EasySaml
{
	/// <summary>
	/// A default implementation of the SAML session manager, which manages a SAML session
	/// in an HTTP session.
	/// </summary>
	class SessionManager : SessionManagerBase
	{
		/// <summary>
		/// Loads an object from a specific HTTP session. If the object cannot be found, a
		/// null object is returned.
		/// </summary>
		public override T Load<T>(HttpContext context)
		{
			string sessId = CreateSessionId(GetId(context), typeof(T));
			return context.Session.GetObjectFromJson<T>(sessId);
		}

		/// <summary>
		/// Saves the state object into a specific HTTP session.
		/// </summary>
		public override void Save<T>(HttpContext context, T stateObject)
		{
			// Keyed by the runtime type, while Load uses the type argument, so a value is found
			// again only by loading that exact type.
			string sessId =
				CreateSessionId(GetId(context), stateObject.GetType());
			context.Session.SetObjectAsJson(sessId, stateObject);
		}
	}
}
