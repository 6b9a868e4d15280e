/*
 * Renders parsed templates into text. The Parser and ClassParser turn template source into
 * Template trees, and the Run overloads walk a template's elements through elemRunnerTable, while
 * expressions are evaluated through evalTable via EvaluateUnaryExpression. Variables live in the
 * values and types dictionaries that all runs of one engine share, and runtime functions live in
 * functions. Member access on .NET objects and types goes through reflection, with static caches
 * shared by every engine instance and filtered by wildcard restrict and allow lists. While a run
 * is active the writer field is set and errors are written into the output; outside a run the same
 * errors throw TemplateEngineException.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using ComponentPro.Collections.TemplateEngine;

namespace ComponentPro
{
	/// <summary>
	/// TemplateEngine allows developers to generate text output from source template
	/// and input parameters effectively.
	/// </summary>
	[ToolboxBitmap(typeof(ComponentPro.TemplateEngine), "TemplateEngine.bmp"), Description("TemplateEngine allows developers to generate text output from source template and input parameters effectively."), ToolboxItem(true)]
	public class TemplateEngine : Component
	{
		/// <summary>
		/// Names of the loop flag variables that foreach and numeric loops put into the variable
		/// table, so templates can read _IsFirst and _IsLast; each loop saves the earlier values
		/// first and restores them afterwards.
		/// </summary>
		const string FOREACH_IS_FIRST = "_IsFirst";
		const string FOREACH_IS_LAST = "_IsLast";
		/// <summary>
		/// Element runners return 0 to carry on, RESULT_CONTINUE to end the current loop body early
		/// and RESULT_BREAK to leave the loop; ExecuteElements stops at the first non-zero code and
		/// hands it up to the enclosing runner.
		/// </summary>
		const int RESULT_CONTINUE = 1;
		const int RESULT_BREAK = 2;

		/// <summary>
		/// Table of built-in type aliases for typeof. It is filled on the first call under the
		/// typeCache lock and is then shared by all engines.
		/// </summary>
		static Dictionary<string, System.Type> typesDict;

		/// <summary>
		/// Template classes merged in by the LoadTemplateClasses* methods; FindTemplate resolves
		/// "global::" names against them.
		/// </summary>
		Dictionary<string, TemplateClass> templateClasses;
		Dictionary<string, TplRuntimeFunction> functions;
		/// <summary>
		/// values and types are kept in step by SetValue: each variable stored there has its
		/// runtime type recorded in types, which compound assignment and the variable type check
		/// rely on. The built-in "null" entry is the one name with no recorded type.
		/// </summary>
		Dictionary<string, object> values;
		Dictionary<string, System.Type> types;
		List<UsingItem> usings;
		/// <summary>
		/// Non-null only while a Run is in progress; SetParsingError and WriteError test it to
		/// choose between writing the error into the output and throwing.
		/// </summary>
		TextWriter writer;
		Template mainTemplate;
		/// <summary>
		/// Template whose elements are running; GetTemplateSourceDir and load statements read their
		/// directory and child templates from it.
		/// </summary>
		Template currentTemplate;
		/// <summary>
		/// Expression most recently passed to EvaluateUnaryExpression, used by runtime functions
		/// and reflection helpers to report error positions; the Run overloads clear it when they
		/// finish.
		/// </summary>
		Expression curPos = null;
		/// <summary>
		/// While true, SetValue skips the type check so a loop can rebind a variable to a value of
		/// another type; loop runners set it on entry and clear it on exit.
		/// </summary>
		bool isInForEach = false;
		/// <summary>
		/// The four wildcard lists start null and are created on first access through their
		/// properties; the restriction checks treat a null list like an empty one.
		/// </summary>
		UltimateStringCollection restrictedMethodList;
		UltimateStringCollection allowedMethodList;
		UltimateStringCollection restrictedPropertyList;
		UltimateStringCollection allowedPropertyList;
		string rootTemplatePath;
		TemplateEngineSettings settings;
		/// <summary>
		/// Backing delegates for the two cache events, updated lock-free by the event accessors.
		/// </summary>
		TemplateEngineCacheEventHandler _OnLoadTemplateFromCache;
		TemplateEngineCacheEventHandler _OnSaveTemplateToCache;

		/// <summary>
		/// Dispatch table indexed by (int)exp.ExpressionType, so the entry order must match the
		/// numeric values of ExpressionType; a new expression kind needs its evaluator at the
		/// matching slot.
		/// </summary>
		static readonly ExpressionEvaluator[] evalTable = new ExpressionEvaluator[]
		{
			EvalMethodOrPropertyExpr,
			EvalArrayIndex,
			EvalTplFnInvokeStatement,
			EvalPostIncrementExpr,
			EvalPostDecrementExpr,
			EvalBinaryOpExpr,
			EvalUnaryExpr,
			EvalAssignmentExpr,
			EvalIdentExpr,
			EvalFixedValueExpr,
			EvalBuiltinType,
			EvalBoolValue,
			EvalIntValue,
			EvalRawData,
			EvalString,
			EvalChar,
			EvalArray,
			EvalDictionary,
			EvalConditionalExp,
			null
		};
		/// <summary>
		/// Reflection caches shared by every engine in the process. typeCache maps requested names
		/// to types, and the member tables use "Type.FullName.member" keys, with methods adding an
		/// argument signature. Each lookup runs the calling engine's restriction check before using
		/// a cached entry, so engines with different lists can share the caches.
		/// </summary>
		static readonly Dictionary<string, System.Type> typeCache = new Dictionary<string, System.Type>();
		static Dictionary<string, FieldInfo> fieldTable = new Dictionary<string, FieldInfo>();
		static readonly Dictionary<string, PropertyInfo> propertyTable = new Dictionary<string, PropertyInfo>();
		static readonly Dictionary<string, MethodEntry> methodTable = new Dictionary<string, MethodEntry>();
		/// <summary>
		/// Dispatch table indexed by (int)element.Type, in the order of the element type
		/// enumeration; the slots holding null have no runner.
		/// </summary>
		static readonly ElementRunner[] elemRunnerTable = new ElementRunner[]
		{
			EvalText,
			EvalExpressionOutput,
			EvalIf,
			null,
			null,
			EvalForEach,
			EvalForNumerical,
			EvalNone,
			EvalBlock,
			null,
			EvalExpressionStatement,
			EvalFor,
			EvalDoWhile,
			EvalBreak,
			EvalContinue,
			EvalInclude,
			EvalLoadStatement
		};

		/// <summary>
		/// Designer constructor: a null container is rejected before any state is built, and the
		/// component is added to the container only after initialization.
		/// </summary>
		public TemplateEngine(IContainer container)
		{
			if(container == null)
			{
				throw new ArgumentNullException("container");
			}
			Initialize();
			container.Add(this);
		}

		public TemplateEngine()
		{
			Initialize();
		}

		/// <summary>
		/// mainTemplate and currentTemplate are set before Initialize, which leaves them alone, so
		/// the template survives initialization.
		/// </summary>
		public TemplateEngine(Template tpl)
		{
			mainTemplate = tpl;
			currentTemplate = tpl;
			Initialize();
		}

		/// <summary>
		/// The file is parsed right away, so load and parse errors surface from the constructor.
		/// </summary>
		public TemplateEngine(string fileName)
		{
			Initialize();
			LoadFromFile(fileName);
		}

		public TemplateEngine(Stream stream)
		{
			Initialize();
			LoadFromStream(stream);
		}

		/// <summary>
		/// Builds the per-instance state: the built-in runtime functions, the predefined variables
		/// and the default using of System. Every constructor calls it, and RemoveFunctions and
		/// RemoveValues clear what it registers.
		/// </summary>
		void Initialize()
		{
			settings = new TemplateEngineSettings();
			functions = new Dictionary<string, TplRuntimeFunction>();
			functions.Add("Len", new TplRuntimeFunction(FnLen));
			functions.Add("StrLen", new TplRuntimeFunction(FnStrLen));
			functions.Add("Format", new TplRuntimeFunction(FnFormat));
			functions.Add("CompareString", new TplRuntimeFunction(FnCompareString));
			functions.Add("IsDefined", new TplRuntimeFunction(FnIsDefined));
			functions.Add("Upper", new TplRuntimeFunction(FnUpper));
			functions.Add("Lower", new TplRuntimeFunction(FnLower));
			functions.Add("PadLeft", new TplRuntimeFunction(FnPadLeft));
			functions.Add("PadRight", new TplRuntimeFunction(FnPadRight));
			functions.Add("Odd", new TplRuntimeFunction(FnOdd));
			functions.Add("Even", new TplRuntimeFunction(FnEven));
			functions.Add("IsEmpty", new TplRuntimeFunction(FnIsEmpty));
			functions.Add("IsNotEmpty", new TplRuntimeFunction(FnIsNotEmpty));
			functions.Add("ToInt", new TplRuntimeFunction(FnToInt));
			functions.Add("ToFloat", new TplRuntimeFunction(FnToFloat));
			functions.Add("ToDouble", new TplRuntimeFunction(FnToDouble));
			functions.Add("GetTemplateSourceDir", new TplRuntimeFunction(FnGetTemplateSourceDir));
			functions.Add("typeof", new TplRuntimeFunction(FnTypeof));
			functions.Add("using", new TplRuntimeFunction(FnUsing));
			functions.Add("NewFixedArray", new TplRuntimeFunction(FnNewFixedArray));
			functions.Add("Strip", new TplRuntimeFunction(FnStrip));
			functions.Add("WriteArraySeparator", new TplRuntimeFunction(FnWriteArraySeparator));
			functions.Add("WriteArray", new TplRuntimeFunction(FnWriteArray));
			functions.Add("WriteDictionary", new TplRuntimeFunction(FnWriteDictionary));
			values = new Dictionary<string, object>();
			types = new Dictionary<string, System.Type>();
			// true, false and empty go through SetValue so their types are recorded; "null" is
			// added straight to values because SetValue removes a name when given null.
			SetValue("false", false);
			SetValue("true", true);
			SetValue("empty", string.Empty);
			values.Add("null", null);
			usings = new List<UsingItem>();
			// This using lets templates name types such as Math without a namespace, through
			// GetTypeNamespace.
			UsingNamespace("System");
			templateClasses = new Dictionary<string, TemplateClass>();
		}

		[Category("Behavior"), Description("Settings for the Template Engine.")]
		public TemplateEngineSettings Settings
		{
			get
			{
				return settings;
			}
		}

		/// <summary>
		/// A method whose "Type.FullName.Method" name matches a pattern here is refused unless it
		/// also matches AllowedMethodList; both instance and static calls are checked, see
		/// VerifyStaticMethodRestriction.
		/// </summary>
		[Category("Reflection"), Description("Represents a collection of wildcard strings that represents restricted methods."), Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public UltimateStringCollection RestrictedMethodList
		{
			get
			{
				if(restrictedMethodList == null)
				{
					restrictedMethodList = new UltimateStringCollection();
				}
				return restrictedMethodList;
			}
		}

		/// <summary>
		/// Patterns here override RestrictedMethodList and have no effect while that list is empty.
		/// </summary>
		[Category("Reflection"), Description("Represents a collection of wildcard strings that represents allowed methods."), Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public UltimateStringCollection AllowedMethodList
		{
			get
			{
				if(allowedMethodList == null)
				{
					allowedMethodList = new UltimateStringCollection();
				}
				return allowedMethodList;
			}
		}

		/// <summary>
		/// Checked for object properties and for static properties and fields alike, since
		/// GetStaticProperty runs the check before looking up either.
		/// </summary>
		[Category("Reflection"), Description("Represents a collection of wildcard strings that represents restricted properties."), Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public UltimateStringCollection RestrictedPropertyList
		{
			get
			{
				if(restrictedPropertyList == null)
				{
					restrictedPropertyList = new UltimateStringCollection();
				}
				return restrictedPropertyList;
			}
		}

		/// <summary>
		/// Patterns here override RestrictedPropertyList and have no effect while that list is
		/// empty.
		/// </summary>
		[Category("Reflection"), Description("Represents a collection of wildcard strings that represents allowed properties."), Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public UltimateStringCollection AllowedPropertyList
		{
			get
			{
				if(allowedPropertyList == null)
				{
					allowedPropertyList = new UltimateStringCollection();
				}
				return allowedPropertyList;
			}
		}

		/// <summary>
		/// Specifies the root path for templates loading from files.
		/// </summary>
		[Category("Behavior"), Description("Specifies the root path for templates loading from files.")]
		public string RootTemplatePath
		{
			// Read only by GetTemplateSourceDir when it is called without an argument, as the
			// prefix stripped from the template's source directory.
			set
			{
				rootTemplatePath = value;
			}
			get
			{
				return rootTemplatePath;
			}
		}

		/// <exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Template MainTemplate
		{
			get
			{
				return mainTemplate;
			}
		}

		/// <exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Template CurrentTemplate
		{
			get
			{
				return currentTemplate;
			}
		}

		/// <exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextWriter CurrentWriter
		{
			get
			{
				return writer;
			}
		}

		/// <exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Dictionary<string, TemplateClass> TemplateClasses
		{
			get
			{
				return templateClasses;
			}
		}

		/// <summary>
		/// Callback will be called when a template file is about to be loaded. You may use this to check cache first if the data is available.
		/// </summary>
		[Description("Occurs before a template file is loaded. It's used to load a template from cache.")]
		public event TemplateEngineCacheEventHandler OnLoadTemplateFromCache
		{
			// Lock-free add: read the current delegate, build the combined one, and store it only
			// if the field still holds what was read; if another thread changed it meanwhile,
			// CompareExchange returns that other value and the loop retries with it.
			add
			{
				TemplateEngineCacheEventHandler old;
				TemplateEngineCacheEventHandler _new;
				do
				{
					old = _OnLoadTemplateFromCache;
					_new = (TemplateEngineCacheEventHandler)Delegate.Combine(old, value);
				} while(old != System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref _OnLoadTemplateFromCache, _new, old));
			}
			// Same retry loop with Delegate.Remove; removing a handler that is not attached leaves
			// the invocation list as it was.
			remove
			{
				TemplateEngineCacheEventHandler old;
				TemplateEngineCacheEventHandler _new;
				do
				{
					old = _OnLoadTemplateFromCache;
					_new = (TemplateEngineCacheEventHandler)Delegate.Remove(old, value);
				} while(old != System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref _OnLoadTemplateFromCache, _new, old));
			}
		}

		/// <summary>
		/// Callback will be called after a template file is loaded. You may use this to save in/out cache the data for later use.
		/// </summary>
		[Description("Occurs after a template file is loaded and is ready to save to the cache.")]
		public event TemplateEngineCacheEventHandler OnSaveTemplateToCache
		{
			add
			{
				TemplateEngineCacheEventHandler old;
				TemplateEngineCacheEventHandler _new;
				do
				{
					old = _OnSaveTemplateToCache;
					_new = (TemplateEngineCacheEventHandler)Delegate.Combine(old, value);
				} while(old != System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref _OnSaveTemplateToCache, _new, old));
			}
			remove
			{
				TemplateEngineCacheEventHandler old;
				TemplateEngineCacheEventHandler _new;
				do
				{
					old = _OnSaveTemplateToCache;
					_new = (TemplateEngineCacheEventHandler)Delegate.Remove(old, value);
				} while(old != System.Threading.Interlocked.CompareExchange<TemplateEngineCacheEventHandler>(ref _OnSaveTemplateToCache, _new, old));
			}
		}

		/// <exclude />
		static string FormatRuntimeErrorMessage(int line, int column, string message, params object[] args)
		{
			string result = string.Format(null, "Error at line: {0} - column: {1}, {2}.", line, column, string.Format(null, message, args));
			if(result.EndsWith(".."))
			{
				return result.Substring(0, result.Length - 1);
			}
			return result;
		}

		/// <summary>
		/// When an exception has occured you may call this function to notify the template engine that a fatal error has occurred
		/// </summary>
		/// <param name="message">The error message that will be written to the output and final the template will be aborted with an exception being thrown</param>
		/// <param name="args">Arguments for the message if any are required or <see langword="null"/> if no arguments are needed</param>
		public void WriteError(string message, params object[] args)
		{
			if(writer != null)
			{
				writer.Write(FormatRuntimeErrorMessage(curPos.Line, curPos.Column, message, args));
			}
			else
			{
				if(curPos != null)
				{
					throw new TemplateEngineException(curPos.Position, curPos.Line, curPos.Column, TemplateEngineExceptionStatus.Unknown, string.Format(null, message, args));
				}
				else
				{
					throw new TemplateEngineException(0, 1, 1, TemplateEngineExceptionStatus.Unknown, string.Format(null, message, args));
				}
			}
		}

		/// <exclude />
		void SetParsingError(int position, int line, int column, string message, params object[] args)
		{
			// Same policy for errors with an explicit position. Callers return a fallback value
			// after calling this, because execution goes on when the message went to the writer.
			if(writer != null)
			{
				writer.Write(FormatRuntimeErrorMessage(line, column, message, args));
			}
			else
			{
				throw new TemplateEngineException(position, line, column, TemplateEngineExceptionStatus.Unknown, string.Format(null, message, args));
			}
		}

		/// <exclude />
		Template LoadTemplate(string name, Template parent, string fileName)
		{
			// The name is made absolute first, so the cache hooks see one key per file however it
			// was written, and relative names resolve against the process's current directory.
			fileName = System.IO.Path.GetFullPath(fileName);
			Template tpl;
			string dir = Path.GetDirectoryName(fileName);
			// A load handler can hand back a ready Template through CacheData; that skips reading
			// and parsing, and the returned template keeps whatever TemplateSourceDir it already
			// had.
			if(_OnLoadTemplateFromCache != null)
			{
				TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(fileName);
				_OnLoadTemplateFromCache(this, e);
				tpl = e.CacheData as Template;
				if(tpl != null)
				{
					return tpl;
				}
			}
			StreamReader file = new StreamReader(fileName);
			string s = file.ReadToEnd();
			file.Close();
			tpl = LoadTemplateFromString(name, parent, s);
			// The source directory is set only for templates parsed from files here; stream and
			// string loads leave it unset, and relative load statements and GetTemplateSourceDir
			// build on it.
			tpl.TemplateSourceDir = dir;
			// The save hook receives the freshly parsed template under the full path, ready for a
			// later load hook to return.
			if(_OnSaveTemplateToCache != null)
			{
				TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(fileName, tpl);
				_OnSaveTemplateToCache(this, e);
			}
			return tpl;
		}

		/// <exclude />
		Template LoadTemplateFromStream(string name, Template parent, Stream stream)
		{
			// Closing the reader also closes the caller's stream.
			StreamReader file = new StreamReader(stream);
			string s = file.ReadToEnd();
			file.Close();
			Template tpl = LoadTemplateFromString(name, parent, s);
			return tpl;
		}

		/// <exclude />
		Template LoadTemplateFromString(string name, Template parent, string s)
		{
			// Each parse gets the engine's settings, the template name and parent, and its own new
			// string collection.
			Parser parser = new Parser(settings, name, parent, new UltimateStringCollection(), s);
			return parser.Parse();
		}

		/// <param name="fileName">The name of the file containing a template. See Template Engine Syntax for more information.</param>
		/// <summary>
		/// Load a template file for formatting
		/// </summary>
		public void LoadFromFile(string fileName)
		{
			if(fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			if(fileName.Length == 0)
			{
				throw new ArgumentException(string.Format(null, "Parameter '{0}' cannot be empty.", "fileName"), "fileName");
			}
			// The file name doubles as the root template's name.
			Template tpl = LoadTemplate(fileName, null, fileName);
			mainTemplate = tpl;
			currentTemplate = tpl;
		}

		/// <exclude/>
		public void LoadFromStream(Stream stream)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			// Stream and string loads name the root template with an empty string.
			Template tpl = LoadTemplateFromStream(string.Empty, null, stream);
			mainTemplate = tpl;
			currentTemplate = tpl;
		}

		/// <exclude />
		public void LoadFromString(string content)
		{
			Template tpl = LoadTemplateFromString(string.Empty, null, content);
			mainTemplate = tpl;
			currentTemplate = tpl;
		}

		/// <param name="name">Namespace or assembly identifier in format &lt;namespace&gt;[,&lt;assembly&gt;]. i.e.: "System.Drawing,System.Drawing"</param>
		/// <summary>
		/// Add a using statement similar to using in C#. The class can be referenced by name and type which gets loaded.
		/// </summary>
		public void UsingNamespace(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			// Example: "System.Drawing,System.Drawing" gives namespace System.Drawing and assembly
			// System.Drawing, while "System.IO" gives only a namespace. With three or more parts
			// only the first is used and no assembly is set. Items are appended, duplicates
			// included, and GetTypeNamespace tries them in order.
			string[] vals = name.Split(',');
			UsingItem item = new UsingItem();
			if(vals.Length == 2)
			{
				item.Assembly = vals[1];
			}
			item.Namespace = vals[0];
			usings.Add(item);
		}

		/// <summary>
		/// Define a custom run-time function
		/// </summary>
		/// <exclude />
		/// <param name="name">the name of the function</param>
		/// <param name="fn">A <see cref="System.MulticastDelegate"/> which must be <see cref="TplRuntimeFunction"/> type to be registered in the template engine as runtime function</param>
		public void SetFunction(string name, TplRuntimeFunction fn) 
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentNullException("name");
			}
			// Null unregisters the name; a non-null function replaces any existing one of that
			// name, built-ins included.
			if(fn == null)
			{
				functions.Remove(name);
			}
			else
			{
				functions[name] = fn;
			}
		}

		/// <summary>
		/// Retrieve a registered runtime function
		/// </summary>
		/// <exclude />
		/// <returns>The <see cref="TplRuntimeFunction"/> value, null if not found</returns>
		/// <param name="name">The name of the function</param>
		public TplRuntimeFunction GetFunction(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentNullException("name");
			}
			if(functions.ContainsKey(name))
			{
				return functions[name];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Removes all registered runtime functions, including the built-in ones
		/// </summary>
		public void RemoveFunctions() 
		{
			// Afterwards every template function call reports "not found", typeof and using
			// included.
			functions.Clear();
		}

		/// <summary>
		/// Set a value accessible from the template engine application
		/// </summary>
		/// <param name="name">Name of the objet</param>
		/// <param name="value">Value of the object</param>
		public void SetValue(string name, object value)
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			// Null works as deletion: the value and its recorded type both go, so the name reads
			// as null and IsDefined reports it undefined. Loops rely on this when restoring a
			// variable that did not exist before they started.
			if(value == null)
			{
				values.Remove(name);
				types.Remove(name);
			}
			else
			{
				// With VariableTypeCheck on and no loop running, an existing variable keeps its
				// first type: a value of the same runtime type replaces it, and a different type
				// goes to WriteError with the old value kept. Example: x holds int 1; storing 2
				// works, storing "a" is reported.
				if(settings.VariableTypeCheck && types.ContainsKey(name) && !isInForEach)
				{
					System.Type storedType = types[name];
					System.Type valueType = value.GetType();
					if(storedType.Equals(valueType))
					{
						// variable reuse with same type, set new value
						values[name] = value;
					}
					else
					{
						// variable reuse with different type, return error
						WriteError("Cannot implicitly convert from '{0}' to '{1}'", valueType.FullName, storedType.FullName);
					}
				}
				else
				{
					// New names, and every store made while a loop runs, record the value's
					// runtime type afresh.
					values[name] = value;
					types[name] = value.GetType();
				}
			}
		}

		/// <summary>
		/// Retrieve a value from the template engine
		/// </summary>
		/// <returns>The value defined by name or null</returns>
		/// <param name="name">Name of the object.</param>
		public object GetValue(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			// Returns null both for an unknown name and for the built-in "null", so the two cannot
			// be told apart through this method.
			if(values.ContainsKey(name))
			{
				return values[name];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Retrieve a type of an object from the template engine
		/// </summary>
		/// <returns>The type of value defined by name or null</returns>
		public System.Type GetVariableType(string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			if(types.ContainsKey(name))
			{
				return types[name];
			}
			return null;
		}

		/// <summary>
		/// Removes all variables, including the built-in ones
		/// </summary>
		public void RemoveValues()
		{
			// This also removes the built-in true, false, empty and null.
			values.Clear();
			types.Clear();
		}

		/// <summary>
		/// Find a child, template by template path (father.child), Root templates can also be specified by pre-fixing the name with "global::" format
		/// </summary>
		/// <returns>The <see cref="Template"/> object</returns>
		/// <param name="name">Name of the template, to from template path use "father.child" format</param>
		public Template FindTemplate(string name)
		{
			if(name == null)
			{
				throw new System.ArgumentNullException("name");
			}
			if(name.Length == 0)
			{
				throw new System.ArgumentException(string.Format(null, "Parameter '{0}' cannot be empty.", "name"));
			}
			// Example: "a.b" returns mainTemplate.Templates["a"].Templates["b"], and any missing
			// step returns null; a main template must already be loaded.
			if(!name.StartsWith("global::"))
			{
				Template scope = mainTemplate;
				string[] names = name.Split('.');
				for(int i = 0; i < names.Length; i++)
				{
					if(!scope.Templates.ContainsKey(names[i]))
					{
						return null;
					}
					scope = scope.Templates[names[i]];
				}
				return scope;
			}
			else
			{
				// Example: "global::Cls.Tpl.Child" drops the eight-character prefix and splits
				// into Cls, Tpl and Child; a name with a single part after the prefix returns null
				// because a class alone is not a template.
				string[] actualName = name.Substring(8).Split('.');
				if(actualName.Length == 1)
				{
					return null;
				}
				if(!templateClasses.ContainsKey(actualName[0]))
				{
					return null;
				}
				TemplateClass tplClass = templateClasses[actualName[0]];
				string tplName = actualName[1];
				Template scope;
				// The template is sought in the class, then in its base classes in dictionary
				// order; TryGetValue sets scope to null on each miss, so after the loop scope is
				// null unless some class defined the name.
				if(!tplClass.Templates.TryGetValue(tplName, out scope))
				{
					foreach(TemplateClass baseClass in tplClass.BaseClasses.Values)
					{
						if(baseClass.Templates.TryGetValue(tplName, out scope))
						{
							break;
						}
					}
				}
				if(scope == null)
				{
					return null;
				}
				// Parts after the template name walk its nested templates.
				for(int i = 2; i < actualName.Length; i++)
				{
					Template foundTemplate;
					if(!scope.Templates.TryGetValue(actualName[i], out foundTemplate))
					{
						return null;
					}
					scope = foundTemplate;
				}
				return scope;
			}
		}

		/// <exclude />
		string CheckRequiredVariables(Template tpl)
		{
			// Example: required a, b and c with only b set gives "a,c" once the trailing comma is
			// dropped; an empty result means all are set. A variable counts as set when its name
			// is in values, so one set to null counts as missing.
			StringBuilder emptyParams = new StringBuilder();
			for(int i = 0; i < tpl.RequiredParameters.Count; i++)
			{
				string s = tpl.RequiredParameters[i];
				if(!values.ContainsKey(s))
				{
					emptyParams.Append(s + ',');
				}
			}
			if(emptyParams.Length > 0) emptyParams.Length -= 1;
			return emptyParams.ToString();
		}

		/// <summary>
		/// The master run method, this method renders the loaded template to the <see cref="TextWriter"/>, by default the root template (already loaded with LoadFrom* methods) will be rendered until EOF.
		/// This method can be used to render specific templates within your root templates if a particular section needs to be rendered.
		/// To render a specific section you can specify the template name and it's contents and child elements will be rendered.
		/// </summary>
		/// <param name="writer"><see cref="System.IO.TextWriter"> to write the rendered template to.</see></param>
		public void Run(TextWriter writer)
		{
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			// The license check runs before anything is rendered.
			ComponentPro.Licensing.TemplateEngine.LicenseManager.VerifyLicense("ComponentPro.TemplateEngine");
			// Setting the writer switches errors into in-output mode for the whole run. This
			// overload renders the main template without checking required parameters, and it
			// ignores runner codes, so a break or continue outside any loop only ends the block it
			// sits in.
			this.writer = writer;
			currentTemplate = mainTemplate;
			for(int i = 0; i < currentTemplate.Elements.Count; i++)
			{
				Element element = currentTemplate.Elements[i];
				elemRunnerTable[(int)element.Type](this, element);
			}
			// Cleared after a normal finish so errors raised outside a run throw instead of going
			// to a writer that is no longer in use.
			this.writer = null;
			curPos = null;
		}

		/// <summary>
		/// The master run function which expects source to come from a <see cref="Template"/>
		/// </summary>
		/// <param name="tpl">A <see cref="Template" /> object to be rendered.</param>
		/// <returns>A string containing the rendered template output</returns>
		public string Run(Template tpl)
		{
			if(tpl == null)
			{
				throw new ArgumentNullException("tpl");
			}
			ComponentPro.Licensing.TemplateEngine.LicenseManager.VerifyLicense("ComponentPro.TemplateEngine");
			// Output collects in a StringBuilder; required parameters are checked before the
			// writer is set, so a missing one throws rather than being written.
			StringBuilder sb = new StringBuilder();
			StringWriter writer = new StringWriter(sb);

			string emptyRequiredParams;
			if(!string.IsNullOrEmpty(emptyRequiredParams = CheckRequiredVariables(tpl)))
			{
				throw new TemplateEngineException(string.Format(null, "The following required parameters for template '{0}' are not set: '{1}'.", tpl.Name, emptyRequiredParams));
			}
			this.writer = writer;
			currentTemplate = tpl;
			for(int i = 0; i < currentTemplate.Elements.Count; i++)
			{
				Element element = currentTemplate.Elements[i];
				elemRunnerTable[(int)element.Type](this, element);
			}
			this.writer = null;
			curPos = null;
			return sb.ToString();
		}

		/// <summary>
		/// The master run function which expects source to come from a <see cref="Template"/> which is referenced by name
		/// </summary>
		/// <param name="name">Name of the template to be rendered</param>
		/// <returns>A string containing the rendered template output</returns>
		public string Run(string name)
		{
			// The name is resolved with FindTemplate, which throws on a null or empty name; the
			// template runs with the engine's current variables.
			StringBuilder sb = new StringBuilder();
			StringWriter writer = new StringWriter(sb);
			Template tpl = FindTemplate(name);
			if(tpl == null)
			{
				throw new TemplateEngineException(string.Format(null, "Template '{0}' not found or body is not defined", name));
			}

			ComponentPro.Licensing.TemplateEngine.LicenseManager.VerifyLicense("ComponentPro.TemplateEngine");
			string emptyRequiredParams;
			if(!string.IsNullOrEmpty(emptyRequiredParams = CheckRequiredVariables(tpl)))
			{
				throw new TemplateEngineException(string.Format(null, "The following required parameters for template '{0}' are not set: '{1}'.", name, emptyRequiredParams));
			}

			this.writer = writer;
			currentTemplate = tpl;
			for(int i = 0; i < currentTemplate.Elements.Count; i++)
			{
				Element element = currentTemplate.Elements[i];
				elemRunnerTable[(int)element.Type](this, element);
			}
			this.writer = null;
			curPos = null;
			return sb.ToString();
		}

		/// <summary>
		/// The master run function which expects source to come from a <see cref="Template"/> referenced by name and writes to the a TextWriter
		/// </summary>
		public void Run(TextWriter writer, string name)
		{
			// Output goes straight to the caller's writer, which the caller keeps and closes.
			if(writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			if(string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			ComponentPro.Licensing.TemplateEngine.LicenseManager.VerifyLicense("ComponentPro.TemplateEngine");
			Template tpl = FindTemplate(name);
			if(tpl == null)
			{
				throw new TemplateEngineException(string.Format(null, "Template '{0}' not found or body is not defined", name));
			}

			string emptyRequiredParams;
			if(!string.IsNullOrEmpty(emptyRequiredParams = CheckRequiredVariables(tpl)))
			{
				throw new TemplateEngineException(string.Format(null, "The following required parameters for template '{0}' are not set: '{1}'.", name, emptyRequiredParams));
			}

			this.writer = writer;
			currentTemplate = tpl;
			for(int i = 0; i < currentTemplate.Elements.Count; i++)
			{
				Element element = currentTemplate.Elements[i];
				elemRunnerTable[(int)element.Type](this, element);
			}
			this.writer = null;
			curPos = null;
		}

		/// <summary>
		/// The master run function which expects source to come from the root template loaded by LoadFrom* and is written to a <see cref="System.String"/>
		/// </summary>
		/// <returns>A string containing the rendered template output</returns>
		public string Run()
		{
			// Renders the main template into a string without checking required parameters.
			ComponentPro.Licensing.TemplateEngine.LicenseManager.VerifyLicense("ComponentPro.TemplateEngine");
			StringBuilder sb = new StringBuilder();
			StringWriter writer = new StringWriter(sb);
			this.writer = writer;
			currentTemplate = mainTemplate;
			for(int i = 0; i < currentTemplate.Elements.Count; i++)
			{
				Element element = currentTemplate.Elements[i];
				elemRunnerTable[(int)element.Type](this, element);
			}
			this.writer = null;
			curPos = null;
			return sb.ToString();
		}

		/// <exclude />
		object EvaluateUnaryExpression(Expression exp)
		{
			// Every expression evaluation passes through here, so curPos always points at the
			// latest expression started; nested evaluation moves it inward and it is not moved
			// back when a child returns.
			curPos = exp;
			return evalTable[(int)exp.ExpressionType](this, exp);
		}

		/// <exclude />
		int ExecuteElements(List<Element> elements)
		{
			// Runs the elements in order and returns the first non-zero runner code, skipping the
			// rest; 0 means the list ran to its end.
			for(int i = 0; i < elements.Count; i++)
			{
				Element element = elements[i];
				int ret = elemRunnerTable[(int)element.Type](this, element);
				if(ret > 0)
				{
					return ret;
				}
			}
			return 0;
		}

		/// <exclude />
		object SetValueAssignment(string name, AssignmentOperator token, object value)
		{
			// Plain assignment stores the value as given; compound operators need an existing
			// variable and work in its recorded type, converting the right side to that type with
			// Convert.
			if(token == AssignmentOperator.Assign)
			{
				SetValue(name, value);
				return value;
			}
			if(! types.ContainsKey(name))
			{
				SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Variable '{0}' not found", name);
				return null;
			}
			// Each branch below converts the operand, applies the operator in the variable's type,
			// stores the result through SetValue and returns it. A failed conversion reports
			// "Invalid casting" and returns null with the variable unchanged.
			System.Type type = types[ name ];
			if(type.Equals(typeof(int)))
			{
				int current = (int) values[ name ];
				int operand;
				try 
				{
					operand = Convert.ToInt32(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				// Example: x = 7 with x %= 3 gives 1, and x <<= 2 from 7 gives 28. An operator
				// missing from this switch leaves the value as it was, though it is still stored
				// again.
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current &= operand;
						break;
					case AssignmentOperator.DivideAssign:
						current /= operand;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= operand;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= operand;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= operand;
						break;
					case AssignmentOperator.OrAssign:
						current |= operand;
						break;
					case AssignmentOperator.AddAssign:
						current += operand;
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current <<= operand;
						break;
					case AssignmentOperator.ShiftRightAssign:
						current >>= operand;
						break;
					case AssignmentOperator.XorAssign:
						current ^= operand;
						break;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(string)))
			{
				string current = (string) values[ name ];
				string strValue;
				try
				{
					strValue = Convert.ToString(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}

				// Strings accept only +=: "ab" += 5 gives "ab5"; any other compound operator is
				// reported.
				if(token == AssignmentOperator.AddAssign)
				{
					current = current + strValue;
				} 
				else
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(bool)))
			{
				bool current = (bool) values[name];
				bool boolValue;
				try 
				{
					boolValue = Convert.ToBoolean(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				// Booleans accept only &=, |= and ^=.
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current &= boolValue;
						break;
					case AssignmentOperator.OrAssign:
						current |= boolValue;
						break;
					case AssignmentOperator.XorAssign:
						current ^= boolValue;
						break;
					default:
						SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
						return null;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(char)))
			{
				char current = (char) values[name];
				char ch;
				try 
				{
					ch = Convert.ToChar(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				// The operand is converted with Convert.ToChar, so 'a' += 1 adds code unit 1 and
				// gives 'b'.
				switch(token) {
					case AssignmentOperator.AndAssign: 
						current &= ch;
						break;
					case AssignmentOperator.DivideAssign:
						current /= ch;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= ch;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= ch;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= ch;
						break;
					case AssignmentOperator.OrAssign:
						current |= ch;
						break;
					case AssignmentOperator.AddAssign:
						current += ch;
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current <<= (int) ch;
						break;
					case AssignmentOperator.ShiftRightAssign:
						current >>= (int) ch;
						break;
					case AssignmentOperator.XorAssign:
						current ^= ch;
						break;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(byte)))
			{
				byte current = (byte) values[name];
				byte b;
				try 
				{
					b = Convert.ToByte(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				// Compound byte operators cast back to byte, so in the default unchecked context
				// 250 += 10 gives 4.
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current &= b;
						break;
					case AssignmentOperator.DivideAssign:
						current /= b;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= b;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= b;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= b;
						break;
					case AssignmentOperator.OrAssign:
						current |= b;
						break;
					case AssignmentOperator.AddAssign:
						current += b;
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current <<= b;
						break;
					case AssignmentOperator.ShiftRightAssign:
						current >>= b;
						break;
					case AssignmentOperator.XorAssign:
						current ^= b;
						break;
				}
				SetValue(name, current);
				return current;
			}
			else if(type.Equals(typeof(double)))
			{
				double current = (double) values[name];
				double operand;
				try 
				{
					operand = Convert.ToDouble(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				// Doubles take no bitwise or shift operators; % is the floating remainder, so 7.5
				// %= 2 gives 1.5.
				switch(token)
				{
					case AssignmentOperator.DivideAssign:
						current /= operand;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= operand;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= operand;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= operand;
						break;
					case AssignmentOperator.AddAssign:
						current += operand;
						break;
					default:
						SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
						return null;
				}
				SetValue(name, current);
				return current;
			}
			else if(type.Equals(typeof(float)))
			{
				float current = (float) values[name];
				float operand;
				try 
				{
					operand = Convert.ToSingle(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				switch(token)
				{
					case AssignmentOperator.DivideAssign:
						current /= operand;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= operand;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= operand;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= operand;
						break;
					case AssignmentOperator.AddAssign:
						current += operand;
						break;
					default:
						SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
						return null;
				}
				SetValue(name, current);
				return current;
			}
			else if(type.Equals(typeof(long)))
			{
				long current = (long) values[ name ];
				long operand;
				try 
				{
					operand = Convert.ToInt64(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current &= operand;
						break;
					case AssignmentOperator.DivideAssign:
						current /= operand;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= operand;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= operand;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= operand;
						break;
					case AssignmentOperator.OrAssign:
						current |= operand;
						break;
					case AssignmentOperator.AddAssign:
						current += operand;
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current <<=(int) operand;
						break;
					case AssignmentOperator.ShiftRightAssign:
						current >>=(int) operand;
						break;
					case AssignmentOperator.XorAssign:
						current ^= operand;
						break;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(short)))
			{
				short current = (short) values[ name ];
				short operand;
				try 
				{
					operand = Convert.ToInt16(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				// Each operation runs in int and is cast back to short: 30000 += 10000 gives
				// 40000, stored as -25536.
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current = (short) ((int) current & (int) operand);
						break;
					case AssignmentOperator.DivideAssign:
						current = (short) ((int) current / (int) operand);
						break;
					case AssignmentOperator.SubtractAssign:
						current = (short) ((int) current - (int) operand);
						break;
					case AssignmentOperator.ModuloAssign:
						current = (short) ((int) current % (int) operand);
						break;
					case AssignmentOperator.MultiplyAssign:
						current = (short) ((int) current * (int) operand);
						break;
					case AssignmentOperator.OrAssign:
						current = (short) ((int) current | (int) operand);
						break;
					case AssignmentOperator.AddAssign:
						current = (short) ((int) current + (int) operand);
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current = (short) ((int) current << (int) operand);
						break;
					case AssignmentOperator.ShiftRightAssign:
						current = (short) ((int) current >> (int) operand);
						break;
					case AssignmentOperator.XorAssign:
						current = (short) ((int) current ^ (int) operand);
						break;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(uint)))
			{
				uint current = (uint) values[ name ];
				uint operand;
				try 
				{
					// Convert.ToUInt32 rejects negative operands, so x -= -1 on a uint is reported
					// as "Invalid casting".
					operand = Convert.ToUInt32(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current &= operand;
						break;
					case AssignmentOperator.DivideAssign:
						current /= operand;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= operand;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= operand;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= operand;
						break;
					case AssignmentOperator.OrAssign:
						current |= operand;
						break;
					case AssignmentOperator.AddAssign:
						current += operand;
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current <<=(int) operand;
						break;
					case AssignmentOperator.ShiftRightAssign:
						current >>=(int) operand;
						break;
					case AssignmentOperator.XorAssign:
						current ^= operand;
						break;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(ulong)))
			{
				ulong current = (ulong) values[ name ];
				ulong operand;
				try 
				{
					operand = Convert.ToUInt64(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current &= operand;
						break;
					case AssignmentOperator.DivideAssign:
						current /= operand;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= operand;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= operand;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= operand;
						break;
					case AssignmentOperator.OrAssign:
						current |= operand;
						break;
					case AssignmentOperator.AddAssign:
						current += operand;
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current <<=(int) operand;
						break;
					case AssignmentOperator.ShiftRightAssign:
						current >>=(int) operand;
						break;
					case AssignmentOperator.XorAssign:
						current ^= operand;
						break;
				}
				SetValue(name, current);
				return current;
			} 
			else if(type.Equals(typeof(ushort)))
			{
				ushort current = (ushort) values[name];
				ushort operand;
				try 
				{
					operand = Convert.ToUInt16(value);
				}
				catch(Exception)
				{
					SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
					return null;
				}
				switch(token)
				{
					case AssignmentOperator.AndAssign:
						current &= operand;
						break;
					case AssignmentOperator.DivideAssign:
						current /= operand;
						break;
					case AssignmentOperator.SubtractAssign:
						current -= operand;
						break;
					case AssignmentOperator.ModuloAssign:
						current %= operand;
						break;
					case AssignmentOperator.MultiplyAssign:
						current *= operand;
						break;
					case AssignmentOperator.OrAssign:
						current |= operand;
						break;
					case AssignmentOperator.AddAssign:
						current += operand;
						break;
					case AssignmentOperator.ShiftLeftAssign:
						current <<= (int) operand;
						break;
					case AssignmentOperator.ShiftRightAssign:
						current >>= (int) operand;
						break;
					case AssignmentOperator.XorAssign:
						current ^= operand;
						break;
				}
				SetValue(name, current);
				return current;
			} 
			else
			{
				// Types without a branch, such as sbyte, decimal or object references, take no
				// compound operators.
				SetParsingError(curPos.Position, curPos.Line, curPos.Column, "Invalid casting");
			}
			return null;
		}

		/// <exclude />
		static object EvalBinaryOpExpr(TemplateEngine engine, Expression exp)
		{
			// The left side is evaluated first; || and && stop there when it decides the result,
			// so side effects on the right happen only when the right is needed.
			BinaryExpression op = (BinaryExpression) exp;
			object leftVal = engine.EvaluateUnaryExpression(op.Lhs);
			if(op.Operator == BinaryOperator.Or && ValueHelper.ToBoolean(leftVal))
				return true;
			if(op.Operator == BinaryOperator.And && !ValueHelper.ToBoolean(leftVal))
				return false;
			object rightVal = engine.EvaluateUnaryExpression(op.Rhs);

			bool lval;
			bool rval;
			BinaryOperator opType = op.Operator;
			// Logical operators go through ValueHelper.ToBoolean, and equality and ordering
			// through ValueHelper.Compare, for operands of any type.
			switch(opType)
			{
				case BinaryOperator.Or:
					lval = ValueHelper.ToBoolean(leftVal);
					rval = ValueHelper.ToBoolean(rightVal);
					return lval || rval;
				case BinaryOperator.And:
					lval = ValueHelper.ToBoolean(leftVal);
					rval = ValueHelper.ToBoolean(rightVal);
					return lval && rval;
				case BinaryOperator.Equal:
					return ValueHelper.Compare(leftVal, rightVal) == 0;
				case BinaryOperator.NotEqual:
					return ValueHelper.Compare(leftVal, rightVal) != 0;
				case BinaryOperator.Greater:
					return ValueHelper.Compare(leftVal, rightVal) > 0;
				case BinaryOperator.Less:
					return ValueHelper.Compare(leftVal, rightVal) < 0;
				case BinaryOperator.GreaterOrEqual:
					return ValueHelper.Compare(leftVal, rightVal) >= 0;
				case BinaryOperator.LessOrEqual:
					return ValueHelper.Compare(leftVal, rightVal) <= 0;
			}

			// Arithmetic picks the narrowest shared form: int with int stays int (7 / 2 is 3), any
			// mix of int, short and long becomes long, and anything with a float or double is done
			// in double (7 / 2.0 is 3.5).
			bool bLeftInt = leftVal is int;
			bool bRightInt = rightVal is int;

			if(bLeftInt && bRightInt) 
			{
				switch(op.Operator)
				{
					case BinaryOperator.Add:
						return ((int) leftVal) + ((int) rightVal);
					case BinaryOperator.Subtract:
						return ((int) leftVal) - ((int) rightVal);
					case BinaryOperator.Multiply:
						return ((int) leftVal) * ((int) rightVal);
					case BinaryOperator.Divide:
						return ((int) leftVal) / ((int) rightVal);
					case BinaryOperator.Modulo:
						return ((int) leftVal) % ((int) rightVal);
					case BinaryOperator.ShiftLeft:
						return ((int) leftVal) << ((int) rightVal);
					case BinaryOperator.ShiftRight:
						return ((int) leftVal) >> ((int) rightVal);
					case BinaryOperator.BitwiseAnd:
						return ((int) leftVal) & ((int) rightVal);
					case BinaryOperator.BitwiseOr:
						return ((int) leftVal) | ((int) rightVal);
					case BinaryOperator.BitwiseXor:
						return ((int) leftVal) ^ ((int) rightVal);
					case BinaryOperator.DivisibleBy:
						// DivisibleBy tests for a zero remainder: 9 and 3 give true, 10 and 3 give
						// false.
						return ((int) leftVal) % ((int) rightVal) == 0;
					default:
						engine.SetParsingError(op.Position, op.Line, op.Column, "Invalid operator '{0}'.", op.Operator.ToString());
						return null;
				}
			}
			// Two shorts land here too and give a long. Only + - * / % are handled for longs;
			// shifts and bitwise operators fall through to the double block below, which reports
			// them as invalid.
			if((leftVal is long || leftVal is short || bLeftInt) && (rightVal is long || rightVal is short || bRightInt))
			{
				long lLeft = Convert.ToInt64(leftVal);
				long lRight = Convert.ToInt64(rightVal);
				switch(op.Operator)
				{
					case BinaryOperator.Add:
						return lLeft + lRight;
					case BinaryOperator.Subtract:
						return lLeft - lRight;
					case BinaryOperator.Multiply:
						return lLeft * lRight;
					case BinaryOperator.Divide:
						return lLeft / lRight;
					case BinaryOperator.Modulo:
						return lLeft % lRight;
				}
			}
			// Float operands are widened to double, so float + float yields a double.
			if(leftVal is float || leftVal is double || leftVal is long || leftVal is short || bLeftInt)
			{
				if(rightVal is float || rightVal is double || rightVal is long || rightVal is short || bRightInt)
				{
					switch(op.Operator)
					{
						case BinaryOperator.Add:
							return Convert.ToDouble(leftVal) + Convert.ToDouble(rightVal);
						case BinaryOperator.Subtract:
							return Convert.ToDouble(leftVal) - Convert.ToDouble(rightVal);
						case BinaryOperator.Multiply:
							return Convert.ToDouble(leftVal) * Convert.ToDouble(rightVal);
						case BinaryOperator.Divide:
							return Convert.ToDouble(leftVal) / Convert.ToDouble(rightVal);
						default:
							engine.SetParsingError(op.Position, op.Line, op.Column, "Invalid operator '{0}'.", op.Operator.ToString());
							return null;
					}
				}
			}
			// Any other Add with two non-null operands joins their ToString forms: "a" + 1 gives
			// "a1" and 1 + "a" gives "1a". Other operators on non-numeric values, and Add with a
			// null, yield null without an error.
			if(op.Operator == BinaryOperator.Add && leftVal != null && rightVal != null)
			{
				return leftVal.ToString() + rightVal.ToString();
			}
			return null;
		}

		/// <exclude />
		static object EvalUnaryExpr(TemplateEngine engine, Expression exp)
		{
			UnaryExpression biExp = (UnaryExpression) exp;
			UnaryOperator token = biExp.Operator;
			object rval;

			IdentifierExpression assignmentTarget;

			// Casts use Convert, so they round and parse rather than reinterpret: (int)2.5 gives
			// 2, (int)3.7 gives 4 and (int)"12" gives 12. A failed conversion reports "Invalid
			// casting"; a cast to the dynamic type yields null.
			if(token == UnaryOperator.Cast)
			{
				try
				{
					switch(((TypeExpression)((CastExpression)biExp).ExpType).BuiltInType)
					{
						case BuiltinType.String:
							return Convert.ToString(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Float:
							return Convert.ToSingle(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Double:
							return Convert.ToDouble(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Int:
							return Convert.ToInt32(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Byte:
							return Convert.ToByte(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.SByte:
							return Convert.ToSByte(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Char:
							return Convert.ToChar(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Bool:
							return Convert.ToBoolean(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Long:
							return Convert.ToInt64(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Short:
							return Convert.ToInt16(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.UInt:
							return Convert.ToUInt32(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.ULong:
							return Convert.ToUInt64(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.UShort:
							return Convert.ToUInt16(engine.EvaluateUnaryExpression(biExp.Exp));
						case BuiltinType.Dynamic:
							return null;
					}
				}
				catch(Exception)
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Invalid casting");
					return null;
				}
			}

			// Prefix ++ and -- need a bare variable name; the new value is stored through SetValue
			// and returned. A missing variable, or one holding null, is reported as not found, and
			// types without a branch, such as strings, bools and bytes, are rejected.
			if(token == UnaryOperator.Increment)
			{
				// prefix increment
				assignmentTarget = biExp.Exp as IdentifierExpression;
				if(assignmentTarget == null)
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "++", biExp.Exp.Type);
				} 
				else
				{
					object preVal = engine.GetValue(assignmentTarget.Id);
					if(preVal == null)
					{
						engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Variable '{0}' not found", assignmentTarget.Id);
					} 
					else
					{
						if(preVal is float)
						{
							float newVal = (float) preVal + 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is double)
						{
							double newVal = (double) preVal + 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is int)
						{
							int newVal = (int) preVal + 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is char)
						{
							// A char steps by one code unit, so 'a' becomes 'b'.
							char newVal = (char) ((char) preVal + 1);
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is long)
						{
							long newVal = (long) preVal + 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is short)
						{
							short newVal = (short) ((short) preVal + 1);
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is uint)
						{
							uint newVal = (uint) preVal + 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is ulong)
						{
							ulong newVal = (ulong) preVal + 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is ushort)
						{
							ushort newVal = (ushort) ((ushort)preVal + 1);
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else
						{
							engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "++", assignmentTarget.Id);
						}
					}
				}
				return null;
			}
			else if(token == UnaryOperator.Decrement) // prefix decrement
			{
				assignmentTarget = biExp.Exp as IdentifierExpression;
				if(assignmentTarget == null)
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "--", biExp.Exp.Type);
				} 
				else
				{
					object preVal = engine.GetValue(assignmentTarget.Id);
					if(preVal == null)
					{
						engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Variable '{0}' not found", assignmentTarget.Id);
					} 
					else
					{
						if(preVal is float)
						{
							float newVal = (float) preVal - 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is double)
						{
							double newVal = (double) preVal - 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is int)
						{
							int newVal = (int) preVal - 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is char)
						{
							char newVal = (char) ((char) preVal - 1);
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is long)
						{
							long newVal = (long) preVal - 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is short)
						{
							short newVal = (short) ((short) preVal - 1);
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is uint)
						{
							uint newVal = (uint) preVal - 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is ulong)
						{
							ulong newVal = (ulong) preVal - 1;
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else if(preVal is ushort)
						{
							ushort newVal = (ushort) ((ushort)preVal - 1);
							engine.SetValue(assignmentTarget.Id, newVal);
							return newVal;
						}
						else
						{
							engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "--", assignmentTarget.Id);
						}
					}
				}
				return null;
			}
			// Other operators evaluate the operand first and choose by its runtime type.
			rval = engine.EvaluateUnaryExpression(biExp.Exp);

			if(rval is int)
			{
				switch(token)
				{
					case UnaryOperator.BitwiseNot: 
						return ~(int)rval;
					case UnaryOperator.Not:
						return !ValueHelper.ToBoolean(rval);
					case UnaryOperator.Minus:
						return -(int)rval;
					case UnaryOperator.Plus:
						return (int)rval;
					case UnaryOperator.Decrement:
						return null;
					default:
						engine.SetParsingError(biExp.Position, biExp.Line, biExp.Column, "Invalid operator '{0}'.", biExp.Operator.ToString());
						return null;
				}
			}
			else if(rval is float)
			{
				switch(token)
				{
					case UnaryOperator.Minus:
						return -(float)rval;
					case UnaryOperator.Plus:
						return (float)rval;
					default:
						engine.SetParsingError(biExp.Position, biExp.Line, biExp.Column, "Invalid operator '{0}'.", biExp.Operator.ToString());
						return null;
				}
			}
			else if(rval is double)
			{
				switch(token)
				{
					case UnaryOperator.Minus:
						return -(double)rval;
					case UnaryOperator.Plus:
						return (double)rval;
					default:
						engine.SetParsingError(biExp.Position, biExp.Line, biExp.Column, "Invalid operator '{0}'.", biExp.Operator.ToString());
						return null;
				}
			}
			else if(rval is bool)
			{
				// On a bool, ~ turns true into int 0 and false into int 1, while ! returns the
				// negated bool.
				switch(token)
				{
					case UnaryOperator.BitwiseNot: 
						return ((bool)rval)?0:1;
					case UnaryOperator.Not:
						return (((bool)rval)?0:1) == 1;
					default:
						engine.SetParsingError(biExp.Position, biExp.Line, biExp.Column, "Invalid operator '{0}'.", biExp.Operator.ToString());
						return null;
				}
			} 
			else
			{
				// Operands of other types, such as long or string, are returned unchanged whatever
				// the operator.
				return rval;
			}
		}

		/// <exclude />
		static object EvalPostIncrementExpr(TemplateEngine engine, Expression exp)
		{
			// Postfix form: stores the value plus one and returns the old value, so with x = 5,
			// x++ yields 5 and leaves 6. The operand rules match prefix ++.
			PostIncrementExpression unaryExp = (PostIncrementExpression) exp;
			IdentifierExpression identExpr = unaryExp.Exp as IdentifierExpression;
			if(identExpr == null)
			{
				engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "++", unaryExp.Exp.Type);
			} 
			else
			{
				object postVal = engine.GetValue(identExpr.Id);
				if(postVal == null)
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Variable '{0}' not found", identExpr.Id);
				} 
				else
				{
					if(postVal is float)
					{
						float returnVal = (float) postVal;
						float newVal = returnVal + 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is double)
					{
						double returnVal = (double) postVal;
						double newVal = returnVal + 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is int)
					{
						int returnVal = (int) postVal;
						int newVal = returnVal + 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is char)
					{
						char returnVal = (char) postVal;
						char newVal = (char) (returnVal + 1);
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is long)
					{
						long returnVal = (long) postVal;
						long newVal = returnVal + 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is short)
					{
						short returnVal = (short) postVal;
						short newVal = (short) (returnVal + 1);
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is uint)
					{
						uint returnVal = (uint) postVal;
						uint newVal = returnVal + 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is ulong)
					{
						ulong returnVal = (ulong) postVal;
						ulong newVal = returnVal + 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is ushort)
					{
						ushort returnVal = (ushort) postVal;
						ushort newVal = (ushort) (returnVal + 1);
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else
					{
						engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "++", identExpr.Id);
					}
				}
			}
			return null;
		}

		/// <exclude />
		static object EvalPostDecrementExpr(TemplateEngine engine, Expression exp)
		{
			// Mirror of the postfix increment: with x = 5, x-- yields 5 and leaves 4; a ushort at
			// 0 becomes 65535 through the cast.
			PostDecrementExpression unaryExp = (PostDecrementExpression) exp;
			IdentifierExpression identExpr = unaryExp.Exp as IdentifierExpression;
			if(identExpr == null)
			{
				engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "--", unaryExp.Exp.Type);
			} 
			else
			{
				object postVal = engine.GetValue(identExpr.Id);
				if(postVal == null)
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Variable '{0}' not found", identExpr.Id);
				} 
				else
				{
					if(postVal is float)
					{
						float returnVal = (float) postVal;
						float newVal = returnVal - 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is double)
					{
						double returnVal = (double) postVal;
						double newVal = returnVal - 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is int)
					{
						int returnVal = (int) postVal;
						int newVal = returnVal - 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is char)
					{
						char returnVal = (char) postVal;
						char newVal = (char) (returnVal - 1);
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is long)
					{
						long returnVal = (long) postVal;
						long newVal = returnVal - 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is short)
					{
						short returnVal = (short) postVal;
						short newVal = (short) (returnVal - 1);
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is uint)
					{
						uint returnVal = (uint) postVal;
						uint newVal = returnVal - 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is ulong)
					{
						ulong returnVal = (ulong) postVal;
						ulong newVal = returnVal - 1;
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else if(postVal is ushort)
					{
						ushort returnVal = (ushort) postVal;
						ushort newVal = (ushort) (returnVal - 1);
						engine.SetValue(identExpr.Id, newVal);
						return returnVal;
					}
					else
					{
						engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Operator '{0}' on the expression '{1}' is not allowed", "--", identExpr.Id);
					}
				}
			}
			return null;
		}

		/// <exclude />
		static object EvalAssignmentExpr(TemplateEngine engine, Expression exp)
		{
			// rType stays null unless the right side is evaluated and non-null; it feeds the
			// conversion error message.
			System.Type rType = null;
			AssignmentExpression assignmentExp = (AssignmentExpression) exp;
			IdentifierExpression variable = assignmentExp.Variable as IdentifierExpression;
			//can be property access
			if(variable == null)
			{
				// A left side that is not a plain name is accepted only as name[index] with plain
				// = on a variable holding an IList or IDictionary; the index is evaluated before
				// the right side. Everything else, arr[1] += 1 and obj.Prop = v included, is
				// reported as needing a variable.
				ArrayIndexExpression indexExp = assignmentExp.Variable as ArrayIndexExpression;
				if(indexExp != null)
				{
					variable = indexExp.Exp as IdentifierExpression;
					if(variable != null)
					{
						string id = variable.Id;
						object obj = engine.GetValue(id);
						if(obj is IList)
						{
							IList list = (IList) obj;
							// Convert.ToInt32 lets any numeric value index the list, so 1.0
							// addresses element 1.
							int index = Convert.ToInt32(engine.EvaluateUnaryExpression(indexExp.Index));
							if(assignmentExp.Operator == AssignmentOperator.Assign)
							{
								object value = engine.EvaluateUnaryExpression(assignmentExp.Rhs);
								list[index] = value;
								return value;
							}
						}
						else if(obj is IDictionary)
						{
							IDictionary dict = (IDictionary) obj;
							object index = engine.EvaluateUnaryExpression(indexExp.Index);
							if(assignmentExp.Operator == AssignmentOperator.Assign)
							{
								object value = engine.EvaluateUnaryExpression(assignmentExp.Rhs);
								dict[index] = value;
								return value;
							}
						}
					}
				}
				engine.SetParsingError(assignmentExp.Position, assignmentExp.Line, assignmentExp.Column, "Invalid assignment, left side must be a variable.");
				return null;
			}

			object rValue = engine.EvaluateUnaryExpression(assignmentExp.Rhs);
			string id2;
			// Variables with no declared type keep whatever type the value has and go straight to
			// SetValueAssignment.
			if(variable.BuiltinType == BuiltinType.Dynamic)
			{
				//type is unknown (dynamic)
				id2 = variable.Id;
				return engine.SetValueAssignment(id2, assignmentExp.Operator, rValue);
			}

			//perform a direct assignment
			string id3;
			// When the value already has the declared runtime type it is stored as it is.
			if(rValue != null)
			{
				if(variable.ObjectType.Equals(rType = rValue.GetType()))
				{
					id3 = variable.Id;
					return engine.SetValueAssignment(id3, assignmentExp.Operator, rValue);
				}
			}

			// we need casting
			string varName = variable.Id;
			// Otherwise the value is converted to the declared type with Convert: int x = 3.7
			// stores 4 and string s = 5 stores "5". Conversion exceptions become a "Cannot
			// implicitly convert" error.
			try 
			{
				switch(variable.BuiltinType) {
					case BuiltinType.Bool:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToBoolean(rValue));
					case BuiltinType.Byte:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToByte(rValue));
					case BuiltinType.SByte:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToSByte(rValue));
					case BuiltinType.Char:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToChar(rValue));
					case BuiltinType.Double:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToDouble(rValue));
					case BuiltinType.Float:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToSingle(rValue));
					case BuiltinType.Int:
						return engine.SetValueAssignment(varName, assignmentExp.Operator,  Convert.ToInt32(rValue));
					case BuiltinType.Long:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToInt64(rValue));
					case BuiltinType.Short:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToInt16(rValue));
					case BuiltinType.String:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToString(rValue));
					case BuiltinType.UInt:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToUInt32(rValue));
					case BuiltinType.UShort:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToUInt16(rValue));
					case BuiltinType.Dynamic:
						engine.SetParsingError(assignmentExp.Position, assignmentExp.Line, assignmentExp.Column, "Invalid casting");
						return null;
					// ULong and any type not listed above use Convert.ToUInt64.
					case BuiltinType.ULong:
					default:
						return engine.SetValueAssignment(varName, assignmentExp.Operator, Convert.ToUInt64(rValue));
				}
			}
			catch(Exception) 
			{
				engine.SetParsingError(assignmentExp.Position, assignmentExp.Line, assignmentExp.Column, "Cannot implicitly convert from '{0}' to '{1}'", rType.FullName, variable.ObjectType.FullName);
				return null;
			}

		}

		/// <exclude />
		static object EvalIdentExpr(TemplateEngine engine, Expression exp)
		{
			// Unknown names evaluate to null instead of failing; EvalMethodOrPropertyExpr relies
			// on that to read a leading name as the start of a type path.
			IdentifierExpression ident = (IdentifierExpression) exp;
			return engine.GetValue(ident.Id);
		}

		/// <exclude />
		static object EvalMethodOrPropertyExpr(TemplateEngine engine, Expression exp)
		{
			// Walks a chain such as a.b.c(x) left to right. While the current value is an object,
			// each property or method is resolved on its runtime type; when the chain starts with
			// a name holding no value, the names build a dotted type path until a method call or
			// the end of the chain resolves a static member.
			MemberAccessExpression methodOrPropExpr = (MemberAccessExpression) exp;
			object thisObj = engine.EvaluateUnaryExpression(methodOrPropExpr.Exp);
			bool bFound = false;
			System.Text.StringBuilder typeFullName = null;
			bool isBaseOnVariable = thisObj == null;
			bool hasTypePath = false;
			object result;
			string lastField = null;
			// Example: System.Math.PI with no variable named System starts typeFullName as
			// "System." and marks a type path.
			if(isBaseOnVariable)
			{
				IdentifierExpression ident = methodOrPropExpr.Exp as IdentifierExpression;
				if(ident != null)
				{
					typeFullName = new System.Text.StringBuilder(ident.Id + ".");
					hasTypePath = true;
				}
				else
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Expression '{0}' is not expected", methodOrPropExpr.Exp.ExpressionType.ToString());
					return null;
				}
			} 
			else
			{
				typeFullName = null;
			}

			for(int i = 0; i < methodOrPropExpr.Fields.Count; i++)
			{
				MemberField field = methodOrPropExpr.Fields[ i ];
				lastField = field.Name;

				if(field.Type == MemberFieldType.Property) // it's a field
				{
					// On an object, a non-null property value carries the chain on, a property
					// that exists but holds null ends the chain with null, and a name that is not
					// a property switches to static lookup with typeFullName set to that name.
					if(! isBaseOnVariable)
					{
						try 
						{
							thisObj = GetObjectProperty(engine, thisObj, lastField, ref bFound);
						} 
						catch(TargetInvocationException e)
						{
							engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Error calling '{0}', an exception has thrown: '{1}'", lastField, e.InnerException.Message);
							return null;
						}
						if(thisObj != null)
						{
							continue;
						}
						if(bFound)
						{
							break;
						}
						else
						{
							isBaseOnVariable = true;
							typeFullName = new System.Text.StringBuilder(lastField);
							break;
						}
					}
					else
					{
						// On a type path each property name is appended with a dot, so
						// System.Math.PI builds "System.Math.PI.".
						typeFullName.Append(lastField + '.');
						hasTypePath = true;
					}
				}
				else // it's a method
				{
					// Arguments are evaluated left to right before lookup; a null argument is
					// typed as object, which in GetMethodFromType matches only object parameters.
					object[] args = new object[field.Arguments.Count];
					System.Type[] argTypes = new System.Type[field.Arguments.Count];
					for(int j = 0; j < args.Length; j++)
					{
						args[j] = engine.EvaluateUnaryExpression(field.Arguments[j]);
						argTypes[j] = args[j] != null ? args[j].GetType() : typeof(object);
					}

					if(! isBaseOnVariable)
					{
						try 
						{
							thisObj = GetObjectMethod(engine, thisObj, lastField, args, argTypes, ref bFound);
						} 
						catch(TargetInvocationException e)
						{
							engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Error calling '{0}', an exception has thrown: '{1}'", lastField, e.InnerException.Message);
							return null;
						}
						if(! bFound)
						{
							engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Function '{0}' not found or arguments are invalid", lastField);
							return null;
						}
					}
					else
					{
						// A method call ends the type path: the trailing dot is removed, e.g.
						// "System.Math." becomes "System.Math" for Max(1, 2), and the static
						// method's result becomes the object for any later members.
						isBaseOnVariable = false;
						typeFullName.Length --; // remove the last dot.
						try 
						{
							thisObj = GetStaticMethod(engine, typeFullName.ToString(), lastField, args, argTypes, ref bFound);
						} 
						catch(TargetInvocationException e)
						{
							engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Error calling '{0}', an exception has thrown: '{1}'", lastField, e.InnerException.Message);
							return null;
						}
						if(! bFound)
						{
							engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Function '{0}' not found or arguments are invalid", "" + typeFullName + '.' + lastField);
							return null;
						}
					}
				}
			}

			// A chain still on a type path at its end resolves its last name as a static property
			// or field.
			if(isBaseOnVariable)
			{
				if(hasTypePath)
				{
					// Strips "." plus the last name plus "." from the end: "System.Math.PI." has
					// 15 characters, loses 2 + 2 and becomes "System.Math".
					typeFullName.Length -= lastField.Length + 2;
				}
				else
				{
					// Reached after an object lacked a property: the leading identifier becomes
					// the type name, so obj.Missing looks for Missing on a type named obj and,
					// when none exists, reports "Property 'obj.Missing' not found".
					IdentifierExpression ident = methodOrPropExpr.Exp as IdentifierExpression;
					if(ident != null)
					{
						typeFullName = new System.Text.StringBuilder(ident.Id);
					}
				}
				try 
				{
					thisObj = GetStaticProperty(engine, typeFullName.ToString(), lastField, ref bFound);
				} 
				catch(TargetInvocationException e)
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Error calling '{0}', an exception has thrown: '{1}'", lastField, e.InnerException.Message);
					return null;
				}
				if(! bFound)
				{
					engine.SetParsingError(exp.Position, exp.Line, exp.Column, "Property '{0}' not found", "" + typeFullName + '.' + lastField);
					return null;
				}
			}
			result = thisObj;
			return result;
		}

		/// <exclude />
		static object EvalFixedValueExpr(TemplateEngine engine, Expression exp)
		{
			FixedValueExpression expVal = (FixedValueExpression) exp;
			return expVal.Value;
		}

		static object EvalBuiltinType(TemplateEngine engine, Expression exp)
		{
			BuiltinTypeExpression expVal = (BuiltinTypeExpression) exp;
			return expVal.Value;
		}

		/// <exclude />
		static object EvalBoolValue(TemplateEngine engine, Expression exp)
		{
			return ((BoolExpression)exp).Value;
		}

		/// <exclude />
		static object EvalIntValue(TemplateEngine engine, Expression exp)
		{
			return ((IntExpression) exp).Value;
		}

		/// <exclude />
		static object EvalRawData(TemplateEngine engine, Expression exp)
		{
			return ((RawDataExpression) exp).Data;
		}

		/// <exclude />
		static object EvalString(TemplateEngine engine, Expression exp)
		{
			// The literal's parts are evaluated in order and joined; a part that evaluates to null
			// adds nothing, since StringBuilder.Append of null appends nothing.
			StringExpression strVal = (StringExpression) exp;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for(int i = 0; i < strVal.Exps.Count; i ++)
			{
				sb.Append(engine.EvaluateUnaryExpression(strVal.Exps[i]));
			}
			return sb.ToString();
		}

		/// <exclude />
		static object EvalChar(TemplateEngine engine, Expression exp)
		{
			return ((CharExpression) exp).Character;
		}

		/// <exclude />
		static object EvalArray(TemplateEngine engine, Expression exp)
		{
			// An empty literal yields an ArrayList. Otherwise neighbouring elements are compared
			// with VerifyTypes, and if all match and none is null the result is a typed array of
			// the first element's type: [1, 2, 3] gives int[], while [1, "a"] or [null, 1] give
			// object[].
			ArrayExpression val = exp as ArrayExpression;
			bool heterogeneous = false;
			if(val.Exps.Count == 0) {
				return new ArrayList();
			}
			object[] objs = new object[val.Exps.Count];
			for(int i = 0; i < objs.Length; i ++)
			{
				Expression child = val.Exps[ i ];
				if(child == null)
				{
					objs[i] = val.Exps[i];
				}
				else
				{
					objs[i] = engine.EvaluateUnaryExpression(val.Exps[i]);
				}
				if(! heterogeneous && i > 0)
				{
					heterogeneous = objs[i] == null || objs[i - 1] == null || !TemplateEngine.VerifyTypes(objs[i].GetType(), objs[i - 1].GetType());
				}
			}

			if(heterogeneous || objs[0] == null)
			{
				return objs;
			}
			else
			{
				// generate homogeneous array type
				Array arr = Array.CreateInstance(objs[0].GetType(), objs.Length);
				objs.CopyTo(arr, 0);
				return arr;
			}
		}

		/// <exclude />
		static object EvalDictionary(TemplateEngine engine, Expression exp)
		{
			// Items alternate key and value: {"a", 1, "b", 2} maps a to 1 and b to 2. With an odd
			// count the final key has no value and is dropped.
			DictionaryExpression val = exp as DictionaryExpression;
			SfbOrderedDictionary<object, object> hash = new SfbOrderedDictionary<object, object>();
			object key = null;
			for(int i = 0; i < val.Exps.Count; i ++)
			{
				Expression child = val.Exps[ i ];
				object item;
				if(child == null)
				{
					item = val.Exps[i];
				}
				else
				{
					item = engine.EvaluateUnaryExpression(val.Exps[i]);
				}
				if(i % 2 == 0)
				{
					key = item;
				}
				else
				{
					hash.Add(key, item);
				}
			}

			return hash;
		}

		/// <exclude />
		static object EvalTplFnInvokeStatement(TemplateEngine engine, Expression exp)
		{
			// All arguments are evaluated before the function runs, so the function sees curPos at
			// the last expression evaluated, not at the call. Unknown function names are reported
			// and yield null.
			FunctionCallExpression call = (FunctionCallExpression) exp;
			object ret;
			if(! engine.functions.ContainsKey(call.FuncName))
			{
				engine.SetParsingError(call.Position, call.Line, call.Column, "Function '{0}' not found or arguments are invalid", call.FuncName);
				return null;
			} 
			else
			{
				TplRuntimeFunction func = engine.functions[ call.FuncName ];
				int len = call.Args.Count;
				object[] args = new object[ len ];
				for(int i = 0; i < len; i ++)
				{
					args[ i ] = engine.EvaluateUnaryExpression(call.Args[ i ]);
				}

				ret = func.Invoke(engine, args);
			}
			return ret;
		}

		/// <exclude />
		static object EvalConditionalExp(TemplateEngine engine, Expression exp)
		{
			// Only the chosen branch is evaluated.
			ConditionalExpression termExp = (ConditionalExpression) exp;
			if(!ValueHelper.ToBoolean(engine.EvaluateUnaryExpression(termExp.Condition)))
			{
				return engine.EvaluateUnaryExpression(termExp.FalseCase);
			}
			else
			{
				return engine.EvaluateUnaryExpression(termExp.TrueCase);
			}
		}

		/// <exclude />
		static object EvalArrayIndex(TemplateEngine engine, Expression exp)
		{
			System.Object retVal;
			ArrayIndexExpression arrayIndex = (ArrayIndexExpression) exp;
			object arr = engine.EvaluateUnaryExpression(arrayIndex.Exp);
			object index = engine.EvaluateUnaryExpression(arrayIndex.Index);

			IList list;
			IDictionary dict;
			string str;

			// Lists need a boxed int index, so a long or double index fails the unboxing cast;
			// out-of-range indices are reported with the valid bounds. Dictionaries take any key,
			// and strings return the char at the index, so "abc"[1] is 'b'. Any other value, null
			// included, indexes to null.
			if((list = arr as IList) != null)
			{
				int nIndex = (int) index;
				if(nIndex < 0 || nIndex >= list.Count)
				{
					engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Index is out of range, must be from {0} to {1}", 0, list.Count - 1);
					return null;
				} 
				else
				{
					retVal = list[nIndex];
				}
			}
			else if((dict = arr as IDictionary) != null)
			{
				retVal = dict[index];
			}
			else if((str = arr as string) != null)
			{
				retVal = str[(int) index];
			}
			else
			{
				retVal = null;
			}
			return retVal;
		}

		/// <exclude />
		static bool VerifyTypes(System.Type t1, System.Type t2)
		{
			// Accepts an exact match or t2 being t1's direct base: string against object passes,
			// since string's base is object, but int against object fails, since int's base is
			// ValueType.
			return t1.Equals(t2) || (t1.BaseType != (System.Type) null && t1.BaseType.Equals(t2));
		}

		/// <exclude />
		static System.Type GetTypeNamespace(TemplateEngine engine, string typeName)
		{
			// The name is tried as given, then as "Namespace.Name", plus ",Assembly" when the
			// using names one, for each using in order, ignoring case. Example: "Math" fails as
			// given and resolves as "System.Math" through the default using. Hits are cached under
			// the name that worked, so "Math" goes to Type.GetType again on each call before the
			// cached "System.Math" is found.
			System.Type type;
			lock(typeCache)
			if(!typeCache.TryGetValue(typeName, out type))
			{
				type = System.Type.GetType(typeName, false, true);
				if(type != null)
				{
					typeCache[typeName] = type;
				}
				else
				{
					for(int i = 0; i < engine.usings.Count; i++)
					{
						UsingItem item = engine.usings[i];
						string fullName;
						if(item.Assembly != null)
						{
							fullName = item.Namespace + "." + typeName + "," + item.Assembly;
						}
						else
						{
							fullName = item.Namespace + "." + typeName;
						}
						if(typeCache.TryGetValue(fullName, out type))
						{
							break;
						}
						type = System.Type.GetType(fullName, false, true);
						if(type != null)
						{
							typeCache[fullName] = type;
							break;
						}
					}
				}
			}
			return type;
		}

		/// <exclude />
		static bool VerifyStaticMethodRestriction(TemplateEngine engine, string name)
		{
			// Returns true, meaning refused, only when the restricted list has a pattern matching
			// the name and the allowed list is empty or has no match; a CheckWildcards result of
			// -1 is read as no match. An allowed match therefore overrides a restricted one, and
			// an empty restricted list refuses nothing.
			return engine.restrictedMethodList != null && engine.restrictedMethodList.Count > 0 && engine.restrictedMethodList.CheckWildcards(name) != -1 && (engine.allowedMethodList == null || engine.allowedMethodList.Count == 0 || engine.allowedMethodList.CheckWildcards(name) == -1);
		}

		/// <exclude />
		static bool VerifyPropertyRestriction(TemplateEngine engine, string name)
		{
			return engine.restrictedPropertyList != null && engine.restrictedPropertyList.Count > 0 && engine.restrictedPropertyList.CheckWildcards(name) != -1 && (engine.allowedPropertyList == null || engine.allowedPropertyList.Count == 0 || engine.allowedPropertyList.CheckWildcards(name) == -1);
		}

		/// <exclude />
		static MethodInfo GetMethodFromType(System.Type type, string name, bool isStatic, object[] args, System.Type[] argTypes, ref int paramsArrayIndex)
		{
			// Candidates are the public methods of that name, matched ignoring case; instance
			// methods are always included, and static ones are added when isStatic is set.
			BindingFlags mask = BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance;
			if (isStatic)
				mask |= BindingFlags.Static;
			MemberInfo[] members = type.GetMember(name, MemberTypes.Method, mask);
			MethodInfo lastResort = null;
			for (int j = 0; j < members.Length; j ++)
			{
				// for each method candidate
				MethodInfo m = (MethodInfo) members[j];
				ParameterInfo[] parameterInfos = m.GetParameters();
				// An exact candidate has the same count and each argument's runtime type equals
				// its parameter type, or the parameter is object; the first one found wins with
				// paramsArrayIndex -1. There is no widening, so an int argument matches neither a
				// long nor a double parameter.
				if(parameterInfos.Length == args.Length) 
				{
					int k;
					for(k = 0; k < parameterInfos.Length; k ++)
					{
						if(! argTypes[k].Equals(parameterInfos[k].ParameterType) && ! parameterInfos[k].ParameterType.Equals(typeof(object)))
							break;
					}
					if(k == parameterInfos.Length)
					{
						paramsArrayIndex = -1;
						return m;
					}
				} 
				else
				{
					// With a different count, a candidate becomes the fallback if every parameter
					// before an object[] parameter matches exactly, and paramsArrayIndex records
					// that position. Example: ("x", 1, 2) against M(string, object[]) stops at
					// index 1. A later fallback replaces an earlier one, and a later exact match
					// still wins.
					int k;
					for(k = 0; k < parameterInfos.Length; k ++)
					{
						if(k >= args.Length)
							break;
						if(parameterInfos[ k ].ParameterType.Equals(typeof(object[])))
						{
							lastResort = m;
							paramsArrayIndex = k;
							break;
						}
						else if(! argTypes[ k ].Equals(parameterInfos[ k ].ParameterType))
						{
							break;
						}
					}
				}
			}
			return lastResort;
		}

		/// <exclude />
		static object[] PrepareParamsArray(MethodEntry method, object[] args)
		{
			// Packs the arguments from ParamsArrayIndex onward into one object[]: with index 1,
			// ("x", 1, 2) becomes ("x", [1, 2]); with exactly that many arguments the packed array
			// is empty.
			if(method.ParamsArrayIndex != -1) 
			{
				// transform function to a call with params array
				object[] newArgs = new object[ method.ParamsArrayIndex + 1 ];
				int j;
				for(j = 0; j < method.ParamsArrayIndex; j ++)
				{
					newArgs[j] = args[ j ];
				}

				object[] paramArgs = new object[ args.Length - method.ParamsArrayIndex ];
				int k = 0;
				for (int i = method.ParamsArrayIndex; i < args.Length; i ++)
				{
					paramArgs[ k++ ] = args[ i ];
				}

				newArgs[j] = paramArgs;
				args = newArgs;
			}
			return args;
		}

		/// <exclude />
		static string GenerateSignature(System.Type[] types)
		{
			// Joins full type names with no separator, so String and Int32 give
			// "System.StringSystem.Int32"; with the member name this forms the method cache key,
			// giving each distinct set of argument types its own entry.
			System.Text.StringBuilder type = new System.Text.StringBuilder();
			for(int i = 0; i < types.Length; i ++)
			{
				type.Append(types[ i ].FullName);
			}
			return type.ToString();
		}

		/// <exclude />
		static object GetStaticMethod(TemplateEngine engine, string typeName, string name, object[] args, System.Type[] argTypes, ref bool found)
		{
			// An unresolved type returns null and leaves found as the caller passed it.
			System.Type type = GetTypeNamespace(engine, typeName);
			if (type == null)
			{
				return null;
			}
			string fullName = type.FullName + '.' + name;
			string key = fullName + '_' + GenerateSignature(argTypes);
			// A refused method is reported and found is set to true so the caller does not add a
			// second "not found" error.
			if(VerifyStaticMethodRestriction(engine, fullName))
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Method '{0}' is restricted.", fullName);
				found = true;
				return null;
			}
			MethodEntry methodEntry;
			// Lookup and rebuild run under the methodTable lock; the inner lock on the same object
			// is reentrant and adds nothing. A cached entry is rebuilt when its method's module
			// name differs from the type's, and only successful lookups are cached, so a miss is
			// searched again on each call.
			lock (methodTable)
			if((! methodTable.TryGetValue(key, out methodEntry)) || methodEntry.MethodInfo.ReflectedType.Module.Name != type.Module.Name)
			{
				lock (methodTable) 
				{
					methodEntry = new MethodEntry();
					methodEntry.MethodInfo = GetMethodFromType(type, name, true, args, argTypes, ref methodEntry.ParamsArrayIndex);
					if(methodEntry.MethodInfo != null)
					{
						methodTable[key] = methodEntry;
					}
				}
			}
			if(methodEntry.MethodInfo != null)
			{
				found = true;
				args = PrepareParamsArray(methodEntry, args);
				// Reflection wraps exceptions thrown by the called method in
				// TargetInvocationException, which EvalMethodOrPropertyExpr turns into an error
				// message.
				return methodEntry.MethodInfo.Invoke(null, args);
			}
			found = false;
			return null;
		}

		/// <exclude />
		static object GetObjectMethod(TemplateEngine engine, object obj, string name, object[] args, System.Type[] argTypes, ref bool bFound)
		{
			// Instance counterpart of GetStaticMethod, using the object's runtime type; the method
			// lists are checked against names such as "System.String.ToUpper".
			System.Type type = obj.GetType();
			string funcName = type.FullName + '.' + name;
			string key = funcName + '_' + GenerateSignature(argTypes);
			if(VerifyStaticMethodRestriction(engine, funcName))
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Method '{0}' is restricted.", funcName);
				bFound = true;
				return null;
			}
			MethodEntry methodEntry;
			lock (methodTable)
			if((! methodTable.TryGetValue(key, out methodEntry)) || methodEntry.MethodInfo.ReflectedType.Module.Name != type.Module.Name)
			{
				lock (methodTable) 
				{
					methodEntry = new MethodEntry();
					methodEntry.MethodInfo = GetMethodFromType(type, name, false, args, argTypes, ref methodEntry.ParamsArrayIndex);
					if(methodEntry.MethodInfo != null)
					{
						methodTable[key] = methodEntry;
					}
				}
			}
			if(methodEntry.MethodInfo != null)
			{
				bFound = true;
				args = PrepareParamsArray(methodEntry, args);
				return methodEntry.MethodInfo.Invoke(obj, args);
			}
			bFound = false;
			return null;
		}

		/// <exclude />
		static object GetStaticProperty(TemplateEngine engine, string typeName, string name, ref bool bFound)
		{
			// Resolves the type through the usings and checks the property lists, then tries a
			// cached field, then a cached or newly found property, then a newly found field; only
			// hits are cached.
			System.Type type = GetTypeNamespace(engine, typeName);
			if (type == null)
			{
				return null;
			}
			string fullName = type.FullName + '.' + name;
			if(VerifyPropertyRestriction(engine, fullName))
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Property '{0}' is restricted.", fullName);
				bFound = true;
				return null;
			}
			FieldInfo fieldInfo;
			PropertyInfo propInfo;
			lock (propertyTable)
			{
				if(fieldTable.TryGetValue(fullName, out fieldInfo))
				{
					bFound = true;
					object result = fieldInfo.GetValue(null);
					return result;
				}
				if((! propertyTable.TryGetValue(fullName, out propInfo)) || propInfo.ReflectedType.Module.Name != type.Module.Name) 
				{
					propInfo = type.GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty);
					if(propInfo != null)
					{
						propertyTable[fullName] = propInfo;
					}
					else
					{
						fieldInfo = type.GetField(name, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField);
						if(fieldInfo != null)
						{
							fieldTable[fullName] = fieldInfo;
							bFound = true;
							object result = fieldInfo.GetValue(null);
							return result;
						}
					}
				}
			}
			if(propInfo != null)
			{
				bFound = true;
				object result = propInfo.GetValue(null, null);
				return result;
			}
			bFound = false;
			return null;
		}

		/// <exclude />
		static object GetObjectProperty(TemplateEngine engine, object obj, string name, ref bool bFound)
		{
			// Reads a public instance property of the object's runtime type, matched ignoring
			// case, so "length" finds Length; fields are not looked up on objects.
			System.Type type = obj.GetType();
			string fullName = type.FullName + '.' + name;
			if(VerifyPropertyRestriction(engine, fullName)) 
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Property '{0}' is restricted.", fullName);
				bFound = true;
				return null;
			}

			PropertyInfo propInfo;
			lock (propertyTable)
			if((! propertyTable.TryGetValue(fullName, out propInfo)) || propInfo.ReflectedType.Module.Name != type.Module.Name) 
			{
				lock (propertyTable) 
				{
					propInfo = type.GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
					if(propInfo != null)
					{
						propertyTable[fullName] = propInfo;
					}
				}
			}

			if(propInfo != null)
			{
				bFound = true;
				object result = propInfo.GetValue(obj, null);
				return result;
			}
			else
			{
				bFound = false;
				return null;
			}
		}

		/// <summary>
		/// Verifies that a runtime function received the expected number of arguments.
		/// </summary>
		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int count)
		{
			// A count mismatch is reported at curPos and false is returned; the built-in functions
			// then return an empty string.
			if(args.Length != count)
			{
				dt.SetParsingError(dt.curPos.Position, dt.curPos.Line, dt.curPos.Column, "Passed {0} arguments but function {1} needs {2} arguments", args.Length, name, count);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Verifies that a runtime function received the expected number and types of arguments.
		/// </summary>
		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int count, params System.Type[] types)
		{
			// Type checks run first over the positions both arrays cover; a null type slot or a
			// null argument skips that position, so a null argument passes any type check and
			// IsEmpty(null) returns true.
			for(int i = 0; i < types.Length && i < args.Length; i++)
			{
				System.Type type = types[i];
				if(type != null && args[i] != null && !VerifyTypes(args[i].GetType(), type))
				{
					dt.SetParsingError(dt.curPos.Position, dt.curPos.Line, dt.curPos.Column, "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", i + 1, name, args[i].GetType().FullName, types[i].FullName);
					return false;
				}
			}
			if(args.Length != count)
			{
				dt.SetParsingError(dt.curPos.Position, dt.curPos.Line, dt.curPos.Column, "Passed {0} arguments but function {1} needs {2} arguments", args.Length, name, count);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Verifies that a runtime function received a number of arguments within the given range.
		/// </summary>
		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int countFrom, int countTo)
		{
			// Both bounds are inclusive: countFrom 2 and countTo 3 accept two or three arguments.
			if(args.Length < countFrom || args.Length > countTo)
			{
				dt.SetParsingError(dt.curPos.Position, dt.curPos.Line, dt.curPos.Column, "Passed {0} arguments but function {1} needs {2}->{3} arguments", args.Length, name, countFrom, countTo);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Verifies that a runtime function received a number of arguments within the given range and of the expected types.
		/// </summary>
		public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int countFrom, int countTo, params System.Type[] types)
		{
			for(int i = 0; i < types.Length && i < args.Length; i++)
			{
				System.Type type = types[i];
				if(type != null && args[i] != null && !VerifyTypes(args[i].GetType(), type))
				{
					dt.SetParsingError(dt.curPos.Position, dt.curPos.Line, dt.curPos.Column, "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", i + 1, name, args[i].GetType().FullName, types[i].FullName);
					return false;
				}
			}
			if(args.Length < countFrom || args.Length > countTo)
			{
				dt.SetParsingError(dt.curPos.Position, dt.curPos.Line, dt.curPos.Column, "Passed {0} arguments but function {1} needs {2}->{3} arguments", args.Length, name, countFrom, countTo);
				return false;
			}
			return true;
		}

		/// <exclude />
		static object FnTypeof(TemplateEngine engine, object[] args)
		{
			// Aliases such as "int" map to their types; other names go to Type.GetType without the
			// usings and with case kept, so "System.Text.StringBuilder" resolves and
			// "StringBuilder" gives null.
			if(!VerifyParameters(engine, "typeof", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			// The alias table is built once under the typeCache lock; later calls find it already
			// set.
			lock(typeCache)
			if(typesDict == null)
			{
				typesDict = new Dictionary<string, System.Type>();
				typesDict.Add("string", typeof(string));
				typesDict.Add("bool", typeof(bool));
				typesDict.Add("char", typeof(char));
				typesDict.Add("byte", typeof(byte));
				typesDict.Add("sbyte", typeof(sbyte));
				typesDict.Add("double", typeof(double));
				typesDict.Add("float", typeof(float));
				typesDict.Add("int", typeof(int));
				typesDict.Add("long", typeof(long));
				typesDict.Add("short", typeof(short));
				typesDict.Add("uint", typeof(uint));
				typesDict.Add("ulong", typeof(ulong));
				typesDict.Add("ushort", typeof(ushort));
			}
			string typeName = args[0] as string;
			if(typeName != null)
			{
				if(typesDict.ContainsKey(typeName))
				{
					return typesDict[typeName];
				}
				return System.Type.GetType(typeName);
			}
			return null;
		}

		/// <exclude />
		static object FnGetTemplateSourceDir(TemplateEngine engine, object[] args)
		{
			// Returns the current template's source directory relative to a root prefix, with
			// backslashes turned into slashes and the prefix compared ignoring case. Example:
			// source directory "C:\site\pages\news" with root "C:\site" gives "/pages/news".
			// Without a matching prefix the full directory is returned unchanged.
			if(!VerifyParameters(engine, "GetTemplateSourceDir", args, 0, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			if(args.Length == 0)
			{
				if(!string.IsNullOrEmpty(engine.rootTemplatePath) && string.Compare(engine.currentTemplate.TemplateSourceDir, 0, engine.rootTemplatePath, 0, engine.rootTemplatePath.Length, true) == 0)
				{
					return engine.currentTemplate.TemplateSourceDir.Substring(engine.rootTemplatePath.Length).Replace('\\', '/');
				}
			}
			else
			{
				string rootPath = (string) args[0];
				if(string.Compare(engine.currentTemplate.TemplateSourceDir, 0, rootPath, 0, rootPath.Length, true) == 0)
				{
					return engine.currentTemplate.TemplateSourceDir.Substring(rootPath.Length).Replace('\\', '/');
				}
			}
			return engine.currentTemplate.TemplateSourceDir;
		}

		/// <exclude />
		static object FnUsing(TemplateEngine engine, object[] args)
		{
			// Adds to this engine's using list for every later lookup, not just the current
			// template, and writes nothing.
			if(!VerifyParameters(engine, "using", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			string name = args[0] as string;
			if(string.IsNullOrEmpty(name))
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Parameter cannot be empty");
				return string.Empty;
			}
			engine.UsingNamespace(name);
			return string.Empty;
		}

		/// <exclude />
		static object FnIsEmpty(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "IsEmpty", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			string str = args[0] as string;
			return string.IsNullOrEmpty(str);
		}

		/// <exclude />
		static object FnIsNotEmpty(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "IsNotEmpty", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			string str = args[0] as string;
			return !string.IsNullOrEmpty(str);
		}

		/// <exclude />
		static object FnEven(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "Even", args, 1))
			{
				return string.Empty;
			}
			try
			{
				// Convert.ToInt32 accepts numbers and numeric text, so Even(4.0) and Even("6") are
				// both true.
				return Convert.ToInt32(args[0]) % 2 == 0;
			}
			catch(FormatException)
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Parameter '{0}' cannot be converted to int type", args[0].ToString());
				return string.Empty;
			}
		}

		/// <exclude />
		static object FnOdd(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "Odd", args, 1))
			{
				return string.Empty;
			}
			try
			{
				// Same conversion as Even: Odd(7) is true and Odd(8) false.
				return Convert.ToInt32(args[0]) % 2 == 1;
			}
			catch(FormatException)
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Parameter '{0}' cannot be converted to int type", args[0].ToString());
				return string.Empty;
			}
		}

		/// <exclude />
		static object FnLower(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "Lower", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			object value = args[0];
			if(value == null)
			{
				return string.Empty;
			}
			string str = value as string;
			if(str != null)
			{
				return str.ToLower();
			}
			return value.ToString().ToLower();
		}

		/// <exclude />
		static object FnUpper(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "Upper", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			object value = args[0];
			if(value == null)
			{
				return string.Empty;
			}
			string str = value as string;
			if(str != null)
			{
				return str.ToUpper();
			}
			return value.ToString().ToUpper();
		}

		/// <exclude />
		static string PadRightString(string str, int width, string padding)
		{
			// Appends the padding once per missing character, so width counts characters of str
			// rather than of the result: ("ab", 4, "xy") gives "abxyxy". A str already width long
			// or longer is returned unchanged.
			if(str.Length < width)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder(str);
				for(int i = 0; i < width - str.Length; i++)
				{
					sb.Append(padding);
				}
				return sb.ToString();
			}
			return str;
		}

		/// <exclude />
		static string PadLeftString(string str, int width, string padding)
		{
			// Inserts the padding at the front once per missing character: ("7", 3, "0") gives
			// "007".
			if(str.Length < width)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder(str);
				for(int i = 0; i < width - str.Length; i++)
				{
					sb.Insert(0, padding);
				}
				return sb.ToString();
			}
			return str;
		}

		/// <exclude />
		static object FnPadLeft(TemplateEngine engine, object[] args)
		{
			// Takes a value, a width and optional padding text that defaults to one space; a null
			// value yields an empty string and non-strings are padded via ToString.
			if(!VerifyParameters(engine, "PadLeft", args, 2, 3))
			{
				return string.Empty;
			}
			object value = args[0];
			if(value == null)
			{
				return string.Empty;
			}
			int width;
			try
			{
				width = Convert.ToInt32(args[1]);
			}
			catch(FormatException)
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Parameter '{0}' cannot be converted to int type", args[1].ToString());
				return string.Empty;
			}
			string padding = args.Length == 3 ? args[2].ToString() : " ";
			string str = value as string;
			if(str != null)
			{
				return PadLeftString(str, width, padding);
			}
			return PadLeftString(value.ToString(), width, padding);
		}

		/// <exclude />
		static object FnPadRight(TemplateEngine engine, object[] args)
		{
			// Same arguments and rules as PadLeft, padding on the right.
			if(!VerifyParameters(engine, "PadRight", args, 2, 3))
			{
				return string.Empty;
			}
			object value = args[0];
			if(value == null)
			{
				return string.Empty;
			}
			int width;
			try
			{
				width = Convert.ToInt32(args[1]);
			}
			catch(FormatException)
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Parameter '{0}' cannot be converted to int type", args[1].ToString());
				return string.Empty;
			}
			string padding = args.Length == 3 ? args[2].ToString() : " ";
			string str = value as string;
			if(str != null)
			{
				return PadRightString(str, width, padding);
			}
			return PadRightString(value.ToString(), width, padding);
		}

		/// <exclude />
		static object FnIsDefined(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "IsDefined", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			// True for any name in the variable table, built-ins such as "null" included; a
			// variable set to null has been removed and reads as undefined.
			return engine.values.ContainsKey((string) args[0]);
		}

		/// <exclude />
		static object FnCompareString(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "CompareString", args, 2, 3, new System.Type[] { typeof(string), typeof(string), typeof(bool) }))
			{
				return string.Empty;
			}
			// The third argument defaults to true, so comparisons ignore case unless false is
			// passed: "a" against "A" then gives 0.
			bool ignoreCase = args.Length == 3 ? (bool) args[2] : true;
			return string.Compare((string) args[0], (string) args[1], ignoreCase);
		}

		/// <exclude />
		static object FnFormat(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "Format", args, 2))
			{
				return string.Empty;
			}
			// IFormattable values such as numbers and dates use the second argument as a format
			// string: Format(3.14159, "F2") gives "3.14" where the current culture uses a period.
			// Strings act as composite formats with the remaining argument: Format("{0}!", "x")
			// gives "x!". Null gives "<null>" and other objects their ToString.
			string format = args[1].ToString();
			object value = args[0];
			IFormattable formattable = value as IFormattable;
			if(formattable != null)
			{
				return formattable.ToString(format, null);
			}
			string str = value as string;
			if(str != null)
			{
				object[] formatArgs = new object[args.Length - 1];
				Array.Copy(args, 1, formatArgs, 0, formatArgs.Length);
				return string.Format(null, str, formatArgs);
			}
			if(value == null)
			{
				return "<null>";
			}
			return value.ToString();
		}

		/// <exclude />
		static object FnStrLen(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "StrLen", args, 1, new System.Type[] { typeof(string) }))
			{
				return string.Empty;
			}
			return ((string) args[0]).Length;
		}

		/// <exclude />
		static object FnLen(TemplateEngine engine, object[] args)
		{
			// Counts collections, returns a string's length, and returns 0 for null or any other
			// value.
			if(!VerifyParameters(engine, "Len", args, 1))
			{
				return string.Empty;
			}
			object value = args[0];
			ICollection collection = value as ICollection;
			if(collection != null)
			{
				return collection.Count;
			}
			IList list = value as IList;
			if(list != null)
			{
				return list.Count;
			}
			IDictionary dict = value as IDictionary;
			if(dict != null)
			{
				return dict.Count;
			}
			string str = value as string;
			if(str != null)
			{
				return str.Length;
			}
			return 0;
		}

		/// <exclude />
		static object FnToInt(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "ToInt", args, 1))
			{
				return string.Empty;
			}
			// Convert.ToInt32 parses text and rounds doubles, so ToInt("12") is 12 and ToInt(2.5)
			// is 2.
			return Convert.ToInt32(args[0]);
		}

		/// <exclude />
		static object FnToFloat(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "ToFloat", args, 1))
			{
				return string.Empty;
			}
			return Convert.ToSingle(args[0]);
		}

		/// <exclude />
		static object FnToDouble(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "ToDouble", args, 1))
			{
				return string.Empty;
			}
			return Convert.ToDouble(args[0]);
		}

		/// <exclude />
		static object FnNewFixedArray(TemplateEngine engine, object[] args)
		{
			// Expects a Type and an int: NewFixedArray(typeof("int"), 3) gives an int[3] of zeros.
			if(!(args[0] is System.Type))
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "NewFixedArray", args[0].GetType().FullName, "System.Type");
				return string.Empty;
			}
			if(!(args[1] is int))
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 2, "NewFixedArray", args[1].GetType().FullName, "System.Int");
				return string.Empty;
			}
			return Array.CreateInstance((System.Type) args[0], (int) args[1]);
		}

		/// <exclude />
		static object FnStrip(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "Strip", args, 1))
			{
				return string.Empty;
			}
			// Copies non-null items into a new ArrayList, keeping only the values of a dictionary;
			// a value that is not a collection yields null.
			ArrayList result = new ArrayList();
			object value = args[0];
			IList list = value as IList;
			if(list != null)
			{
				for(int i = 0; i < list.Count; i++)
				{
					object item = list[i];
					if(item != null)
					{
						result.Add(item);
					}
				}
				return result;
			}
			IDictionary dict = value as IDictionary;
			if(dict != null)
			{
				foreach(object item in dict.Values)
				{
					if(item != null)
					{
						result.Add(item);
					}
				}
				return result;
			}
			ICollection collection = value as ICollection;
			if(collection != null)
			{
				foreach(object item in collection)
				{
					if(item != null)
					{
						result.Add(item);
					}
				}
				return result;
			}
			return null;
		}

		/// <exclude />
		static object FnWriteArraySeparator(TemplateEngine engine, object[] args)
		{
			// Writes the items straight to the output: [1, null, 3] with "," writes "1,<null>,3",
			// and a third argument replaces "<null>". The function returns an empty string, so an
			// output expression around it adds nothing more.
			if(!VerifyParameters(engine, "WriteArraySeparator", args, 2, 3, new System.Type[] { null, typeof(string), typeof(string) }))
			{
				return string.Empty;
			}
			ICollection collection = args[0] as ICollection;
			if(collection != null)
			{
				if(args.Length == 2)
				{
					string separator = args[1] as string;
					int count = collection.Count;
					int index = 0;
					foreach(object item in collection)
					{
						if(item != null)
						{
							engine.writer.Write(item.ToString());
						}
						else
						{
							engine.writer.Write("<null>");
						}
						// Pre-increment against the count leaves out the separator after the last
						// item.
						if(++index < count)
						{
							engine.writer.Write(separator);
						}
					}
				}
				else
				{
					string separator = args[1] as string;
					string nullText = args[2] as string;
					int count = collection.Count;
					int index = 0;
					foreach(object item in collection)
					{
						if(item != null)
						{
							engine.writer.Write(item.ToString());
						}
						else
						{
							engine.writer.Write(nullText);
						}
						if(++index < count)
						{
							engine.writer.Write(separator);
						}
					}
				}
			}
			else
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "WriteArraySeparator", args[0].GetType().FullName, "ICollection");
				return string.Empty;
			}
			return string.Empty;
		}

		/// <exclude />
		static object FnWriteArray(TemplateEngine engine, object[] args)
		{
			if(!VerifyParameters(engine, "WriteArray", args, 3, 3, new System.Type[] { null, typeof(string), typeof(string) }))
			{
				return string.Empty;
			}
			ICollection collection = args[0] as ICollection;
			if(collection != null)
			{
				string varName = args[1] as string;
				string content = args[2] as string;
				object oldValue = engine.GetValue(varName);
				// The body text is parsed as a template keyed by the template name and curPos,
				// e.g. "__main.12.30", so each call site can reuse its parse through the cache
				// events; curPos here is the last expression evaluated for the call.
				string key = string.Format("__{0}.{1}.{2}", engine.currentTemplate.Name, engine.curPos.Line, engine.curPos.Column);
				Template tpl = null;
				if(engine._OnLoadTemplateFromCache != null)
				{
					TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(key);
					engine._OnLoadTemplateFromCache(engine, e);
					tpl = e.CacheData as Template;
				}
				if(tpl == null)
				{
					Parser parser = new Parser(engine.settings, key, null, new UltimateStringCollection(), content);
					try
					{
						tpl = parser.Parse();
					}
					catch(TemplateEngineException ex)
					{
						engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Error calling '{0}', an exception has thrown: '{1}'", content, ex.Message);
						return string.Empty;
					}
					if(engine._OnSaveTemplateToCache != null)
					{
						TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(key, tpl);
						engine._OnSaveTemplateToCache(engine, e);
					}
				}
				// Each item is bound to the variable and the body's elements run in the shared
				// variable scope; runner codes are ignored, so break or continue in the body does
				// not stop the iteration. Outside loops VariableTypeCheck applies to each binding.
				// The earlier value is restored afterwards, which removes the variable if it was
				// unset.
				foreach(object item in collection)
				{
					engine.SetValue(varName, item);
					for(int i = 0; i < tpl.Elements.Count; i++)
					{
						Element element = tpl.Elements[i];
						elemRunnerTable[(int)element.Type](engine, element);
					}
				}
				engine.SetValue(varName, oldValue);
			}
			else
			{
				engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "WriteArray", args[0].GetType().FullName, "ICollection");
				return string.Empty;
			}
			return string.Empty;
		}

		/// <exclude />
		static object FnWriteDictionary(TemplateEngine engine, object[] args)
		{
			// Needs exactly four arguments: the dictionary, the key variable name, the value
			// variable name and the body text.
			if(!VerifyParameters(engine, "WriteDictionary", args, 4, new System.Type[] { null, typeof(string), typeof(string), typeof(string) }))
			{
				return string.Empty;
			}
			IDictionary dict = args[0] as IDictionary;
			if(dict != null)
			{
				string keyName = (string) args[1];
				string valueName = (string) args[2];
				string content = (string) args[3];
				object oldKey = engine.GetValue(keyName);
				object oldValue = engine.GetValue(valueName);
				string key = string.Format("__{0}.{1}.{2}", engine.currentTemplate.Name, engine.curPos.Line, engine.curPos.Column);
				Template tpl = null;
				if(engine._OnLoadTemplateFromCache != null)
				{
					TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(key);
					engine._OnLoadTemplateFromCache(engine, e);
					tpl = e.CacheData as Template;
				}
				if(tpl == null)
				{
					Parser parser = new Parser(engine.settings, key, null, new UltimateStringCollection(), content);
					try
					{
						tpl = parser.Parse();
					}
					catch(TemplateEngineException ex)
					{
						engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Error calling '{0}', an exception has thrown: '{1}'", content, ex.Message);
						return string.Empty;
					}
					if(engine._OnSaveTemplateToCache != null)
					{
						TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(key, tpl);
						engine._OnSaveTemplateToCache(engine, e);
					}
				}
				// Both names are bound for each DictionaryEntry before the body runs, and both are
				// restored afterwards.
				foreach(DictionaryEntry entry in dict)
				{
					engine.SetValue(keyName, entry.Key);
					engine.SetValue(valueName, entry.Value);
					for(int i = 0; i < tpl.Elements.Count; i++)
					{
						Element element = tpl.Elements[i];
						elemRunnerTable[(int)element.Type](engine, element);
					}
				}
				engine.SetValue(keyName, oldKey);
				engine.SetValue(valueName, oldValue);
				return string.Empty;
			}
			engine.SetParsingError(engine.curPos.Position, engine.curPos.Line, engine.curPos.Column, "Invalid casting parameter number {0} in method '{1}' from '{2}' to '{3}'", 1, "WriteDictionary", args[0].GetType().FullName, "IDictionary");
			return string.Empty;
		}

		/// <exclude />
		static int EvalText(TemplateEngine engine, Element element)
		{
			// Text with null data writes nothing.
			TextElement text = (TextElement) element;
			if(text.Data != null)
			{
				engine.writer.Write(text.Data);
			}
			return 0;
		}

		/// <exclude />
		static int EvalBlock(TemplateEngine engine, Element element)
		{
			return engine.ExecuteElements(((BlockElement) element).InnerElements);
		}

		/// <exclude />
		static int EvalIf(TemplateEngine engine, Element element)
		{
			// The false case is another element, such as an else block or a further if, dispatched
			// through the table; a break or continue code from either branch passes up to the
			// enclosing loop.
			IfElement ifElement = (IfElement) element;
			object condition = engine.EvaluateUnaryExpression(ifElement.Condition);
			if(ValueHelper.ToBoolean(condition))
			{
				return engine.ExecuteElements(ifElement.InnerElements);
			}
			if(ifElement.FalseCase != null)
			{
				return elemRunnerTable[(int)ifElement.FalseCase.Type](engine, ifElement.FalseCase);
			}
			return 0;
		}

		/// <exclude />
		static int EvalExpressionStatement(TemplateEngine engine, Element element)
		{
			ExpressionStatementElement statement = (ExpressionStatementElement) element;
			// A statement that is only an identifier is a declaration: the variable is set to its
			// type's default, such as 0, false, '\0' or "". Redeclaring with the same type resets
			// it; with VariableTypeCheck on and no loop running, SetValue reports a redeclaration
			// with another type.
			if(statement.Expression.ExpressionType == ExpressionType.Identifier)
			{
				// a declaration initializes the variable with the default value of its type
				IdentifierExpression ident = (IdentifierExpression) statement.Expression;
				switch(ident.BuiltinType)
				{
					case BuiltinType.String:
						engine.SetValue(ident.Id, string.Empty);
						break;
					case BuiltinType.Bool:
						engine.SetValue(ident.Id, false);
						break;
					case BuiltinType.Char:
						engine.SetValue(ident.Id, '\0');
						break;
					case BuiltinType.Double:
						engine.SetValue(ident.Id, 0d);
						break;
					case BuiltinType.Float:
						engine.SetValue(ident.Id, 0f);
						break;
					case BuiltinType.Int:
						engine.SetValue(ident.Id, 0);
						break;
					case BuiltinType.Long:
						engine.SetValue(ident.Id, 0L);
						break;
					case BuiltinType.Short:
						engine.SetValue(ident.Id, (short) 0);
						break;
					case BuiltinType.UInt:
						engine.SetValue(ident.Id, 0u);
						break;
					case BuiltinType.ULong:
						engine.SetValue(ident.Id, 0ul);
						break;
					case BuiltinType.UShort:
						engine.SetValue(ident.Id, (ushort) 0);
						break;
					case BuiltinType.Byte:
						engine.SetValue(ident.Id, (byte) 0);
						break;
					case BuiltinType.SByte:
						engine.SetValue(ident.Id, (sbyte) 0);
						break;
					case BuiltinType.Dynamic:
						engine.SetParsingError(statement.Position, statement.Line, statement.Column, "The name '{0}' does not exist", ident.Id);
						break;
				}
			}
			else
			{
				// Other expressions run for their side effects and the value is dropped.
				engine.EvaluateUnaryExpression(statement.Expression);
			}
			return 0;
		}

		/// <exclude />
		static int EvalExpressionOutput(TemplateEngine engine, Element element)
		{
			// The element is itself the expression; null prints "<null>" and other values go
			// through TextWriter.Write(object).
			object value = engine.EvaluateUnaryExpression((Expression) element);
			if(value == null)
			{
				engine.writer.Write("<null>");
			}
			else
			{
				engine.writer.Write(value);
			}
			return 0;
		}

		/// <exclude />
		static int EvalBreak(TemplateEngine engine, Element element)
		{
			// The code travels up through ExecuteElements, EvalBlock, EvalIf and EvalInclude until
			// a loop runner handles it.
			return RESULT_BREAK;
		}

		/// <exclude />
		static int EvalContinue(TemplateEngine engine, Element element)
		{
			return RESULT_CONTINUE;
		}

		/// <exclude />
		static int EvalForEach(TemplateEngine engine, Element element)
		{
			ForEachElement enumExp = (ForEachElement) element;
			// Any IEnumerable works; the last index is known only for an ICollection or IList,
			// otherwise maxIndex is -1 and _IsLast never becomes true.
			System.Collections.IEnumerable enumValue = engine.EvaluateUnaryExpression(enumExp.ColExpression) as System.Collections.IEnumerable;
			if(enumValue == null)
			{
				engine.SetParsingError(enumExp.Position, enumExp.Line, enumExp.Column, "Cannot enumerate the given collection. It must be enumerable");
				return 0;
			}
			System.Collections.ICollection count = enumValue as System.Collections.ICollection;
			System.Collections.IList list = enumValue as System.Collections.IList;
			int maxIndex = (count != null) ? count.Count - 1 : ((list != null) ? list.Count - 1 : -1);

			string name = enumExp.VarName;
			string indexName = enumExp.IndexVarName;
			System.Collections.IEnumerator enumerator = enumValue.GetEnumerator();
			int index = 0;
			object oldIndex = indexName != null ? engine.GetValue(indexName) : null;
			object oldLoopVar = engine.GetValue(name);
			object oldIsFirstVal = engine.GetValue(FOREACH_IS_FIRST);
			object oldIsLastVal = engine.GetValue(FOREACH_IS_LAST);

			// Flags for three items: before the loop first is true and last false; index 0 keeps
			// them, index 1 sets both false, and index 2 equals maxIndex and sets first false and
			// last true. A single item gets first and last both true.
			engine.SetValue(FOREACH_IS_FIRST, true);
			engine.SetValue(FOREACH_IS_LAST, false);
			engine.isInForEach = true;
			while (enumerator.MoveNext())
			{
				if (index == maxIndex)
				{
					engine.SetValue(FOREACH_IS_FIRST, index == 0);
					engine.SetValue(FOREACH_IS_LAST, true);
				}
				else if (index > 0)
				{
					engine.SetValue(FOREACH_IS_LAST, false);
					engine.SetValue(FOREACH_IS_FIRST, false);
				}
				object val = enumerator.Current;
				engine.SetValue(name, val);
				if (indexName != null)
				{
					engine.SetValue(indexName, index);
				}
				int ret = engine.ExecuteElements(enumExp.InnerElements);
				// A break leaves the loop; a continue code only ended the body early, and the
				// index still advances.
				if (ret == RESULT_BREAK)
					break;
				index++;
			}
			engine.isInForEach = false;
			// The flags, the index variable and the loop variable get their earlier values back,
			// and any that did not exist before are removed, so an enclosing loop sees its own
			// flags again.
			engine.SetValue(FOREACH_IS_FIRST, oldIsFirstVal);
			engine.SetValue(FOREACH_IS_LAST, oldIsLastVal);

			if(indexName != null)
			{
				engine.SetValue(indexName, oldIndex);
			}
			engine.SetValue(name, oldLoopVar);
			return 0;
		}

		/// <exclude />
		static int EvalFor(TemplateEngine engine, Element element)
		{
			// Evaluates Condition before each pass and stops when it is false or the body breaks;
			// this runner keeps no counter of its own.
			WhileElement termExp = (WhileElement) element;
			engine.isInForEach = true;
			while (ValueHelper.ToBoolean(engine.EvaluateUnaryExpression(termExp.Condition)))
			{
				int ret = engine.ExecuteElements(termExp.InnerElements);
				if (ret == RESULT_BREAK)
					break;
			}
			engine.isInForEach = false;
			return 0;
		}

		/// <exclude />
		static int EvalDoWhile(TemplateEngine engine, Element element)
		{
			// The body runs at least once, and the condition is not evaluated after a break.
			DoWhileElement termExp = (DoWhileElement) element;
			engine.isInForEach = true;
			int ret;
			do
			{
				ret = engine.ExecuteElements(termExp.InnerElements);
			} while (ret != RESULT_BREAK && ValueHelper.ToBoolean(engine.EvaluateUnaryExpression(termExp.Condition)));
			engine.isInForEach = false;
			return 0;
		}

		/// <exclude />
		static int EvalForNumerical(TemplateEngine engine, Element element)
		{
			// Both bounds are evaluated once, must be ints and are inclusive: 1 to 3 runs with 1,
			// 2 and 3, and a start above the end runs nothing. Flags follow the foreach pattern,
			// and equal bounds give first and last both true.
			ForElement termExp = (ForElement) element;
			object from = engine.EvaluateUnaryExpression(termExp.From);
			object to = engine.EvaluateUnaryExpression(termExp.To);
			if(! (from is int))
			{
				engine.SetParsingError(termExp.Position, termExp.Line, termExp.Column, "Invalid 'from' expression, it must be an integer");
				return 0;
			}
			if(! (to is int))
			{
				engine.SetParsingError(termExp.Position, termExp.Line, termExp.Column, "Invalid 'to' expression, it must be an integer");
				return 0;
			}
			string indexName = termExp.IndexVarName;
			object oldIndex = engine.GetValue(indexName);
			object oldIsFirstVal = engine.GetValue(FOREACH_IS_FIRST);
			object oldIsLastVal = engine.GetValue(FOREACH_IS_LAST);

			int start = (int) from;
			int end = (int) to;
			engine.SetValue(FOREACH_IS_FIRST, true);
			engine.SetValue(FOREACH_IS_LAST, false);
			engine.isInForEach = true;

			for (int i = start; i <= end; i++)
			{
				if (i == end)
				{
					engine.SetValue(FOREACH_IS_FIRST, i == start);
					engine.SetValue(FOREACH_IS_LAST, true);
				}
				else if (i > start)
				{
					engine.SetValue(FOREACH_IS_LAST, false);
					engine.SetValue(FOREACH_IS_FIRST, false);
				}
				// The counter is the local i, so a body that changes the index variable does not
				// change the number of passes.
				engine.SetValue(indexName, i);
				int ret2 = engine.ExecuteElements(termExp.InnerElements);
				if(ret2 == RESULT_BREAK) 
					break;
			}

			engine.isInForEach = false;
			engine.SetValue(indexName, oldIndex);
			engine.SetValue(FOREACH_IS_FIRST, oldIsFirstVal);
			engine.SetValue(FOREACH_IS_LAST, oldIsLastVal);
			return 0;
		}

		/// <exclude />
		static int EvalNone(TemplateEngine engine, Element element)
		{
			return 0;
		}

		/// <exclude />
		static int EvalInclude(TemplateEngine engine, Element element)
		{
			Template tpl = null;
			CustomStatement includeSt = (CustomStatement) element;
			int i;
			// The include's expressions are evaluated first for their effect on the shared
			// variables; then the template runs with the same variables, writer and
			// currentTemplate. Missing required parameters are reported, yet the template still
			// runs.
			for(i = 0; i < includeSt.Expressions.Count; i ++)
			{
				engine.EvaluateUnaryExpression(includeSt.Expressions[i]);
			}
			tpl = engine.FindTemplate(includeSt.Name);
			if(tpl == null)
			{
				engine.SetParsingError(includeSt.Position, includeSt.Line, includeSt.Column, "Template '{0}' not found or body is not defined", includeSt.Name);
				return 0;
			}
			else
			{
				string emptyRequiredParams;
				if(!String.IsNullOrEmpty(emptyRequiredParams = engine.CheckRequiredVariables(tpl)))
				{
					engine.SetParsingError(element.Position, element.Line, element.Column, "The following required parameters for template '{0}' are not set: '{1}'.", includeSt.Name, emptyRequiredParams);
				}
				// Runner codes from the included body pass up, so a break inside it can end a loop
				// around the include.
				return engine.ExecuteElements(tpl.Elements);
			}
		}

		/// <exclude />
		static int EvalLoadStatement(TemplateEngine engine, Element element)
		{
			IncludeElement loadSt = (IncludeElement) element;
			// A name already present in the current template is not loaded again, so each file is
			// read once per template and name.
			if(! engine.currentTemplate.Templates.ContainsKey(loadSt.Name))
			{
				string path = (engine.EvaluateUnaryExpression(loadSt.FileNameExp)).ToString();
				// Relative when longer than 3 characters, not starting with a slash or backslash,
				// with no ':' at index 1 and no backslash at index 2: "sub/a.tpl" becomes the
				// source directory plus "\sub\a.tpl", while "C:\x.tpl" is kept. Paths of 3
				// characters or fewer are kept and later resolve against the current directory in
				// LoadTemplate.
				if(path.Length > 3 && path[0] != '\\' && path[0] != '/' && path[1] != ':' && path[2] != '\\')
				{
					// relative to template source
					path = engine.currentTemplate.TemplateSourceDir + "\\" + path.Replace('/', '\\');
				}
				// The loaded template gets the main template as parent and is stored under the
				// statement's name in the current template; FindTemplate, which starts from the
				// main template, reaches it by that name when the current template is the main
				// one.
				Template loaded = engine.LoadTemplate(loadSt.Name, engine.mainTemplate, path);
				engine.currentTemplate.Templates.Add(loadSt.Name, loaded);
			}
			return 0;
		}

		/// <summary>
		/// Later loads replace classes of the same name.
		/// </summary>
		void LoadTemplateClasses(Dictionary<string, TemplateClass>classes)
		{
			foreach(KeyValuePair<string, TemplateClass> kvp in classes)
			{
				templateClasses[kvp.Key] = kvp.Value;
			}
		}

		/// <summary>
		/// Load post-processed (.tpl.cs) template class from a file
		/// </summary>
		/// <param name="path">The source file</param>
		public void LoadTemplateClassesFromFile(string path)
		{
			// The load hook may return a class dictionary for this path and skip the file; the
			// path is used as written as the cache key.
			if(_OnLoadTemplateFromCache != null)
			{
				TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(path);
				_OnLoadTemplateFromCache(this, e);
				Dictionary<string, TemplateClass> tplClasses = e.CacheData as Dictionary<string, TemplateClass>;
				if(tplClasses != null)
				{
					LoadTemplateClasses(tplClasses);
					return;
				}
			}
			System.IO.StreamReader file = new System.IO.StreamReader(path);
			string s = file.ReadToEnd();
			file.Close();
			ClassParser parser = new ClassParser(settings, s);
			// The parser receives the classes already loaded.
			Dictionary<string, TemplateClass> classes = parser.Parse(templateClasses);
			if(_OnSaveTemplateToCache != null)
			{
				TemplateEngineCacheEventArgs e = new TemplateEngineCacheEventArgs(path, classes);
				_OnSaveTemplateToCache(this, e);
			}
			LoadTemplateClasses(classes);
		}

		/// <summary>
		/// Load post-processed (.tpl.cs) template class from a stream
		/// </summary>
		/// <param name="s">Stream object associated with the source <see cref="System.IO.Stream"/></param>
		public void LoadTemplateClassesFromStream(System.IO.Stream s)
		{
			// No cache hooks here, and closing the reader also closes the caller's stream.
			StreamReader file = new System.IO.StreamReader(s);
			string str = file.ReadToEnd();
			file.Close();
			ClassParser parser = new ClassParser(settings, str);
			Dictionary<string, TemplateClass> classes = parser.Parse(templateClasses);
			LoadTemplateClasses(classes);
		}

		/// <exclude />
		public void LoadTemplateClassesFromString(string data)
		{
			ClassParser parser = new ClassParser(settings, data);
			Dictionary<string, TemplateClass> classes = parser.Parse(templateClasses);
			LoadTemplateClasses(classes);
		}

		/// <summary>
		/// ParamsArrayIndex is -1 for an exact match, or the position of the object[] parameter
		/// that PrepareParamsArray fills.
		/// </summary>
		class MethodEntry
		{
			public MethodInfo MethodInfo;
			public int ParamsArrayIndex;
		}

		/// <summary>
		/// Assembly stays null when the using named no assembly, and GetTypeNamespace then tries
		/// the bare "Namespace.Name".
		/// </summary>
		class UsingItem
		{
			public string Namespace;
			public string Assembly;
		}

		/// <summary>
		/// Returns 0, RESULT_CONTINUE or RESULT_BREAK.
		/// </summary>
		delegate int ElementRunner(TemplateEngine engine, Element element);

		delegate object ExpressionEvaluator(TemplateEngine engine, Expression exp);
	}
}
