/*
 * Enumerable over a server's sessions that holds only the server reference. Every GetEnumerator
 * call runs SshServerCore.EnumerateInternal afresh, so each pass reflects the module hosts'
 * current sessions minus closed ones.
 */
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net.Servers
{
	internal class ServerUserListEnumerable : IEnumerable<ServerSession>
	{
		private readonly Core.SshServerCore server;

		public ServerUserListEnumerable(Core.SshServerCore server)
		{
			this.server = server;
		}
		#region IEnumerable<ServerSession> Members

		public IEnumerator<ServerSession> GetEnumerator()
		{
			return server.EnumerateInternal().GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
