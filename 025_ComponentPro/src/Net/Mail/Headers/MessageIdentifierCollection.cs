using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Mail.Headers
{
    /// <summary>
    /// 	<para>Represents a collection of <see cref="T:ComponentPro.Net.Mail.Headers.MessageIdentifier"></see> objects.</para>
    /// </summary>
    public sealed class MessageIdentifierCollection : 
        HeaderValueCollection, IEnumerable<MessageIdentifier>
    {
        /// <summary>Initializes a new instance of this class.</summary>
        public MessageIdentifierCollection ()
            : base (typeof (MessageIdentifier))
        {
        }

        /// <summary>
        /// Reads identifiers until the input runs out. Empty input or input with only separators
        /// gives an empty collection. Any exception from MessageIdentifier.Parse escapes, and no
        /// partial collection is returned.
        /// </summary>
        private MessageIdentifierCollection (HeaderParser reader)
            : this ()
        {
            while (true) {
                // Commas and semicolons count as separators along with comments and whitespace, so
                // lists written in those styles also parse.
                reader.SkipCFWS (new char [] { ',', ';' });
                if (reader.EOF)
                    break;
                MessageIdentifier item =
                    (MessageIdentifier) MessageIdentifier.Parse (reader, false);
                Add (item);
            }
        }

        /// <summary>
        /// 		<para>Adds the specified identifier to the end of this collection.</para>
        /// </summary>
        /// <param name="messageId"> The <see cref="T:ComponentPro.Net.Mail.Headers.MessageIdentifier"></see> to add.</param>
        /// <returns>
        /// 		<para> The position in to which the new identifier was inserted.</para>
        /// </returns>
        public int Add (MessageIdentifier messageId)
        {
            // Nulls are rejected here and in the indexer setter. Encode and ToString therefore
            // call members on every element without checks.
            if (messageId == null)
                throw new ArgumentNullException ("messageId");
            return base.Add (messageId);
        }

        /// <summary>
        /// 		<para>Copies this collection or its subset to an array.</para>
        /// </summary>
        /// <param name="array"> The array to copy the collection to. Can not be <null /></param>
        /// <param name="index"> The starting index in this collection.</param>
        /// <exception cref="T:System.ArgumentNullException"> <paramref name="array"></paramref>is <null /></exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// 		<para> <paramref name="array"></paramref> is too small to fit the collection.</para>
        /// 		<para>-or -</para>
        /// 		<para><paramref name="index"></paramref> is out of range.</para>
        /// </exception>
        public void CopyTo (MessageIdentifier [] array, int index)
        {
            base.CopyTo (array, index);
        }

        #region IHeader Implementation 
        /// <summary>
        /// <para>Encodes all values in this list using the given <paramref name="writer"></paramref> separated by folding commas.</para>
        /// </summary>
        /// <param name="writer"> The underlying stream of the header.</param>
        /// <exception cref="T:System.ArgumentNullException"> <paramref name="writer"></paramref> is <null /></exception>
        /// <remarks>
        /// <para> This method does not do any quoting or escaping. Calling this method for this collection is usually sufficient.</para>
        /// <para> To write an empty header, simply do not add any identifier to the list.</para>
        /// 	<para><strong>See also:</strong>  <see cref="M:ComponentPro.Net.Mail.Headers.MessageIdentifierCollection.ToString"></see></para>
        /// </remarks>
        public override void Encode (TextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException ("writer");
            bool first = true;
            // A separator goes only between identifiers. An empty collection writes nothing, which
            // gives an empty header.
            foreach (MessageIdentifier val in this) {
                if (!first)
                    HeaderEncoder.WriteFoldingSpace (writer);
                first = false;
                val.Encode (writer);
            }
        }
        #endregion
        /// <summary>
        /// 	<para>Initializes a new instance of this class from the specified <paramref name="messageId"></paramref>.</para>
        /// </summary>
        /// <param name="messageId"> The <see cref="T:ComponentPro.Net.Mail.Headers.MessageIdentifier"></see> instance initialize this list from. Can not be <null /></param>
        /// <exception cref="T:System.ArgumentNullException"> <paramref name="messageId"></paramref> is <null /></exception>
        public static implicit operator MessageIdentifierCollection (MessageIdentifier messageId)
        {
            if (messageId == null)
                throw new ArgumentNullException ("messageId");
            MessageIdentifierCollection list = new MessageIdentifierCollection ();
            list.Add (messageId);
            return list;
        }

        /// <summary>
        /// 	<para>Initializes a new instance of this class from the specified header string.</para>
        /// </summary>
        /// <param name="messageIDs"> The <see cref="T:System.String"></see> instance initialize this list from.</param>
        /// <exception cref="T:System.ArgumentNullException"> <paramref name="messageIDs"></paramref> is <null /></exception>
        /// <exception cref="T:ComponentPro.Net.Mail.MimeException"> <paramref name="messageIDs"></paramref>specified value does not contain a valid sequence of message identifiers.</exception>
        /// <remarks>Syntax for the <paramref name="messageIDs"></paramref> string should be:
        /// 	<para>&lt;<paramref name="local-part"></paramref>@<paramref name="domain-part"></paramref>&gt; &lt;<paramref name="local-part"></paramref>@<paramref name="domain-part"></paramref>&gt; ..</para>
        /// 	<para>White space and/or a new line are acceptable as the separator after each id.</para>
        /// </remarks>
        public static implicit operator MessageIdentifierCollection (string messageIDs)
        {
            if (messageIDs == null)
                throw new ArgumentNullException ("messageIDs");
            // This implicit conversion can throw, both on null and when the text doesn't parse.
            return new MessageIdentifierCollection (new HeaderParser (messageIDs));
        }
        
        internal static IHeader Parse (HeaderParser reader)
        {
            return new MessageIdentifierCollection (reader);
        }

        #region IEnumerable<MessageIdentifier> Members

        IEnumerator<MessageIdentifier> IEnumerable<MessageIdentifier>.GetEnumerator ()
        {
            // Wraps the base class's non-generic enumerator to give typed elements to foreach and
            // LINQ-style callers.
            return EnumeratorHelper.Cast<MessageIdentifier> (GetEnumerator ());
        }


        #endregion

        /// <summary>
        /// 	<para>Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:ComponentPro.Net.Mail.Headers.MessageIdentifierCollection"></see> instance.</para>
        /// </summary>
        /// <returns>
        /// 	<para>A <see cref="T:System.String"></see> containing the identifiers in this list separated by white space.</para>
        /// </returns>
        public override string ToString ()
        {
            // Unlike Encode, this always uses a plain space and never folds, so the result is one
            // line.
            StringBuilder builder = new StringBuilder ();
            bool first = true;
            foreach (MessageIdentifier val in this) {
                if (!first)
                    builder.Append (' ');
                first = false;
                builder.Append (val.ToString ());
            }
            return builder.ToString ();
        }
        /// <summary>
        /// 	<para> Gets or sets the element at the specified index.</para>
        /// </summary>
        /// <param name="index"> The zero-based index of the element to get or set.</param>
        /// <value>
        /// 	<para> The <see cref="T:ComponentPro.Net.Mail.Headers.MessageIdentifier"></see> at the specified index. Value, when setting, can not be <null />.</para>
        /// </value>
        /// <exception cref="T:System.ArgumentOutOfRangeException"> <paramref name="index"></paramref> is out of range.</exception>
        /// <exception cref="T:System.ArgumentNullException">The specified value is <null /></exception>
        public new MessageIdentifier this [int index]
        {
            get
            {
                return (MessageIdentifier) base [index];
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException ("value");
                base [index] = value;
            }
        }
    }
}
