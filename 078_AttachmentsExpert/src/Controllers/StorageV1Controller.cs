/*
 * Exposes per-organization, per-profile file storage over HTTP: downloads (whole file or byte
 * range), prefix listing, multipart uploads (start, send parts, complete, abort), single-file
 * upload, deletion, and a test upload that also saves new settings. Most actions first load the
 * organization's attachment settings, then authenticate the request, then call the static Storage
 * helpers. Every failure goes through ProcessException, which maps error codes to HTTP statuses.
 * The download path takes a storage connection, connects it, and hands its index back through
 * Storage.ReleaseCon; a streamed body disposes the storage object once it has been written.
 */
using Attachments.Expert.Code;
using Attachments.Expert.DAL;
using Attachments.Expert.Models;
using Attachments.Expert.Storages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Web;
using System.Web.Http;

namespace Attachments.Expert.Controllers
{
    /// <summary>
    /// Web API picks actions by verb-prefixed method names (Get, Post, Put, Delete, Head, Options),
    /// and tells overloads of the same verb apart by which route and query parameters the request
    /// supplies.
    /// </summary>
    public class StorageV1Controller : System.Web.Http.ApiController
    {
        /// <summary>
        /// Builds exactly the response Get would build, so HEAD reports the same status,
        /// Content-Length, Content-Type and Content-Disposition as a real download.
        /// </summary>
        public HttpResponseMessage Head(string orgid,
                                 string profile,
                                 string file,
                                 [FromUri] bool? download = false,
                                 [FromUri] string name = null)
        {
            return Get(orgid, profile, file, download, name);
        }

        /// <summary>
        /// Returns a file either as a 206 byte-range response or as a 200 streamed response. In the
        /// second case the body is copied from storage only when Web API writes it, after this
        /// method has returned.
        /// </summary>
        public HttpResponseMessage Get(string orgid,
                                       string profile,
                                       string file,
                                       [FromUri] bool? download = false,
                                       [FromUri] string name = null)
        {
            var response = new HttpResponseMessage();
            AttachmentSettings attachmentSettings = null;
            // Stays null until Connect has succeeded, so the catch block disposes only a storage
            // object that actually connected.
            IDisposable connection = null;

            try
            {
                // Settings are loaded before authentication so the catch block knows the Debug
                // flag; if this call throws, attachmentSettings is still null and the error is
                // reported with its stack trace.
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                // A trailing slash is removed before any lookup, e.g. "docs/a.pdf/" becomes
                // "docs/a.pdf", so the existence check, default name and MIME type all see the
                // real file name.
                file = file.TrimEnd('/');

                var storageSettings = Settings.GetStorageSettings(orgid, profile);

                var storage = Storage.GetStorage(orgid, profile, file, true);
                storage.Connect();
                // Assigned only after Connect returns, so a failed connect is not disposed here.
                connection = storage;

                if (storage.DoesFileExist(file) == false)
                {
                    // The connection index is handed back before throwing; the catch block then
                    // also disposes the storage object, and the client gets 404.
                    Storage.ReleaseCon(orgid, profile, storage.ConIndex);
                    throw new AttachmentException(ErrorCode.FileNotFound, file);
                }

                if (String.IsNullOrEmpty(name))
                    name = Path.GetFileName(file);

                // download = true gives "attachment", which prompts a save; null or false gives
                // "inline". Setting FileNameStar too adds the RFC 5987 encoded form, which carries
                // non-ASCII names.
                ContentDispositionHeaderValue contentDisposition = new ContentDispositionHeaderValue((download != null && (bool)download == true) ? "attachment" : "inline");
                contentDisposition.FileName = name;
                contentDisposition.FileNameStar = name;

                // The content type is derived from the stored path, not from the name the client
                // asked for.
                var mediaType = MediaTypeHeaderValue.Parse(Storages.Utils.GetMimeType(file));

                // Range headers are honored only for storage types other than ftp and sftp; those
                // two fall through to the full 200 response below.
                if (Request.Headers.Range != null && storageSettings.Type != "ftp" && storageSettings.Type != "sftp")
                {
                    var fileSize = storage.GetFileSize(file);
                    // The ranged body is opened through the static Storage.GetDownloadStream, not
                    // through the connected instance; ByteRangeStreamContent then serves only the
                    // requested bytes.
                    var stream = Storage.GetDownloadStream(orgid, profile, file);

                    var result = Request.CreateResponse(HttpStatusCode.PartialContent);
                    result.Content = new ByteRangeStreamContent(stream, Request.Headers.Range, mediaType);

                    if (contentDisposition != null)
                        result.Content.Headers.ContentDisposition = contentDisposition;
                    
                    Storage.ReleaseCon(orgid, profile, storage.ConIndex);
                    return result;
                }

                response.StatusCode = HttpStatusCode.OK;
                // The lambda runs later, while the response body is written. It owns the storage
                // object and disposes it, together with the download stream. Closing streamOut
                // ends the response body.
                response.Content = new PushStreamContent(
                    (Action<Stream, HttpContent, TransportContext>)((streamOut, httpcontent, context) =>
                    {
                        using (storage)
                        using (var stream = storage.GetDownloadStream(file))
                        {
                            using (streamOut)
                                stream.CopyTo(streamOut);
                        }
                    }),
                    mediaType
                );

                if (contentDisposition != null)
                    response.Content.Headers.ContentDisposition = contentDisposition;

                // An explicit length lets clients see the size up front; without it, a pushed
                // stream has no known length.
                response.Content.Headers.ContentLength = storage.GetFileSize(file);

                // The connection index is handed back before the body is pushed, but the storage
                // object stays alive until the lambda above disposes it.
                Storage.ReleaseCon(orgid, profile, storage.ConIndex);
                return response;
            }
            catch (Exception exception)
            {
                // Reached before any body was pushed, so the lambda will never dispose the storage
                // and it must be disposed here.
                if (connection != null)
                    connection.Dispose();
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }


        /// <summary>
        /// Builds the error response. Authorization codes give 401, FileNotFound gives 404, and any
        /// other AttachmentException gives 500 with its message. Entity validation failures give
        /// 500 with all validation messages. Any other exception gives 500 with its message, plus
        /// the stack trace when bDebug is set.
        /// </summary>
        private HttpResponseMessage ProcessException(Exception exception, bool bDebug)
        {
            var response = new HttpResponseMessage();

            if (exception is AttachmentException)
            {
                var ae = (exception as AttachmentException);

                if (ae.Code == ErrorCode.MissingAuthorization ||
                    ae.Code == ErrorCode.InvalidAuthorization ||
                    ae.Code == ErrorCode.ExpiredAuthorization)
                {
                    response.StatusCode = HttpStatusCode.Unauthorized;
                }
                else if (ae.Code == ErrorCode.FileNotFound)
                {
                    response.StatusCode = HttpStatusCode.NotFound;
                }
                else
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                }

                // Only the message is returned for AttachmentException, never a stack trace,
                // whatever bDebug says.
                response.Content = new StringContent(ae.Message);
                response.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("text/plain;charset=utf-8");

                return response;
            }

            if (exception is DbEntityValidationException)
            {
                var dex = (DbEntityValidationException)exception;
                response.StatusCode = HttpStatusCode.InternalServerError;
                // Messages are flattened across all entities, e.g. one entity with errors "A" and
                // "B" and another with "C" gives "A\nB\nC".
                response.Content = new StringContent(string.Join("\n", dex.EntityValidationErrors.Select(e => string.Join("\n", e.ValidationErrors.Select(m => m.ErrorMessage)))));
                response.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("text/plain;charset=utf-8");

                return response;
            }

            response.StatusCode = HttpStatusCode.InternalServerError;

            string message = exception.Message;
            // bDebug is true when the organization's settings enable Debug, and also when they
            // could not be loaded at all.
            if (bDebug)
                message += "\n" + exception.StackTrace;

            response.Content = new StringContent(message);
            response.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("text/plain;charset=utf-8");

            return response;
        }

        /// <summary>
        /// Lists stored files whose paths match the prefix query value, returned as the
        /// JSON-serialized result of Storage.FindFiles.
        /// </summary>
        public HttpResponseMessage Get(string orgid, string profile, [FromUri]string prefix)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var result = new HttpResponseMessage();
                result.StatusCode = HttpStatusCode.OK;
                result.Content = new StringContent(JsonConvert.SerializeObject(Storage.FindFiles(orgid, profile, prefix)));
                result.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                return result;
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Returns the profile's uploads as the JSON-serialized result of Storage.GetUploads.
        /// </summary>
        public HttpResponseMessage GetUploads(string orgid, string profile, [FromUri]string uploads = null)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var result = new HttpResponseMessage();
                result.StatusCode = HttpStatusCode.OK;
                result.Content = new StringContent(JsonConvert.SerializeObject(Storage.GetUploads(orgid, profile)));
                result.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                return result;
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Starts a multipart upload for the given file. The JSON result of Storage.InitUpload is
        /// returned to the client, which then sends parts with Put and finishes with the
        /// parts-array Post.
        /// </summary>
        public HttpResponseMessage Post(string orgid, string profile, [FromUri] string file)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var result = new HttpResponseMessage();
                result.StatusCode = HttpStatusCode.OK;
                result.Content = new StringContent(JsonConvert.SerializeObject(Storage.InitUpload(orgid, profile, file)));
                result.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                return result;
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Completes a multipart upload from the client's list of parts. The body carries no
        /// content; result.Data is returned as an ETag.
        /// </summary>
        public HttpResponseMessage Post(string orgid, string profile, [FromUri] string uploadId, [FromBody] Attachments.Expert.Code.Storage.Part[] parts)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var result = Storage.CompleteUpload(orgid, profile, uploadId, parts);

                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.OK,
                    Headers =
                {
                    ETag = new EntityTagHeaderValue(string.Format("\"{0}\"", result.Data))
                }
                };
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Uploads one numbered part of a multipart upload. The request body is read as a stream,
        /// blocking until it is ready, and passed to Storage.UploadPart with the optional checksum.
        /// </summary>
        public HttpResponseMessage Put(string orgid, string profile, [FromUri]string uploadId, [FromUri] int part)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var fileTask = this.Request.Content.ReadAsStreamAsync();
                fileTask.Wait();

                string md5hash = null;
                // Only the first x-content-md5 value is used; without the header, null is passed
                // and the upload gets no checksum.
                if (Request.Headers.Contains("x-content-md5"))
                    md5hash = Request.Headers.GetValues("x-content-md5").FirstOrDefault();

                var result = Storage.UploadPart(orgid, profile, uploadId, part, fileTask.Result, md5hash);

                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.OK,
                    Headers =
                {
                    ETag = new EntityTagHeaderValue(string.Format("\"{0}\"", result.Data))
                }
                };
            }
            catch (HttpException httpException)
            {
                // On an HttpException the part stored so far is deleted before the error is
                // reported. If the delete also fails, the client sees that error instead of the
                // original one.
                try
                {
                    Storage.DeletePart(orgid, profile, uploadId, part);
                }
                catch (Exception exception)
                {
                    return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
                }

                return ProcessException(httpException, attachmentSettings == null || attachmentSettings.Debug);
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Uploads a whole file in one request. The file is stored from the request body stream and
        /// the result's Data is returned as the ETag.
        /// </summary>
        public HttpResponseMessage Put(string orgid, string profile, [FromUri] string file)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var fileTask = this.Request.Content.ReadAsStreamAsync();
                fileTask.Wait();

                // Trimmed before storing, so the cleanup in the HttpException handler targets the
                // trimmed path, unless the exception happened earlier.
                file = file.TrimEnd('/');

                string md5hash = null;
                if (Request.Headers.Contains("x-content-md5"))
                    md5hash = Request.Headers.GetValues("x-content-md5").FirstOrDefault();

                var result = Storage.UploadFile(orgid, profile, fileTask.Result, file, md5hash);

                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.OK,
                    Headers =
                     {
                          ETag = new EntityTagHeaderValue(string.Format("\"{0}\"", result.Data))
                     }
                };
            }
            catch (HttpException httpException)
            {
                try
                {
                    // Removes whatever part of the file was written before an HttpException; a
                    // failure here replaces the original error in the response.
                    Storage.DeleteFile(orgid, profile, file);
                }
                catch (Exception exception)
                {
                    return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
                }

                return ProcessException(httpException, attachmentSettings == null || attachmentSettings.Debug);
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Checks a new storage configuration by uploading a test file with it, and saves the
        /// settings only if that upload succeeds. The request body is encrypted settings JSON;
        /// after decryption it must name this organization.
        /// </summary>
        public HttpResponseMessage Put(string orgid, string profile, [FromUri] string file, [FromUri] bool test)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                var contentTask = Request.Content.ReadAsStringAsync();
                contentTask.Wait();

                file = file.TrimEnd('/');

                // The same body string is later passed as the test file's content to
                // UploadTestFile.
                var data = Code.Settings.Decrypt(contentTask.Result);
                dynamic settings = Newtonsoft.Json.JsonConvert.DeserializeObject(data);

                // The organization id must match the route orgid ignoring case, e.g. "ABC" matches
                // "abc"; a mismatch or a missing section is rejected.
                if (settings.Organization == null ||
                    settings.Organization.Id == null ||
                    settings.AttachmentSettings == null ||
                    settings.StorageSettings == null ||
                    string.Compare(orgid, (string)settings.Organization.Id, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    throw new AttachmentException(ErrorCode.InvalidSettingsDataReceived);
                }

                // Authenticates with the secret key carried in the received settings rather than
                // stored ones, so this works for an organization with no saved settings yet.
                Security.AuthenticateRequest(orgid, profile, Request, (string)settings.StorageSettings.ATT_EXP__Secret_Key__c);

                string md5hash = null;
                if (Request.Headers.Contains("x-content-md5"))
                    md5hash = Request.Headers.GetValues("x-content-md5").FirstOrDefault();

                AttachmentSettings attachmentSettingsNew = AttachmentSettings.FromSalesforce(settings);
                StorageSettings storageSettingsNew = StorageSettings.FromSalesforce(settings.StorageSettings);

                // From here on the catch block uses the Debug flag from the received settings.
                attachmentSettings = attachmentSettingsNew;

                var result = Storage.UploadTestFile(storageSettingsNew, contentTask.Result, file, orgid, profile);

                //save setting if everything worked
                using (var context = new DAL.SettingsContext())
                {
                    // Loads all organizations and filters them in memory. Here the id is matched
                    // with ==, which is case-sensitive, while the settings lookups below compare
                    // ignoring case.
                    var org = context.Organizations.AsEnumerable().Where(o => o.Id == (string)settings.Organization.Id).FirstOrDefault();

                    if (org == null)
                    {
                        org = new Organization { Id = settings.Organization.Id , Name = settings.Organization.Name};
                        context.Organizations.Add(org);

                        // A new organization is saved at once, so the settings added below can
                        // refer to a stored row.
                        context.SaveChanges();

                    }


                    // Only the first attachment-settings row for the organization is removed.
                    // Storage settings are removed only where the Name matches, so other named
                    // storage configurations of the organization are kept.
                    var currentAttachmentSettings = context.AttachmentSettings.AsEnumerable().Where(a => string.Compare(a.Organization.Id, org.Id, true) == 0).FirstOrDefault();
                    if (currentAttachmentSettings != null)
                        context.AttachmentSettings.Remove(currentAttachmentSettings);

                    var currentStorageSettings = context.StorageSettings.AsEnumerable().Where(a => string.Compare(a.Organization.Id, org.Id, true) == 0 && string.Compare(a.Name, storageSettingsNew.Name, true) == 0).FirstOrDefault();
                    if (currentStorageSettings != null)
                        context.StorageSettings.Remove(currentStorageSettings);

                    // Removals are saved before the new rows are added, so each save replaces the
                    // old settings instead of adding a duplicate beside them.
                    context.SaveChanges();

                    attachmentSettingsNew.Organization = org;
                    context.AttachmentSettings.Add(attachmentSettingsNew);

                    storageSettingsNew.Organization = org;
                    // Both the navigation property and the foreign key value are set, so the row
                    // is linked to the organization either way.
                    storageSettingsNew.Organization_Id = org.Id;
                    context.StorageSettings.Add(storageSettingsNew);

                    context.SaveChanges();

                    // Clears the cached settings for this organization, so later requests read the
                    // settings just stored.
                    Settings.ClearCache(orgid);
                }

                return new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.OK,
                    Headers =
                {
                    ETag = new EntityTagHeaderValue(string.Format("\"{0}\"", result.Data))
                }
                };
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Aborts a multipart upload by id and returns the JSON-serialized result of
        /// Storage.AbortUpload.
        /// </summary>
        public HttpResponseMessage DeleteUpload(string orgid, string profile, [FromUri] string uploadId)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var result = new HttpResponseMessage();
                result.StatusCode = HttpStatusCode.OK;
                result.Content = new StringContent(JsonConvert.SerializeObject(Storage.AbortUpload(orgid, profile, uploadId)));
                result.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                return result;
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }


        /// <summary>
        /// Answers an OPTIONS request with an empty 200.
        /// </summary>
        public IHttpActionResult Options()
        {
            return Ok();
        }

        /// <summary>
        /// Overload with the test-upload parameters, so OPTIONS requests for that route also get an
        /// empty 200.
        /// </summary>
        public IHttpActionResult Options(string orgid, string profile, [FromUri] string file, [FromUri] bool test)
        {
            return Ok();
        }

        /// <summary>
        /// Deletes one file and returns the JSON-serialized result of Storage.DeleteFile. Unlike
        /// Get and Put, the path is used without trimming a trailing slash.
        /// </summary>
        public HttpResponseMessage DeleteFile(string orgid, string profile, [FromUri] string file)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var result = new HttpResponseMessage();
                result.StatusCode = HttpStatusCode.OK;
                result.Content = new StringContent(JsonConvert.SerializeObject(Storage.DeleteFile(orgid, profile, file)));
                result.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                return result;
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }

        /// <summary>
        /// Deletes several files named in a JSON string array in the body. The JSON-serialized
        /// result of Storage.DeleteFiles is returned.
        /// </summary>
        public HttpResponseMessage DeleteFiles(string orgid, string profile, [FromBody] string[] files)
        {
            AttachmentSettings attachmentSettings = null;

            try
            {
                attachmentSettings = Settings.GetAttachmentSettings(orgid);

                Security.AuthenticateRequest(orgid, profile, Request);

                var result = new HttpResponseMessage();
                result.StatusCode = HttpStatusCode.OK;
                result.Content = new StringContent(JsonConvert.SerializeObject(Storage.DeleteFiles(orgid, profile, files)));
                result.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                return result;
            }
            catch (Exception exception)
            {
                return ProcessException(exception, attachmentSettings == null || attachmentSettings.Debug);
            }
        }
    }
}
