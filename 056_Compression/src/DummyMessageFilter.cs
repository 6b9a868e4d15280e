/// <summary>
/// An IOException subtype, created either without a message or with one.
/// </summary>
internal class DummyMessageFilter : System.IO.IOException
    {
        internal DummyMessageFilter()
        {
        }
        /// <summary>
        /// The text is passed to IOException, which reports it as Message.
        /// </summary>
        internal DummyMessageFilter(string s) : base(s) { }
    }
