/*
 * Holds per-organization attachment settings and builds them from a dynamic object whose
 * AttachmentSettings member carries Salesforce custom-field values. FromSalesforce copies text
 * fields as they are and parses the flag and size fields from their string form.
 */
using Attachments.Expert.Controllers;
using System;
using System.Web;

namespace Attachments.Expert.Models {
    public class AttachmentSettings {

        public string Id { get; set; }
        public Organization Organization { get; set; }
        public string Package_Name { get; set; }
        public Boolean Exclude_Extensions { get; set; }
        public string Extensions { get; set; }
        public string List_Fields { get; set; }
        public string On_Create_Fields { get; set; }
        public Boolean Fields_Show_On_Update { get; set; }
        public decimal Max_File_Size_MB { get; set; }
        public Boolean File_Name_Append { get; set; }
        public string File_Name_Field_To_Append { get; set; }
        public string Secret_Key { get; set; }
        public Boolean Debug { get; set; }
        public string Service_Url { get; set; }


        /// <summary>
        /// Organization, Secret_Key and Service_Url are not set here, so callers must fill them. A
        /// null or malformed flag or size value makes the parse calls throw.
        /// </summary>
        public static AttachmentSettings FromSalesforce(dynamic settings) {
            AttachmentSettings retVal = new AttachmentSettings();
            retVal.Id = settings.AttachmentSettings.Id;
            retVal.Package_Name = settings.AttachmentSettings.ATT_EXP__Package_Name__c;
            // The string cast makes the dynamic value bind to Boolean.Parse(string). "True" or
            // "false" parse in any letter case; anything else throws FormatException.
            retVal.Exclude_Extensions = Boolean.Parse((string)settings.AttachmentSettings.ATT_EXP__Exclude_Extensions__c);
            retVal.Extensions = settings.AttachmentSettings.ATT_EXP__Extensions__c;
            retVal.List_Fields = settings.AttachmentSettings.ATT_EXP__List_Fields__c;
            retVal.On_Create_Fields = settings.AttachmentSettings.ATT_EXP__On_Create_Fields__c;
            retVal.Fields_Show_On_Update = Boolean.Parse((string)settings.AttachmentSettings.ATT_EXP__Fields_Show_On_Update__c);
            // Decimal.Parse follows the current culture, so "2.5" reads as 2.5 only where the
            // period is the decimal separator.
            retVal.Max_File_Size_MB = Decimal.Parse((string)settings.AttachmentSettings.ATT_EXP__Max_File_Size_MB__c);
            retVal.File_Name_Append = Boolean.Parse((string)settings.AttachmentSettings.ATT_EXP__File_Name_Append__c);
            retVal.File_Name_Field_To_Append = settings.AttachmentSettings.ATT_EXP__File_Name_Field_To_Append__c;
            retVal.Debug = Boolean.Parse((string)settings.AttachmentSettings.ATT_EXP__Debug__c);

            return retVal;
        }
    }
}
