using ComponentPro;
using ComponentPro.Licensing.TemplateEngine;
using Xunit;

namespace TemplateEngineTests
{
    public class ErrorPathTests
    {
        [Fact]
        public void RefusedLicenceStopsRun()
        {
            Licensed.Enter();
            ComponentPro.TemplateEngine engine = new ComponentPro.TemplateEngine();
            engine.LoadFromString("text");
            Licensed.SetVerified(0);
            try
            {
                Assert.Throws<UltimateLicenseException>(() => engine.Run());
            }
            finally
            {
                Licensed.Enter();
            }
        }

        [Theory]
        [InlineData("templateclass B { T(); } templateclass C : B { U() {#u#} }", TemplateEngineExceptionStatus.TemplateClassDoesNotImplementInheritedAbstractTemplate)]
        [InlineData("templateclass C : Missing { U() {#u#} }", TemplateEngineExceptionStatus.BaseClassNotFound)]
        [InlineData("templateclass C { U() {#u } }", TemplateEngineExceptionStatus.TemplateUnexpectedEndOfFile)]
        public void BadTemplateClassIsRefused(string classes, TemplateEngineExceptionStatus status)
        {
            ComponentPro.TemplateEngine engine = new ComponentPro.TemplateEngine();
            Assert.Equal(status, Assert.Throws<TemplateEngineException>(() => engine.LoadTemplateClassesFromString(classes)).Status);
        }

        [Fact]
        public void ErrorAfterCommentGivesItsLine()
        {
            ComponentPro.TemplateEngine engine = new ComponentPro.TemplateEngine();
            Assert.Equal(3, Assert.Throws<TemplateEngineException>(() => engine.LoadTemplateClassesFromString("{! a\nb !}\n templateclass C { U() {#u } }")).Line);
            Assert.Contains("Error at line: 3 - column: 10,", Run.Template("{! a\nb !}\n $Nope()$"));
        }

        [Theory]
        [InlineData("x{%else%}y{$if%}", TemplateEngineExceptionStatus.TemplateInvalidElseStatement)]
        [InlineData("{%foreach x of l%}{$foreach%}", TemplateEngineExceptionStatus.TemplateInvalidForEachStatement)]
        [InlineData("a{! open", TemplateEngineExceptionStatus.ParserExpectingAnotherToken)]
        [InlineData("$[1, 2, 3]$", TemplateEngineExceptionStatus.TemplateInvalidDictionary)]
        public void BadTemplateIsRefused(string source, TemplateEngineExceptionStatus status)
        {
            ComponentPro.TemplateEngine engine = new ComponentPro.TemplateEngine();
            Assert.Equal(status, Assert.Throws<TemplateEngineException>(() => engine.LoadFromString(source)).Status);
        }

        [Fact]
        public void RequiredParameterMustBeSet()
        {
            Licensed.Enter();
            ComponentPro.TemplateEngine engine = new ComponentPro.TemplateEngine();
            engine.LoadFromString("{%template t x, y%}$x$$y${$template%}");
            engine.SetValue("x", 1);

            TemplateEngineException error = Assert.Throws<TemplateEngineException>(() => engine.Run(engine.FindTemplate("t")));
            Assert.Equal("The following required parameters for template 't' are not set: 'y'.", error.Message);
        }

        [Fact]
        public void RuntimeErrorsAreWrittenToOutput()
        {
            Assert.Equal("Error at line: 1 - column: 8, Cannot implicitly convert from 'System.String' to 'System.Int32'.", Run.Template("{%a = \"s\"/}", "a", 2));
            Assert.Equal("Error at line: 1 - column: 9, Function 'Nope' not found or arguments are invalid.<null>", Run.Template("$Nope()$"));
        }
    }
}
