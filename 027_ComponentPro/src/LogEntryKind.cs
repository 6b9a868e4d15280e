/// <summary>
/// Log entry kinds Info, Command, Response and Proxy, numbered 0 to 3.
/// </summary>
internal enum LogEntryKind
{
	Info,
	Command,
	Response,
	Proxy
}
