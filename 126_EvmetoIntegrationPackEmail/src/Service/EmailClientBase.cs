/*
 * Base for email clients that connects lazily and reconnects after failures by passing its own
 * Initialize and ReInitialize to a CallRepeater as the first-try and repeat callbacks. Subclasses
 * supply Connect, Reset and Dispose(bool), and run their operations through Repeater, so the first
 * operation connects and each repeat resets and reconnects.
 */
using System;
using Evmeto.Common.Extensions;
using Evmeto.Common.Integration.Activity.Log;
using Evmeto.IntegrationPack.Email.Domain;
using Ensure = Evmeto.Common.Ensure;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// Abstract Email client class which uses <see cref="CallRepeater"/> for ensuring "robustness" and sets base properties
    /// </summary>
    public abstract class EmailClientBase : IEmailClient, IDisposable
    {
        protected EmailClientConfiguration Config { get; private set; }
        protected IActivityLogger Logger { get ; private set; }

        protected bool IsInitialized { get; private set; }

        protected CallRepeater Repeater { get; private set; }

        #region constructor

        protected EmailClientBase(EmailClientConfiguration config, IActivityLogger logger)
        {
            Config = config;
            Logger = logger;
            IsInitialized = false;

            // Enable TLS 1.2 for servers that require it.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;

            Repeater = new CallRepeater(config.MaxRetryCount, config.RetryWaitSeconds, Logger, Initialize, ReInitialize);
        }

        #endregion constructor

        protected void Initialize()
        {
            // The flag is set only after Connect succeeds, so a failed connection is attempted
            // again on the next Call.
            if (IsInitialized)
            {
                return;
            }

            TryConnect();
            IsInitialized = true;
        }

        private void ReInitialize()
        {
            Reset();
            // Cleared before Initialize, since Initialize would otherwise return early without
            // reconnecting.
            IsInitialized = false;
            Initialize();
        }

        /// <summary>
        /// Wrapper which "tries" to connect 
        /// </summary>
        private void TryConnect()
        {
            // Use Noop callback pre call
            var repeater = new CallRepeater(Config.MaxRetryCount, Config.RetryWaitSeconds, Logger, () => { return; }, Reset);

            // Connect gets its own retry loop with Reset before each repeat; once that loop gives
            // up, its wrapped failure leaves the outer repeater's first-try callback without being
            // wrapped again.
            repeater.Call(Connect, "Connect failure");
        }

        protected abstract void Connect();
        protected abstract void Reset();

        #region IDisposable implementation 

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// The finalizer passes false; Dispose() suppresses it after a full cleanup.
        /// </summary>
        ~EmailClientBase()
        {
            Dispose(false);
        }
        #endregion IDisposable implementation 
    }
}
