/*
 * Sends a Ymodem batch as a state machine. c_F0HA gives c_B0HA a 1000 ms budget per round until
 * c_O0HA is c_EED, c_U0HA is set, or IdleTimeout passes with no progress. Per file, the state runs
 * c_UQC (await 'C' or 'G', then BeginFile sends the header), c_VQC (header ACK), c_FED (second
 * start request), c_WQC and c_GED (block, then its ACK), EOT, and back to c_UQC. An empty header
 * with c_P0HA null ends the batch through FinishBatch. Replies are read into m_buffer by
 * ReceiveData, and m_handler, called through Notify, picks each file, sees progress and can
 * request a stop.
 */
using System;
using System.Globalization;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;
using ComponentPro.Resources;
namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Sends files with the Ymodem protocol.
    /// </summary>
    internal class YmodemSender : c_XZHA
    {
        /// <summary>
        /// m_retryCount reaching this value throws, so nine resends follow the first send before
        /// the sender gives up.
        /// </summary>
        private const int MaxAttempts = 10;
        /// <summary>
        /// Counts unanswered waits for the closing header's ACK; an ACK does not reset it.
        /// </summary>
        private const int MaxFinishAttempts = 15;
        /// <summary>
        /// Milliseconds of zero results from c_B0HA that c_F0HA tolerates before calling
        /// c_M0HA.c_CRHA.
        /// </summary>
        private const int IdleTimeout = 5500;
        private const int StartTimeout = 9000;
        /// <summary>
        /// Bytes kept when a full m_buffer is refilled; ReceiveAck inspects at most the last two
        /// bytes.
        /// </summary>
        private const int OffsetShiftSize = 2;
        private const byte Soh = 1;
        private const byte Ack = 6;
        private const byte Bel = 7;
        private const byte Can = 24;
        private bool m_eotSent;
        /// <summary>
        /// Counts consecutive Can bytes and is kept across reads, so a pair split over two reads
        /// still counts.
        /// </summary>
        private int m_cancelCount;
        private int m_finishAttempts;
        private DateTime? m_lastModified;
        /// <summary>
        /// This is a byte, so block numbers wrap from 255 to 0; BeginFile restarts it at 1.
        /// </summary>
        private byte m_blockNumber;
        private int m_retryCount;
        private bool m_endOfFile;
        private string m_fileName;
        private int m_fileCount;
        private long m_fileBytesSent;
        private long m_totalBytesSent;
        private long? m_fileLength;
        /// <summary>
        /// Unconsumed bytes in m_buffer. It is reset once a reply is examined, except for one byte
        /// that ReceiveAck may keep.
        /// </summary>
        private int m_received;
        /// <summary>
        /// Set by a 'G' start request, after which data blocks are treated as acknowledged without
        /// reading.
        /// </summary>
        private bool m_streaming;
        protected readonly c_RYGA m_handler;
        private readonly bool m_useLargeBlocks;
        private readonly byte[] m_buffer;
        public YmodemSender(c_UHGA connection, c_VHGA settings, c_RYGA handler, Action<
            TraceEventType, string> trace, bool useLargeBlocks, bool option)
            : base(connection, settings, trace, option)
        {
            m_handler = handler;
            m_useLargeBlocks = useLargeBlocks;
            m_buffer = new byte[1024];
        }
        protected override void c_E4D(Exception exception)
        {
            Notify(CreateEventArgs(c_ZVGA.c_GED, c_RZGA.c_VQC));
        }
        private void Notify(c_VYGA args)
        {
            c_V0HA(() => m_handler.c_PZGA(args));
        }
        private c_VYGA CreateEventArgs(c_ZVGA kind, c_RZGA action)
        {
            return new c_VYGA(kind, m_fileName, m_fileLength, m_lastModified, action,
                m_fileBytesSent, m_totalBytesSent, m_fileCount);
        }
        private void DetectCancel(int count)
        {
            // Scans only the count bytes just appended. Two Can bytes in a row set both c_U0HA and
            // c_S0HA, which stops the transfer.
            for (int i = Math.Max(0, m_received - count); i < m_received; i++)
            {
                if (m_buffer[i] == Can)
                {
                    m_cancelCount++;
                    if (m_cancelCount >= 2)
                    {
                        c_U0HA = c_S0HA = true;
                        return;
                    }
                }
                else
                {
                    m_cancelCount = 0;
                }
            }
        }
        /// <summary>
        /// Returns 1 after progress or a stop, 0 when the round's timeout is spent, and -1 after a
        /// connection failure; on every -1 path c_O0HA is already c_EED. An unexpected reply, or a
        /// wait that does not call for a resend, loops with the reduced timeout.
        /// </summary>
        protected override int c_B0HA(int timeout)
        {
            while (true)
            {
                bool shouldWrite;
                int r;
                switch (c_O0HA)
                {
                    case c_XZHA.c_YZHA.c_WQC:
                        return SendNextBlock();
                    case c_XZHA.c_YZHA.c_UQC:
                        r = ReceiveStartRequest(ref timeout, out shouldWrite);
                        if (r < 0)
                        {
                            return -1;
                        }
                        if (c_U0HA)
                        {
                            return 1;
                        }
                        // BeginFile returns false only when Notify left c_S0HA set, and the state
                        // then stays c_UQC.
                        if (r != 0)
                        {
                            if (!BeginFile())
                            {
                                return 1;
                            }
                        }
                        else
                        {
                            if (timeout <= 0)
                            {
                                return 0;
                            }
                            if (!shouldWrite)
                            {
                                continue;
                            }
                            if (m_fileCount <= 0)
                            {
                                continue;
                            }
                            c_K0HA.c_MXHA(c_M0HA);
                        }
                        continue;
                    case c_XZHA.c_YZHA.c_EED:
                        return 1;
                    case c_XZHA.c_YZHA.c_FED:
                        // After the header's ACK, a second start request must come before block 1.
                        // A retry resends and goes back to c_VQC to wait for the header's ACK.
                        r = ReceiveStartRequest(ref timeout, out shouldWrite);
                        if (r < 0)
                        {
                            return -1;
                        }
                        if (c_U0HA)
                        {
                            return 1;
                        }
                        if (r != 0)
                        {
                            m_retryCount = 0;
                            c_O0HA = c_XZHA.c_YZHA.c_WQC;
                            return 1;
                        }
                        if (timeout <= 0)
                        {
                            return 0;
                        }
                        if (!shouldWrite)
                        {
                            continue;
                        }
                        if (++m_retryCount >= MaxAttempts)
                        {
                            throw CreateMaxAttemptsException();
                        }
                        c_K0HA.c_MXHA(c_M0HA);
                        c_O0HA = c_XZHA.c_YZHA.c_VQC;
                        continue;
                    case c_XZHA.c_YZHA.c_GED:
                        // m_eotSent goes in as isData, so a byte trailing an ACK is kept only
                        // while the EOT awaits its ACK.
                        r = ReceiveAck(ref timeout, out shouldWrite, m_eotSent, false);
                        if (r < 0)
                        {
                            return -1;
                        }
                        if (c_U0HA)
                        {
                            return 1;
                        }
                        if (r != 0)
                        {
                            return OnBlockAcknowledged();
                        }
                        if (timeout <= 0)
                        {
                            return 0;
                        }
                        if (!shouldWrite)
                        {
                            continue;
                        }
                        if (++m_retryCount >= MaxAttempts)
                        {
                            throw CreateMaxAttemptsException();
                        }
                        c_K0HA.c_MXHA(c_M0HA);
                        continue;
                    case c_XZHA.c_YZHA.c_VQC:
                        // A null c_P0HA means the empty closing header went out, so ReceiveAck
                        // applies its final-reply check, and even a lost connection finishes the
                        // batch.
                        r = ReceiveAck(ref timeout, out shouldWrite, true, c_P0HA ==
                            null);
                        if (r < 0)
                        {
                            if (c_P0HA == null)
                            {
                                FinishBatch();
                            }
                            return -1;
                        }
                        if (c_U0HA)
                        {
                            return 1;
                        }
                        if (r != 0)
                        {
                            if (c_P0HA == null)
                            {
                                FinishBatch();
                            }
                            else
                            {
                                c_O0HA = c_XZHA.c_YZHA.c_FED;
                            }
                            return 1;
                        }
                        if (timeout <= 0)
                        {
                            return 0;
                        }
                        if (shouldWrite)
                        {
                            if (c_P0HA == null)
                            {
                                // Only the closing header is limited here; the fifteenth
                                // unanswered wait throws.
                                if (++m_finishAttempts >= MaxFinishAttempts)
                                {
                                    throw new TerminalException(
                                        TerminalExceptionStatus.ProcessingError,
                                        string.Format(CultureInfo.InvariantCulture,
                                            "Receiver didn’t finish the Ymodem transfer after {0} attempts.",
                                            MaxFinishAttempts));
                                }
                            }
                            c_K0HA.c_MXHA(c_M0HA);
                        }
                        continue;
                    default:
                        throw new InvalidOperationException("Invalid state.");
                }
            }
        }
        // Returns false when the transfer was canceled while asking for the next file.
        private bool BeginFile()
        {
            // These are cleared first, so the c_UQC event below carries no details of the previous
            // file.
            m_fileName = null;
            m_fileLength = null;
            m_lastModified = null;
            m_fileBytesSent = 0;
            c_VYGA args = null;
            bool skip = true;
            // When the sender is already stopping, the handler is not asked and the empty header
            // goes out.
            if (!c_S0HA)
            {
                args = CreateEventArgs(c_ZVGA.c_UQC, c_RZGA.c_UQC);
                try
                {
                    Notify(args);
                    if (c_S0HA)
                    {
                        return false;
                    }
                }
                catch
                {
                    // Whatever the handler had already put in the args is kept in c_P0HA and
                    // c_Q0HA before the exception propagates.
                    c_P0HA = args.c_VZGA;
                    c_Q0HA = args.c_QYGA;
                    throw;
                }
                // The action defaults to c_UQC, so a handler that leaves it unchanged stops the
                // batch. c_VQC sends the described file. c_WQC also leads to the empty header, but
                // without setting c_S0HA, so FinishBatch still notifies.
                switch (args.c_DC)
                {
                    case c_RZGA.c_UQC:
                        c_S0HA = true;
                        break;
                    case c_RZGA.c_VQC:
                        skip = false;
                        break;
                    case c_RZGA.c_WQC:
                        break;
                    default:
                        throw new InvalidOperationException("Invalid action.");
                }
            }
            if (!skip && !c_S0HA)
            {
                c_P0HA = args.c_VZGA;
                c_Q0HA = args.c_QYGA;
                m_fileName = args.c_SFL;
                m_fileLength = args.c_GL;
                m_lastModified = args.c_MXGA;
                c_K0HA.c_HXHA(m_fileName, m_fileLength, m_lastModified);
            }
            else
            {
                c_P0HA = null;
                m_fileName = null;
                m_fileLength = null;
                m_lastModified = null;
                c_K0HA.c_DXHA();
            }
            m_blockNumber = 1;
            c_K0HA.c_MXHA(c_M0HA);
            c_O0HA = c_XZHA.c_YZHA.c_VQC;
            return true;
        }
        private int SendNextBlock()
        {
            // Retries only repeat c_MXHA, so each call here advances m_blockNumber once; c_EXHA's
            // result is added to both byte totals.
            int n = c_K0HA.c_EXHA(c_P0HA, m_blockNumber++, m_useLargeBlocks,
                out m_endOfFile);
            m_fileBytesSent += n;
            m_totalBytesSent += n;
            // A stop in mid-file abandons the rest: the file is marked ended and the EOT step runs
            // at once with m_eotSent set, so the next ACK completes the file.
            if (c_S0HA && !m_endOfFile)
            {
                c_E0HA();
                m_endOfFile = true;
                c_K0HA.c_CXHA();
                c_K0HA.c_MXHA(c_M0HA);
                m_eotSent = true;
                c_O0HA = c_XZHA.c_YZHA.c_GED;
            }
            else
            {
                if (m_endOfFile)
                {
                    c_E0HA();
                }
                c_K0HA.c_MXHA(c_M0HA);
                c_O0HA = c_XZHA.c_YZHA.c_GED;
                // The handler may answer c_UQC to stop, and the next SendNextBlock call acts on
                // it.
                var args = CreateEventArgs(c_ZVGA.c_VQC, c_RZGA.c_VQC);
                Notify(args);
                switch (args.c_DC)
                {
                    case c_RZGA.c_VQC:
                        break;
                    case c_RZGA.c_UQC:
                        c_S0HA = true;
                        break;
                    default:
                        throw new InvalidOperationException("Invalid action.");
                }
            }
            return 1;
        }
        /// <summary>
        /// After an ACK, the next block is sent while data remains, then the EOT. After the EOT's
        /// ACK the file counts as done and the state returns to c_UQC.
        /// </summary>
        private int OnBlockAcknowledged()
        {
            m_retryCount = 0;
            if (!m_endOfFile)
            {
                c_O0HA = c_XZHA.c_YZHA.c_WQC;
                return 1;
            }
            if (!m_eotSent)
            {
                c_K0HA.c_CXHA();
                c_K0HA.c_MXHA(c_M0HA);
                m_eotSent = true;
                return 1;
            }
            ++m_fileCount;
            m_eotSent = false;
            c_O0HA = c_XZHA.c_YZHA.c_UQC;
            // While stopping, no end-of-file event is raised; the next start request makes
            // BeginFile send the empty header.
            if (c_S0HA)
            {
                return 1;
            }
            var args = CreateEventArgs(c_ZVGA.c_WQC, c_RZGA.c_VQC);
            Notify(args);
            switch (args.c_DC)
            {
                case c_RZGA.c_VQC:
                    return 1;
                case c_RZGA.c_UQC:
                    c_S0HA = true;
                    return 1;
                default:
                    throw new InvalidOperationException("Invalid action.");
            }
        }
        private void FinishBatch()
        {
            // c_EED makes c_B0HA return 1 and ends c_F0HA's loop. Completion is reported only when
            // the sender is not stopping.
            c_O0HA = c_XZHA.c_YZHA.c_EED;
            if (!c_S0HA)
            {
                Notify(CreateEventArgs(c_ZVGA.c_FED, c_RZGA.c_WQC));
            }
        }
        private static TerminalException CreateMaxAttemptsException()
        {
            return new TerminalException(
                TerminalExceptionStatus.ProcessingError,
                string.Format(CultureInfo.InvariantCulture,
                    "Receiver didn’t ACKed the Ymodem packet for {0} consecutive attempts.",
                    MaxAttempts));
        }
        /// <summary>
        /// Returns 1 for an accepted reply, 0 with shouldWrite set for any other reply, or
        /// ReceiveData's own 0 or -1.
        /// </summary>
        private int ReceiveAck(ref int timeout, out bool shouldWrite, bool isData, bool expectFinal)
        {
            shouldWrite = false;
            if (m_streaming && !m_eotSent)
            {
                // Ymodem-G: data blocks are not acknowledged.
                return 1;
            }
            var r = ReceiveData(ref timeout, out shouldWrite);
            if (r <= 0)
            {
                return r;
            }
            m_received = 0;
            if (expectFinal)
            {
                // For the closing header, a first byte of Ack, Soh, Bel or 0xFF ends the batch,
                // and the bytes after it go to c_L0HA.c_SXF.
                if (m_buffer[0] == Ack
                    || m_buffer[0] == Soh
                    || m_buffer[0] == Bel
                    || m_buffer[0] == 0xFF)
                {
                    if (r > 1)
                    {
                        c_L0HA.c_SXF(m_buffer, 1, r - 1);
                    }
                    return 1;
                }
            }
            if (m_buffer[r - 1] == Ack)
            {
                return 1;
            }
            // An Ack plus one more byte leaves the trailing byte pending. Example: Ack then 'C'
            // after the EOT is accepted, and ReceiveStartRequest later gets the 'C' from the
            // pending byte without waiting.
            if (isData && r >= 2 && m_buffer[r - 2] == Ack)
            {
                m_buffer[0] = m_buffer[r - 1];
                m_received = 1;
                return 1;
            }
            shouldWrite = true;
            return 0;
        }
        private int ReceiveStartRequest(ref int timeout, out bool shouldWrite)
        {
            shouldWrite = false;
            var r = ReceiveData(ref timeout, out shouldWrite);
            if (r <= 0)
            {
                return r;
            }
            m_received = 0;
            // Only the last byte decides; anything but 'C' or 'G' asks for a resend.
            var b = m_buffer[r - 1];
            if (b == 'C')
            {
                m_streaming = false;
                return 1;
            }
            if (b == 'G')
            {
                m_streaming = true;
                return 1;
            }
            shouldWrite = true;
            return 0;
        }
        /// <summary>
        /// Returns the number of bytes held in m_buffer. It returns 0 when nothing usable arrived
        /// in time or the transfer stopped, and -1 after setting c_EED on a c_L0HA failure.
        /// </summary>
        private int ReceiveData(ref int timeout, out bool shouldWrite)
        {
            if (m_received == 0)
            {
                int r;
                do
                {
                    r = WaitForData(ref timeout, out shouldWrite);
                    if (r < 0)
                    {
                        return -1;
                    }
                } while (r == 0 && timeout > 0 && !shouldWrite);
                if (r == 0)
                {
                    return 0;
                }
                m_received = c_L0HA.c_EJGA(m_buffer, 0, m_buffer.Length);
                DetectCancel(m_received);
            }
            else
            {
                shouldWrite = false;
                // A pending byte is returned at once if nothing else is waiting; otherwise new
                // bytes are appended after it.
                int r = c_L0HA.c_UDF(1);
                if (r < 0)
                {
                    c_O0HA = c_XZHA.c_YZHA.c_EED;
                    return -1;
                }
                if (r == 0)
                {
                    return m_received;
                }
                if (m_received < m_buffer.Length)
                {
                    int toRead = m_buffer.Length - m_received;
                    var r1 = c_L0HA.c_EJGA(m_buffer, m_received, toRead);
                    if (r1 > 0)
                    {
                        m_received += r1;
                        DetectCancel(r1);
                    }
                }
            }
            if (c_U0HA)
            {
                // Stopped.
                return 0;
            }
            // While the buffer is full and more data waits, only the newest bytes survive.
            // Example: with 1024 held, bytes 1022 and 1023 move to 0 and 1, up to 1022 new bytes
            // follow, and DetectCancel scans only those.
            while (m_received == m_buffer.Length)
            {
                int r2 = c_L0HA.c_UDF(1);
                if (r2 <= 0)
                {
                    break;
                }
                System.Buffer.BlockCopy(m_buffer, m_buffer.Length - OffsetShiftSize, m_buffer,
                    0, OffsetShiftSize);
                var r3 = c_L0HA.c_EJGA(m_buffer, OffsetShiftSize, m_buffer.Length - OffsetShiftSize);
                if (r3 > 0)
                {
                    m_received = OffsetShiftSize + r3;
                    DetectCancel(r3);
                    if (c_U0HA)
                    {
                        // Stopped.
                        return 0;
                    }
                }
            }
            return m_received;
        }
        /// <summary>
        /// Polls c_L0HA.c_UDF, passing 1 when no time is left. It then recomputes timeout as c_T0HA
        /// minus the milliseconds since c_R0HA, both of which c_F0HA sets each round.
        /// </summary>
        private int WaitForData(ref int timeout, out bool shouldWrite)
        {
            shouldWrite = false;
            int wait;
            if (c_N0HA)
            {
                int ms = StartTimeout - (Environment.TickCount - c_M0HA.c_BRHA);
                wait = timeout <= 0 || ms <= 0 ? 1 : c_BC.c_FC(new[] {
                    100, timeout, ms }) * 1000;
            }
            else
            {
                // Example: timeout 1000 gives 100 × 1000 = 100000; timeout 40 gives 40000.
                wait = timeout <= 0 ? 1 : Math.Min(100, timeout) *
                    1000;
            }
            int r = c_L0HA.c_UDF(wait);
            if (r < 0)
            {
                c_O0HA = c_XZHA.c_YZHA.c_EED;
                return -1;
            }
            if (r == 0 && c_N0HA)
            {
                // Silence triggers a resend only when c_N0HA is set and StartTimeout has elapsed
                // since c_M0HA.c_BRHA.
                shouldWrite = (Environment.TickCount - c_M0HA.c_BRHA >= StartTimeout);
            }
            timeout = c_T0HA - (Environment.TickCount - c_R0HA);
            return r;
        }
        protected override void c_F0HA()
        {
            int lastActivity;

            // Any non-zero result, including -1, counts as activity; a -1 has already set c_EED,
            // so the next check exits. Example: about six one-second rounds returning 0 exceed
            // IdleTimeout (5500 ms).
            lastActivity = Environment.TickCount;
            while (!c_U0HA)
            {
                if (c_O0HA == c_XZHA.c_YZHA.c_EED)
                {
                    break;
                }
                c_R0HA = Environment.TickCount;
                c_T0HA = 1000;
                var r = c_B0HA(c_T0HA);
                if (r == 0)
                {
                    if ((Environment.TickCount - lastActivity) > IdleTimeout)
                    {
                        c_M0HA.c_CRHA();
                        break;
                    }
                }
                else
                {
                    lastActivity = Environment.TickCount;
                }
            }
        }
        protected override void c_G0HA()
        {
            Notify(CreateEventArgs(c_ZVGA.c_EED, c_RZGA.c_VQC));
        }
    }
}
