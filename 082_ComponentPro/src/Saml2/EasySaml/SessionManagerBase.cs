/*
 * Provides shared plumbing for session managers: abstract Load and Save, key building from an HTTP
 * session ID plus a type name, session ID lookup, and session extension methods that store JSON as
 * UTF-8 text. Static binary serialization helpers are offered as well.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ComponentPro.Saml;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml2.EasySaml
{
	/// <summary>
	/// An abstract base class of implementation of ISessionManager interface.
	/// </summary>
	public abstract class SessionManagerBase : ISessionManager
	{
		/// <summary>
		/// Loads an object from a specific session store. If the object cannot be found, a
		/// null object is returned.
		/// </summary>
		public abstract T Load<T>(HttpContext context);

		/// <summary>
		/// Saves the state object.
		/// </summary>
		public abstract void Save<T>(HttpContext context, T stateObject);

		/// <summary>
		/// Serializes an object to a byte array.
		/// </summary>
		public static byte[] Serialize(object ssoSession)
		{
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream();
			bf.Serialize(ms, ssoSession);
			ms.Seek(0, SeekOrigin.Begin);
			return ms.ToArray();
		}

		/// <summary>
		/// Deserializes an object from a byte array.
		/// </summary>
		public static object Deserialize(byte[] bytes)
		{
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream(bytes);
			return bf.Deserialize(ms);
		}

		/// <summary>
		/// Creates a customized SSO session ID based on the unique ID and the type of the state
		/// object.
		/// </summary>
		public virtual string CreateSessionId(string id, Type type)
		{
			// Example: the ID "abc" and the type IdentityProviderSessionState give the key
			// "abc:IdentityProviderSessionState". Only the short type name is used, and a null or
			// empty ID throws.
			if (string.IsNullOrEmpty(id))
			{
				throw new EasySamlException("The unique SSO session ID cannot be null or empty.");
			}

			return String.Format("{0}:{1}", id, type.Name);
		}

		/// <summary>
		/// Gets the current HTTP session ID.
		/// </summary>
		/// <param name="context">An HTTP context object.</param>
		public virtual string GetId(HttpContext context)
		{
			// Throws SamlException when the context has no session object, so every key built from
			// the ID has a session behind it.
			if (context.Session == null)
			{
				throw new SamlException("The HTTP Context does not set Session object.");
			}

			return context.Session.Id;
		}
	}

	/// <summary>
	/// Extension methods to access HttpSession.
	/// </summary>
	public static class SessionExtensions
	{
		/// <summary>
		/// Set an object in the session as JSON.
		/// </summary>
		public static void SetObjectAsJson<T>(this ISession session, string key, T value)
		{
			// Serialized through JsonUtil with the default options and stored as UTF-8 bytes,
			// which GetObjectFromJson decodes the same way.
			session.Set(key, System.Text.Encoding.UTF8.GetBytes(JsonUtil.Serialize(value, JsonSerializationOptions.Default)));
		}

		/// <summary>
		/// Get an object from the session parsed from JSON.
		/// </summary>
		public static T GetObjectFromJson<T>(this ISession session, string key)
		{
			// A missing key yields default(T), which is null for reference types, and a caller
			// such as LoadSessionState treats that as no stored state yet.
			var value = session.TryGetValue(key, out byte[] data) ? System.Text.Encoding.UTF8.GetString(data) : null;
			return value == null ? default(T) : JsonUtil.Deserialize<T>(value, JsonSerializationOptions.Default);
		}
	}
}
