/*
 * Blocks an activity whose configuration uses a protocol it does not support. Design shows an
 * error dialog, and both validation and execution throw a RunbookException with the same text.
 */
using Evmeto.Common.Integration.Exception;
using System.Globalization;
using System.Windows.Forms;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class InvalidProtocolCmd : ActivityCommand
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            MessageBox.Show(ErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            throw new RunbookException(ErrorMessage);
        }

        protected override void Validate(IExecuteContext ctx)
        {
            throw new RunbookException(ErrorMessage);
        }

        private string ErrorMessage
        {
            get
            {
                // With SupportedProtocol set to "IMAP", the text ends "This activity only supports
                // IMAP based configurations."; a null SupportedProtocol leaves that slot empty.
                return string.Format(CultureInfo.InvariantCulture, "{0} is not supported.  This activity only supports {1} based configurations.", Name, SupportedProtocol);
            }
        }

        public string SupportedProtocol { get; set; }
    }
}
