using System;

namespace Evmeto.IntegrationPack.Email.Domain
{
    /// <summary>
    /// Executes a concrete email operation.
    /// </summary>
    public abstract class ActivityCommand : IActivityCommand
    {
        /// <summary>
        /// Commands can be described by the design context. (Outputs and input fields for example).
        /// </summary>
        /// <param name="ctx">The context object used to design the command.</param>
        protected abstract void DoDesign(IDesignContext ctx);

        /// <summary>
        /// Commands can be executed. Outputs can be published and the activity status wired.
        /// </summary>
        protected abstract IPublisher DoExecute(IExecuteContext ctx);

        /// <summary>
        /// Validates the required input.
        /// </summary>
        /// <param name="inputName">Name of the input.</param>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="ctx">The input context</param>
        protected static void ValidateRequiredInput(string inputName, string commandName, IInputContext ctx)
        {
            if (ctx.IsNullOrEmpty(inputName))
                throw ExceptionFactory.MissingRequiredInputException(commandName, inputName);
        }

        /// <summary>
        /// Determines whether context is an IMAP context or not
        /// </summary>
        protected static bool IsImapContext(IEmailContext ctx)
        {
            // The comparison is exact and case-sensitive, so "imap" is not treated as IMAP.
            return ctx.Configuration.Protocol == "IMAP";
        }

        protected abstract void Validate(IExecuteContext ctx);

        #region IActivityCommand implementation

        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public void Design(IDesignContext ctx)
        {
            DoDesign(ctx);
        }

        /// <inheritdoc />
        public void Execute(IExecuteContext ctx)
        {
            // Validation runs before execution, so invalid input never reaches DoExecute.
            try
            {
                Validate(ctx);
                DoExecute(ctx).Publish(ctx.ActivityResponse);
            }
            catch (Exception ex)
            {
                // Every failure, including validation errors, is rewrapped with the command name
                // as a prefix. The original stays available as the inner exception.
                throw new CommandFailureException(Name + " failure. " + ex.Message, ex);
            }
        }

        #endregion
    }
}
