/*
 * Runs an email operation and repeats it when it fails with a mail command, protocol, socket, I/O
 * or TLS handshake error, logging each failed try. The owner supplies two callbacks: one runs once
 * before the first try, the other before every repeated try, so a client can connect first and
 * then reset or reconnect between tries. Every Call overload funnels into the one taking a result
 * delegate and a retry predicate. Any other exception type, a rejected retry or exhausted retries
 * leave as the exception built by ExceptionFactory.EmailClientFailure.
 */
using Evmeto.Common.Integration.Activity.Log;
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;

using Evmeto.IntegrationPack.Email.Domain;
using MailKit;
using MailKit.Security;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// Helper class for repeating email calls which have high possibility of failure
    /// </summary>
    public class CallRepeater
    {
        #region private members

        /// <summary>
        /// Number of repeats allowed after the first try, so there are at most this plus one tries
        /// in total; zero means a single try.
        /// </summary>
        private readonly int _maxRetryCount;
        private readonly int _retryWaitSeconds;
        private readonly IActivityLogger _logger;

        /// <summary>
        /// Runs before the first try and outside the try block, so anything it throws leaves Call
        /// unwrapped and unlogged; _preRetry likewise runs outside the try block before each
        /// repeat.
        /// </summary>
        private readonly Action _preCall;
        private readonly Action _preRetry;

        #endregion private members

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxRetryCount"></param>
        /// <param name="retryWaitSeconds"></param>
        /// <param name="logger"></param>
        /// <param name="preCall">What should be done pre inital call</param>
        /// <param name="preRetry">What should be done pre retry</param>
        public CallRepeater(int maxRetryCount, int retryWaitSeconds, IActivityLogger logger, Action preCall, Action preRetry)
        {
            _maxRetryCount = maxRetryCount;
            _retryWaitSeconds = retryWaitSeconds;
            _logger = logger;
            _preCall = preCall;
            _preRetry = preRetry;
        }

        #endregion constructor

        #region public methods

        /// <summary>
        /// Main entry to repeat a method
        /// </summary>
        /// <param name="method"></param>
        /// <param name="failureInfo"></param>
        #region Call

        public void Call(Action method, string failureInfo)
        {
            // Wraps the action so it can share the result-returning loop; the null result is
            // discarded by the caller.
            Func<object> f = () => { method(); return null; };
            Call(f, failureInfo);
        }

        public void Call(Action method, Func<Exception, bool> confirmRetry, string failureInfo)
        {
            Func<object> f = () => { method(); return null; };
            Call(f, confirmRetry, failureInfo);
        }

        #endregion Call

        #region Call<T>

        public object Call(Func<object> method, string failureInfo)
        {
            // Without a predicate, every caught command, protocol, I/O, handshake or socket error
            // counts as retryable.
            return Call(method, delegate { return true; }, failureInfo);
        }

        public object Call(Func<object> method, Func<Exception, bool> confirmRetry, string failureInfo)
        {
            _preCall();

            int retryCount = 0;

            object result;

            while (true)
            {
                // retryCount has already been raised by HandleException here, so only tries after
                // the first get the repeat callback.
                if (retryCount > 0)
                {
                    _preRetry();
                }

                try
                {
                    result = method();
                    // The loop ends only on success; a failure either loops again or throws out of
                    // HandleException or the general catch.
                    break;
                }
                catch (CommandException ex)
                {
                    HandleException(ex, confirmRetry, failureInfo, ref retryCount);
                }
                catch (ProtocolException ex)
                {
                    HandleException(ex, confirmRetry, failureInfo, ref retryCount);
                }
                catch (IOException ex)
                {
                    HandleException(ex, confirmRetry, failureInfo, ref retryCount);
                }
                catch (SslHandshakeException ex)
                {
                    HandleException(ex, confirmRetry, failureInfo, ref retryCount);
                }
                catch (SocketException ex)
                {
                    HandleException(ex, confirmRetry, failureInfo, ref retryCount);
                }
                catch (Exception ex)
                {
                    // Exception types not listed above are logged once and wrapped, with no retry.
                    LogError(ex, retryCount + 1, failureInfo);
                    throw ExceptionFactory.EmailClientFailure(ex, failureInfo);
                }
            }

            return result;
        }
        #endregion Call<T>

        #endregion public methods

        #region Private methods

        /// <summary>
        /// Consults whether retry should be attempted - re-throws an exception if retry shouldn't occur
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="confirmRetry"></param>
        /// <param name="failureInfo"></param>
        /// <param name="retryCount"></param>
        private void HandleException(Exception ex, Func<Exception, bool> confirmRetry, string failureInfo, ref int retryCount)
        {
            // A rejected retry throws without logging, so the log holds only failures that were
            // judged retryable.
            if (!confirmRetry(ex))
            {
                throw ExceptionFactory.EmailClientFailure(ex, failureInfo);
            }

            LogError(ex, retryCount + 1, failureInfo);

            // Example with a maximum of 2: the failures at count 0 and 1 lead to repeats, and the
            // third failure, at count 2, throws.
            if (retryCount >= _maxRetryCount)
            {
                throw ExceptionFactory.EmailClientFailure(ex, failureInfo);
            }

            retryCount++;
            // The wait grows linearly with the repeat number: with 5 seconds configured the waits
            // are 5, 10, 15 seconds and so on, and Thread.Sleep blocks the calling thread
            // meanwhile.
            Thread.Sleep(_retryWaitSeconds * retryCount * 1000);
        }

        private void LogError(Exception ex, int tryCount, string failureInfo)
        {
            // The try number is one-based; the bracketed message holds the label, try number,
            // exception type and message, then a newline and the stack trace.
            var logMessage = string.Format(CultureInfo.InvariantCulture, "[{0}.  Try {1} - {2} - {3}\n{4}]",
                failureInfo, tryCount, ex.GetType().FullName, ex.Message,
                ex.StackTrace);

            _logger.LogError(logMessage);
        }

        #endregion Private methods
    }
}
