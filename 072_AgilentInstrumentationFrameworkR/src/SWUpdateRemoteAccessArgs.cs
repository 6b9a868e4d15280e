/*
 * Carries one path string as event data for handlers.
 */
using System;

namespace Agilent.Instrumentation.Framework.RemoteInterface
{
    public class SWUpdateRemoteAccessArgs : EventArgs
    {
        /// <summary>
        /// Starts empty, but the only constructor overwrites it, so a null argument leaves pathName
        /// null.
        /// </summary>
        private string m_sFullPathName = string.Empty;

        public string pathName
        {
            get { return m_sFullPathName; }
            set { m_sFullPathName = value; }
        }

        public SWUpdateRemoteAccessArgs(string pathString)
        {
            this.pathName = pathString;
        }

    }
}
