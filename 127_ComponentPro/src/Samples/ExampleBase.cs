/*
 * Base for every sample. The constructors set the Word library license key first and then keep the
 * data and output folders. The three-argument form also loads the title, intro and description
 * from an XML file embedded in the assembly. Subclasses supply Execute, and the Show methods give
 * them modal message boxes.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using ComponentPro.Licensing.Word;

namespace ComponentPro.Samples
{
	abstract class ExampleBase
	{
		string _title, _intro, _description;
		string _commonDataPath, _outputDir, _error;

		public abstract string Execute( );

		protected ExampleBase( string commonDataPath, string outputDir )
		{
			// This runs before any other setup, including the XML load in the chained constructor,
			// so the library is licensed before a sample touches it.
			LicenseManager.SetLicenseKey( LicenseKey.Key );

			_commonDataPath = commonDataPath;
			_outputDir = outputDir;
		}

		protected ExampleBase( string commonDataPath, string outputDir, string xmlFile )
			:this( commonDataPath, outputDir )
		{
			XmlDocument document = new XmlDocument( );
			// The resource must contain /example/title, /example/intro and /example/description; a
			// missing node makes SelectSingleNode return null and the matching line below throws.
			document.LoadXml( GetResText( xmlFile ) );

			_title = document.SelectSingleNode( "/example/title" ).InnerText.Trim( );
			_intro = document.SelectSingleNode( "/example/intro" ).InnerText.Trim( );
			_description = document.SelectSingleNode( "/example/description" ).InnerText.Trim( );
		}

		public string CommonDataPath { get { return _commonDataPath; } }
		public string OutputDir  { get { return _outputDir; } }
		public string Title { get { return _title; } }
		public string Intro { get { return _intro; } }
		public string Descripiton { get { return _description; } }
		public virtual string ActionTitle { get { return null; } }

		internal static string GetResText( string path )
		{
			// path is a manifest resource name, not a disk path, so null here means the assembly
			// embeds no resource of that name.
			Stream stream = Assembly.GetExecutingAssembly( ).GetManifestResourceStream( path );
			if ( stream == null )
				throw new FileNotFoundException( string.Format( "File '{0}' not found in resources.", path ) );

			using ( StreamReader reader = new StreamReader( stream ) )
				return reader.ReadToEnd( );
		}

		public void ShowError( string msg )
		{
			MessageBox.Show( msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		public void ShowWarning( string msg )
		{
			MessageBox.Show( msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}

		public void ShowInfo( string msg )
		{
			MessageBox.Show( msg, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information );
		}
	}
}
