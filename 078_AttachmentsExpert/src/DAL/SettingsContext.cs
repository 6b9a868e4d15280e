/*
 * Keeps storage, attachment and organization settings in one encrypted JSON file and exposes them
 * through a disposable context. The static constructor finds the file and reads it once per
 * application domain. It looks under App_Data during a web request, otherwise at the LicensePath
 * app setting, otherwise in the working directory. It decrypts the file and holds the three lists
 * in static properties. Each new context points at those shared lists, and disposing a context
 * writes its lists back over the file.
 */
using Attachments.Expert.Code;
using Attachments.Expert.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web;

namespace Attachments.Expert.DAL
{
	public class SettingsContext : IDisposable
	{
		static SettingsContext()
		{
			LicensePath = HttpContext.Current != null ? HttpContext.Current.Request.MapPath("~/App_Data/License.dat") : ConfigurationManager.AppSettings["LicensePath"];

			if (LicensePath == null)
				LicensePath = "License.dat";

			if (File.Exists(LicensePath))
			{
				using (FileStream stream = File.OpenRead(LicensePath))
				{
					byte[] bytes = new byte[stream.Length];
					stream.Read(bytes, 0, bytes.Length);
					stream.Close();
					// Lists missing from the JSON stay null here; SaveChanges later replaces them
					// with empty lists.
					License license = JsonConvert.DeserializeObject<License>(Settings.Decrypt(bytes));
					_StorageSettings = license.StorageSettings;
					_AttachmentSettings = license.AttachmentSettings;
					_Organizations = license.Organizations;
				}
			}
			else
			{
				// With no file, empty lists are used and nothing is written until a save.
				_StorageSettings = new List<StorageSettings>();
				_Organizations = new List<Organization>();
				_AttachmentSettings = new List<AttachmentSettings>();
			}
		}

		public static string LicensePath;
		static List<StorageSettings> _StorageSettings { get; set; }
		static List<AttachmentSettings> _AttachmentSettings { get; set; }

		static List<Organization> _Organizations { get; set; }

		/// <summary>
		/// Only references are copied, so adding to or removing from a context's list changes the
		/// static lists seen by every context; assigning a new list affects only this context.
		/// </summary>
		public SettingsContext()
		{
			this.StorageSettings = _StorageSettings;
			this.AttachmentSettings = _AttachmentSettings;
			this.Organizations = _Organizations;
		}

		public List<StorageSettings> StorageSettings { get; set; }
		public List<AttachmentSettings> AttachmentSettings { get; set; }
		public List<Organization> Organizations { get; set; }

		public static void SaveChanges(SettingsContext context)
		{
			using (FileStream stream = File.OpenWrite(LicensePath))
			{
				// Null lists become empty ones, so the file always holds three arrays.
				if (context.Organizations == null) context.Organizations = new List<Organization>();
				if (context.AttachmentSettings == null) context.AttachmentSettings = new List<AttachmentSettings>();
				if (context.StorageSettings == null) context.StorageSettings = new List<StorageSettings>();
				byte[] fileBytes = Settings.EncryptToBytes(JsonConvert.SerializeObject(new License { AttachmentSettings = context.AttachmentSettings, Organizations = context.Organizations, StorageSettings = context.StorageSettings }, Formatting.Indented));
				// OpenWrite does not truncate an existing file, so the length is reset first; a
				// shorter payload would otherwise leave old bytes at the end.
				stream.SetLength(0);
				stream.Write(fileBytes, 0, fileBytes.Length);
				stream.Close();
			}
		}

		public void SaveChanges()
		{
			SaveChanges(this);
		}

		/// <summary>
		/// Because this is an explicit implementation, a using block saves on exit, but Dispose can
		/// be called only through an IDisposable reference.
		/// </summary>
		void IDisposable.Dispose()
		{
			this.SaveChanges();
		}

		/// <summary>
		/// Only this context's properties are cleared, so the file becomes empty while the static
		/// lists, and contexts created later in the process, keep the old data.
		/// </summary>
		public void CleanSettings()
		{
			this.Organizations = null;
			this.AttachmentSettings = null;
			this.StorageSettings = null;
			SaveChanges(this);
		}
	}

	/// <summary>
	/// Gives the serialized file its shape; these property names are the JSON keys written and
	/// read.
	/// </summary>
	public class License
	{
		public List<StorageSettings> StorageSettings { get; set; }
		public List<AttachmentSettings> AttachmentSettings { get; set; }
		public List<Organization> Organizations { get; set; }
	}
}
