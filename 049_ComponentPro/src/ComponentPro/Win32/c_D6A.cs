/*
 * Gives named access to twenty-two integer slots held in the inherited c_FV6 storage, each
 * property reading or writing one fixed position from 0 to 21. The slot count comes from c_FV6
 * itself and is changed only through the base class's c_NDJ, reached via the c_QYB setter. c_AV6
 * turns that count into a byte length at four bytes per slot, so it follows any resize.
 */
namespace ComponentPro.Win32
{
	/// <summary>
	/// ECMA-376 Part 4 - 2.1.1 CLS
	/// </summary>
	internal class c_D6A : c_F6A
	{
		#region cIndexes

		/// <summary>
		/// Positions 0 to 21, the same ones the properties below address with literal indexes.
		/// </summary>
		private const int cIndex0 = 0;
		private const int cIndex1 = 1;
		private const int cIndex2 = 2;
		private const int cIndex3 = 3;
		private const int cIndex4 = 4;
		private const int cIndex5 = 5;
		private const int cIndex6 = 6;
		private const int cIndex7 = 7;
		private const int cIndex8 = 8;
		private const int cIndex9 = 9;
		private const int cIndex10 = 10;
		private const int cIndex11 = 11;
		private const int cIndex12 = 12;
		private const int cIndex13 = 13;
		private const int cIndex14 = 14;
		private const int cIndex15 = 15;
		private const int cIndex16 = 16;
		private const int cIndex17 = 17;
		private const int cIndex18 = 18;
		private const int cIndex19 = 19;
		private const int cIndex20 = 20;
		private const int cIndex21 = 21;

		#endregion
		#region Properties

		internal int c_B85
		{
			// Slot 0. Each following property repeats this pattern for the next position up to 21
			// and has no range check of its own, so c_FV6 must already hold enough slots before
			// any of them is used.
			get { return c_FV6[0]; }
			set { c_FV6[0] = value; }
		}

		internal int c_C85
		{
			get { return c_FV6[1]; }
			set { c_FV6[1] = value; }
		}

		internal int c_D85
		{
			get { return c_FV6[2]; }
			set { c_FV6[2] = value; }
		}

		internal int c_E85
		{
			get { return c_FV6[3]; }
			set { c_FV6[3] = value; }
		}

		internal int c_F85
		{
			get { return c_FV6[4]; }
			set { c_FV6[4] = value; }
		}

		internal int c_G85 
		{
			get { return c_FV6[5]; }
			set { c_FV6[5] = value; }
		}

		internal int c_H85
		{
			get { return c_FV6[6]; }
			set { c_FV6[6] = value; }
		}

		internal int c_J85
		{
			get { return c_FV6[7]; }
			set { c_FV6[7] = value; }
		}

		internal int c_K85
		{
			get { return c_FV6[8]; }
			set { c_FV6[8] = value; }
		}

		internal int c_M85
		{
			get { return c_FV6[9]; }
			set { c_FV6[9] = value; }
		}

		internal int c_L85
		{
			get { return c_FV6[10]; }
			set { c_FV6[10] = value; }
		}

		internal int c_N85
		{
			get { return c_FV6[11]; }
			set { c_FV6[11] = value; }
		}

		internal int c_O85
		{
			get { return c_FV6[12]; }
			set { c_FV6[12] = value; }
		}

		internal int c_P85
		{
			get { return c_FV6[13]; }
			set { c_FV6[13] = value; }
		}

		internal int c_Q85
		{
			get { return c_FV6[14]; }
			set { c_FV6[14] = value; }
		}

		internal int c_R85
		{
			get { return c_FV6[15]; }
			set { c_FV6[15] = value; }
		}

		internal int c_S85
		{
			get { return c_FV6[16]; }
			set { c_FV6[16] = value; }
		}

		internal int c_T85
		{
			get { return c_FV6[17]; }
			set { c_FV6[17] = value; }
		}

		internal int c_U85
		{
			get { return c_FV6[18]; }
			set { c_FV6[18] = value; }
		}

		internal int c_V85
		{
			get { return c_FV6[19]; }
			set { c_FV6[19] = value; }
		}

		internal int c_W85
		{
			get { return c_FV6[20]; }
			set { c_FV6[20] = value; }
		}

		internal int c_X85
		{
			get { return c_FV6[21]; }
			set { c_FV6[21] = value; }
		}

		#endregion
		#region cQYB

		/// <summary>
		/// Hides the base member of the same name. The getter reports the current length of c_FV6,
		/// while the setter stores nothing here and hands the new count to base c_NDJ.
		/// </summary>
		internal new int c_QYB
		{
			get { return c_FV6.Length; }
			set { base.c_NDJ (value); }
		}

		#endregion
		#region length

		internal int c_AV6
		{
			// Four bytes per slot, e.g. 22 slots give 88 bytes.
			get { return c_QYB * 4; }
		}
		#endregion
	}
}
