namespace ComponentPro {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Reflection;
  using System.Text;
  using ComponentPro.Collections.TemplateEngine;
  using ComponentPro.Licensing.TemplateEngine;


  public class TemplateEngine {
    #region Runtime Functions, Constants, and Fields

    private delegate object ValueProcessor(TemplateEngine engine, TplExpression pExpr);
    private delegate int ElementProcessor(TemplateEngine engine, TplElement pElement);

    private class Namespace {
      public string Value;
      public string Alias;
    }

    private class MethodInfoCacheItem {
      public MethodInfo TargetMethod;
      public int ParamArrayIndex;
    }

    // Element processors, indexed by the element type
    private static readonly ElementProcessor[] m_elementProcessors = new ElementProcessor[] { 
      new ElementProcessor(Exec_Text)/* 0 */, new ElementProcessor(Exec_Output)/* 1 */, 
      new ElementProcessor(Exec_If)/* 2 */, null/* 3 */,
      null/* 4 */, new ElementProcessor(Exec_foreach)/* 5 */,
      new ElementProcessor(Exec_for)/* 6 */, new ElementProcessor(Exec_NoOp)/* 7 */,
      new ElementProcessor(Exec_Block)/* 8 */, null/* 9 */,
      new ElementProcessor(Exec_Declare)/* 10 */, new ElementProcessor(Exec_while)/* 11 */,
      new ElementProcessor(Exec_doWhile)/* 12 */, new ElementProcessor(Exec_Break)/* 13 */,
      new ElementProcessor(Exec_Continue)/* 14 */, new ElementProcessor(Exec_tplcall)/* 15 */,
      new ElementProcessor(Exec_tpldef)/* 16 */
      };

    private const string IS_FIRST_FLAG = "_IsFirst", IS_LAST_FLAG = "_IsLast";
    private Dictionary<string, TplRuntimeFunction> m_functions;
    private Dictionary<string, object> m_variables;
    private Dictionary<string, Type> m_variableTypes;
    private List<Namespace> m_namespaces;
    private TextWriter m_writer;
    private Template m_mainTemplate;
    private Template m_currentTemplate;
    private TplExpression m_currentExpression;
    private bool m_forceSetVariables;
    private UltimateStringCollection m_restrictedMethodList;
    private UltimateStringCollection m_allowedMethodList;
    private UltimateStringCollection m_restrictedPropertyList;
    private UltimateStringCollection m_allowedPropertyList;
    private string m_rootTemplatePath;
    private TemplateEngineSettings m_settings;

    static readonly Dictionary<string, Type> m_fullNameCache = new Dictionary<string, Type>();
    static Dictionary<string, FieldInfo> m_fieldCache = new Dictionary<string, FieldInfo>();
    static readonly Dictionary<string, PropertyInfo> m_propertyCache = new Dictionary<string, PropertyInfo>();
    static readonly Dictionary<string, MethodInfoCacheItem> m_methodCache = new Dictionary<string, MethodInfoCacheItem>();

    #endregion

    #region Public Events

    [Description("Occurs before a template file is loaded. It's used to load a template from cache.")]
    public event TemplateEngineCacheEventHandler OnLoadTemplateFromCache;
    [Description("Occurs after a template file is loaded and is ready to save to the cache.")]
    public event TemplateEngineCacheEventHandler OnSaveTemplateToCache;

    #endregion

    #region Constructor

    public TemplateEngine() {
      Init();
    }

    public TemplateEngine(Template tpl) {
      m_mainTemplate = tpl;
      m_currentTemplate = tpl;
      Init();
    }

    public TemplateEngine(string fileName) {
      Init();
      LoadFromFile(fileName);
    }

    public TemplateEngine(Stream stream) {
      Init();
      LoadFromStream(stream);
    }

    void Init() {
      m_settings = new TemplateEngineSettings();
      UltimateLicenseManager.Validate();
      m_functions = new Dictionary<string, TplRuntimeFunction>();
      m_functions.Add("Len", new TplRuntimeFunction(Function_Len));
      m_functions.Add("StrLen", new TplRuntimeFunction(Function_StrLen));
      m_functions.Add("Format", new TplRuntimeFunction(Function_Format));
      m_functions.Add("CompareString", new TplRuntimeFunction(Function_CompareString));
      m_functions.Add("IsDefined", new TplRuntimeFunction(Function_IsDefined));
      m_functions.Add("Upper", new TplRuntimeFunction(Function_Upper));
      m_functions.Add("Lower", new TplRuntimeFunction(Function_Lower));
      m_functions.Add("PadLeft", new TplRuntimeFunction(Function_PadLeft));
      m_functions.Add("PadRight", new TplRuntimeFunction(Function_PadRight));
      m_functions.Add("Odd", new TplRuntimeFunction(Function_Odd));
      m_functions.Add("Even", new TplRuntimeFunction(Function_Even));
      m_functions.Add("IsEmpty", new TplRuntimeFunction(Function_IsEmpty));
      m_functions.Add("IsNotEmpty", new TplRuntimeFunction(Function_IsNotEmpty));
      m_functions.Add("ToInt", new TplRuntimeFunction(Function_ToInt));
      m_functions.Add("ToFloat", new TplRuntimeFunction(Function_ToFloat));
      m_functions.Add("ToDouble", new TplRuntimeFunction(Function_ToDouble));
      m_functions.Add("GetTemplateSourceDir", new TplRuntimeFunction(Function_GetTemplateSourceDir));
      m_functions.Add("typeof", new TplRuntimeFunction(Function_typeof));
      m_functions.Add("using", new TplRuntimeFunction(Function_using));
      m_functions.Add("NewFixedArray", new TplRuntimeFunction(Function_NewFixedArray));
      m_functions.Add("Strip", new TplRuntimeFunction(Function_Strip));
      m_functions.Add("WriteArraySeparator", new TplRuntimeFunction(Function_WriteArraySeparator));
      m_functions.Add("WriteArray", new TplRuntimeFunction(Function_WriteArray));
      m_functions.Add("WriteDictionary", new TplRuntimeFunction(Function_WriteDictionary));
      m_variables = new Dictionary<string, object>();
      m_variableTypes = new Dictionary<string, Type>();
      SetValue("false", false);
      SetValue("true", true);
      SetValue("empty", string.Empty);
      m_variables.Add("null", null);
      m_namespaces = new List<Namespace>();
      UsingNamespace("System");
      m_templateClasses = new Dictionary<string, TemplateClass>();
    }

    #endregion

    #region Runtime Error Reporting

    private static string GenerateErrorMessage(int col, int line, string cPattern, params object[] args) {
      string lcTemp = string.Format(null, Resources.RuntimeError, col, line, string.Format(null, cPattern, args));
      if (lcTemp.EndsWith("..")) {
        return lcTemp.Substring(0, lcTemp.Length - 1);
      }
      return lcTemp;
    }

    public void WriteError(string message, params object[] args) {
      if (m_writer != null) {
        m_writer.Write(GenerateErrorMessage(m_currentExpression.Column, m_currentExpression.Line, message, args));
      }
      else {
        if (m_currentExpression != null)
          throw new TemplateEngineException(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, TemplateEngineExceptionStatus.RuntimeError,
            string.Format(null, message, args));
        else throw new TemplateEngineException(0, 1, 1, TemplateEngineExceptionStatus.RuntimeError,
            string.Format(null, message, args));
      }
    }

    private void WriteError(int startIndex, int col, int line, string message, params object[] args) {
      if (m_writer != null) {
        m_writer.Write(GenerateErrorMessage(col, line, message, args));
      }
      else {
        throw new TemplateEngineException(startIndex, col, line, TemplateEngineExceptionStatus.RuntimeError,
          string.Format(null, message, args));
      }
    }

    #endregion

    #region Template Compilation

    private Template LoadMainTemplateFromFile(string cName, Template pParentTpl, string path) {
      path = Path.GetFullPath(path);
      Template loTpl;
      string loDir = Path.GetDirectoryName(path);
      if (OnLoadTemplateFromCache != null) {
        TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(path);
        OnLoadTemplateFromCache(this, eventArg);
        if ((loTpl = eventArg.CacheData as Template) != null) {
          return loTpl;
        }
      }
      StreamReader loSr = new StreamReader(path);
      string cdata = loSr.ReadToEnd();
      loSr.Close();
      loTpl = CreateMainTemplate(cName, pParentTpl, cdata);
      loTpl.TemplateSourceDir = loDir;
      if (OnSaveTemplateToCache != null) {
        TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(path, loTpl);
        OnSaveTemplateToCache(this, eventArg);
      }
      return loTpl;
    }

    private Template LoadMainTemplateFromStream(string cName, Template pParentTpl, Stream stream) {
      StreamReader loSr = new StreamReader(stream);
      string cdata = loSr.ReadToEnd();
      loSr.Close();
      Template loTpl = CreateMainTemplate(cName, pParentTpl, cdata);
      return loTpl;
    }

    private Template CreateMainTemplate(string cName, Template pParentTpl, string cTemplate) {
      CodeGenerator loGen = new CodeGenerator(m_settings, cName, pParentTpl, 
        new UltimateStringCollection(), cTemplate);
      return loGen.Generate();
    }

    #endregion

    #region Public Methods for Template Object Model

    public void LoadFromFile(string fileName) {
      if (fileName == null)
        throw new ArgumentNullException("fileName");
      if (fileName.Length == 0)
        throw new ArgumentException(
          string.Format(null, Resources.EmptyArgument, "fileName"),
          "fileName");
      Template loTpl = LoadMainTemplateFromFile(fileName, null, fileName);
      m_mainTemplate = loTpl;
      m_currentTemplate = loTpl;
    }

    public void LoadFromStream(Stream stream) {
      if (stream == null)
        throw new ArgumentNullException("stream");
      Template loTpl = LoadMainTemplateFromStream(string.Empty, null, stream);
      m_mainTemplate = loTpl;
      m_currentTemplate = loTpl;
    }

    public void LoadFromString(string content) {
      Template loTpl = CreateMainTemplate(string.Empty, null, content);
      m_mainTemplate = loTpl;
      m_currentTemplate = loTpl;
    }

    public void UsingNamespace(string name) {
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      string[] parts = name.Split(',');
      Namespace ns = new Namespace();
      if (parts.Length == 2) {
        ns.Alias = parts[1];
      }
      ns.Value = parts[0];
      m_namespaces.Add(ns);
    }

    public void SetFunction(string name, TplRuntimeFunction fn) {
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      if (fn == null) {
        m_functions.Remove(name);
        return;
      }
      m_functions[name] = fn;
    }

    public TplRuntimeFunction GetFunction(string name) {
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      if (m_functions.ContainsKey(name)) {
        return m_functions[name];
      }
      return null;
    }

    public void RemoveFunctions() {
      m_functions.Clear();
    }

    public void SetValue(string name, object value) {
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      if (value == null) {
        m_variables.Remove(name);
        m_variableTypes.Remove(name);
        return;
      }
      if (m_settings.VariableTypeCheck && m_variableTypes.ContainsKey(name) && !m_forceSetVariables) {
        Type lt = m_variableTypes[name];
        Type lvt = value.GetType();
        if (lt.Equals(lvt)) {
          m_variables[name] = value;
        }
        else {
          WriteError(Resources.VariableSetType, lvt.FullName, lt.FullName);
        }
      }
      else {
        m_variables[name] = value;
        m_variableTypes[name] = value.GetType();
      }
    }

    public object GetValue(string name) {
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      if (m_variables.ContainsKey(name)) {
        return m_variables[name];
      }
      return null;
    }

    public Type GetVariableType(string name) {
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      if (m_variableTypes.ContainsKey(name)) {
        return m_variableTypes[name];
      }
      return null;
    }

    public void RemoveValues() {
      m_variables.Clear();
      m_variableTypes.Clear();
    }

    public Template FindTemplate(string name) {
      if (name == null)
        throw new ArgumentNullException("name");
      if (name.Length == 0)
        throw new ArgumentException(string.Format(null, Resources.EmptyArgument, "name"));

      if (!name.StartsWith("global::")) {
        Template loTpl = m_mainTemplate;
        string[] loTplNames = name.Split('.');
        for (int i = 0; i < loTplNames.Length; i++) {
          if (!loTpl.Templates.ContainsKey(loTplNames[i])) {
            return null;
          }
          loTpl = loTpl.Templates[loTplNames[i]];
        }
        return loTpl;
      }
      else {
        string[] parts = name.Substring(8).Split('.');
        if (parts.Length == 1)
          return null;
        if (!m_templateClasses.ContainsKey(parts[0])) {
          return null;
        }
        TemplateClass tc = m_templateClasses[parts[0]];
        string tname = parts[1];
        Template tpl;
        if (!tc.Templates.TryGetValue(tname, out tpl)) {
          foreach (TemplateClass baseTc in tc.BaseClasses.Values) {
            if (baseTc.Templates.TryGetValue(tname, out tpl))
              break;
          }
        }
        if (tpl == null)
          return null;
        for (int i = 2; i < parts.Length; i++) {
          Template subTpl;
          if (!tpl.Templates.TryGetValue(parts[i], out subTpl)) {
            return null;
          }
          tpl = subTpl;
        }
        return tpl;
      }
    }

    private string CheckRequiredParameters(Template tpl) {
      StringBuilder msg = new StringBuilder();
      for (int i = 0; i < tpl.RequiredParameters.Count; i++) {
        string param = tpl.RequiredParameters[i];
        if (!m_variables.ContainsKey(param)) {
          msg.Append(param + ",");
        }
      }
      if (msg.Length > 0)
        msg.Length -= 1;
      return msg.ToString();
    }

    public void Run(TextWriter writer) {
      if (writer == null) {
        throw new ArgumentNullException("writer");
      }
      m_writer = writer;
      m_currentTemplate = this.m_mainTemplate;
      for (int i = 0; i < m_currentTemplate.Codes.Count; i++) {
        TplElement expr = m_currentTemplate.Codes[i];
        m_elementProcessors[(int)expr.ElementType](this, expr);
      }
      m_writer = null;
      m_currentExpression = null;
    }

    public string Run(Template tpl) {
      if (tpl == null)
        throw new ArgumentNullException("tpl");
      StringBuilder loMsg = new StringBuilder();
      StringWriter loWriter = new StringWriter(loMsg);
      string loMissing = CheckRequiredParameters(tpl);
      if (loMissing.Length > 0) {
        throw new TemplateEngineException(string.Format(null, Resources.TemplateRequiredParameters, tpl.Name, loMissing));
      }
      m_writer = loWriter;
      m_currentTemplate = tpl;
      for (int i = 0; i < m_currentTemplate.Codes.Count; i++) {
        TplElement expr = m_currentTemplate.Codes[i];
        m_elementProcessors[(int)expr.ElementType](this, expr);
      }
      m_writer = null;
      m_currentExpression = null;
      return loMsg.ToString();
    }

    public string Run(string name) {
      StringBuilder loMsg = new StringBuilder();
      StringWriter loWriter = new StringWriter(loMsg);
      Template loTpl = FindTemplate(name);
      if (loTpl == null) {
        throw new TemplateEngineException(string.Format(null, Resources.TemplateNotExists, name));
      }
      string loMissing;
      if ((loMissing = CheckRequiredParameters(loTpl)).Length > 0) {
        throw new TemplateEngineException(string.Format(null, Resources.TemplateRequiredParameters, name, loMissing));
      }
      m_writer = loWriter;
      m_currentTemplate = loTpl;
      for (int i = 0; i < m_currentTemplate.Codes.Count; i++) {
        TplElement expr = m_currentTemplate.Codes[i];
        m_elementProcessors[(int)expr.ElementType](this, expr);
      }
      m_writer = null;
      m_currentExpression = null;
      return loMsg.ToString();
    }

    public void Run(TextWriter writer, string name) {
      if (writer == null) {
        throw new ArgumentNullException("writer");
      }
      if (string.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      Template loTpl = FindTemplate(name);
      if (loTpl == null) {
        throw new TemplateEngineException(string.Format(null, Resources.TemplateNotExists, name));
      }
      string loMissing;
      if ((loMissing = CheckRequiredParameters(loTpl)).Length > 0) {
        throw new TemplateEngineException(string.Format(null, Resources.TemplateRequiredParameters, name, loMissing));
      }
      m_writer = writer;
      m_currentTemplate = loTpl;
      for (int i = 0; i < m_currentTemplate.Codes.Count; i++) {
        TplElement expr = m_currentTemplate.Codes[i];
        m_elementProcessors[(int)expr.ElementType](this, expr);
      }
      m_writer = null;
      m_currentExpression = null;
    }

    public string Run() {
      StringBuilder loMsg = new StringBuilder();
      StringWriter loWriter = new StringWriter(loMsg);
      m_writer = loWriter;
      m_currentTemplate = this.m_mainTemplate;
      for (int i = 0; i < m_currentTemplate.Codes.Count; i++) {
        TplElement expr = m_currentTemplate.Codes[i];
        m_elementProcessors[(int)expr.ElementType](this, expr);
      }
      m_writer = null;
      m_currentExpression = null;
      return loMsg.ToString();
    }

    [Description("Settings for the Template Engine.")]
#if !COMPACTFRAMEWORK
    [Category("Behavior")]
#endif
    public TemplateEngineSettings Settings {
      get { return m_settings; }
    }

    public UltimateStringCollection RestrictedMethodList {
      get {
        if (m_restrictedMethodList == null) {
          m_restrictedMethodList = new UltimateStringCollection();
        }
        return m_restrictedMethodList;
      }
    }

    public UltimateStringCollection AllowedMethodList {
      get {
        if (m_allowedMethodList == null) {
          m_allowedMethodList = new UltimateStringCollection();
        }
        return m_allowedMethodList;
      }
    }

    public UltimateStringCollection RestrictedPropertyList {
      get {
        if (m_restrictedPropertyList == null) {
          m_restrictedPropertyList = new UltimateStringCollection();
        }
        return m_restrictedPropertyList;
      }
    }

    public UltimateStringCollection AllowedPropertyList {
      get {
        if (m_allowedPropertyList == null) {
          m_allowedPropertyList = new UltimateStringCollection();
        }
        return m_allowedPropertyList;
      }
    }

    [Description("Specifies the root path for templates loading from files.")]
#if !COMPACTFRAMEWORK
    [Category("Behavior")]
#endif
    public string RootTemplatePath {
      get { return m_rootTemplatePath; }
      set { m_rootTemplatePath = value; }
    }

    #endregion

    #region Template Engine Properties

    public Template MainTemplate {
      get { return m_mainTemplate; }
    }

    public Template CurrentTemplate {
      get { return m_currentTemplate; }
    }

    public TextWriter CurrentWriter {
      get { return m_writer; }
    }

    #endregion

    #region Operators

    private object RV_Assign(string name, AssignmentOperator op, object right) {
      if (op == AssignmentOperator.Assign) {
        SetValue(name, right);
        return right;
      }
      Type t;
      if (!m_variableTypes.ContainsKey(name)) {
        WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
          m_currentExpression.Line, Resources.VariableNotDefined, name);
        return null;
      }
      t = m_variableTypes[name];
      if (t.Equals(typeof(int))) {
        int l = (int)m_variables[name];
        int r;
        try {
          r = Convert.ToInt32(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l &= r; break;
          case AssignmentOperator.AssignDiv: l /= r; break;
          case AssignmentOperator.AssignSub: l -= r; break;
          case AssignmentOperator.AssignRem: l %= r; break;
          case AssignmentOperator.AssignMul: l *= r; break;
          case AssignmentOperator.AssignOr: l |= r; break;
          case AssignmentOperator.AssignAdd: l += r; break;
          case AssignmentOperator.AssignShl: l <<= r; break;
          case AssignmentOperator.AssignShr: l >>= r; break;
          case AssignmentOperator.AssignXor: l ^= r; break;
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(string))) {
        string l = (string)m_variables[name];
        string r;
        try {
          r = Convert.ToString(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAdd: l += r; break;
          default: {
              WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
                m_currentExpression.Line, Resources.AssignmentError);
              return null;
            }
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(bool))) {
        bool l = (bool)m_variables[name];
        bool r;
        try {
          r = Convert.ToBoolean(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l &= r; break;
          case AssignmentOperator.AssignOr: l |= r; break;
          case AssignmentOperator.AssignXor: l ^= r; break;
          default: {
              WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
                m_currentExpression.Line, Resources.AssignmentError);
              return null;
            }
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(char))) {
        char l = (char)m_variables[name];
        char r;
        try {
          r = Convert.ToChar(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l = (char)(l & r); break;
          case AssignmentOperator.AssignDiv: l = (char)(l / r); break;
          case AssignmentOperator.AssignSub: l = (char)(l - r); break;
          case AssignmentOperator.AssignRem: l = (char)(l % r); break;
          case AssignmentOperator.AssignMul: l = (char)(l * r); break;
          case AssignmentOperator.AssignOr: l = (char)(l | r); break;
          case AssignmentOperator.AssignAdd: l = (char)(l + r); break;
          case AssignmentOperator.AssignShl: l = (char)(l << r); break;
          case AssignmentOperator.AssignShr: l = (char)(l >> r); break;
          case AssignmentOperator.AssignXor: l = (char)(l ^ r); break;
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(byte))) {
        byte l = (byte)m_variables[name];
        byte r;
        try {
          r = Convert.ToByte(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l = (byte)(l & r); break;
          case AssignmentOperator.AssignDiv: l = (byte)(l / r); break;
          case AssignmentOperator.AssignSub: l = (byte)(l - r); break;
          case AssignmentOperator.AssignRem: l = (byte)(l % r); break;
          case AssignmentOperator.AssignMul: l = (byte)(l * r); break;
          case AssignmentOperator.AssignOr: l = (byte)(l | r); break;
          case AssignmentOperator.AssignAdd: l = (byte)(l + r); break;
          case AssignmentOperator.AssignShl: l = (byte)(l << r); break;
          case AssignmentOperator.AssignShr: l = (byte)(l >> r); break;
          case AssignmentOperator.AssignXor: l = (byte)(l ^ r); break;
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(double))) {
        double l = (double)m_variables[name];
        double r;
        try {
          r = Convert.ToDouble(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignDiv: l /= r; break;
          case AssignmentOperator.AssignSub: l -= r; break;
          case AssignmentOperator.AssignRem: l %= r; break;
          case AssignmentOperator.AssignMul: l *= r; break;
          case AssignmentOperator.AssignAdd: l += r; break;
          default: {
              WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
                m_currentExpression.Line, Resources.AssignmentError);
              return null;
            }
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(float))) {
        float l = (float)m_variables[name];
        float r;
        try {
          r = Convert.ToSingle(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignDiv: l /= r; break;
          case AssignmentOperator.AssignSub: l -= r; break;
          case AssignmentOperator.AssignRem: l %= r; break;
          case AssignmentOperator.AssignMul: l *= r; break;
          case AssignmentOperator.AssignAdd: l += r; break;
          default: {
              WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
                m_currentExpression.Line, Resources.AssignmentError);
              return null;
            }
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(long))) {
        long l = (long)m_variables[name];
        long r;
        try {
          r = Convert.ToInt64(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l &= r; break;
          case AssignmentOperator.AssignDiv: l /= r; break;
          case AssignmentOperator.AssignSub: l -= r; break;
          case AssignmentOperator.AssignRem: l %= r; break;
          case AssignmentOperator.AssignMul: l *= r; break;
          case AssignmentOperator.AssignOr: l |= r; break;
          case AssignmentOperator.AssignAdd: l += r; break;
          case AssignmentOperator.AssignShl: l <<= (int)r; break;
          case AssignmentOperator.AssignShr: l >>= (int)r; break;
          case AssignmentOperator.AssignXor: l ^= r; break;
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(short))) {
        short l = (short)m_variables[name];
        short r;
        try {
          r = Convert.ToInt16(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l = (short)(l & r); break;
          case AssignmentOperator.AssignDiv: l = (short)(l / r); break;
          case AssignmentOperator.AssignSub: l = (short)(l - r); break;
          case AssignmentOperator.AssignRem: l = (short)(l % r); break;
          case AssignmentOperator.AssignMul: l = (short)(l * r); break;
          case AssignmentOperator.AssignOr: l = (short)(l | r); break;
          case AssignmentOperator.AssignAdd: l = (short)(l + r); break;
          case AssignmentOperator.AssignShl: l = (short)(l << r); break;
          case AssignmentOperator.AssignShr: l = (short)(l >> r); break;
          case AssignmentOperator.AssignXor: l = (short)(l ^ r); break;
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(uint))) {
        uint l = (uint)m_variables[name];
        uint r;
        try {
          r = Convert.ToUInt32(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l &= r; break;
          case AssignmentOperator.AssignDiv: l /= r; break;
          case AssignmentOperator.AssignSub: l -= r; break;
          case AssignmentOperator.AssignRem: l %= r; break;
          case AssignmentOperator.AssignMul: l *= r; break;
          case AssignmentOperator.AssignOr: l |= r; break;
          case AssignmentOperator.AssignAdd: l += r; break;
          case AssignmentOperator.AssignShl: l <<= (int)r; break;
          case AssignmentOperator.AssignShr: l >>= (int)r; break;
          case AssignmentOperator.AssignXor: l ^= r; break;
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(ulong))) {
        ulong l = (ulong)m_variables[name];
        ulong r;
        try {
          r = Convert.ToUInt64(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l &= r; break;
          case AssignmentOperator.AssignDiv: l /= r; break;
          case AssignmentOperator.AssignSub: l -= r; break;
          case AssignmentOperator.AssignRem: l %= r; break;
          case AssignmentOperator.AssignMul: l *= r; break;
          case AssignmentOperator.AssignOr: l |= r; break;
          case AssignmentOperator.AssignAdd: l += r; break;
          case AssignmentOperator.AssignShl: l <<= (int)r; break;
          case AssignmentOperator.AssignShr: l >>= (int)r; break;
          case AssignmentOperator.AssignXor: l ^= r; break;
        }
        SetValue(name, l);
        return l;
      }
      else if (t.Equals(typeof(ushort))) {
        ushort l = (ushort)m_variables[name];
        ushort r;
        try {
          r = Convert.ToUInt16(right);
        }
        catch (Exception) {
          WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
            m_currentExpression.Line, Resources.AssignmentError);
          return null;
        }
        switch (op) {
          case AssignmentOperator.AssignAnd: l = (ushort)(l & r); break;
          case AssignmentOperator.AssignDiv: l = (ushort)(l / r); break;
          case AssignmentOperator.AssignSub: l = (ushort)(l - r); break;
          case AssignmentOperator.AssignRem: l = (ushort)(l % r); break;
          case AssignmentOperator.AssignMul: l = (ushort)(l * r); break;
          case AssignmentOperator.AssignOr: l = (ushort)(l | r); break;
          case AssignmentOperator.AssignAdd: l = (ushort)(l + r); break;
          case AssignmentOperator.AssignShl: l = (ushort)(l << r); break;
          case AssignmentOperator.AssignShr: l = (ushort)(l >> r); break;
          case AssignmentOperator.AssignXor: l = (ushort)(l ^ r); break;
        }
        SetValue(name, l);
        return l;
      }
      else {
        WriteError(m_currentExpression.StartIndex, m_currentExpression.Column,
          m_currentExpression.Line, Resources.AssignmentError);
      }
      return null;
    }

    #endregion

    #region Expression Evaluation

    // Value processors, indexed by the expression kind
    private static readonly ValueProcessor[] m_valueProcessors = new ValueProcessor[] { 
      new ValueProcessor(Evaluate_MemberAccess), new ValueProcessor(Evaluate_ArrayIndex),
      new ValueProcessor(Evaluate_FunctionCall), new ValueProcessor(Evaluate_PostIncrement),
      new ValueProcessor(Evaluate_PostDecrement), new ValueProcessor(Evaluate_Binary),
      new ValueProcessor(Evaluate_Unary), new ValueProcessor(Evaluate_Assign),
      new ValueProcessor(Evaluate_Variable), new ValueProcessor(Evaluate_IntegerConstant),
      new ValueProcessor(Evaluate_FloatConstant), new ValueProcessor(Evaluate_DoubleConstant),
      new ValueProcessor(Evaluate_BooleanConstant), new ValueProcessor(Evaluate_String),
      new ValueProcessor(Evaluate_StringConcat), new ValueProcessor(Evaluate_Object),
      new ValueProcessor(Evaluate_ArrayDefinition), new ValueProcessor(Evaluate_DictionaryDefinition),
      new ValueProcessor(Evaluate_Condition), null
      };

    private object GetRuntimeValue(TplExpression pExpr) {
      m_currentExpression = pExpr;
      return m_valueProcessors[(int)pExpr.ExpressionKind](this, pExpr);
    }

    private static object Evaluate_Binary(TemplateEngine engine, TplExpression pExpr) {
      TplBinaryExpression expr = (TplBinaryExpression)pExpr;
      object left = engine.GetRuntimeValue(expr.Left);
      if (expr.Operator == BinaryOperator.BooleanAnd && !TplConvert.ToBoolean(left))
        return false;
      if (expr.Operator == BinaryOperator.BooleanOr && TplConvert.ToBoolean(left))
        return true;
      object right = engine.GetRuntimeValue(expr.Right);
      switch (expr.Operator) {
        case BinaryOperator.BooleanOr: {
            bool l = TplConvert.ToBoolean(left);
            bool r = TplConvert.ToBoolean(right);
            return l || r;
          }
        case BinaryOperator.BooleanAnd: {
            bool l = TplConvert.ToBoolean(left);
            bool r = TplConvert.ToBoolean(right);
            return l && r;
          }
        case BinaryOperator.Equal: return TplConvert.Compare(left, right) == 0;
        case BinaryOperator.NotEqual: return TplConvert.Compare(left, right) != 0;
        case BinaryOperator.Greater: return TplConvert.Compare(left, right) > 0;
        case BinaryOperator.Less: return TplConvert.Compare(left, right) < 0;
        case BinaryOperator.GreaterOrEqual: return TplConvert.Compare(left, right) >= 0;
        case BinaryOperator.LessOrEqual: return TplConvert.Compare(left, right) <= 0;
      }
      bool leftInt = left is int;
      bool rightInt = right is int;
      if (leftInt && rightInt) {
        int l = (int)left;
        int r = (int)right;
        switch (expr.Operator) {
          case BinaryOperator.Plus: return l + r;
          case BinaryOperator.Minus: return l - r;
          case BinaryOperator.Multiply: return l * r;
          case BinaryOperator.Divide: return l / r;
          case BinaryOperator.Remainder: return l % r;
          case BinaryOperator.ShiftLeft: return l << r;
          case BinaryOperator.ShiftRight: return l >> r;
          case BinaryOperator.BitwiseAnd: return l & r;
          case BinaryOperator.BitwiseOr: return l | r;
          case BinaryOperator.BitwiseXor: return l ^ r;
          case BinaryOperator.DivisibleBy: return l % r == 0;
          default:
            engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.TokenParserError, expr.Operator.ToString());
            return null;
        }
      }
      if ((left is long || left is short || leftInt) && (right is long || right is short || rightInt)) {
        long l = Convert.ToInt64(left);
        long r = Convert.ToInt64(right);
        switch (expr.Operator) {
          case BinaryOperator.Plus: return l + r;
          case BinaryOperator.Minus: return l - r;
          case BinaryOperator.Multiply: return l * r;
          case BinaryOperator.Divide: return l / r;
          case BinaryOperator.Remainder: return l % r;
        }
      }
      if ((left is float || left is double || left is long || left is short || leftInt) && (right is float || right is double || right is long || right is short || rightInt)) {
        switch (expr.Operator) {
          case BinaryOperator.Plus: return Convert.ToDouble(left) + Convert.ToDouble(right);
          case BinaryOperator.Minus: return Convert.ToDouble(left) - Convert.ToDouble(right);
          case BinaryOperator.Multiply: return Convert.ToDouble(left) * Convert.ToDouble(right);
          case BinaryOperator.Divide: return Convert.ToDouble(left) / Convert.ToDouble(right);
          default:
            engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.TokenParserError, expr.Operator.ToString());
            return null;
        }
      }
      if (expr.Operator == BinaryOperator.Plus && left != null && right != null) {
        return string.Concat(left, right.ToString());
      }
      return null;
    }

    private static object Evaluate_Unary(TemplateEngine engine, TplExpression pExpr) {
      TplUnaryExpression expr = (TplUnaryExpression)pExpr;
      if (expr.Operator == UnaryOperator.Cast) {
        try {
          switch (((TplTypeExpression)((TplCastExpression)expr).TargetType).ValueType) {
            case TplValueType.String: return Convert.ToString(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Float: return Convert.ToSingle(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Double: return Convert.ToDouble(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Int: return Convert.ToInt32(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Byte: return Convert.ToByte(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.SByte: return Convert.ToSByte(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Char: return Convert.ToChar(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Bool: return Convert.ToBoolean(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Long: return Convert.ToInt64(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.Short: return Convert.ToInt16(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.UInt: return Convert.ToUInt32(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.ULong: return Convert.ToUInt64(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.UShort: return Convert.ToUInt16(engine.GetRuntimeValue(expr.Expr));
            case TplValueType.None: return null;
          }
        }
        catch (Exception) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.AssignmentError);
          return null;
        }
      }
      else if (expr.Operator == UnaryOperator.PreIncrement) {
        TplVariableExpression varExpr = expr.Expr as TplVariableExpression;
        if (varExpr == null) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "++", expr.Expr.ElementType);
        }
        else {
          object loValue = engine.GetValue(varExpr.Name);
          if (loValue == null) {
            engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.VariableNotDefined, varExpr.Name);
          }
          else if (loValue is float) {
            float v = (float)loValue + 1f;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is double) {
            double v = (double)loValue + 1d;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is int) {
            int v = (int)loValue + 1;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is char) {
            char v = (char)((char)loValue + 1);
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is long) {
            long v = (long)loValue + 1L;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is short) {
            short v = (short)((short)loValue + 1);
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is uint) {
            uint v = (uint)loValue + 1u;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is ulong) {
            ulong v = (ulong)loValue + 1ul;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is ushort) {
            ushort v = (ushort)((ushort)loValue + 1);
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else {
            engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "++", varExpr.Name);
          }
        }
        return null;
      }
      else if (expr.Operator == UnaryOperator.PreDecrement) {
        TplVariableExpression varExpr = expr.Expr as TplVariableExpression;
        if (varExpr == null) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "--", expr.Expr.ElementType);
        }
        else {
          object loValue = engine.GetValue(varExpr.Name);
          if (loValue == null) {
            engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.VariableNotDefined, varExpr.Name);
          }
          else if (loValue is float) {
            float v = (float)loValue - 1f;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is double) {
            double v = (double)loValue - 1d;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is int) {
            int v = (int)loValue - 1;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is char) {
            char v = (char)((char)loValue - 1);
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is long) {
            long v = (long)loValue - 1L;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is short) {
            short v = (short)((short)loValue - 1);
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is uint) {
            uint v = (uint)loValue - 1u;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is ulong) {
            ulong v = (ulong)loValue - 1ul;
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else if (loValue is ushort) {
            ushort v = (ushort)((ushort)loValue - 1);
            engine.SetValue(varExpr.Name, v);
            return v;
          }
          else {
            engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "--", varExpr.Name);
          }
        }
        return null;
      }
      object lnValue = engine.GetRuntimeValue(expr.Expr);
      if (lnValue is int) {
        switch (expr.Operator) {
          case UnaryOperator.BitwiseComplement: return ~((int)lnValue);
          case UnaryOperator.Not: return !TplConvert.ToBoolean(lnValue);
          case UnaryOperator.Minus: return -((int)lnValue);
          case UnaryOperator.Plus: return ((int)lnValue);
          default:
            engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.TokenParserError, expr.Operator.ToString());
            return null;
        }
      }
      else if (lnValue is float) {
        switch (expr.Operator) {
          case UnaryOperator.Minus: return -((float)lnValue);
          case UnaryOperator.Plus: return ((float)lnValue);
          default:
            engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.TokenParserError, expr.Operator.ToString());
            return null;
        }
      }
      else if (lnValue is double) {
        switch (expr.Operator) {
          case UnaryOperator.Minus: return -((double)lnValue);
          case UnaryOperator.Plus: return ((double)lnValue);
          default:
            engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.TokenParserError, expr.Operator.ToString());
            return null;
        }
      }
      else if (lnValue is bool) {
        switch (expr.Operator) {
          case UnaryOperator.BitwiseComplement: return ((bool)lnValue) ? 0 : 1;
          case UnaryOperator.Not: return !((bool)lnValue);
          default:
            engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.TokenParserError, expr.Operator.ToString());
            return null;
        }
      }
      return lnValue;
    }

    private static object Evaluate_Assign(TemplateEngine engine, TplExpression pExpr) {
      TplAssignExpression loExpr = (TplAssignExpression)pExpr;
      TplVariableExpression loVar = loExpr.Target as TplVariableExpression;
      if (loVar == null) {
        TplIndexExpression loLeft = loExpr.Target as TplIndexExpression;
        if (loLeft != null) {
          loVar = loLeft.Expr as TplVariableExpression;
          if (loVar != null) {
            object loContainer = engine.GetValue(loVar.Name);
            IList loList = loContainer as IList;
            if (loList != null) {
              int loIndex = Convert.ToInt32(engine.GetRuntimeValue(loLeft.Index));
              if (loExpr.Operator == AssignmentOperator.Assign) {
                object loValue = engine.GetRuntimeValue(loExpr.Value);
                loList[loIndex] = loValue;
                return loValue;
              }
            }
            else {
              IDictionary loDict = loContainer as IDictionary;
              if (loDict != null) {
                object loKey = engine.GetRuntimeValue(loLeft.Index);
                if (loExpr.Operator == AssignmentOperator.Assign) {
                  object loValue = engine.GetRuntimeValue(loExpr.Value);
                  loDict[loKey] = loValue;
                  return loValue;
                }
              }
            }
          }
        }
        engine.WriteError(loExpr.StartIndex, loExpr.Column, loExpr.Line, Resources.AssignmentSyntaxError);
        return null;
      }

      object loRight = engine.GetRuntimeValue(loExpr.Value);
      Type loRightType = null;
      if (loVar.DeclaredType == TplValueType.None) {
        return engine.RV_Assign(loVar.Name, loExpr.Operator, loRight);
      }
      if (loRight != null) {
        if (loVar.VariableType.Equals(loRightType = loRight.GetType())) {
          return engine.RV_Assign(loVar.Name, loExpr.Operator, loRight);
        }
      }
      string loName = loVar.Name;
      try {
        switch (loVar.DeclaredType) {
          case TplValueType.Bool: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToBoolean(loRight));
          case TplValueType.Byte: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToByte(loRight));
          case TplValueType.SByte: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToSByte(loRight));
          case TplValueType.Char: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToChar(loRight));
          case TplValueType.Double: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToDouble(loRight));
          case TplValueType.Float: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToSingle(loRight));
          case TplValueType.Int: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToInt32(loRight));
          case TplValueType.Long: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToInt64(loRight));
          case TplValueType.Short: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToInt16(loRight));
          case TplValueType.String: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToString(loRight));
          case TplValueType.UInt: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToUInt32(loRight));
          case TplValueType.UShort: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToUInt16(loRight));
          default: return engine.RV_Assign(loName, loExpr.Operator, Convert.ToUInt64(loRight));
        }
      }
      catch (Exception) {
        engine.WriteError(loExpr.StartIndex, loExpr.Column, loExpr.Line,
          Resources.VariableSetType, loRightType.FullName, loVar.VariableType.FullName);
        return null;
      }
    }

    private static object Evaluate_Variable(TemplateEngine engine, TplExpression pExpr) {
      TplVariableExpression expr = (TplVariableExpression)pExpr;
      return engine.GetValue(expr.Name);
    }

    private static object Evaluate_MemberAccess(TemplateEngine engine, TplExpression pExpr) {
      TplMemberAccessExpression expr = (TplMemberAccessExpression)pExpr;
      object loValue = engine.GetRuntimeValue(expr.Expr);
      bool found = false;
      bool isStatic = loValue == null;
      StringBuilder typeName;
      string memberName = null;
      bool hasTypePrefix = false;
      if (isStatic) {
        TplVariableExpression varExpr = expr.Expr as TplVariableExpression;
        if (varExpr != null) {
          typeName = new StringBuilder(varExpr.Name + ".");
          hasTypePrefix = true;
        }
        else {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.InvalidMemberAccess,
            expr.Expr.ExpressionKind.ToString());
          return null;
        }
      }
      else {
        typeName = null;
      }
      for (int i = 0; i < expr.Members.Count; i++) {
        TplMember member = expr.Members[i];
        memberName = member.Name;
        if (member.Kind == TplMemberKind.Property) {
          if (!isStatic) {
            try {
              loValue = InvokeFieldMethod(engine, loValue, memberName, ref found);
            }
            catch (TargetInvocationException ex) {
              engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.InvocationError,
                memberName, ex.InnerException.Message);
              return null;
            }
            if (loValue != null)
              continue;
            if (found)
              break;
            isStatic = true;
            typeName = new StringBuilder(memberName);
            break;
          }
          typeName.Append(memberName + ".");
          hasTypePrefix = true;
        }
        else {
          object[] args = new object[member.Arguments.Count];
          Type[] types = new Type[member.Arguments.Count];
          for (int j = 0; j < args.Length; j++) {
            args[j] = engine.GetRuntimeValue(member.Arguments[j]);
            types[j] = args[j] != null ? args[j].GetType() : typeof(object);
          }
          if (!isStatic) {
            try {
              loValue = InvokeFieldMethodInternal(engine, loValue, memberName, args, types, ref found);
            }
            catch (TargetInvocationException ex) {
              engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.InvocationError,
                memberName, ex.InnerException.Message);
              return null;
            }
            if (!found) {
              engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.MethodNotFound, memberName);
              return null;
            }
          }
          else {
            isStatic = false;
            typeName.Length -= 1;
            try {
              loValue = InvokeFieldMethodInternal(engine, typeName.ToString(), memberName, args, types, ref found);
            }
            catch (TargetInvocationException ex) {
              engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.InvocationError,
                memberName, ex.InnerException.Message);
              return null;
            }
            if (!found) {
              engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.MethodNotFound,
                typeName + "." + memberName);
              return null;
            }
          }
        }
      }
      if (isStatic) {
        if (hasTypePrefix) {
          typeName.Length -= memberName.Length + 2;
        }
        else {
          TplVariableExpression varExpr = expr.Expr as TplVariableExpression;
          if (varExpr != null) {
            typeName = new StringBuilder(varExpr.Name);
          }
        }
        try {
          loValue = InvokeFieldMethod(engine, typeName.ToString(), memberName, ref found);
        }
        catch (TargetInvocationException ex) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.InvocationError,
            memberName, ex.InnerException.Message);
          return null;
        }
        if (!found) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.FieldNotFound,
            typeName + "." + memberName);
          return null;
        }
      }
      return loValue;
    }

    private static object Evaluate_IntegerConstant(TemplateEngine engine, TplExpression pExpr) {
      return ((TplIntegerExpression)pExpr).Value;
    }

    private static object Evaluate_FloatConstant(TemplateEngine engine, TplExpression pExpr) {
      return ((TplFloatExpression)pExpr).Value;
    }

    private static object Evaluate_DoubleConstant(TemplateEngine engine, TplExpression pExpr) {
      return ((TplDoubleExpression)pExpr).Value;
    }

    private static object Evaluate_BooleanConstant(TemplateEngine engine, TplExpression pExpr) {
      return ((TplBooleanExpression)pExpr).Value;
    }

    private static object Evaluate_String(TemplateEngine engine, TplExpression pExpr) {
      return ((TplStringExpression)pExpr).Data;
    }

    private static object Evaluate_StringConcat(TemplateEngine engine, TplExpression pExpr) {
      TplStringConcatExpression expr = (TplStringConcatExpression)pExpr;
      StringBuilder loSb = new StringBuilder();
      for (int i = 0; i < expr.Items.Count; i++) {
        loSb.Append(engine.GetRuntimeValue(expr.Items[i]));
      }
      return loSb.ToString();
    }

    private static object Evaluate_Object(TemplateEngine engine, TplExpression pExpr) {
      return ((TplObjectExpression)pExpr).Instance;
    }

    private static object Evaluate_ArrayDefinition(TemplateEngine engine, TplExpression pExpr) {
      TplArrayExpression expr = pExpr as TplArrayExpression;
      bool mixedTypes = false;
      if (expr.Items.Count == 0) {
        return new List<object>();
      }
      object[] values = new object[expr.Items.Count];
      for (int i = 0; i < values.Length; i++) {
        TplExpression item = expr.Items[i];
        if (item == null) {
          values[i] = null;
        }
        else {
          values[i] = engine.GetRuntimeValue(item);
        }
        if (!mixedTypes && i > 0) {
          mixedTypes = values[i] == null || values[i - 1] == null || !CompareTypes(values[i].GetType(), values[i - 1].GetType());
        }
      }
      if (mixedTypes || values[0] == null) {
        return values;
      }
      Array typed = Array.CreateInstance(values[0].GetType(), values.Length);
      values.CopyTo(typed, 0);
      return typed;
    }

    private static object Evaluate_DictionaryDefinition(TemplateEngine engine, TplExpression pExpr) {
      TplDictionaryExpression expr = pExpr as TplDictionaryExpression;
      SfbOrderedDictionary<object, object> dict = new SfbOrderedDictionary<object, object>();
      object key = null;
      for (int i = 0; i < expr.Items.Count; i++) {
        TplExpression item = expr.Items[i];
        object value;
        if (item == null) {
          value = null;
        }
        else {
          value = engine.GetRuntimeValue(item);
        }
        if (i % 2 == 0) {
          key = value;
        }
        else {
          dict.Add(key, value);
        }
      }
      return dict;
    }

    private static object Evaluate_FunctionCall(TemplateEngine engine, TplExpression pExpr) {
      TplFunctionCallExpression expr = (TplFunctionCallExpression)pExpr;
      if (!engine.m_functions.ContainsKey(expr.Name)) {
        engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.MethodNotFound, expr.Name);
        return null;
      }
      TplRuntimeFunction fn = engine.m_functions[expr.Name];
      int count = expr.Arguments.Count;
      object[] args = new object[count];
      for (int i = 0; i < count; i++) {
        args[i] = engine.GetRuntimeValue(expr.Arguments[i]);
      }
      return fn(engine, args);
    }

    private static object Evaluate_PostIncrement(TemplateEngine engine, TplExpression pExpr) {
      TplPostIncrementExpression expr = (TplPostIncrementExpression)pExpr;
      TplVariableExpression varExpr = expr.Expr as TplVariableExpression;
      if (varExpr == null) {
        engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "++", expr.Expr.ElementType);
      }
      else {
        object loValue = engine.GetValue(varExpr.Name);
        if (loValue == null) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.VariableNotDefined, varExpr.Name);
        }
        else {
          if (loValue is float) {
            float v = (float)loValue;
            engine.SetValue(varExpr.Name, v + 1f);
            return v;
          }
          else if (loValue is double) {
            double v = (double)loValue;
            engine.SetValue(varExpr.Name, v + 1d);
            return v;
          }
          else if (loValue is int) {
            int v = (int)loValue;
            engine.SetValue(varExpr.Name, v + 1);
            return v;
          }
          else if (loValue is char) {
            char v = (char)loValue;
            engine.SetValue(varExpr.Name, (char)(v + 1));
            return v;
          }
          else if (loValue is long) {
            long v = (long)loValue;
            engine.SetValue(varExpr.Name, v + 1L);
            return v;
          }
          else if (loValue is short) {
            short v = (short)loValue;
            engine.SetValue(varExpr.Name, (short)(v + 1));
            return v;
          }
          else if (loValue is uint) {
            uint v = (uint)loValue;
            engine.SetValue(varExpr.Name, v + 1u);
            return v;
          }
          else if (loValue is ulong) {
            ulong v = (ulong)loValue;
            engine.SetValue(varExpr.Name, v + 1ul);
            return v;
          }
          else if (loValue is ushort) {
            ushort v = (ushort)loValue;
            engine.SetValue(varExpr.Name, (ushort)(v + 1));
            return v;
          }
          else {
            engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "++", varExpr.Name);
          }
        }
      }
      return null;
    }

    private static object Evaluate_PostDecrement(TemplateEngine engine, TplExpression pExpr) {
      TplPostDecrementExpression expr = (TplPostDecrementExpression)pExpr;
      TplVariableExpression varExpr = expr.Expr as TplVariableExpression;
      if (varExpr == null) {
        engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "--", expr.Expr.ElementType);
      }
      else {
        object loValue = engine.GetValue(varExpr.Name);
        if (loValue == null) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.VariableNotDefined, varExpr.Name);
        }
        else {
          if (loValue is float) {
            float v = (float)loValue;
            engine.SetValue(varExpr.Name, v - 1f);
            return v;
          }
          else if (loValue is double) {
            double v = (double)loValue;
            engine.SetValue(varExpr.Name, v - 1d);
            return v;
          }
          else if (loValue is int) {
            int v = (int)loValue;
            engine.SetValue(varExpr.Name, v - 1);
            return v;
          }
          else if (loValue is char) {
            char v = (char)loValue;
            engine.SetValue(varExpr.Name, (char)(v - 1));
            return v;
          }
          else if (loValue is long) {
            long v = (long)loValue;
            engine.SetValue(varExpr.Name, v - 1L);
            return v;
          }
          else if (loValue is short) {
            short v = (short)loValue;
            engine.SetValue(varExpr.Name, (short)(v - 1));
            return v;
          }
          else if (loValue is uint) {
            uint v = (uint)loValue;
            engine.SetValue(varExpr.Name, v - 1u);
            return v;
          }
          else if (loValue is ulong) {
            ulong v = (ulong)loValue;
            engine.SetValue(varExpr.Name, v - 1ul);
            return v;
          }
          else if (loValue is ushort) {
            ushort v = (ushort)loValue;
            engine.SetValue(varExpr.Name, (ushort)(v - 1));
            return v;
          }
          else {
            engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.IncDecTypeError, "--", varExpr.Name);
          }
        }
      }
      return null;
    }

    private static object Evaluate_Condition(TemplateEngine engine, TplExpression pExpr) {
      TplConditionExpression loExpr = (TplConditionExpression)pExpr;
      if (TplConvert.ToBoolean(engine.GetRuntimeValue(loExpr.Condition))) {
        return engine.GetRuntimeValue(loExpr.Then);
      }
      else {
        return engine.GetRuntimeValue(loExpr.Else);
      }
    }

    private static object Evaluate_ArrayIndex(TemplateEngine engine, TplExpression pExpr) {
      TplIndexExpression expr = (TplIndexExpression)pExpr;
      object loTarget = engine.GetRuntimeValue(expr.Expr);
      object loIndex = engine.GetRuntimeValue(expr.Index);
      IList loList = loTarget as IList;
      if (loList != null) {
        int i = (int)loIndex;
        if (i < 0 || i >= loList.Count) {
          engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
            engine.m_currentExpression.Line, Resources.IndexOutOfRange, 0, loList.Count - 1);
          return null;
        }
        return loList[i];
      }
      IDictionary loDict = loTarget as IDictionary;
      if (loDict != null) {
        return loDict[loIndex];
      }
      string loStr = loTarget as string;
      if (loStr != null) {
        return loStr[(int)loIndex];
      }
      return null;
    }

    private static bool TryGetCached<T>(Dictionary<string, T> cache, string key, out T value) {
      lock (cache) {
        return cache.TryGetValue(key, out value);
      }
    }

    static Type FindType(TemplateEngine engine, string typename) {
      Type type;
      if (!TryGetCached(m_fullNameCache, typename, out type)) {
        type = Type.GetType(typename, false, true);
        if (type != null) {
          lock (m_fullNameCache) m_fullNameCache[typename] = type;
        } else {
          for (int i = 0; i < engine.m_namespaces.Count; i++) {
            Namespace ns = engine.m_namespaces[i];
            string fname;
            if (ns.Alias != null) {
              fname = ns.Value + '.' + typename + ',' + ns.Alias;
            } else {
              fname = ns.Value + '.' + typename;
            }
            if (TryGetCached(m_fullNameCache, fname, out type))
              break;

            type = Type.GetType(fname, false, true);
            if (type != null) {
              lock (m_fullNameCache) m_fullNameCache[fname] = type;
              break;
            }
          }
        }
      }
      return type;
    }

    private static object InvokeFieldMethod(TemplateEngine engine, string typename, 
      string propname, ref bool found) {
      Type type = FindType(engine, typename);
      if (type == null) {
        return null;
      }
      string fullName = type.FullName + "." + propname;
      if (IsRestrictedProperty(engine, fullName)) {
        engine.WriteError(engine.m_currentExpression.StartIndex,
          engine.m_currentExpression.Column, engine.m_currentExpression.Line,
          Resources.PropertyRestricted, fullName);
        found = true;
        return null;
      }
      // check field cache and return from field cache first
      FieldInfo fi;
      if (TryGetCached(m_fieldCache, fullName, out fi)) {
        found = true;
        object rslt = fi.GetValue(null);
        return rslt;
      }
      PropertyInfo pi;
      if (!TryGetCached(m_propertyCache, fullName, out pi) || 
        (pi.ReflectedType.Module.Name != type.Module.Name)) {
        pi = type.GetProperty(propname,
          BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty);
        if (pi != null) {
          lock (m_propertyCache) m_propertyCache[fullName] = pi;
        }
        else {
          fi = type.GetField(propname,
            BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
          // if found field, then return it directly and store it to field cache
          if (fi != null) {
            lock (m_fieldCache) m_fieldCache[fullName] = fi;
            found = true;
            object rslt = fi.GetValue(null);
            return rslt;
          }
        }
      }
      if (pi != null) {
        found = true;
        object rslt = pi.GetValue(null, null);
        return rslt;
      }
      found = false;
      return null;
    }

    private static object InvokeFieldMethod(TemplateEngine engine, object thisObject, 
      string propname, ref bool found) {
      Type type = thisObject.GetType();
      string fullName = type.FullName + "." + propname;
      if (IsRestrictedProperty(engine, fullName)) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.PropertyRestricted, fullName);
        found = true;
        return null;
      }
      PropertyInfo pi;
      if (!TryGetCached(m_propertyCache, fullName, out pi) || 
        (pi.ReflectedType.Module.Name != type.Module.Name)) {
        lock (m_propertyCache) {
          pi = type.GetProperty(propname,
            BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
          // add into cache if exist
          if (pi != null) {
            m_propertyCache[fullName] = pi;
          }
        }        
      }
      if (pi != null) {
        found = true;
        object rslt = pi.GetValue(thisObject, null);
        return rslt;
      }
      found = false;
      return null;
    }

    private static bool IsRestrictedMethod(TemplateEngine engine, string unitName) {
      return ((engine.m_restrictedMethodList != null) && (engine.m_restrictedMethodList.Count > 0)
        && (engine.m_restrictedMethodList.CheckWildcards(unitName) != -1)) &&
      (!(((engine.m_allowedMethodList != null) && (engine.m_allowedMethodList.Count > 0)) &&
        (engine.m_allowedMethodList.CheckWildcards(unitName) != -1)));
    }

    private static bool IsRestrictedProperty(TemplateEngine engine, string unitName) {
      return ((engine.m_restrictedPropertyList != null) && (engine.m_restrictedPropertyList.Count > 0)
        && (engine.m_restrictedPropertyList.CheckWildcards(unitName) != -1)) &&
      (!(((engine.m_allowedPropertyList != null) && (engine.m_allowedPropertyList.Count > 0))
        && (engine.m_allowedPropertyList.CheckWildcards(unitName) != -1)));
    }

    static MethodInfo InvokeMethodInternal(Type type, string name, 
      bool staticMethod, object[] args, Type[] types, ref int index) {
      BindingFlags flags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public;
      if (staticMethod) {
        flags |= BindingFlags.Static;
      }
      MemberInfo[] mems = type.GetMember(name, MemberTypes.Method, flags);
      MethodInfo fm = null;
      for (int j = 0; j < mems.Length; j++) {
        MethodInfo m = (MethodInfo)mems[j];
        ParameterInfo[] pis = m.GetParameters();
        // first, try an exact match on the number of parameters
        if (pis.Length == args.Length) {
          int k = 0;
          for (; k < pis.Length; k++) {
            if (types[k].Equals(pis[k].ParameterType) || 
              pis[k].ParameterType.Equals(typeof(object))) {
              continue;
            } else
              break;
          }
          if (k == pis.Length) {
            index = -1;
            return m;
          }
        }
        else { // then, try a method taking an object array for the remaining arguments
          for (int k = 0; k < pis.Length; k++) {
            if (k >= args.Length)
              break;
            if (pis[k].ParameterType.Equals(typeof(object[]))) {
              fm = m;
              index = k;
              break;
            }
            else {
              // for other parameters, we must have the same type to call the method
              if (!types[k].Equals(pis[k].ParameterType)) {
                break;
              }
            }
          }
        }
      }
      return fm;
    }

    private static object[] AmendForParamArray(MethodInfoCacheItem item, object[] args) {
      if (item.ParamArrayIndex != -1) {
        object[] aa = new object[item.ParamArrayIndex + 1];
        int i = 0;
        for (; i < item.ParamArrayIndex; i++) {
          aa[i] = args[i];
        }
        object[] bb = new object[args.Length - item.ParamArrayIndex];
        int k = 0;
        for (int j = item.ParamArrayIndex; j < args.Length; j++) {
          bb[k++] = args[j];
        }
        aa[i] = bb;
        args = aa;
      }
      return args;
    }

    static string CalculateHashcode(Type[] types) {
      StringBuilder loMsg = new StringBuilder();
      for (int i = 0; i < types.Length; i++) {
        loMsg.Append(types[i].FullName);
      }
      return loMsg.ToString();
    }

    static object InvokeFieldMethodInternal(TemplateEngine engine, string typename, 
      string methodname, object[] args, Type[] types, ref bool found) {
      Type type = FindType(engine, typename);
      if (type == null) {
        return null;
      }
      string fullname = type.FullName + "." + methodname;
      string ss = fullname + "_" + CalculateHashcode(types);
      if (IsRestrictedMethod(engine, fullname)) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.MethodRestricted, fullname);
        found = true;
        return null;
      }
      MethodInfoCacheItem methodItem;
      if (!TryGetCached(m_methodCache, ss, out methodItem) || 
        (methodItem.TargetMethod.ReflectedType.Module.Name != type.Module.Name)) {
        lock (m_methodCache) {
          methodItem = new MethodInfoCacheItem();
          methodItem.TargetMethod = InvokeMethodInternal(type, methodname, true, args, types, ref methodItem.ParamArrayIndex);
          if (methodItem.TargetMethod != null) {
            m_methodCache[ss] = methodItem;
          }
        }
      }
      if (methodItem.TargetMethod != null) {
        found = true;
        args = AmendForParamArray(methodItem, args);
        object rslt = methodItem.TargetMethod.Invoke(null, args);
        return rslt;
      }
      found = false;
      return null;
    }

    static object InvokeFieldMethodInternal(TemplateEngine engine, object thisObject, string methodname, 
      object[] args, Type[] types, ref bool found) {
      Type type = thisObject.GetType();
      string fullname = type.FullName + "." + methodname;
      string ss = fullname + "_" + CalculateHashcode(types);
      if (IsRestrictedMethod(engine, fullname)) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.MethodRestricted, fullname);
        found = true;
        return null;
      }
      MethodInfoCacheItem methodItem;
      if (!TryGetCached(m_methodCache, ss, out methodItem) || 
        (methodItem.TargetMethod.ReflectedType.Module.Name != type.Module.Name)) {
        lock (m_methodCache) {
          methodItem = new MethodInfoCacheItem();
          methodItem.TargetMethod = InvokeMethodInternal(type, methodname, false, args, types, ref methodItem.ParamArrayIndex);
          if (methodItem.TargetMethod != null) {
            m_methodCache[ss] = methodItem;
          }
        }
      }
      if (methodItem.TargetMethod != null) {
        found = true;
        args = AmendForParamArray(methodItem, args);
        object rslt = methodItem.TargetMethod.Invoke(thisObject, args);
        return rslt;
      }
      found = false;
      return null;
    }

    public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int count) {
      if (args.Length != count) {
        dt.WriteError(dt.m_currentExpression.StartIndex, dt.m_currentExpression.Column,
          dt.m_currentExpression.Line, Resources.ArgumentNumber, args.Length, name, count);
        return false;
      }
      return true;
    }

    static bool CompareTypes(Type left, Type right) {
      return left.Equals(right) || ((left.BaseType != null) && (left.BaseType.Equals(right)));
    }

    public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int count, params Type[] types) {
      for (int i = 0; i < types.Length; i++) {
        if (i >= args.Length) break;
        if (types[i] != null) {
          if (args[i] != null && !CompareTypes(args[i].GetType(), types[i])) {
            dt.WriteError(dt.m_currentExpression.StartIndex, dt.m_currentExpression.Column,
              dt.m_currentExpression.Line, Resources.ArgumentType, i + 1, name, args[i].GetType().FullName,
              types[i].FullName);
            return false;
          }
        }
      }
      if (args.Length != count) {
        dt.WriteError(dt.m_currentExpression.StartIndex, dt.m_currentExpression.Column,
          dt.m_currentExpression.Line, Resources.ArgumentNumber, args.Length, name, count);
        return false;
      }
      return true;
    }

    public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int countFrom,
      int countTo) {
      if (args.Length < countFrom || args.Length > countTo) {
        dt.WriteError(dt.m_currentExpression.StartIndex, dt.m_currentExpression.Column,
          dt.m_currentExpression.Line, Resources.ArgumentRange, args.Length, name, countFrom, countTo);
        return false;
      }
      return true;
    }

    public static bool VerifyParameters(TemplateEngine dt, string name, object[] args, int countFrom,
      int countTo, params Type[] types) {
      for (int i = 0; i < types.Length; i++) {
        if (i >= args.Length) break;
        if (types[i] != null) {
          if (args[i] != null && !CompareTypes(args[i].GetType(), types[i])) {
            dt.WriteError(dt.m_currentExpression.StartIndex, dt.m_currentExpression.Column,
              dt.m_currentExpression.Line, Resources.ArgumentType, i + 1, name, args[i].GetType().FullName,
              types[i].FullName);
            return false;
          }
        }
      }
      if (args.Length < countFrom || args.Length > countTo) {
        dt.WriteError(dt.m_currentExpression.StartIndex, dt.m_currentExpression.Column,
          dt.m_currentExpression.Line, Resources.ArgumentRange, args.Length, name, countFrom, countTo);
        return false;
      }
      return true;
    }

    static Dictionary<string, Type> m_typeCache;
    private static object Function_typeof(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "typeof", args, 1, typeof(string))) {
        return string.Empty;
      }
      if (m_typeCache == null) {
        m_typeCache = new Dictionary<string, Type>();
        m_typeCache.Add("string", typeof(string));
        m_typeCache.Add("bool", typeof(bool));
        m_typeCache.Add("char", typeof(char));
        m_typeCache.Add("byte", typeof(byte));
        m_typeCache.Add("sbyte", typeof(sbyte));
        m_typeCache.Add("double", typeof(double));
        m_typeCache.Add("float", typeof(float));
        m_typeCache.Add("int", typeof(int));
        m_typeCache.Add("long", typeof(long));
        m_typeCache.Add("short", typeof(short));
        m_typeCache.Add("uint", typeof(uint));
        m_typeCache.Add("ulong", typeof(ulong));
        m_typeCache.Add("ushort", typeof(ushort));
      }
      string name = args[0] as string;
      if (name != null) {
        if (m_typeCache.ContainsKey(name)) {
          return m_typeCache[name];
        }
        Type t = Type.GetType(name);
        return t;
      }
      return null;
    }

    private static object Function_GetTemplateSourceDir(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "GetTemplateSourceDir", args, 0, 1, typeof(string))) {
        return string.Empty;
      }
      if (args.Length == 0) {
        if (!string.IsNullOrEmpty(engine.m_rootTemplatePath) && string.Compare(engine.m_currentTemplate.TemplateSourceDir,
          0, engine.m_rootTemplatePath, 0, engine.m_rootTemplatePath.Length, StringComparison.CurrentCultureIgnoreCase) == 0) {
          return engine.m_currentTemplate.TemplateSourceDir.Substring(engine.m_rootTemplatePath.Length).Replace('\\', '/');
        }
      }
      else {
        string rpath = (string)args[0];
        if (string.Compare(engine.m_currentTemplate.TemplateSourceDir, 0, rpath, 0, rpath.Length, StringComparison.CurrentCultureIgnoreCase) == 0) {
          return engine.m_currentTemplate.TemplateSourceDir.Substring(rpath.Length).Replace('\\', '/');
        }
      }
      return engine.m_currentTemplate.TemplateSourceDir;
    }

    private static object Function_using(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "using", args, 1, typeof(string))) {
        return string.Empty;
      }
      string ns = args[0] as string;
      if (string.IsNullOrEmpty(ns)) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.InvalidNamespace);
        return string.Empty;
      }
      engine.UsingNamespace(ns);
      return string.Empty;
    }

    private static object Function_IsEmpty(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "IsEmpty", args, 1, typeof(string))) {
        return string.Empty;
      }
      string operand = args[0] as string;
      return string.IsNullOrEmpty(operand);
    }

    private static object Function_IsNotEmpty(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "IsNotEmpty", args, 1, typeof(string))) {
        return string.Empty;
      }
      string operand = args[0] as string;
      return !string.IsNullOrEmpty(operand);
    }

    private static object Function_Even(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "Even", args, 1)) {
        return string.Empty;
      }
      try {
        return Convert.ToInt32(args[0]) % 2 == 0;
      }
      catch (FormatException) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.TypeMismatching, args[0].ToString());
        return string.Empty;
      }
    }

    private static object Function_Odd(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "Odd", args, 1)) {
        return string.Empty;
      }
      try {
        return Convert.ToInt32(args[0]) % 2 == 1;
      }
      catch (FormatException) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.TypeMismatching, args[0].ToString());
        return string.Empty;
      }
    }

    private static object Function_Lower(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "Lower", args, 1, typeof(string))) {
        return string.Empty;
      }
      object loArg = args[0];
      if (loArg == null) {
        return string.Empty;
      }
      string loString = loArg as string;
      if (loString == null)
        return loArg.ToString().ToLower();
      return loString.ToLower();
    }

    private static object Function_Upper(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "Upper", args, 1, typeof(string))) {
        return string.Empty;
      }
      object loArg = args[0];
      if (loArg == null) {
        return string.Empty;
      }
      string loString = loArg as string;
      if (loString == null)
        return loArg.ToString().ToUpper();
      return loString.ToUpper();
    }

    private static string PadLeft(string s, int totalWidth, string padlist)  {
      if (s.Length < totalWidth) {
        StringBuilder loSb = new StringBuilder(s);
        for (int i = 0; i < totalWidth - s.Length; i++) {
          loSb.Insert(0, padlist);
        }
        return loSb.ToString();
      }
      return s;
    }

    private static string PadRight(string s, int totalWidth, string padlist) {
      if (s.Length < totalWidth) {
        StringBuilder loSb = new StringBuilder(s);
        for (int i = 0; i < totalWidth - s.Length; i++) {
          loSb.Append(padlist);
        }
        return loSb.ToString();
      }
      return s;
    }

    private static object Function_PadLeft(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "PadLeft", args, 2, 3)) {
        return string.Empty;
      }
      object loArg0 = args[0];
      if (loArg0 == null) {
        return string.Empty;
      }
      int ln;
      try {
        ln = Convert.ToInt32(args[1]);
      }
      catch (FormatException) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.TypeMismatching, args[1].ToString());
        return string.Empty;
      }
      string padlist;
      if (args.Length == 3)
        padlist = args[2].ToString();
      else
        padlist = " ";
      string loString = loArg0 as string;
      if (loString == null)
        return PadLeft(loArg0.ToString(), ln, padlist);
      return PadLeft(loString, ln, padlist);
    }

    private static object Function_PadRight(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "PadRight", args, 2, 3)) {
        return string.Empty;
      }
      object loArg0 = args[0];
      if (loArg0 == null) {
        return string.Empty;
      }
      int ln;
      try {
        ln = Convert.ToInt32(args[1]);
      }
      catch (FormatException) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.TypeMismatching, args[1].ToString());
        return string.Empty;
      }
      string padlist;
      if (args.Length == 3)
        padlist = args[2].ToString();
      else
        padlist = " ";
      string loString = loArg0 as string;
      if (loString == null)
        return PadRight(loArg0.ToString(), ln, padlist);
      return PadRight(loString, ln, padlist);
    }

    private static object Function_IsDefined(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "IsDefined", args, 1, typeof(string))) {
        return string.Empty;
      }
      return engine.m_variables.ContainsKey((string)args[0]);
    }

    private static object Function_CompareString(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "CompareString", args, 2, 3,
        typeof(string), typeof(string), typeof(bool))) {
        return string.Empty;
      }
      bool loIgnoreCase = args.Length == 3 ? (bool)args[2] : true;
      return string.Compare((string)args[0], (string)args[1], loIgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
    }

    private static object Function_Format(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "Format", args, 2)) {
        return string.Empty;
      }
      string loFormat = args[1].ToString();
      object loValue = args[0];
      IFormattable formatVal = loValue as IFormattable;
      if (formatVal != null) {
        return formatVal.ToString(loFormat, null);
      }
      string fm = loValue as string;
      if (fm != null) {
        object[] loArgs = new object[args.Length - 1];
        Array.Copy(args, 1, loArgs, 0, loArgs.Length);
        return string.Format(null, fm, loArgs);
      }
      if (loValue == null)
        return "<null>";
      return loValue.ToString();
    }

    private static object Function_StrLen(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "StrLen", args, 1, typeof(string))) {
        return string.Empty;
      }
      return ((string)args[0]).Length;
    }

    private static object Function_Len(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "Len", args, 1)) {
        return string.Empty;
      }
      object operand = args[0];
      ICollection loColl = operand as ICollection;
      if (loColl != null)
        return loColl.Count;
      IList loList = operand as IList;
      if (loList != null)
        return loList.Count;
      IDictionary loDict = operand as IDictionary;
      if (loDict != null)
        return loDict.Count;
      string loStr = operand as string;
      if (loStr != null)
        return loStr.Length;
      return 0;
    }

    private static object Function_ToInt(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "ToInt", args, 1)) {
        return string.Empty;
      }
      return Convert.ToInt32(args[0]);
    }

    private static object Function_ToFloat(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "ToFloat", args, 1)) {
        return string.Empty;
      }
      return Convert.ToSingle(args[0]);
    }

    private static object Function_ToDouble(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "ToDouble", args, 1)) {
        return string.Empty;
      }
      return Convert.ToDouble(args[0]);
    }

    private static object Function_NewFixedArray(TemplateEngine engine, object[] args) {
      if (!(args[0] is Type)) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.ArgumentType, 1, "NewFixedArray", args[0].GetType().FullName,
          "System.Type");
        return string.Empty;
      }
      if (!(args[1] is int)) {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.ArgumentType, 2, "NewFixedArray", args[1].GetType().FullName,
          "System.Int");
        return string.Empty;
      }
      return Array.CreateInstance((Type)args[0], ((int)args[1]));
    }

    private static object Function_Strip(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "Strip", args, 1)) {
        return string.Empty;
      }
      List<object> items = new List<object>();
      object o = args[0];
      IList list = o as IList;
      if (list != null) {
        for (int i = 0; i < list.Count; i++) {
          object v = list[i];
          if (v != null) {
            items.Add(v);
          }
        }
        return items;
      } else {
        IDictionary dict = o as IDictionary;
        if (dict != null) {
          foreach (object v in dict.Values) {
            if (v != null) {
              items.Add(v);
            }
          }
          return items;
        } else {
          ICollection coll = o as ICollection;
          if (coll != null) {
            foreach (object v in coll) {
              if (v != null) {
                items.Add(v);
              }
            }
            return items;
          }
        }
      }
      return null;
    }

    private static object Function_WriteArraySeparator(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "WriteArraySeparator", args, 2, 3,
        new Type[] { null, typeof(string), typeof(string) })) {
        return string.Empty;
      }
      ICollection collection = (args[0] as ICollection);
      if (collection != null) {
        if (args.Length == 2) {
          string seperator = args[1] as string;
          int cnt = collection.Count;
          int i = 0;
          foreach (object o in collection) {
            if (o != null) {
              engine.m_writer.Write(o.ToString());
            }
            else {
              engine.m_writer.Write("<null>");
            }
            if (++i < cnt) {
              engine.m_writer.Write(seperator);
            }
          }
        }
        else {
          string seperator = (args[1] as string);
          string nullStr = (args[2] as string);
          int cnt = collection.Count;
          int i = 0;
          foreach (object o in collection) {
            if (o != null) {
              engine.m_writer.Write(o.ToString());
            }
            else {
              engine.m_writer.Write(nullStr);
            }
            if (++i < cnt) {
              engine.m_writer.Write(seperator);
            }
          }
        }
      }
      else {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.ArgumentType, 1, "WriteArraySeparator", args[0].GetType().FullName,
          "ICollection");
        return string.Empty;
      }
      return string.Empty;
    }

    private static object Function_WriteArray(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "WriteArray", args, 3, 3, 
        new Type[] { null, typeof(string), typeof(string) })) {
        return string.Empty;
      }
      ICollection collection = (args[0] as ICollection);
      if (collection != null) {
        string varName = (args[1] as string);
        string templateName = (args[2] as string);

        // store the current value and restore it when done
        object oldValue = engine.GetValue(varName);

        // cache templates
        string codeName = string.Format("__{0}.{1}.{2}", engine.m_currentTemplate.Name,
          engine.m_currentExpression.Column,
           engine.m_currentExpression.Line);
        Template writeTemplate = null;
        if (engine.OnLoadTemplateFromCache != null) {
          TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(codeName);
          engine.OnLoadTemplateFromCache(engine, eventArg);
          writeTemplate = eventArg.CacheData as Template;
        }
        if (writeTemplate == null) {
          // cache miss, do real compilation
          CodeGenerator loGen = new CodeGenerator(engine.m_settings, codeName, null,
            new UltimateStringCollection(), templateName);
          try {
            writeTemplate = loGen.Generate();
          }
          catch (TemplateEngineException ex) {
            engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
               engine.m_currentExpression.Line, Resources.InvocationError, templateName, ex.Message);
            return string.Empty;
          }
          if (engine.OnSaveTemplateToCache != null) {
            TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(codeName, writeTemplate);
            engine.OnSaveTemplateToCache(engine, eventArg);
          }
        }
        foreach (object o in collection) {
          engine.SetValue(varName, o);
          for (int i = 0; i < writeTemplate.Codes.Count; i++) {
            TplElement expr = writeTemplate.Codes[i];
            m_elementProcessors[(int)expr.ElementType](engine, expr);
          }
        }
        engine.SetValue(varName, oldValue);
      }
      else {
        engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
          engine.m_currentExpression.Line, Resources.ArgumentType, 1, "WriteArray", args[0].GetType().FullName,
          "ICollection");
        return string.Empty;
      }
      return string.Empty;
    }

    private static object Function_WriteDictionary(TemplateEngine engine, object[] args) {
      if (!VerifyParameters(engine, "WriteDictionary", args, 4,
        new Type[] { null, typeof(string), typeof(string), typeof(string) })) {
        return string.Empty;
      }
      IDictionary dictionary = args[0] as IDictionary;
      if (dictionary != null) {
        string key = (string)args[1];
        string value = (string)args[2];
        string templateName = (string)args[3];
        object oldKey = engine.GetValue(key);
        object oldValue = engine.GetValue(value);

        //calculate the internal name so that we can cache internal nested templates with a consistent name
        string codeName = string.Format("__{0}.{1}.{2}", engine.m_currentTemplate.Name,
          engine.m_currentExpression.Column,
           engine.m_currentExpression.Line);
        Template writeTemplate = null;
        if (engine.OnLoadTemplateFromCache != null) {
          TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(codeName);
          engine.OnLoadTemplateFromCache(engine, eventArg);
          writeTemplate = eventArg.CacheData as Template;
        }
        if (writeTemplate == null) {
          CodeGenerator loGen = new CodeGenerator(engine.m_settings, codeName, null,
            new UltimateStringCollection(), templateName);
          try {
            writeTemplate = loGen.Generate();
          }
          catch (TemplateEngineException ex) {
            engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
              engine.m_currentExpression.Line, Resources.InvocationError, templateName, ex.Message);
            return string.Empty;
          }
          if (engine.OnSaveTemplateToCache != null) {
            TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(codeName, writeTemplate);
            engine.OnSaveTemplateToCache(engine, eventArg);
          }
        }
        foreach (DictionaryEntry pair in dictionary) {
          engine.SetValue(key, pair.Key);
          engine.SetValue(value, pair.Value);
          for (int i = 0; i < writeTemplate.Codes.Count; i++) {
            TplElement expr = writeTemplate.Codes[i];
            m_elementProcessors[(int)expr.ElementType](engine, expr);
          }
        }
        engine.SetValue(key, oldKey);
        engine.SetValue(value, oldValue);
        return string.Empty;
      }
      engine.WriteError(engine.m_currentExpression.StartIndex, engine.m_currentExpression.Column,
        engine.m_currentExpression.Line, 
        Resources.ArgumentType, 1, "WriteDictionary", args[0].GetType().FullName, "IDictionary");
      return string.Empty;
    }

    #endregion

    #region Template Execution

    private int ExecuteCommands(List<TplElement> pCodes) {
      for (int i = 0; i < pCodes.Count; i++) {
        TplElement expr = pCodes[i];
        int rslt = m_elementProcessors[(int)expr.ElementType](this, expr);
        if (rslt > 0) {
          return rslt;
        }
      }
      return 0;
    }

    private static int Exec_Text(TemplateEngine engine, TplElement pExpr) {
      TplTextElement expr = (TplTextElement)pExpr;
      if (expr.Data != null)
        engine.m_writer.Write(expr.Data);
      return 0;
    }

    private static int Exec_Output(TemplateEngine engine, TplElement pExpr) {
      object value = engine.GetRuntimeValue((TplExpression)pExpr);
      if (value == null) {
        engine.m_writer.Write("<null>");
      }
      else {
        engine.m_writer.Write(value);
      }
      return 0;
    }

    private static int Exec_Block(TemplateEngine engine, TplElement pExpr) {
      TplBlockElement cmd = (TplBlockElement)pExpr;
      return engine.ExecuteCommands(cmd.Body);
    }

    private static int Exec_If(TemplateEngine engine, TplElement pExpr) {
      TplIfElement expr = (TplIfElement)pExpr;
      object flag = engine.GetRuntimeValue(expr.Condition);
      if (TplConvert.ToBoolean(flag)) {
        return engine.ExecuteCommands(expr.Body);
      }
      if (expr.Else != null) {
        return m_elementProcessors[(int)expr.Else.ElementType](engine, expr.Else);
      }
      return 0;
    }

    private static int Exec_foreach(TemplateEngine engine, TplElement pExpr) {
      TplForeachElement expr = (TplForeachElement)pExpr;
      IEnumerable object_list = engine.GetRuntimeValue(expr.List) as IEnumerable;
      if (object_list == null) {
        engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.ForeachTypeError);
        return 0;
      }
      ICollection coll = object_list as ICollection;
      IList list = object_list as IList;
      int lastIndex = (coll != null) ? coll.Count - 1 : ((list != null) ? list.Count - 1 : -1);
      string varName = expr.VarName;
      string indexVar = expr.IndexVar;

      IEnumerator en = object_list.GetEnumerator();
      int count = 0;

      object oldIndexVarValue = (indexVar != null) ? engine.GetValue(indexVar) : null;
      object oldValue = engine.GetValue(varName);
      object oldIsFirst = engine.GetValue(IS_FIRST_FLAG);
      object oldIsLast = engine.GetValue(IS_LAST_FLAG);
      engine.SetValue(IS_FIRST_FLAG, true);
      engine.SetValue(IS_LAST_FLAG, false);
      engine.m_forceSetVariables = true;

      while (en.MoveNext()) {
        if (count == lastIndex) {
          engine.SetValue(IS_LAST_FLAG, true);
          if (count > 0)
            engine.SetValue(IS_FIRST_FLAG, false);
        }
        else if (count > 0) {
          engine.SetValue(IS_LAST_FLAG, false);
          engine.SetValue(IS_FIRST_FLAG, false);
        }
        object value = en.Current;
        engine.SetValue(varName, value);
        if (indexVar != null)
          engine.SetValue(indexVar, count);
        int a = engine.ExecuteCommands(expr.Body);
        if (a == 2) { // break
          break;
        }
        count++;
      }
      engine.m_forceSetVariables = false;
      engine.SetValue(IS_FIRST_FLAG, oldIsFirst);
      engine.SetValue(IS_LAST_FLAG, oldIsLast);
      if (indexVar != null)
        engine.SetValue(indexVar, oldIndexVarValue);
      engine.SetValue(varName, oldValue);
      return 0;
    }

    private static int Exec_for(TemplateEngine engine, TplElement pExpr) {
      TplForElement expr = (TplForElement)pExpr;
      object from = engine.GetRuntimeValue(expr.From);
      object to = engine.GetRuntimeValue(expr.To);
      if (!(from is int)) {
        engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.ForStartTypeError);
        return 0;
      }
      if (!(to is int)) {
        engine.WriteError(expr.StartIndex, expr.Column, expr.Line, Resources.ForEndTypeError);
        return 0;
      }
      string varName = expr.IndexVar;
      object oldValue = engine.GetValue(varName);
      object oldIsFirst = engine.GetValue(IS_FIRST_FLAG);
      object oldIsLast = engine.GetValue(IS_LAST_FLAG);
      int start = (int)from;
      int end = (int)to;
      engine.SetValue(IS_FIRST_FLAG, true);
      engine.SetValue(IS_LAST_FLAG, false);
      engine.m_forceSetVariables = true;
      for (int i = start; i <= end; i++) {
        if (i == end) {
          engine.SetValue(IS_LAST_FLAG, true);
          if (i > start)
            engine.SetValue(IS_FIRST_FLAG, false);
        }
        else if (i > start) {
          engine.SetValue(IS_LAST_FLAG, false);
          engine.SetValue(IS_FIRST_FLAG, false);
        }
        engine.SetValue(varName, i);
        int a = engine.ExecuteCommands(expr.Body);
        if (a == 2) { // break
          break;
        }
      }
      engine.m_forceSetVariables = false;
      engine.SetValue(varName, oldValue);
      engine.SetValue(IS_FIRST_FLAG, oldIsFirst);
      engine.SetValue(IS_LAST_FLAG, oldIsLast);
      return 0;
    }

    private static int Exec_while(TemplateEngine engine, TplElement pExpr) {
      TplWhileElement expr = (TplWhileElement)pExpr;
      engine.m_forceSetVariables = true;
      while (TplConvert.ToBoolean(engine.GetRuntimeValue(expr.Condition))) {
        int a = engine.ExecuteCommands(expr.Body);
        if (a == 2) { // break
          break;
        }
      }
      engine.m_forceSetVariables = false;
      return 0;
    }

    private static int Exec_doWhile(TemplateEngine engine, TplElement pExpr) {
      TplDoWhileElement expr = (TplDoWhileElement)pExpr;
      engine.m_forceSetVariables = true;
      int a;
      do {
        a = engine.ExecuteCommands(expr.Body);
      } while (a != 2 && TplConvert.ToBoolean(engine.GetRuntimeValue(expr.Condition)));
      engine.m_forceSetVariables = false;
      return 0;
    }

    private static int Exec_NoOp(TemplateEngine engine, TplElement pExpr) {
      return 0;
    }

    private static int Exec_Continue(TemplateEngine engine, TplElement pExpr) {
      return 1;
    }

    private static int Exec_Break(TemplateEngine engine, TplElement pExpr) {
      return 2;
    }

    private static int Exec_Declare(TemplateEngine engine, TplElement pExpr) {
      TplDeclareElement decl = (TplDeclareElement)pExpr;
      if (decl.Target.ExpressionKind == TplExpressionKind.Variable) {
        TplVariableExpression var = (TplVariableExpression)decl.Target;
        switch (var.DeclaredType) {
          case TplValueType.String: engine.SetValue(var.Name, string.Empty); break;
          case TplValueType.Bool: engine.SetValue(var.Name, false); break;
          case TplValueType.Char: engine.SetValue(var.Name, '\0'); break;
          case TplValueType.Double: engine.SetValue(var.Name, 0d); break;
          case TplValueType.Float: engine.SetValue(var.Name, 0f); break;
          case TplValueType.Int: engine.SetValue(var.Name, 0); break;
          case TplValueType.Long: engine.SetValue(var.Name, 0L); break;
          case TplValueType.Short: engine.SetValue(var.Name, (short)0); break;
          case TplValueType.UInt: engine.SetValue(var.Name, 0u); break;
          case TplValueType.ULong: engine.SetValue(var.Name, 0ul); break;
          case TplValueType.UShort: engine.SetValue(var.Name, (ushort)0); break;
          case TplValueType.Byte: engine.SetValue(var.Name, (byte)0); break;
          case TplValueType.SByte: engine.SetValue(var.Name, (sbyte)0); break;
          case TplValueType.None:
            engine.WriteError(decl.StartIndex, decl.Column, decl.Line, Resources.VariableTypeNotDefined, var.Name);
            break;
        }
      }
      else {
        engine.GetRuntimeValue(decl.Target);
      }
      return 0;
    }

    private static int Exec_tplcall(TemplateEngine engine, TplElement pExpr) {
      TplCallElement expr = (TplCallElement)pExpr;

      for (int i = 0; i < expr.Variables.Count; i++) {
        engine.GetRuntimeValue(expr.Variables[i]);
      }
      Template tpl = engine.FindTemplate(expr.Name);
      if (tpl != null) {
        string req;
        if ((req = engine.CheckRequiredParameters(tpl)).Length > 0) {
          engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.TemplateRequiredParameters, 
            expr.Name, req);
        }
        return engine.ExecuteCommands(tpl.Codes);
      } else {
        engine.WriteError(pExpr.StartIndex, pExpr.Column, pExpr.Line, Resources.TemplateNotExists, 
          expr.Name);
      }
      return 0;
    }

    private static int Exec_tpldef(TemplateEngine engine, TplElement pExpr) {
      TplDefineElement expr = (TplDefineElement)pExpr;
      if (!engine.m_currentTemplate.Templates.ContainsKey(expr.Name)) {
        string name = engine.GetRuntimeValue(expr.Path).ToString();
        if (name.Length > 3 && name[0] != '\\' && name[0] != '/' && name[1] != ':' && name[2] != '\\') {
          name = engine.m_currentTemplate.TemplateSourceDir + "\\" + name.Replace('/', '\\');
        }

        Template t = engine.LoadMainTemplateFromFile(expr.Name, engine.m_mainTemplate, name);        
        engine.m_currentTemplate.Templates.Add(expr.Name, t);
      }
      return 0;
    }

    #endregion

    #region Template Class

    private Dictionary<string, TemplateClass> m_templateClasses;

    private void AddTemplateClasses(Dictionary<string, TemplateClass> tc) {
      foreach (KeyValuePair<string, TemplateClass> pair in tc) {
        m_templateClasses[pair.Key] = pair.Value;
      }
    }

    public void LoadTemplateClassesFromFile(string path) {
      Dictionary<string, TemplateClass> tc;
      if (OnLoadTemplateFromCache != null) {
        TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(path);
        this.OnLoadTemplateFromCache(this, eventArg);
        if ((tc = eventArg.CacheData as Dictionary<string, TemplateClass>) != null) {
          AddTemplateClasses(tc);
          return;
        }
      }
      StreamReader loSr = new StreamReader(path);
      string cdata = loSr.ReadToEnd();
      loSr.Close();
      TemplateClassLoader loader = new TemplateClassLoader(m_settings, cdata);
      tc = loader.Generate(m_templateClasses);
      if (OnSaveTemplateToCache != null) {
        TemplateEngineCacheEventArgs eventArg = new TemplateEngineCacheEventArgs(path, tc);
        this.OnSaveTemplateToCache(this, eventArg);
      }
      AddTemplateClasses(tc);
    }

    public void LoadTemplateClassesFromStream(Stream s) {
      Dictionary<string, TemplateClass> tc;
      StreamReader loSr = new StreamReader(s);
      string cdata = loSr.ReadToEnd();
      loSr.Close();
      TemplateClassLoader loader = new TemplateClassLoader(m_settings, cdata);
      tc = loader.Generate(m_templateClasses);
      AddTemplateClasses(tc);
    }

    public void LoadTemplateClassesFromString(string data) {
      Dictionary<string, TemplateClass> tc;
      TemplateClassLoader loader = new TemplateClassLoader(m_settings, data);
      tc = loader.Generate(m_templateClasses);
      AddTemplateClasses(tc);
    }

    public Dictionary<string, TemplateClass> TemplateClasses {
      get { return m_templateClasses; }
    }

    #endregion
  }
}
