/*
 * Caches per-organization storage and attachment settings loaded from the settings database. It
 * also encrypts and decrypts strings with AES using a fixed internal key and IV. Lookups take a
 * lock on the shared database context, check the static dictionaries, and query on a miss, caching
 * only rows that were found. ClearCache cascades the eviction of an organization into the hasher
 * cache in Security and the cache in Storage.
 */
using Attachments.Expert.DAL;
using Attachments.Expert.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Attachments.Expert.Code
{
    internal class Settings
    {
        private static readonly byte[] InternalAESKey = Convert.FromBase64String("AESKEYPLACEHOLDERAESKEYPLACEHOLDERAESKEY000=");
        private static readonly byte[] InternalAESIV = Convert.FromBase64String("AESIVPLACEHOLDERAESIV0==");
        /// <summary>
        /// The outer key (organization) ignores case; the inner profile dictionaries are created
        /// without a comparer, so their keys are case-sensitive.
        /// </summary>
        public static Dictionary<string, Dictionary<string, StorageSettings>> StorageSettings = new Dictionary<string, Dictionary<string, StorageSettings>>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// One context is shared by all callers and also serves as the lock that serializes queries
        /// and cache updates.
        /// </summary>
        private static SettingsContext SettingsDB = new SettingsContext();
        public static Dictionary<string, AttachmentSettings> AttachmentSettings = new Dictionary<string, AttachmentSettings>(StringComparer.InvariantCultureIgnoreCase);

        public const string ForceOAuthAccessKey = "YOUR_FORCE_OAUTH_ACCESS_KEY";
        public const string ForceOAuthSecretKey = "YOUR_FORCE_OAUTH_SECRET_KEY";


        /// <summary>
        /// Returns the cached row for org and profile, or loads it. Misses are not cached, so an
        /// unknown profile queries the database on every call and then throws SettingNotFound.
        /// </summary>
        public static StorageSettings GetStorageSettings(string orgId, string profile)
        {
            lock (SettingsDB)
            {
                Dictionary<string, StorageSettings> dictOrgStorageSetting = null;
                if (StorageSettings.ContainsKey(orgId))
                {
                    dictOrgStorageSetting = StorageSettings[orgId];
                }
                else
                {
                    dictOrgStorageSetting = new Dictionary<string, StorageSettings>();
                    StorageSettings[orgId] = dictOrgStorageSetting;
                }

                StorageSettings settings = null;
                if (dictOrgStorageSetting.ContainsKey(profile))
                {
                    return dictOrgStorageSetting[profile];
                }
                // AsEnumerable makes the filter run in memory over every row, comparing
                // organization id and profile name ignoring case. A profile cached under "Main" is
                // therefore looked up again and cached separately for "main".
                settings = SettingsDB.StorageSettings.AsEnumerable().Where(s => string.Compare(s.Organization.Id, orgId, StringComparison.InvariantCultureIgnoreCase) == 0 && string.Compare(s.Name, profile, StringComparison.InvariantCultureIgnoreCase) == 0).FirstOrDefault();
                if (settings != null)
                {
                    dictOrgStorageSetting[profile] = settings;
                    return settings;
                }
            }
            throw new AttachmentException(ErrorCode.SettingNotFound, orgId, profile);
        }

        /// <summary>
        /// Same cache-then-query pattern, with one entry per organization.
        /// </summary>
        public static AttachmentSettings GetAttachmentSettings(string orgId)
        {
            AttachmentSettings settings = null;
            lock (SettingsDB)
            {
                if (AttachmentSettings.ContainsKey(orgId))
                {
                    return AttachmentSettings[orgId];
                }
                settings = SettingsDB.AttachmentSettings.AsEnumerable().Where(s => string.Compare(s.Organization.Id, orgId, StringComparison.InvariantCultureIgnoreCase) == 0).FirstOrDefault();
                if (settings != null)
                {
                    AttachmentSettings[orgId] = settings;
                    return settings;
                }
            }
            throw new AttachmentException(ErrorCode.SettingNotFound, orgId, "AttachmentSettings");
        }

        /// <summary>
        /// Removes the organization from both settings caches and the hasher cache, then calls the
        /// Storage cache with the same id.
        /// </summary>
        public static void ClearCache(string orgId)
        {
            if(AttachmentSettings.ContainsKey(orgId))
            {
                AttachmentSettings.Remove(orgId);
            }
            if(StorageSettings.ContainsKey(orgId))
            {
                StorageSettings.Remove(orgId);
            }
            Security.ClearCache(orgId);
            Storage.ClearCache(orgId);
        }

        /// <summary>
        /// Returns Base64 text of the UTF-8 bytes encrypted with the default Rijndael settings. A
        /// null or empty input returns null. For example, 5 bytes pad to one 16-byte block, which
        /// gives 24 Base64 characters.
        /// </summary>
        public static string  Encrypt(string strToEncrypt)
        {
            string strEncrypted = null;
            if(!string.IsNullOrEmpty(strToEncrypt))
            {
                var aesManaged = new RijndaelManaged();
                ICryptoTransform aesEncryptor = aesManaged.CreateEncryptor(InternalAESKey, InternalAESIV);
               
                byte[] byFinal = new UTF8Encoding().GetBytes(strToEncrypt);

                strEncrypted = Convert.ToBase64String(aesEncryptor.TransformFinalBlock(byFinal, 0, byFinal.Length));
            }

            return strEncrypted;


        }

        /// <summary>
        /// Same transform as Encrypt, but returns raw bytes; a null or empty input returns null.
        /// </summary>
        public static byte[] EncryptToBytes(string strToEncrypt)
        {
            byte[] byEncrypted = null;
            if (!string.IsNullOrEmpty(strToEncrypt))
            {
                var aesManaged = new RijndaelManaged();
                ICryptoTransform aesEncryptor = aesManaged.CreateEncryptor(InternalAESKey, InternalAESIV);

                byte[] byFinal = new UTF8Encoding().GetBytes(strToEncrypt);

                byEncrypted = aesEncryptor.TransformFinalBlock(byFinal, 0, byFinal.Length);
            }

            return byEncrypted;
        }

        /// <summary>
        /// Reverses Encrypt: Base64 decode, decrypt with the same key and IV, then UTF-8 decode. A
        /// null or empty input returns null, and text that is not valid Base64 throws.
        /// </summary>
        public static string Decrypt(string strToDecrypt)
        {
            string strDecrypted = null;
            if (!string.IsNullOrEmpty(strToDecrypt))
            {
                var aesManaged = new RijndaelManaged();
                ICryptoTransform aesEncryptor = aesManaged.CreateDecryptor(InternalAESKey, InternalAESIV);

                UTF8Encoding byteConverter = new UTF8Encoding();


                byte[] byBeforeDe = Convert.FromBase64String(strToDecrypt);
                byte[] byFinal = aesEncryptor.TransformFinalBlock(byBeforeDe, 0, byBeforeDe.Length);
                strDecrypted = byteConverter.GetString(byFinal);
            }

            return strDecrypted;
        }


        /// <summary>
        /// Reverses EncryptToBytes; only a null array returns null.
        /// </summary>
        public static string Decrypt(byte[] bytesToDecrypt)
        {
            string strDecrypted = null;
            if (bytesToDecrypt != null)
            {
                var aesManaged = new RijndaelManaged();
                ICryptoTransform aesEncryptor = aesManaged.CreateDecryptor(InternalAESKey, InternalAESIV);

                UTF8Encoding byteConverter = new UTF8Encoding();

                byte[] byFinal = aesEncryptor.TransformFinalBlock(bytesToDecrypt, 0, bytesToDecrypt.Length);
                strDecrypted = byteConverter.GetString(byFinal);
            }

            return strDecrypted;
        }
    }
}
