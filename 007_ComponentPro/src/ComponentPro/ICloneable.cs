/*
 * Declares a cloning contract whose Clone method returns a plain object.
 */
using System;

namespace ComponentPro
{
	public interface ICloneable
	{
		object Clone();
	}
}
