/*
 * Runs the engine on the sample template files copied beside the test assembly. Template class
 * files are loaded first, then a template string; values are then set, and either a template found
 * by FindTemplate or the default template is run. Each engine is created after Licensed.Enter,
 * which Run depends on.
 */
using System.IO;
using ComponentPro;
using Xunit;

namespace TemplateEngineTests
{
    // The jobs of program 001, on the template files it ships.
    public class DemoJobTests
    {
        /// <summary>
        /// Sample files are looked up next to the test binaries.
        /// </summary>
        static readonly string Samples = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Samples");

        static ComponentPro.TemplateEngine NewEngine()
        {
            Licensed.Enter();
            return new ComponentPro.TemplateEngine();
        }

        [Fact]
        public void FindsNamedTemplatesOfClassFileAndString()
        {
            ComponentPro.TemplateEngine engine = NewEngine();
            engine.LoadTemplateClassesFromFile(Path.Combine(Samples, "Sample.tpc"));
            engine.LoadFromString(File.ReadAllText(Path.Combine(Samples, "Getting_Template_Reference.tpl")));
            engine.SetValue("a", 100);
            engine.SetValue("b", 2);
            engine.SetValue("c", 1);
            engine.SetValue("d", 8);

            // Class templates are found by their global::class.template name; a + b gives 100 + 2
            // = 102.
            Assert.Equal("mytemplate: a + b = 102\n", engine.Run(engine.FindTemplate("global::myclass.mytemplate")));
            // A nested template is named by its parent's path; c * d gives 1 * 8.
            Assert.Equal("child1: c * d = 8\n", engine.Run(engine.FindTemplate("global::myclass.mytemplate.child1")));
            // child2 is found by its bare name; a / b gives 100 / 2 = 50.
            Assert.Equal("child2: a / b = 50\n", engine.Run(engine.FindTemplate("child2")));
            // Run with no template runs the default one: a - c gives 100 - 1 = 99.
            Assert.Equal("main: a - c = 99\n", engine.Run());
            // A class name alone, an unknown class and a nested template's bare name all give null
            // rather than throwing.
            Assert.Null(engine.FindTemplate("global::myclass"));
            Assert.Null(engine.FindTemplate("global::other.mytemplate"));
            Assert.Null(engine.FindTemplate("child1"));
        }

        [Fact]
        public void RunsDefaultTemplateWithVariable()
        {
            ComponentPro.TemplateEngine engine = NewEngine();
            engine.LoadFromString(File.ReadAllText(Path.Combine(Samples, "Variable.tpl")));
            engine.SetValue("ProductName", "washing machine");

            Assert.Equal("The product is a washing machine (WASHING MACHINE).\n", engine.Run());
        }

        [Fact]
        public void TemplateClassInheritsAndImplementsAbstractTemplate()
        {
            ComponentPro.TemplateEngine engine = NewEngine();
            engine.LoadTemplateClassesFromFile(Path.Combine(Samples, "BaseAndAbstract.tpc"));
            // The file with the base class is loaded before the class that inherits from it.
            engine.LoadTemplateClassesFromFile(Path.Combine(Samples, "TheTemplateClass.tpc"));
            engine.LoadFromString(File.ReadAllText(Path.Combine(Samples, "Template_Class.tpl")));
            engine.SetValue("TemplateSourceDirectory", "/tpl");

            Assert.Equal("== The template class ==\nBody of TheTemplateClass, its templates are in /tpl.\n\n", engine.Run());
            Assert.Null(engine.FindTemplate("global::BaseClass.Body"));
        }

        [Fact]
        public void SyntaxErrorGivesEngineError()
        {
            ComponentPro.TemplateEngine engine = NewEngine();
            TemplateEngineException error = Assert.Throws<TemplateEngineException>(() => engine.LoadFromString("line one\n$a +$"));

            Assert.Equal(TemplateEngineExceptionStatus.TemplateUnexpectedToken, error.Status);
            // Lines count from 1, and column 5 of "$a +$" is the closing "$", where an expression
            // was still expected after "+".
            Assert.Equal(2, error.Line);
            Assert.Equal("Error at line: 2 - column: 5, The token '$(ExpressionEnd)' is not expected.", error.Message);
        }
    }
}
