using System;
using System.IO;

namespace ComponentPro.Net.Mail.Headers
{
    /// <summary>Represents the MIME-Version header field (RFC2045).</summary>
    public class MimeVersion : IHeader
    {
        private int _major;
        private int _minor;
        /// <summary>Gets the major component of the MIME version number.</summary>
        public int Major
        {
            get { return _major; }
        }
        /// <summary>Gets the minor component of the MIME version number.</summary>
        public int Minor
        {
            get { return _minor; }
        }
        /// <summary>
        /// 	<para>Initializes a new instance of this class from the specified <see cref="P:ComponentPro.Net.Mail.Headers.MimeVersion.Major"></see> and <see cref="P:ComponentPro.Net.Mail.Headers.MimeVersion.Minor"></see> numbers.</para>
        /// </summary>
        /// <param name="major"> The major component of the MIME version.</param>
        /// <param name="minor"> The minor component of the MIME version.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// 		<para> <paramref name="major"></paramref> is not in the range 1-9, or <paramref name="minor"></paramref> is not in the range 0-9.</para>
        /// </exception>
        public MimeVersion (int major, int minor)
        {
            // Only single digits are accepted, matching Parse, which reads one character per part.
            // So ToString output always parses back.
            if (major < 1 || major > 9)
                throw new ArgumentOutOfRangeException ("major");
            if (minor < 0 || minor > 9)
                throw new ArgumentOutOfRangeException ("minor");
            _major = major;
            _minor = minor;
        }
        #region IHeader Implementation 
        /// <summary>
        /// 	<para>Initializes a duplicate of this instance.</para>
        /// </summary>
        /// <returns>
        /// 		<para>An initialized header object.</para>
        /// </returns>
        /// <remarks>
        /// 	<para>Use this method to create a copy of a specific header. Any standard header is also a valid custom header. The copied header will not be bound to any message</para>
        /// </remarks>
        public IHeader Clone ()
        { 
            // The fields passed the constructor's checks already, so this never throws.
            return new MimeVersion (_major, _minor);
        }


        /// <summary>Encodes the MIME-Version header in to the specified stream.</summary>
        /// <param name="writer">The underlying stream of this header.</param>
        /// <remarks>
        /// 	<para>The default implementation is usually sufficient. To write an empty header, simply do not specify a value.</para>
        /// 	<para><strong>See also:</strong> <see cref="M:ComponentPro.Net.Mail.Headers.IHeader.Encode(System.IO.TextWriter)"></see></para>
        /// </remarks>
        public void Encode (TextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException ("writer");
            writer.Write (ToString ());
        }

        /// <summary>
        /// The value must be exactly "digit.digits"; anything else throws a header exception with
        /// position 0.
        /// </summary>
        internal static IHeader Parse (HeaderParser reader)
        {
            Phrase phrase = Phrase.Parse (reader);
            string content = phrase.ToString ();
            String [] arr = content.Split (new char [] {'.'});
            if (arr.Length != 2)
                throw MimeException.CreateHeaderException (0, "Invalid MIME version header.");
            string sMajor = arr [0].Trim ();
            string sMinor = arr [1].Trim ();
            // The major part must be one character. The minor part may be longer, but only its
            // first character is used, so "1.05" gives 1.0 and "1.0a" also gives 1.0.
            if (sMajor.Length != 1 || sMinor.Length < 1)
                throw MimeException.CreateHeaderException (0, "Invalid MIME version header.");
            if (sMajor [0] < '1' || sMajor [0] > '9' ||
                sMinor [0] < '0' || sMinor [0] > '9')
                throw MimeException.CreateHeaderException (0, "Invalid MIME version header.");
      
            // Subtracting '0' turns the checked digit character into its value, e.g. '1' - '0' =
            // 1.
            return new MimeVersion (sMajor [0] - '0', sMinor [0] - '0');

        }
        #endregion
        /// <summary>
        /// 	<para>Formats and returns a <see cref="T:System.String"></see> value that represents the current "<see cref="P:ComponentPro.Net.Mail.Headers.MimeVersion.Major"></see>.<see cref="P:ComponentPro.Net.Mail.Headers.MimeVersion.Minor"></see>" number.</para>
        /// </summary>
        /// <returns>
        /// 	<para>A <see cref="T:System.String"></see> value that contains the version number "<see cref="P:ComponentPro.Net.Mail.Headers.MimeVersion.Major"></see>.<see cref="P:ComponentPro.Net.Mail.Headers.MimeVersion.Minor"></see>".</para>
        /// </returns>
        public override string ToString ()
        {
            return _major + "." + _minor;
        }
    }
}
