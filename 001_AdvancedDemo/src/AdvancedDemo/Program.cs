using System;
using System.IO;
using AdvancedDemo.Samples.Template_and_Template_Class;

namespace AdvancedDemo
{
    /// <summary>
    /// Runs each sample on its template file (from the Samples folder beside the program, or the
    /// folder given as the first argument) and prints what it returns.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string directory = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples");
            Run(new Getting_Template_Reference(), directory, "Getting_Template_Reference.tpl");
            Run(new Template_Class(), directory, "Template_Class.tpl");
            Run(new AdvancedDemo.Samples.Variable.Variable(), directory, "Variable.tpl");
        }

        static void Run(TemplateExampleBase example, string directory, string templateFile)
        {
            string templateSource = File.ReadAllText(Path.Combine(directory, templateFile));
            Console.WriteLine("--- " + example.GetType().Name);
            Console.WriteLine(example.Generate(directory, templateFile, templateSource));
        }
    }
}
