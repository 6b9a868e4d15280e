// Stand-in for the EnsureThat package (argument guards), which the registry here does not serve: only the
// members the Email pack (126) calls.
using System;

namespace EnsureThat
{
    public struct Param<T>
    {
        public readonly string Name;
        public readonly T Value;

        public Param(string name, T value) { Name = name; Value = value; }
    }

    public struct StringParam
    {
        public readonly string Name;
        public readonly string Value;

        public StringParam(string name, string value) { Name = name; Value = value; }
    }

    public static class Ensure
    {
        public static Param<T> That<T>(T value, string paramName = null) => new Param<T>(paramName, value);

        public static StringParam That(string value, string paramName = null) => new StringParam(paramName, value);
    }

    public static class EnsureThatAnyExtensions
    {
        public static Param<T> IsNotNull<T>(this Param<T> param)
        {
            if (param.Value == null)
                throw new ArgumentNullException(param.Name, "Value can not be null.");
            return param;
        }

        public static void IsNotNull<T>(ref Param<T> param) => param.IsNotNull();
    }

    public static class EnsureThatStringExtensions
    {
        public static void IsNotNullOrEmpty(ref StringParam param)
        {
            if (param.Value == null)
                throw new ArgumentNullException(param.Name, "Value can not be null.");
            if (param.Value.Length == 0)
                throw new ArgumentException("Empty string is not allowed.", param.Name);
        }
    }
}
