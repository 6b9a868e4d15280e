/*
 * Runs a line-based ASCII command protocol over TCP that lets one remote client query and drive
 * the instrument's user interface. StartEngine creates a TcpListener and starts a thread on
 * ListenForClients. That thread accepts one client at a time, collects bytes in the shared
 * m_string buffer until a carriage return, splits the command on colons and dispatches on its
 * third field. Handling goes to inherited queries, RaiseControl calls or published events.
 * Replies, and unsolicited frames from EventTrigger, TransportSuppressedMessage and
 * SendRemoteDataOut, all go through the shared clientStream field. BeginRemote registers the two
 * broker publications and EndRemote clears the loop flags, closes the stream and listener, and
 * removes them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.RemoteInterface;

namespace Agilent.Instrumentation.Framework.RemoteInterface
{
    /// <summary>
    /// TCP transport built on RemoteAccessBase. The inherited members (isConnected,
    /// ResponseChanges, ShowNotification, the GetCurrent* queries, GetControlType and RaiseControl)
    /// provide UI state and actions. This class owns the socket, the receive thread and the wire
    /// format. Replies to commands are framed as a newline, the payload and a carriage return.
    /// Event notifications from EventTrigger start directly with a colon and have no leading
    /// newline.
    /// </summary>
    public class RemoteAccess : RemoteAccessBase
    {
        #region delegate
        /// <summary>
        /// The publication name in this attribute is the same literal that the reboot diagnostic
        /// passes to AddPublication just before raising the event. Changing one without the other
        /// would publish and raise under different names.
        /// </summary>
        [EventPublicationAttribute("SWUpdateRemoteAccess.SWupdate")]
        public event EventHandler SWUpdateRemoteAccessEvent;
        /// <summary>
        /// The receive thread raises this with null event arguments after every client session
        /// ends, before it accepts the next client. BeginRemote adds its broker publication and
        /// EndRemote removes it.
        /// </summary>
        public event EventHandler RemoteAccessDisconEvent;
        /// <summary>
        /// The app command raises this and passes the whole colon-split command array inside
        /// ApplicationAccessArgs, so handlers elsewhere can read every field, including the first
        /// two that this class ignores.
        /// </summary>
        public event EventHandler ApplicationRemoteAccessEvent;
        #endregion
        /// <summary>
        /// Port for the listener: 8888 from the parameterless constructor, otherwise the caller's
        /// value. Only StartEngine reads it, when it builds the TcpListener.
        /// </summary>
        private int intListenerPort;
        /// <summary>
        /// Local address to bind, all interfaces by default. StartEngine reads it once when it
        /// creates the listener, so a new value only takes effect if it is set before StartEngine.
        /// </summary>
        public IPAddress ListenAddress { get; set; } = IPAddress.Any;
        /// <summary>
        /// A new listener is created on each StartEngine call. ListenForClients starts it before
        /// each accept and stops it right after, so only one client session exists at a time.
        /// </summary>
        private TcpListener tcpListener;
        /// <summary>
        /// Thread running ListenForClients. It is created as a default foreground thread, so while
        /// it loops it keeps the process alive until EndRemote ends its loops.
        /// </summary>
        private Thread listenThread;
        /// <summary>
        /// Stream of the client currently connected. The receive thread assigns it on each accept.
        /// SendRemoteDataOut, EventTrigger, TransportSuppressedMessage and the command replies all
        /// write through it. It is null until the first client connects, and after a session it
        /// keeps referring to that closed stream until the next accept replaces it.
        /// </summary>
        private NetworkStream clientStream;

        /// <summary>
        /// Despite its name, true keeps the outer loop in ListenForClients running. StartEngine
        /// sets it and EndRemote clears it.
        /// </summary>
        private bool isExit = true;
        /// <summary>
        /// Keeps the inner accept loop running. The outer loop sets it to true on each pass and
        /// EndRemote clears it, so the thread leaves both loops once the session in progress ends.
        /// </summary>
        private bool isLoop = false;

        // for SW update
        private string updatePath = AppSetting.AppRootFolder + "\\\\Cherating";

        // Buffer for the received command
        private string m_string = "";

        #region Constructor
        /// <summary>
        /// Uses the default listening port. Nothing is opened until StartEngine runs.
        /// </summary>
        public RemoteAccess(){
            intListenerPort = 8888;
        }

        /// <summary>
        /// The port is not checked here. A value outside 0 to 65535 makes the TcpListener
        /// constructor inside StartEngine throw on the caller's thread.
        /// </summary>
        public RemoteAccess(int ListeningPortNumber){
            intListenerPort = ListeningPortNumber;
        }


        /// <summary>
        /// Sends replyStr exactly as given, with no newline or carriage-return framing, so the
        /// caller must add any delimiters the client expects. ASCIIEncoding turns any character
        /// above 127 into a question mark.
        /// </summary>
        public override void SendRemoteDataOut(string replyStr)
        {
            byte[] tempSendBytes;
            ASCIIEncoding asen = new ASCIIEncoding();

            // Convert the string to bytes
            tempSendBytes = asen.GetBytes(replyStr);

            // When no client has connected, or the stream reports it cannot write, WriteToClient
            // drops the bytes without any error.
            WriteToClient(clientStream, tempSendBytes);
        }


        //To be used to have a persistent communication
        public override void BeginRemote()
        {
            // The base setup runs first. Then the remote-control and disconnect events are
            // published with the shared broker so handlers outside this class can receive them.
            // The app command and the end of every session invoke those event fields directly.
            base.BeginRemote();
            // Publish Remote Access Request
            CEventBroker.getInstance().AddPublication("ApplicationEvent.RemoteControl", this, ref ApplicationRemoteAccessEvent, HandlerRestriction.Anywhere);
            
            // Publish Remote Access when Disconnected
            CEventBroker.getInstance().AddPublication("RemoteAccess.Disconnected", this, ref RemoteAccessDisconEvent, HandlerRestriction.Anywhere);
        }

        //To be used to end a persistent communication
        public override void EndRemote()
        {
            // The base teardown runs first, then both loop flags are cleared. The flags must be
            // false before the stream and listener are closed, so that when the blocked Read or
            // AcceptTcpClient on the receive thread fails, the loops end instead of accepting
            // again.
            base.EndRemote();

            isExit = false;
            isLoop = false;

            // close stream
            if (clientStream != null)
            {
                // Closing the stream makes a Read blocked on the receive thread fail. The byte
                // loop then catches the error, marks the session disconnected and falls through to
                // the disconnect event.
                clientStream.Close();
            }

            //close Socket here
            tcpListener.Stop(); 

            // Remove Remote Access Request publication
            CEventBroker.getInstance().RemovePublication("ApplicationEvent.RemoteControl", this, ref ApplicationRemoteAccessEvent);

            // Remove Remote Access Disconnect publication
            CEventBroker.getInstance().RemovePublication("RemoteAccess.Disconnected", this, ref RemoteAccessDisconEvent);
        }

        /// <summary>
        /// isExit is reset so the engine can start again after EndRemote. A new listener and a new
        /// thread are created on every call. The listener is not started here: ListenForClients
        /// starts it right before each accept.
        /// </summary>
        public override void StartEngine()
        {
            isExit = true;

            // Binds to ListenAddress and the port fixed in the constructor. The socket only begins
            // to listen when ListenForClients calls Start.
            tcpListener = new TcpListener(ListenAddress, intListenerPort);
            listenThread = new Thread(new ThreadStart(ListenForClients));
            // From here on the receive thread shares clientStream, m_string and the flags with
            // whatever threads call the public methods.
            listenThread.Start();

        }
        
        /// <summary>
        /// Send a message to remote that instrument is processing and unable to process incoming command
        /// </summary>
        public override void TransportSuppressedMessage(string Message)
        {
            // Tells the client the instrument is busy and cannot take the incoming command. The
            // frame is a newline, the literal marker text, the message and a carriage return; for
            // example "Busy" goes out as "\n[0x01]Busy\r". The base handler always runs
            // afterwards, even when there was no client to write to.
            ASCIIEncoding asen = new ASCIIEncoding();
            if (clientStream != null)
            {
                if (clientStream.CanWrite)
                {
                    byte[] tempBytes;
                    // The marker goes in front of the message first, then the newline in front of
                    // both, and the carriage return last. This gives the same
                    // newline-payload-carriage-return frame used for command replies.
                    string tempMessage = "[0x01]" + Message;
                    tempMessage = "\n" + tempMessage;
                    tempMessage += "\r";
                    
                    tempBytes = asen.GetBytes(tempMessage);
                    // Writes directly rather than through WriteToClient, but with the same null
                    // and CanWrite checks, so a missing client silently drops the message.
                    clientStream.Write(tempBytes, 0 , tempBytes.Length);
                }
            }
            // Runs whether or not the message was written.
            base.TransportSuppressedMessage(Message);
        }
        #endregion

        #region ListenForClients
        /// <summary>
        /// Body of the receive thread. The outer loop keeps running while isExit is true and the
        /// inner loop while isLoop is true. Each inner pass accepts one client, reads it byte by
        /// byte until the connection fails or closes, runs a command each time a carriage return
        /// arrives, then closes the client and raises the disconnect event. Any exception that
        /// escapes the per-command handling ends the thread.
        /// </summary>
        private void ListenForClients()
        {
            // Counts read calls since the last outer pass. It is reset only when the outer loop
            // starts again, so it adds up across every session in that pass.
            int totalBytes = 0;
            // temporary variable to hold replyStr
            string tempReplyStr = "";

            // Temporary object to hold the byte[] converted string
            string tempStr = "";

            // Create ASCIIEncoding object
            ASCIIEncoding asen = new ASCIIEncoding();

            // Temporary object to hold the received data
            byte[] tempReplyBytes;

            // Single char array to hold the converted char from the received byte
            char[] recvCharArr = new char[1];

            // This try covers the whole accept loop. A failing AcceptTcpClient, for example after
            // EndRemote stops the listener, lands in the catch at the end and the thread returns.
            try{
                // Reset by StartEngine and cleared by EndRemote; it is checked again only after
                // the inner loop ends.
                while (isExit)
                {
                    // Set again on each outer pass, so the inner loop runs until EndRemote clears
                    // it.
                    isLoop = true;
                    totalBytes = 0;

                    // Each pass handles exactly one client session from accept to close.
                    while (isLoop)
                    {
                        {
                            // listen to connection request from peer
                            tcpListener.Start();

                            // accept pending connection and create a TcpClient
                            TcpClient client = tcpListener.AcceptTcpClient();
                            // Stopping the listener right after the accept means new connection
                            // attempts are refused during a session rather than queued. It is
                            // started again only when this session has closed.
                            tcpListener.Stop();

                            // Keeps the accepted client in a second local. This one is closed
                            // after the byte loop, while the capturescreenshot command reads the
                            // remote endpoint from the original.
                            TcpClient tClient = client;

                            // set NetworkStream variable
                            clientStream = tClient.GetStream();
                            // Marks the session as live and calls the inherited ShowNotification
                            // so the base class can react to the connection state.
                            isConnected = true;
                            ShowNotification();

                            // holds read buffer
                            byte[] msg = new byte[4096];

                            // Loop to receive all the data sent by the cient
                            while (true)
                            {
                                // Reset for every byte, so a failed read leaves it at zero.
                                int bytesRead = 0;

                                // Reads a single byte per call, so the carriage-return delimiter
                                // is seen as soon as it arrives. No partial command is buffered
                                // anywhere except in m_string.
                                try
                                {
                                    // Read the next byte sent by the client and get its size
                                    bytesRead = clientStream.Read(msg, 0, 1);
                                    // Counted after every Read call, including one that returns
                                    // zero bytes at end of stream.
                                    totalBytes++;
                                }
                                catch (Exception e)
                                {
                                    // A read failure, such as the stream being closed by EndRemote
                                    // or the connection being reset, marks the session
                                    // disconnected and turns off response changes. It then calls
                                    // ShowNotification and leaves the byte loop to close the
                                    // client.
                                    isConnected = false;
                                    ResponseChanges = false;
                                    ShowNotification();
                                    break;
                                }

                                // 0 or less indicates that the byte came empty and the socket is disconnected
                                if (bytesRead == 0)
                                {
                                    // Read returns zero only when the peer has closed the
                                    // connection. That is handled the same way as a failed read.
                                    isConnected = false;
                                    ResponseChanges = false;
                                    ShowNotification();
                                    break;
                                }

                                // Convert the byte to single char
                                recvCharArr[0] = System.Convert.ToChar(msg[0]);

                                // Convert the converted char to one character in string
                                tempStr = new string(recvCharArr);
                                // Every byte is appended, including the carriage return that ends
                                // the command. Convert.ToChar maps each byte value from 0 to 255
                                // to the character with the same code. m_string is a field, so
                                // bytes received before a disconnect without a closing carriage
                                // return stay in it and are put in front of the next session's
                                // first command.
                                m_string += tempStr;

                                // Check for delimiter character
                                if (recvCharArr[0] == '\r')
                                {
                                    // Every failure from here on, such as an index past the end of
                                    // the split array or a failed write, is caught below. The
                                    // catch discards the buffered command and keeps the connection
                                    // open without replying.
                                    try{
                                        // Drops the trailing carriage return appended just above.
                                        // For example "x:y:currentmemoryload?\r" becomes
                                        // "x:y:currentmemoryload?".
                                        m_string = m_string.Remove(m_string.Length - 1, 1);
                                        // Splits the command on colons. "x:y:currentmemoryload?"
                                        // gives ["x", "y", "currentmemoryload?"]. Only the third
                                        // field onward is examined, except by the app command,
                                        // which passes the whole array on.
                                        string[] s = m_string.Split(':');

                                        // A command with fewer than three fields gets no reply.
                                        // The buffer is still cleared after this if.
                                        if(s.Length > 2) {
                                            // The keyword is lowercased, so the fixed command
                                            // names match in any case. The default branch below
                                            // still uses the original s[2] for its container
                                            // lookups, and those are case-sensitive.
                                            switch (s[2].ToLower())
                                            {
                                                case "capturescreenshot":
                                                    // Takes the client's address with the port set to
                                                    // 3000. For IPv4 its text form is the address, a
                                                    // colon and 3000, and that text is passed as the
                                                    // only argument to the launched program.
                                                    System.Net.IPEndPoint remoteIpEndPoint = (System.Net.IPEndPoint)client.Client.RemoteEndPoint;
                                                    remoteIpEndPoint.Port = 3000;

                                                    // Starts a program from the application root folder
                                                    // without waiting for it and sends no reply. If the
                                                    // program cannot be started, the exception reaches
                                                    // the command-level catch and the buffer is
                                                    // discarded.
                                                    System.Diagnostics.Process ScreenShotApp = new System.Diagnostics.Process();
                                                    ScreenShotApp.StartInfo.FileName = "\\" + AppSetting.AppRootFolder + "\\CeScreenShot.exe";
                                                    ScreenShotApp.StartInfo.Arguments = remoteIpEndPoint.ToString();
                                                    ScreenShotApp.Start();

                                                    break;

                                                // Sends the inherited memory-load value framed as a
                                                // newline, the value and a carriage return.
                                                case "currentmemoryload?":
                                                    string tmpMemLoad = GetCurrentMemoryLoad;
                                                    tempReplyStr = "\n" + tmpMemLoad;
                                                    tempReplyStr += "\r";

                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                    // Send the data back to the client
                                                    WriteToClient(clientStream, tempReplyBytes);

                                                    // Clears the buffer as soon as the reply is sent.
                                                    // The shared clear after the switch also runs, so
                                                    // this command always starts the next one from an
                                                    // empty buffer.
                                                    m_string = string.Empty;
                                                    tmpMemLoad = null;
                                                    break;

                                                // Same framing as the memory-load query, using the
                                                // inherited available-physical-memory value.
                                                case "currentavailablephysical?":
                                                    string tmpAvailPhy = GetCurrentAvailablePhysicalMemory;
                                                    tempReplyStr = "\n" + tmpAvailPhy;
                                                    tempReplyStr += "\r";

                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                    // Send the data back to the client
                                                    WriteToClient(clientStream, tempReplyBytes);

                                                    m_string = string.Empty;
                                                    tmpAvailPhy = null;
                                                    break;

                                                // Same framing again, using the inherited
                                                // available-virtual-memory value.
                                                case "currentavailablevirtual?":
                                                    string tmpAvailVirtual = GetCurrentAvailableVirtualMemory;
                                                    tempReplyStr = "\n" + tmpAvailVirtual;
                                                    tempReplyStr += "\r";

                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                    // Send the data back to the client
                                                    WriteToClient(clientStream, tempReplyBytes);

                                                    m_string = string.Empty;
                                                    tmpAvailVirtual = null;
                                                    break;

                                                // Turns on ResponseChanges without any reply. Every
                                                // disconnect turns it off again, so a new session
                                                // has to send this command again.
                                                case "enableresponsechanges":
                                                    ResponseChanges = true;
                                                        
                                                    break;

                                                // Turns ResponseChanges off without any reply.
                                                case "disableresponsechanges":
                                                    ResponseChanges = false;
                                                    break;

                                                // Replies with the inherited name of the active
                                                // container, framed like the memory queries.
                                                case "currentactivecontainer?":
                                                    string tmpActiveContainer = GetCurrentActiveContainer;
                                                    tempReplyStr = "\n" + tmpActiveContainer;
                                                    tempReplyStr += "\r";

                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                    // Send the data back to the client
                                                    WriteToClient(clientStream, tempReplyBytes);

                                                    m_string = string.Empty;
                                                    tmpActiveContainer = null;
                                                    break;

                                                // Replies with the number of loaded containers
                                                // followed by each name, every one preceded by a
                                                // pipe. For example ["Main", "Setup"] gives
                                                // "\n2|Main|Setup\r", and an empty list gives
                                                // "\n0\r".
                                                case "currentloadedcontainer?":
                                                    List<string> tmpLstLoadedContainer = null;
                                                    // Any exception while the list is read or formatted,
                                                    // including a null list whose Count is read, is
                                                    // answered with an error acknowledgement instead of
                                                    // leaving the client without a reply.
                                                    try
                                                    {
                                                        tmpLstLoadedContainer = GetCurrentLoadedContainer;

                                                        tempReplyStr = "\n" + tmpLstLoadedContainer.Count;
                                                        foreach (string currentContainer in tmpLstLoadedContainer)
                                                        {
                                                            tempReplyStr += "|" + currentContainer;
                                                        }
                                                        tempReplyStr += "\r";

                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                        // Send the data back to the client
                                                        WriteToClient(clientStream, tempReplyBytes);

                                                        m_string = string.Empty;
                                                        tmpLstLoadedContainer = null;
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // Error reply used throughout this handler when a
                                                        // command names something that is not there or
                                                        // cannot be answered.
                                                        tempReplyStr = "\nACK|ERROR\r";
                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                        // Send the data back to the client
                                                        WriteToClient(clientStream, tempReplyBytes);

                                                        m_string = string.Empty;
                                                        tmpLstLoadedContainer = null;
                                                    }
                                                    break;

                                                // Reads s[3] as an identifier to echo back and s[4]
                                                // as the diagnostic name. A diagnostic command with
                                                // fewer than five fields throws on the index, and
                                                // the command-level catch discards it without a
                                                // reply.
                                                case "diagnostic":                                                        
                                                    Random rand = new Random();
                                                    string errorCode = "";
                                                                                                        
                                                    // Only the reboot diagnostic ends in PASS. Any other
                                                    // name ends in FAIL with an error message chosen at
                                                    // random.
                                                    switch(s[4].ToLower())
                                                    {
                                                        // Publishes the update event under the same name as
                                                        // its attribute and raises it at once with the
                                                        // update folder path. The publication is added again
                                                        // each time this command arrives.
                                                        case "reboot":
                                                            string Event_FWUpdate = "SWUpdateRemoteAccess.SWupdate";
                                                            CEventBroker.getInstance().AddPublication(Event_FWUpdate, this, ref SWUpdateRemoteAccessEvent, HandlerRestriction.Anywhere);
                                                            SWUpdateRemoteAccessEvent(this, new SWUpdateRemoteAccessArgs(updatePath));

                                                            // Suffix for a passing result. It carries its own
                                                            // closing carriage return because the reply is
                                                            // assembled below without one.
                                                            tempReplyStr = "|PASS\r";
                                                            break;
                                                        default:
                                                            // DEFAULT is 23, so rand.Next returns 0 to 22, and
                                                            // only listed codes come up, never the DEFAULT
                                                            // fallback. For example a draw of 9 selects the
                                                            // PROGRAM_RUNNING message. Each message already ends
                                                            // with a carriage return, which closes the reply.
                                                            errorCode = getErrorString(rand.Next(Convert.ToInt32(errorDefinition.DEFAULT))); //returns a value from 0 to 22
                                                            // FAIL suffix followed by the message, which
                                                            // supplies the closing carriage return itself.
                                                            tempReplyStr = "|FAIL|"+errorCode;
                                                            break;
                                                    }

                                                    // Echoes s[3] and s[4] as received. For s[3] = "7"
                                                    // and s[4] = "reboot" the reply is
                                                    // "\nACK|7|reboot|PASS\r".
                                                    string resp = "\nACK|"+ s[3]+ "|" + s[4] + tempReplyStr;
                                                    tempReplyBytes = asen.GetBytes(resp);
                                                    WriteToClient(clientStream, tempReplyBytes);
                                                    m_string = string.Empty;
                                                    break;

                                                // Raises the remote-control event with every
                                                // colon-separated field and sends no reply. What
                                                // happens next depends on the handlers subscribed
                                                // through the broker.
                                                case "app":
                                                    ApplicationRemoteAccessEvent(this, new ApplicationAccessArgs(s));
                                                    m_string = string.Empty;
                                                    break;

                                                // Any other keyword is taken as a container name,
                                                // optionally followed by a space and an action. Only
                                                // the first word of s[2] is looked up among the
                                                // loaded containers; "Main scrollup" checks "Main".
                                                // The lookup uses s[2] as received, so it is
                                                // case-sensitive.
                                                default:
                                                    if (GetCurrentLoadedContainer.Contains(s[2].Split(' ')[0]))
                                                    {
                                                        // A fourth field means a form-level request. Without
                                                        // it, the command is a dialog action handled in the
                                                        // else below.
                                                        if (s.Length > 3)
                                                        {
                                                            // The fixed query names are matched in any case.
                                                            // Anything else is treated as a form name in the
                                                            // default case.
                                                            switch (s[3].ToLower())
                                                            {
                                                                // Lists the controls loaded in the container, framed
                                                                // like the container list: the count, then each name
                                                                // after a pipe. The full s[2] is passed, so this
                                                                // only matches when s[2] is the bare container name.
                                                                case "currentcontrol?":
                                                                    List<string> tmpLstLoadedControl = GetCurrentLoadedControl(s[2]);

                                                                    tempReplyStr = "\n" + tmpLstLoadedControl.Count;
                                                                    foreach (string currentControl in tmpLstLoadedControl)
                                                                    {
                                                                        tempReplyStr += "|" + currentControl;
                                                                    }
                                                                    tempReplyStr += "\r";
                                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                    // Send the data back to the client
                                                                    WriteToClient(clientStream, tempReplyBytes);

                                                                    m_string = string.Empty;
                                                                    tmpLstLoadedControl = null;
                                                                    break;

                                                                // Same format as the control list, but limited to
                                                                // the controls the base reports as visible.
                                                                case "currentvisiblycontrol?":
                                                                    List<string> tmpLstVisibleLoadedControl = GetCurrentVisiblyLoadedControl(s[2]);

                                                                    tempReplyStr = "\n" + tmpLstVisibleLoadedControl.Count;
                                                                    foreach (string currentControl in tmpLstVisibleLoadedControl)
                                                                    {
                                                                        tempReplyStr += "|" + currentControl;
                                                                    }
                                                                    tempReplyStr += "\r";
                                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                    // Send the data back to the client
                                                                    WriteToClient(clientStream, tempReplyBytes);

                                                                    m_string = string.Empty;
                                                                    tmpLstVisibleLoadedControl = null;
                                                                    break;

                                                                // Replies with the name of the container's current
                                                                // form. That name is what the default case below
                                                                // compares with s[3].
                                                                case "currentloadedname?":

                                                                    tempReplyStr = GetCurrentForm(s[2]);
                                                                    tempReplyStr = "\n" + tempReplyStr + "\r";


                                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                    // Send the data back to the client
                                                                    WriteToClient(clientStream, tempReplyBytes);

                                                                    m_string = string.Empty;
                                                                    break;

                                                                // Replies with the inherited current-dialog value.
                                                                // The container named in s[2] only decides whether
                                                                // this branch is reached.
                                                                case "currentloadeddialog?":

                                                                    tempReplyStr = GetCurrentLoadedDialog;
                                                                    tempReplyStr = "\n" + tempReplyStr + "\r";


                                                                    tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                    // Send the data back to the client
                                                                    WriteToClient(clientStream, tempReplyBytes);

                                                                    m_string = string.Empty;
                                                                    break;

                                                                // s[3] must exactly match the container's current
                                                                // form, including case, or the client gets an error
                                                                // acknowledgement. For example "x:y:Main:Form1:btn1
                                                                // mouse" is acted on only while Form1 is the current
                                                                // form of Main.
                                                                default:


                                                                    // Loaded Form
                                                                    if (s[3] == GetCurrentForm(s[2]))
                                                                    {
                                                                        // Without a fifth field a matching form gets no
                                                                        // reply at all.
                                                                        if (s.Length > 4)
                                                                        {
                                                                            // A space in s[4] marks a control action such as
                                                                            // "btn1 mouse". Without a space, s[4] names a
                                                                            // control and s[5] holds a property query.
                                                                            if (s[4].IndexOf(" ") != -1)
                                                                            {
                                                                                string[] mothodAndEvents;
                                                                                int eventIndex = 0;

                                                                                // When "event" appears, s[4] is split at that
                                                                                // position, and the character just before it is
                                                                                // dropped as the separator. "btn1 event|click|7"
                                                                                // gives ["btn1", "event|click|7"]. If s[4] begins
                                                                                // with "event", the length of the first substring is
                                                                                // -1 and it throws, which the command-level catch
                                                                                // absorbs.
                                                                                if ((eventIndex = s[4].IndexOf("event")) != -1)
                                                                                {
                                                                                    mothodAndEvents = new string[2];
                                                                                    mothodAndEvents[0] = s[4].Substring(0, eventIndex - 1);
                                                                                    mothodAndEvents[1] = s[4].Substring(eventIndex);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Otherwise s[4] is split on spaces: "list1
                                                                                    // scrollup|3" gives ["list1", "scrollup|3"]. Only
                                                                                    // the first two parts are used if there are more.
                                                                                    mothodAndEvents = s[4].Split(' ');
                                                                                }

                                                                                if (mothodAndEvents.Length > 1)
                                                                                {
                                                                                    // The action is carried out only on a control
                                                                                    // currently loaded in the container. An unknown
                                                                                    // control gets no reply.
                                                                                    if (GetCurrentLoadedControl(s[2]).Contains(mothodAndEvents[0]))
                                                                                    {
                                                                                        // A pipe in the action part carries an argument for
                                                                                        // RaiseControl and, optionally, a tag to echo back.
                                                                                        // "scrollup|3" gives ["scrollup", "3"].
                                                                                        string[] eventRemoteData = mothodAndEvents[1].Split('|');
                                                                                        if (eventRemoteData.Length > 1)
                                                                                        {
                                                                                            // On the "event" path the first piece always starts
                                                                                            // with "event". The mouse and scroll cases are
                                                                                            // reached through the space split, where the action
                                                                                            // word comes first.
                                                                                            switch (eventRemoteData[0].ToLower())
                                                                                            {
                                                                                                case "event":
                                                                                                    {
                                                                                                        // For "btn1 event|click|7" this raises the Event
                                                                                                        // action on btn1 with "click" as its argument.
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Event, (Object)eventRemoteData[1]);
                                                                                                        // A third piece is echoed as a tag so the client can
                                                                                                        // match the acknowledgement to its request. The
                                                                                                        // command above is answered "\nACK|7|OK\r", and one
                                                                                                        // without a tag gets "\nACK|OK\r".
                                                                                                        if (eventRemoteData.Length > 2)
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|" + eventRemoteData[2] + "|OK\r";
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|OK\r";
                                                                                                        }
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "mouse":
                                                                                                    {
                                                                                                        // Same as the event case, but uses the Mouse access
                                                                                                        // method with the piece after the first pipe as its
                                                                                                        // argument.
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Mouse, (Object)eventRemoteData[1]);
                                                                                                        if (eventRemoteData.Length > 2)
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|" + eventRemoteData[2] + "|OK\r";
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|OK\r";
                                                                                                        }
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrollup":
                                                                                                    {
                                                                                                        // The four scroll cases differ only in the direction
                                                                                                        // passed to RaiseControl. "list1 scrollup|3" raises
                                                                                                        // Up on list1 with "3" and is answered "\nACK|OK\r".
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Up, (Object)eventRemoteData[1]);
                                                                                                        if (eventRemoteData.Length > 2)
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|" + eventRemoteData[2] + "|OK\r";
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|OK\r";
                                                                                                        }
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrolldown":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Down, (Object)eventRemoteData[1]);
                                                                                                        if (eventRemoteData.Length > 2)
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|" + eventRemoteData[2] + "|OK\r";
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|OK\r";
                                                                                                        }
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrollleft":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Left, (Object)eventRemoteData[1]);
                                                                                                        if (eventRemoteData.Length > 2)
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|" + eventRemoteData[2] + "|OK\r";
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|OK\r";
                                                                                                        }
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrollright":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Right, (Object)eventRemoteData[1]);
                                                                                                        if (eventRemoteData.Length > 2)
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|" + eventRemoteData[2] + "|OK\r";
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            tempReplyStr = "\nACK|OK\r";
                                                                                                        }
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Without a pipe the action carries no argument, and
                                                                                            // RaiseControl receives null. The precision scroll
                                                                                            // actions exist only on this path, so an argument
                                                                                            // cannot be sent with them.
                                                                                            switch (mothodAndEvents[1].ToLower())
                                                                                            {
                                                                                                case "event":
                                                                                                    {
                                                                                                        // The acknowledgement never carries a tag here,
                                                                                                        // since without a pipe there is nowhere to put one.
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Event, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "mouse":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Mouse, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrollup":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Up, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrolldown":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Down, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrollleft":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Left, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "scrollright":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Right, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "precisionscrollup":
                                                                                                    {
                                                                                                        // The precision cases mirror the plain scroll cases
                                                                                                        // above, each passing its Precision_ access method.
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Precision_Up, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "precisionscrolldown":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Precision_Down, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "precisionscrollleft":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Precision_Left, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                                case "precisionscrollright":
                                                                                                    {
                                                                                                        RaiseControl(s[2], mothodAndEvents[0], AccessMethod.Precision_Right, null);
                                                                                                        tempReplyStr = "\nACK|OK\r";
                                                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                                        // Send the data back to the client
                                                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                                                        m_string = string.Empty;
                                                                                                    }
                                                                                                    break;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            else
                                                                            {

                                                                                // s[4] names the control and s[5] the property being
                                                                                // asked for, for example
                                                                                // "x:y:Main:Form1:lbl1:maintext?". The control name
                                                                                // is handed to GetControlType unchecked, so what an
                                                                                // unknown name returns depends on the base class.
                                                                                if (s.Length > 5)
                                                                                {
                                                                                    string tempControlType = string.Empty;
                                                                                    string tempControlResult = string.Empty;

                                                                                    switch (s[5].ToLower())
                                                                                    {
                                                                                        case "gettag?":
                                                                                            // Returns the control's tag value with the usual
                                                                                            // newline and carriage-return framing, built with
                                                                                            // string.Format instead of concatenation.
                                                                                            tempReplyStr = string.Format("\n{0}\r", GetControlType(s[2], s[4], "tag"));
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;

                                                                                        case "gettype?":
                                                                                            // Each of these queries passes the keyword without
                                                                                            // its question mark as the property name and replies
                                                                                            // with the value framed in a newline and a carriage
                                                                                            // return.
                                                                                            tempControlType = GetControlType(s[2], s[4], "gettype");
                                                                                            tempReplyStr = "\n" + tempControlType + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;
                                                                                        case "maintext?":
                                                                                            tempControlType = GetControlType(s[2], s[4], "maintext");
                                                                                            tempReplyStr = "\n" + tempControlType + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;

                                                                                        case "subtext1?":
                                                                                            tempControlType = GetControlType(s[2], s[4], "subtext1");
                                                                                            tempReplyStr = "\n" + tempControlType + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;

                                                                                        case "subtext2?":
                                                                                            tempControlType = GetControlType(s[2], s[4], "subtext2");
                                                                                            tempReplyStr = "\n" + tempControlType + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;

                                                                                        case "backcolor?":
                                                                                            tempControlType = GetControlType(s[2], s[4], "backcolor");
                                                                                            tempReplyStr = "\n" + tempControlType + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;

                                                                                        case "visible?":
                                                                                            tempControlType = GetControlType(s[2], s[4], "visible");
                                                                                            tempReplyStr = "\n" + tempControlType + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;

                                                                                        case "enable?":
                                                                                            tempControlType = GetControlType(s[2], s[4], "enable");
                                                                                            tempReplyStr = "\n" + tempControlType + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;

                                                                                        case "getinfo?":
                                                                                            // Builds one pipe-separated line: the control name,
                                                                                            // then Enable and Visible, then fields that depend
                                                                                            // on the control type. A checkbox gives something
                                                                                            // like "chk1|Enable:<e>|Visible:<v>|IsChecked:<c>".
                                                                                            string controlType = GetControlType(s[2], s[4], "gettype");

                                                                                            tempControlResult = s[4] + "|";

                                                                                            string tempEnable = GetControlType(s[2], s[4], "enable");

                                                                                            tempControlResult += "Enable:" + tempEnable + "|";

                                                                                            string tempVisible = GetControlType(s[2], s[4], "visible");

                                                                                            tempControlResult += "Visible:" + tempVisible + "|";

                                                                                            // The type names must match exactly. Types not
                                                                                            // listed here get only the name, Enable and Visible.
                                                                                            switch(controlType)
                                                                                            {
                                                                                                case "UITextBox":

                                                                                                    string tempMainText = GetControlType(s[2], s[4], "maintext");

                                                                                                    tempControlResult += "Text:" + tempMainText + "|";

                                                                                                    break;

                                                                                                case "UILayer":

                                                                                                    string tempLayerText = GetControlType(s[2], s[4], "maintext");

                                                                                                    tempControlResult += "Text:" + tempLayerText + "|";

                                                                                                    string tempLayerImagePath = GetControlType(s[2], s[4], "image_name");

                                                                                                    tempControlResult += "ImageName:" + tempLayerImagePath + "|";

                                                                                                    string tempLayerHide = GetControlType(s[2], s[4], "hide");

                                                                                                    tempControlResult += "Hide:" + tempLayerHide + "|";

                                                                                                    break;

                                                                                                case "UIButton":

                                                                                                    string tempImagePath = GetControlType(s[2], s[4], "image_name");

                                                                                                    tempControlResult += "ImageName:" + tempImagePath + "|";

                                                                                                    string tempMainText1 = GetControlType(s[2], s[4], "maintext");

                                                                                                    tempControlResult += "Text:" + tempMainText1 + "|";

                                                                                                    break;

                                                                                                case "UICheckBox":
                                                                                                    {
                                                                                                        string tempIschecked = GetControlType(s[2], s[4], "isChecked");

                                                                                                        tempControlResult += "IsChecked:" + tempIschecked + "|";
                                                                                                    }
                                                                                                    break;

                                                                                                case "UIComboBox":

                                                                                                    // Combo boxes report the selected item as Text,
                                                                                                    // along with the item count and the item string
                                                                                                    // returned by the base class.
                                                                                                    string tempSelectedItemCollection = GetControlType(s[2], s[4], "selectedItem");
                                                                                                    tempControlResult += "Text:" + tempSelectedItemCollection + "|";

                                                                                                    string tempItemCount = GetControlType(s[2], s[4], "itemCount");
                                                                                                    tempControlResult += "ItemCount:" + tempItemCount + "|";

                                                                                                    string tempItems = GetControlType(s[2], s[4], "cb_itemsStr");
                                                                                                    tempControlResult += "Items:" + tempItems + "|";

                                                                                                    break;

                                                                                                case "UIFileExplorer":
                                                                                                    // File explorers report a file count and the file
                                                                                                    // items under the FileName label.
                                                                                                    string tempFileCount = GetControlType(s[2], s[4], "fileCount");

                                                                                                    tempControlResult += "FileCount:" + tempFileCount + "|";

                                                                                                    string tempFileItemCollection = GetControlType(s[2], s[4], "file_items");

                                                                                                    tempControlResult += "FileName:" + tempFileItemCollection + "|";

                                                                                                    break;

                                                                                                case "UIScrollListBox":
                                                                                                    // Scroll list boxes report a selected item, a file
                                                                                                    // count and the file items, each read through
                                                                                                    // GetControlType.
                                                                                                    string tempSelectedItemCollection2 = GetControlType(s[2], s[4], "selectedItem");
                                                                                                    tempControlResult += "Text:" + tempSelectedItemCollection2 + "|";

                                                                                                    string tempFileCount2 = GetControlType(s[2], s[4], "fileCount");

                                                                                                    tempControlResult += "FileCount:" + tempFileCount2 + "|";

                                                                                                    string tempFileItemCollection2 = GetControlType(s[2], s[4], "file_items");

                                                                                                    tempControlResult += "FileName:" + tempFileItemCollection2 + "|";

                                                                                                    break;

                                                                                                case "UIGridView":
                                                                                                    // Unlike the other types, grid views replace the
                                                                                                    // whole result with the base class's grid
                                                                                                    // description, so the name, Enable and Visible
                                                                                                    // fields built above are dropped.
                                                                                                    string tempGridViewInfo = GetControlType(s[2], s[4], "gridviewInfo");
                                                                                                    
                                                                                                    tempControlResult = tempGridViewInfo + "|";
                                                                                                    break;

                                                                                                case "UIThermalProfile":
                                                                                                    // Thermal profiles also replace the result, in the
                                                                                                    // same way as grid views.
                                                                                                    string tempThermalProfileInfo = GetControlType(s[2], s[4], "thermalProfileInfo");

                                                                                                    tempControlResult = tempThermalProfileInfo + "|";
                                                                                                    break;

                                                                                                case "UIRadioButton":
                                                                                                    {
                                                                                                        string tempIschecked = GetControlType(s[2], s[4], "isChecked");

                                                                                                        tempControlResult += "IsChecked:" + tempIschecked + "|";
                                                                                                    }
                                                                                                    break;

                                                                                                case "UIRectangleRadioButton":
                                                                                                    {
                                                                                                        string tempIschecked = GetControlType(s[2], s[4], "isChecked");

                                                                                                        tempControlResult += "IsChecked:" + tempIschecked + "|";
                                                                                                    }
                                                                                                    break;

                                                                                                case "UIScrollTable":
                                                                                                    // Scroll tables use the same file-count and
                                                                                                    // file-item properties as the file explorer, but
                                                                                                    // label them ItemCount and ItemName.
                                                                                                    string tempFileCount3 = GetControlType(s[2], s[4], "fileCount");

                                                                                                    tempControlResult += "ItemCount:" + tempFileCount3 + "|";

                                                                                                    string tempFileItemCollection3 = GetControlType(s[2], s[4], "file_items");

                                                                                                    tempControlResult += "ItemName:" + tempFileItemCollection3 + "|";

                                                                                                    break;
                                                                                            }

                                                                                            // Removes every trailing pipe, not just the one
                                                                                            // appended last, so a final value that itself ends
                                                                                            // in pipes loses them as well.
                                                                                            string tempStr2 = tempControlResult.TrimEnd('|');

                                                                                            tempReplyStr = "\n" + tempStr2 + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;
                                                                                        // A null file list is sent as an empty payload,
                                                                                        // giving "\n\r".
                                                                                        case "getfilelist?":
                                                                                            tempControlResult = GetControlType(s[2], s[4], "file_items");
                                                                                            tempReplyStr = (tempControlResult == null) ? "" : tempControlResult;
                                                                                            tempReplyStr = "\n" + tempReplyStr + "\r";
                                                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                                            WriteToClient(clientStream, tempReplyBytes);

                                                                                            break;
                                                                                        // An unknown property keyword gets no reply.
                                                                                        default:
                                                                                            break;
                                                                                    }
                                                                                }
                                                                            }


                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Sent when s[3] is not the container's current
                                                                        // form.
                                                                        tempReplyStr = "\nACK|ERROR\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        // Send the data back to the client
                                                                        WriteToClient(clientStream, tempReplyBytes);
                                                                    }
                                                                    break;

                                                            }

                                                        }

                                                        // Loaded Dialog
                                                        else
                                                        {
                                                            // With only three fields, s[2] holds the container
                                                            // and the action separated by a space: "Dialog1
                                                            // scrollup" raises Up on Dialog1 with no control and
                                                            // no argument. The action word is not lowercased
                                                            // here, so only exact lower-case names match. A
                                                            // keyword with no space throws on the index and the
                                                            // command-level catch absorbs it without a reply.
                                                            switch (s[2].Split(' ')[1])
                                                            {
                                                                case "scrollup":
                                                                    {
                                                                        RaiseControl(s[2].Split(' ')[0], null, AccessMethod.Up, null);
                                                                        tempReplyStr = "\nACK|OK\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        // Send the data back to the client
                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        m_string = string.Empty;
                                                                    }
                                                                    break;
                                                                case "scrolldown":
                                                                    {
                                                                        RaiseControl(s[2].Split(' ')[0], null, AccessMethod.Down, null);
                                                                        tempReplyStr = "\nACK|OK\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        // Send the data back to the client
                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        m_string = string.Empty;
                                                                    }
                                                                    break;
                                                                case "scrollleft":
                                                                    {
                                                                        RaiseControl(s[2].Split(' ')[0], null, AccessMethod.Left, null);
                                                                        tempReplyStr = "\nACK|OK\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        // Send the data back to the client
                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        m_string = string.Empty;
                                                                    }
                                                                    break;
                                                                case "scrollright":
                                                                    {
                                                                        RaiseControl(s[2].Split(' ')[0], null, AccessMethod.Right, null);
                                                                        tempReplyStr = "\nACK|OK\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        // Send the data back to the client
                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        m_string = string.Empty;
                                                                    }
                                                                    break;
                                                            }
                                                        }
                                                        // At this level it should be a singleton panel
                                                    }
                                                    else if (GetAllContainer.Contains(s[2]))
                                                    {
                                                        // A container that is known but not loaded can only
                                                        // be queried if the base class reports it as a
                                                        // singleton panel. s[3] is not checked here, so any
                                                        // value works as a placeholder, but s[4] and s[5]
                                                        // still name the control and the property.
                                                        if (isSingletonPanel(s[2]))
                                                        {
                                                            // Offers a subset of the form-level property
                                                            // queries; tag, info and file-list requests are not
                                                            // handled here and get no reply.
                                                            if (s.Length > 5)
                                                            {
                                                                string tempControlType = string.Empty;

                                                                switch (s[5].ToLower())
                                                                {
                                                                    case "gettype?":
                                                                        tempControlType = GetControlType(s[2], s[4], "gettype");
                                                                        tempReplyStr = "\n" + tempControlType + "\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        break;

                                                                    case "maintext?":
                                                                        tempControlType = GetControlType(s[2], s[4], "maintext");
                                                                        tempReplyStr = "\n" + tempControlType + "\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        break;

                                                                    case "subtext1?":
                                                                        tempControlType = GetControlType(s[2], s[4], "subtext1");
                                                                        tempReplyStr = "\n" + tempControlType + "\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        break;

                                                                    case "subtext2?":
                                                                        tempControlType = GetControlType(s[2], s[4], "subtext2");
                                                                        tempReplyStr = "\n" + tempControlType + "\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        break;

                                                                    case "backcolor?":
                                                                        tempControlType = GetControlType(s[2], s[4], "backcolor");
                                                                        tempReplyStr = "\n" + tempControlType + "\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        break;

                                                                    case "visible?":
                                                                        tempControlType = GetControlType(s[2], s[4], "visible");
                                                                        tempReplyStr = "\n" + tempControlType + "\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        break;

                                                                    case "enable?":
                                                                        tempControlType = GetControlType(s[2], s[4], "enable");
                                                                        tempReplyStr = "\n" + tempControlType + "\r";
                                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                                        WriteToClient(clientStream, tempReplyBytes);

                                                                        break;

                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Known containers that are not singleton panels
                                                            // cannot be queried while unloaded.
                                                            tempReplyStr = "\nACK|ERROR\r";
                                                            tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                            // Send the data back to the client
                                                            WriteToClient(clientStream, tempReplyBytes);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Sent when the keyword matches neither a loaded
                                                        // container nor any container known to the base
                                                        // class.
                                                        tempReplyStr = "\nACK|ERROR\r";
                                                        tempReplyBytes = asen.GetBytes(tempReplyStr);

                                                        // Send the data back to the client
                                                        WriteToClient(clientStream, tempReplyBytes);
                                                    }
                                                    break;
                                            }
                                        }
                                        // Every command that reaches this point clears the buffer,
                                        // whichever branch handled it and whether or not it sent a
                                        // reply.
                                        m_string = string.Empty;
                                        s = null;
                                    }
                                    catch
                                    {
                                        // Drops the command that failed so the next carriage
                                        // return starts from an empty buffer. The session carries
                                        // on.
                                        m_string = string.Empty;
                                    }
                                }
                            }

                            // close the client and notify the disconnection
                            tClient.Close();
                            // Runs after every session, however it ended. The disconnect event
                            // fires before the inner loop checks isLoop and either accepts the
                            // next client or stops.
                            isConnected = false;
                            RemoteAccessDisconEvent(this, null);
                        }
                    }
                }

            }
            catch (Exception e){
                // The message is only stored in a local, so the thread ends without reporting the
                // error. Another StartEngine call is needed to listen again.
                string temp = e.Message;
            }
        }

        #endregion

        /// <summary>
        /// Maps an index to a message through errorDefinition. Casting an int to an enum never
        /// throws, so any value outside 0 to 22, including DEFAULT, falls through to the
        /// undefined-error text. For example 9 gives the program-running message.
        /// </summary>
        private static string getErrorString(int errorID)
        {
            string errorAck;

            switch ((errorDefinition)errorID)
            {
                case errorDefinition.MEMORY_ALLOC_FAIL:
                    errorAck = "Please restart cycler. Memory allocation failed. Please call Agilent for service. (err code: 001)\r";
                    break;
                case errorDefinition.FILE_NOT_EXIST:
                    errorAck = "File does not exist. (err code: 002)\r";
                    break;
                case errorDefinition.FILE_ERROR:
                    errorAck = "Invalid file or file format. (err code: 003)\r";
                    break;
                case errorDefinition.PROGRAM_ERROR:
                    errorAck = "Please restart cycler. Fail to start or execute a program. Please call Agilent for service. (err code: 004)\r";
                    break;
                case errorDefinition.THERMAL_BLOCK_ERROR:
                    errorAck = "Please restart cycler. Unknown or unsupported thermal reaction module. Please call Agilent for service. (err code: 005)\r";
                    break;
                case errorDefinition.LAB_REPORT_ERROR:
                    errorAck = "Error encountered for lab report. (err code: 006)\r";
                    break;
                case errorDefinition.LIBRARY_ERROR:
                    errorAck = "Please restart cycler. Library/DLL was missing or failed to load. Please call Agilent for service. (err code: 007)\r";
                    break;
                case errorDefinition.THERMAL_BLOCK_NOT_FOUND:
                    errorAck = "Please restart cycler. Thermal reaction module not found. Please call Agilent for service. (err code: 008)\r";
                    break;
                case errorDefinition.EEPROM_READ_FAIL:
                    errorAck = "Please restart cycler. Unable to read thermal reaction module header. Please call Agilent for service. (err code: 009)\r";
                    break;
                case errorDefinition.PROGRAM_RUNNING:
                    errorAck = "A program is running now. Please stop it before running another program. (err code: 010)\r";
                    break;
                case errorDefinition.THERMAL_BLOCK_NOT_ATTACH:
                    errorAck = "Thermal block is not detected. Please turn off the power before installing thermal block. (err code: 011)\r";
                    break;
                case errorDefinition.THERMAL_BLOCK_HOT_PLUG:
                    errorAck = "Thermal block is not installed properly or installation is done without turning off the power. (err code: 012)\r";
                    break;
                case errorDefinition.STEP_TIMED_OUT:
                    errorAck = "Please restart cycler. Unable to reach set temperature. Please call Agilent for service. (err code: 013)\r";
                    break;
                // The code inside each message text is separate from the enum value: PELTIER_OOR
                // is 13 in errorDefinition.
                case errorDefinition.PELTIER_OOR:
                    errorAck = "Please restart cycler. Thermal block temperature out of range. Please call Agilent for service. (err code: 128)\r";
                    break;
                case errorDefinition.PELTIER_NAN:
                    errorAck = "Thermal block sensors failed. Please call Agilent for service. (err code: 129)\r";
                    break;
                case errorDefinition.HOTTOP_OOR:
                    errorAck = "Please restart cycler. Hot top temperature out of range. Please call Agilent for service. (err code: 130)\r";
                    break;
                case errorDefinition.HOTTOP_NAN:
                    errorAck = "Hot top sensor failed. Please call Agilent for service. (err code: 131)\r";
                    break;
                case errorDefinition.HEATSINK_OOR:
                    errorAck = "Please restart cycler. Heatsink temperature out of range. Please call Agilent for service. (err code: 132)\r";
                    break;
                case errorDefinition.HEATSINK_NAN:
                    errorAck = "Heatsink sensor failed. Please call Agilent for service. (err code: 133)\r";
                    break;
                case errorDefinition.HOTTOP_RAMP_SLOW:
                    errorAck = "Slow gradient on hot top. Please call Agilent for service. (err code: 134)\r";
                    break;
                case errorDefinition.HOTTOP_INACCURATE:
                    errorAck = "Hot Top unable to reach temperature. Please call Agilent for service. (err code: 135)\r";
                    break;
                case errorDefinition.DIAG_NOT_EXECUTED:
                    errorAck = "Please restart cycler. Unable to run self diagnostic. Please call Agilent for service. (err code: 136)\r";
                    break;
                case errorDefinition.STEP_TEMP_INACCURATE:
                    errorAck = "Please restart cycler. Unable to reach set temperature. Please call Agilent for service. (err code: 137)\r";
                    break;
                // DEFAULT and every unlisted value share the fallback message.
                case errorDefinition.DEFAULT:
                default:
                    errorAck = "Please restart cycler. Undefined error. Please call Agilent for service. (err code: 000)\r";
                    break;
            }

            // The returned text always ends with a carriage return, which ends the diagnostic
            // reply it is appended to.
            return errorAck;
        }

        #region Event To Raise
        /// <summary>
        /// Turns a base-class UI change notification into an unsolicited frame of the form
        /// ":remote:event:&lt;kind&gt;:&lt;Data&gt;\r". Several trigger types share a kind; for
        /// example Text with Data "lbl1" goes out as ":remote:event:text:lbl1\r". This frame has no
        /// leading newline. The base handler always runs afterwards.
        /// </summary>
        public override void EventTrigger(TriggerType Type, string Data)
        {
            // Stays empty for trigger types not listed below, and then nothing is sent.
            string triggerRemote = string.Empty;
            // Create ASCIIEncoding object
            ASCIIEncoding asen = new ASCIIEncoding();

            switch (Type)
            {
                case TriggerType.Container:
                    triggerRemote = ":remote:event:container:" + Data + "\r";
                    break;
                case TriggerType.Enabled:
                    triggerRemote = ":remote:event:enabled:" + Data + "\r";
                    break;
                case TriggerType.Form:
                    triggerRemote = ":remote:event:form:" + Data + "\r";
                    break;
                // Text, label text and the payload event all go out under the text kind.
                case TriggerType.Text:
                case TriggerType.LabelText:
                case TriggerType.UItemp_eventWithPayload:
                    triggerRemote = ":remote:event:text:" + Data + "\r";
                    break;
                // All the visibility-related trigger types, including PropertyChange, go out under
                // the visible kind.
                case TriggerType.Visible:
                case TriggerType.VisibleChanged:
                case TriggerType.visiblechange:
                case TriggerType.PropertyChange:
                case TriggerType.UIControlVisible:
                case TriggerType.UIVisibilityChange:
                case TriggerType.LabelVisibility:
                case TriggerType.VisibilityChange_UIControl:
                case TriggerType.UItemp_eventVisibility:
                    triggerRemote = ":remote:event:visible:" + Data + "\r";
                    break;
                case TriggerType.SelectedIndex:
                    triggerRemote = ":remote:event:selectedindex:" + Data + "\r";
                    break;
                // CheckedChanged and PropertyChange_UIControl share the checkchanged kind.
                case TriggerType.CheckedChanged:
                case TriggerType.PropertyChange_UIControl:
                    triggerRemote = ":remote:event:checkchanged:" + Data + "\r";
                    break;
                // Radio changes, radio-button triggers and ValueChanged share the radiochanged
                // kind.
                case TriggerType.RadioChanged:
                case TriggerType.UIRadioButton:
                case TriggerType.ValueChanged:
                    triggerRemote = ":remote:event:radiochanged:" + Data + "\r";
                    break;
                // Background-colour changes, the layer event and the changed event share the
                // backcolorchanged kind.
                case TriggerType.BackColor:
                case TriggerType.backgroundColorchange:
                case TriggerType.LabelBackColor:
                case TriggerType.UILayerEvent:
                case TriggerType.UItemp_eventChanged:
                    triggerRemote = ":remote:event:backcolorchanged:" + Data + "\r";
                    break;
            }

            // Unmapped triggers are not sent, and neither are triggers that arrive while no client
            // stream exists, which WriteToClient drops.
            if (triggerRemote != string.Empty)
            {
                byte[] tempReplyBytes = asen.GetBytes(triggerRemote);

                // Send the data back to the client
                WriteToClient(clientStream, tempReplyBytes);
            }

            // Runs for every trigger type, mapped or not.
            base.EventTrigger(Type, Data);
        }
        #endregion

        #region Close Socket
        /// <summary>
        /// Stops the listener and ignores any exception, such as the listener not having been
        /// created yet.
        /// </summary>
        private void CloseSocket()
        {
            try
            {
                tcpListener.Stop();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Single write path for replies and notifications. A null stream or one that cannot be
        /// written is skipped without error. Errors from Write on a broken connection reach the
        /// caller; on the receive thread that is the command-level catch.
        /// </summary>
        private void WriteToClient(NetworkStream s, byte[] arrData)
        {
            if (s != null)
            {
                if (s.CanWrite)
                {
                    // Writes the whole array in one call, which returns once the bytes are handed
                    // to the socket. The receive thread and the public senders can call this at
                    // the same time.
                    s.Write(arrData, 0, arrData.Length);
                }
            }
        }
        #endregion

        /// <summary>
        /// Indexes for getErrorString. The values run 0 to 22 without gaps, and DEFAULT at 23 is
        /// the exclusive bound for the random draw in the diagnostic command.
        /// </summary>
        private enum errorDefinition : int
        {
            MEMORY_ALLOC_FAIL = 0,
            FILE_NOT_EXIST = 1,
            FILE_ERROR = 2,
            PROGRAM_ERROR = 3,
            THERMAL_BLOCK_ERROR = 4,
            LAB_REPORT_ERROR = 5,
            LIBRARY_ERROR = 6,
            THERMAL_BLOCK_NOT_FOUND = 7,
            EEPROM_READ_FAIL = 8,
            PROGRAM_RUNNING = 9,
            THERMAL_BLOCK_NOT_ATTACH = 10,
            THERMAL_BLOCK_HOT_PLUG = 11,
            STEP_TIMED_OUT = 12,
            PELTIER_OOR = 13,
            PELTIER_NAN = 14,
            HOTTOP_OOR = 15,
            HOTTOP_NAN = 16,
            HEATSINK_OOR = 17,
            HEATSINK_NAN = 18,
            HOTTOP_RAMP_SLOW = 19,
            HOTTOP_INACCURATE = 20,
            DIAG_NOT_EXECUTED = 21,
            STEP_TEMP_INACCURATE = 22,
            /// <summary>
            /// Used as the upper bound for rand.Next, so any code added must go before DEFAULT, and
            /// DEFAULT moved up, for it to be chosen.
            /// </summary>
            DEFAULT = 23,
        }
    }
}
