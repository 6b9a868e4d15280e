/*
 * Signature that SmtpMailboxChecker calls to log each command and reply, always passing false for
 * isInfo.
 */
using System.ComponentModel;

namespace ComponentPro.Net
{
	internal delegate void ValidatorLogCallback(int threadIndex, string message, bool isInfo, AsyncOperation asyncOperation);
}
