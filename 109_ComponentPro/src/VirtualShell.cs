/*
 * Text shell over a server session. The constructor reads the host name, shell name, prompt
 * template and welcome text from the file server, with fallbacks, and notes whether SSH_CLIENT
 * starts with WinSCP. WritePrompt fills the prompt with the user, host and a shortened current
 * directory. ShowEnvironment, Echo and ChangeDirectory take parsed command lines and write through
 * the base output, and ChangeDirectory also updates the session directory and returns an exit
 * code.
 */
using System;
using System.IO;
using ComponentPro.Net;
internal partial class VirtualShell : ShellProcess
{
    private readonly string welcomeMessage;
    private readonly IPathProvider pathHelper;
    private readonly string shellName;
    private readonly IShellManager session;
    private bool isWinScpClient;
    private readonly string promptFormat;
    private readonly IFileServer fileServer;
    private readonly string hostName;
    private readonly IServerOperationCore fileSystem;
    private readonly string name;

    public VirtualShell(IShellManager context, string name) : base(context)
    {
        this.session = context;
        this.name = name;
        this.fileServer = context.FileServer;
        this.fileSystem = context.OperationCore;
        this.pathHelper = this.fileSystem.GetPathProvider();
        this.hostName = this.fileServer.GetMessage(ShellMessage.HostName, "localhost");
        this.shellName = this.fileServer.GetMessage(ShellMessage.ShellName, "ComponentPro Virtual Shell");
        // Turns the named placeholders into positional ones, {0} user, {1} host, {2} path, for the
        // string.Format call in WritePrompt.
        this.promptFormat = this.fileServer.GetMessage(ShellMessage.Prompt, "{USERNAME}@{HOSTNAME}:{CURRENTPATH}$ ").Replace("{USERNAME}", "{0}").Replace("{HOSTNAME}", "{1}").Replace("{CURRENTPATH}", "{2}");
        // The help hint is added to the default welcome only when the session supports a help
        // command.
        var help = context.IsCommandSupported("help") ? "\nFor a list of supported commands, type 'help'." : "";
        ShellMessage msgid = (context.IsInteractive ? ShellMessage.InteractiveWelcome : ShellMessage.Welcome);
        this.welcomeMessage = this.fileServer.GetMessage(msgid, string.Format("Welcome to {0}!{1}", new object[]
        {
            this.shellName,
            help
        }));
        // An empty configured message becomes null, so it can be told apart from real text.
        if (this.welcomeMessage == string.Empty)
        {
            this.welcomeMessage = null;
        }
        string text;
        context.EnvironmentVariables.TryGetValue("SSH_CLIENT", out text);
        // Only an SSH_CLIENT value beginning with WinSCP sets the flag; a missing variable leaves
        // text null.
        if (text != null && text.StartsWith("WinSCP"))
        {
            this.isWinScpClient = true;
        }
    }
    private void WritePrompt()
    {
        if (base.ConsoleProcessor != null)
        {
            string value = this.session.CurrentDirectory;
            // Paths longer than 32 chars keep the first 14 and the last 15 around "...", e.g. 40
            // chars becomes 14 + 3 + 15 = 32.
            if (value.Length > 32)
            {
                value = string.Concat(value.Substring(0, 14), "...", value.Substring(value.Length - 15));
            }
            base.Write(this.promptFormat, new object[]
            {
                this.fileServer.User,
                this.hostName,
                value
            });
        }
    }
    private void ShowEnvironment(ShellCommandLine command)
    {
        // With any arguments nothing is printed, so only a bare command lists the variables.
        if (command.Arguments.Count != 0)
        {
            return;
        }
        using (var enumerator = this.session.EnvironmentVariables.Keys.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var text = enumerator.Current;
                base.WriteLine("{0}={1}", new object[]
                {
                    text,
                    this.session.EnvironmentVariables[text]
                });
            }
        }
    }
    private void Echo(ShellCommandLine command)
    {
        for (int i = 0; i < command.Arguments.Count; i++)
        {
            string value = command.Arguments[i];
            // Puts single spaces between arguments only, with no leading or trailing space.
            if (i > 0)
            {
                base.Write(" ", new object[0]);
            }
            base.Write(value, new object[0]);
        }
        base.WriteLine("", new object[0]);
    }
    private int ChangeDirectory(ShellCommandLine command)
    {
        int result;
        try
        {
            string text;
            if (command.Arguments.Count == 0)
            {
                text = this.fileServer.GetHomeDirectory();
            }
            else
            {
                // Relative arguments are resolved against the current directory; with no argument
                // the home directory is used.
                text = this.pathHelper.Combine(this.session.CurrentDirectory, command.Arguments[0]);
            }
            FileItem item = this.fileSystem.GetItem(text);
            if (item != null && item.ItemType == FileItemType.Directory)
            {
                // Combines text with "../" and item.Name, so the last segment comes from the item
                // that GetItem returned rather than from the typed argument.
                this.session.CurrentDirectory = this.pathHelper.Combine(text, string.Concat("../", item.Name));
                result = 0;
            }
            else
            {
                base.WriteLine("cd: No such directory.", new object[0]);
                result = 1;
            }
        }
        catch (Exception ex)
        {
            base.WriteLine(ex.Message, new object[0]);
            // Exceptions give 127, while a missing path or a non-directory gives 1 above.
            result = 127;
        }
        return result;
    }
}
