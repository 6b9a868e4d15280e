/*
 * Holds the GUID string of each package, which the packages' Guid attributes use, and looks up a
 * GUID by the name of its constant.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ComponentPro
{
	internal static class VsPackageIds
	{
		public const string FtpPackage = "e79bade7-6755-466f-9788-3d8243bd0001";
		public const string SftpPackage = "a79bade7-6755-466f-9788-3d8243bd0002";
		public const string TemplateEnginePackage = "e79bade7-6755-466f-9788-3d8243bd0003";
		public const string MailPackage = "e79bade7-6755-466f-9788-3d8243bd0004";
		public const string BounceInspectorPackage = "e79bade7-6755-466f-9788-3d8243bd0005";
		public const string NetkitPackage = "a79bade7-6755-466f-9788-3d8243bd0006";
		public const string EmailValidatorPackage = "e79bade7-6755-466f-9788-3d8243bd0007";
		public const string ExcelPackage = "e79bade7-6755-466f-9788-3d8243bd0008";
		public const string PdfPackage = "e79bade7-6755-466f-9788-3d8243bd0009";
		public const string PdfViewerPackage = "e79bade7-6755-466f-9788-3d8243bd000a";
		public const string SamlPackage = "e79bade7-6755-466f-9788-3d8243bd000b"; // obsolete
		public const string TerminalPackage = "a79bade7-6755-466f-9788-3d8243bd000c";
		public const string WordPackage = "e79bade7-6755-466f-9788-3d8243bd000d";
		public const string ZipPackage = "a79bade7-6755-466f-9788-3d8243bd000e";
		public const string SftpServerPackage = "a79bade7-6755-466f-9788-3d8243bd000f";

		/// <summary>
		/// Ids of the suite packages that combine several products.
		/// </summary>
		public const string FtpExpertPackage = "e79bade7-6755-466f-9788-3d8243bd1001";
		public const string DocExpertPackage = "e79bade7-6755-466f-9788-3d8243bd1002";
		public const string NetworkExpertPackage = "e79bade7-6755-466f-9788-3d8243bd1004";
		public const string MailExpertPackage = "e79bade7-6755-466f-9788-3d8243bd1005";
		public const string StudioPackage = "e79bade7-6755-466f-9788-3d8243bd1003";

		/// <summary>
		/// Lazily built map from constant name to GUID string; it stays null until the first ByName
		/// call.
		/// </summary>
		static Dictionary<string, string> _ids;

		/// <summary>
		/// Builds the map on first call from the public fields found by reflection, which are
		/// exactly the constants because _ids is private. E.g. ByName("ZipPackage") returns the Zip
		/// id, while an unknown name such as "Zip" returns null.
		/// </summary>
		public static string ByName(string name)
		{
			if (_ids == null)
			{
				_ids = new Dictionary<string, string>();
				foreach (FieldInfo field in typeof(VsPackageIds).GetFields())
					_ids[field.Name] = (string)field.GetValue(null);
			}

			string value;
			_ids.TryGetValue(name, out value);
			return value;
		}
	}
}
