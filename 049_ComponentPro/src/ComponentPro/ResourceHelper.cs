/*
 * Looks up strings and typed values in the resource set named after this class, through one lazily
 * created ResourceManager shared by every call. Each static getter fetches that single instance,
 * then asks it for the named entry in the given culture. Overloads without a culture pass null,
 * which ResourceManager treats as the current UI culture. Typed getters return the type's default
 * when the entry is missing or holds another type.
 */
using System;
using System.Globalization;
using System.Resources;

namespace ComponentPro
{
    internal sealed class ResourceHelper
    {
        internal const String TestingSection = "Testing";

        private ResourceManager resources = null;

        private ResourceHelper()
        {
            // ResourceManager(Type) takes the base name from the type's full name and searches
            // that type's assembly, so the resources are looked up under
            // ComponentPro.ResourceHelper.
            resources = new ResourceManager(GetType());
        }

        private static ResourceHelper instance = null;

        private static ResourceHelper GetInstance()
        {
            // The lock on the class's Type object makes concurrent first calls create only one
            // instance; every later call still takes the lock.
            lock (typeof(ResourceHelper))
            {
                if (instance == null) instance = new ResourceHelper();
                return instance;
            }
        }

        /// <summary>
        /// Unlike the two-argument overload, this one catches failures from the lookup or from
        /// String.Format and returns the key itself.
        /// </summary>
        public static String GetString(CultureInfo culture, String name, params object[] args)
        {
            ResourceHelper resourceManager = GetInstance();
            if(resourceManager == null)
                return null;

            try
            {
                String cString = resourceManager.resources.GetString(name, culture);
                // Text "{0} bytes" with args {5} yields "5 bytes"; with no args the text comes
                // back unformatted, so literal braces survive.
                if (cString != null && args != null && args.Length > 0)
                    return String.Format(cString, args);
                else
                    return cString;
            }
            catch (Exception)
            {
                // For example, text containing {1} with a single argument makes String.Format
                // throw, and the caller gets the resource name instead.
                return name;
            }
        }

        public static String GetString(String name)
        {
            // Resolves to the culture overload below rather than the formatting one, so exceptions
            // from ResourceManager reach the caller.
            return GetString(null, name);
        }

        public static String GetString(String name, params object[] args)
        {
            return GetString(null, name, args);
        }

        public static String GetString(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if(resourceManager == null)
                return null;
            else
                return resourceManager.resources.GetString(name, culture);
        }

        /// <summary>
        /// Returns the stored object as is, or null when the name is not in the resources.
        /// </summary>
        public static object GetObject(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if(resourceManager == null)
                return null;
            else
                return resourceManager.resources.GetObject(name, culture);
        }

        public static object GetObject(String name)
        {
            return GetObject(null, name);
        }

        /// <summary>
        /// Returns the boxed value only when it is exactly a Boolean; a missing entry or a value of
        /// another type gives false.
        /// </summary>
        public static bool GetBoolean(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                object c = resourceManager.resources.GetObject(name, culture);
                if (c is Boolean)
                    return (Boolean)c;
                else
                    return false;
            }
            return false;
        }

        public static bool GetBoolean(String name)
        {
            return GetBoolean(null, name);
        }

        /// <summary>
        /// Same pattern as GetBoolean: the object must be a boxed Byte, so an Int32 resource
        /// holding 7 still yields 0.
        /// </summary>
        public static byte GetByte(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                object c = resourceManager.resources.GetObject(name, culture);
                if (c is Byte)
                    return (Byte)c;
                else
                    return 0;
            }
            return 0;
        }

        public static byte GetByte(String name)
        {
            return GetByte(null, name);
        }

        public static Char GetChar(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                object c = resourceManager.resources.GetObject(name, culture);
                if (c is Char)
                    return (Char)c;
                else
                    return '\x0000';
            }
            return '\x0000';
        }

        public static Char GetChar(String name)
        {
            return GetChar(null, name);
        }

        /// <summary>
        /// No numeric conversion is done: a Single resource of 1.5 read here is not a Double, so
        /// the result is 0d.
        /// </summary>
        public static Double GetDouble(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                object c = resourceManager.resources.GetObject(name, culture);
                if (c is Double)
                    return (Double)c;
                else
                    return 0d;
            }
            return 0d;
        }

        public static Double GetDouble(String name)
        {
            return GetDouble(null, name);
        }

        public static Single GetSingle(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                Object c = resourceManager.resources.GetObject(name, culture);
                if (c is Single)
                    return (Single)c;
                else
                    return 0f;
            }
            return 0f;
        }

        public static Single GetSingle(String name)
        {
            return GetSingle(null, name);
        }

        public static Int32 GetInt32(String name)
        {
            return GetInt32(null, name);
        }

        public static Int32 GetInt32(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                object c = resourceManager.resources.GetObject(name, culture);
                if (c is Int32)
                    return (Int32)c;
                else
                    return 0;
            }
            return 0;
        }

        public static Int64 GetInt64(String name)
        {
            return GetInt64(null, name);
        }

        /// <summary>
        /// An Int32 value of 5 stored under the name returns 0L here, because the is Int64 check
        /// fails for a boxed Int32.
        /// </summary>
        public static Int64 GetInt64(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                object c = resourceManager.resources.GetObject(name, culture);
                if (c is Int64)
                    return (Int64)c;
                else
                    return 0L;
            }
            return 0L;
        }

        /// <summary>
        /// Same exact-type check; a Byte or Int32 resource gives 0 rather than a converted value.
        /// </summary>
        public static Int16 GetInt16(CultureInfo culture, String name)
        {
            ResourceHelper resourceManager = GetInstance();
            if (resourceManager != null)
            {
                object c = resourceManager.resources.GetObject(name, culture);
                if (c is Int16)
                    return (Int16)c;
                else
                    return 0;
            }
            return 0;
        }

        public static Int16 GetInt16(String name)
        {
            return GetInt16(null, name);
        }
    }
}
