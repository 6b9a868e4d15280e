using System;
using System.Collections.Generic;
using ComponentPro.Collections.TemplateEngine;
namespace ComponentPro
{
	/// <summary>
	/// A template holds parsed elements, nested templates keyed by name, and the parameters callers
	/// must set; it may inherit from a parent and may be abstract.
	/// </summary>
	public sealed class Template
	{
		readonly List<TemplateElement> _Elements;
		readonly Dictionary<string, Template> _Dicts;
		string _TemplateSourceDir;
		readonly UltimateStringCollection _requiredParameters;
		readonly string _name;
		readonly Template _parent;
		readonly bool _abstract;

		public Template()
		{
			_Elements = new List<TemplateElement>();
			_Dicts = new Dictionary<string, Template>();
			_requiredParameters = new UltimateStringCollection();
		}

		/// <summary>
		/// Builds an abstract template: only name, parent and required parameters are kept, so
		/// Elements and Templates stay null and callers must not enumerate them here.
		/// </summary>
		internal Template(string name, Template parent, UltimateStringCollection requiredParams)
		{
			this._name = name;
			this._parent = parent;
			this._requiredParameters = requiredParams;
			this._abstract = true;
		}

		/// <summary>
		/// Builds a concrete template around lists the caller already owns; they are stored as
		/// given, so later changes by the caller show through this template.
		/// </summary>
		internal Template(string name, Template parent, List<TemplateElement> elements, Dictionary<string, Template> dictionaries, UltimateStringCollection requiredParams)
		{
			this._name = name;
			this._parent = parent;
			this._Elements = elements;
			this._Dicts = dictionaries;
			this._requiredParameters = requiredParams;
		}

		/// <summary>
		/// Gets name of template
		/// </summary>
		public string Name
		{
			get
			{
				return this._name;
			}
		}

		/// <summary>
		/// Gets parent template of the inherited template
		/// </summary>
		public Template ParentTemplate
		{
			get
			{
				return this._parent;
			}
		}

		/// <summary>
		/// Gets/Sets source directory of template
		/// </summary>
		public string TemplateSourceDir
		{
			get
			{
				return this._TemplateSourceDir;
			}
			set
			{
				this._TemplateSourceDir = value;
			}
		}

		/// <summary>
		/// Specifies whether the given parameter is required
		/// </summary>
		/// <param name="name">The name of the parameter to check</param>
		public bool IsParameterRequired(string name)
		{
			// Throws if the required-parameter set is null, which the constructors never leave it.
			return this._requiredParameters.Contains(name);
		}

		/// <summary>
		/// Gets required parameters for this template
		/// </summary>
		public ComponentPro.Collections.TemplateEngine.UltimateStringCollection RequiredParameters
		{
			get
			{
				return this._requiredParameters;
			}
		}

		internal List<TemplateElement> Elements
		{
			get
			{
				return this._Elements;
			}
		}

		/// <summary>
		/// Gets the dictionaries of this template
		/// </summary>
		public Dictionary<string, Template> Templates
		{
			get
			{
				return this._Dicts;
			}
		}

		/// <summary>
		/// Specifies whether this template is abstract
		/// </summary>
		/// <value>
		/// Specifies whether this template is abstract
		/// </value>
		public bool Abstract
		{
			get
			{
				return this._abstract;
			}
		}
	}
}
