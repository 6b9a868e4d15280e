using System;
using System.Security.Cryptography;
using System.Text;

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// A user's name and password, kept as a salted SHA-256 hash (m_Key is the salt), written from the callers
    /// (FileServerUser's constructor and the server's password check).
    /// </summary>
    public partial class ServerUser
    {
        internal ServerUser(string userName, string password)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Length == 0 || Encoding.UTF8.GetByteCount(userName) > 256)
                throw new ArgumentException("Invalid user name.", "userName");
            m_Name = userName;
            if (password != null)
            {
                m_Key = ComponentPro.Security.Cryptography.SecuritySettings.GetRandomBytes(16);
                m_Hash = Hash(password);
            }
        }

        private byte[] Hash(string password)
        {
            byte[] text = Encoding.UTF8.GetBytes(password);
            byte[] salted = new byte[m_Key.Length + text.Length];
            Buffer.BlockCopy(m_Key, 0, salted, 0, m_Key.Length);
            Buffer.BlockCopy(text, 0, salted, m_Key.Length, text.Length);
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(salted);
        }

        /// <summary>True when the user has a password and this is it.</summary>
        internal bool CheckPassword(string password)
        {
            if (m_Hash == null || password == null)
                return false;
            byte[] hash = Hash(password);
            int difference = 0;
            for (int i = 0; i < hash.Length; i++)
                difference |= hash[i] ^ m_Hash[i];
            return difference == 0;
        }
    }
}
