/*
 * Holds a compile-time constant version string in an internal class with no other state.
 */
using System;
using ComponentPro.Mail;
using ComponentPro.Mail.Bounce;

internal sealed class VersionInfo
{
	public const string Version = "6.3.20.60129";
	public VersionInfo()
	{
	}
}
