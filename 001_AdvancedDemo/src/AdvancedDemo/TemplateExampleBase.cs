namespace AdvancedDemo
{
    /// <summary>
    /// A sample of the demo: it generates its text from the directory its template files are in, the
    /// template file's name and the template source read from that file.
    /// </summary>
    abstract class TemplateExampleBase
    {
        public abstract string Generate(string templateSourceDirectory, string templateFile, string templateSource);
    }
}
