using System.Windows.Forms;

namespace AdvancedDemo.Samples.Template_and_Template_Class
{
    /// <summary>
    /// Loads Sample.tpc, runs three named templates in turn and then the "*" template,
    /// concatenating their output in that order.
    /// </summary>
    class Getting_Template_Reference : TemplateExampleBase
    {
        public override string Generate(string templateSourceDirectory, string templateFile, string templateSource)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            // Create a template run-time component
            ComponentPro.TemplateEngine TemplateEngine1 = new ComponentPro.TemplateEngine();

            // Load template classes from the file
            TemplateEngine1.LoadTemplateClassesFromFile(templateSourceDirectory + @"\Sample.tpc");

            // Load template source directly from the string
            TemplateEngine1.LoadFromString(templateSource);

            // Set the values of the variables
            TemplateEngine1.SetValue("a", 100);
            // Every value is set before any template runs, so each Run below sees all four
            // variables.
            TemplateEngine1.SetValue("b", 2);
            TemplateEngine1.SetValue("c", 1);
            TemplateEngine1.SetValue("d", 8);

            // Get the reference of a template called "myclass.mytemplate" in the default global namespace
            ComponentPro.Template myTempalte = TemplateEngine1.FindTemplate("global::myclass.mytemplate");
            // Run the template "MyTemplate"
            string result = TemplateEngine1.Run(myTempalte);
            stringBuilder.Append(result);

            // Get the reference of a template called "myclass.mytemplate.child1" in the default global namespace
            ComponentPro.Template myTempalteChild1 = TemplateEngine1.FindTemplate("global::myclass.mytemplate.child1");
            // Run the template "mytempalte.child1"
            result = TemplateEngine1.Run(myTempalteChild1);
            // Each result is appended right after its Run, so the text keeps the order in which
            // the templates were looked up.
            stringBuilder.Append(result);

            // Get the reference of a template called "child2"
            ComponentPro.Template myTempalteChild2 = TemplateEngine1.FindTemplate("child2");
            // Run the template "child2"
            result = TemplateEngine1.Run(myTempalteChild2);
            // Unlike the two lookups above, this name has no "global::" prefix and no class path.
            stringBuilder.Append(result);

            // Run the template "*"
            result = TemplateEngine1.Run();
            // The parameterless Run comes last, so its output always ends the returned text.
            stringBuilder.Append(result);

            // Return the output
            return stringBuilder.ToString();
        }
    }
}

namespace AdvancedDemo.Samples.Template_and_Template_Class
{
    class Template_Class : TemplateExampleBase
    {
        public override string Generate(string templateSourceDirectory, string templateFile, string templateSource)
        {
            ComponentPro.TemplateEngine TemplateEngine1 = new ComponentPro.TemplateEngine();

            // Load template classes from files
            TemplateEngine1.LoadTemplateClassesFromFile(templateSourceDirectory + @"\BaseAndAbstract.tpc");
            // BaseAndAbstract.tpc is loaded before TheTemplateClass.tpc, and both are loaded
            // before the template string is.
            TemplateEngine1.LoadTemplateClassesFromFile(templateSourceDirectory + @"\TheTemplateClass.tpc");
            TemplateEngine1.LoadFromString(templateSource);

            // Set the value of the variable "TemplateSourceDirectory".
            // It is available to all templates loaded into the runtime engine.
            TemplateEngine1.SetValue("TemplateSourceDirectory", templateSourceDirectory);

            // Run the template "*" and return the output
            string result1 = TemplateEngine1.Run();

            return result1;
        }
    }
}

namespace AdvancedDemo.Samples.Variable
{
    /// <summary>
    /// Runs the "*" template with a single variable set and returns its text directly, without a
    /// StringBuilder.
    /// </summary>
    class Variable : TemplateExampleBase
    {
        public override string Generate(string templateSourceDirectory, string templateFile, string templateSource)
        {
            ComponentPro.TemplateEngine TemplateEngine1 = new ComponentPro.TemplateEngine();            
            TemplateEngine1.LoadFromString(templateSource);
            
            // ProductName must be set before Run, because Run produces the output in this same
            // call.
            TemplateEngine1.SetValue("ProductName", "washing machine");

            string result = TemplateEngine1.Run();
            return result;            
        }
    }
}
