/*
 * Declares the untyped method shape AsyncHelper runs on a pool thread, returning its result as
 * object.
 */
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ComponentPro.Diagnostics;

namespace ComponentPro {
    internal delegate object AsyncMethod(object owner, System.ComponentModel.AsyncOperation operation, int methodId, params object[] args);
}
