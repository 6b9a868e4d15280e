/// <summary>
/// Four socket states numbered 0 through 3.
/// </summary>
internal enum SocketState
{
	State0,
	State1,
	State2,
	State3
}
