/*
 * Typed, name-keyed view over a shared dictionary of ServerUser objects. Writes go straight to the
 * dictionary. Reads through the indexer and the typed enumerator return entries that already are T
 * as they are and wrap any others with the subclass's CreateUserProxy. Contains(T) and Remove(T)
 * look up the name, then compare user.GetOriginal() to the stored object, so a different object
 * under the same name does not match.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net.Servers.Core
{
	public abstract class UserCollection<T> : ICollection<T> where T : ServerUser
	{
		/// <summary>
		/// Shared store keyed by user name; Count, Clear and every lookup act on it directly.
		/// </summary>
		private readonly IDictionary<string, ServerUser> map;

		internal UserCollection(IDictionary<string, ServerUser> map)
		{
			this.map = map;
		}

		public void Add(T user)
		{
			if (user == null)
				throw new ArgumentNullException("user");
			// Duplicate names are rejected with InvalidOperationException before the dictionary's
			// own Add is reached.
			if (map.ContainsKey(user.Name))
				throw new InvalidOperationException("The user with specified name already exists.");

			map.Add(user.Name, user);
		}

		public void Clear()
		{
			map.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Determines whether the specified user name exists in the user list or not.
		/// </summary>
		public bool Contains(string userName)
		{
			// A null name yields false instead of being passed to the dictionary.
			return userName != null && map.ContainsKey(userName);
		}

		/// <summary>
		/// Determines whether the specified user exists in the user list or not.
		/// </summary>
		public bool Contains(T user)
		{
			ServerUser existingUser;
			// Three short-circuiting checks: the user is non-null, an entry is stored under its
			// name, and that entry is the same object (by ==) as user.GetOriginal().
			return user != null && map.TryGetValue(user.Name, out existingUser) && user.GetOriginal() == existingUser;
		}

		public bool Remove(string userName)
		{
			// Unlike Contains(string), a null name throws here.
			if (userName == null)
				throw new ArgumentNullException("userName");

			return map.Remove(userName);
		}

		public bool Remove(T user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			ServerUser existingUser;
			if (!map.TryGetValue(user.Name, out existingUser))
				return false;
			// A name match alone is not enough: a different stored object under the same name
			// stays in place, and false is returned.
			if (user.GetOriginal() != existingUser)
				return false;

			map.Remove(user.Name);

			return true;
		}

		void ICollection<T>.CopyTo(T[] array, int arrayIndex)
		{
			// Copies the values through the typed enumerator, so entries not of type T are
			// wrapped in proxies.
			foreach (T user in this)
				array[arrayIndex++] = user;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

        public int Count
        {
            get { return this.map.Count; }
        }

        /// <summary>
        /// Returns null when the name is absent. A stored entry that is not already a T comes back
        /// as a fresh proxy from CreateUserProxy on every call.
        /// </summary>
        public T this[string userName]
		{
			get 
			{ 
				ServerUser user;
				map.TryGetValue(userName, out user);
				if (user == null)
					return null;

				T userProxy = user as T;
				if(userProxy == null)
				{
					userProxy = this.CreateUserProxy(user);
				}

				return userProxy;
			}
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
        }

		internal abstract T CreateUserProxy(ServerUser user);

        private class Enumerator : IEnumerator<T>
        {
            private readonly UserCollection<T> list;
            private readonly IEnumerator<ServerUser> enumerator;

            public Enumerator(UserCollection<T> list)
            {
                this.list = list;
                // Walks the dictionary's Values, so the order follows that collection.
                this.enumerator = (this.list.map.Values).GetEnumerator();
            }

            public bool MoveNext()
            {
                return enumerator.MoveNext();
            }

            public void Reset()
            {
                enumerator.Reset();
            }

            public void Dispose()
            {
                enumerator.Dispose();
            }

            T IEnumerator<T>.Current
            {
                get
                {
                    // The typed Current converts on every read: entries that are T are returned as
                    // is, and others are wrapped in a proxy built at that moment.
                    var current = enumerator.Current as T;
                    if (current == null)
                        current = list.CreateUserProxy(enumerator.Current);
                    return current;
                }
            }

            object IEnumerator.Current
            {
                // The non-generic Current returns the raw stored ServerUser, not a proxy.
                get { return enumerator.Current; }
            }
        }
	}
}
