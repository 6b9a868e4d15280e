/*
 * These tests run the command server inside the test process, bound to loopback, each on its own
 * port (16220 to 16225) so that tests running side by side do not collide. Each test connects a
 * RemoteClient, sends colon-separated commands and checks the framed replies, the server's flags,
 * or what the server publishes through the CEventBroker singleton. Subscriptions are made before
 * any command is sent, so no publication is missed. Every test ends the server in a finally block,
 * so a failed assertion still frees the port.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.EventBroker;
using Xunit;

namespace Agilent.Instrumentation.Framework.RemoteInterface.Tests
{
    /// <summary>
    /// The command server of 072 in this process, on 127.0.0.1: what it answers that needs no form on screen.
    /// Commands are "a:b:command[:...]" ended by '\r'; replies are "\n...\r".
    /// </summary>
    public class RemoteAccessTests
    {
        private static RemoteAccess Start(int port)
        {
            // ListenAddress is set in the initializer, so it is already in place when the instance
            // is handed to RemoteAccessLoader.Start.
            RemoteAccess remote = new RemoteAccess(port) { ListenAddress = IPAddress.Loopback };
            RemoteAccessLoader.Start(remote);
            return remote;
        }

        [Fact]
        public void MemoryQueriesAreAnsweredWithNumbers()
        {
            RemoteAccess remote = Start(16220);
            try
            {
                // RemoteClient keeps retrying its connection for up to 30 seconds, which covers a
                // server that is still starting.
                using (RemoteClient client = new RemoteClient(16220))
                {
                    // The pattern accepts "\n", then digits, then "\r" and nothing else; for
                    // example, "\n42\r" passes.
                    Assert.Matches(@"^\n\d+\r$", client.Ask("pc:1:currentmemoryload?"));
                    // This command is sent in mixed case and the one above in lower case, and both
                    // are answered.
                    Assert.Matches(@"^\n\d+\r$", client.Ask("pc:1:CurrentAvailablePhysical?"));
                    Assert.Matches(@"^\n\d+\r$", client.Ask("pc:1:currentavailablevirtual?"));
                    Assert.True(remote.isConnected);
                }
            }
            finally { remote.EndRemote(); }
        }

        [Fact]
        public void RebootDiagnosticPassesAndPublishesTheSoftwareUpdate()
        {
            RemoteAccess remote = Start(16221);
            List<string> paths = new List<string>();
            CEventBroker.getInstance().AddSubscription("SWUpdateRemoteAccess.SWupdate", this,
                new EventHandler((s, e) => paths.Add(((SWUpdateRemoteAccessArgs)e).pathName)), null);
            try
            {
                using (RemoteClient client = new RemoteClient(16221))
                {
                    // The reply has no leading '\r'-free framing of its own: "\nACK|<id>|<test>|PASS\r".
                    Assert.Equal("\nACK|7|reboot|PASS\r", client.Ask("pc:1:diagnostic:7:reboot"));
                    string fail = client.Ask("pc:1:diagnostic:8:selftest");
                    Assert.StartsWith("\nACK|8|selftest|FAIL|", fail);
                    Assert.Contains("(err code: ", fail);
                }
                // Only one of the two diagnostics published a software update path.
                Assert.Single(paths);
                Assert.EndsWith("Cherating", paths[0]);
            }
            finally { remote.EndRemote(); }
        }

        [Fact]
        public void AppCommandsReachTheApplicationThroughTheBroker()
        {
            RemoteAccess remote = Start(16222);
            List<string[]> commands = new List<string[]>();
            // The publication arrives on the server's thread, so the test waits on this event
            // rather than reading a reply.
            ManualResetEventSlim got = new ManualResetEventSlim();
            CEventBroker.getInstance().AddSubscription("ApplicationEvent.RemoteControl", this,
                new EventHandler((s, e) => { commands.Add(((ApplicationAccessArgs)e).remoteCmdArr); got.Set(); }), null);
            try
            {
                using (RemoteClient client = new RemoteClient(16222))
                {
                    // Send is used instead of Ask because the test expects no reply to an app
                    // command.
                    client.Send("pc:1:app:run:plate7");
                    Assert.True(got.Wait(10000));
                }
                // The whole command is passed on split at each colon, including the leading "pc"
                // and "1" fields.
                Assert.Equal(new[] { "pc", "1", "app", "run", "plate7" }, commands[0]);
            }
            finally { remote.EndRemote(); }
        }

        [Fact]
        public void UnknownCommandIsAnsweredWithAnErrorAndShortOnesAreIgnored()
        {
            RemoteAccess remote = Start(16223);
            try
            {
                using (RemoteClient client = new RemoteClient(16223))
                {
                    client.Send("hello");                  // fewer than three fields: ignored
                    Assert.Equal("\nACK|ERROR\r", client.Ask("pc:1:nosuchcommand"));
                    client.Send("pc:1:enableresponsechanges");
                    // Commands on one connection are handled in order, so this answered query
                    // shows that the enable command was processed before ResponseChanges is
                    // checked.
                    Assert.Matches(@"^\n\d+\r$", client.Ask("pc:1:currentmemoryload?"));
                    Assert.True(remote.ResponseChanges);
                    client.Send("pc:1:disableresponsechanges");
                    // This reply is read only to wait until the disable command has been handled.
                    client.Ask("pc:1:currentmemoryload?");
                    Assert.False(remote.ResponseChanges);
                }
            }
            finally { remote.EndRemote(); }
        }

        [Fact]
        public void ScreenshotCommandFailsHereWithoutAReply()
        {
            RemoteAccess remote = Start(16224);
            try
            {
                using (RemoteClient client = new RemoteClient(16224))
                {
                    // It starts \<AppRoot>\CeScreenShot.exe, a Windows CE program: the start fails, the
                    // command is dropped and the next one is answered.
                    client.Send("pc:1:capturescreenshot");
                    // A number here shows the server is still reading commands after the dropped
                    // one.
                    Assert.Matches(@"^\n\d+\r$", client.Ask("pc:1:currentmemoryload?"));
                }
            }
            finally { remote.EndRemote(); }
        }

        [Fact]
        public void UiChangesArePushedAndDisconnectIsPublished()
        {
            RemoteAccess remote = Start(16225);
            ManualResetEventSlim disconnected = new ManualResetEventSlim();
            CEventBroker.getInstance().AddSubscription("RemoteAccess.Disconnected", this, new EventHandler((s, e) => disconnected.Set()), null);
            try
            {
                using (RemoteClient client = new RemoteClient(16225))
                {
                    // One answered query makes sure the server holds the connection before events
                    // are pushed to it.
                    client.Ask("pc:1:currentmemoryload?");
                    remote.EventTrigger(TriggerType.Text, "MainScreen:Demo:text1 Hello");
                    // Pushed events have no leading "\n": ":remote:event:", then the kind ("text"
                    // for Text, "checkchanged" for CheckedChanged), then the trigger text, then
                    // "\r".
                    Assert.Equal(":remote:event:text:MainScreen:Demo:text1 Hello\r", client.ReadReply());
                    remote.EventTrigger(TriggerType.CheckedChanged, "MainScreen:Demo:check1 True");
                    Assert.Equal(":remote:event:checkchanged:MainScreen:Demo:check1 True\r", client.ReadReply());
                }
                // Leaving the using block closes the socket; the disconnect is published on the
                // server's side, so the test waits up to 10 seconds for it.
                Assert.True(disconnected.Wait(10000));
                Assert.False(remote.isConnected);
            }
            finally { remote.EndRemote(); }
        }
    }
}
