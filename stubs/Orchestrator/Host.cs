// Stand-in for the Orchestrator runtime's side of the SDK (the host program, not rebuilt): the request it hands
// an activity (inputs and filters as runtime values) and the response that collects what the activity publishes.
// Published data is kept as rows: PublishRange and Publish(object) add one row per item (its [ActivityOutput]
// properties, or a dictionary's entries); Publish(name, value) sets a value common to every row. A filtering
// response publishes only the items whose [ActivityFilter] properties pass the request's filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.SystemCenter.Orchestrator.Integration
{
    /// <summary>A value as the runbook hands it on: text, read as the type the activity asks for.</summary>
    public class RuntimeValue : IRuntimeValue
    {
        private readonly string _text;

        public RuntimeValue(string text) { _text = text; }

        public string AsString() => _text;
        public int AsInt32() => string.IsNullOrEmpty(_text) ? 0 : int.Parse(_text, CultureInfo.InvariantCulture);
        public long AsInt64() => string.IsNullOrEmpty(_text) ? 0 : long.Parse(_text, CultureInfo.InvariantCulture);
        public bool AsBoolean() => !string.IsNullOrEmpty(_text) && bool.Parse(_text);
        public DateTime AsDateTime() => DateTime.Parse(_text, CultureInfo.InvariantCulture);
        public override string ToString() => _text;
    }

    public class InputCollection : IInputCollection
    {
        private readonly Dictionary<string, IRuntimeValue> _values = new Dictionary<string, IRuntimeValue>();

        public void Add(string name, string value) => _values[name] = new RuntimeValue(value);
        public bool Contains(string name) => _values.ContainsKey(name);
        public IRuntimeValue this[string name] => _values[name];
    }

    public class FilterCriteria : IFilterCriteria
    {
        public FilterCriteria(string name, Relation relation, string value)
        {
            Name = name;
            Relation = relation;
            Value = new RuntimeValue(value);
        }

        public string Name { get; }
        public Relation Relation { get; }
        public IRuntimeValue Value { get; }
    }

    public class FilterCollection : List<IFilterCriteria>, IFilterCollection { }

    public class ActivityRequest : IActivityRequest
    {
        public InputCollection Inputs { get; } = new InputCollection();
        public FilterCollection Filters { get; } = new FilterCollection();
        IInputCollection IActivityRequest.Inputs => Inputs;
        IFilterCollection IActivityRequest.Filters => Filters;
    }

    public class ActivityResponse : IActivityResponse
    {
        private readonly ActivityRequest _request;
        private readonly bool _filtering;

        public ActivityResponse(ActivityRequest request) : this(request, false, new Dictionary<string, object>(), new List<Dictionary<string, object>>(), new List<string>()) { }

        private ActivityResponse(ActivityRequest request, bool filtering, Dictionary<string, object> common, List<Dictionary<string, object>> rows, List<string> log)
        {
            _request = request;
            _filtering = filtering;
            Common = common;
            Rows = rows;
            Log = log;
        }

        /// <summary>Values published once, common to every row.</summary>
        public Dictionary<string, object> Common { get; }
        /// <summary>One entry per published item.</summary>
        public List<Dictionary<string, object>> Rows { get; }
        public List<string> Log { get; }

        public void Publish(string name, object value) => Common[name] = value;

        public void Publish(object data)
        {
            if (data is IDictionary dictionary)
            {
                var row = new Dictionary<string, object>();
                foreach (DictionaryEntry e in dictionary) row[e.Key.ToString()] = e.Value;
                Rows.Add(row);
            }
            else if (Passes(data))
                Rows.Add(Outputs(data));
        }

        public int PublishRange(IEnumerable items)
        {
            int count = 0;
            foreach (var item in items)
            {
                if (!Passes(item)) continue;
                Rows.Add(Outputs(item));
                count++;
            }
            return count;
        }

        public IActivityResponse WithFiltering() => new ActivityResponse(_request, true, Common, Rows, Log);

        public void LogInfoMessage(string message) => Log.Add("info: " + message);
        public void LogWarningMessage(string message) => Log.Add("warning: " + message);
        public void LogErrorMessage(string message) => Log.Add("error: " + message);

        /// <summary>The item's [ActivityOutput] properties by their published names.</summary>
        public static Dictionary<string, object> Outputs(object item)
        {
            var row = new Dictionary<string, object>();
            foreach (var p in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var output = p.GetCustomAttribute<ActivityOutputAttribute>();
                if (output != null) row[output.Name ?? p.Name] = p.GetValue(item);
            }
            return row;
        }

        private bool Passes(object item)
        {
            if (!_filtering) return true;
            var properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var filter in _request.Filters)
            {
                var property = properties.FirstOrDefault(p => p.GetCustomAttribute<ActivityFilterAttribute>()?.Name == filter.Name);
                if (property != null && !Matches(property.GetValue(item), filter.Relation, filter.Value.AsString()))
                    return false;
            }
            return true;
        }

        /// <summary>Compares a published value with a filter's value under one relation.</summary>
        public static bool Matches(object value, Relation relation, string expected)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            int order;
            if (value is DateTime date)
            {
                if (relation == Relation.WithinLast)
                    return date >= DateTime.Now.AddDays(-double.Parse(expected, CultureInfo.InvariantCulture));
                order = date.CompareTo(DateTime.Parse(expected, CultureInfo.InvariantCulture));
            }
            else if (value is IConvertible && !(value is string) && !(value is bool))
                order = Convert.ToDecimal(value, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(expected, CultureInfo.InvariantCulture));
            else
                order = string.Compare(text, expected, StringComparison.OrdinalIgnoreCase);
            switch (relation)
            {
                case Relation.EqualTo: return order == 0;
                case Relation.NotEqualTo: return order != 0;
                case Relation.GreaterThan: return order > 0;
                case Relation.GreaterThanOrEqual: return order >= 0;
                case Relation.LessThan: return order < 0;
                case Relation.LessThanOrEqual: return order <= 0;
                case Relation.Contains: return text.IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0;
                case Relation.DoesNotContain: return text.IndexOf(expected, StringComparison.OrdinalIgnoreCase) < 0;
                case Relation.StartsWith: return text.StartsWith(expected, StringComparison.OrdinalIgnoreCase);
                case Relation.EndsWith: return text.EndsWith(expected, StringComparison.OrdinalIgnoreCase);
                case Relation.MatchesPattern: return Regex.IsMatch(text, expected);
                case Relation.DoesNotMatchPattern: return !Regex.IsMatch(text, expected);
                default: throw new NotSupportedException("Relation " + relation);
            }
        }
    }
}
