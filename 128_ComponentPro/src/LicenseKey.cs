/*
 * Supplies the license key that every ExampleBase constructor registers with LicenseManager.
 */
using System.Data.SqlClient;
using System.Data.Common;
using System.Data.OleDb;

namespace ComponentPro
{
	public static class LicenseKey
	{
		public const string Key = "{TrialLicenseKey}";
	}
}
