// Stand-in for Evmeto.Common (Evmeto's shared library for Orchestrator integration packs), which no registry
// serves: only the members the Email pack (126) calls, written from those calls.
using System;
using System.Diagnostics;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.Common
{
    /// <summary>Argument checks; the pack names it only in a using alias.</summary>
    public static class Ensure
    {
    }
}

namespace Evmeto.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNull(this object value) => value == null;
    }
}

namespace Evmeto.Common.Integration.Exception
{
    /// <summary>A fault in a runbook's input or configuration, reported to the host as the activity's error.</summary>
    [Serializable]
    public class RunbookException : System.Exception
    {
        public RunbookException(string message) : base(message) { }

        public RunbookException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}

namespace Evmeto.Common.Integration.Activity.Log
{
    public interface IActivityLogger
    {
        void LogInfo(string message);
        void LogError(string message);
        /// <summary>Reports an error to the runbook's log (the host's response), not only the trace.</summary>
        void ReportError(string title, string message);
        void ReportWarning(string title, string message);
    }

    /// <summary>Writes to the trace under its source name; reports go to the activity response as well.</summary>
    public class ActivityLogger : IActivityLogger
    {
        private readonly TraceSource _trace;
        private readonly IActivityResponse _response;

        public ActivityLogger(string sourceName, IActivityResponse response)
        {
            _trace = new TraceSource(sourceName, SourceLevels.All);
            _response = response;
        }

        public void LogInfo(string message) => _trace.TraceEvent(TraceEventType.Information, 0, message);

        public void LogError(string message) => _trace.TraceEvent(TraceEventType.Error, 0, message);

        public void ReportError(string title, string message)
        {
            LogError(title + ": " + message);
            _response?.LogErrorMessage(title + ": " + message);
        }

        public void ReportWarning(string title, string message)
        {
            _trace.TraceEvent(TraceEventType.Warning, 0, title + ": " + message);
            _response?.LogWarningMessage(title + ": " + message);
        }
    }
}

namespace Evmeto.Common.Integration.Activity.Null
{
    using Evmeto.Common.Integration.Activity.Log;

    public sealed class NullActivityLogger : IActivityLogger
    {
        public static readonly NullActivityLogger Instance = new NullActivityLogger();

        private NullActivityLogger() { }

        public void LogInfo(string message) { }
        public void LogError(string message) { }
        public void ReportError(string title, string message) { }
        public void ReportWarning(string title, string message) { }
    }

    /// <summary>The value of an input that is not there: empty text, zero, false.</summary>
    public sealed class NullRuntimeValue : IRuntimeValue
    {
        public static readonly NullRuntimeValue Instance = new NullRuntimeValue();

        private NullRuntimeValue() { }

        public string AsString() => null;
        public int AsInt32() => 0;
        public long AsInt64() => 0;
        public bool AsBoolean() => false;
        public DateTime AsDateTime() => DateTime.MinValue;
    }
}
