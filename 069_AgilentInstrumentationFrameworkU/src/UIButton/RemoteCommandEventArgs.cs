/*
 * Event data that carries two string arguments of a remote command; the constructor stores them
 * through Arg1 and Arg2, and both properties can still be changed afterwards.
 */
using System;

namespace Agilent.Instrumentation.Framework.UI.UIButton
{
    public class RemoteCommandEventArgs : EventArgs
    {
        private string _arg1;
        private string _arg2;

        public string Arg1 { get { return _arg1; } set { _arg1 = value; } }
        public string Arg2 { get { return _arg2; } set { _arg2 = value; } }

        public RemoteCommandEventArgs(string arg1, string arg2)
        {
            Arg1 = arg1;
            Arg2 = arg2;
        }
    }
}
