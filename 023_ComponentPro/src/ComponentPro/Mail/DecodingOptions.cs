using ComponentPro.Network;
using ComponentPro.Common;

namespace ComponentPro.Mail
{
    /// <summary>
    /// Decoding option for encoded headers and/or texts.
    /// </summary>
    internal class DecodingOptions
    {
        private bool _searchLanguageInfo;
        private bool _internalFlag;

        /// <summary>
        /// True to automatically search for language type information and pass it to the decoder; false to ignore language type information. 
        /// </summary>
        public bool SearchLanguageInfo
        {
            get { return this._searchLanguageInfo; }
            set { this._searchLanguageInfo = value; }
        }

        internal bool InternalFlag
        {
            get { return this._internalFlag; }
            set { this._internalFlag = value; }
        }

        /// <summary>
        /// Both options start as false, so language information is ignored unless it is turned on.
        /// </summary>
        internal DecodingOptions()
        {
            this._searchLanguageInfo = false;
            this._internalFlag = false;
        }
    }
}
