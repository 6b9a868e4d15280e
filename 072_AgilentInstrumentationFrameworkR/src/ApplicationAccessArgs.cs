/*
 * Carries a remote command as a string array in event data passed to handlers.
 */
using System;

namespace Agilent.Instrumentation.Framework.RemoteInterface
{
    public class ApplicationAccessArgs : EventArgs
    {
        private string[] m_remoteCmdArr;

        public string[] remoteCmdArr
        {
            get { return m_remoteCmdArr; }
            set { m_remoteCmdArr = value; }
        }

        /// <summary>
        /// Keeps the caller's array reference; null is stored unchanged.
        /// </summary>
        public ApplicationAccessArgs(string[] remoteCommand)
        {
            this.remoteCmdArr = remoteCommand;
        }
    
    }
    
}
