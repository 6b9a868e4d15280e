using System;

/// <summary>
/// The command loop of VirtualShell (ShellChannelHandler starts it for a shell request, and with the command of an exec request):
/// the welcome text and a prompt on a terminal, then one command a line until "exit" or the end of input. A command
/// goes to the ShellCommand event first, then to the shell's own echo, env and cd, to scp (ScpCommand) and to the
/// file commands (FileCommandProcess: ls, dir, rm, mv, cp, mkdir, rmdir, passwd).
/// </summary>
internal partial class VirtualShell
{
    private bool exitRequested;

    protected override void Run()
    {
        if (this.name != null)
        {
            base.SetExitCode(this.Execute(this.name));
            return;
        }
        if (this.welcomeMessage != null && base.ConsoleProcessor != null)
        {
            base.WriteLine(this.welcomeMessage, new object[0]);
        }
        while (!this.exitRequested)
        {
            this.WritePrompt();
            string line = base.ReadLine();
            if (line == null)
            {
                break;
            }
            base.SetExitCode(this.Execute(line));
        }
    }

    private int Execute(string line)
    {
        ShellCommandLine command = new ShellCommandLine(line, this.session.EnvironmentVariables, true);
        if (command.Arguments.Count == 0)
        {
            return 0;
        }
        string commandName = command.Arguments[0];
        command.Arguments.RemoveAt(0);
        command.Items.Remove(commandName);
        if (commandName == "exit")
        {
            this.exitRequested = true;
            return 0;
        }
        int exitCode;
        IShellProcess process;
        if (this.fileServer.TryExecuteCommand(this.session, this, commandName, command, out exitCode, out process))
        {
            return process == null ? exitCode : this.session.RunProcess(process);
        }
        switch (commandName)
        {
            case "echo":
                this.Echo(command);
                return 0;
            case "env":
                this.ShowEnvironment(command);
                return 0;
            case "cd":
                return this.ChangeDirectory(command);
            case "scp":
                return this.session.RunProcess(new ScpCommand(this.session, command));
            case "ls":
            case "dir":
            case "rm":
            case "mv":
            case "cp":
            case "mkdir":
            case "rmdir":
            case "passwd":
                return this.session.RunProcess(new FileCommandProcess(this.session, commandName, command));
        }
        base.WriteLine("{0}: command not found", new object[] { commandName });
        return 127;
    }
}
