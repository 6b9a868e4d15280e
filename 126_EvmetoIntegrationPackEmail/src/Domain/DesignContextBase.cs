/*
 * Base for design-time contexts. It wraps the activity designer and, when the designer re-runs
 * after a redesign-triggering change, the input values entered so far. DesignInput adds an input
 * and returns an InputDesigner whose fluent calls settle its default value, so a redesign keeps
 * what the user entered instead of resetting it. Value reads go through an InputContext built from
 * the redesign inputs. With no redesign request, reads yield NullRuntimeValue.Instance and
 * IsNullOrEmpty reports true. ActivityFilters is not available at design time and throws.
 */
using System;
using System.Collections.Generic;
using Evmeto.Common.Integration.Activity.Null;
using Evmeto.IntegrationPack.Email.Service;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public abstract class DesignContextBase : IDesignContext
    {
        /// <summary>
        /// Fluent wrapper over one IActivityInput. It keeps a pending default in _value and pushes
        /// it to the input after each call that may change it.
        /// </summary>
        public class InputDesigner
        {
            /// <summary>
            /// True when the redesign inputs already hold a value for this input. In that case _rtv
            /// is that value; otherwise _rtv is NullRuntimeValue.Instance.
            /// </summary>
            private readonly bool _inputExists;
            private readonly IRuntimeValue _rtv;
            private readonly IActivityInput _input;
            private object _value;

            public InputDesigner
                (bool inputExists
                , IRuntimeValue rtv
                , IActivityInput input)
            {
                _inputExists = inputExists;
                _rtv = rtv;
                _input = input;
                _value = null;
            }

            /// <summary>
            /// For an input already filled during redesign, the stored value becomes the default.
            /// For a new input, whatever NullRuntimeValue.Instance.AsString() gives is used until
            /// WithDefaultValue replaces it.
            /// </summary>
            public InputDesigner AsString()
            {
                if (_inputExists)
                    _value = _rtv.AsString();
                if (_value == null)
                    _value = _rtv.AsString();
                _input.WithDefaultValue(_value);
                return this;
            }

            /// <summary>
            /// Same rule as AsString, converting the runtime value with AsInt32.
            /// </summary>
            public InputDesigner AsInt32()
            {
                if (_inputExists)
                    _value = _rtv.AsInt32();
                if (_value == null)
                    _value = _rtv.AsInt32();
                _input.WithDefaultValue(_value);
                return this;
            }

            /// <summary>
            /// Same rule as AsString, converting the runtime value with AsBoolean.
            /// </summary>
            public InputDesigner AsBool()
            {
                if (_inputExists)
                    _value = _rtv.AsBoolean();
                if (_value == null)
                    _value = _rtv.AsBoolean();
                _input.WithDefaultValue(_value);
                return this;
            }

            public InputDesigner NotRequired()
            {
                _input.NotRequired();
                return this;
            }

            public InputDesigner WithListBrowser(IEnumerable<string> list)
            {
                _input.WithListBrowser(list);
                return this;
            }

            public InputDesigner WithBoolBrowser()
            {
                _input.WithBooleanBrowser();
                return this;
            }

            public InputDesigner WithFileBrowser()
            {
                _input.WithFileBrowser();
                return this;
            }

            public InputDesigner WithFolderBrowser()
            {
                _input.WithFolderBrowser();
                return this;
            }

            /// <summary>
            /// For a new input, the given default always replaces _value. For an input filled
            /// during redesign, the given default is used only when the earlier value is null.
            /// Example: a user's true for Permanent Remove survives
            /// AsBool().WithDefaultValue(false) on redesign.
            /// </summary>
            public InputDesigner WithDefaultValue(object defaultValue)
            {
                if (!_inputExists)
                    _value = defaultValue;
                if (_value == null)
                    _value = defaultValue;
                _input.WithDefaultValue(_value);
                return this;
            }

            public InputDesigner WithRedesign()
            {
                _input.WithRedesign();
                return this;
            }

            public InputDesigner PasswordProtect()
            {
                _input.PasswordProtect();
                return this;
            }

        }

        private readonly IActivityDesigner _designer;
        private readonly IInputContext _inputContext;

        public abstract IEmailClient EmailClient { get; }

        public abstract EmailClientConfiguration Configuration { get; }

        public abstract ICollection<string> MailboxNames { get; }

        protected DesignContextBase(IActivityDesigner designer, IRedesignRequest redesignRequest)
        {
            _designer = designer;
            // Only a redesign carries previous inputs. On the first design _inputContext stays
            // null, and every read below falls back.
            _inputContext = redesignRequest != null ?
                new InputContext(redesignRequest.RedesignInputs) : null;
        }

        public InputDesigner DesignInput(string name)
        {
            // Existence and current value come from the redesign inputs, so the returned designer
            // can keep what the user entered.
            return new InputDesigner
                   (ContainsInput(name)
                   , GetInputValue(name)
                   , _designer.AddInput(name));
        }

        public void DesingCorrelatedOutputs(Type type)
        {
            _designer.AddCorellatedData(type);
        }

        public IActivityOutput DesignOutput(string name)
        {
            return _designer.AddOutput(name);
        }

        public bool ContainsInput(string name)
        {
            return
                _inputContext != null &&
                _inputContext.ContainsInput(name);
        }

        public IRuntimeValue GetInputValue(string name)
        {
            return
                _inputContext == null ?
                    NullRuntimeValue.Instance :
                    _inputContext.GetInputValue(name);
        }

        /// <summary>
        /// With no redesign inputs, every name counts as empty.
        /// </summary>
        public bool IsNullOrEmpty(string name)
        {
            return
                _inputContext == null ||
                _inputContext.IsNullOrEmpty(name);
        }

        public IRuntimeValue this[string name]
        {
            get
            {
                return
                    _inputContext == null ?
                        NullRuntimeValue.Instance :
                        _inputContext[name];
            }
        }

        public IFilterCollection ActivityFilters
        {
            // The design context holds no filters, so any read throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }
    }
}
