using System;
using System.ComponentModel;
using ComponentPro.Net.Dns;


namespace ComponentPro.Net.Dns
{
	// Reports the progress of an asynchronous validation.

	internal delegate void SendAsyncOperationProgressChangedEventHandler(int id, String message, bool completed, AsyncOperation asyncOp);
}
