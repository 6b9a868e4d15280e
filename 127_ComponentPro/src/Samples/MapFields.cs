/*
 * Runs a mail-merge sample. The window fills a grid with 50 generated customers. Generate passes
 * the selected row to MapFieldsExample, which merges it into the FollowUp.doc template from the
 * data folder and saves the result in the chosen format under a unique name. WordExampleBase holds
 * the save format that MainForm.OnGenerate sets and maps it to a file extension. The row must be
 * set before the base OnGenerate calls Execute, which is the order MyMainForm.OnGenerate keeps.
 */
using System;
using System.Data;
using System.Resources;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	internal abstract class WordExampleBase : ExampleBase
	{
		ComponentPro.Word.WordDocumentFormat _saveAsFormat;

		protected WordExampleBase( string commonDataPath, string outputDir )
			: base( commonDataPath, outputDir ) { }

		protected WordExampleBase( string commonDataPath, string outputDir, string xmlFile )
			: base( commonDataPath, outputDir, xmlFile ) { }

		public ComponentPro.Word.WordDocumentFormat SaveAsFormat
		{
			get { return _saveAsFormat; }
			set { _saveAsFormat = value; }
		}

		/// <summary>
		/// Several formats share an extension: all four Docx-family values give .docx, and both
		/// WordDocWordML and Xml give .xml. Any format not listed throws.
		/// </summary>
		public virtual string GetExtension( ComponentPro.Word.WordDocumentFormat format )
		{
			switch ( format )
			{
				case ComponentPro.Word.WordDocumentFormat.Doc:
					return ".doc";
				case ComponentPro.Word.WordDocumentFormat.Docx:
				case ComponentPro.Word.WordDocumentFormat.Docm:
				case ComponentPro.Word.WordDocumentFormat.Dotx:
				case ComponentPro.Word.WordDocumentFormat.Dotm:
					return ".docx";
				case ComponentPro.Word.WordDocumentFormat.WordDocWordML:
					return ".xml";
				case ComponentPro.Word.WordDocumentFormat.Rtf:
					return ".rtf";
				case ComponentPro.Word.WordDocumentFormat.Text:
					return ".txt";
				case ComponentPro.Word.WordDocumentFormat.EPub:
					return ".epub";
				case ComponentPro.Word.WordDocumentFormat.Xml:
					return ".xml";
				case ComponentPro.Word.WordDocumentFormat.Html:
					return ".html";
				case ComponentPro.Word.WordDocumentFormat.Odt:
					return ".odt";
				default:
					throw new Exception( "Invalid value" );
			}
		}
	}

	public partial class MyMainForm : MainForm
	{
		DataTable _table;

		public MyMainForm( )
		{
			InitializeComponent( );

			// Prefixing ActionText here takes effect because CreateControls, which reads it, only
			// runs later in OnLoad.
			ActionText = "Select a customer and " + ActionText;
			LoadData( );
		}

		void LoadData( )
		{
			_table = MapFieldsExample.GetCustomers( );
			dataGrid.DataSource = _table;
			dataGrid.ReadOnly = true;
			dataGrid.RowHeadersVisible = false;
			dataGrid.CaptionVisible = false;
			// Highlights the current cell's row, so the visible selection matches the row Generate
			// will use.
			dataGrid.Select( dataGrid.CurrentCell.RowNumber );
			dataGrid.MouseUp += new MouseEventHandler( dataGrid_MouseUp );
		}

		void dataGrid_MouseUp( object sender, MouseEventArgs e )
		{
			// Clicking a cell makes its row both current and highlighted; clicks on headers or
			// empty space change nothing.
			DataGrid.HitTestInfo info = dataGrid.HitTest( new Point( e.X, e.Y ) );

			if ( info.Type == DataGrid.HitTestType.Cell )
			{
				dataGrid.CurrentCell = new DataGridCell( info.Row, info.Column );
				dataGrid.Select( info.Row );
			}
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			// The controls are built on load, after InitializeComponent has set the 521x319 client
			// size they are positioned against.
			CreateControls( );
		}

		protected override void OnGenerate( object sender, EventArgs e )
		{
			MapFieldsExample example = (MapFieldsExample)_example;
			if ( example == null )
				return;
			// The grid row number indexes the table's DefaultView rather than Rows, so the right
			// customer is picked even when the grid is sorted.
			example.row = _table.DefaultView[dataGrid.CurrentCell.RowNumber].Row;

			base.OnGenerate( sender, e );
		}
	}

	class MapFieldsExample : WordExampleBase
	{
		/// <summary>
		/// MyMainForm sets this just before each run; null makes Execute show an error and return
		/// no file.
		/// </summary>
		public DataRow row;

		public MapFieldsExample( string commonDataPath, string outputDir )
			: base( commonDataPath, outputDir ) { }

		public MapFieldsExample( string commonDataPath, string outputDir, string xmlFile )
			: base( commonDataPath, outputDir, xmlFile ) { }

		public override string Execute( )
		{
			if ( row == null )
			{
				ShowError( "Please select a row" );
				return null;
			}

			// A fresh document is loaded from the template on every run, so earlier merges do not
			// carry over.
			ComponentPro.Word.WordDocument document =
				new ComponentPro.Word.WordDocument( CommonDataPath + "\\FollowUp.doc" );

			document.MailMerge.RemoveEmptyParagraphs = true;
			document.MailMerge.ClearFields = true;
			// Starts from an empty mapping, then pairs the names "Contact Name" and "Company Name"
			// with the table's ContactName and CompanyName columns.
			document.MailMerge.MappedFields.Clear( );

			document.MailMerge.MappedFields.Add( "Contact Name", "ContactName" );
			document.MailMerge.MappedFields.Add( "Company Name", "CompanyName" );

			document.MailMerge.Execute( row );

			// The name joins the class name, a new GUID and the format's extension, for example
			// MapFieldsExample_<guid>.docx in the application folder, so repeated runs do not
			// overwrite each other.
			string outputFile = Path.Combine( OutputDir, GetType( ).Name + "_" + Guid.NewGuid( ).ToString( ) + GetExtension( SaveAsFormat ) );
			document.Save( outputFile, SaveAsFormat );
			document.Close( );
			return outputFile;
		}

		/// <summary>
		/// One generator is shared by all the Get methods below, seeded once from the tick count so
		/// each launch gives different data.
		/// </summary>
		static Random random = new Random( Environment.TickCount );

		static string GetRandomAddress( )
		{
			string[] addresses = new string[]{ 
				"Avda. de la Constitución 2222",
				"Mataderos 2312",
				"120 Hanover Sq.",
				"Berguvsvägen 8",
				"Forsterstr. 57",
				"24, place Kléber",
				"C/ Araquil, 67",
				"12, rue des Bouchers",
				"23 Tsawassen Blvd.",
				"Fauntleroy Circus"};

			// Next(n) returns 0 to n-1, so the index is always within the array.
			return addresses[random.Next( addresses.Length )];
		}

		static string GetRandomName( )
		{
			string[] names = new string[]{
				"Maria Anders",
				"Ana Trujillo",
				"Antonio Moreno",
				"Thomas Hardy",
				"Christina Berglund",
				"Hanna Moos",
				"Frédérique Citeaux",
				"Martín Sommer",
				"Laurence Lebihan",
				"Elizabeth Lincoln",
				"Victoria Ashworth",
				"Francisco Chang",
				"Yang Wang"};

			return names[random.Next( names.Length )];
		}

		static string GetRandomCompanyName( )
		{
			string[] names = new string[]{
				"Alfreds Futterkiste",
				"Around the Horn",
				"Berglunds snabbköp",
				"Blauer See Delikatessen",
				"Bon app'",
				"Bottom-Dollar Markets",
				"B's Beverages",
				"Consolidated Holdings",
				"Ernst Handel",
				"Folies gourmandes",
				"Galería del gastrónomo",
				"Hanari Carnes",
				"Island Trading" };

			return names[random.Next( names.Length )];
		}

		static string GetRandonCity( )
		{
			string[] cities = new string[]{
				"Cork",
				"Cowes",
				"Versailles",
				"Vancouver",
				"Walla Walla",
				"Frankfurt a.M.",
				"San Francisco",
				"Barquisimeto",
				"Portland",
				"Bergamo",
				"Bruxelles",
				"Montréal",
				"Leipzig",
				"London"};

			return cities[random.Next( cities.Length )];
		}

		static string GetRandomCountry( )
		{
			string[] countries = new string[]{
				"Germany",
				"Venezuela",
				"USA",
				"Canada",
				"Belgium",
				"Italy",
				"Argentina",
				"UK",
				"France",
				"Mexico",
				"Austria",
				"Portugal",
				"Brazil",
				"Switzerland"};

			return countries[random.Next( countries.Length )];
		}

		static string GetRandomPostalCode( )
		{
			string[] countries = new string[]{
				"PO31 7PJ",
				"14776",
				"78000",
				"V3F 2K1",
				"99362",
				"94117",
				"3508",
				"24100",
				"B-1180",
				"SW7 1RZ",
				"99508",
				"50739",
				"05033",
				"02389-673" };

			return countries[random.Next( countries.Length )];
		}

		/// <summary>
		/// Builds 50 rows with IDs 1000 to 1049. Each text column is drawn separately, so a row's
		/// city, postal code and country need not match. The values passed to Rows.Add must follow
		/// the column order defined above.
		/// </summary>
		internal static DataTable GetCustomers( )
		{
			DataTable table = new DataTable( );
			table.Columns.Add( "CustomerID", typeof( Int32 ) );
			table.Columns.Add( "CompanyName", typeof( string ) );
			table.Columns.Add( "ContactName", typeof( string ) );
			table.Columns.Add( "Address", typeof( string ) );
			table.Columns.Add( "City", typeof( string ) );
			table.Columns.Add( "PostalCode", typeof( string ) );
			table.Columns.Add( "Country", typeof( string ) );

			for ( int i = 0; i < 50; i++ )
			{
				table.Rows.Add(
					1000 + i,
					GetRandomCompanyName( ),
					GetRandomName( ),
					GetRandomAddress( ),
					GetRandonCity( ),
					GetRandomPostalCode( ),
					GetRandomCountry( ) );
			}

			return table;
		}
	}
}
