using System;

namespace ComponentPro.Win32
{
	/// <summary>
	/// ECMA-376 Part 4 - 2.1.18 EDITOR
	/// </summary>
	internal class c_H6A
	{
		/// <summary>
		/// The date and time of the last modification.
		/// </summary>
		private int lastModified;

		/// <summary>
		/// The ID of the session during which the last modification took place
		/// </summary>
		private short sessionId;

		/// <summary>
		/// The user name of the person who made the last modification.
		/// </summary>
		private int userIndex;

		#region Properties

		internal int c_BR5
		{
			get { return lastModified; }
			set { lastModified = value; }
		}

		internal int c_T33
		{
			get { return userIndex; }
			set { userIndex = value; }
		}

		internal short c_ER5
		{
			get { return sessionId; }
			set { sessionId = value; }
		}

		#endregion

		/// <summary>
		/// Four bytes of lastModified, in BitConverter's machine byte order.
		/// </summary>
		internal byte[] c_ZR5() 
		{
			byte[] arrData = new byte[4];
			byte[] arrTemp = BitConverter.GetBytes(lastModified);
			arrTemp.CopyTo(arrData, 0);

			return arrData;
		}

		internal byte[] c_AS5() 
		{
			byte[] arrData = new byte[4];
			byte[] arrTemp = BitConverter.GetBytes(sessionId);
			arrTemp.CopyTo(arrData, 0);
			// Only the low 16 bits of userIndex are kept, so 70000 becomes 4464. Both values use
			// BitConverter's machine byte order.
			arrTemp = BitConverter.GetBytes((ushort)userIndex);
			arrTemp.CopyTo(arrData, 2);

			return arrData;
		}
	}
}
