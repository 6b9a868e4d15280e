/*
 * Default session manager that keeps state objects in the ASP.NET session under a key built from
 * the session ID and a type name.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System.Web;

    class SessionManager : SessionManagerBase
    {
        public override T Load<T>(HttpContextBase context)
        {
            // When nothing is stored under the key, the session returns null, which the cast
            // passes through for reference types.
            string sessionId = CreateSessionId(GetId(context), typeof(T));
            return (T)context.Session[sessionId];
        }

        public override void Save<T>(HttpContextBase context, T stateObject)
        {
            // Keyed by the runtime type while Load keys by T, so a load must ask for the saved
            // object's concrete type.
            string sessionId = CreateSessionId(GetId(context), stateObject.GetType());
            context.Session[sessionId] = stateObject;
        }
    }
}
