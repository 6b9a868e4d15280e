/*
 * Verifies signed HTTP requests and computes the matching signatures using HMAC-SHA512 over a
 * canonical string. That string is built from the method, the decoded path and query without
 * "sign", a signature time, and an optional content MD5, each followed by a newline. The server
 * side (AuthenticateRequest) and the client side (GetSignature) build this string the same way, so
 * both must change together. Hashers are keyed per organization and profile from stored, encrypted
 * secrets and cached in a static dictionary shared by both paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Attachments.Expert.Models;
using System.Configuration;
using System.Data.Entity;
using Attachments.Expert.DAL;
using System.Collections.Specialized;

namespace Attachments.Expert.Code
{
    public class Security
    {
        /// <summary>
        /// Two-level cache of hashers: organization id, then profile name, with both levels
        /// compared case-insensitively. Entries live until ClearCache drops the whole organization.
        /// </summary>
        private static Dictionary<string, Dictionary<string, HMACSHA512>> dictHMAC = new Dictionary<string, Dictionary<string, HMACSHA512>>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Returns the cached hasher for an org and profile when no explicit key is given;
        /// otherwise builds a new, uncached hasher from the supplied key. The key, in either form,
        /// is a Base64 string encrypted with Settings.Encrypt, so it goes through Settings.Decrypt
        /// and then Base64 decoding before becoming the HMAC key.
        /// </summary>
        public static HMACSHA512 GetHasher(string strOrgId, string strProfile, string SecretKey = null)
        {
            HMACSHA512 hasher = null;

            if (SecretKey == null)
            {
                // The lock also covers the settings lookup, so two threads missing on the same
                // profile cannot create two hashers.
                lock (dictHMAC)
                {
                Dictionary<string, HMACSHA512> dictOrgHmacs = null;
                if (dictHMAC.ContainsKey(strOrgId))
                {
                    dictOrgHmacs = dictHMAC[strOrgId];
                }
                else
                {
                    dictOrgHmacs = dictHMAC[strOrgId] = new Dictionary<string, HMACSHA512>(StringComparer.InvariantCultureIgnoreCase);
                }
                if (dictOrgHmacs.ContainsKey(strProfile))
                {
                    hasher = dictOrgHmacs[strProfile];
                }
                else
                {
                    // Throws SettingNotFound if the org or profile has no stored settings, leaving
                    // the org's inner dictionary created but empty.
                    Models.StorageSettings settings = Settings.GetStorageSettings(strOrgId, strProfile);
                    if (string.IsNullOrWhiteSpace(settings.Secret_Key))
                    {
                        throw new AttachmentException(ErrorCode.MissingSecretKey);
                    }
                    hasher = new HMACSHA512(Convert.FromBase64String(Settings.Decrypt(settings.Secret_Key)));
                    dictOrgHmacs[strProfile] = hasher;
                }
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(SecretKey))
                {
                    throw new AttachmentException(ErrorCode.MissingSecretKey);
                }
                // A caller-supplied key builds a fresh instance on every call, so it is never
                // shared and never cached.
                hasher = new HMACSHA512(Convert.FromBase64String(Settings.Decrypt(SecretKey)));
            }

            return hasher;

        }

        /// <summary>
        /// Drops every profile's hasher for the organization. Hashers already handed to callers
        /// keep working; later calls rebuild from current settings.
        /// </summary>
        public static void ClearCache(string strOrgId)
        {
            lock (dictHMAC)
            {
            if (dictHMAC.ContainsKey(strOrgId))
            {
                dictHMAC.Remove(strOrgId);
            }
            }
        }

        public static void AuthenticateRequest(string strOrgId, string strProfile, HttpRequestMessage request, string SecretKey = null)
        {
            // Query names are matched ignoring case here, so names that differ only by case make
            // ToDictionary throw.
            Dictionary<string, KeyValuePair<string, string>> dictQueryParams = request.GetQueryNameValuePairs().ToDictionary(p => p.Key, StringComparer.InvariantCultureIgnoreCase);
            string strValidOrganizations = System.Configuration.ConfigurationManager.AppSettings["validOrganizations"];
            if (!string.IsNullOrEmpty(strValidOrganizations))
            {
                string[] orgs = strValidOrganizations.Split(',');
                // Matching is exact and case-sensitive with no trimming, so "a, b" admits "a" but
                // not "b". A missing or empty setting rejects every organization.
                if (orgs != null && orgs.Length != 0 && !orgs.Contains(strOrgId))
                {
                    throw new AttachmentException(ErrorCode.InvalidOrganization, strOrgId);
                }
            }
            else
            {
                throw new AttachmentException(ErrorCode.InvalidOrganization, strOrgId);
            }

            string strSignature = null;
            if (request.Headers.Contains("Authorization"))
            {
                strSignature = request.Headers.GetValues("Authorization").FirstOrDefault();
            }
            // The Authorization header takes precedence; the "sign" query parameter is used only
            // when the header is absent or blank.
            if (string.IsNullOrWhiteSpace(strSignature))
            {
                if(!dictQueryParams.ContainsKey("sign"))
                {
                    throw new AttachmentException(ErrorCode.MissingAuthorization);
                }
                strSignature = dictQueryParams["sign"].Value;
            }

            // The expected form is "v1:<base64 hash>"; only version "v1" is accepted, in any
            // letter case.
            string[] sigs = strSignature.Split(':');
            switch (sigs[0].ToLowerInvariant())
            {
                case "v1":
                    break;
                default:
                    throw new AttachmentException(ErrorCode.AuthorizationVersionNorSupported, sigs[0]);
            }
            string sigTime = null;
            if (request.Headers.Contains("x-signature-date"))
            {
                sigTime = request.Headers.GetValues("x-signature-date").FirstOrDefault();
            }
            // Without an x-signature-date header, the "exp" query value is read as a whole number
            // of hours after a fixed epoch in the code. For example, exp=48 keeps the link valid
            // until 48 hours past that epoch, and zero or a negative value is rejected at once.
            if (string.IsNullOrWhiteSpace(sigTime))
            {
                if (dictQueryParams.ContainsKey("exp"))
                {
                    sigTime = dictQueryParams["exp"].Value;
                }
                if (string.IsNullOrWhiteSpace(sigTime))
                {
                    throw new AttachmentException(ErrorCode.MissingTimeStamp);
                }

                long iMinutes = 0;
                if (!long.TryParse(sigTime, out iMinutes))
                {
                    throw new AttachmentException(ErrorCode.MissingTimeStamp);
                }
                if (iMinutes <= 0 || DateTime.Now.ToUniversalTime() > new DateTime(2014, 12, 01).AddHours(iMinutes))
                {
                    throw new AttachmentException(ErrorCode.ExpiredLink);
                }
            }
            else
            {
                // Header timestamps must fall within 15 minutes either side of the server clock.
                TimeSpan timeSpan = Security.ParseTimeStamp(sigTime) - DateTime.Now;
                if (timeSpan.TotalMinutes > 15 || timeSpan.TotalMinutes < -15)
                {
                    throw new AttachmentException(ErrorCode.ExpiredAuthorization);
                }
            }

            StringBuilder sbToSign = new StringBuilder();
            // HEAD is signed as GET, so a signature made for a GET URL also authorizes a HEAD on
            // it.
            if (request.Method == HttpMethod.Head)
            {
                sbToSign.Append("GET");
            }
            else
            {
                sbToSign.Append(request.Method.ToString().ToUpperInvariant());
            }
            sbToSign.Append('\n');

            Uri uri = new Uri(request.RequestUri.OriginalString);
            sbToSign.Append(HttpUtility.UrlDecode(uri.AbsolutePath, Encoding.UTF8));
            // Query values come back decoded and in URL order, and only a key spelled exactly
            // "sign" is skipped. For example, "?exp=10&sign=x" yields "?exp=10"; "?sign=x" alone
            // appends "?" and then removes it, leaving nothing.
            NameValueCollection queryParams = uri.ParseQueryString();
            if (queryParams.Count > 0)
            {
                sbToSign.Append('?');
                foreach (string key in queryParams.AllKeys)
                {
                    if (string.Compare(key, "sign") != 0)
                    {
                        sbToSign.Append(key);
                        sbToSign.Append("=");
                        sbToSign.Append(queryParams[key]);
                        sbToSign.Append("&");
                    }
                }
                sbToSign.Remove(sbToSign.Length - 1, 1);
            }
            sbToSign.Append('\n');

            // The raw header or "exp" text is signed, not the parsed value, so the client must
            // sign the identical string.
            sbToSign.Append(sigTime);
            sbToSign.Append('\n');

            string strMd5 = null;
            if (request.Headers.Contains("x-content-md5"))
            {
                strMd5 = request.Headers.GetValues("x-content-md5").FirstOrDefault();
            }
            // A missing MD5 header appends nothing, so the line is empty, matching GetSignature.
            sbToSign.Append(strMd5);
            sbToSign.Append('\n');
            var hasher = GetHasher(strOrgId,strProfile, SecretKey);
            string strHashToVerify = null;
            // The same HMAC instance can be shared across threads through the cache, and a hash
            // computation cannot run on it concurrently, so each use is serialized on the
            // instance.
            lock (hasher)
            {
                strHashToVerify = Convert.ToBase64String(hasher.ComputeHash(Encoding.UTF8.GetBytes(sbToSign.ToString())));

            }
            if (!FixedTimeEquals(strHashToVerify, sigs[1]))
            {
                // The exception carries the canonical string that was signed, which lets the
                // caller compare it with what the client signed.
                throw new AttachmentException(ErrorCode.InvalidAuthorization, sbToSign.ToString());
            }
        }

        /// <summary>
        /// Compares without returning early on the first mismatch, so the time taken does not
        /// depend on where the strings differ.
        /// </summary>
        private static bool FixedTimeEquals(string strLeft, string strRight)
        {
            byte[] left = Encoding.UTF8.GetBytes(strLeft ?? string.Empty);
            byte[] right = Encoding.UTF8.GetBytes(strRight ?? string.Empty);
            // Differing lengths already make diff nonzero. For example, "ab" against "abc" gives 2
            // ^ 3 = 1, even though the loop finds no mismatched byte.
            int diff = left.Length ^ right.Length;
            for (int i = 0; i < left.Length && i < right.Length; i++)
            {
                diff |= left[i] ^ right[i];
            }
            // A null on either side fails even though it was compared as an empty string.
            return diff == 0 && strLeft != null && strRight != null;
        }

        /// <summary>
        /// Formats the current time in UTC, so K renders as "Z". The format matches ParseTimeStamp
        /// and the x-signature-date check.
        /// </summary>
        public static string TimeStamp
        {
            get
            {
                DateTime dt = DateTime.Now;
                dt = dt.ToUniversalTime();
                return dt.ToString("ddd, d MMM yyyy HH:mm:ss K");
            }
        }

        public static DateTime ParseTimeStamp(string strTimeStamp)
        {
            // A null provider means the current culture supplies the day and month names, so the
            // code that produces the text and this parser need matching cultures.
            return DateTime.ParseExact(strTimeStamp, "ddd, d MMM yyyy HH:mm:ss K", null);
        }

        /// <summary>
        /// Client-side counterpart of AuthenticateRequest. The method is used as given, so a HEAD
        /// request should be signed as "GET" to verify.
        /// </summary>
        public static string GetSignature(string strOrgId, string strProfile, string strMethod, string strUrl, IEnumerable<KeyValuePair<string, string>> headers, string SecretKey = null)
        {
            StringBuilder sb = new StringBuilder(strMethod.ToUpperInvariant());
            sb.Append('\n');

            // Header names are matched ignoring case. As with the query, names that differ only by
            // case make ToDictionary throw.
            var dictHeaders = headers == null ? new Dictionary<string, KeyValuePair<string, string>>() : headers.ToDictionary(p => p.Key, StringComparer.InvariantCultureIgnoreCase);

            Uri uri = new Uri(strUrl);
            sb.Append(HttpUtility.UrlDecode(uri.AbsolutePath, Encoding.UTF8));
            NameValueCollection queryParams = uri.ParseQueryString();
            if (queryParams.Count > 0)
            {
                sb.Append('?');
                foreach (string key in queryParams.AllKeys)
                {
                    if (string.Compare(key, "sign") != 0)
                    {
                        sb.Append(key);
                        sb.Append("=");
                        sb.Append(queryParams[key]);
                        sb.Append("&");
                    }
                }
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append('\n');

            // The signature time comes from the x-signature-date header if present, otherwise from
            // the "exp" query parameter. Without either, the call throws.
            string sigTime = null;
            if (dictHeaders.ContainsKey("x-signature-date"))
            {
                sigTime = dictHeaders["x-signature-date"].Value;
            }
            else
            {
                NameValueCollection param = new Uri(strUrl).ParseQueryString();
                sigTime = HttpUtility.UrlDecode(param["exp"], Encoding.UTF8);
            }
            if (string.IsNullOrWhiteSpace(sigTime))
            {
                throw new AttachmentException(ErrorCode.MissingTimeStamp);
            }
            sb.Append(sigTime);
            sb.Append('\n');

            // A blank MD5 leaves the line empty, the same as an absent header.
            if (dictHeaders.ContainsKey("x-content-md5"))
            {
                string strMd5 = dictHeaders["x-content-md5"].Value;
                if (!string.IsNullOrWhiteSpace(strMd5))
                {
                    sb.Append(strMd5);
                }
            }
            sb.Append('\n');
            return GetSignature(strOrgId, strProfile, sb.ToString(), SecretKey);

        }

        /// <summary>
        /// Signs an already built canonical string. A null SecretKey selects the cached per-profile
        /// hasher.
        /// </summary>
        public static string GetSignature(string strOrgId, string strProfile, string strRequest, string SecretKey)
        {
            var hasher = GetHasher(strOrgId, strProfile, SecretKey);
            lock (hasher)
            {
                return Convert.ToBase64String(hasher.ComputeHash(Encoding.UTF8.GetBytes(strRequest)));
            }
        }
    }
}
