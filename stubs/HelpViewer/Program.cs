// Stand-in for the Visual Studio Help Viewer tools: helplibmanager.exe (Help Viewer 1.0, for
// Visual Studio 2010) and hlpctntmgr.exe (Help Viewer 2.x). Installing reads the vendor, product
// and name of the help from its helpcontentsetup.msha and registers them in the catalog;
// uninstalling removes the vendor's product from it. A catalog is a text file under the local
// application data folder, HelpLibrary/<catalog>.txt, one line a registration:
// vendor, product, name and source, tab-separated.
//   helplibmanager /product VS /version 100 /locale en-US (/sourceMedia <msha> | /uninstall /vendor V /productName P ...)
//   hlpctntmgr /operation (install | uninstall) /catalogName C /locale en-US [/vendor V /productName P] /sourceUri <msha>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace HelpViewerStandIn
{
	static class Program
	{
		static int Main(string[] args)
		{
			// Every option but /silent and /uninstall takes the next argument as its value.
			Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < args.Length; i++)
			{
				string name = args[i].TrimStart('/');
				options[name] = name == "silent" || name == "uninstall" || i + 1 == args.Length ? "" : args[++i];
			}

			string catalog = options.ContainsKey("catalogName") ? options["catalogName"] : Value(options, "product") + "_" + Value(options, "version");
			string operation = options.ContainsKey("operation") ? options["operation"] : options.ContainsKey("uninstall") ? "uninstall" : "install";
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HelpLibrary", catalog + ".txt");
			List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();

			if (operation == "uninstall")
			{
				lines.RemoveAll(l => l.StartsWith(Value(options, "vendor") + "\t" + Value(options, "productName") + "\t"));
				Console.WriteLine("Uninstalled {0} {1} from {2}", Value(options, "vendor"), Value(options, "productName"), catalog);
			}
			else
			{
				string source = options.ContainsKey("sourceUri") ? options["sourceUri"] : Value(options, "sourceMedia");
				if (!File.Exists(source))
				{
					Console.WriteLine("Help content setup file not found: {0}", source);
					return 1;
				}
				XmlDocument setup = new XmlDocument();
				setup.Load(source);
				string vendor = Detail(setup, "vendor"), product = Detail(setup, "product");
				lines.RemoveAll(l => l.StartsWith(vendor + "\t" + product + "\t"));
				lines.Add(string.Join("\t", vendor, product, Detail(setup, "name"), source));
				Console.WriteLine("Installed {0} {1} in {2}", vendor, product, catalog);
			}

			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines.ToArray());
			return 0;
		}

		static string Value(Dictionary<string, string> options, string name)
		{
			string value;
			return options.TryGetValue(name, out value) ? value : "";
		}

		static string Detail(XmlDocument setup, string name)
		{
			XmlNode node = setup.SelectSingleNode("//*[local-name()='span'][@class='" + name + "']");
			return node == null ? "" : node.InnerText.Trim();
		}
	}
}
