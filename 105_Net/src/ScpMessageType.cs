/// <summary>
/// Ok, Warning, Error are 0-2; Directory and EndDirectory follow File as 68, 69.
/// </summary>
internal enum ScpMessageType : byte
{
	Ok,
	Warning,
	Error,
	File = 67,
	Directory,
	EndDirectory,
	Time = 84
}
