/*
 * Represents one parsed template: a name, an optional parent template, an ordered list of
 * elements, nested templates keyed by name, and the set of parameter names a caller must supply.
 * The public constructor starts with empty collections and no name or parent, while the internal
 * constructors adopt collections built elsewhere. A template made through the abstract constructor
 * carries only its name, parent and required parameters, so its element list and nested-template
 * map stay null.
 */
namespace ComponentPro {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using ComponentPro.Collections.TemplateEngine;

    #region "Template Class"

    public sealed class Template {
        #region "Members"

        private readonly UltimateStringCollection requiredParameters;
        private readonly List<TemplateElement> elements;
        private readonly Dictionary<string, Template> templates;
        private readonly string name;
        private readonly Template parent;
        /// <summary>
        /// Set to true only by the constructor that takes no elements; every other instance is
        /// concrete.
        /// </summary>
        private readonly bool fabstract;
        /// <summary>
        /// The only field that can change after construction; no constructor sets it, so it is null
        /// until assigned.
        /// </summary>
        private string templateSourceDir;

        #endregion

        #region "Constructors"

        public Template() {
            this.elements = new List<TemplateElement>();
            this.templates = new Dictionary<string, Template>();
            this.requiredParameters = new UltimateStringCollection();
        }

        #endregion

        #region "Copy Constructors"

        /// <summary>
        /// Stores the given collection references directly, so later changes the caller makes
        /// through them show up in this template.
        /// </summary>
        internal Template(string name, Template parent, List<TemplateElement> elements, Dictionary<string, Template> templates, UltimateStringCollection requiredParameters) {
            this.name = name;
            this.parent = parent;
            this.elements = elements;
            this.templates = templates;
            this.requiredParameters = requiredParameters;
        }

        /// <summary>
        /// Elements and Templates return null for such a template, so code walking them should
        /// check Abstract first.
        /// </summary>
        internal Template(string name, Template parent, UltimateStringCollection requiredParameters) {
            this.name = name;
            this.parent = parent;
            this.requiredParameters = requiredParameters;
            this.fabstract = true;
        }

        #endregion

        #region "Internal Member Access"

        internal List<TemplateElement> Elements {
            [DebuggerStepThrough()]
            get {
                return this.elements;
            }
        }
        #endregion

        #region "Properties"

        public Dictionary<string, Template> Templates {
            [DebuggerStepThrough()]
            get {
                return this.templates;
            }
        }

        public string Name {
            [DebuggerStepThrough()]
            get {
                return this.name;
            }
        }

        public Template ParentTemplate {
            [DebuggerStepThrough()]
            get {
                return this.parent;
            }
        }

        public bool Abstract {
            [DebuggerStepThrough()]
            get {
                return this.fabstract;
            }
        }

        public string TemplateSourceDir {
            [DebuggerStepThrough()]
            get {
                return this.templateSourceDir;
            }
            [DebuggerStepThrough()]
            set {
                this.templateSourceDir = value;
            }
        }

        public UltimateStringCollection RequiredParameters {
            [DebuggerStepThrough()]
            get {
                return this.requiredParameters;
            }
        }
        #endregion

        #region "Methods"

        public bool IsParameterRequired(string name) {
            return this.requiredParameters.Contains(name);
        }
        #endregion

    }

    #endregion
}
