/*
 * Base for run-time contexts. It builds an InputContext from the activity request, so inputs and
 * filters come from the request, and it exposes the response and logger alongside them. Subclasses
 * supply the client, configuration and mailbox names. Input reads forward to the InputContext, so
 * a missing input yields NullRuntimeValue.Instance rather than an exception. Unlike the design
 * context, ActivityFilters returns the request's filters.
 */
using System.Collections.Generic;
using Evmeto.Common.Integration.Activity.Log;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public abstract class ExecuteContextBase : IExecuteContext
    {
        private readonly IInputContext _inputContext;
        private readonly IActivityResponse _activityResponse;
        private readonly IActivityLogger _logger;

        public abstract IEmailClient EmailClient { get; }

        public abstract EmailClientConfiguration Configuration { get; }

        public abstract ICollection<string> MailboxNames { get; }

        protected ExecuteContextBase(
            IActivityRequest activityRequest,
            IActivityResponse activityResponse,
            IActivityLogger logger)
        {
            // The request is read once here; the context keeps its input and filter collections,
            // not the request itself.
            _inputContext = new InputContext(activityRequest);
            _activityResponse = activityResponse;
            _logger = logger;
        }

        public IActivityResponse ActivityResponse
        {
            get { return _activityResponse; }
        }

        public IActivityLogger Logger
        {
            get { return _logger; }
        }

        public bool ContainsInput(string name)
        {
            return _inputContext.ContainsInput(name);
        }

        public IRuntimeValue GetInputValue(string name)
        {
            return _inputContext.GetInputValue(name);
        }

        public bool IsNullOrEmpty(string name)
        {
            return _inputContext.IsNullOrEmpty(name);
        }

        public IRuntimeValue this[string name]
        {
            get { return _inputContext[name]; }
        }

        public IFilterCollection ActivityFilters
        {
            get { return _inputContext.ActivityFilters; }
        }
    }
}
