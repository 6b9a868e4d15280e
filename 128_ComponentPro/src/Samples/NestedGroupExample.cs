using System;
using System.Data;
using System.Collections;
using ComponentPro.Word;
using ComponentPro.Licensing.Word;
using System.IO;

namespace ComponentPro.Samples
{
	internal class NestedGroupExample : WordExampleBase
	{
		/// <summary>
		/// Seeded from the tick count, so every run produces different data.
		/// </summary>
		Random random = new Random(Environment.TickCount);

		public NestedGroupExample(string commonDataPath, string outputDir)
			: base(commonDataPath, outputDir)
		{
		}

		public NestedGroupExample(string commonDataPath, string outputDir, string xmlFile)
			: base(commonDataPath, outputDir, xmlFile)
		{
		}

		public override string Execute()
		{
			//Create a new Word document, and merge with the template at `WordCommonData\Nested Group Report Template.doc`.
			WordDocument doc = new WordDocument(CommonDataPath + @"\Nested Group Report Template.doc");
			//Mail merge with the local data. The data will be generated locally. 
			DataSet data = GetDataSet();
			//Mail merge with the nested element groups named "Employees", "Orders", and "Customers" 
			ArrayList DataSourceName = new ArrayList();
			// The top-level group has an empty filter, so every employee row is merged.
			DictionaryEntry item = new DictionaryEntry("Employees", "");
			DataSourceName.Add(item);

			// %Table.Column% is replaced with the current row of the enclosing group, so orders
			// are limited to the current employee.
			item = new DictionaryEntry("Orders", "EmployeeID = %Employees.EmployeeID%");
			DataSourceName.Add(item);

			// Customers are nested inside the orders group and limited to the order's customer and
			// employee.
			item = new DictionaryEntry("Customers", "CustomerID = %Orders.CustomerID% AND %Orders.EmployeeID% = %Employees.EmployeeID%");
			DataSourceName.Add(item);

			// The table names in the list must match the DataTable names in the data set and the
			// group names in the template.
			doc.MailMerge.ExecuteNestedGroup(data, DataSourceName);
			//Finally, save the result document.

			string path = Path.Combine(OutputDir, GetType().Name + "_" + Guid.NewGuid().ToString() + GetExtension(this.SaveAsFormat));
			// The GUID in the name keeps each run from overwriting earlier output.
			doc.Save(path, this.SaveAsFormat);
			doc.Close();
			return path;
		}

		/// <summary>
		/// Build a data set filled with randomly generated data.
		/// </summary>
		DataSet GetDataSet()
		{
			//Create a DataSet named "dataSet". 
			DataSet dataSet = new DataSet();
			//Create a data table named "Employees" within the DataSet, and add the columns and randomly generated data. 
			DataTable dtEmployees = new DataTable("Employees");
			dataSet.Tables.Add(dtEmployees);
			dtEmployees.Columns.Add("EmployeeID", typeof(int));
			dtEmployees.Columns.Add("FirstName", typeof(string));
			dtEmployees.Columns.Add("LastName", typeof(string));
			dtEmployees.Columns.Add("Extension", typeof(string));
			dtEmployees.Columns.Add("Title", typeof(string));
			dtEmployees.Columns.Add("Address", typeof(string));
			dtEmployees.Columns.Add("City", typeof(string));
			dtEmployees.Columns.Add("Country", typeof(string));
			// Employees get IDs 1000 to 1009.
			AddEmpoyees(dtEmployees);

			//Create a data table named "Customers" within the DataSet, and add the columns and randomly generated data.
			DataTable dtCustomers = new DataTable("Customers");
			dataSet.Tables.Add(dtCustomers);
			dtCustomers.Columns.Add("CustomerID", typeof(int));
			dtCustomers.Columns.Add("CustomerName", typeof(string));
			dtCustomers.Columns.Add("ContactName", typeof(string));
			dtCustomers.Columns.Add("City", typeof(string));			
			dtCustomers.Columns.Add("Country", typeof(string));
			// Customers get IDs 1000 to 1005, which overlap the employee IDs but are matched only
			// against CustomerID columns.
			AddCustomers(dtCustomers);

			//Create a data table named "Orders" within the DataSet, and add the columns and generated orders for each employee and customer.
			DataTable dtOrders = new DataTable("Orders");
			dataSet.Tables.Add(dtOrders);
			dtOrders.Columns.Add("OrderID", typeof(int));
            dtOrders.Columns.Add("CustomerID", typeof(int));
            dtOrders.Columns.Add("EmployeeID", typeof(int));
            dtOrders.Columns.Add("OrderDate", typeof(DateTime));
			dtOrders.Columns.Add("ShipDate", typeof(DateTime));
			dtOrders.Columns.Add("RequiredDate", typeof(DateTime));

			// The order ID goes up by one for each employee and customer pair. With 10 employees
			// and 6 customers that is 60 pairs, IDs 1000 to 1059, and every order for a pair
			// shares one ID.
			int id = 1000;
			foreach (DataRow row in dtEmployees.Rows)
				foreach (DataRow row2 in dtCustomers.Rows)
					AddOrders(id++, dtOrders, (int)row["EmployeeID"], (int)row2["CustomerID"]);

			return dataSet;
		}

        void AddEmpoyees(DataTable dt)
        {
            for(int i = 0; i < 10; i++)
                dt.Rows.Add(1000+i, GetRandomName(), "", 123+random.Next(300),
                    "Mr.", GetRandomAddress(), GetRandomCity(), GetRandomCountry());
        }

        void AddOrders(int id, DataTable dt, int employeeId, int customerId)
        {
            // random.Next(3) is evaluated again on every loop check, so the bound changes as the
            // loop runs. At least one row is always added and at most three.
            for (int i = 0; i < random.Next(3)+1; i++)
                dt.Rows.Add(id, customerId, employeeId, DateTime.Now.AddYears(-1), DateTime.Now.AddMonths(-11),
                    DateTime.Now.AddMonths(-10));
        }

        void AddCustomers(DataTable dt)
        {
            // A customer's name and contact are drawn independently from the same name list.
            for (int i = 0; i < 6; i++)
                dt.Rows.Add(1000+i, GetRandomName(), GetRandomName(), GetRandomCity(), GetRandomCountry());
        }

        string GetRandomAddress()
        {
            string[] arr = new string[] { "Avda. de la Constituci�n 2222", 
                    "Mataderos 2312", "120 Hanover Sq.", "Berguvsv�gen 8" , 
                    "Forsterstr. 57", "24, place Kl�ber", "C/ Araquil, 67", 
                    "12, rue des Bouchers" , "23 Tsawassen Blvd.", "Fauntleroy Circus"};

            return arr[random.Next(arr.Length)];
        }

        string GetRandomName()
        {
            string[] arr = new string[] { "Maria Anders", "Ana Trujillo", "Antonio Moreno" , 
                    "Thomas Hardy" , "Christina Berglund", "Hanna Moos" , "Fr�d�rique Citeaux", 
                    "Mart�n Sommer" , "Laurence Lebihan" , "Elizabeth Lincoln" , "Victoria Ashworth", 
                    "Francisco Chang" , "Yang Wang"};

            return arr[random.Next(arr.Length)];
        }

        string GetRandomCompanyName()
        {
            string[] arr = new string[] { "Alfreds Futterkiste", "Around the Horn", "Berglunds snabbk�p", 
                    "Blauer See Delikatessen" , "Bon app'", "Bottom-Dollar Markets", "B's Beverages", 
                    "Consolidated Holdings", "Ernst Handel", "Folies gourmandes", "Galer�a del gastr�nomo",
                    "Hanari Carnes", "Island Trading"};

            return arr[random.Next(arr.Length)];
        }

        string GetRandomCity()
        {
            string[] arr = new string[] { "Cork",  "Cowes", "Versailles", "Vancouver", "Walla Walla",
					"Frankfurt a.M.", "San Francisco", "Barquisimeto", "Portland", "Bergamo",
					"Bruxelles", "Montr�al", "Leipzig", "London" };

            return arr[random.Next(arr.Length)];
        }

        string GetRandomCountry()
        {
            string[] arr = new string[] { "Germany",  "Venezuela", "USA", "Canada", "Belgium",
					"Italy", "Argentina", "UK", "France", "Mexico", "Austria", "Portugal","Brazil",
					"Switzerland" };

            return arr[random.Next(arr.Length)];
        }

        string GetRandomPostalCode()
        {
            string[] arr = new string[] { "PO31 7PJ",  "14776", "78000", "V3F 2K1", "99362", 
					"94117", "3508", "24100", "B-1180", "SW7 1RZ", "99508", "50739", "05033",
					"02389-673" };

            return arr[random.Next(arr.Length)];
        }
    }
}
