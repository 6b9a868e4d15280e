/*
 * Kinds of validation-thread notification, numbered from one so that zero matches none of them.
 */
namespace ComponentPro.Net
{
	internal enum ValidationThreadEvent
	{
        Started = 0x01,
        Validating = 0x02,
        Validated = 0x03,
        Log = 0x04,
        Progress = 0x05,
        Completed = 0x06,
	}
}
