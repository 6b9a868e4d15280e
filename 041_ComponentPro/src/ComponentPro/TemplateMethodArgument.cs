/*
 * Describes one argument of a template method call: its parameter kind, its name, and its value as
 * a list of expression nodes. Every part is settable after construction and nothing is validated.
 */
using System;
using System.Collections.Generic;

namespace ComponentPro
{
    internal sealed class TemplateMethodArgument
    {
        private TemplateParameterType _type;
        private string _name;
        private List<TemplateExpressionNode> _value;

        public TemplateParameterType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<TemplateExpressionNode> Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
