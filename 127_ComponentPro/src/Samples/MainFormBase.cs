/*
 * Provides the entry point and base window. Main starts MyMainForm, whose base constructor looks
 * for the shared data folder. If the folder is found, it creates the sample named by ExampleName
 * through reflection, passing the data folder, the application folder and the embedded XML
 * resource name.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ComponentPro.Samples
{
	public class MainFormBase : Form
	{
		string _commonDataPath;
		bool _commonDataPathSet;
		internal ExampleBase _example;

		[STAThread]
		static void Main( )
		{
			Application.Run( new MyMainForm( ) );
		}

		void Initialize( )
		{
		}

		protected MainFormBase( )
		{
			Initialize( );

			if ( IsValid )
			{
				// ExampleName is a virtual call that resolves to the subclass, and the type it
				// names must exist in ComponentPro.Samples in this assembly.
				Type type = Type.GetType( "ComponentPro.Samples." + ExampleName );
				_example = (ExampleBase) Activator.CreateInstance( type, CommonDataPath, AppDomain.CurrentDomain.BaseDirectory,
					type.Namespace + "." + ExampleName + ".xml" );
			}
		}

		protected virtual string ExampleName { get { return null; } }
		internal bool IsValid { get { return CommonDataPath != null; } }

		public string CommonDataPath
		{
			get
			{
				// The first result is cached, including null.
				if ( _commonDataPathSet == false )
				{
					string path = AppDomain.CurrentDomain.BaseDirectory;

					// Tests the application folder and then each parent in turn for a
					// WordCommonData subfolder; at the root GetDirectoryName returns null, which
					// ends the search with no path.
					while ( Directory.Exists( Path.Combine( path, "WordCommonData" ) ) == false )
					{
						path = Path.GetDirectoryName( path );
						if ( string.IsNullOrEmpty( path ) )
						{
							path = null;
							break;
						}
					}

					if ( path != null )
						path = Path.Combine( path, "WordCommonData" );

					_commonDataPathSet = true;
					_commonDataPath = path;
				}

				return _commonDataPath;
			}
		}

		internal static void AskAndOpen( string outputPath, string message = null )
		{
			// Null means the sample produced no file; otherwise the file is opened with its
			// associated application.
			if ( outputPath == null )
				return;

			System.Diagnostics.Process.Start( outputPath );
		}
	}
}
