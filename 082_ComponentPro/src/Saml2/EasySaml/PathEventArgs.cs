/*
 * Event data that carries a single file name, fixed at construction and exposed read-only.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;

    /// <summary>
    /// Provides data for events that refer to a file.
    /// </summary>
    internal class PathEventArgs : EventArgs
    {
        private string fileName;

        /// <summary>
        /// Stores the name as given, null included.
        /// </summary>
        internal PathEventArgs(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }
    }
}
