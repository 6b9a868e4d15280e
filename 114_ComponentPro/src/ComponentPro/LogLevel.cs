/*
 * Three log severity values, numbered upward from Info to Error.
 */
namespace ComponentPro
{
    public enum LogLevel
    {
        Info = 0,
        Warning = 1,
        Error = 2,
    }
}
