/*
 * Records which server module is bound to which endpoint and exposes the set as a collection that
 * outside callers can enumerate, count and query but not modify. Internal code changes it through
 * AddBinding and RemoveBinding, while the public ICollection mutators throw NotSupportedException.
 * Each GetBindings overload validates its argument and returns a new collection filtered by
 * address, port or module. Clone makes a list copy that shares the same Binding objects.
 */
using System.Net;

using ComponentPro.Net.Servers;
using ComponentPro.Net.Servers.Core;

namespace ComponentPro.Net.Servers
{
	public class Binding
	{
		private System.Net.EndPoint endPoint;

		private ComponentPro.Net.Servers.Core.ServerModule module;

		internal Binding(System.Net.EndPoint endPoint, ComponentPro.Net.Servers.Core.ServerModule module)
		{
			EndPoint = endPoint;
			Module = module;
		}

		public System.Net.EndPoint EndPoint
		{
			get
			{
				return endPoint;
			}
			private set
			{
				endPoint = value;
			}
		}

		/// <summary>
		/// Non-IP endpoints yield null here, so they never match an address filter.
		/// </summary>
		internal System.Net.IPAddress get_IpAddress()
		{
			System.Net.IPEndPoint ipEndPoint = EndPoint as System.Net.IPEndPoint;
			if(ipEndPoint == null)
				return null;
			return ipEndPoint.Address;
		}

		public ComponentPro.Net.Servers.Core.ServerModule Module
		{
			get
			{
				return module;
			}
			private set
			{
				module = value;
			}
		}

		/// <summary>
		/// Non-IP endpoints report port 0, which Filter never matches because it requires a port
		/// greater than 0.
		/// </summary>
		internal int get_Port()
		{
			System.Net.IPEndPoint ipEndPoint = EndPoint as System.Net.IPEndPoint;
			if(ipEndPoint == null)
				return 0;
			return ipEndPoint.Port;
		}
	}

	public class BindingCollection: System.Collections.Generic.ICollection<Binding>, System.Collections.Generic.IEnumerable<Binding>, System.Collections.IEnumerable
	{
		private readonly System.Collections.Generic.List<ComponentPro.Net.Servers.Binding> bindings;

		internal BindingCollection()
		{
			bindings = new System.Collections.Generic.List<ComponentPro.Net.Servers.Binding>();
		}

		internal void AddBinding(System.Net.EndPoint endPoint, ComponentPro.Net.Servers.Core.ServerModule module)
		{
			bindings.Add(new ComponentPro.Net.Servers.Binding(endPoint, module));
		}

		private void ThrowReadOnly()
		{
			throw new System.NotSupportedException("The Bindings collection is read-only. Use Server object's Bind and Unbind methods to modify server bindings.");
		}

		public System.Collections.Generic.IEnumerator<ComponentPro.Net.Servers.Binding> GetEnumerator()
		{
			return ((System.Collections.Generic.IEnumerable<ComponentPro.Net.Servers.Binding>)bindings).GetEnumerator();
		}

		/// <summary>
		/// The new list is separate, so AddBinding or RemoveBinding on one collection does not
		/// change the other, but both refer to the same Binding instances.
		/// </summary>
		internal ComponentPro.Net.Servers.BindingCollection Clone()
		{
			ComponentPro.Net.Servers.BindingCollection copy = new ComponentPro.Net.Servers.BindingCollection();
			foreach(ComponentPro.Net.Servers.Binding binding in bindings)
				copy.bindings.Add(binding);
			return copy;
		}

		private ComponentPro.Net.Servers.BindingCollection Filter(System.Net.IPAddress address, int port, ComponentPro.Net.Servers.Core.ServerModule module)
		{
			ComponentPro.Net.Servers.BindingCollection result = new ComponentPro.Net.Servers.BindingCollection();
			foreach(Binding binding in bindings)
				if(binding.Module == module || (address != null && address.Equals(binding.get_IpAddress())) || binding.get_Port() == port && port > 0)
					result.bindings.Add(binding);
			return result;
		}

		public ComponentPro.Net.Servers.BindingCollection GetBindings(System.Net.EndPoint endPoint)
		{
			// A null argument throws, but a non-IP endpoint returns an empty collection instead of
			// throwing.
			if(endPoint == null)
				throw new System.ArgumentNullException("endPoint");
			System.Net.IPEndPoint ipEndPoint = endPoint as System.Net.IPEndPoint;
			if(ipEndPoint == null)
				return new ComponentPro.Net.Servers.BindingCollection();
			return Filter(ipEndPoint.Address, ipEndPoint.Port, null);
		}

		public ComponentPro.Net.Servers.BindingCollection GetBindings(int port)
		{
			// Only ports 1 to 65535 are accepted, so 0 or 65536 throw ArgumentOutOfRangeException.
			if(port <= 0L || port > 65535L)
				throw new System.ArgumentOutOfRangeException("port", port, "Invalid port.");
			return Filter(null, port, null);
		}

		public ComponentPro.Net.Servers.BindingCollection GetBindings(System.Net.IPAddress address)
		{
			if(address == null)
				throw new System.ArgumentNullException("address");
			return Filter(address, -1, null);
		}

		public ComponentPro.Net.Servers.BindingCollection GetBindings(ComponentPro.Net.Servers.Core.ServerModule module)
		{
			if(module == null)
				throw new System.ArgumentNullException("module");
			return Filter(null, -1, module);
		}

		internal bool RemoveBinding(Binding binding)
		{
			return bindings.Remove(binding);
		}

		void System.Collections.Generic.ICollection<Binding>.Add(Binding item)
		{
			ThrowReadOnly();
		}

		void System.Collections.Generic.ICollection<Binding>.Clear()
		{
			ThrowReadOnly();
		}

		/// <summary>
		/// Contains and CopyTo stay usable because they only read the list.
		/// </summary>
		bool System.Collections.Generic.ICollection<Binding>.Contains(Binding item)
		{
			return bindings.Contains(item);
		}

		void System.Collections.Generic.ICollection<Binding>.CopyTo(Binding[] array, int arrayIndex)
		{
			bindings.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// ThrowReadOnly always throws, so the return only satisfies the bool return type.
		/// </summary>
		bool System.Collections.Generic.ICollection<Binding>.Remove(Binding item)
		{
			ThrowReadOnly();
			return false;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int Count
		{
			get
			{
				return bindings.Count;
			}
		}

		bool System.Collections.Generic.ICollection<Binding>.IsReadOnly
		{
			get
			{
				return true;
			}
		}
	}
}
