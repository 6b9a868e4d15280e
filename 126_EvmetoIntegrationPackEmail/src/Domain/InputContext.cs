/*
 * Adapts an activity's input and filter collections for lookup by name, and turns missing inputs
 * into NullRuntimeValue.Instance. Execute contexts build it from a request; design contexts build
 * it from redesign inputs alone.
 */
using Evmeto.Common.Integration.Activity.Null;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public class InputContext : IInputContext
    {
        private readonly IInputCollection _activityInputs;
        private readonly IFilterCollection _activityFilters;

        public InputContext(IInputCollection activityInputs, IFilterCollection activityFilters)
        {
            _activityInputs = activityInputs;
            _activityFilters = activityFilters;
        }

        public InputContext(IActivityRequest activityRequest)
            : this(activityRequest.Inputs, activityRequest.Filters)
        {
        }

        /// <summary>
        /// With this constructor ActivityFilters is null.
        /// </summary>
        public InputContext(IInputCollection activityInputs)
            : this(activityInputs, null)
        {
        }

        public bool ContainsInput(string propertyName)
        {
            return _activityInputs.Contains(propertyName);
        }

        public IRuntimeValue this[string name]
        {
            get { return GetInputValue(name); }
        }

        /// <summary>
        /// Checks Contains first, so a missing name yields NullRuntimeValue.Instance and never
        /// reaches the collection indexer.
        /// </summary>
        public IRuntimeValue GetInputValue(string name)
        {
            if (!ContainsInput(name))
                return NullRuntimeValue.Instance;
            return _activityInputs[name];
        }

        public IFilterCollection ActivityFilters
        {
            get { return _activityFilters; }
        }

        /// <summary>
        /// Missing inputs, null values and empty text all count as empty. Example: "" returns true,
        /// while " " returns false because whitespace is not trimmed.
        /// </summary>
        public bool IsNullOrEmpty(string name)
        {
            if (!ContainsInput(name))
                return true;
            IRuntimeValue value = GetInputValue(name);
            return value == null || string.IsNullOrEmpty(value.AsString());
        }
    }
}
