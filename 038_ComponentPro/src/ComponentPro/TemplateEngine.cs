/*
 * Interprets parsed templates. A Run overload points outputWriter at a writer, walks the current
 * template's elements and dispatches each one through the elementProcessors table by its type
 * number; expressions go through Evaluate, which records currentExpression and dispatches through
 * the expressionEvaluators table. Template variables live in the values dictionary, with their
 * runtime types in valueTypes, and assignments, increments and loops read and write them through
 * GetValue and SetValue. Member access and method calls on .NET objects and types use reflection,
 * with static caches of types, fields, properties and methods that all engine instances share and
 * that are used under locks, after optional restricted and allowed lists are checked. Errors are
 * written into the output while a writer is active and are thrown as TemplateEngineException
 * otherwise.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

using ComponentPro;
using ComponentPro.Collections.TemplateEngine;
using ComponentPro.Licensing.TemplateEngine;

namespace ComponentPro {

	/// <summary>
	/// Provides capabilities for creating dynamic text contents, such as automatic script code or proprietary code.
	/// It supports almost all languages such as C++, C#, VB.NET, Java or any other RAD and script languages like AngelScript, PHP etc.
	/// Also this class provides absolute control over the template language.
	/// </summary>
	public class TemplateEngine {
		/// <summary>
		/// Evaluate indexes this table by the integer value of an expression's type, so the order
		/// of entries must match that numbering. The final slot is null, so there is no evaluator
		/// for that last number.
		/// </summary>
		private static readonly ExpressionEvaluator[] expressionEvaluators = new ExpressionEvaluator[] {
				new ExpressionEvaluator(TemplateEngine.EvaluateMemberAccess),
				new ExpressionEvaluator(TemplateEngine.EvaluateIndexer),
				new ExpressionEvaluator(TemplateEngine.EvaluateFunctionCall),
				new ExpressionEvaluator(TemplateEngine.EvaluatePostIncrement),
				new ExpressionEvaluator(TemplateEngine.EvaluatePostDecrement),
				new ExpressionEvaluator(TemplateEngine.EvaluateBinary),
				new ExpressionEvaluator(TemplateEngine.EvaluateUnary),
				new ExpressionEvaluator(TemplateEngine.EvaluateAssignment),
				new ExpressionEvaluator(TemplateEngine.EvaluateVariable),
				new ExpressionEvaluator(TemplateEngine.EvaluateConstantA),
				new ExpressionEvaluator(TemplateEngine.EvaluateConstantB),
				new ExpressionEvaluator(TemplateEngine.EvaluateConstantC),
				new ExpressionEvaluator(TemplateEngine.EvaluateConstantD),
				new ExpressionEvaluator(TemplateEngine.EvaluateStringLiteral),
				new ExpressionEvaluator(TemplateEngine.EvaluateStringConcat),
				new ExpressionEvaluator(TemplateEngine.EvaluateCharLiteral),
				new ExpressionEvaluator(TemplateEngine.EvaluateArrayLiteral),
				new ExpressionEvaluator(TemplateEngine.EvaluateDictionaryLiteral),
				new ExpressionEvaluator(TemplateEngine.EvaluateConditional),
				null
			};

		/// <summary>
		/// Static and shared by every engine. It maps a type name as written, or a
		/// namespace-qualified key built in ResolveType, to the resolved Type. ResolveType holds
		/// its lock for every read and write.
		/// </summary>
		private static readonly Dictionary<string, Type>	typeCache				= new Dictionary<string, Type>();
		/// <summary>
		/// Keyed by the type's FullName, a dot, then the member name, as built in the static
		/// GetPropertyValue. It is read and written only inside the lock on propertyCache.
		/// </summary>
		private static Dictionary<string, FieldInfo>		fieldCache				= new Dictionary<string, FieldInfo>();
		/// <summary>
		/// Uses the same key form as fieldCache. A cached entry is reused only when the module name
		/// of its ReflectedType matches the module name of the queried type; otherwise the property
		/// is looked up again and the entry is overwritten.
		/// </summary>
		private static readonly Dictionary<string, PropertyInfo>	propertyCache				= new Dictionary<string, PropertyInfo>();
		/// <summary>
		/// The key is the full method name, an underscore, then the concatenated FullNames of the
		/// argument types, so one method called with an int and with a string gets two entries.
		/// Failed lookups are not stored.
		/// </summary>
		private static readonly Dictionary<string, MethodCacheEntry>		methodCache				= new Dictionary<string, MethodCacheEntry>();

		/// <summary>
		/// ProcessElements and the Run overloads index this table by an element's type value, and
		/// the null slots have no handler. A processor returns 0 to go on, ProcessContinue returns
		/// 1 and ProcessBreak returns 2.
		/// </summary>
		private static readonly ElementProcessor[] elementProcessors = new ElementProcessor[] {
				new ElementProcessor(TemplateEngine.ProcessText),
				new ElementProcessor(TemplateEngine.ProcessExpressionOutput),
				new ElementProcessor(TemplateEngine.ProcessIf),
				null,
				null,
				new ElementProcessor(TemplateEngine.ProcessForEach),
				new ElementProcessor(TemplateEngine.ProcessFor),
				new ElementProcessor(TemplateEngine.ProcessNoOperation),
				new ElementProcessor(TemplateEngine.ProcessBlock),
				null,
				new ElementProcessor(TemplateEngine.ProcessStatement),
				new ElementProcessor(TemplateEngine.ProcessWhile),
				new ElementProcessor(TemplateEngine.ProcessDoWhile),
				new ElementProcessor(TemplateEngine.ProcessBreak),
				new ElementProcessor(TemplateEngine.ProcessContinue),
				new ElementProcessor(TemplateEngine.ProcessTemplateCall),
				new ElementProcessor(TemplateEngine.ProcessInclude)
			};

		/// <summary>
		/// Loop flags that ProcessForEach and ProcessFor set on each pass and restore afterwards,
		/// so a loop body can read _IsFirst and _IsLast.
		/// </summary>
		private const string IsFirstVariable = "_IsFirst";
		private const string IsLastVariable = "_IsLast";

		/// <summary>
		/// FnTypeOf fills this on its first call, mapping C# keyword names such as "int" to their
		/// Type.
		/// </summary>
		private static Dictionary<string, Type> builtInTypes;

		/// <summary>
		/// Template classes merged by the LoadTemplateClassesFrom methods. Each new class parse
		/// receives this table, and FindTemplate searches it for names that start with "global::".
		/// </summary>
		private Dictionary<string, TemplateClass>	templateClasses;
		/// <summary>
		/// Runtime functions that templates call by name. BuildTemplateEngine pre-fills them, and
		/// SetFunction and RemoveFunctions change them.
		/// </summary>
		private Dictionary<string, TplRuntimeFunction>	functions;
		/// <summary>
		/// Current value of each template variable, including the built-ins true, false, empty and
		/// null.
		/// </summary>
		private Dictionary<string, object>	values;
		/// <summary>
		/// Runtime type that SetValue records for each variable. AssignVariable picks its
		/// arithmetic branch from this type, and SetValue compares against it for the type check.
		/// "null" has an entry in values but none here.
		/// </summary>
		private Dictionary<string, Type>	valueTypes;
		private List<NamespaceEntry>	usingNamespaces;
		/// <summary>
		/// Set only while a Run call executes and cleared at its end. While it is null, ReportError
		/// throws instead of writing.
		/// </summary>
		private TextWriter	outputWriter;
		/// <summary>
		/// mainTemplate is the loaded root that FindTemplate walks for plain dotted names.
		/// currentTemplate is whatever a Run overload is executing, and it supplies the directory
		/// and include table used by ProcessInclude and GetTemplateSourceDir.
		/// </summary>
		private Template	mainTemplate;
		private Template	currentTemplate;
		/// <summary>
		/// The expression most recently passed to Evaluate. Error reports from evaluators and
		/// runtime functions take their position from it, and each Run overload resets it to null
		/// at the end.
		/// </summary>
		private c_bb	currentExpression;
		/// <summary>
		/// Set while a for, foreach, while or do-while loop runs. SetValue skips its type check
		/// while this is true.
		/// </summary>
		private bool	inLoop;
		/// <summary>
		/// These four lists are created lazily by their public properties. A null or empty
		/// restricted list restricts nothing.
		/// </summary>
		private UltimateStringCollection	restrictedMethods;
		private UltimateStringCollection	allowedMethods;
		private UltimateStringCollection	restrictedProperties;
		private UltimateStringCollection	allowedProperties;
		/// <summary>
		/// Prefix that GetTemplateSourceDir strips when it is called without arguments.
		/// </summary>
		private string	rootTemplatePath;
		private TemplateEngineSettings	settings;
		/// <summary>
		/// Backing delegates of the two cache events. Loading code invokes each one directly when
		/// it is non-null.
		/// </summary>
		private TemplateEngineCacheEventHandler	loadFromCacheHandler;
		private TemplateEngineCacheEventHandler	saveToCacheHandler;

		/// <summary>
		/// Signature shared by every entry of expressionEvaluators. The evaluators are static, so
		/// the engine is passed in explicitly.
		/// </summary>
		private delegate object ExpressionEvaluator(TemplateEngine engine, c_bb expression);
		/// <summary>
		/// What FindMethod chose: the method, and the index of its object[] parameter that collects
		/// trailing arguments, or -1 when arguments map one to one.
		/// </summary>
		private class MethodCacheEntry {
            public MethodInfo	Method;
            public int	ParamsArrayIndex;
            public MethodCacheEntry() {
            }
        }

		/// <summary>
		/// Applies an assignment operator to a named variable. With c_j.a the value is stored as
		/// given through SetValue. Every other operator needs an entry in valueTypes: the
		/// right-hand value is converted to that recorded type with Convert, combined with the
		/// current value, and the result is stored and returned. For example, an int variable
		/// holding 7 with c_j.b and the value "3" converts "3" to 3 and stores 10. A failed
		/// conversion, an operator the type does not accept, or an unhandled type is reported and
		/// yields null.
		/// </summary>
		private object AssignVariable(string name, c_j op, object value) {
			if(op == c_j.a) {
				SetValue(name, value);
				return value;
			}
			// Compound operators need a recorded type. A name that was never set through SetValue
			// falls to the "not found" report at the end.
			if(valueTypes.ContainsKey(name)) {
				Type	type = valueTypes[name];
				// The current value is unboxed straight from values, which relies on SetValue
				// having stored exactly an int under this name. An operator not listed in the
				// switch leaves the value unchanged and stores it again.
				if(type.Equals(typeof(int))) {
					int	current = (int) values[name];
					int	operand;
                    try {
                        operand = Convert.ToInt32(value);
                    }
                    catch(Exception) {
                        ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
                        return null;
                    }

                    switch(op) {
                        case c_j.g:
                            current &= operand;
                            break;
                        case c_j.e:
                            // Integer division truncates toward zero: 7 with c_j.e and 2 stores 3.
                            current /= operand;
                            break;
                        case c_j.c:
                            current -= operand;
                            break;
                        case c_j.f:
                            current %= operand;
                            break;
                        case c_j.d:
                            current *= operand;
                            break;
                        case c_j.h:
                            current |= operand;
                            break;
                        case c_j.b:
                            current += operand;
                            break;
                        case c_j.j:
                            current <<= operand;
                            break;
                        case c_j.k:
                            current >>= operand;
                            break;
                        case c_j.i:
                            current ^= operand;
                            break;
					}
					SetValue(name, current);
					return current;
				}
				
				// Strings accept only c_j.b, which appends the converted operand, so "ab" with 5
				// becomes "ab5". Every other operator is reported.
				if(type.Equals(typeof(string))) {
					string	current = (string) values[name];
					string	operand;
					try {
						operand = Convert.ToString(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					switch(op) {
						case c_j.b:
							current += operand;
							break;
						default:
							ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
							return null;
					}
					SetValue(name, current);
					return current;
				}
				
				// Booleans accept only c_j.g, c_j.h and c_j.i, the three bitwise logical forms.
				// For example, true with c_j.i and true stores false.
				if(type.Equals(typeof(bool))) {
					bool	current = (bool) values[name];
					bool	operand;
					try {
						operand = Convert.ToBoolean(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
						default:
							ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
							return null;
					}
					SetValue(name, current);
					return current;
				}
				
				// Char arithmetic is done in int and narrowed back by the compound assignment, so
				// 'a' with c_j.b and 1 stores 'b'.
				if(type.Equals(typeof(char))) {
					char	current = (char) values[name];
					char	operand;
					try {
						operand = Convert.ToChar(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						case c_j.j:
							current <<= operand;
							break;
						case c_j.k:
							current >>= operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
					}
					SetValue(name, current);
					return current;
				}
				
				// The compound assignment narrows to byte, so in an unchecked context the result
				// wraps: 250 with c_j.b and 10 stores 4.
				if(type.Equals(typeof(byte))) {
					byte	current = (byte) values[name];
					byte	operand;
					try {
						operand = Convert.ToByte(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						case c_j.j:
							current <<= operand;
							break;
						case c_j.k:
							current >>= operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
					}
					SetValue(name, current);
					return current;
				}
								
				// Floating types accept only the five arithmetic operators; bitwise and shift
				// forms are reported. For example, 7.5 with c_j.f and 2 stores 1.5.
				if(type.Equals(typeof(double))) {
					double	current = (double) values[name];
					double	operand;
					try {
						operand = Convert.ToDouble(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						default:
							ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
							return null;
					}
					SetValue(name, current);
					return current;
				}
				
				if(type.Equals(typeof(float))) {
					float	current = (float) values[name];
					float	operand;
					try {
						operand = Convert.ToSingle(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						default:
							ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
							return null;
					}
					SetValue(name, current);
					return current;
				}
				
				// Shift counts are cast to int because C# shift operators take an int count. The
				// other operations stay 64-bit.
				if(type.Equals(typeof(long))) {
					long	current = (long) values[name];
					long	operand;
					try {
						operand = Convert.ToInt64(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						case c_j.j:
							current <<= (int) operand;
							break;
						case c_j.k:
							current >>= (int) operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
					}
					SetValue(name, current);
					return current;
				}
				
				// The result narrows back to short, so in an unchecked context 32767 with c_j.b
				// and 1 wraps to -32768.
				if(type.Equals(typeof(short))) {
					short	current = (short) values[name];
					short	operand;
					try {
						operand = Convert.ToInt16(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						case c_j.j:
							current <<= operand;
							break;
						case c_j.k:
							current >>= operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
					}
					SetValue(name, current);
					return current;
				}
				
				// Unsigned subtraction wraps in an unchecked context: 0 with c_j.c and 1 stores
				// 4294967295.
				if(type.Equals(typeof(uint))) {
					uint	current = (uint) values[name];
					uint	operand;
					try {
						operand = Convert.ToUInt32(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						case c_j.j:
							current <<= (int) operand;
							break;
						case c_j.k:
							current >>= (int) operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
					}
					SetValue(name, current);
					return current;
				}
				
				if (type.Equals(typeof(ulong))) {
					ulong	current = (ulong) values[name];
					ulong	operand;
					try {
						operand = Convert.ToUInt64(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						case c_j.j:
							current <<= (int) operand;
							break;
						case c_j.k:
							current >>= (int) operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
					}
					SetValue(name, current);
					return current;
				}
				
				if(type.Equals(typeof(ushort))) {
					ushort	current = (ushort) values[name];
					ushort	operand;
					try {
						operand = Convert.ToUInt16(value);
					}
					catch(Exception) {
						ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
						return null;
					}
					
					switch(op) {
						case c_j.g:
							current &= operand;
							break;
						case c_j.e:
							current /= operand;
							break;
						case c_j.c:
							current -= operand;
							break;
						case c_j.f:
							current %= operand;
							break;
						case c_j.d:
							current *= operand;
							break;
						case c_j.h:
							current |= operand;
							break;
						case c_j.b:
							current += operand;
							break;
						case c_j.j:
							current <<= operand;
							break;
						case c_j.k:
							current >>= operand;
							break;
						case c_j.i:
							current ^= operand;
							break;
					}
					SetValue(name, current);
					return current;
				}
				
				// A recorded type outside this list, such as sbyte, decimal or any class, cannot
				// take a compound operator.
				ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Invalid casting");
			}
			else {
				ReportError(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), "Variable '{0}' not found", name);
			}
			return null;
		}
		
		/// <summary>
		/// Dispatch point for expressions: it records the node in currentExpression, then calls the
		/// evaluator at the index of the node's expression type. Nested calls overwrite
		/// currentExpression, so an error reported after sub-expressions have run carries the
		/// position of the last sub-expression evaluated.
		/// </summary>
		private object Evaluate(c_bb expression) {
			currentExpression = expression;
			return expressionEvaluators[(int) expression.get_ExpressionType()].Invoke(this, expression);
		}

		/// <summary>
		/// Evaluates a binary node, left side first. Comparisons test the sign returned by
		/// c_d.c_2533c14. Arithmetic uses a shared representation chosen by the operand types: int
		/// when both sides are int, long for any mix of int, short and long, and double when a
		/// float or double is involved. When none of these apply, c_k.a with two non-null operands
		/// concatenates them as text.
		/// </summary>
		private static object EvaluateBinary(TemplateEngine engine, c_bb expression) {
			c_bq	binary = (c_bq) expression;
			object	left = engine.Evaluate(binary.get_Lhs());
			// Short-circuit: the right side is evaluated only when the c_d.c_a74ac658 result of
			// the left side does not already decide the outcome (true for c_k.f, false for c_k.g).
			if(binary.get_Operator() == c_k.f) {
				return c_d.c_a74ac658(left) || c_d.c_a74ac658(engine.Evaluate(binary.get_Rhs()));
			}
			if(binary.get_Operator() == c_k.g) {
				return c_d.c_a74ac658(left) && c_d.c_a74ac658(engine.Evaluate(binary.get_Rhs()));
			}
			// From here on both operands are evaluated, left before right.
			object	right = engine.Evaluate(binary.get_Rhs());
			// Each comparison tests the sign of c_d.c_2533c14: c_k.h is true for zero, c_k.j for a
			// positive result, c_k.k for a negative one, and so on.
			switch(binary.get_Operator()) {
				case c_k.f:
					return c_d.c_a74ac658(left) | c_d.c_a74ac658(right);
				case c_k.g:
					return c_d.c_a74ac658(left) & c_d.c_a74ac658(right);
				case c_k.h:
					return c_d.c_2533c14(left, right) == 0;
				case c_k.i:
					return c_d.c_2533c14(left, right) != 0;
				case c_k.j:
					return c_d.c_2533c14(left, right) > 0;
				case c_k.k:
					return c_d.c_2533c14(left, right) < 0;
				case c_k.l:
					return c_d.c_2533c14(left, right) >= 0;
				case c_k.m:
					return c_d.c_2533c14(left, right) <= 0;
			}
			// Int with int stays int, so 7 with c_k.d and 2 gives 3, and overflow wraps in an
			// unchecked context. c_k.s returns a bool that is true when the left operand is an
			// exact multiple of the right one; for example, 9 and 3 give true.
			bool	leftIsInt = left is int;
			bool	rightIsInt = right is int;
			if(leftIsInt && rightIsInt) {
				switch(binary.get_Operator()) {
					case c_k.a:
						return (int) left + (int) right;
					case c_k.b:
						return (int) left - (int) right;
					case c_k.c:
						return (int) left * (int) right;
					case c_k.d:
						return (int) left / (int) right;
					case c_k.e:
						return (int) left % (int) right;
					case c_k.n:
						return (int) left << (int) right;
					case c_k.o:
						return (int) left >> (int) right;
					case c_k.p:
						return (int) left & (int) right;
					case c_k.q:
						return (int) left | (int) right;
					case c_k.r:
						return (int) left ^ (int) right;
					case c_k.s:
						return (int) left % (int) right == 0;
					default:
						engine.ReportError(binary.get_Position(), binary.get_Line(), binary.get_Column(), "Invalid operator '{0}'.", binary.get_Operator().ToString());
						return null;
				}
			}
			// Mixes of int, short and long widen to long: 5 with c_k.a and 2L gives 7L. Operators
			// not listed here fall through to the next check.
			if((left is long || left is short || leftIsInt) && (right is long || right is short || rightIsInt)) {
				long	leftLong = Convert.ToInt64(left);
				long	rightLong = Convert.ToInt64(right);
				switch(binary.get_Operator()) {
					case c_k.a:
						return leftLong + rightLong;
					case c_k.b:
						return leftLong - rightLong;
					case c_k.c:
						return leftLong * rightLong;
					case c_k.d:
						return leftLong / rightLong;
					case c_k.e:
						return leftLong % rightLong;
				}
			}
			// Any float or double operand makes the result a double: 1 with c_k.d and 2.0 gives
			// 0.5. Only the four basic operators are accepted here. A remainder or shift with a
			// floating operand, or a long-mixed operator not handled above, is reported.
			if((left is float || left is double || left is long || left is short || leftIsInt) && (right is float || right is double || right is long || right is short || rightIsInt)) {
				switch(binary.get_Operator()) {
					case c_k.a:
						return Convert.ToDouble(left) + Convert.ToDouble(right);
					case c_k.b:
						return Convert.ToDouble(left) - Convert.ToDouble(right);
					case c_k.c:
						return Convert.ToDouble(left) * Convert.ToDouble(right);
					case c_k.d:
						return Convert.ToDouble(left) / Convert.ToDouble(right);
					default:
						engine.ReportError(binary.get_Position(), binary.get_Line(), binary.get_Column(), "Invalid operator '{0}'.", binary.get_Operator().ToString());
						return null;
				}
			}
			// Text fallback for c_k.a: "n=" with 5 gives "n=5". Any other combination, including
			// one with a null operand, yields null without a report.
			if(binary.get_Operator() == c_k.a && left != null && right != null) {
				return string.Concat(left, right.ToString());
			}
			return null;
		}

		/// <summary>
		/// Handles the cast operator c_l.g, the prefix forms c_l.e and c_l.f, and the remaining
		/// unary operators. A cast converts the evaluated operand with the Convert method for the
		/// target type and reports a failed conversion. The prefix forms act only on a plain
		/// variable node: they write the changed value back through SetValue and return the new
		/// value, unlike EvaluatePostIncrement and EvaluatePostDecrement.
		/// </summary>
		private static object EvaluateUnary(TemplateEngine engine, c_bb expression) {
			c_cj	unary = (c_cj) expression;
			object	value;
			if(unary.get_Operator() == c_l.g) {
				try {
					// A target type missing from this switch leaves the try block without
					// returning, and control moves to the general operator code below.
					switch(((c_bn)(object) ((c_cl)(object) unary).get_ExpType()).get_BuiltInType()) {
						case c_i.n:
							return Convert.ToString(engine.Evaluate(unary.get_Exp()));
						case c_i.a:
							return Convert.ToSingle(engine.Evaluate(unary.get_Exp()));
						case c_i.b:
							return Convert.ToDouble(engine.Evaluate(unary.get_Exp()));
						case c_i.c:
							return Convert.ToInt32(engine.Evaluate(unary.get_Exp()));
						case c_i.k:
							return Convert.ToByte(engine.Evaluate(unary.get_Exp()));
						case c_i.l:
							return Convert.ToSByte(engine.Evaluate(unary.get_Exp()));
						case c_i.d:
							return Convert.ToChar(engine.Evaluate(unary.get_Exp()));
						case c_i.e:
							return Convert.ToBoolean(engine.Evaluate(unary.get_Exp()));
						case c_i.f:
							return Convert.ToInt64(engine.Evaluate(unary.get_Exp()));
						case c_i.g:
							return Convert.ToInt16(engine.Evaluate(unary.get_Exp()));
						case c_i.h:
							return Convert.ToUInt32(engine.Evaluate(unary.get_Exp()));
						case c_i.i:
							return Convert.ToUInt64(engine.Evaluate(unary.get_Exp()));
						case c_i.j:
							return Convert.ToUInt16(engine.Evaluate(unary.get_Exp()));
						case c_i.m:
							return null;
					}
				}
				catch(Exception) {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Invalid casting");
					return null;
				}
			}
			else if(unary.get_Operator() == c_l.e) {
				// Only a variable node can be incremented. Any other operand is reported together
				// with its type.
				c_cd	variable = unary.get_Exp() as c_cd;
				if(variable == null) {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "++", unary.get_Exp().get_Type());
				}
				else {
					// GetValue returns null for a missing name, so an unset variable is reported
					// here as not found.
					value = engine.GetValue(variable.get_Id());
					if(value == null) {
						engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Variable '{0}' not found", variable.get_Id());
					}
					else {
						// Each numeric type is incremented within its own type, so the value still
						// matches the type in valueTypes; short, ushort and char are narrowed back
						// explicitly. For example, a variable holding 4 becomes 5, and 5 is
						// returned.
						if(value is float) {
							float	result = (float) value + 1f;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is double) {
							double	result = (double) value + 1d;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is int) {
							int	result = (int) value + 1;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is char) {
							char	result = (char) ((char) value + 1);
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is long) {
							long	result = (long) value + 1L;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is short) {
							short	result = (short) ((short) value + 1);
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is uint) {
							uint	result = (uint) value + 1u;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is ulong) {
							ulong	result = (ulong) value + 1ul;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is ushort) {
							ushort	result = (ushort) ((ushort) value + 1);
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "++", variable.get_Id());
					}
				}
				return null;
			}
			else if(unary.get_Operator() == c_l.f) {
				// Mirror of the increment branch: a variable holding 'b' becomes 'a', and 'a' is
				// returned.
				c_cd	variable = unary.get_Exp() as c_cd;
				if(variable == null) {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "--", unary.get_Exp().get_Type());
				}
				else {
					value = engine.GetValue(variable.get_Id());
					if(value == null) {
						engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Variable '{0}' not found", variable.get_Id());
					}
					else {
						if(value is float) {
							float	result = (float) value - 1f;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is double) {
							double	result = (double) value - 1d;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is int) {
							int	result = (int) value - 1;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is char) {
							char	result = (char) ((char) value - 1);
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is long) {
							long	result = (long) value - 1L;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is short) {
							short	result = (short) ((short) value - 1);
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is uint) {
							uint	result = (uint) value - 1u;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is ulong) {
							ulong	result = (ulong) value - 1ul;
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						if(value is ushort) {
							ushort	result = (ushort) ((ushort) value - 1);
							engine.SetValue(variable.get_Id(), result);
							return result;
						}
						engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "--", variable.get_Id());
					}
				}
				return null;
			}

			// General unary operators: the operand is evaluated once, and the branch is chosen by
			// its runtime type.
			value = engine.Evaluate(unary.get_Exp());
			// For an int, c_l.c gives the bitwise complement (~5 is -6), c_l.b the negation, c_l.a
			// the value unchanged, and c_l.d the negated c_d.c_a74ac658 result.
			if(value is int) {
				switch(unary.get_Operator()) {
					case c_l.c:
						return ~(int) value;
					case c_l.d:
						return !c_d.c_a74ac658(value);
					case c_l.b:
						return -(int) value;
					case c_l.a:
						return (int) value;
					case c_l.f:
						return null;
					default:
						engine.ReportError(unary.get_Position(), unary.get_Line(), unary.get_Column(), "Invalid operator '{0}'.", unary.get_Operator().ToString());
						return null;
				}
			}
			// Float and double values accept only c_l.a and c_l.b.
			if(value is float) {
				if(unary.get_Operator() == c_l.a) {
					return (float) value;
				}
				if(unary.get_Operator() == c_l.b) {
					return -(float) value;
				}
				engine.ReportError(unary.get_Position(), unary.get_Line(), unary.get_Column(), "Invalid operator '{0}'.", unary.get_Operator().ToString());
				return null;
			}
			if(value is double) {
				if(unary.get_Operator() == c_l.a) {
					return (double) value;
				}
				if(unary.get_Operator() == c_l.b) {
					return -(double) value;
				}
				engine.ReportError(unary.get_Position(), unary.get_Line(), unary.get_Column(), "Invalid operator '{0}'.", unary.get_Operator().ToString());
				return null;
			}
			// For a bool, c_l.c gives an int: 0 for true and 1 for false. c_l.d gives the logical
			// not.
			if(value is bool) {
				switch(unary.get_Operator()) {
					case c_l.c:
						return (bool) value ? 0 : 1;
					case c_l.d:
						return !(bool) value;
					default:
						engine.ReportError(unary.get_Position(), unary.get_Line(), unary.get_Column(), "Invalid operator '{0}'.", unary.get_Operator().ToString());
						return null;
				}
			}
			// A value of any other type, strings included, is returned unchanged whatever the
			// operator.
			return value;
		}

		/// <summary>
		/// Evaluates an assignment node. When the target is an indexer over a variable holding an
		/// IList or IDictionary, only c_j.a is supported and the element is replaced in place. For
		/// a plain variable the right side is evaluated and passed to AssignVariable unchanged when
		/// the declared type is c_i.m or when its runtime type equals the declared object type.
		/// Otherwise it is first converted to the declared built-in type.
		/// </summary>
		private static object EvaluateAssignment(TemplateEngine engine, c_bb expression) {
			c_bp	assignment = (c_bp) expression;
			c_cd	variable = assignment.get_Variable() as c_cd;
			if(variable == null) {
				c_bo	indexer = assignment.get_Variable() as c_bo;
				if(indexer != null) {
					variable = indexer.get_Exp() as c_cd;
					if(variable != null) {
						object	container = engine.GetValue(variable.get_Id());
						IList	list = container as IList;
						if(list != null) {
							// The index goes through Convert.ToInt32, so a long or numeric string
							// works as an index here: "2" addresses element 2.
							int	index = Convert.ToInt32(engine.Evaluate(indexer.get_Index()));
							if(assignment.get_Operator() == c_j.a) {
								object	item = engine.Evaluate(assignment.get_Rhs());
								list[index] = item;
								return item;
							}
						}
						else {
							// A dictionary is indexed by the evaluated key as it is, so assigning
							// to a new key adds an entry.
							IDictionary	dictionary = container as IDictionary;
							if(dictionary != null) {
								object	key = engine.Evaluate(indexer.get_Index());
								if(assignment.get_Operator() == c_j.a) {
									object	item = engine.Evaluate(assignment.get_Rhs());
									dictionary[key] = item;
									return item;
								}
							}
						}
					}
				}
				// Reached for every other target shape, and also for compound operators on list or
				// dictionary elements.
				engine.ReportError(assignment.get_Position(), assignment.get_Line(), assignment.get_Column(), "Invalid assignment, left side must be a variable.");
				return null;
			}
			object	value = engine.Evaluate(assignment.get_Rhs());
			Type	valueType = null;
			// With c_i.m as the declared type, the value goes to AssignVariable without
			// conversion.
			if(variable.get_BuiltinType() == c_i.m) {
				return engine.AssignVariable(variable.get_Id(), assignment.get_Operator(), value);
			}
			// When the runtime type already equals the declared type, no conversion is needed.
			// valueType keeps that runtime type for the message in the catch block.
			if(value != null) {
				if(variable.get_ObjectType().Equals(valueType = value.GetType())) {
					return engine.AssignVariable(variable.get_Id(), assignment.get_Operator(), value);
				}
			}
			string	name = variable.get_Id();
			try {
				// Otherwise the value is converted to the declared built-in type before the
				// operator is applied. For a declared int and the value 3.7, Convert.ToInt32
				// rounds to 4.
				switch(variable.get_BuiltinType()) {
					case c_i.e:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToBoolean(value));
					case c_i.k:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToByte(value));
					case c_i.l:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToSByte(value));
					case c_i.d:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToChar(value));
					case c_i.b:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToDouble(value));
					case c_i.a:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToSingle(value));
					case c_i.c:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToInt32(value));
					case c_i.f:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToInt64(value));
					case c_i.g:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToInt16(value));
					case c_i.n:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToString(value));
					case c_i.h:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToUInt32(value));
					case c_i.j:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToUInt16(value));
					case c_i.m:
						engine.ReportError(assignment.get_Position(), assignment.get_Line(), assignment.get_Column(), "Invalid casting");
						return null;
					// A built-in type not named above, such as c_i.i, which ProcessStatement
					// initialises with 0UL, lands here and converts to ulong.
					default:
						return engine.AssignVariable(name, assignment.get_Operator(), Convert.ToUInt64(value));
				}
			}
			catch(Exception) {
				engine.ReportError(assignment.get_Position(), assignment.get_Line(), assignment.get_Column(), "Cannot implicitly convert from '{0}' to '{1}'", valueType.FullName, variable.get_ObjectType().FullName);
				return null;
			}
		}

		/// <summary>
		/// A missing variable evaluates to null. EvaluateMemberAccess relies on this to treat an
		/// unknown name as the start of a .NET type name.
		/// </summary>
		private static object EvaluateVariable(TemplateEngine engine, c_bb expression) {
			return engine.GetValue(((c_cd) expression).get_Id());
		}

		/// <summary>
		/// Evaluates a dotted chain of members. When the base evaluates to a value, each entry of
		/// type 0 is read as an instance property and every other entry is called as a method on
		/// the current object. When the base is null and is a plain name, that name starts a .NET
		/// type name: later type-0 entries are appended with dots until a method call, which is
		/// invoked statically on the name built so far, or until the chain ends, where the last
		/// segment is read as a static property or field. Exceptions from the called member arrive
		/// as TargetInvocationException and are reported with the inner message.
		/// </summary>
		private static object EvaluateMemberAccess(TemplateEngine engine, c_bb expression) {
			c_ce	access = (c_ce) expression;
			object	current = engine.Evaluate(access.get_Exp());
			bool	found = false;
			// A null base cannot be a value, so it is taken as the start of a type name such as
			// System.Environment.
			bool	isTypeName = current == null;
			StringBuilder	typeName;
			string	memberName = null;
			bool	appended = false;
			if(isTypeName) {
				c_cd	variable = access.get_Exp() as c_cd;
				if(variable != null) {
					typeName = new StringBuilder(variable.get_Id() + ".");
					appended = true;
				}
				else {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Expression '{0}' is not expected", access.get_Exp().get_ExpressionType().ToString());
					return null;
				}
			}
			else {
				typeName = null;
			}
			for(int index = 0; index < access.get_Fields().Count; index++) {
				c_r	member = access.get_Fields()[index];
				memberName = member.get_Name();
				// Entries of type 0 are property reads; all other entries carry arguments and are
				// method calls.
				if(member.get_Type() == 0) {
					if(!isTypeName) {
						try {
							// If the property exists and returns null, the loop stops and null is
							// returned. If no such property exists, the loop stops with this
							// member name marked as a type name for the static lookup after the
							// loop.
							current = GetPropertyValue(engine, current, memberName, ref found);
						}
						catch(TargetInvocationException ex) {
							engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Error calling '{0}', an exception has thrown: '{1}'", memberName, ex.InnerException.Message);
							return null;
						}
						if(current != null) {
							continue;
						}
						if(found) {
							break;
						}
						isTypeName = true;
						typeName = new StringBuilder(memberName);
						break;
					}
					// Inside a type name, each property segment adds one more part: System
					// followed by IO gives "System.IO.", with the trailing dot kept.
					typeName.Append(memberName + ".");
					appended = true;
				}
				else {
					// Arguments are evaluated left to right. A null argument is typed as object,
					// so in FindMethod's exact-count pass it matches only object parameters.
					object[]	arguments = new object[member.get_Arguments().Count];
					Type[]	argumentTypes = new Type[member.get_Arguments().Count];
					for(int argIndex = 0; argIndex < arguments.Length; argIndex++) {
						arguments[argIndex] = engine.Evaluate(member.get_Arguments()[argIndex]);
						argumentTypes[argIndex] = arguments[argIndex] != null ? arguments[argIndex].GetType() : typeof(object);
					}
					if(!isTypeName) {
						try {
							current = InvokeMethod(engine, current, memberName, arguments, argumentTypes, ref found);
						}
						catch(TargetInvocationException ex) {
							engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Error calling '{0}', an exception has thrown: '{1}'", memberName, ex.InnerException.Message);
							return null;
						}
						// found is false only when no method matched. A restricted method sets
						// found to true after its own report, so no second error is written.
						if(!found) {
							engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Function '{0}' not found or arguments are invalid", memberName);
							return null;
						}
					}
					else {
						// A call ends the type name. For System.IO.Path.Combine(a, b) the name has
						// grown to "System.IO.Path." by now, and dropping the trailing dot gives
						// the type to search for a static Combine.
						isTypeName = false;
						typeName.Length--;
						try {
							current = InvokeMethod(engine, typeName.ToString(), memberName, arguments, argumentTypes, ref found);
						}
						catch(TargetInvocationException ex) {
							engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Error calling '{0}', an exception has thrown: '{1}'", memberName, ex.InnerException.Message);
							return null;
						}
						if(!found) {
							engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Function '{0}' not found or arguments are invalid", typeName + "." + memberName);
							return null;
						}
					}
				}
			}
			// A chain that ends inside a type name reads its last segment as a static member. The
			// loop appended that segment plus a dot, so cutting its length plus two removes both
			// the segment and the dot before it. For System.Environment.NewLine,
			// "System.Environment.NewLine." becomes "System.Environment", and NewLine is read from
			// that type.
			if(isTypeName) {
				if(appended) {
					typeName.Length -= memberName.Length + 2;
				}
				else {
					c_cd	variable = access.get_Exp() as c_cd;
					if(variable != null) {
						typeName = new StringBuilder(variable.get_Id());
					}
				}
				try {
					current = GetPropertyValue(engine, typeName.ToString(), memberName, ref found);
				}
				catch(TargetInvocationException ex) {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Error calling '{0}', an exception has thrown: '{1}'", memberName, ex.InnerException.Message);
					return null;
				}
				if(!found) {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Property '{0}' not found", typeName + "." + memberName);
					return null;
				}
			}
			return current;
		}

		/// <summary>
		/// These four constant evaluators each return the literal value held by their node type,
		/// without conversion.
		/// </summary>
		private static object EvaluateConstantA(TemplateEngine engine, c_bb expression) {
			return ((c_cb) expression).get_Value();
		}

		private static object EvaluateConstantB(TemplateEngine engine, c_bb expression) {
			return ((c_cc) expression).get_Value();
		}

		private static object EvaluateConstantC(TemplateEngine engine, c_bb expression) {
			return ((c_bv) expression).get_Value();
		}

		private static object EvaluateConstantD(TemplateEngine engine, c_bb expression) {
			return ((c_bw) expression).get_Value();
		}

		private static object EvaluateStringLiteral(TemplateEngine engine, c_bb expression) {
			return ((c_cg) expression).get_Data();
		}

		/// <summary>
		/// Each part is evaluated and appended. StringBuilder.Append(object) adds nothing for null,
		/// so a null part adds no text here, whereas ProcessExpressionOutput writes "&lt;null&gt;".
		/// </summary>
		private static object EvaluateStringConcat(TemplateEngine engine, c_bb expression) {
			c_ch	concat = (c_ch) expression;
			StringBuilder	result = new StringBuilder();
			for(int index = 0; index < concat.get_Exps().Count; index++) {
				result.Append(engine.Evaluate(concat.get_Exps()[index]));
			}
			return result.ToString();
		}

		private static object EvaluateCharLiteral(TemplateEngine engine, c_bb expression) {
			return ((c_bi) expression).get_Character();
		}

		/// <summary>
		/// An empty literal yields an empty ArrayList instead of an array. If every element is
		/// non-null and each element's type equals the previous element's type or has it as its
		/// direct base type, the result is a typed array of the first element's type; otherwise the
		/// object[] itself is returned. For example, [1, 2] gives int[], while [1, "a"] or [null,
		/// 1] gives object[].
		/// </summary>
		private static object EvaluateArrayLiteral(TemplateEngine engine, c_bb expression) {
			c_bh	arrayExpression = expression as c_bh;
			bool	mixedTypes = false;
			if(arrayExpression.get_Exps().Count == 0) {
				return new ArrayList();
			}
			object[]	items = new object[arrayExpression.get_Exps().Count];
			for(int index = 0; index < items.Length; index++) {
				c_bb	item = arrayExpression.get_Exps()[index];
				if(item == null) {
					items[index] = null;
				}
				else {
					items[index] = engine.Evaluate(item);
				}
				if(!mixedTypes && index > 0) {
					mixedTypes = items[index] == null || items[index - 1] == null || !IsTypeCompatible(items[index].GetType(), items[index - 1].GetType());
				}
			}
			if(mixedTypes || items[0] == null) {
				return items;
			}
			Array	result = Array.CreateInstance(items[0].GetType(), items.Length);
			items.CopyTo(result, 0);
			return result;
		}

		/// <summary>
		/// The parsed expressions alternate key, value, key, value, so [k1, v1, k2, v2] adds two
		/// entries in that order. A trailing key without a value is dropped, and null expressions
		/// become null keys or values.
		/// </summary>
		private static object EvaluateDictionaryLiteral(TemplateEngine engine, c_bb expression) {
			c_bj	dictionaryExpression = expression as c_bj;
			SfbOrderedDictionary<object, object>	result = new SfbOrderedDictionary<object, object>();
			object	key = null;
			for(int index = 0; index < dictionaryExpression.get_Exps().Count; index++) {
				c_bb	item = dictionaryExpression.get_Exps()[index];
				object	value;
				if(item == null) {
					value = null;
				}
				else {
					value = engine.Evaluate(item);
				}
				if(index % 2 == 0) {
					key = value;
				}
				else {
					result.Add(key, value);
				}
			}
			return result;
		}

		/// <summary>
		/// Looks the name up in functions, evaluates every argument left to right and passes them
		/// as one array. Argument count and type checks are left to the function itself, usually
		/// through VerifyParameters.
		/// </summary>
		private static object EvaluateFunctionCall(TemplateEngine engine, c_bb expression) {
			c_bz	call = (c_bz) expression;
			if(!engine.functions.ContainsKey(call.get_FuncName())) {
				engine.ReportError(call.get_Position(), call.get_Line(), call.get_Column(), "Function '{0}' not found or arguments are invalid", call.get_FuncName());
				return null;
			}
			TplRuntimeFunction	function = engine.functions[call.get_FuncName()];
			int	count = call.get_Args().Count;
			object[]	arguments = new object[count];
			for(int index = 0; index < count; index++) {
				arguments[index] = engine.Evaluate(call.get_Args()[index]);
			}
			return function.Invoke(engine, arguments);
		}

		/// <summary>
		/// Post-increment of a variable: stores the value plus one and returns the value from
		/// before. For example, i holding 4 stores 5 and yields 4. Supported types and error
		/// reports match the prefix branch in EvaluateUnary.
		/// </summary>
		private static object EvaluatePostIncrement(TemplateEngine engine, c_bb expression) {
			c_bl	increment = (c_bl) expression;
			c_cd	variable = increment.get_Exp() as c_cd;
			if(variable == null) {
				engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "++", increment.get_Exp().get_Type());
			}
			else {
				object	value = engine.GetValue(variable.get_Id());
				if(value == null) {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Variable '{0}' not found", variable.get_Id());
				}
				else {
					if(value is float) {
						float	previous = (float) value;
						engine.SetValue(variable.get_Id(), previous + 1f);
						return previous;
					}
					if(value is double) {
						double	previous = (double) value;
						engine.SetValue(variable.get_Id(), previous + 1d);
						return previous;
					}
					if(value is int) {
						int	previous = (int) value;
						engine.SetValue(variable.get_Id(), previous + 1);
						return previous;
					}
					if(value is char) {
						char	previous = (char) value;
						engine.SetValue(variable.get_Id(), (char) (previous + 1));
						return previous;
					}
					if(value is long) {
						long	previous = (long) value;
						engine.SetValue(variable.get_Id(), previous + 1L);
						return previous;
					}
					if(value is short) {
						short	previous = (short) value;
						engine.SetValue(variable.get_Id(), (short) (previous + 1));
						return previous;
					}
					if(value is uint) {
						uint	previous = (uint) value;
						engine.SetValue(variable.get_Id(), previous + 1u);
						return previous;
					}
					if(value is ulong) {
						ulong	previous = (ulong) value;
						engine.SetValue(variable.get_Id(), previous + 1ul);
						return previous;
					}
					if(value is ushort) {
						ushort	previous = (ushort) value;
						engine.SetValue(variable.get_Id(), (ushort) (previous + 1));
						return previous;
					}
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "++", variable.get_Id());
				}
			}
			return null;
		}

		/// <summary>
		/// Mirror of EvaluatePostIncrement: i holding 4 stores 3 and yields 4.
		/// </summary>
		private static object EvaluatePostDecrement(TemplateEngine engine, c_bb expression) {
			c_bk	decrement = (c_bk) expression;
			c_cd	variable = decrement.get_Exp() as c_cd;
			if(variable == null) {
				engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "--", decrement.get_Exp().get_Type());
			}
			else {
				object	value = engine.GetValue(variable.get_Id());
				if(value == null) {
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Variable '{0}' not found", variable.get_Id());
				}
				else {
					if(value is float) {
						float	previous = (float) value;
						engine.SetValue(variable.get_Id(), previous - 1f);
						return previous;
					}
					if(value is double) {
						double	previous = (double) value;
						engine.SetValue(variable.get_Id(), previous - 1d);
						return previous;
					}
					if(value is int) {
						int	previous = (int) value;
						engine.SetValue(variable.get_Id(), previous - 1);
						return previous;
					}
					if(value is char) {
						char	previous = (char) value;
						engine.SetValue(variable.get_Id(), (char) (previous - 1));
						return previous;
					}
					if(value is long) {
						long	previous = (long) value;
						engine.SetValue(variable.get_Id(), previous - 1L);
						return previous;
					}
					if(value is short) {
						short	previous = (short) value;
						engine.SetValue(variable.get_Id(), (short) (previous - 1));
						return previous;
					}
					if(value is uint) {
						uint	previous = (uint) value;
						engine.SetValue(variable.get_Id(), previous - 1u);
						return previous;
					}
					if(value is ulong) {
						ulong	previous = (ulong) value;
						engine.SetValue(variable.get_Id(), previous - 1ul);
						return previous;
					}
					if(value is ushort) {
						ushort	previous = (ushort) value;
						engine.SetValue(variable.get_Id(), (ushort) (previous - 1));
						return previous;
					}
					engine.ReportError(expression.get_Position(), expression.get_Line(), expression.get_Column(), "Operator '{0}' on the expression '{1}' is not allowed", "--", variable.get_Id());
				}
			}
			return null;
		}

		/// <summary>
		/// Only the chosen branch is evaluated, so side effects in the other branch do not happen.
		/// </summary>
		private static object EvaluateConditional(TemplateEngine engine, c_bb expression) {
			c_bt	conditional = (c_bt) expression;
			if(!c_d.c_a74ac658(engine.Evaluate(conditional.get_Condition()))) {
				return engine.Evaluate(conditional.get_FalseCase());
			}
			return engine.Evaluate(conditional.get_TrueCase());
		}

		/// <summary>
		/// Reads one element. An IList is bounds-checked and an out-of-range index is reported; an
		/// IDictionary is indexed by the evaluated key; a string yields the char at the index. The
		/// list and string index is unboxed with a direct int cast, so it must be an int rather
		/// than a long or string, unlike in EvaluateAssignment. Other containers give null.
		/// </summary>
		private static object EvaluateIndexer(TemplateEngine engine, c_bb expression) {
			c_bo	indexer = (c_bo) expression;
			object	container = engine.Evaluate(indexer.get_Exp());
			object	index = engine.Evaluate(indexer.get_Index());
			IList	list = container as IList;
			if(list != null) {
				int	position = (int) index;
				if(position < 0 || position >= list.Count) {
					engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Index is out of range, must be from {0} to {1}", 0, list.Count - 1);
					return null;
				}
				return list[position];
			}
			IDictionary	dictionary = container as IDictionary;
			if(dictionary != null) {
				return dictionary[index];
			}
			string	text = container as string;
			if(text != null) {
				return text[(int) index];
			}
			return null;
		}
		
		/// <summary>
		/// Dictionary data table. Key is the registered type, value is the actual type.
		/// </summary>
		public Dictionary<string, TemplateClass> TemplateClasses {
			get {
				return templateClasses;
			}
		}

		/// <summary>
		/// Occurs when requesting to load a template from the cache. Called just before parsing a template.
		/// </summary>
		public event TemplateEngineCacheEventHandler OnLoadTemplateFromCache {
			// Lock-free add: it combines the new handler with the current one and swaps the result
			// in with Interlocked.CompareExchange, retrying when another thread changed the field
			// between the read and the swap.
			add {
				TemplateEngineCacheEventHandler virtualHandler = loadFromCacheHandler;
				TemplateEngineCacheEventHandler invokeHandler;
				do {
					invokeHandler = virtualHandler;
					TemplateEngineCacheEventHandler newHandler = (TemplateEngineCacheEventHandler)Delegate.Combine(invokeHandler, value);
					virtualHandler = System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref loadFromCacheHandler, newHandler, invokeHandler);
				} while ((object)virtualHandler != (object)invokeHandler);
			}
			// The same compare-and-swap loop, using Delegate.Remove.
			remove {
				TemplateEngineCacheEventHandler virtualHandler = loadFromCacheHandler;
				TemplateEngineCacheEventHandler invokeHandler;
				do {
					invokeHandler = virtualHandler;
					TemplateEngineCacheEventHandler newHandler = (TemplateEngineCacheEventHandler)Delegate.Remove(invokeHandler, value);
					virtualHandler = System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref loadFromCacheHandler, newHandler, invokeHandler);
				} while ((object)virtualHandler != (object)invokeHandler);
			}
		}
		
		/// <summary>
		/// Occurs when requesting to save a template to the cache. Called just after parsing a template.
		/// </summary>
		public event TemplateEngineCacheEventHandler OnSaveTemplateToCache {
			// Same compare-and-swap pattern as OnLoadTemplateFromCache, applied to
			// saveToCacheHandler.
			add {
				TemplateEngineCacheEventHandler virtualHandler = saveToCacheHandler;
				TemplateEngineCacheEventHandler invokeHandler;
				do {
					invokeHandler = virtualHandler;
					TemplateEngineCacheEventHandler newHandler = (TemplateEngineCacheEventHandler)Delegate.Combine(invokeHandler, value);
					virtualHandler = System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref saveToCacheHandler, newHandler, invokeHandler);
				} while ((object)virtualHandler != (object)invokeHandler);
			}
			remove {
				TemplateEngineCacheEventHandler virtualHandler = saveToCacheHandler;
				TemplateEngineCacheEventHandler invokeHandler;
				do {
					invokeHandler = virtualHandler;
					TemplateEngineCacheEventHandler newHandler = (TemplateEngineCacheEventHandler)Delegate.Remove(invokeHandler, value);
					virtualHandler = System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref saveToCacheHandler, newHandler, invokeHandler);
				} while ((object)virtualHandler != (object)invokeHandler);
			}
		}

		/// <summary>
		/// Creates an empty <see cref="ComponentPro.TemplateEngine" /> instance. No template is loaded into memory.
		/// </summary>
		public TemplateEngine() {
			BuildTemplateEngine();
		}

		/// <summary>
		/// Creates <see cref="ComponentPro.TemplateEngine" /> instance with a pre-compiled template.
		/// </summary>
		public TemplateEngine(Template tpl) {
			// The given template becomes both the main and the current template, and nothing is
			// parsed here.
			mainTemplate = tpl;
			currentTemplate = tpl;
			BuildTemplateEngine();
		}

		/// <summary>
		/// Creates <see cref="ComponentPro.TemplateEngine" /> instance with a template file.
		/// </summary>
		public TemplateEngine(string fileName) {
			// BuildTemplateEngine must run before loading, because parsing uses the settings
			// object it creates.
			BuildTemplateEngine();
			LoadFromFile(fileName);
		}

		/// <summary>
		/// Creates <see cref="ComponentPro.TemplateEngine" /> instance with a template stream.
		/// </summary>
		public TemplateEngine(Stream stream) {
			BuildTemplateEngine();
			LoadFromStream(stream);
		}

		/// <summary>
		/// Creates a fresh settings object, the function table with its built-ins, the variable
		/// tables with true, false, empty and null, the namespace list starting with System, and
		/// the template class table. Each constructor calls it before any load, because parsing
		/// reads settings and SetValue reads valueTypes.
		/// </summary>
		private void BuildTemplateEngine() {
			settings = new TemplateEngineSettings();
			functions = new Dictionary<string, TplRuntimeFunction>();
			
			//-------------------------------------------------------------------
			// Built-in runtime functions
			//-------------------------------------------------------------------
			functions.Add("Len", new TplRuntimeFunction(TemplateEngine.FnLen));
			functions.Add("StrLen", new TplRuntimeFunction(TemplateEngine.FnStrLen));
			functions.Add("Format", new TplRuntimeFunction(TemplateEngine.FnFormat));
			functions.Add("CompareString", new TplRuntimeFunction(TemplateEngine.FnCompareString));
			functions.Add("IsDefined", new TplRuntimeFunction(TemplateEngine.FnIsDefined));
			functions.Add("Upper", new TplRuntimeFunction(TemplateEngine.FnUpper));
			functions.Add("Lower", new TplRuntimeFunction(TemplateEngine.FnLower));
			functions.Add("PadLeft", new TplRuntimeFunction(TemplateEngine.FnPadLeft));
			functions.Add("PadRight", new TplRuntimeFunction(TemplateEngine.FnPadRight));
			functions.Add("Odd", new TplRuntimeFunction(TemplateEngine.FnOdd));
			functions.Add("Even", new TplRuntimeFunction(TemplateEngine.FnEven));
			functions.Add("IsEmpty", new TplRuntimeFunction(TemplateEngine.FnIsEmpty));
			functions.Add("IsNotEmpty", new TplRuntimeFunction(TemplateEngine.FnIsNotEmpty));
			functions.Add("ToInt", new TplRuntimeFunction(TemplateEngine.FnToInt));
			functions.Add("ToFloat", new TplRuntimeFunction(TemplateEngine.FnToFloat));
			functions.Add("ToDouble", new TplRuntimeFunction(TemplateEngine.FnToDouble));
			functions.Add("GetTemplateSourceDir", new TplRuntimeFunction(TemplateEngine.FnGetTemplateSourceDir));
			functions.Add("typeof", new TplRuntimeFunction(TemplateEngine.FnTypeOf));
			functions.Add("using", new TplRuntimeFunction(TemplateEngine.FnUsing));
			functions.Add("NewFixedArray", new TplRuntimeFunction(TemplateEngine.FnNewFixedArray));
			functions.Add("Strip", new TplRuntimeFunction(TemplateEngine.FnStrip));
			functions.Add("WriteArraySeparator", new TplRuntimeFunction(TemplateEngine.FnWriteArraySeparator));
			functions.Add("WriteArray", new TplRuntimeFunction(TemplateEngine.FnWriteArray));
			functions.Add("WriteDictionary", new TplRuntimeFunction(TemplateEngine.FnWriteDictionary));

			//-------------------------------------------------------------------
			// Create values
			//-------------------------------------------------------------------
			values = new Dictionary<string, object>();
			valueTypes = new Dictionary<string, Type>();

			// SetValue records types for these three. "null" is added to values directly, because
			// SetValue with null would remove the name instead, so it has no entry in valueTypes.
			SetValue("false", false);
			SetValue("true", true);
			SetValue("empty", string.Empty);
			values.Add("null", null);
			
			//-------------------------------------------------------------------
			// Add default using namespaces
			//-------------------------------------------------------------------
			usingNamespaces = new List<NamespaceEntry>();
			// With System in the list, ResolveType finds names such as Math or Environment without
			// a namespace.
			UsingNamespace("System");

			//-------------------------------------------------------------------
			// Create business classes table
			//-------------------------------------------------------------------
			templateClasses = new Dictionary<string, TemplateClass>();
		}
		
		private static string FormatError(int line, int column, string format, params object[] args) {
			string s = string.Format("Error at line: {0} - column: {1}, {2}.", line, column, string.Format(format, args));
			if (s.EndsWith("..")) {
				return s.Substring(0, s.Length - 1);
			}
			return s;
		}
		
		/// <summary>
		/// Writes an error string to output content of the template. If no output writer is active, a <see cref="TemplateEngineException" /> is thrown.
		/// </summary>
		/// <param name="message">A format string that describes the error.</param>
		/// <param name="args">An array of System.Object arguments to substitute into message.</param>
		public void WriteError(string message, params object[] args) {
			// While a writer is active, the formatted message goes into the output at the current
			// expression's position. Otherwise it throws, using the current expression's position,
			// or 0, 1, 1 when there is none. SetValue uses this for type mismatches.
			if (outputWriter != null) {
				outputWriter.Write(FormatError(currentExpression.get_Line(), currentExpression.get_Column(), message, args));
			} else {
				if (currentExpression != null) {
					throw new TemplateEngineException(currentExpression.get_Position(), currentExpression.get_Line(), currentExpression.get_Column(), TemplateEngineExceptionStatus.GeneralFailure, new object[] { string.Format(message, args) });
				} else {
					throw new TemplateEngineException(0, 1, 1, TemplateEngineExceptionStatus.GeneralFailure, new object[] { string.Format(message, args) });
				}
			}
		}

		/// <summary>
		/// Errors become part of the output text while a Run call is active, and a
		/// TemplateEngineException otherwise. After writing, callers return null or an empty string
		/// and execution continues.
		/// </summary>
		private void ReportError(int position, int line, int column, string format, params object[] args) {
			if(outputWriter != null) {
				outputWriter.Write(FormatError(line, column, format, args));
			}
			else {
				throw new TemplateEngineException(position, line, column, TemplateEngineExceptionStatus.GeneralFailure, new object[] { string.Format(format, args) });
			}
		}

		/// <summary>
		/// An entry with the same name replaces the earlier one.
		/// </summary>
		private void MergeTemplateClasses(Dictionary<string, TemplateClass> classes) {
			foreach (KeyValuePair<String, TemplateClass> valuePair in classes) {
				templateClasses[valuePair.Key] = valuePair.Value;
			}
		}

		/// <summary>
		/// Load all templates classes (if any) from a file.
		/// </summary>
		/// <param name="path">The path to the file to load templates classes from.</param>
		public void LoadTemplateClassesFromFile(string path) {
			// The path is offered to the load handler first. If it sets CacheData to a class
			// dictionary, that dictionary is merged and the file is not read. Otherwise the file
			// is read and parsed, the fresh result is offered to the save handler, and then it is
			// merged.
			Dictionary<string, TemplateClass>	classes;
			if(loadFromCacheHandler != null) {
				TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(path);
				loadFromCacheHandler(this, cacheArgs);
				classes = cacheArgs.CacheData as Dictionary<string, TemplateClass>;
				if(classes != null) {
					MergeTemplateClasses(classes);
					return;
				}
			}
			StreamReader	reader = new StreamReader(path);
			String text = reader.ReadToEnd();
			reader.Close();
			c_z		parser = new c_z(settings, text);
			classes = parser.c_8c7bd8b1(templateClasses);
			if(saveToCacheHandler != null) {
				TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(path, classes);
				saveToCacheHandler(this, cacheArgs);
			}
			MergeTemplateClasses(classes);
		}

		/// <summary>
		/// Load all templates classes (if any) from a stream.
		/// </summary>
		/// <param name="s">The stream to load the templates classes from.</param>
		public void LoadTemplateClassesFromStream(Stream s) {
			// Same as the file variant but without cache events. Closing the StreamReader also
			// closes the caller's stream.
			Dictionary<string, TemplateClass> classes;
			StreamReader reader = new StreamReader(s);
			string text = reader.ReadToEnd();
			reader.Close();
			c_z parser = new c_z(settings, text);
			classes = parser.c_8c7bd8b1(templateClasses);
			MergeTemplateClasses(classes);
		}

		/// <summary>
		/// Load all templates classes (if any) from a string.
		/// </summary>
		/// <param name="data">The string to load all templates classes from.</param>
		public void LoadTemplateClassesFromString(string data) {
			Dictionary<string, TemplateClass> classes;
			c_z		parser = new c_z(settings, data);
			classes = parser.c_8c7bd8b1(templateClasses);
			MergeTemplateClasses(classes);
		}

		/// <summary>
		/// Normalises the path to a full path, so cache keys and TemplateSourceDir are absolute.
		/// The load handler is asked first, and the file is read and parsed only on a miss. A
		/// template from the cache is returned as it is, and TemplateSourceDir is not set on it
		/// here.
		/// </summary>
		private Template LoadTemplateFile(string name, Template parent, string path) {
			path = Path.GetFullPath(path);
			Template	template;
			string	directory = Path.GetDirectoryName(path);
			if(loadFromCacheHandler != null) {
				TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(path);
				loadFromCacheHandler(this, cacheArgs);
				template = cacheArgs.CacheData as Template;
				if(template != null) {
					return template;
				}
			}
			StreamReader	reader = new StreamReader(path);
			string	text = reader.ReadToEnd();
			reader.Close();
			template = ParseTemplate(name, parent, text);
			// ProcessInclude resolves relative include paths against TemplateSourceDir, and
			// GetTemplateSourceDir returns it.
			template.TemplateSourceDir = directory;
			if(saveToCacheHandler != null) {
				TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(path, template);
				saveToCacheHandler(this, cacheArgs);
			}
			return template;
		}
		
		/// <summary>
		/// Stream-loaded templates get no TemplateSourceDir and take no part in caching. Closing
		/// the reader closes the stream.
		/// </summary>
		private Template LoadTemplateStream(string name, Template parent, Stream stream)
		{
			StreamReader	reader = new StreamReader(stream);
			String text = reader.ReadToEnd();
			reader.Close();
			Template	template = ParseTemplate(name, parent, text);
			return template;
		}
		
		/// <summary>
		/// Each parse uses a new parser with a fresh, empty UltimateStringCollection.
		/// </summary>
		private Template ParseTemplate(string name, Template parent, string content) {
			c_ba	parser = new c_ba(settings, name, parent, new UltimateStringCollection(), content);
			return parser.c_8c7bd8b1();
		}
		
		/// <summary>
		/// Load a template from a file.
		/// </summary>
		/// <param name="fileName">A relative or full path to the file containing a template. If the file does not exist an exception is thown.</param>
		public void LoadFromFile(string fileName) {
			if(fileName == null){
				throw new ArgumentNullException("fileName");
			}
            if(fileName.Length == 0) {
                throw new ArgumentException(string.Format("Parameter '{0}' cannot be empty.", "fileName"), "fileName");
			}
			// The file name is used both as the template's name and as the path to read.
			Template	template = LoadTemplateFile(fileName, null, fileName);
			mainTemplate = template;
			currentTemplate = template;
		}

		/// <summary>
		/// Load a template from a stream
		/// </summary>
		/// <param name="stream">A stream containing a template.</param>
		public void LoadFromStream(Stream stream) {
			if(stream == null) {
				throw new ArgumentNullException("stream");
			}
			// Templates from a stream are named with the empty string.
			Template	template = LoadTemplateStream(string.Empty, null, stream);
			mainTemplate = template;
			currentTemplate = template;
		}

		/// <summary>
		/// Load a template from a String.
		/// </summary>
		/// <param name="content">A string containing a template.</param>
		public void LoadFromString(string content) {
			Template	template = ParseTemplate(string.Empty, null, content);
			mainTemplate = template;
			currentTemplate = template;
		}

		/// <summary>
		/// One UsingNamespace entry. Assembly stays null when no assembly part was given.
		/// </summary>
		private class NamespaceEntry {
			public string Namespace;
			public string Assembly;
            public NamespaceEntry() {
            }
		}

		/// <summary>
		/// Uses the a specific namespace and its related assembly to find the classes.
		/// <code>
		/// myTemplateEngine.UsingNamespace("System,mscorlib");
		/// </code>
		/// </summary>
		/// <param name="name">The namespace is the part of the string before the comma, the assembly name is the part after it.</param>
		public void UsingNamespace(string name) {
			// The name is split on commas. "System.Text" adds a namespace only, while
			// "System.Xml,System.Xml" also names the assembly that ResolveType appends. With more
			// than one comma, only the text before the first comma is kept and no assembly is set.
			// Duplicates are added again, and ResolveType tries the entries in the order they were
			// added.
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			string[]	parts = name.Split(new char[] {','});
			NamespaceEntry	entry = new NamespaceEntry();
			if(parts.Length == 2) {
				entry.Assembly = parts[1];
			}
			entry.Namespace = parts[0];
			usingNamespaces.Add(entry);
		}

		/// <summary>
		/// Sets a function (<see cref="ComponentPro.TplRuntimeFunction" />) to the template engine.
		/// </summary>
		/// <param name="name">The name of the function to register to the interpreter.</param>
		/// <param name="fn">The runtime function delegate instance. A null reference removes the function.</param>
		public void SetFunction(string name, TplRuntimeFunction fn) {
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			// A null function removes the name, so this also unregisters built-ins.
			if(fn == null) {
				functions.Remove(name);
				return;
			}
			functions[name] = fn;
		}

		/// <summary>
		/// Gets a function (<see cref="ComponentPro.TplRuntimeFunction" />) by its name from the engine interpreter.
		/// </summary>
		/// <param name="name">The name of the function to get.</param>
		/// <returns>The function if found, null reference otherwise.</returns>
		public TplRuntimeFunction GetFunction(string name) {
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if(functions.ContainsKey(name)) {
				return functions[name];
			}
			return null;
		}

		/// <summary>
		/// Removes all functions from the list.
		/// </summary>
		public void RemoveFunctions() {
			// This clears the built-in functions as well.
			functions.Clear();
		}
		
		/// <summary>
		/// Sets a value in the engine for using in the templates.
		/// </summary>
		/// <param name="name">The name of the value to set in the interpreter.</param>
		/// <param name="value">The value to set in the interpreter. A null reference removes the value.</param>
		public void SetValue(string name, object value) {
			// A null value removes both the value and its recorded type, so a variable cannot hold
			// null through this method. With VariableTypeCheck on and no loop running, a value
			// whose type differs from the recorded one is rejected through WriteError and the old
			// value stays. For example, x holding 5 and set to "5" outside a loop is rejected.
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
            if (value == null) {
                values.Remove(name);
                valueTypes.Remove(name);
                return;
            }
			
			if(settings.VariableTypeCheck && valueTypes.ContainsKey(name)) {
				if(!inLoop) {
					Type t = (Type) valueTypes[name];
					Type t2 = value.GetType();
					if(t.Equals(t2)) {
						values[name] = value;
						return;
					}
					else {
						WriteError("Cannot implicitly convert from '{0}' to '{1}'", t2.FullName, t.FullName);
						return;
					}
				}
			}

			// New names, and any name while inLoop is set or the check is off, take both the value
			// and its type from this call.
			values[name] = value;
			valueTypes[name] = value.GetType();
		}

		/// <summary>
		/// Gets a value from the engine by its name.
		/// </summary>
		/// <param name="name">The name of the value to get from the interpreter.</param>
		/// <returns>The value with the given name.</returns>
		public object GetValue(string name) {
			// Returns null both for a missing name and for the built-in "null".
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if(values.ContainsKey(name)) {
				return values[name];
			}
			return null;
		}

		/// <summary>
		/// Returns a built-in type of the given variable name
		/// </summary>
		/// <param name="name">The variable name which type is to be retrieved.</param>
		/// <returns>The type of the variable</returns>
		public Type GetVariableType(string name) {
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			if(valueTypes.ContainsKey(name)) {
				return valueTypes[name];
			}
			return null;
		}

		/// <summary>
		/// Removes all values from the list.
		/// </summary>
		public void RemoveValues() {
			// This clears the built-ins true, false, empty and null as well.
			values.Clear();
			valueTypes.Clear();
		}

		/// <summary>
		/// Finds a template by name.
		/// <code>
		/// MyMainTemplate.MySubTemplate.MyFinalTemplate - using the MyMainTemplate, return the MyFinalTemplate.
		/// </code>
		/// </summary>
		/// <param name="name">The template name to search through the hierarchy. This can be a "global::" prefixed template class name or a template path from current main template too.</param>
		/// <returns>The found template instance.</returns>
		public Template FindTemplate(string name) {
			// Plain names walk mainTemplate's nested templates one segment at a time: "A.B"
			// returns mainTemplate.Templates["A"].Templates["B"]. Names starting with "global::"
			// give a class, then a template, then optional nested segments. A missing segment at
			// any point returns null, and so does a global name with only the class part.
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			if (name.Length == 0) {
				throw new ArgumentException(string.Format("Parameter '{0}' cannot be empty.", "name"));
			}
			Template	template;
			string[]	parts;
			int	index;
			if(!name.StartsWith("global::")) {
				template = mainTemplate;
				parts = name.Split(new char[] {'.'});
				for(index = 0; index < parts.Length; index++) {
					if(!template.Templates.ContainsKey(parts[index])) {
						return null;
					}
					template = template.Templates[parts[index]];
				}
				return template;
			}
			// Substring(8) drops the eight-character "global::" prefix.
			string[]	classParts = name.Substring(8).Split(new char[] {'.'});
			if(classParts.Length == 1) {
				return null;
			}
			if(!templateClasses.ContainsKey(classParts[0])) {
				return null;
			}
			TemplateClass	templateClass = templateClasses[classParts[0]];
			string	templateName = classParts[1];
			if(!templateClass.Templates.TryGetValue(templateName, out template)) {
				// The class's own templates are searched first, then the base classes in order;
				// the first base class that has the name wins.
				foreach (TemplateClass valueClass in templateClass.BaseClasses.Values) {
					if (valueClass.Templates.TryGetValue(templateName, out template)) break;
				}
			}
			if(template == null) {
				return null;
			}
			for(int partIndex = 2; partIndex < classParts.Length; partIndex++) {
				Template	child;
				if(!template.Templates.TryGetValue(classParts[partIndex], out child)) {
					return null;
				}
				template = child;
			}
			return template;
		}

		/// <summary>
		/// Lists the required parameters that are absent from values, joined by commas. With
		/// required a, b and c and only b set, it returns "a,c". An empty result means all are set.
		/// </summary>
		private string GetMissingParameters(Template template)
		{
			StringBuilder	missing = new StringBuilder();
			for(int index = 0; index < template.RequiredParameters.Count; index++) {
				string	parameter = template.RequiredParameters[index];
                if (values.ContainsKey(parameter) == false) {
					missing.Append(parameter + ",");
				}
			}
			if(missing.Length > 0) {
				missing.Length--;
			}
			return missing.ToString();
		}

		/// <summary>
		/// Runs under the typeCache lock. The name is first tried as given with Type.GetType,
		/// ignoring case and without throwing. Failing that, each using namespace is tried in order
		/// as Namespace.typeName, plus ",Assembly" when one was given, and the first hit is cached
		/// under that qualified key. With System in the list, "Math" resolves as "System.Math".
		/// Returns null when nothing matches.
		/// </summary>
		private static Type ResolveType(TemplateEngine engine, string typeName) {
			Type val2;
			lock (typeCache) {
				if (typeCache.TryGetValue(typeName, out val2)) return val2;
				val2 = Type.GetType(typeName, false, true);
				if (val2 != null) {
					typeCache[typeName] = val2;
					return val2;
				}
				for (int iterator = 0; iterator < engine.usingNamespaces.Count; ++iterator) {
					NamespaceEntry valueStruct = engine.usingNamespaces[iterator];
					string key;
					if (valueStruct.Assembly != null) {
						key = valueStruct.Namespace + "." + typeName + "," + valueStruct.Assembly;
					}
					else {
						key = valueStruct.Namespace + "." + typeName;
					}
					if (typeCache.TryGetValue(key, out val2)) break;
					val2 = Type.GetType(key, false, true);
					if (val2 == null) continue;
					typeCache[key] = val2;
					break;
				}
				return val2;
			}
		}

		/// <summary>
		/// Reads a static member by type name. The restricted list is checked on the type's
		/// FullName plus the member name; then a cached field is tried, then a cached or freshly
		/// found public property (ignoring case), then a public field. An unresolved type returns
		/// null and leaves found as it was.
		/// </summary>
		private static object GetPropertyValue(TemplateEngine engine, string typeName, string propertyName, ref bool found) {
			FieldInfo field;
			PropertyInfo property;
			Type type = ResolveType(engine, typeName);
			if (type == null) {
				return null;
			}
			string fullName = type.FullName + "." + propertyName;
			if (IsPropertyRestricted(engine, fullName)) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Property '{0}' is restricted.", fullName);
				found = true;
				return null;
			}
			lock (propertyCache) {
				if (fieldCache.TryGetValue(fullName, out field)) {
					found = true;
					// Fields are read with a null target, which is how reflection reads static
					// fields.
					return field.GetValue((object)null);
				}
				// A cached property is used only if it came from a module with the same name as
				// the type's module; otherwise the lookup runs again and replaces it.
				if (!propertyCache.TryGetValue(fullName, out property) || property.ReflectedType.Module.Name != type.Module.Name) {
					property = type.GetProperty(propertyName, BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
					if (property != null) {
						propertyCache[fullName] = property;
					}
					else {
						field = type.GetField(propertyName, BindingFlags.GetField | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
						if (field != null) {
							fieldCache[fullName] = field;
							found = true;
							object fieldValue = field.GetValue((object)null);
							return fieldValue;
						}
					}
				}
			}
			// The getter runs after the lock is released, so a slow getter does not hold up other
			// cache lookups.
			if (property != null) {
				found = true;
				return property.GetValue((object)null, (object[])null);
			}
			found = false;
			return null;
		}

		/// <summary>
		/// Reads a public instance property of target by name, ignoring case, after the
		/// restricted-list check. Fields are not considered here, unlike in the static overload.
		/// found tells EvaluateMemberAccess whether a null result came from an existing property.
		/// </summary>
		private static object GetPropertyValue(TemplateEngine engine, object target, string propertyName, ref bool found) {
			PropertyInfo property;
			Type	type = target.GetType();
			string	fullName = type.FullName + "." + propertyName;
			if(IsPropertyRestricted(engine, fullName)) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Property '{0}' is restricted.", fullName);
				found = true;
				return null;
			}
			lock (propertyCache) {
				if (!propertyCache.TryGetValue(fullName, out property) || property.ReflectedType.Module.Name != type.Module.Name) {
					property = type.GetProperty(propertyName, BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
					if(property != null) {
						propertyCache[fullName] = property;
					}
				}
			}
			if(property != null) {
				found = true;
				return property.GetValue(target, (object[]) null);
			}
			found = false;
			return null;
		}

		/// <summary>
		/// A name is restricted only when the restricted list is non-empty and CheckWildcards finds
		/// a match in it (a result other than -1), and the allowed list is null, empty, or finds no
		/// match.
		/// </summary>
		private static bool IsMethodRestricted(TemplateEngine engine, string fullName) {
			return engine.restrictedMethods != null && engine.restrictedMethods.Count > 0 && engine.restrictedMethods.CheckWildcards(fullName) != -1 && (engine.allowedMethods == null || engine.allowedMethods.Count == 0 || engine.allowedMethods.CheckWildcards(fullName) == -1);
		}

		/// <summary>
		/// Same rule as IsMethodRestricted, applied to the property lists.
		/// </summary>
		private static bool IsPropertyRestricted(TemplateEngine engine, string fullName) {
			return engine.restrictedProperties != null && engine.restrictedProperties.Count > 0 && engine.restrictedProperties.CheckWildcards(fullName) != -1 && (engine.allowedProperties == null || engine.allowedProperties.Count == 0 || engine.allowedProperties.CheckWildcards(fullName) == -1);
		}

		/// <summary>
		/// Searches public methods by name, ignoring case; static methods are included only when
		/// includeStatic is set. A method with as many parameters as arguments is returned at once
		/// if each argument type equals its parameter type or the parameter is object. No widening
		/// or base-type matching happens, so an int argument does not match a long parameter.
		/// Failing that, the last method seen whose leading parameters match exactly and that
		/// reaches an object[] parameter before the arguments run out is kept as a params
		/// candidate, and its position is stored in paramsArrayIndex.
		/// </summary>
		private static MethodInfo FindMethod(Type type, string name, bool includeStatic, object[] arguments, Type[] argumentTypes, ref int paramsArrayIndex) {
			BindingFlags	bindingFlags;
			bindingFlags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public;
			if(includeStatic) {
				bindingFlags |= BindingFlags.Static;
			}
			MemberInfo[]	members = type.GetMember(name, MemberTypes.Method, bindingFlags);
			MethodInfo	paramsMethod = null;
            for (int index = 0; index < members.Length; index++) {
                MethodInfo	method = (MethodInfo) members[index];
				ParameterInfo[]	parameters = method.GetParameters();
				if(parameters.Length == arguments.Length) {
					int	paramIndex;
					for(paramIndex = 0; paramIndex < parameters.Length; paramIndex++) {
						if(argumentTypes[paramIndex].Equals(parameters[paramIndex].ParameterType) == false && parameters[paramIndex].ParameterType.Equals(typeof(object)) == false)
						{
							break;
						}
					}
					if(paramIndex == parameters.Length) {
						paramsArrayIndex = -1;
						return method;
					}
				}
				else {
					for(int paramIndex = 0; paramIndex < parameters.Length; paramIndex++) {
						if(paramIndex >= arguments.Length) {
							break;
						}
						if(parameters[paramIndex].ParameterType.Equals(typeof(object[]))) {
							paramsMethod = method;
							paramsArrayIndex = paramIndex;
							break;
						}
                        if (argumentTypes[paramIndex].Equals(parameters[paramIndex].ParameterType) == false) {
                            break;
                        }
                    }
				}
			}
			// Null when neither form matched.
			return paramsMethod;
		}

		/// <summary>
		/// Reshapes arguments for a params method. Arguments before ParamsArrayIndex stay in place,
		/// and all arguments from that index on are packed into one object[] placed last. With
		/// index 1 and the arguments (f, a, b), the call receives (f, [a, b]).
		/// </summary>
		private static object[] PackParamsArguments(MethodCacheEntry entry, object[] arguments) {
			if(entry.ParamsArrayIndex != -1) {
				object[]	packed = new object[entry.ParamsArrayIndex + 1];
				int	index;
				for(index = 0; index < entry.ParamsArrayIndex; index++) {
					packed[index] = arguments[index];
				}
				object[]	rest = new object[arguments.Length - entry.ParamsArrayIndex];
				int	restIndex = 0;
				for(int argIndex = entry.ParamsArrayIndex; argIndex < arguments.Length; argIndex++) {
					rest[restIndex++] = arguments[argIndex];
				}
				packed[index] = rest;
				arguments = packed;
			}
			return arguments;
		}

		/// <summary>
		/// Concatenates the argument type names with no separator to form the method cache key:
		/// (Int32, String) gives "System.Int32System.String".
		/// </summary>
		private static string GetTypeSignature(Type[] types) {
			StringBuilder	signature = new StringBuilder();
			for(int index = 0; index < types.Length; index++) {
				signature.Append(types[index].FullName);
			}
			return signature.ToString();
		}
		
		/// <summary>
		/// Calls a static method on a type given by name. An unresolved type returns null and
		/// leaves found as it was. Otherwise the restricted check runs, then a lookup in the cache
		/// keyed by name and argument signature, then FindMethod with static methods included, and
		/// finally Invoke with a null target.
		/// </summary>
		private static object InvokeMethod(TemplateEngine engine, string typeName, string methodName, object[] arguments, Type[] argumentTypes, ref bool found) {
			Type type = ResolveType(engine, typeName);
			if (type == null) return null;
			string fullName = type.FullName + "." + methodName;
			string key = fullName + "_" + GetTypeSignature(argumentTypes);
			if (IsMethodRestricted(engine, fullName)) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Method '{0}' is restricted.", fullName);
				found = true;
				return null;
			}
			MethodCacheEntry	entry;
			lock (methodCache) {
				// As with properties, a cached entry from a module of a different name is looked
				// up again.
				if (!methodCache.TryGetValue(key, out entry) || entry.Method.ReflectedType.Module.Name != type.Module.Name) {
					entry = new MethodCacheEntry();
					entry.Method = FindMethod(type, methodName, true, arguments, argumentTypes, ref entry.ParamsArrayIndex);
					if (entry.Method != null) {
						methodCache[key] = entry;
					}
				}
			}
			if (entry.Method != null) {
				found = true;
				// The entry stores only where the params array starts, so the arguments are packed
				// again on every call.
				arguments = PackParamsArguments(entry, arguments);
				return entry.Method.Invoke((object)null, arguments);
			}
			found = false;
			return null;
		}

		/// <summary>
		/// Same flow as the static overload, for a method on target's runtime type, with static
		/// methods left out of FindMethod.
		/// </summary>
		private static object InvokeMethod(TemplateEngine engine, object target, string methodName, object[] arguments, Type[] argumentTypes, ref bool found) {
			Type type = target.GetType();
			string fullName = type.FullName + "." + methodName;
			string key = fullName + "_" + GetTypeSignature(argumentTypes);
			if (IsMethodRestricted(engine, fullName)) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Method '{0}' is restricted.", fullName);
				found = true;
				return null;
			}
			MethodCacheEntry entry;
			lock (methodCache) {
				if (!methodCache.TryGetValue(key, out entry) || entry.Method.ReflectedType.Module.Name != type.Module.Name) {
					entry = new MethodCacheEntry();
					entry.Method = FindMethod(type, methodName, false, arguments, argumentTypes, ref entry.ParamsArrayIndex);
					if (entry.Method != null) {
						methodCache[key] = entry;
					}
				}
			}
			if (entry.Method != null) {
				found = true;
				arguments = PackParamsArguments(entry, arguments);
				object result = entry.Method.Invoke(target, arguments);
				return result;
			}
			found = false;
			return null;
		}

		//-------------------------------------------------------------------
		// C# methods for runtime functions begin at here
		//-------------------------------------------------------------------
		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int count) {
			// Checks only the argument count. On a mismatch it reports an error naming the
			// function and returns false, and callers then return an empty string.
			if(args.Length != count) {
				dt.ReportError(dt.currentExpression.get_Position(), dt.currentExpression.get_Line(), dt.currentExpression.get_Column(), "Passed {0} arguments but function {1} needs {2} arguments", args.Length, name, count);
				return false;
			}
			return true;
		}

		/// <summary>
		/// True when actual equals expected or expected is the immediate base type of actual.
		/// Deeper ancestors and interfaces do not count, so a string is compatible with object but
		/// an int is not, because its base type is ValueType.
		/// </summary>
		private static bool IsTypeCompatible(Type actual, Type expected) {
			if(actual.Equals(expected)) {
				return true;
			}
			if(actual.BaseType != null) {
				if(actual.BaseType.Equals(expected)) {
					return true;
				}
			}
			return false;
		}

		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int count, params Type[] types) {
			// Types are checked before the count. Each non-null entry in types is compared with
			// the matching non-null argument through IsTypeCompatible, and then the count must
			// equal count exactly. A null in types, or a null argument, skips the type check for
			// that position.
			for(int iterator = 0; iterator < types.Length && iterator < args.Length; iterator++) {
				Type type = types[iterator];
				if(type != null && args[iterator] != null && !IsTypeCompatible(args[iterator].GetType(), type)) {
					dt.ReportError(dt.currentExpression.get_Position(), dt.currentExpression.get_Line(), dt.currentExpression.get_Column(), "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", iterator + 1, name, args[iterator].GetType().FullName, types[iterator].FullName);
					return false;
				}
			}
			if(args.Length != count) {
				dt.ReportError(dt.currentExpression.get_Position(), dt.currentExpression.get_Line(), dt.currentExpression.get_Column(), "Passed {0} arguments but function {1} needs {2} arguments", args.Length, name, count);
				return false;
			}
			return true;
		}

		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int countFrom, int countTo) {
			// Inclusive range check: countFrom 2 and countTo 3 accept two or three arguments.
			if(args.Length < countFrom || args.Length > countTo) {
				dt.ReportError(dt.currentExpression.get_Position(), dt.currentExpression.get_Line(), dt.currentExpression.get_Column(), "Passed {0} arguments but function {1} needs {2}->{3} arguments", args.Length, name, countFrom, countTo);
				return false;
			}
			return true;
		}

		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int countFrom, int countTo, params Type[] types) {
			// Range variant with types; the checks run in the same order as the fixed-count
			// version.
			for(int iterator = 0; iterator < types.Length && iterator < args.Length; iterator++) {
				Type type = types[iterator];
				if(type != null && args[iterator] != null && !IsTypeCompatible(args[iterator].GetType(), type)) {
					dt.ReportError(dt.currentExpression.get_Position(), dt.currentExpression.get_Line(), dt.currentExpression.get_Column(), "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", iterator + 1, name, args[iterator].GetType().FullName, types[iterator].FullName);
					return false;
				}
			}
			if(args.Length < countFrom || args.Length > countTo) {
				dt.ReportError(dt.currentExpression.get_Position(), dt.currentExpression.get_Line(), dt.currentExpression.get_Column(), "Passed {0} arguments but function {1} needs {2}->{3} arguments", args.Length, name, countFrom, countTo);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the Type of a primitive or reference type.
		/// </summary>
		/// <param name="args">A required parameter, can be string, bool, int, float, double, char, byte, sbyte, short, ushort, uint, long, ulong or any valid class name with namespace.</param>
		/// <returns>The built-in .NET type</returns>
		private static object FnTypeOf(TemplateEngine engine, object[] args)
		{
			// Keyword names map through builtInTypes. Any other name goes to Type.GetType, which
			// needs a namespace-qualified name, returns null when the name is unknown, and does
			// not consult the using namespaces.
			if(!VerifyParameters(engine, "typeof", args, 1, typeof(string))) {
				return string.Empty;
			}
			// The static table is filled on the first call.
			if(builtInTypes == null)
			{
				builtInTypes = new Dictionary<string, Type>();
                builtInTypes.Add("string", typeof(string));
                builtInTypes.Add("bool", typeof(bool));
                builtInTypes.Add("char", typeof(char));
                builtInTypes.Add("byte", typeof(byte));
                builtInTypes.Add("sbyte", typeof(sbyte));
                builtInTypes.Add("double", typeof(double));
                builtInTypes.Add("float", typeof(float));
                builtInTypes.Add("int", typeof(int));
                builtInTypes.Add("long", typeof(long));
                builtInTypes.Add("short", typeof(short));
                builtInTypes.Add("uint", typeof(uint));
                builtInTypes.Add("ulong", typeof(ulong));
                builtInTypes.Add("ushort", typeof(ushort));
            }
			string val = args[0] as string;
			if (val != null)
			{
				if (builtInTypes.ContainsKey(val))
					return builtInTypes[val];
                return Type.GetType(val);
			}
			return null;
		}
        
		/// <summary>
		/// Get the directory of the template.
		/// </summary>
		/// <param name="args">[optional] A root directory to strip from the result. If omitted, <see cref="ComponentPro.TemplateEngine.RootTemplatePath" /> is used.</param>
		/// <returns>A string containing the directory name of the current template.</returns>
		private static object FnGetTemplateSourceDir(TemplateEngine engine, object[] args)
		{
			// Returns the current template's directory with a prefix removed when the prefix
			// matches, ignoring case: the argument if one is given, otherwise RootTemplatePath if
			// it is set. Backslashes in the remainder become forward slashes, so with root C:\Tpl
			// and directory C:\Tpl\sub\x the result is "/sub/x". Without a match, the directory is
			// returned unchanged.
			if(VerifyParameters(engine, "GetTemplateSourceDir", args, 0, 1, typeof(string)) == false) {
				return string.Empty;
			}
			if(args.Length == 0) {
				if(!string.IsNullOrEmpty(engine.rootTemplatePath)) {
					if(string.Compare(engine.currentTemplate.TemplateSourceDir, 0, engine.rootTemplatePath, 0, engine.rootTemplatePath.Length, true) == 0) {
						return engine.currentTemplate.TemplateSourceDir.Substring(engine.rootTemplatePath.Length).Replace('\\', '/');
					}
				}
			}
			else {
				string	root = (string) args[0];
				if(string.Compare(engine.currentTemplate.TemplateSourceDir, 0, root, 0, root.Length, true) == 0) {
					return engine.currentTemplate.TemplateSourceDir.Substring(root.Length).Replace('\\', '/');
				}
			}
			return engine.currentTemplate.TemplateSourceDir;
		}

		/// <summary>
		/// Adds a .NET namespace to the template engine.
		/// </summary>
		/// <param name="args">The namespace name to search the .NET class to use.</param>
		private static object FnUsing(TemplateEngine engine, object[] args)
		{
			// Adds a namespace for later type lookups; it stays on the engine after the run. The
			// empty string it returns writes nothing when the call is used as output.
			if(VerifyParameters(engine, "using", args, 1, typeof(string)) == false) {
				return string.Empty;
			}
			string	name = args[0] as string;
			if(string.IsNullOrEmpty(name)) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Parameter cannot be empty");
				return string.Empty;
			}
			engine.UsingNamespace(name);
			return string.Empty;
		}
		
		/// <summary>
		/// Determines whether an input string is empty or not.
		/// </summary>
		/// <param name="args">main object. It must be a System.String type object.</param>
		/// <returns>If the given input is a null reference or empty then true is returned.</returns>
		private static object FnIsEmpty(TemplateEngine engine, object[] args)
		{
			// A non-string argument fails VerifyParameters, so only strings and null reach the
			// test, and null counts as empty.
			if(VerifyParameters(engine, "IsEmpty", args, 1, typeof(string)) == false) {
				return string.Empty;
			}
			string	text = args[0] as string;
			return string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// Determines whether an input string is not empty.
		/// </summary>
		/// <param name="args">main object. It must be a System.String type object.</param>
		/// <returns>If the given input is neither a null reference nor empty then true is returned.</returns>
		private static object FnIsNotEmpty(TemplateEngine engine, object[] args)
		{
			if(VerifyParameters(engine, "IsNotEmpty", args, 1, typeof(string)) == false) {
				return string.Empty;
			}
			string	text = args[0] as string;
			return !string.IsNullOrEmpty(text);
		}
		
		/// <summary>
		/// Determines that whether the the given integer number is even number or not.
		/// </summary>
		/// <param name="args">Required parameter, expected to be a number type, such as System.Int16, System.Int32, System.Long and so on.</param>
		/// <returns>If the result is true then the input is an even number, false is returned otherwise.</returns>
		private static object FnEven(TemplateEngine engine, object[] args)
		{
			// Uses Convert.ToInt32, so 4.0 and "6" work as well, and a non-numeric string is
			// reported. On an error it returns an empty string instead of a bool.
			if(VerifyParameters(engine, "Even", args, 1) == false) {
				return string.Empty;
			}
			try {
				return Convert.ToInt32(args[0]) % 2 == 0;
			}
			catch(FormatException) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Parameter '{0}' cannot be converted to int type", args[0].ToString());
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Determines that whether the the given integer number is odd number or not.
		/// </summary>
		/// <param name="args">Required parameter, expected to be a number type, such as System.Int16, System.Int32, System.Long and so on.</param>
		/// <returns>If the result is true then the input is an odd number, false is returned otherwise.</returns>
		private static object FnOdd(TemplateEngine engine, object[] args)
		{
			// Mirror of Even. A negative odd number leaves a remainder of -1, which is still not
			// zero, so -3 counts as odd.
			if(VerifyParameters(engine, "Odd", args, 1) == false) {
				return string.Empty;
			}
			try {
				return Convert.ToInt32(args[0]) % 2 != 0;
			}
			catch(FormatException) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Parameter '{0}' cannot be converted to int type", args[0].ToString());
				return string.Empty;
			}
		}

		/// <summary>
		/// Converts an input to its lower-case format.
		/// </summary>
		/// <param name="args">main object. The input. It can be either a string or another object which calls ToString() method.</param>
		/// <returns>If the given input is a null references then an empty string is returned otherwise returns the lower-case result.</returns>
		private static object FnLower(TemplateEngine engine, object[] args)
		{
			// A null argument yields an empty string. ToLower uses the current culture.
			if(VerifyParameters(engine, "Lower", args, 1, typeof(string)) == false) {
				return string.Empty;
			}
			object	input = args[0];
			if(input == null) {
				return string.Empty;
			}
			string o = input as string;
			if(o != null) {
				return o.ToLower();
			}
			return input.ToString().ToLower();
		}
		
		/// <summary>
		/// Converts an input to its upper-case format.
		/// </summary>
		/// <param name="args">main object. The input. It can be either a string or another object which calls ToString() method.</param>
		/// <returns>If the given input is a null references then an empty string is returned otherwise returns the upper-case result.</returns>
		private static object FnUpper(TemplateEngine engine, object[] args)
		{
			// A null argument yields an empty string. ToUpper uses the current culture.
			if(VerifyParameters(engine, "Upper", args, 1, typeof(string)) == false) {
				return string.Empty;
			}
			object	input = args[0];
			if(input == null) {
				return string.Empty;
			}
			string v = input as string;
			if(v != null) {
				return v.ToUpper();
			}
			return input.ToString().ToUpper();
		}

		/// <summary>
		/// Appends the padding once per missing character, so a multi-character padding overshoots
		/// the length: "ab" to 4 with "xy" gives "abxyxy". Text already at or beyond the length is
		/// returned as it is.
		/// </summary>
		private static string PadRightString(string text, int length, string padding) {
			if(text.Length < length) {
				StringBuilder	result = new StringBuilder(text);
				for(int index = 0; index < length - text.Length; index++) {
					result.Append(padding);
				}
				return result.ToString();
			}
			return text;
		}

		/// <summary>
		/// Inserts the padding at the front once per missing character: "7" to 3 with "0" gives
		/// "007".
		/// </summary>
		private static string PadLeftString(string text, int length, string padding) {
			if(text.Length < length) {
				StringBuilder	result = new StringBuilder(text);
				for(int index = 0; index < length - text.Length; index++) {
					result.Insert(0, padding);
				}
				return result.ToString();
			}
			return text;
		}

		/// <summary>
		/// Converts all of the input characters to right align. The default padding string if empty space, otherwise it is the third parameter.
		/// </summary>
		/// <param name="args">The input (a string or another object which calls ToString() method), the wanted max padding length and an optional padding string.</param>
		/// <returns>If the given input is a null references then an empty string is returned otherwise returns the result.</returns>
		private static object FnPadLeft(TemplateEngine engine, object[] args)
		{
			// Takes the input, a length and an optional padding string. A non-string input is
			// turned into text with ToString, so PadLeft(5, 3, "0") gives "005".
			if(VerifyParameters(engine, "PadLeft", args, 2, 3) == false) {
				return string.Empty;
			}
			object	input = args[0];
			if(input == null) {
				return string.Empty;
			}
			int maxLength;
			try {
				maxLength = Convert.ToInt32(args[1]);
			}
			catch(FormatException) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Parameter '{0}' cannot be converted to int type", args[1].ToString());
				return string.Empty;
			}
			string paddingString;
			if(args.Length == 3) {
				paddingString = args[2].ToString();
			}
			else {
				paddingString = " ";
			}
			string va = input as string;
			if(va != null) {
				return PadLeftString(va, maxLength, paddingString);
			}
			return PadLeftString(input.ToString(), maxLength, paddingString);
		}

		/// <summary>
		/// Converts all of the input characters to left align. The default padding string if empty space, otherwise it is the third parameter.
		/// </summary>
		/// <param name="args">The input (a string or another object which calls ToString() method), the wanted max padding length and an optional padding string.</param>
		/// <returns>If the given input is a null references then an empty string is returned otherwise returns the result.</returns>
		private static object FnPadRight(TemplateEngine engine, object[] args)
		{
			// Same arguments as PadLeft, padding at the end: PadRight("ab", 4) gives "ab  ".
			if(VerifyParameters(engine, "PadRight", args, 2, 3) == false) {
				return string.Empty;
			}
			object	input = args[0];
			if(input == null) {
				return string.Empty;
			}
			int maxLength;
			try {
				maxLength = Convert.ToInt32(args[1]);
			}
			catch(FormatException) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Parameter '{0}' cannot be converted to int type", args[1].ToString());
				return string.Empty;
			}
			string paddingString;
			if(args.Length == 3) {
				paddingString = args[2].ToString();
			}
			else {
				paddingString = " ";
			}
			string va = input as string;
			if(va != null) {
				return PadRightString(va, maxLength, paddingString);
			}
			return PadRightString(input.ToString(), maxLength, paddingString);
		}

		/// <summary>
		/// Determines that whether the given variable name is defined or not.
		/// </summary>
		/// <param name="args">The variable name. This requires a string.</param>
		/// <returns>If the given variable is defined return true, false otherwise.</returns>
		private static object FnIsDefined(TemplateEngine engine, object[] args)
		{
			// Tests values directly, so built-ins such as "null" and "true" count as defined, and
			// a name removed through SetValue with null does not.
			if(VerifyParameters(engine, "IsDefined", args, 1, typeof(string)) == false) {
				return string.Empty;
			}
			return engine.values.ContainsKey((string) args[0]);
		}

		/// <summary>
		/// Compares two specified System.String objects.
		/// </summary>
		/// <param name="args">The two strings to compare and an optional flag whether case is ignored in the comparison (default is 'true').</param>
		/// <returns>A 32-bit signed integer that indicates the lexical relationship between the two comparands.
		/// Value: Condition:
		/// - Less than zero strA is less than strB.
		/// - Zero - strA equals strB.
		/// - Greater than zero - strA is greater than strB.
		/// </returns>
		private static object FnCompareString(TemplateEngine engine, object[] args)
		{
			// The optional third argument selects case-insensitive comparison and defaults to
			// true, so CompareString("a", "A") gives 0.
			if(VerifyParameters(engine, "CompareString", args, 2, 3, typeof(string), typeof(string), typeof(bool)) == false) {
				return string.Empty;
			}
			bool ignoreCase = args.Length == 3 ? (bool) args[2] : true;
			return string.Compare((string) args[0], (string) args[1], ignoreCase);
		}

		/// <summary>
		/// Needs exactly two arguments. An IFormattable first argument is formatted with the second
		/// as its format string, so 3.5 with "0.00" gives "3.50" in a culture that uses '.' as the
		/// decimal separator. A string first argument is used as a composite format with the second
		/// argument as its only item: "Hi {0}" with "x" gives "Hi x". Null gives "&lt;null&gt;",
		/// and anything else gives its ToString.
		/// </summary>
		private static object FnFormat(TemplateEngine engine, object[] args) {
			if(VerifyParameters(engine, "Format", args, 2) == false) {
				return string.Empty;
			}
			string	format = args[1].ToString();
			object	input = args[0];
			IFormattable formattable = input as IFormattable;
			if(formattable != null) {
				return formattable.ToString(format, null);
			}
			string	text = input as string;
			if(text != null) {
				object[]	formatArgs = new object[args.Length - 1];
				Array.Copy(args, 1, formatArgs, 0, formatArgs.Length);
				return string.Format(text, formatArgs);
			}
			if(input == null) {
				return "<null>";
			}
			return input.ToString();
		}

		/// <summary>
		/// Returns the length of the given string.
		/// </summary>
		/// <param name="args">The string to get its length, the string cannot be null.</param>
		/// <returns>An integer indicating the length of the given string.</returns>
		private static object FnStrLen(TemplateEngine engine, object[] args)
		{
			// A non-string argument fails the type check. The argument must not be null, because
			// its Length is read directly.
			if(VerifyParameters(engine, "StrLen", args, 1, typeof(string)) == false) {
				return string.Empty;
			}
			return ((string) args[0]).Length;
		}

		/// <summary>
		/// Returns the number of items of a collection or the length of a string.
		/// </summary>
		/// <param name="args">A collection, list, dictionary or string.</param>
		/// <returns>An integer indicating the count of the given collection, or 0 for other types.</returns>
		private static object FnLen(TemplateEngine engine, object[] args)
		{
			// ICollection is tested first. A string gives its length, and any other value, null
			// included, gives 0.
			if(VerifyParameters(engine, "Len", args, 1) == false) {
				return string.Empty;
			}
			object	input = args[0];
			ICollection collection = input as ICollection;
			if(collection != null) {
				return collection.Count;
			}
			IList list = input as IList;
			if(list != null) {
				return list.Count;
			}
			IDictionary dictionary = input as IDictionary;
			if(dictionary != null) {
				return dictionary.Count;
			}
			string	text = input as string;
			if(text != null) {
				return text.Length;
			}
			return 0;
		}
		
		/// <summary>
		/// Converts any input to int type.
		/// </summary>
		/// <param name="args">The input to convert int type.</param>
		/// <returns>A converted integer number from the given parameter.</returns>
		private static object FnToInt(TemplateEngine engine, object[] args)
		{
			// Convert.ToInt32 rounds halfway values to the even neighbour, so 2.5 gives 2 and 3.5
			// gives 4.
			if(VerifyParameters(engine, "ToInt", args, 1) == false) {
				return string.Empty;
			}
			return Convert.ToInt32(args[0]);
		}

		/// <summary>
		/// Converts any input to float type.
		/// </summary>
		/// <param name="args">The input to convert float type.</param>
		/// <returns>A converted float number from the given parameter.</returns>
		private static object FnToFloat(TemplateEngine engine, object[] args)
		{
			// Converts with Convert.ToSingle, so "1.5" or 2 both become a float.
			if(VerifyParameters(engine, "ToFloat", args, 1) == false) {
				return string.Empty;
			}
			return Convert.ToSingle(args[0]);
		}

		/// <summary>
		/// Converts any input to Double type.
		/// </summary>
		/// <param name="args">The input to convert Double type.</param>
		/// <returns>A converted Double number from the given parameter.</returns>
		private static object FnToDouble(TemplateEngine engine, object[] args)
		{
			if(VerifyParameters(engine, "ToDouble", args, 1) == false) {
				return string.Empty;
			}
			return Convert.ToDouble(args[0]);
		}

		/// <summary>
		/// Creates a fixed array to be used by the templating engine.
		/// </summary>
		private static object FnNewFixedArray(TemplateEngine engine, object[] args)
		{
			// Expects a Type, for example from typeof, and an int length, and returns a new array
			// of that element type filled with default values. NewFixedArray(typeof("int"), 3)
			// gives an int[] of three zeros.
			if(!(args[0] is Type)) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "NewFixedArray", args[0].GetType().FullName, "System.Type");
				return string.Empty;
			}
			if(!(args[1] is int)) {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 2, "NewFixedArray", args[1].GetType().FullName, "System.Int");
				return string.Empty;
			}
			return Array.CreateInstance((Type) args[0], (int) args[1]);
		}

		/// <summary>
		/// Returns a new list with all non-null items of the collection passed as the first parameter.
		/// The items are not copied, they are added by their references.
		/// </summary>
		/// <param name="args">The collection to be stripped.</param>
		/// <returns>The new ArrayList with all non-null items from the first parameter.</returns>
		private static object FnStrip(TemplateEngine engine, object[] args)
		{
			// Copies references to the non-null items into a new ArrayList: [1, null, 2] gives [1,
			// 2]. A dictionary contributes its values, not its keys. A non-collection input gives
			// null.
			if(VerifyParameters(engine, "Strip", args, 1) == false) {
				return string.Empty;
			}
			ArrayList	result = new ArrayList();
			object	input = args[0];
			IList list = input as IList;
			if(list != null) {
				for(int index = 0; index < list.Count; index++) {
					object	item = list[index];
					if(item != null) {
						result.Add(item);
					}
				}
				return result;
			}
			IDictionary dictionary = input as IDictionary;
			if(dictionary != null) {
				foreach (object item in dictionary.Values) {
					if(item != null) {
						result.Add(item);
					}
				}
				return result;
			}
			ICollection collection = input as ICollection;
			if(collection != null) {
				foreach (object item in collection) {
					if(item != null) {
						result.Add(item);
					}
				}
				return result;
			}
			return null;
		}
		
		/// <summary>
		/// Write a separated array to the output.
		/// </summary>
		/// <param name="args">The collection to be written, the separator written between items and an optional string written in the case an item is null.</param>
		/// <returns>An empty string is always returned.</returns>
		private static object FnWriteArraySeparator(TemplateEngine engine, object[] args)
		{
			// Writes each item's ToString straight to the output, with the separator between items
			// and none after the last, counted against collection.Count. [1, 2, 3] with ", "
			// writes "1, 2, 3". Null items are written as "<null>", or as the optional third
			// argument when one is given.
			if(VerifyParameters(engine, "WriteArraySeparator", args, 2, 3, null, typeof(string), typeof(string)) == false) {
				return string.Empty;
			}
			object	input = args[0];
			ICollection collection = input as ICollection;
			if(collection != null) {
				if(args.Length == 2) {
					string	separator = args[1] as string;
					int	count = collection.Count;
					int	written = 0;
					foreach (object item in collection) {
						if(item != null) {
							engine.outputWriter.Write(item.ToString());
						}
						else {
							engine.outputWriter.Write("<null>");
						}
						if((++written) < count){
							engine.outputWriter.Write(separator);
						}
					}
				}
				else {
					string	separator = args[1] as string;
					string	nullText = args[2] as string;
					int	count = collection.Count;
					int	written = 0;
					foreach (object item in collection) {
						if(item != null) {
							engine.outputWriter.Write(item.ToString());
						}
						else {
							engine.outputWriter.Write(nullText);
						}
						if((++written) < count){
							engine.outputWriter.Write(separator);
						}
					}
				}
			}
			else {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "WriteArraySeparator", args[0].GetType().FullName, "ICollection");
				return string.Empty;
			}
			return string.Empty;
		}

		/// <summary>
		/// Outputs all the entries of the given array.
		/// </summary>
		/// <param name="args">The collection to be written, the element variable name and the template text run for each element.</param>
		/// <returns>An empty string is always returned.</returns>
		private static object FnWriteArray(TemplateEngine engine, object[] args) {
			// Runs a template snippet once per item, with the item bound to the named variable.
			// The variable's previous value is saved first and restored at the end, or the
			// variable is removed if it had none, because SetValue with null removes.
			if(VerifyParameters(engine, "WriteArray", args, 3, 3, null, typeof(string), typeof(string)) == false) {
				return string.Empty;
			}
			object	input = args[0];
			ICollection collection = input as ICollection;
			if(collection != null) {
				string	itemName = args[1] as string;
				string	templateText = args[2] as string;
				object	previousValue = engine.GetValue(itemName);
				// The snippet's name combines "__", the current template name and the call's line
				// and column. It also serves as the cache key, so a host cache can reuse the parse
				// for each call site.
				string	cacheKey = string.Format("__{0}.{1}.{2}", engine.currentTemplate.Name, engine.currentExpression.get_Line(), engine.currentExpression.get_Column());
				Template	template = null;
				if(engine.loadFromCacheHandler != null) {
					TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(cacheKey);
					engine.loadFromCacheHandler(engine, cacheArgs);
					template = cacheArgs.CacheData as Template;
				}
				if(template == null) {
					c_ba	parser = new c_ba(engine.settings, cacheKey, null, new UltimateStringCollection(), templateText);
					try {
						template = parser.c_8c7bd8b1();
					}
					catch (TemplateEngineException ex) {
						engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Error calling '{0}', an exception has thrown: '{1}'", templateText, ex.Message);
						return string.Empty;
					}
					if(engine.saveToCacheHandler != null) {
						TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(cacheKey, template);
						engine.saveToCacheHandler(engine, cacheArgs);
					}
				}
				// The snippet's elements run directly through elementProcessors, so break and
				// continue results inside it do not stop the iteration. Unless a loop is running,
				// SetValue's type check applies to each item.
				foreach (object item in collection) {
					engine.SetValue(itemName, item);
					for (int index = 0; index < template.get_Elements().Count; index++) {
						c_p	child = template.get_Elements()[index];
						elementProcessors[(int) child.get_Type()].Invoke(engine, child);
					}
				}
				engine.SetValue(itemName, previousValue);
				return string.Empty;
			}
			else {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "WriteArray", args[0].GetType().FullName, "ICollection");
				return string.Empty;
			}
		}

		/// <summary>
		/// Outputs all the entries of the given dictionary.
		/// </summary>
		/// <param name="args">An IDictionary object, the key variable name, the value variable name and the template text run for each pair.</param>
		/// <returns>An empty string is always returned.</returns>
		private static object FnWriteDictionary(TemplateEngine engine, object[] args) {
			// Same pattern as WriteArray, with two variables bound to each entry's key and value;
			// both are restored afterwards. It needs exactly four arguments, the last three of
			// them strings.
			if(VerifyParameters(engine, "WriteDictionary", args, 4, new Type [] {null, typeof(string), typeof(string), typeof(string)}) == false) {
				return string.Empty;
			}
			object	input = args[0];
			IDictionary dictionary = input as IDictionary;
			if(dictionary != null) {
				string	keyName = (string) args[1];
				string	valueName = (string) args[2];
				string	templateText = (string) args[3];
				object	previousKey = engine.GetValue(keyName);
				object	previousValue = engine.GetValue(valueName);
				string	cacheKey = string.Format("__{0}.{1}.{2}", engine.currentTemplate.Name, engine.currentExpression.get_Line(), engine.currentExpression.get_Column());
				Template	template = null;
				if(engine.loadFromCacheHandler != null) {
					TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(cacheKey);
					engine.loadFromCacheHandler(engine, cacheArgs);
					template = cacheArgs.CacheData as Template;
				}
				if(template == null) {
					c_ba	parser = new c_ba(engine.settings, cacheKey, null, new UltimateStringCollection(), templateText);
					try {
						template = parser.c_8c7bd8b1();
					}
					catch (TemplateEngineException ex) {
						engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Error calling '{0}', an exception has thrown: '{1}'", templateText, ex.Message);
						return string.Empty;
					}
					if(engine.saveToCacheHandler != null) {
						TemplateEngineCacheEventArgs	cacheArgs = new TemplateEngineCacheEventArgs(cacheKey, template);
						engine.saveToCacheHandler(engine, cacheArgs);
					}
				}
				foreach (DictionaryEntry valuePair in dictionary) {
					engine.SetValue(keyName, valuePair.Key);
					engine.SetValue(valueName, valuePair.Value);
					for (int index = 0; index < template.get_Elements().Count; index++) {
						c_p	child = template.get_Elements()[index];
						elementProcessors[(int) child.get_Type()].Invoke(engine, child);
					}
				}
				engine.SetValue(keyName, previousKey);
				engine.SetValue(valueName, previousValue);
				return string.Empty;
			}
			else {
				engine.ReportError(engine.currentExpression.get_Position(), engine.currentExpression.get_Line(), engine.currentExpression.get_Column(), "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "WriteDictionary", args[0].GetType().FullName, "IDictionary");
				return string.Empty;
			}
		}
		
		// Template process methods
		
		private int ProcessElements(List<c_p> elements)
		{
			// Runs the elements in order and stops at the first nonzero result, passing it up: 1
			// for continue and 2 for break. Loop processors act on it, while blocks, if branches
			// and template calls return it unchanged to their own callers.
			for(int iterator = 0; iterator < elements.Count; iterator++) {
				c_p	valueElement = elements[iterator];
				int	valueResult = elementProcessors[(int) valueElement.get_Type()].Invoke(this, valueElement);
				if(valueResult > 0) {
					return valueResult;
				}
			}
			return 0;
		}

		private delegate int ElementProcessor(TemplateEngine engine, c_p element);
		
		/// <summary>
		/// Writes literal text; a null data field writes nothing.
		/// </summary>
		private static int ProcessText(TemplateEngine engine, c_p element)
		{
			c_bc	text = (c_bc) element;
			if(text.get_Data() != null) {
				engine.outputWriter.Write(text.get_Data());
			}
			return 0;
		}

		private static int ProcessBlock(TemplateEngine engine, c_p element)
		{
			return engine.ProcessElements(((c_bd) element).get_InnerElements());
		}

		/// <summary>
		/// The false case is a single element, dispatched through the processor table by its type,
		/// and its result is returned as is.
		/// </summary>
		private static int ProcessIf(TemplateEngine engine, c_p element)
		{
			c_ca	ifElement = (c_ca) element;
			object	condition = engine.Evaluate(ifElement.get_Condition());
			if(c_d.c_a74ac658(condition)) {
				return engine.ProcessElements(ifElement.get_InnerElements());
			}
			if(ifElement.get_FalseCase() != null) {
				return elementProcessors[(int) ifElement.get_FalseCase().get_Type()].Invoke(engine, ifElement.get_FalseCase());
			}
			return 0;
		}
		
		/// <summary>
		/// A bare variable node sets that variable to the zero value of its declared type, such as
		/// 0 for c_i.c or an empty string for c_i.n, which also fixes its recorded type in
		/// valueTypes. Any other expression is evaluated for its side effects, and the result is
		/// discarded.
		/// </summary>
		private static int ProcessStatement(TemplateEngine engine, c_p element)
		{
			c_cf	statement = (c_cf) element;
			if(statement.get_Expression().get_ExpressionType() == c_o.i) {
				c_cd	variable = (c_cd) statement.get_Expression();
				switch (variable.get_BuiltinType()) {
					case c_i.n:
						engine.SetValue(variable.get_Id(), string.Empty);
						break;
					case c_i.e:
						engine.SetValue(variable.get_Id(), false);
						break;
					case c_i.d:
						engine.SetValue(variable.get_Id(), '\0');
						break;
					case c_i.b:
						engine.SetValue(variable.get_Id(), 0d);
						break;
					case c_i.a:
						engine.SetValue(variable.get_Id(), 0f);
						break;
					case c_i.c:
						engine.SetValue(variable.get_Id(), 0);
						break;
					case c_i.f:
						engine.SetValue(variable.get_Id(), 0L);
						break;
					case c_i.g:
						engine.SetValue(variable.get_Id(), (short) 0);
						break;
					case c_i.h:
						engine.SetValue(variable.get_Id(), 0U);
						break;
					case c_i.i:
						engine.SetValue(variable.get_Id(), 0UL);
						break;
					case c_i.j:
						engine.SetValue(variable.get_Id(), (ushort) 0);
						break;
					case c_i.k:
						engine.SetValue(variable.get_Id(), (byte) 0);
						break;
					case c_i.l:
						engine.SetValue(variable.get_Id(), (sbyte) 0);
						break;
					case c_i.m:
						engine.ReportError(statement.get_Position(), statement.get_Line(), statement.get_Column(), "The name '{0}' does not exist", variable.get_Id());
						break;
				}
            }
            else {
                engine.Evaluate(statement.get_Expression());
			}
			return 0;
		}

		/// <summary>
		/// Writes the evaluated value with TextWriter.Write; null is written as "&lt;null&gt;".
		/// </summary>
		private static int ProcessExpressionOutput(TemplateEngine engine, c_p element)
		{
			object	value = engine.Evaluate((c_bb) element);
			if(value == null) {
				engine.outputWriter.Write("<null>");
			}
			else {
				engine.outputWriter.Write(value);
			}
			return 0;
		}

		/// <summary>
		/// Returns 2, which every loop processor treats as break.
		/// </summary>
		private static int ProcessBreak(TemplateEngine engine, c_p element)
		{
			return 2;
		}

		/// <summary>
		/// Returns 1. ProcessElements stops the current body there, and the loops go on to their
		/// next pass.
		/// </summary>
		private static int ProcessContinue(TemplateEngine engine, c_p element)
		{
			// Continue
			return 1;
		}
		
		/// <summary>
		/// Iterates any IEnumerable, binding each item to the loop variable and, if one is named,
		/// its zero-based position to the index variable. _IsFirst starts true and _IsLast false;
		/// for a counted collection _IsLast becomes true on the item at Count - 1. With three items
		/// the flags read (true, false), (false, false), (false, true). Without a count, lastIndex
		/// is -1 and _IsLast stays false. Afterwards every touched variable gets its previous value
		/// back, or is removed if it had none.
		/// </summary>
		private static int ProcessForEach(TemplateEngine engine, c_p element)
		{
			c_bx	forEach = (c_bx) element;
			IEnumerable	enumerable = engine.Evaluate(forEach.get_ColExpression()) as IEnumerable;
			if(enumerable == null) {
				engine.ReportError(forEach.get_Position(), forEach.get_Line(), forEach.get_Column(), "Cannot enumerate the given collection. It must be enumerable");
				return 0;
			}
			ICollection	collection = enumerable as ICollection;
			IList	list = enumerable as IList;
			int	lastIndex;
			if(collection != null) {
				lastIndex = collection.Count - 1;
			}
			else if (list != null) {
				lastIndex = list.Count - 1;
			} else {
				lastIndex = -1;
			}
			string	varName = forEach.get_VarName();
			string	indexVarName = forEach.get_IndexVarName();
			IEnumerator	enumerator = enumerable.GetEnumerator();
			int	position = 0;
			object	previousIndex = indexVarName != null ? engine.GetValue(indexVarName) : null;
			object	previousValue = engine.GetValue(varName);
			object	previousIsFirst = engine.GetValue(IsFirstVariable);
			object	previousIsLast = engine.GetValue(IsLastVariable);
			engine.SetValue(IsFirstVariable, true);
			engine.SetValue(IsLastVariable, false);
			// While inLoop is set, the loop variable can take items of differing types without
			// SetValue's type check.
			engine.inLoop = true;
			while(enumerator.MoveNext()) {
				if(position == lastIndex) {
					engine.SetValue(IsLastVariable, true);
					engine.SetValue(IsFirstVariable, position == 0);
				}
				else if (position > 0) {
					engine.SetValue(IsLastVariable, false);
					engine.SetValue(IsFirstVariable, false);
				}
				object	item = enumerator.Current;
				engine.SetValue(varName, item);
				if(indexVarName != null) {
					engine.SetValue(indexVarName, position);
				}
				// Only a break result ends the loop early; a continue result has already cut the
				// body short, and the loop moves on.
				if(engine.ProcessElements(forEach.get_InnerElements()) == 2) {
					break;
				}
				++position;
			}
			engine.inLoop = false;
			engine.SetValue(IsFirstVariable, previousIsFirst);
			engine.SetValue(IsLastVariable, previousIsLast);
			if(indexVarName != null) {
				engine.SetValue(indexVarName, previousIndex);
			}
			engine.SetValue(varName, previousValue);
			return 0;
		}
		
		/// <summary>
		/// The condition is evaluated before each pass, and the body runs until the condition is
		/// false or a break result comes back.
		/// </summary>
		private static int ProcessWhile(TemplateEngine engine, c_p element)
		{
			c_ck	whileElement = (c_ck) element;
			engine.inLoop = true;
			while(c_d.c_a74ac658(engine.Evaluate(whileElement.get_Condition()))) {
				int	result = engine.ProcessElements(whileElement.get_InnerElements());
				if(result == 2) {
					break;
				}
			}
			engine.inLoop = false;
			return 0;
		}
		/// <summary>
		/// The body runs once before the first condition test.
		/// </summary>
		private static int ProcessDoWhile(TemplateEngine engine, c_p element)
		{
			c_bu	doWhile = (c_bu) element;
			engine.inLoop = true;
			int	result;
			do {
				result = engine.ProcessElements(doWhile.get_InnerElements());
				if(result == 2) {
					break;
				}
            }
            while (c_d.c_a74ac658(engine.Evaluate(doWhile.get_Condition())));
			engine.inLoop = false;
			return 0;
		}

		/// <summary>
		/// Counts an int index from 'from' to 'to' inclusive, so 1 to 3 runs three times and 3 to 1
		/// not at all. Both bounds are evaluated once, before the loop. _IsFirst and _IsLast follow
		/// the same pattern as in ProcessForEach, judged by comparing the index with start and end.
		/// </summary>
		private static int ProcessFor(TemplateEngine engine, c_p element)
		{
			c_by	forElement = (c_by) element;
			object	from = engine.Evaluate(forElement.get_From());
			object	to = engine.Evaluate(forElement.get_To());
			if(!(from is int)) {
				engine.ReportError(forElement.get_Position(), forElement.get_Line(), forElement.get_Column(), "Invalid 'from' expression, it must be an integer");
				return 0;
			}
			if(!(to is int)) {
				engine.ReportError(forElement.get_Position(), forElement.get_Line(), forElement.get_Column(), "Invalid 'to' expression, it must be an integer");
				return 0;
			}
			string	indexVarName = forElement.get_IndexVarName();
			// The previous index and flag values are saved here and restored after the loop. A
			// null previous value removes the variable.
			object	previousIndex = engine.GetValue(indexVarName);
			object	previousIsFirst = engine.GetValue(IsFirstVariable);
			object	previousIsLast = engine.GetValue(IsLastVariable);
			int	start = (int) from;
			int	end = (int) to;
			engine.SetValue(IsFirstVariable, true);
			engine.SetValue(IsLastVariable, false);
			engine.inLoop = true;
			for(int index = start; index <= end; index++) {
				if(index == end) {
					engine.SetValue(IsLastVariable, true);
					engine.SetValue(IsFirstVariable, index == start);
				}
				else if (index > start) {
					engine.SetValue(IsLastVariable, false);
					engine.SetValue(IsFirstVariable, false);
				}
				engine.SetValue(indexVarName, index);
				int	result = engine.ProcessElements(forElement.get_InnerElements());
				if(result == 2) {
					break;
				}
			}
			engine.inLoop = false;
			engine.SetValue(indexVarName, previousIndex);
			engine.SetValue(IsFirstVariable, previousIsFirst);
			engine.SetValue(IsLastVariable, previousIsLast);
			return 0;
		}
		
		private static int ProcessNoOperation(TemplateEngine engine, c_p element)
		{
			return 0;
		}
		
		/// <summary>
		/// The call's expressions are evaluated first and their results discarded, so only their
		/// side effects, such as assignments to variables, carry over before GetMissingParameters
		/// checks values. Missing required parameters are reported, but the template still runs.
		/// The callee's result code is returned, so a break inside it reaches an enclosing loop of
		/// the caller.
		/// </summary>
		private static int ProcessTemplateCall(TemplateEngine engine, c_p element)
		{
			c_ci	call = (c_ci) element;
			for(int index = 0; index < call.get_Expressions().Count; index++) {
				engine.Evaluate(call.get_Expressions()[index]);
			}
			Template	template = engine.FindTemplate(call.get_Name());
			if(template != null) {
				string	missing = engine.GetMissingParameters(template);
				if(missing.Length > 0) {
					engine.ReportError(element.get_Position(), element.get_Line(), element.get_Column(), "The following required parameters for template '{0}' are not set: '{1}'.", call.get_Name(), missing);
				}
				return engine.ProcessElements(template.get_Elements());
			}
			engine.ReportError(element.get_Position(), element.get_Line(), element.get_Column(), "Template '{0}' not found or body is not defined", call.get_Name());
			return 0;
		}

		/// <summary>
		/// Loads an included file once per include name into the current template's Templates
		/// table; later runs of the same include find the name and skip loading. A path counts as
		/// relative unless it starts with a slash or backslash, has ':' as its second character, or
		/// has a backslash as its third. A relative path is joined to TemplateSourceDir with
		/// backslashes, so "sub/a.tpl" becomes the directory plus "\sub\a.tpl". Names of three
		/// characters or fewer are never joined.
		/// </summary>
		private static int ProcessInclude(TemplateEngine engine, c_p element)
		{
			c_bm	include = (c_bm) element;
			if(!engine.currentTemplate.Templates.ContainsKey(include.get_Name())) {
				string	fileName = engine.Evaluate(include.get_FileNameExp()).ToString();
				if(fileName.Length > 3 && fileName[0] != '\\' && fileName[0] != '/' && fileName[1] != ':' && fileName[2] != '\\') {
					fileName = engine.currentTemplate.TemplateSourceDir + "\\" + fileName.Replace('/', '\\');
				}
				// The included template is parsed with mainTemplate as its parent, whichever
				// template holds the include.
				Template	template = engine.LoadTemplateFile(include.get_Name(), engine.mainTemplate, fileName);
				engine.currentTemplate.Templates.Add(include.get_Name(), template);
			}
			return 0;
		}
		
		/// <summary>
		/// Run the template engine and it executes the loaded main template then writes the result into the given output stream.
		/// </summary>
		/// <param name="writer">A <see cref="System.IO.TextWriter" /> object to write the output to.</param>
		public void Run(TextWriter writer) {
			// Runs mainTemplate into the given writer, and errors are written into that same
			// writer. Results of top-level elements are ignored, so a break or continue outside a
			// loop ends only the element that produced it. Required parameters are not checked
			// here, unlike in the overloads that take a template or a name.
			if(writer == null) {
				throw new ArgumentNullException("writer");
			}
            LicenseManager.c_d9a0e5d3("ComponentPro.TemplateEngine");
            outputWriter = writer;
			currentTemplate = mainTemplate;
			for(int iterator = 0; iterator < currentTemplate.get_Elements().Count; iterator++) {
				c_p	valueElement = currentTemplate.get_Elements()[iterator];
				elementProcessors[(int) valueElement.get_Type()].Invoke(this, valueElement);
			}
			// Once the writer is cleared, ReportError throws again outside a run. Clearing
			// currentExpression drops the last evaluated node.
			outputWriter = null;
			currentExpression = null;
		}

		/// <summary>
		/// Run the given template in the template engine and returns the result.
		/// </summary>
		/// <param name="tpl">A template to use in execution.</param>
		/// <returns>An output string if template execution is succeeded. </returns>
		public string Run(Template tpl) {
			// Missing required parameters throw before any output, because no writer has been set
			// yet to take the message.
			if(tpl == null) {
				throw new ArgumentNullException("tpl");
			}
            LicenseManager.c_d9a0e5d3("ComponentPro.TemplateEngine");
            StringBuilder	output = new StringBuilder();
			StringWriter	stringWriter = new StringWriter(output);
			string	missing;
			if((missing = GetMissingParameters(tpl)).Length > 0) {
				throw new TemplateEngineException(string.Format("The following required parameters for template '{0}' are not set: '{1}'.", tpl.Name, missing));
			}
			outputWriter = stringWriter;
			currentTemplate = tpl;
			for(int iterator = 0; iterator < currentTemplate.get_Elements().Count; iterator++) {
				c_p	valueElement = currentTemplate.get_Elements()[iterator];
				elementProcessors[(int) valueElement.get_Type()].Invoke(this, valueElement);
			}
			outputWriter = null;
			currentExpression = null;
			return output.ToString();
		}
		
		/// <summary>
		/// Run the given member template in the template engine and returns the result.
		/// </summary>
		/// <param name="name">The name of a member template in the main template to be called directly.</param>
		/// <returns>An output string if template execution is succeeded.</returns>
		public string Run(string name) {
			// Finds a template by FindTemplate's rules, "global::" names included, checks its
			// required parameters and returns its output as a string. A null or empty name reaches
			// FindTemplate, which throws an argument exception.
			StringBuilder	output = new StringBuilder();
			StringWriter	stringWriter = new StringWriter(output);
			Template	template = FindTemplate(name);
			if(template == null) {
				throw new TemplateEngineException(string.Format("Template '{0}' not found or body is not defined", name));
			}
            LicenseManager.c_d9a0e5d3("ComponentPro.TemplateEngine");
            string	missing;
			if((missing = GetMissingParameters(template)).Length > 0) {
				throw new TemplateEngineException(string.Format("The following required parameters for template '{0}' are not set: '{1}'.", name, missing));
			}
			outputWriter = stringWriter;
			currentTemplate = template;
			for(int iterator = 0; iterator < currentTemplate.get_Elements().Count; iterator++) {
				c_p	valueElement = currentTemplate.get_Elements()[iterator];
				elementProcessors[(int) valueElement.get_Type()].Invoke(this, valueElement);
			}
			outputWriter = null;
			currentExpression = null;
			return output.ToString();
		}
		
		/// <summary>
		/// Run the given member template in the template engine and writes the result into the given writer.
		/// </summary>
		/// <param name="writer">A <see cref="System.IO.TextWriter" /> object to write the output to.</param>
		/// <param name="name">The name of a member template in the main template to be called directly.</param>
		public void Run(TextWriter writer, string name) {
			// Writer-based form of Run(string); both the writer and the name are checked before
			// the template is looked up.
			if(writer == null) {
				throw new ArgumentNullException("writer");
			}
			if(string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
            LicenseManager.c_d9a0e5d3("ComponentPro.TemplateEngine");
            Template	template = FindTemplate(name);
			if(template == null) {
				throw new TemplateEngineException(string.Format("Template '{0}' not found or body is not defined", name));
			}
            string	missing;
			if((missing = GetMissingParameters(template)).Length > 0) {
				throw new TemplateEngineException(string.Format("The following required parameters for template '{0}' are not set: '{1}'.", name, missing));
			}
			outputWriter = writer;
			currentTemplate = template;
			for(int iterator = 0; iterator < currentTemplate.get_Elements().Count; iterator++) {
				c_p	valueElement = currentTemplate.get_Elements()[iterator];
				elementProcessors[(int) valueElement.get_Type()].Invoke(this, valueElement);
			}
			outputWriter = null;
			currentExpression = null;
		}
		
		/// <summary>
		/// Run the template engine and it executes the loaded main template then returns the result.
		/// </summary>
		/// <returns>An output string if template execution is succeeded. </returns>
		public string Run() {
			// Same as Run(TextWriter), except that the output is collected and returned as a
			// string.
			LicenseManager.c_d9a0e5d3("ComponentPro.TemplateEngine");
            StringBuilder	output = new StringBuilder();
            StringWriter	stringWriter = new StringWriter(output);
			outputWriter = stringWriter;
			currentTemplate = mainTemplate;
			for(int iterator = 0; iterator < currentTemplate.get_Elements().Count; iterator++) {
				c_p	valueElement = currentTemplate.get_Elements()[iterator];
				elementProcessors[(int) valueElement.get_Type()].Invoke(this, valueElement);
			}
			outputWriter = null;
			currentExpression = null;
			return output.ToString();
		}

		/// <summary>
		/// The <see cref="ComponentPro.TemplateEngineSettings" /> object settings for the next operations using the template engine.
		/// </summary>
		public TemplateEngineSettings Settings {
			// BuildTemplateEngine creates this object once per engine. Changes made through it
			// apply to later parses and to SetValue's type check.
			get {
				return settings;
			}
		}

		/// <summary>
		/// Restricted Methods List. A call to a method matching this list is reported as an error unless it matches <see cref="AllowedMethodList" />.
		/// </summary>
		public UltimateStringCollection RestrictedMethodList {
			// Reading the property creates the list, and an empty list restricts nothing.
			get {
				if(restrictedMethods == null) {
					restrictedMethods = new UltimateStringCollection();
				}
				return restrictedMethods;
			}
		}

		/// <summary>
		/// Allowed Methods List. Methods matching this list are exempt from <see cref="RestrictedMethodList" />.
		/// </summary>
		public UltimateStringCollection AllowedMethodList {
			get {
				if(allowedMethods == null) {
					allowedMethods = new UltimateStringCollection();
				}
				return allowedMethods;
			}
		}

		/// <summary>
		/// Restricted Properties List. Reading a property matching this list is reported as an error unless it matches <see cref="AllowedPropertyList" />.
		/// </summary>
		public UltimateStringCollection RestrictedPropertyList {
			get {
				if(restrictedProperties == null) {
					restrictedProperties = new UltimateStringCollection();
				}
				return restrictedProperties;
			}
		}

		/// <summary>
		/// Allowed Properties List. Properties matching this list are exempt from <see cref="RestrictedPropertyList" />.
		/// </summary>
		public UltimateStringCollection AllowedPropertyList {
			get {
				if(allowedProperties == null) {
					allowedProperties = new UltimateStringCollection();
				}
				return allowedProperties;
			}
		}

		/// <summary>
		/// Absolute template path on disk. If it is set, the GetTemplateSourceDir template function removes this value from the start of template directories.
		/// Example: with RootTemplatePath = "/home/project/bin", "/home/project/bin/helper1/helper3" will become only "/helper1/helper3".
		/// </summary>
		public string RootTemplatePath {
			get {
				return rootTemplatePath;
			}
			set {
				rootTemplatePath = value;
			}
		}

		/// <summary>
		/// The <see cref="ComponentPro.Template" /> object instance loaded before.
		/// </summary>
		public Template MainTemplate {
			get {
				return mainTemplate;
			}
		}

		/// <summary>
		/// Gets the template currently being executed.
		/// </summary>
		public Template CurrentTemplate {
			// Set by each Run overload; template calls and includes leave it unchanged.
			get {
				return currentTemplate;
			}
		}

		/// <summary>
		/// Current writer object for output in progress.
		/// </summary>
		public TextWriter CurrentWriter {
			// Non-null only while a Run call is executing.
			get {
				return outputWriter;
			}
		}
	}
}
