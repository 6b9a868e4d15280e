/*
 * Wraps a single value of any type as event data, set once in the constructor and read back
 * through get_Value.
 */
using System;

internal class ValueEventArgs<T>: EventArgs
{
	private readonly T value;

	public ValueEventArgs(T value)
	{
		this.value = value;
	}

	public T get_Value()
	{
		return value;
	}
}
