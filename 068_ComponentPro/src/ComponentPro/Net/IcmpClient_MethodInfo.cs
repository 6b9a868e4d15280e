/*
 * Caches reflection handles to IcmpClient's public methods, each chosen by exact parameter types
 * so the two Echo overloads get separate fields; a signature that matches nothing leaves its field
 * null.
 */
using System.Reflection;

using ComponentPro.Net;

namespace ComponentPro.Net {
    internal static class IcmpClient_MethodInfo {
        public static readonly MethodInfo Send = typeof(IcmpClient).GetMethod("Send", new System.Type[] {typeof(IcmpMessage)});
        /// <summary>
        /// An empty type array selects the parameterless Receive overload only.
        /// </summary>
        public static readonly MethodInfo Receive = typeof(IcmpClient).GetMethod("Receive",new System.Type[] {});
        public static readonly MethodInfo Echo1 = typeof(IcmpClient).GetMethod("Echo", new System.Type[] { typeof(int),typeof(EchoMessage) });
        public static readonly MethodInfo Echo2 = typeof(IcmpClient).GetMethod("Echo", new System.Type[] { typeof(int) });
    }
}
