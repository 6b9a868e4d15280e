using System;
namespace ComponentPro
{

	/// <summary>
	/// callback handler for template engine cache callback
	/// </summary>
	public delegate void TemplateEngineCacheEventHandler(object sender, TemplateEngineCacheEventArgs e);

	/// <summary>
	/// provides data for template engine cache callback event
	/// </summary>
	public sealed class TemplateEngineCacheEventArgs : EventArgs
	{
		readonly string _name;
		object _data;

		/// <summary>
		/// Carries the cache key and, when a cached value exists, its data; the handler may replace
		/// CacheData to hand a value back.
		/// </summary>
		internal TemplateEngineCacheEventArgs(string name, object data)
		{
			this._data = data;
			this._name = name;
		}

		/// <summary>
		/// Used when there is no data yet, so CacheData starts null until a handler sets it.
		/// </summary>
		internal TemplateEngineCacheEventArgs(string name)
		{
			this._name = name;
		}

		/// <summary>
		/// gets the cache name which needs caching
		/// </summary>
		public string CacheName
		{
			get { return _name; }
		}

		/// <summary>
		/// gets or sets data which will cached
		/// </summary>
		public object CacheData
		{
			get { return _data; }
			set { _data = value; }
		}
	}
}
