/*
 * Declares the design-time inputs and outputs of the POP3 get-message activity and validates its
 * one required input, Unique ID. The other inputs are optional and have defaults: an attachment
 * that already exists resolves to Rename, and bodies come as plain text (true). The activity's
 * execution is left to GetEmailCmd.
 */
using Evmeto.IntegrationPack.Common.Data;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class GetPop3EmailCmd : GetEmailCmd
    {
        protected override void DoDesign(IDesignContext ctx)
        {
            ctx.DesignInput("Unique ID").AsString();
            ctx.DesignInput("Attachment Download Folder")
                .WithFolderBrowser()
                .NotRequired();

            ctx.DesignInput("If Attachment Exists")
                .WithListBrowser(Strings.AttachmentSaveOptions.List)
                .WithDefaultValue("Rename")
                .NotRequired();

            ctx.DesignInput("As Plain Text")
               .WithBoolBrowser()
               .WithDefaultValue(true)
               .NotRequired();

            ctx.DesignOutput("Message Count")
               .AsNumber();

            ctx.DesignOutput("Attachment Download Folder")
               .AsString();

            ctx.DesingCorrelatedOutputs(typeof(EmailMessage));
        }

        protected override void Validate(IExecuteContext ctx)
        {
            // Only Unique ID is checked here. The three optional inputs fall back to their design
            // defaults or may be left empty.
            ValidateRequiredInput("Unique ID", "Get Email", ctx);
        }
    }
}
