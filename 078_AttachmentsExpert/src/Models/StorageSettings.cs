/*
 * Holds one named storage configuration for an organization and builds it from a dynamic
 * Salesforce record.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Attachments.Expert.Models
{
	public class StorageSettings
	{
		/// <summary>
		/// Composite key: Organization_Id is the first column and Name the second.
		/// </summary>
		[Key, Column(Order = 2)]
		public string Name { get; set; }
		[Key, Column(Order = 1)]
		public string Organization_Id { get; set; }
		public Organization Organization { get; set; }
		public string Base_Folder { get; set; }
		public string Class { get; set; }
		public string Default_Access { get; set; }
		public string Password { get; set; }
		public string Server { get; set; }
		public string Type { get; set; }
		public string Username { get; set; }
		public string Service_Url { get; set; }
		public string Secret_Key { get; set; }

		/// <summary>
		/// Reads each ATT_EXP__ custom field through dynamic binding. Organization_Id and
		/// Organization stay null, so the caller must set them before the object has a complete
		/// key.
		/// </summary>
		public static StorageSettings FromSalesforce(dynamic storageSettings)
		{
			StorageSettings result = new StorageSettings();
			result.Name = storageSettings.Name;
			result.Base_Folder = storageSettings.ATT_EXP__Base_Folder__c;
			result.Class = storageSettings.ATT_EXP__Class__c;
			result.Default_Access = storageSettings.ATT_EXP__Default_Access__c;
			result.Password = storageSettings.ATT_EXP__Password__c;
			result.Server = storageSettings.ATT_EXP__Server__c;
			result.Type = storageSettings.ATT_EXP__Type__c;
			result.Username = storageSettings.ATT_EXP__Username__c;
			result.Service_Url = storageSettings.ATT_EXP__Service_Url__c;
			result.Secret_Key = storageSettings.ATT_EXP__Secret_Key__c;
			return result;
		}
	}
}
