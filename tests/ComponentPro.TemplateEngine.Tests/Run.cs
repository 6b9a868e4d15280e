namespace TemplateEngineTests
{
    internal static class Run
    {
        // Loads the source, sets name/value pairs and runs the default template.
        public static string Template(string source, params object[] values)
        {
            Licensed.Enter();
            ComponentPro.TemplateEngine engine = new ComponentPro.TemplateEngine();
            engine.LoadFromString(source);
            for (int i = 0; i < values.Length; i += 2)
            {
                engine.SetValue((string)values[i], values[i + 1]);
            }
            return engine.Run();
        }
    }
}
