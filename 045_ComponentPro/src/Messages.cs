/*
 * Holds format strings for exception messages; {0} receives the parameter name.
 */
using System.Security.Permissions;

namespace ComponentPro
{
    internal static class Messages
    {
        public const string ParameterCannotBeEmpty = "Parameter '{0}' cannot be empty.";
    }
}
