/*
 * Base for session managers. It supplies the session key scheme, HttpContext adapters and
 * BinaryFormatter helpers that turn a state object into bytes and back. Deserialize installs
 * SessionStateBinder, which lets through only types from this assembly, primitives, enums, string,
 * DateTime, Guid, arrays of these, and four generic collections built from them.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Web;

    public abstract class SessionManagerBase : ISessionManager
    {
        public abstract T Load<T>(HttpContextBase context);

        public abstract void Save<T>(HttpContextBase context, T stateObject);

        public static byte[] Serialize(object ssoSession)
        {
            IFormatter serializer = new BinaryFormatter();
            var stream = new MemoryStream();
            // The whole object graph is written, so every reachable type must be serializable.
            serializer.Serialize(stream, ssoSession);
            stream.Seek(0, SeekOrigin.Begin);
            return stream.ToArray();
        }

        public static object Deserialize(byte[] bytes)
        {
            IFormatter serializer = new BinaryFormatter();
            // The binder runs for each type named in the stream, so a disallowed type fails
            // deserialization before any instance of it is created.
            serializer.Binder = new SessionStateBinder();
            var stream = new MemoryStream(bytes);
            return serializer.Deserialize(stream);
        }

        public virtual string CreateSessionId(string id, Type type)
        {
            // Throws when the ID is null or empty.
            if (string.IsNullOrEmpty(id))
            {
                throw new EasySamlException("The unique SSO session ID cannot be null or empty.");
            }

            // Keys look like "{id}:{type name}". For example, session ID abc and
            // IdentityProviderSessionState give "abc:IdentityProviderSessionState". Only the
            // simple type name is used, not its namespace.
            return string.Format("{0}:{1}", id, type.Name);
        }

        public virtual string GetId(HttpContextBase context)
        {
            // Uses the ASP.NET session ID, so session state must be enabled for the request.
            return context.Session.SessionID;
        }

        public virtual string GetId(HttpContext context)
        {
            return GetId(new HttpContextWrapper(context));
        }

        /// <summary>
        /// The HttpContext overloads wrap the context and forward to the HttpContextBase versions,
        /// so overriding those covers both.
        /// </summary>
        public virtual T Load<T>(HttpContext context)
        {
            return this.Load<T>(new HttpContextWrapper(context));
        }

        public virtual void Save<T>(HttpContext context, T stateObject)
        {
            this.Save(new HttpContextWrapper(context), stateObject);
        }

        private sealed class SessionStateBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is false, so an unresolvable name yields null and is rejected by
                // the same check as a disallowed type.
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException(string.Format("The type {0} is not allowed in a session state.", typeName));
                }

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type; for example, string[] is allowed and
                // object[] is not.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.Assembly == typeof(SessionManagerBase).Assembly || type.IsPrimitive || type.IsEnum
                    || type == typeof(string) || type == typeof(DateTime) || type == typeof(Guid))
                {
                    return true;
                }

                // Beyond the simple cases, a type passes only if it is a generic type from
                // System.Collections.Generic in the core library, and only for the four
                // definitions below.
                if (!type.IsGenericType || type.Assembly != typeof(object).Assembly || type.Namespace != "System.Collections.Generic")
                {
                    return false;
                }

                string name = type.GetGenericTypeDefinition().Name;
                // GenericEqualityComparer`1 is listed because a serialized Dictionary carries its
                // key comparer.
                if (name != "Dictionary`2" && name != "KeyValuePair`2" && name != "List`1" && name != "GenericEqualityComparer`1")
                {
                    return false;
                }

                // Every type argument must pass too. For example, Dictionary<string,
                // SSOSessionState> is allowed while Dictionary<string, object> is not.
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
