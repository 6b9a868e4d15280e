/*
 * Base for the email activities: it builds an email client and a context object, then hands
 * control to the subclass's Design or Execute. Subclasses choose the client, the context types and
 * the command, while this class fixes the order of calls. Design and Redesign zero the retry
 * counts, use a client with a logger that discards output, and show any exception in a dialog.
 * Execute checks the license first, then creates a logger, the client and the context, runs the
 * subclass Execute inside the client's using block and lets exceptions propagate.
 */
using System;
using System.Windows.Forms;
using Evmeto.Common.Integration.Activity.Log;
using Evmeto.Common.Integration.Activity.Null;
using Evmeto.IntegrationPack.Email.Domain;
using Evmeto.IntegrationPack.Email.Service;
using Evmeto.Management;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    /// <summary>
    /// Design and Redesign share one body and differ only in whether the redesign request reaches
    /// CreateDesignContext.
    /// </summary>
    public abstract class ActivityBase : IActivityWithRedesign
    {
        private const string ProductKeyX86 = "114D850E-1951-4C05-BA2A-C0C5D2D44CAB";
        private const string ProductKeyX64 = "29DC61CC-0344-4752-B17A-8BBE1AECBBD5";
        /// <summary>
        /// ValidateLicense passes this key, which is set to the x64 constant.
        /// </summary>
        private const string ProductKey = ProductKeyX64;

        private static readonly DateTime BuildDate = new DateTime(2022, 12, 8);

        /// <summary>
        /// The same object is both the activity's configuration and a published output.
        /// </summary>
        [ActivityConfiguration]
        [ActivityOutput]
        public EmailConfiguration Config { get; set; }

        public void Design(IActivityDesigner designer)
        {
            try
            {
                // This changes Config itself, so on this instance both retry counts remain zero
                // after the design pass.
                Config.IncomingConfig.MaxRetryCount = 0;
                Config.OutgoingConfig.MaxRetryCount = 0;

                // The client is disposed when the block ends, whether Design returns or throws.
                using (var emailClient = this.CreateEmailClient(NullActivityLogger.Instance))
                {
                    var context = this.CreateDesignContext(designer, null, emailClient);
                    this.Design(context);
                }
            }
            catch (Exception ex)
            {
                // Design-time errors go to a dialog instead of propagating, so the designer call
                // returns normally.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void Redesign(IActivityDesigner designer, IRedesignRequest request)
        {
            try
            {
                Config.IncomingConfig.MaxRetryCount = 0;
                Config.OutgoingConfig.MaxRetryCount = 0;

                using (var emailClient = this.CreateEmailClient(NullActivityLogger.Instance))
                {
                    var context = this.CreateDesignContext(designer, request, emailClient);
                    this.Design(context);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public virtual void Execute(IActivityRequest activityRequest, IActivityResponse activityResponse)
        {
            // The license check runs before any logger, client or context is created.
            ValidateLicense();

            var logger = NewActivityLogger(activityResponse);
            using (var emailClient = this.CreateEmailClient(logger))
            {
                // The context is built from the same logger and client that were just created, so
                // the command logs to the activity response.
                var context = CreateExecuteContext(activityRequest, activityResponse, logger, emailClient);       

                logger.LogInfo("Execute activity start");
                // Exceptions from the subclass Execute are not caught here, so the end log line is
                // skipped and the client is still disposed.
                Execute(context);
                logger.LogInfo("Execute activity end");
            }
        }

        protected abstract void Design(IDesignContext ctx);

        protected abstract void Execute(IExecuteContext ctx);

        protected abstract IEmailClient CreateEmailClient(IActivityLogger logger);

        protected abstract IExecuteContext CreateExecuteContext(
            IActivityRequest request,
            IActivityResponse response,
            IActivityLogger logger,
            IEmailClient emailClient);

        protected abstract IDesignContext CreateDesignContext(
            IActivityDesigner designer,
            IRedesignRequest redesignRequest,
            IEmailClient emailClient);

        /// <summary>
        /// Every logger is created with the same fixed source name and writes through the given
        /// response.
        /// </summary>
        protected static IActivityLogger NewActivityLogger(IActivityResponse response)
        {
            return new ActivityLogger("Evmeto.Email.IP", response);
        }

        protected static void ValidateLicense()
        {
            var validator = new LicenseValidator();
            validator.Validate(ProductKey, BuildDate);
        }
    }
}
