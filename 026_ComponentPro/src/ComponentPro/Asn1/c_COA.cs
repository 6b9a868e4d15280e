/*
 * Wraps a byte array in a c_DNA subclass, always handing the base the fixed tag c_YJA.c_WKA and
 * either a copy of the caller's array or the array itself. c_EOA instead builds an empty instance
 * and has c_ZJA.c_ELA fill it from an encoded buffer.
 */
namespace ComponentPro.Asn1 { 
	using System;
	using System.Security.Permissions;
	using System.Runtime.CompilerServices;
	using ComponentPro.IO;

	internal class c_COA : c_DNA {
		internal c_COA ()
		{
		}
		public c_COA (byte[] data)
			: this (data, true)
		{
		}
		/// <summary>
		/// When clone is false, the caller's array goes to the base with no copy made here.
		/// </summary>
		public c_COA (byte[] data, bool clone)
			: base (c_YJA.c_WKA, clone ? CloneData (data) : data)
		{
		}
		private static byte[] CloneData (byte[] data)
		{
			if (data == null) {
				throw new System.ArgumentNullException ("data");
			}
			// For a byte array, Clone's shallow copy is already fully independent.
			return (byte[])data.Clone ();
		}

        public override void c_VAA(c_YJA tag, bool flag, int value)
        {
			// Runs c_ZJA.c_BKA against the fixed tag before the base override sees the arguments.
			c_ZJA.c_BKA (c_YJA.c_WKA, tag, flag);
			base.c_VAA (tag, flag, value);
		}
		public static c_COA c_EOA (byte[] encoded)
		{
			c_COA newObject = new c_COA ();
			// Offset 0 and the full length make the whole buffer the input.
			c_ZJA.c_ELA ((c_XJA)newObject, encoded, 0, encoded.Length);
			return newObject;
		}
	}
}
