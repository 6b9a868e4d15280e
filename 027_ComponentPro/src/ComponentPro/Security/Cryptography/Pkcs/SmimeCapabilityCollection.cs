using System;

namespace ComponentPro.Security.Cryptography.Pkcs
{
	/// <summary>
	/// <para>Represents a collection of S/MIME capabilities.</para>
	/// </summary>
	public class SmimeCapabilityCollection : ComponentPro.Security.Cryptography.CryptographicCollection, c_ZK
	{
		/// <summary>
		/// Elements are typed by the collection's decoder callback and by Add, so indexers and
		/// lookups can cast each element to SmimeCapability.
		/// </summary>
		internal SmimeCapabilityCollection() : base(c_YK.L)
		{
		}

		public SmimeCapability this[int index]
		{
			get { return (SmimeCapability)base[index]; }
			// Null is rejected so the OID lookup below can read every element without a null
			// check.
			set
			{
				if(value == null)
					throw new ArgumentNullException("value");
				base[index] = value;
			}
		}

		/// <summary>
		/// Gets an S/MIME capability from its OID.
		/// </summary>
		/// <param name="oid">The S/MIME capability OID.</param>
		/// <returns>The S/MIME capability.</returns>
		public SmimeCapability this[string oid]
		{
			get
			{
				if(oid == null)
					throw new ArgumentNullException("oid");
				// Linear scan in stored order. With duplicate OIDs the first match wins, and null
				// is returned when nothing matches.
				foreach(SmimeCapability capability in this)
				{
					if(capability.c_YNC.c_ZNC == oid)
						return capability;
				}
				return null;
			}
		}

		/// <summary>
		/// Adds a new S/MIME capability to the collection.
		/// </summary>
		/// <param name="capability">The S/MIME capability to add.</param>
		public void Add(SmimeCapability capability)
		{
			if(capability == null)
				throw new ArgumentNullException("capability");
			c_TNB(capability);
		}

		/// <summary>
		/// Removes an S/MIME capability from the collection.
		/// </summary>
		/// <param name="capability">The S/MIME capability to remove.</param>
		public void Remove(SmimeCapability capability)
		{
			if(capability == null)
				throw new ArgumentNullException("capability");
			c_YND(capability);
		}

		/// <summary>
		/// Copies the collection's contents to a specified <see cref="SmimeCapability"/> array, starting at a particular
		/// index in the array.
		/// </summary>
		/// <param name="array">The one-dimensional array that is the destination of the elements copied from the collection.</param>
		/// <param name="index">The index in the destination array at which to begin copying.</param>
		public void CopyTo(SmimeCapability[] array, int index)
		{
			base.CopyTo(array, index);
		}

		/// <summary>
		/// Decoder callback: every child gets a new empty SmimeCapability, appended before its
		/// contents are parsed. The tag is ignored.
		/// </summary>
		c_ZK c_ZK.c_ALD(c_YK tagClass, bool constructed, int tag)
		{
			c_ZK capability = new SmimeCapability();
			c_TNB(capability);
			return capability;
		}
	}
}
