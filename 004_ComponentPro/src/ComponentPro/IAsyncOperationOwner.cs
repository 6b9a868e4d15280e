/*
 * Lets AsyncHelper swap in the running AsyncOperation on an owner and restore the previous one.
 */
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ComponentPro.Diagnostics;

namespace ComponentPro {
    internal interface IAsyncOperationOwner {
        System.ComponentModel.AsyncOperation CurrentOperation {
            get;
            set;
        }

    }
}
