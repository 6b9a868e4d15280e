/*
 * Exception that carries only a message and adds no other state.
 */
using System;

namespace ComponentPro.Sftp.Sftp
{
	internal class SftpServerException : Exception
	{
		public SftpServerException(string message)
			:
			base(message)
		{
		}
	}
}
