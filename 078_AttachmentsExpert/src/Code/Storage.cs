using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Attachments.Expert.Code
{

	/// <summary>
	/// Implements the actual storage functions
	/// </summary>
	public class Storage
	{

		static Dictionary<string, Storages.StoragePool> StoragePool;

		/// <summary>
		/// Initialize the storage class, creates a static storage pool for the storages
		/// </summary>
		static Storage()
		{
			StoragePool = new Dictionary<string, Storages.StoragePool>();
		}


		/// <summary>
		/// Helper function to get an instance of the IStorage based on storage settings from the database
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strFile">The file or operation the storage is requested for</param>
		/// <param name="bIndividualConnection">Create a new connection or get an instance from the pool</param>
		/// <returns>The instance of the Storage object to temporarily use</returns>
		public static Storages.IStorage GetStorage(string strOrg, string strProfile, string strFile, bool bIndividualConnection = false)
		{
			Storages.IStorage storage = null;


			if (bIndividualConnection)
			{
				storage = GetStorage(Settings.GetStorageSettings(strOrg, strProfile));
			}
			else
			{
				// Combine the key
				string strKey = string.Format("{0}:{1}", strOrg, strProfile);

				lock (StoragePool)
				{
					if (StoragePool.ContainsKey(strKey))
					{
						// Get from the pool
						storage = StoragePool[strKey].GetObject();
					}
					else
					{
						// Create a pool for each Org + Profile combination
						Storages.StoragePool pool = new Storages.StoragePool(() =>
						{
							return GetStorage(strOrg, strProfile);
						});

						storage = pool.GetObject();

						StoragePool.Add(strKey, pool);
					}
				}
			}

			storage.Connect();
			return storage;
		} // End of function GetStorage


		public static void ReleaseCon(string strOrg, string strProfile, int conIndex)
		{
			// Combine the key
			string strKey = string.Format("{0}:{1}", strOrg, strProfile);

			if (StoragePool.ContainsKey(strKey))
			{
				StoragePool[strKey].FreeCon(conIndex);
			}
		}

		/// <summary>
		/// Helper function to get an instance of the IStorage based on storage settings from the database
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <returns>The instance of the Storage object to temporarily use</returns>
		public static Storages.IStorage GetStorage(string strOrg, string strProfile)
		{
			return GetStorage(Settings.GetStorageSettings(strOrg, strProfile));
		} // End of function GetStorage


		/// <summary>
		/// Clear the cached connections for an organization as the storage profile may have gotten changed
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		public static void ClearCache(string strOrg)
		{
			foreach (var kp in StoragePool.Where((kp) => kp.Key.StartsWith(strOrg)).ToList())
			{
				kp.Value.Disconnect();
				StoragePool.Remove(kp.Key);
			}
		} // End of function ClearCache


		/// <summary>
		/// Delete an uploaded file
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strFile">The comma separated path (Folder, Entity Id and any other identifiers)</param>
		/// <returns>The Error object</returns>
		public static Error DeleteFile(string strOrg, string strProfile, string strFile)
		{
			Storages.IStorage storage = GetStorage(strOrg, strProfile, strFile);

			lock (storage)
			{
				if (storage.DoesFileExist(strFile))
				{
					storage.DeleteFile(strFile);
				}

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				return new Error(true);
			}
		} // End of function DeleteFile


		/// <summary>
		/// Delete a list of file
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="files">The comma separated path (Folder, Entity Id and any other identifiers)</param>
		/// <returns>The Error object</returns>
		public static Error DeleteFiles(string strOrg, string strProfile, string[] files)
		{
			Storages.IStorage storage = GetStorage(strOrg, strProfile, "DeleteFiles");

			lock (storage)
			{
				List<KeyValuePair<string, string>> failures = new List<KeyValuePair<string, string>>();

				foreach (string s in files)
				{
					if (storage.DoesFileExist(s))
					{
						try
						{
							// Try deleting the file
							storage.DeleteFile(s);

							// If deleting is success, store the success
							failures.Add(new KeyValuePair<string, string>(s, "Success"));
						}
						catch (Exception ex)
						{

							// Store the failure
							failures.Add(new KeyValuePair<string, string>(s, ex.Message));
						}
					}
					else
					{
						failures.Add(new KeyValuePair<string, string>(s, string.Format(Resources.Messages.FileNotFound, s)));
					}
				}

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				// Return the failures if any
				Error error = new Error(true);
				error.Data = failures;
				return error;
			}
		} // End of function DeleteFiles


		/// <summary>
		/// Helper function to get the storage object based on storage settings
		/// </summary>
		/// <param name="settings">The storage settings</param>
		/// <returns>IStorage object of the matching type and credentials</returns>
		public static Storages.IStorage GetStorage(Models.StorageSettings settings)
		{
			if (settings == null || string.IsNullOrEmpty(settings.Type))
			{
				throw new AttachmentException(ErrorCode.StorageTypeNotSupported, "[null]");
			}

			switch (settings.Type.ToLowerInvariant())
			{
				case "localdisk":
					return new Storages.LocalDisk(settings.Base_Folder);

				case "sftp":
					return new Storages.SFTP(settings.Server, settings.Username, Settings.Decrypt(settings.Password), settings.Base_Folder);

				case "ftp":
					return new Storages.FTP(settings.Server, settings.Username, Settings.Decrypt(settings.Password), settings.Base_Folder);

				default:
					throw new AttachmentException(ErrorCode.StorageTypeNotSupported, settings.Type);
			}
		} // End of function GetStorage


		/// <summary>
		/// Start a session with the storage (chunked) upload
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strFile">The destination file</param>
		/// <returns>The UploadId representing the upload session</returns>
		public static Error InitUpload(string strOrg, string strProfile, string strFile)
		{
			Storages.IStorage storage = GetStorage(strOrg, strProfile, "InitUpload");
			lock (storage)
			{
				// throw an error if the file already exists
				if (storage.DoesFileExist(strFile))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					throw new AttachmentException(ErrorCode.FileAlreadyExists, strFile);
				}

				// Initialize the uploads folder. If already exists fine
				string strUploadId = Guid.NewGuid().ToString();
				storage.CreateDirectory("uploads/" + strUploadId);

				// Write out the fileinfo json file
				string strContent = JsonConvert.SerializeObject(new FileInfo(strFile));
				using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(strContent)))
				{
					memoryStream.Seek(0, SeekOrigin.Begin);
					storage.Upload("uploads/" + strUploadId + "/~fileinfo.json", memoryStream);
				}

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				// Return the upload id
				Error error = new Error(true);
				error.Data = strUploadId;
				return error;
			}
		} // End of function InitUpload


		/// <summary>
		/// Upload a part of a chunked upload
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strUploadId">The Id of the upload, obtained by initupload</param>
		/// <param name="iPart">The part number obtained from the header X-Chunks-Chunk</param>
		/// <param name="streamInput">The stream for the uploaded data</param>
		/// <param name="strMD5">The expected MD5 of the part, if any</param>
		/// <returns>The Error object holding the MD5 of the saved part</returns>
		public static Error UploadPart(string strOrg, string strProfile, string strUploadId, int iPart, Stream streamInput, string strMD5 = null)
		{
			// Upload ids are always the Guids handed out by InitUpload
			if (!IsUploadId(strUploadId))
			{
				throw new AttachmentException(ErrorCode.FileNotFound, strUploadId);
			}

			Storages.IStorage storage = GetStorage(strOrg, strProfile, strUploadId);

			lock (storage)
			{
				// Check if the upload Id directory exists
				if (!storage.DoesDirectoryExist("uploads/" + strUploadId))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					throw new AttachmentException(ErrorCode.FileNotFound, strUploadId);
				}

				// Check the md5 if there is a parameter
				string strMD5Upload = null;

				if (strMD5 != null)
				{
					strMD5Upload = CalculateMD5(streamInput);

					if (!strMD5Upload.Equals(strMD5))
					{
						// Release the connection
						ReleaseCon(strOrg, strProfile, storage.ConIndex);

						throw new AttachmentException(ErrorCode.ContentCorrupted);
					}

					// Reset the stream again
					streamInput.Seek(0, SeekOrigin.Begin);
				}

				// Save the part
				storage.Upload("uploads/" + strUploadId + "/~" + iPart, streamInput);

				// Re-download the part we just saved to verify the md5
				using (Stream savedStream = storage.GetDownloadStream("uploads/" + strUploadId + "/~" + iPart))
				{
					strMD5Upload = CalculateMD5(savedStream);
				}

				// If it doesn't match, try one more time repeat the upload and download. If the upload goes down in between.. trouble
				if (strMD5 != null && !strMD5Upload.Equals(strMD5))
				{
					streamInput.Seek(0, SeekOrigin.Begin);
					storage.Upload("uploads/" + strUploadId + "/~" + iPart, streamInput);

					using (Stream savedStream = storage.GetDownloadStream("uploads/" + strUploadId + "/~" + iPart))
					{
						strMD5Upload = CalculateMD5(savedStream);
					}

					if (!strMD5Upload.Equals(strMD5))
					{
						// Release the connection
						ReleaseCon(strOrg, strProfile, storage.ConIndex);

						throw new AttachmentException(ErrorCode.ContentCorrupted);
					}
				}

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				// Return the MD5 of the part
				Error error = new Error(true);
				error.Data = strMD5Upload;
				return error;
			}
		} // End of function UploadPart


		/// <summary>
		/// Delete an uploaded part
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strUploadId">The Id of the upload, obtained by initupload</param>
		/// <param name="iPart">The part number obtained from the header X-Chunks-Chunk</param>
		/// <returns>The Error object</returns>
		public static Error DeletePart(string strOrg, string strProfile, string strUploadId, int iPart)
		{
			// An id that InitUpload cannot have handed out has no parts to delete
			if (!IsUploadId(strUploadId))
			{
				return new Error(true);
			}

			Storages.IStorage storage = GetStorage(strOrg, strProfile, strUploadId);

			lock (storage)
			{
				// Check if the upload directory exists
				if (storage.DoesDirectoryExist("uploads/" + strUploadId) && storage.DoesFileExist("uploads/" + strUploadId + "/~" + iPart))
				{
					storage.DeleteFile("uploads/" + strUploadId + "/~" + iPart);
				}

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				return new Error(true);
			}
		} // End of function DeletePart


		/// <summary>
		/// All parts are uploaded, assemble the final upload
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strUploadId">The Id of the upload, obtained by initupload</param>
		/// <param name="parts">All the uploaded parts given as a map of part no to md5</param>
		/// <returns>The Error object</returns>
		public static Error CompleteUpload(string strOrg, string strProfile, string strUploadId, IEnumerable<Part> parts)
		{
			// Upload ids are always the Guids handed out by InitUpload
			if (!IsUploadId(strUploadId))
			{
				throw new AttachmentException(ErrorCode.FileNotFound, strUploadId);
			}

			using (Storages.IStorage storage = GetStorage(strOrg, strProfile, "CompleteUpload", true))
			{
				// Check if the upload directory exists
				if (!storage.DoesDirectoryExist("uploads/" + strUploadId))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					throw new AttachmentException(ErrorCode.FileNotFound, strUploadId);
				}

				// Check if the final info file exists
				string strFileInfo = "uploads/" + strUploadId + "/~fileinfo.json";

				if (!storage.DoesFileExist(strFileInfo))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					throw new AttachmentException(ErrorCode.FileNotFound, strUploadId);
				}

				// Read the final file info
				string strContent = null;

				using (Stream stream = storage.GetDownloadStream(strFileInfo))
				{
					StreamReader reader = new StreamReader(stream, Encoding.UTF8);
					strContent = reader.ReadToEnd();

					// Close the handles
					reader.Close();
					stream.Close();
				}

				// Get the destination file
				string strDestination = JsonConvert.DeserializeObject<FileInfo>(strContent).File;

				// Final md5 csp
				MD5 md5CSP = MD5.Create();

				// Order the parts, for safety
				parts = parts.OrderBy((p) => p.PartNumber).ToArray();

				// Verify and assemble the parts into the final upload
				int iTotal = 0;
				foreach (var part in parts)
				{
					bool bIsLastPart = (iTotal == parts.Count() - 1);

					// Rebuild the file. First copy it to memory stream to prevent the downloadstream
					// messing with the persistent connection
					using (MemoryStream stream = new MemoryStream())
					{
						using (Stream downloadStream = storage.GetDownloadStream("uploads/" + strUploadId + "/~" + part.PartNumber))
						{
							downloadStream.CopyTo(stream);
							downloadStream.Close();
						}

						// Reset the stream
						stream.Seek(0, SeekOrigin.Begin);

						// Calculate hash and compare
						string strMD5 = CalculateMD5(stream, md5CSP, bIsLastPart);

						// Verify hash, if it doesn't match error and stop
						if (!string.Equals(strMD5, part.ETag, StringComparison.InvariantCultureIgnoreCase))
						{
							// Release the connection
							ReleaseCon(strOrg, strProfile, storage.ConIndex);

							throw new AttachmentException(ErrorCode.ETagDoesNotMatch, part.PartNumber, part.ETag, strMD5);
						}

						// Reset the stream again
						stream.Seek(0, SeekOrigin.Begin);

						// Append the part to the destination file
						storage.AppendFile(strDestination, stream, !bIsLastPart);
					}
					iTotal++;
				}

				// Remove the upload directory
				storage.DeleteDirectory("uploads/" + strUploadId);

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				Error error = new Error(true);
				error.Data = string.Concat(md5CSP.Hash.Select(x => x.ToString("x2")));
				return error;
			}
		} // End of function CompleteUpload


		/// <summary>
		/// cancel the upload and clean up the uploaded parts
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strUploadId">The Id of the upload, obtained by initupload</param>
		/// <returns>The Error object</returns>
		public static Error AbortUpload(string strOrg, string strProfile, string strUploadId)
		{
			// If nothing is there to abort, no error needed
			if (string.IsNullOrWhiteSpace(strUploadId) || !IsUploadId(strUploadId))
			{
				return new Error(true);
			}

			Storages.IStorage storage = GetStorage(strOrg, strProfile, strUploadId);

			lock (storage)
			{
				// Delete the upload directory. Already existing fine
				storage.DeleteDirectory("uploads/" + strUploadId);

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				return new Error(true);
			}
		} // End of function AbortUpload


		/// <summary>
		/// Checks that an upload id has the form of the ids created by InitUpload
		/// </summary>
		/// <param name="strUploadId">The Id of the upload</param>
		/// <returns>True if the id is a Guid in the generated format</returns>
		private static bool IsUploadId(string strUploadId)
		{
			Guid uploadId;
			return Guid.TryParseExact(strUploadId, "D", out uploadId);
		} // End of function IsUploadId


		/// <summary>
		/// Upload a file into storage using a stream object
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strFile">The file path</param>
		/// <param name="stream">The stream object containing the file</param>
		/// <returns>An Error object</returns>
		public static Error UploadFile(string strOrg, string strProfile, Stream stream, string strFile, string strMD5)
		{
			using (Storages.IStorage storage = GetStorage(strOrg, strProfile, strFile, true))
			{

				// Before doing anything, check for file existence
				if (storage.DoesFileExist(strFile))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					throw new AttachmentException(ErrorCode.FileAlreadyExists, strFile);
				}

				// Upload the file
				storage.Upload(strFile, stream);

				// Re-download the file we just saved to verify the md5
				string strMD5Upload = null;

				using (Stream savedStream = storage.GetDownloadStream(strFile))
				{
					strMD5Upload = CalculateMD5(savedStream);
				}

				// If it doesn't match, error
				if (strMD5 != null && !strMD5.Equals(strMD5Upload))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					throw new AttachmentException(ErrorCode.ContentCorrupted);
				}

				// Return the MD5 of the file
				Error error = new Error(true);
				error.Data = strMD5Upload;

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				return error;
			}
		} // End of function UploadFile


		/// <summary>
		/// Upload a test file, and delete it
		/// </summary>
		/// <param name="settings">The storage settings</param>
		/// <param name="strBody">The body of the test file to upload</param>
		/// <param name="strFile">The path of the test file</param>
		/// <returns>The Error object holding the MD5 of the test file</returns>
		public static Error UploadTestFile(Models.StorageSettings settings, string strBody, string strFile, string strOrg, string strProfile)
		{
			using (Storages.IStorage storage = GetStorage(settings))
			{

				storage.Connect();

				lock (storage)
				{
					// Initialize the base folder to prepare for upload
					if (!storage.DoesDirectoryExist(""))
					{
						storage.CreateDirectory("");
					}

					// Before doing anything, check for file existence
					if (storage.DoesFileExist(strFile))
					{
						// Release the connection
						ReleaseCon(strOrg, strProfile, storage.ConIndex);

						throw new AttachmentException(ErrorCode.FileAlreadyExists, strFile);
					}

					// Create a memory stream out of the body
					using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strBody)))
					{
						string strMD5 = CalculateMD5(stream);

						// Reset the stream
						stream.Seek(0, SeekOrigin.Begin);

						// Upload the file
						storage.Upload(strFile, stream);

						// Re-download the file we just saved to verify the md5
						string strMD5Upload = null;

						using (Stream savedStream = storage.GetDownloadStream(strFile))
						{
							strMD5Upload = CalculateMD5(savedStream);
						}

						// Delete the uploaded file
						storage.DeleteFile(strFile);

						// If it doesn't match, error
						if (strMD5 != null && !strMD5.Equals(strMD5Upload))
						{
							// Release the connection
							ReleaseCon(strOrg, strProfile, storage.ConIndex);

							throw new AttachmentException(ErrorCode.ContentCorrupted);
						}

						// Return the MD5 of the file
						Error error = new Error(true);
						error.Data = strMD5Upload;

						// Release the connection
						ReleaseCon(strOrg, strProfile, storage.ConIndex);

						return error;
					}
				}
			}
		} // End of function UploadTestFile


		/// <summary>
		/// Find all files with the given prefix
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strPrefix">File prefix</param>
		/// <returns>The matching files</returns>
		public static string[] FindFiles(string strOrg, string strProfile, string strPrefix)
		{
			Storages.IStorage storage = GetStorage(strOrg, strProfile, "FindFiles");

			lock (storage)
			{
				string[] files = storage.FindFiles(strPrefix);

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				return files;
			}
		} // End of function FindFiles


		/// <summary>
		/// Obtains the size of a file in storage
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strRemoteFile">The file to download from</param>
		/// <returns>The size of the file</returns>
		public static long GetLength(string strOrg, string strProfile, string strRemoteFile)
		{
			Storages.IStorage storage = GetStorage(strOrg, strProfile, "GetLength");

			lock (storage)
			{
				// Check for file existence
				if (!storage.DoesFileExist(strRemoteFile))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					throw new AttachmentException(ErrorCode.FileNotFound, strRemoteFile);
				}

				// Get the file size
				long iFileSize = storage.GetFileSize(strRemoteFile);

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				return iFileSize;
			}
		} // End of function GetLength


		/// <summary>
		/// Gets the file as a downloadable stream
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <param name="strRemoteFile">The file to download from</param>
		/// <returns>The stream of the file</returns>
		public static Stream GetDownloadStream(string strOrg, string strProfile, string strRemoteFile)
		{
			Storages.IStorage storage = GetStorage(strOrg, strProfile, strRemoteFile, true);

			// Check for file existence
			if (!storage.DoesFileExist(strRemoteFile))
			{
				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				throw new AttachmentException(ErrorCode.FileNotFound, strRemoteFile);
			}

			// Release the connection
			ReleaseCon(strOrg, strProfile, storage.ConIndex);

			// Stream the response
			return storage.GetDownloadStream(strRemoteFile);
		} // End of function GetDownloadStream


		/// <summary>
		/// Returns the uploads in process
		/// </summary>
		/// <param name="strOrg">The organization name</param>
		/// <param name="strProfile">The storage profile name</param>
		/// <returns>An array of UploadId, File, and createdOn</returns>
		public static Upload[] GetUploads(string strOrg, string strProfile)
		{
			Storages.IStorage storage = GetStorage(strOrg, strProfile, "GetUploads");

			lock (storage)
			{
				// Check if the upload directory exists
				if (!storage.DoesDirectoryExist("uploads"))
				{
					// Release the connection
					ReleaseCon(strOrg, strProfile, storage.ConIndex);

					return new Upload[0];
				}

				// The list of uploads
				List<Upload> uploads = new List<Upload>();

				// Get the list of directories within the uploads directory
				foreach (string folder in storage.ListDirectories("uploads"))
				{
					// Download the fileinfo file
					string strFileInfo = folder + "/~fileinfo.json";

					// Read the file info
					string strContent = null;

					using (Stream stream = storage.GetDownloadStream(strFileInfo))
					{
						StreamReader reader = new StreamReader(stream, Encoding.UTF8);
						strContent = reader.ReadToEnd();

						// Close the handles
						reader.Close();
						stream.Close();
					}

					// Deserialize from json
					FileInfo fileInfo = JsonConvert.DeserializeObject<FileInfo>(strContent);

					// Add the entry
					uploads.Add(new Upload(Path.GetFileName(folder), fileInfo.File, fileInfo.CreatedOn));
				}

				// Release the connection
				ReleaseCon(strOrg, strProfile, storage.ConIndex);

				// Return the uploads
				return uploads.ToArray();
			}
		} // End of function GetUploads


		/// <summary>
		/// Calculates md5 of a file.
		/// </summary>
		/// <param name="strFile">The file to hash</param>
		/// <returns>Hex characters of MD5 hash, can be compared with the browser code SparkMD5</returns>
		public static string CalculateMD5(string strFile)
		{
			using (var md5 = MD5.Create())
			{
				using (var stream = File.OpenRead(strFile))
				{
					md5.ComputeHash(stream);
					return string.Concat(md5.Hash.Select(x => x.ToString("x2")));
				}
			}
		} // End of function CalculateMD5


		/// <summary>
		/// Calculates md5 of a stream.
		/// </summary>
		/// <param name="stream">The stream to hash</param>
		/// <returns>Hex characters of MD5 hash, can be compared with the browser code SparkMD5</returns>
		public static string CalculateMD5(Stream stream, MD5 md5Full = null, bool bIsLastPart = false)
		{
			var md5 = MD5.Create();
			byte[] buffer = new byte[4096];
			int iRead = 0;

			do
			{
				iRead = stream.Read(buffer, 0, buffer.Length);

				// Last Block is 0 sized
				if (iRead > 0)
				{

					// For the Final Block, call TransformFinalBlock with the length parameter to
					// get the leftover bytes
					if (iRead < buffer.Length && stream.CanSeek && stream.Position == stream.Length)
					{
						md5.TransformFinalBlock(buffer, 0, iRead);

						if (md5Full != null)
						{
							// Calculate the full md5 if requested, but don't use the final block of any other part but the last part
							if (bIsLastPart)
							{
								md5Full.TransformFinalBlock(buffer, 0, iRead);
							}
							else
							{
								md5Full.TransformBlock(buffer, 0, iRead, buffer, 0);
							}
						}
						iRead = 0;
						break;
					}

					md5.TransformBlock(buffer, 0, iRead, buffer, 0);

					if (md5Full != null)
					{
						md5Full.TransformBlock(buffer, 0, iRead, buffer, 0);
					}
				}
				else
				{
					md5.TransformFinalBlock(buffer, 0, 0);

					if (md5Full != null)
					{
						// The full MD5 only gets finalized with the last part, otherwise it keeps chaining
						if (bIsLastPart)
						{
							md5Full.TransformFinalBlock(buffer, 0, 0);
						}
					}
				}
			} while (iRead > 0);

			// Return the hash as hex characters
			return string.Concat(md5.Hash.Select(x => x.ToString("x2")));
		} // End of function CalculateMD5


		/// <summary>
		/// The Part class to know which parts to assemble when an upload is completed
		/// </summary>
		public class Part
		{
			/// <summary>
			/// The constructor for an uploaded part
			/// </summary>
			/// <param name="iPart">The part number</param>
			/// <param name="strHash">The hash of the part received by the UploadPart function</param>
			public Part(int iPart, string strHash)
			{
				PartNumber = iPart;
				ETag = strHash;
			}

			/// <summary>
			/// The part number of the uploaded upload
			/// </summary>
			public int PartNumber
			{
				get;
				set;
			}

			/// <summary>
			/// The e-tag of the uploaded upload
			/// </summary>
			public string ETag
			{
				get;
				set;
			}
		} // End of class Part

	} // End of class Storage



	/// <summary>
	/// The class used to return details of active uploads
	/// </summary>
	public class Upload
	{
		/// <summary>
		/// The constructor for Upload
		/// </summary>
		/// <param name="strUploadId">The Upload Id returned from InitUpload</param>
		/// <param name="strFile">The final file name</param>
		/// <param name="createdOn">The creation time</param>
		public Upload(string strUploadId, string strFile, DateTime createdOn)
		{
			UploadId = strUploadId;
			File = strFile;
			CreatedOn = createdOn;
		} // End of constructor

		/// <summary>
		/// The UploadId of the upload
		/// </summary>
		public string UploadId
		{
			get;
			set;
		}

		/// <summary>
		/// The destination file for the upload
		/// </summary>
		public string File
		{
			get;
			set;
		}

		/// <summary>
		/// The creation time of the upload
		/// </summary>
		public DateTime CreatedOn
		{
			get;
			set;
		}
	} // End of class Upload



	/// <summary>
	/// The class of internal file info
	/// </summary>
	public class FileInfo
	{
		/// <summary>
		/// The constructor for FileInfo
		/// </summary>
		/// <param name="strFile">The destination file</param>
		public FileInfo(string strFile)
		{
			File = strFile;
			CreatedOn = DateTime.Now;
		}

		/// <summary>
		/// The destination file for the upload
		/// </summary>
		public string File
		{
			get;
			set;
		}

		/// <summary>
		/// The creation time of the upload
		/// </summary>
		public DateTime CreatedOn
		{
			get;
			set;
		}
	} // End of class FileInfo

} // End of namespace Attachments.Expert.Code
