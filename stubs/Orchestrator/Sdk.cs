// Stand-in for the System Center Orchestrator integration SDK (Microsoft.SystemCenter.Orchestrator.Integration),
// a host program's SDK that no registry serves: only the attributes, interfaces and members the Email pack (126)
// uses. The host's side (requests, responses, runtime values, publishing and filtering) is in Host.cs.
using System;
using System.Collections.Generic;

namespace Microsoft.SystemCenter.Orchestrator.Integration
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public ActivityAttribute(string name) { Name = name; }
        public string Name { get; }
        public bool ShowInputs { get; set; }
        public bool ShowFilters { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityMonitorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class ActivityConfigurationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityDataAttribute : Attribute
    {
        public ActivityDataAttribute() { }
        public ActivityDataAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ActivityInputAttribute : Attribute
    {
        public ActivityInputAttribute() { }
        public ActivityInputAttribute(string name) { Name = name; }
        public string Name { get; }
        public object Default { get; set; }
        public string Options { get; set; }
        public bool PasswordProtected { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ActivityOutputAttribute : Attribute
    {
        public ActivityOutputAttribute() { }
        public ActivityOutputAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ActivityFilterAttribute : Attribute
    {
        public ActivityFilterAttribute(string name) { Name = name; }
        public string Name { get; }
        public Relation Relations { get; set; }
    }

    /// <summary>A filter's relation; the operator names are the sets of relations a filter offers.</summary>
    [Flags]
    public enum Relation
    {
        EqualTo = 1,
        NotEqualTo = 2,
        Contains = 4,
        DoesNotContain = 8,
        StartsWith = 16,
        EndsWith = 32,
        MatchesPattern = 64,
        DoesNotMatchPattern = 128,
        GreaterThan = 256,
        GreaterThanOrEqual = 512,
        LessThan = 1024,
        LessThanOrEqual = 2048,
        WithinLast = 4096,
        And = 8192,
        Equal = EqualTo,
        NotEqual = NotEqualTo,
        StringEqOperator = EqualTo,
        StringDoesNotEqualOperator = NotEqualTo,
        StringLikeOperator = Contains | StartsWith | EndsWith | MatchesPattern,
        StringNotLikeOperator = DoesNotContain | DoesNotMatchPattern,
        IntegerEqOperator = EqualTo | NotEqualTo,
        IntegerGteOperator = GreaterThan | GreaterThanOrEqual,
        IntegerLteOperator = LessThan | LessThanOrEqual,
        DateNewerThanOperator = GreaterThan,
        DateOnOrNewerThanOperator = GreaterThanOrEqual,
        DateOlderThanOperator = LessThan,
        DateOnOrOlderThanOperator = LessThanOrEqual,
        DateWithinLastOperator = WithinLast,
        TextOperations = EqualTo | NotEqualTo | StringLikeOperator | StringNotLikeOperator,
        Default = EqualTo | NotEqualTo | IntegerGteOperator | IntegerLteOperator
    }

    public interface IRuntimeValue
    {
        string AsString();
        int AsInt32();
        long AsInt64();
        bool AsBoolean();
        DateTime AsDateTime();
    }

    public interface IInputCollection
    {
        bool Contains(string name);
        IRuntimeValue this[string name] { get; }
    }

    public interface IFilterCriteria
    {
        string Name { get; }
        Relation Relation { get; }
        IRuntimeValue Value { get; }
    }

    public interface IFilterCollection : IEnumerable<IFilterCriteria> { }

    public interface IActivityRequest
    {
        IInputCollection Inputs { get; }
        IFilterCollection Filters { get; }
    }

    public interface IActivityResponse
    {
        void Publish(string name, object value);
        /// <summary>Publishes one correlated row: a dictionary's entries, or an object's [ActivityOutput] properties.</summary>
        void Publish(object data);
        /// <summary>Publishes the [ActivityOutput] properties of each item; returns how many were published.</summary>
        int PublishRange(System.Collections.IEnumerable items);
        /// <summary>A response that publishes only the items that pass the request's filters.</summary>
        IActivityResponse WithFiltering();
        void LogInfoMessage(string message);
        void LogWarningMessage(string message);
        void LogErrorMessage(string message);
    }

    public interface IActivityInput
    {
        IActivityInput WithDefaultValue(object value);
        IActivityInput NotRequired();
        IActivityInput WithListBrowser(IEnumerable<string> values);
        IActivityInput WithBooleanBrowser();
        IActivityInput WithFileBrowser();
        IActivityInput WithFolderBrowser();
        IActivityInput WithRedesign();
        IActivityInput PasswordProtect();
    }

    public interface IActivityOutput
    {
        IActivityOutput AsString();
        IActivityOutput AsNumber();
        IActivityOutput WithFilter(Relation relations);
    }

    public interface IActivityDesigner
    {
        IActivityInput AddInput(string name);
        IActivityOutput AddOutput(string name);
        void AddCorellatedData(Type type);
    }

    public interface IRedesignRequest
    {
        IInputCollection RedesignInputs { get; }
    }

    public interface IActivity
    {
        void Design(IActivityDesigner designer);
        void Execute(IActivityRequest request, IActivityResponse response);
    }

    public interface IActivityWithRedesign : IActivity
    {
        void Redesign(IActivityDesigner designer, IRedesignRequest request);
    }
}
