/*
 * Holds one session's virtual shell. The constructor reads host name, shell name, prompt format
 * and welcome message through the server's c_9c09bef6 and checks the SSH_CLIENT variable. The
 * private helpers write the prompt, print session variables, echo arguments and change the current
 * directory, writing through c_e5c62807 and c_a30b4fc and keeping the current path in the
 * session's CproString1.
 */
using System;

internal class VirtualShell : c_de {
    private readonly string welcomeMessage;
    private readonly c_w pathHelper;
    private readonly string shellName;
    private readonly c_e session;
    private bool isWinScp;
    private readonly string promptFormat;
    private readonly c_br server;
    private readonly string hostName;
    private readonly c_o fileSystem;
    private readonly string command;
    public VirtualShell(c_e session, string command) : base(session) {
        this.session = session;
        this.command = command;
        this.server = session.get_CproIFileServer();
        this.fileSystem = session.get_CproIServerOperationCore();
        this.pathHelper = this.fileSystem.c_76c07223();
        this.hostName = this.server.c_9c09bef6(c_bq.b, "localhost");
        this.shellName = this.server.c_9c09bef6(c_bq.c, "ComponentPro Virtual Shell");
        // The named placeholders become {0}, {1} and {2}, matching WritePrompt's argument order of
        // user, host and path.
        this.promptFormat = this.server.c_9c09bef6(c_bq.f, "{USERNAME}@{HOSTNAME}:{CURRENTPATH}$ ").Replace("{USERNAME}", "{0}").Replace("{HOSTNAME}", "{1}").Replace("{CURRENTPATH}", "{2}");
        // The help hint is added only when session.c_f4e0fce6("help") is true.
        string helpHint = session.c_f4e0fce6("help") ? "\nFor a list of supported commands, type 'help'." : "";
        c_bq messageKey = (c_bq)(session.get_CproBoolean() ? 5 : 7);
        this.welcomeMessage = this.server.c_9c09bef6(messageKey, string.Format("Welcome to {0}!{1}", this.shellName, helpHint));
        // An empty welcome message is stored as null.
        if (this.welcomeMessage == string.Empty) {
            this.welcomeMessage = null;
        }
        string client;
        session.get_CproDictionaryG2().TryGetValue("SSH_CLIENT", out client);
        if (client != null && client.StartsWith("WinSCP")) {
            this.isWinScp = true;
        }
    }
    private void WritePrompt() {
        if (this.get_CproShellConsoleProcessor() != null) {
            string path = this.session.get_CproString1();
            // Paths longer than 32 characters keep the first 14 and the last 15 around "...". For
            // example, a 40-character path becomes exactly 32 characters.
            if (path.Length > 32) {
                path = path.Substring(0, 14) + "..." + path.Substring(path.Length - 15);
            }
            this.c_e5c62807(this.promptFormat, new object[] { this.server.get_User(), this.hostName, path });
        }
    }
    /// <summary>
    /// Prints name=value for each session variable, and only when no arguments are given.
    /// </summary>
    private void PrintEnvironment(c_db arguments) {
        if (arguments.get_CproListG1().Count != 0) {
            return;
        }
        foreach (string name in this.session.get_CproDictionaryG2().Keys) {
            this.c_a30b4fc("{0}={1}", new object[] { name, this.session.get_CproDictionaryG2()[name] });
        }
    }
    /// <summary>
    /// Joins the arguments with single spaces, then calls c_a30b4fc with an empty string.
    /// </summary>
    private void Echo(c_db arguments) {
        for (int index = 0; index < arguments.get_CproListG1().Count; index++) {
            string text = arguments.get_CproListG1()[index];
            if (index > 0) {
                this.c_e5c62807(" ", new object[0]);
            }
            this.c_e5c62807(text, new object[0]);
        }
        this.c_a30b4fc("", new object[0]);
    }
    /// <summary>
    /// Returns 0 on success, 1 when the target is missing or not c_z.b, and 127 when an exception
    /// is caught. With no argument, the target comes from the server's c_47d64447.
    /// </summary>
    private int ChangeDirectory(c_db arguments) {
        try {
            string path;
            if (arguments.get_CproListG1().Count == 0) {
                path = this.server.c_47d64447();
            } else {
                path = this.pathHelper.c_41794192(this.session.get_CproString1(), arguments.get_CproListG1()[0]);
            }
            c_x item = this.fileSystem.c_2b64e712(path);
            if (item != null && item.get_ItemType() == c_z.b) {
                // The stored path is rebuilt from the parent plus the item's own name instead of
                // the text that was typed.
                this.session.set_CproString1(this.pathHelper.c_41794192(path, "../" + item.get_CproString1()));
                return 0;
            }
            this.c_a30b4fc("cd: No such directory.", new object[0]);
            return 1;
        } catch (Exception ex) {
            this.c_a30b4fc(ex.Message, new object[0]);
            return 127;
        }
    }
}
