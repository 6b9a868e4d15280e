/*
 * Maps a type keyword to a c_C7J value when the expression node is built, and passes kind
 * c_BFK.c_XHK to the base. The comparison ignores case under the current culture, so "Int" and
 * "INT" match just as "int" does. Thirteen keywords are recognized. A name that matches none
 * leaves valueType at default(c_C7J), the enum's zero value, and raises no error.
 */
using ComponentPro.TemplateEngine;
using System;

namespace ComponentPro.TemplateEngine
{
    internal sealed class TypeNameExpression : c_W5J {
        readonly c_C7J valueType;
        public TypeNameExpression(int position, int line, int column, string typeName)
            : base(position, line, column, c_BFK.c_XHK) {
                if(String.Compare(typeName, "float", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_D7J;
                else if(String.Compare(typeName, "string", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_QOF;
                else if(String.Compare(typeName, "double", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_E7J;
                else if(String.Compare(typeName, "int", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_F7J;
                else if(String.Compare(typeName, "byte", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_G7J;
                else if(String.Compare(typeName, "sbyte", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_H7J;
                else if(String.Compare(typeName, "char", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_J7J;
                else if(String.Compare(typeName, "bool", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_K7J;
                else if(String.Compare(typeName, "long", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_M7J;
                else if(String.Compare(typeName, "short", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_L7J;
                else if(String.Compare(typeName, "uint", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_N7J;
                else if(String.Compare(typeName, "ulong", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_O7J;
                else if(String.Compare(typeName, "ushort", StringComparison.CurrentCultureIgnoreCase) == 0)
                    valueType = c_C7J.c_P7J;
        }
        /// <summary>
        /// default(c_C7J) when the constructor did not recognize the name.
        /// </summary>
        public c_C7J ValueType {
            get {
                return valueType;
            }
        }
    }
}
