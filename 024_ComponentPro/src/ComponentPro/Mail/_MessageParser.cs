/*
 * Parses a MIME message that arrives one line at a time and builds an entity tree through
 * _EntityWriter objects, starting from the root writer given to the constructor. InternalWrite
 * runs a state machine over Header, Preamble, Body and Epilogue. It passes each fresh line to
 * _verifyBoundaries first, so a line of the form "--boundary" can close the current part from any
 * state. Header lines are collected in _buffer, with folded lines joined, and sent to the current
 * entity as fields. Body bytes go straight to the current entity, while preamble and epilogue text
 * is held in _buffer until a boundary or Close hands it to the multipart parent. Close must be
 * called to finish the last open part.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using ComponentPro.Net.Mail;

namespace ComponentPro.Mail
{
    // internal
    class _MessageParser : _Stream
    {
        /// <summary>
        /// Line separator written between lines of a body, preamble or epilogue and after each raw
        /// line copied to capturing entities.
        /// </summary>
        static readonly byte[] _CRLF = { (byte) '\r', (byte) '\n' };

        /// <summary>
        /// Eight-byte signature compared against the start of the very first written line; a match
        /// makes InternalWrite throw.
        /// </summary>
        static readonly byte[] _OleSign = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        /// <summary>
        /// Pairs an open multipart writer with its boundary string so a delimiter line can be
        /// traced back to the entity that declared it.
        /// </summary>
        class _EmbeddedBoundary
        {
            readonly _EntityWriter _writer;

            readonly string _boundary;

            public _EntityWriter Writer
            {
                get { return _writer; }
            }

            public string Boundary
            {
                get { return _boundary; }
            }

            public _EmbeddedBoundary(_EntityWriter parent, string boundary)
            {
                _writer = parent;
                _boundary = boundary;
            }
        }

        enum _EParserState
        {
            Header,
            Preamble,
            Body,
            Epilogue
        }

        /// <summary>
        /// Holds the pending header field (folded lines joined by '\n') in Header state, or the
        /// accumulated text in Preamble and Epilogue states; it is emptied after each hand-off.
        /// </summary>
        readonly MemoryStream _buffer;

        _EParserState _state;

        // Entities whose raw data is being captured.
        readonly ArrayList _ancestors = new ArrayList();

        // Boundaries of the open multipart entities.
        readonly ArrayList _allWriters = new ArrayList();

        /// <summary>
        /// Root entity passed to the constructor; its flags and header encoding decide the charset
        /// used for every entity (see _setCharset).
        /// </summary>
        _EntityWriter _root;

        /// <summary>
        /// Multipart or message entity that owns the part being parsed; it receives the preamble,
        /// the epilogue and new subparts.
        /// </summary>
        _EntityWriter _parent;

        /// <summary>
        /// Entity whose headers or body are being parsed; it is null between a multipart header and
        /// its first boundary, and after a closing boundary.
        /// </summary>
        _EntityWriter _context;

        Encoding _encoding;

        /// <summary>
        /// Set on entering a body, preamble or epilogue so the first line is written without a
        /// leading CRLF; later full lines get one, which yields "a\r\nb" for the lines "a" and "b",
        /// with no trailing break.
        /// </summary>
        bool _flagTheFirstRead;

        /// <summary>
        /// True when the previous write lacked a line ending, so the next write continues the same
        /// line: no CRLF is added and no boundary check is made.
        /// </summary>
        bool _partialLine;

        bool _flagCheckOle;

        /// <summary>
        /// Once set, InternalWrite ignores all further input; it is only set when ActivityEnd is
        /// true and a header block ends.
        /// </summary>
        bool _checkEnd;

        bool _activityEnd;

        public bool ActivityEnd
        {
            get { return _activityEnd; }
            set { _activityEnd = value; }
        }

        public bool End
        {
            get { return _checkEnd; }
        }

        public _MessageParser(_EntityWriter context)
        {
            _state = _EParserState.Header;
            _buffer = new MemoryStream();

            _root = context;
            _context = context;
            // The context is cleared before _setCharset because that method resets the context's
            // charset.
            _context.Clear();

            _setCharset();
            _flagCheckOle = true;
        }

        // Closes the raw data capture of the given entity and of all entities opened after it.
        void _terminateSection(_EntityWriter context)
        {
            // Removal is positional, so every entity added after the given one stops capturing
            // together with it; an entity that is not capturing is ignored.
            int index = _ancestors.IndexOf(context);
            if (index < 0)
            {
                return;
            }
            for (int i = index; i < _ancestors.Count; i++)
            {
                ((_EntityWriter) _ancestors[i]).CloseExternalStream();
            }
            _ancestors.RemoveRange(index, _ancestors.Count - index);
        }

        void _skipAllBoundaries(int skipCount)
        {
            // Drops the boundary at skipCount and all boundaries nested deeper, because a closing
            // or new delimiter of an outer multipart ends every inner one.
            _allWriters.RemoveRange(skipCount, _allWriters.Count - skipCount);
        }

        bool _verifyBoundaries(byte[] buffer, int offset, int count)
        {
            // The shortest line worth checking is "--" plus one character.
            if (count < 3)
                return false;

            if (buffer[offset] != '-' || buffer[offset + 1] != '-')
                return false;

            // Searches from the innermost open multipart outward, so a delimiter matches the
            // deepest entity whose boundary is a prefix of the line text.
            for (int i = _allWriters.Count - 1; i >= 0; i--)
            {
                _EmbeddedBoundary entry = (_EmbeddedBoundary) _allWriters[i];
                // The Length + 2 check leaves room for the "--" prefix; characters after the
                // boundary are only examined for a closing "--".
                if (count < entry.Boundary.Length + 2)
                    continue;

                string s1 = CoreConvert.Latin1.GetString(buffer, offset + 2, entry.Boundary.Length);
                if (s1 != entry.Boundary)
                    continue;

                // Now we got a boundary can be used to terminate section.
                if (_state == _EParserState.Header)
                {
                    // Some invalid messages don't have any body.
                    _OnStateHeader(buffer, 0, 0);
                }

                // Flushes whatever the previous state collected (body, preamble, epilogue or
                // header fields) before the entity structure changes.
                _FinishMimeMessage(false);
                if (_context != null)
                {
                    _terminateSection(_context);
                }
                if (_parent != null && _parent != entry.Writer)
                {
                    _terminateSection(_parent);
                }
                // The delimiter line belongs to the raw data of any still-capturing outer signed
                // entity, so it is copied there with its line break.
                for (int j = 0; j < _ancestors.Count; j++)
                {
                    _EntityWriter writer = (_EntityWriter) _ancestors[j];
                    if (count > 0)
                    {
                        writer.DistributeSubwrite(buffer, offset, count);
                    }
                    writer.DistributeSubwrite(_CRLF, 0, _CRLF.Length);
                }
                // Move state with the current boundary information.
                _parent = entry.Writer;
                offset += 2 + entry.Boundary.Length;
                count -= 2 + entry.Boundary.Length;

                // A delimiter followed by "--" closes the multipart: its boundary and all inner
                // ones are removed and any following text becomes its epilogue.
                if (count >= 2 && buffer[offset] == '-' && buffer[offset + 1] == '-')
                {
                    // The multipart entity is finished.
                    _skipAllBoundaries(i);
                    _context = null;
                    _state = _EParserState.Epilogue;
                    _flagTheFirstRead = true;
                }
                else
                {
                    if (i + 1 < _allWriters.Count)
                    {
                        // There are some boundaries contained in the terminated boundary,
                        // skip all of them.
                        _skipAllBoundaries(i + 1);
                    }
                    // A new part begins. For a signed parent, the first part is captured raw into
                    // a buffer as the signed content and the second part becomes the signature; a
                    // third or later part is attached by neither branch.
                    _context = new _EntityWriter();
                    _context.Clear();
                    if (_parent.IsSigned)
                    {
                        if (_parent.Content == null)
                        {
                            _ancestors.Add(_context);
                            _context.CreateBuffered();
                            _parent.CreateSubPart(_context);
                        }
                        else if (_parent.Signature == null)
                        {
                            _parent.SetSignature(_context);
                        }
                    }
                    else
                    {
                        _context.Parent = _parent;
                    }
                    // Defaults are inherited before _setCharset so the new part starts from its
                    // parent's settings and then gets a fresh charset.
                    _context.InheritDefaults(_parent);
                    _setCharset();
                    _state = _EParserState.Header;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Preamble text is kept in _buffer and handed to the parent only by _FinishMimeMessage.
        /// </summary>
        void _writePreamble(byte[] buffer, int offset, int count, bool partial)
        {
            if (_flagTheFirstRead)
            {
                _flagTheFirstRead = false;
            }
            else if (!partial)
            {
                _buffer.Write(_CRLF, 0, _CRLF.Length);
            }
            _buffer.Write(buffer, offset, count);
        }

        /// <summary>
        /// Same separator rule as _writePreamble; the epilogue is handed to the parent by
        /// _FinishMimeMessage on the next boundary or on Close.
        /// </summary>
        void _writeEpilogue(byte[] buffer, int offset, int count, bool partial)
        {
            if (_flagTheFirstRead)
            {
                _flagTheFirstRead = false;
            }
            else if (!partial)
            {
                _buffer.Write(_CRLF, 0, _CRLF.Length);
            }
            _buffer.Write(buffer, offset, count);
        }

        /// <summary>
        /// Unlike preamble and epilogue, body bytes go straight to the current entity as they
        /// arrive.
        /// </summary>
        void _writeBody(byte[] buffer, int offset, int count, bool partial)
        {
            if (_flagTheFirstRead)
            {
                _flagTheFirstRead = false;
            }
            else if (!partial)
            {
                _context.WriteBody(_CRLF, 0, _CRLF.Length);
            }
            _context.WriteBody(buffer, offset, count);
        }

        void _OnStateHeader(byte[] buffer, int offset, int count)
        {
            // An empty line ends the headers.
            if (count == 0)
            {
                if (_buffer.Length > 0)
                {
                    // The last buffered field is flushed before the headers are finished, because
                    // it is only written out when a new field or the blank line arrives.
                    _InvokeSetFieldMethod(_buffer.GetBuffer(), 0, (int) _buffer.Length);
                    _buffer.SetLength(0);
                }
                _FinishObjectHeaders();

                if (_activityEnd)
                {
                    // Stops at the end of the first header block, so only headers are parsed.
                    _checkEnd = true;
                }

                if (_context.IsMultipart)
                {
                    _parent = _context;
                    // Registering the boundary lets _verifyBoundaries recognise this entity's
                    // delimiters; everything up to the first delimiter is preamble.
                    _allWriters.Add(new _EmbeddedBoundary(_parent, _context.ContentType.Boundary));
                    _context = null;
                    _state = _EParserState.Preamble;
                    _flagTheFirstRead = true;
                    return;
                }

                if (_context.IsMessage)
                {
                    // A message in a 7bit, 8bit or binary encoding is read as plain MIME at once
                    // by nesting a new message writer. Quoted-printable or base64 messages are
                    // collected as a body and decoded in _FinishMimeMessage.
                    switch (_context.Header.TransferEncoding)
                    {
                        case TransferEncoding.SevenBit:
                        case TransferEncoding.EightBit:
                        case TransferEncoding.Binary:
                            // The embedded message is parsed in place.
                            _parent = _context;
                            _context = new _MessageWriter();
                            _parent.CreateSubPart(_context);
                            _context.Clear();
                            _context.InheritDefaults(_parent);
                            _setCharset();
                            _state = _EParserState.Header;
                            return;
                        default:
                            _context.BeginBody();
                            _state = _EParserState.Body;
                            _flagTheFirstRead = true;
                            return;
                    }
                }

                _context.BeginBody();
                _state = _EParserState.Body;
                _flagTheFirstRead = true;
                if (_context.Header.TransferEncoding == TransferEncoding.Binary)
                {
                    // Binary mode is switched on for binary-encoded bodies and switched off again
                    // when the body is finished in _FinishMimeMessage.
                    BinaryMode = true;
                }
            }
            else
            {
                // Folded header line.
                if (buffer[offset] == ' ' || buffer[offset] == '\t')
                {
                    // A continuation line with no field before it is sent on its own as a field.
                    if (_buffer.Length == 0)
                    {
                        _InvokeSetFieldMethod(buffer, offset, count);
                        return;
                    }
                    _buffer.WriteByte((byte) '\n');
                    _buffer.Write(buffer, offset, count);
                    return;
                }
                // A non-folded line starts a new field, so the previous one is complete and is
                // written first.
                if (_buffer.Length > 0)
                {
                    _InvokeSetFieldMethod(_buffer.GetBuffer(), 0, (int) _buffer.Length);
                    _buffer.SetLength(0);
                }
                // The boundary check runs after the flush so a delimiter that ends a header block
                // without a blank line still has the pending field stored.
                if (_verifyBoundaries(buffer, offset, count))
                {
                    return;
                }

                _buffer.Write(buffer, offset, count);
            }
        }

        // Parses a line of the MIME message.
        // buffer      the array holding the line
        // offset      the offset to begin
        // count       how many bytes to read
        // eol         whether the line ended with a line break
        protected override void InternalWrite(byte[] buffer, int offset, int count, bool eol)
        {
            if (_checkEnd)
            {
                return;
            }

            // Only the first write is tested; when the line is shorter than the signature, the
            // test is skipped for good.
            if (_flagCheckOle)
            {
                _flagCheckOle = false;
                if (count >= _OleSign.Length)
                {
                    int i = 0;
                    while (i < _OleSign.Length && buffer[offset + i] == _OleSign[i])
                    {
                        i++;
                    }
                    if (i == _OleSign.Length)
                    {
                        throw new MimeException("The mail message is not in MIME format, but uses Outlook .MSG format. Use MailMessage object instead.", MimeExceptionStatus.MessageParserError);
                    }
                }
            }

            // A delimiter is recognised only at the start of a line; a matching line is consumed
            // and not written to any state.
            if (!_partialLine && _verifyBoundaries(buffer, offset, count))
            {
                return;
            }

            // Each capturing entity gets an exact raw copy of the line, with CRLF only when the
            // source line ended.
            for (int i = 0; i < _ancestors.Count; i++)
            {
                _EntityWriter writer = (_EntityWriter) _ancestors[i];
                writer.DistributeSubwrite(buffer, offset, count);
                if (eol)
                {
                    writer.DistributeSubwrite(_CRLF, 0, _CRLF.Length);
                }
            }

            switch (_state)
            {
                case _EParserState.Preamble:
                    _writePreamble(buffer, offset, count, _partialLine);
                    break;
                case _EParserState.Epilogue:
                    _writeEpilogue(buffer, offset, count, _partialLine);
                    break;
                case _EParserState.Body:
                    _writeBody(buffer, offset, count, _partialLine);
                    break;
                case _EParserState.Header:
                    if (!eol)
                    {
                        // An unterminated header line throws if it is longer than half of
                        // MaxLineLength; a shorter one is accepted only when the context's flags
                        // allow unterminated headers.
                        if (count > MaxLineLength / 2)
                        {
                            throw new MimeException("Unable to parse mail message, headers contains a line that is too long.", MimeExceptionStatus.MessageParserError);
                        }
                        if ((_context.Flags & EntityFlags.AllowUnterminatedHeader) == 0)
                        {
                            throw new MimeException("Unable to parse mail message, headers end with an invalid line.", MimeExceptionStatus.MessageParserError);
                        }
                    }
                    _OnStateHeader(buffer, offset, count);
                    break;
            }

            _partialLine = !eol;
        }

        public override void Close()
        {
            // The base is closed first, and then the open state is finished with inClose set,
            // which allows a message with no body.
            base.Close();

            _FinishMimeMessage(true);
        }

        void _FinishMimeMessage(bool inClose)
        {
            switch (_state)
            {
                case _EParserState.Preamble:
                    // Preamble or epilogue is stored whenever at least one line was written, even
                    // an empty one, since writing clears _flagTheFirstRead; with no line at all
                    // nothing is set.
                    if (_parent != null && (!_flagTheFirstRead || _buffer.Length > 0))
                    {
                        _parent.SetPreamble(_buffer.GetBuffer(), 0, (int) _buffer.Length);
                    }
                    _buffer.SetLength(0);
                    break;

                case _EParserState.Epilogue:
                    if (_parent != null && (!_flagTheFirstRead || _buffer.Length > 0))
                    {
                        _parent.SetEpilogue(_buffer.GetBuffer(), 0, (int) _buffer.Length);
                    }
                    _buffer.SetLength(0);
                    break;

                case _EParserState.Body:
                    _context.EndBody(_encoding);
                    BinaryMode = false;
                    if (!_context.IsMessage)
                    {
                        break;
                    }

                    // Only a message body encoded as quoted-printable or base64 needs a second
                    // pass; any other encoding was already parsed in place.
                    TransferEncoding transferEncoding = _context.Header.TransferEncoding;
                    if (transferEncoding != TransferEncoding.QuotedPrintable && transferEncoding != TransferEncoding.Base64)
                    {
                        break;
                    }

                    // The embedded message is encoded, parse its decoded content.
                    _MessageWriter message = new _MessageWriter();
                    message.Clear();
                    message.InheritDefaults(_context);
                    try
                    {
                        message.Load(_context.GetBodyStream(), true);
                    }
                    catch (MimeException ex)
                    {
                        // Header and message parse errors are absorbed, while any other MIME
                        // failure still propagates.
                        if (ex.Status != MimeExceptionStatus.HeaderParserError && ex.Status != MimeExceptionStatus.MessageParserError)
                        {
                            throw;
                        }
                        // Keep the unparsable message as a plain attachment.
                        string name = _context.ContentType.Parameters["name"];
                        _context.ContentType = new ContentType("application/octet-stream");
                        if (name != null)
                        {
                            _context.ContentType.Parameters.Add("name", name);
                        }
                        break;
                    }
                    _context.SetDecodedContent(message);
                    break;

                case _EParserState.Header:
                    // With no pending field, the entity is removed from its parent's parts. A root
                    // entity with no body throws unless the message is being closed.
                    if (_buffer.Length == 0)
                    {
                        // If we don't get any body, drop the empty entity.
                        _EntityWriter return_ = _context.Parent;
                        if (return_ == null)
                        {
                            if (!inClose)
                            {
                                throw new MimeException("Unable to parse mail message, no body was found.", MimeExceptionStatus.MessageParserError);
                            }
                        }
                        else
                        {
                            return_.Parts.Remove(_context);
                        }
                    }
                    else
                    {
                        _InvokeSetFieldMethod(_buffer.GetBuffer(), 0, (int) _buffer.Length);
                    }
                    _FinishObjectHeaders();

                    break;
            }
        }

        void _setCharset()
        {
            // With UseHeaderEncoding the root's header encoding is fixed for every entity;
            // otherwise it stays null so a UTF-8 byte order mark in a field can select UTF-8.
            if ((_root.Flags & EntityFlags.UseHeaderEncoding) != 0)
            {
                _encoding = _root.HeaderEncoding;
            }
            else
            {
                _encoding = null;
            }
            _context.ResetCharset();
        }

        void _InvokeSetFieldMethod(byte[] buffer, int offset, int count)
        {
            // A UTF-8 byte order mark selects UTF-8 for the headers.
            if (_encoding == null && count >= 3 && buffer[offset] == 0xEF && buffer[offset + 1] == 0xBB && buffer[offset + 2] == 0xBF)
            {
                _encoding = Encoding.UTF8;
                offset += 3;
                count -= 3;
            }
            _context.SetField(buffer, offset, count, _encoding);
        }

        void _FinishObjectHeaders()
        {
            _context.FinishHeaders(_encoding);
        }
    }
}
