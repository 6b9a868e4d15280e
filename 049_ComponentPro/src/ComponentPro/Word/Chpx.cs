/*
 * Holds a run's character properties as a list of operands keyed by 16-bit codes, and exposes
 * typed properties that read a code with a fallback default and write it back through c_TMG. On
 * disk the record is one length byte followed by the operand bytes. c_ZCC reads that form, and
 * both c_CBC overloads write it. c_YRG compares two records operand by operand, choosing how to
 * compare each value from its code, and then compares the typed properties as well.
 */
using System.IO;

namespace ComponentPro.Word
{
	/// <summary>
	/// See the file spec for a description of chpx.  The operands are created lazily
	/// when they are first retrieved.
	/// </summary>
	[System.CLSCompliant(false)]
	internal class Chpx : BinaryRecord
	{
		/// <summary>
		/// Length byte read by c_ZCC; it bounds how many operand bytes are parsed, while the
		/// writers work the length out again instead of using it.
		/// </summary>
		private byte _cb;
		protected SprmList c_MX5 = null;

		/// <summary>
		/// Creates an empty list on first read, so every getter below allocates one; members that
		/// must not allocate test c_MX5 directly.
		/// </summary>
		internal SprmList Sprms
		{
			get
			{
				if(c_MX5 == null)
					c_MX5 = new SprmList();
				return c_MX5;
			}
			set
			{
				c_MX5 = value;
			}
		}

		internal int c_JW5
		{
			get
			{
				return Sprms.Count;
			}
		}

		/// <summary>
		/// Serialized size is one length byte plus the operand bytes; for example, 6 operand bytes
		/// give 7.
		/// </summary>
		internal override int c_QYB
		{
			get
			{
				return 1 + Sprms.c_QYB;
			}
		}

		#region Properties
		/// <summary>
		/// This property and the next two always read false and discard writes, so MatchProperties
		/// always finds them equal.
		/// </summary>
		internal bool c_DY2
		{
			get
			{
				return false;
			}
			set
			{
				return;
			}
		}

		internal bool c_LX5
		{
			get
			{
				return false;
			}
			set
			{
				return;
			}
		}

		internal bool c_ZJV
		{
			get
			{
				return false;
			}
			set
			{
				return;
			}
		}

		internal ushort c_P7W
		{
			get
			{
				return(Sprms.GetUInt16(18992, 0));
			}
			// Zero is never stored: setting 0 leaves any earlier value in place, and an absent
			// code reads back as 0.
			set
			{
				if(value != 0)
					Sprms.c_TMG(18992, value);
			}
		}

		internal bool c_NRH
		{
			get
			{
				return Sprms.GetToggle(2101, false);
			}
			set
			{
				Sprms.c_TMG(0x835, value);
			}
		}

		internal bool c_FRU
		{
			get
			{
				return Sprms.GetToggle(2102, false);
			}
			set
			{
				Sprms.c_TMG(0x836, value);
			}
		}

		internal bool c_HS0
		{
			get
			{
				return Sprms.GetToggle(2103, false);
			}
			set
			{
				Sprms.c_TMG(0x837, value);
			}
		}

		internal byte c_U32
		{
			get
			{
				return Sprms.GetByte(0x2A3E, 0);
			}
			set
			{
				Sprms.c_TMG(0x2A3E, value);
			}
		}

		internal ushort c_QU5
		{
			get
			{
				// An absent code reads as 0xFFFF here rather than 0.
				return Sprms.GetUInt16(0x4A4F, 0xFFFF);
			}
			set
			{
				Sprms.c_TMG(0x4A4F, value);
			}
		}

		internal ushort c_U73
		{
			get
			{
				return Sprms.GetUInt16(0x4A50, 0);
			}
			set
			{
				Sprms.c_TMG(0x4A50, value);
			}
		}

		internal ushort c_V73
		{
			get
			{
				return Sprms.GetUInt16(0x4A51, 0);
			}
			set
			{
				Sprms.c_TMG(0x4A51, value);
			}
		}

		internal ushort c_UU5
		{
			get
			{
				// An absent code reads as 1 here.
				return Sprms.GetUInt16(19011, 1);
			}
			set
			{
				Sprms.c_TMG(19011, value);
			}
		}

		internal byte c_ERH
		{
			get
			{
				return Sprms.GetByte(0x2A42, 0);
			}
			set
			{
				Sprms.c_TMG(0x2A42, value);
			}
		}

		internal System.Drawing.Color c_NX5
		{
			get
			{
				// Reduces the stored byte to three colors: 0 is black, 255 is white and any other
				// byte is red.
				byte c = c_ERH;
				System.Drawing.Color color;
				switch(c)
				{
					case 0:
						color = System.Drawing.Color.Black;
						break;
					case 255:
						color = System.Drawing.Color.White;
						break;
					default:
						color = System.Drawing.Color.Red;
						break;
				}
				return color;
			}
			set
			{
				// Writes mirror the read mapping, so a round trip can lose the color: setting blue
				// stores 1, which reads back as red.
				byte c = 0;
				if(value == System.Drawing.Color.Black)
					c = 0;
				else if(value == System.Drawing.Color.White)
					c = 255;
					// All other colors map to red.
				else
					c = 1;

				c_ERH = c;
			}
		}
		
		internal bool c_B42
		{
			get
			{
				return Sprms.GetToggle(0x838, false);
			}
			set
			{
				Sprms.c_TMG(0x838, value);
			}
		}

		internal bool c_PF1
		{
			get
			{
				return Sprms.GetToggle(0x839, false);
			}
			set
			{
				Sprms.c_TMG(0x839, value);
			}
		}

		#endregion
		/// <summary>
		/// Default ctor
		/// </summary>
		internal Chpx()
			: base()
		{
		}

		internal Chpx(byte[] arrData, int iOffset)
		{
			// Reads the length-prefixed form that starts at iOffset; c_ZCC bounds the operands by
			// the prefix byte, not by the array length.
			c_ZCC(arrData, iOffset, arrData.Length);
		}

		internal Chpx(GrpprlBytes source)
		{
			// Parses the whole buffer as operands with no length prefix, so _cb stays 0.
			Sprms.c_ZCC(source.c_KMD, 0, source.c_KMD.Length);
		}

        internal Chpx(byte[] arrData)
		{
				// Parses the whole array as operands with no length prefix, so _cb stays 0.
				Sprms.c_ZCC(arrData, 0, arrData.Length);
		}

		/// <summary>
		/// Reads the chpx: a length byte followed by the operands.
		/// </summary>
		internal override void c_ZCC(byte[] arrData, int iOffset, int length)
		{
			_cb = arrData[iOffset++];
			// For example, if arrData[iOffset] is 4, the operands are parsed from the 4 bytes
			// starting at iOffset + 1.
			Sprms.c_ZCC(arrData, iOffset, _cb);
		}

		/// <summary>
		/// Convert the chpx back into the form in which is was originally read from disk.
		/// </summary>
		/// <returns></returns>
		internal override int c_CBC(byte[] arrData, int iOffset)
		{
			if (arrData == null)
				throw new System.ArgumentNullException("arrData");
			// Reads c_MX5 directly, so a record with no list creates none and writes a zero length
			// byte.
			byte count = (byte)(c_MX5 != null ? c_MX5.c_QYB : 0);
			// Let's not do anything silly here!
			if (iOffset < 0 || iOffset + count + 1 > arrData.Length)
				throw new System.ArgumentOutOfRangeException("iOffset");

			arrData[iOffset++] = count;
			if(c_MX5 != null)
				c_MX5.c_CBC(arrData, iOffset);

			// Returns the bytes written, length byte included.
			return count+1;
		}

		/// <summary>
		/// Convert the chpx back into the form in which is was originally read from disk.
		/// </summary>
		/// <returns></returns>
		internal int c_CBC(System.IO.BinaryWriter writer, Stream stream, int size)
		{
			if (writer == null)
				throw new System.ArgumentNullException("stream");

			// The caller passes the total size including the prefix; a size of 10 writes 9 as the
			// length and passes 9 to the list writer.
			byte count = (byte)(size-1);

			writer.Write(count);
			if (c_MX5 != null)
				c_MX5.c_CBC(writer, stream, (int)count);

			return count + 1;
		}

		internal bool c_UN2()
		{
			// Reports whether any operands are present without creating the list.
			if (c_MX5 == null || c_MX5.Count <= 0)
				return false;
			return true;
		}

		public bool c_YRG(Chpx otherChpx)
		{
			// Every operand of this record must exist in otherChpx and compare equal, and the loop
			// stops at the first failure. With an empty list the loop never runs and false is
			// returned. Operands found only in otherChpx are not looked up here; MatchProperties
			// compares the count and the size.
			bool matches = false;
            foreach (c_Y5A operand in Sprms)
			{
                ushort sprm = operand.c_XFB;
				SprmOperandComparison compareType;

				// Picks which typed view of the operand to compare; codes not listed fall to B,
				// which compares the raw bytes.
				switch (sprm)
				{
					case 2048:
					case 2049:
					case 2050:
					case 2054:
					case 2058:
					case 2101:
					case 2102:
					case 2103:
					case 2104:
					case 2105:
					case 2106:
					case 2107:
					case 2108:
					case 2132:
					case 2133:
					case 2136:
					case 2138:
					case 2140:
					case 2141:
					case 2165:
					case 2178:
					case 10351:
					case 10835:
					case 18568:
					case 19041:
						compareType = SprmOperandComparison.A;
						break;
					case 10764:
					case 10814:
					case 10818:
					case 10824:
						compareType = SprmOperandComparison.C;
						break;
					case 26759:
					case 27139:
						compareType = SprmOperandComparison.D;
						break;
					case 18527:
					case 18534:
					case 18541:
					case 18542:
					case 18547:
					case 18548:
					case 19009:
					case 34880:
						compareType = SprmOperandComparison.E;
						break;
					case 18514:
					case 26736:
						compareType = SprmOperandComparison.F;
						break;
					case 18501:
					case 18992:
					case 19011:
					case 19023:
					case 19024:
					case 19025:
					case 19038:
						compareType = SprmOperandComparison.G;
						break;
					default:
						compareType = SprmOperandComparison.B;
						break;
				}

				// c_S3W checks that the code is present before the indexer is used.
				if (otherChpx.Sprms.c_S3W(sprm))
					matches = this.MatchOperand(operand, otherChpx.Sprms[sprm], compareType);
				else
					matches = false;

				if (!matches)
				{
					break;
				}
			}
			// Only a full operand match goes on to the property comparison.
			if (matches)
			{
				return this.MatchProperties(otherChpx);
			}
			return matches;

		}
		private bool MatchProperties(Chpx otherChpx)
		{
			// Each getter reads through Sprms, so a code absent from both records compares equal
			// by its default.
			if (this.c_NRH == otherChpx.c_NRH &&
				this.c_P7W == otherChpx.c_P7W &&
				this.c_NX5 == otherChpx.c_NX5 &&
				this.c_LX5 == otherChpx.c_LX5 &&
				this.c_QU5 == otherChpx.c_QU5 &&
				this.c_ERH == otherChpx.c_ERH &&
				this.c_U73 == otherChpx.c_U73 &&
				this.c_V73 == otherChpx.c_V73 &&
				this.c_UU5 == otherChpx.c_UU5 &&
				this.c_ZJV == otherChpx.c_ZJV &&
				this.c_FRU == otherChpx.c_FRU &&
				this.c_QYB == otherChpx.c_QYB &&
				this.c_JW5 == otherChpx.c_JW5 &&
				this.c_B42 == otherChpx.c_B42 &&
				this.c_PF1 == otherChpx.c_PF1 &&
				this.c_DY2 == otherChpx.c_DY2 &&
				this.c_HS0 == otherChpx.c_HS0 &&
				this.c_U32 == otherChpx.c_U32)
			{
				return true;
			}
			return false;

		}

		private bool MatchOperand(c_Y5A left, c_Y5A right, SprmOperandComparison compareType)
		{
			int i;
			// Returns true when both operands agree in the view named by compareType; any other
			// kind returns false.
			switch(compareType)
			{
				case SprmOperandComparison.A:
					if(left.ToggleValue != right.ToggleValue)
						return false;
					return true;
				case SprmOperandComparison.C:
					if(left.ByteValue != right.ByteValue)
						return false;
					return true;
				case SprmOperandComparison.D:
					if(left.IntValue != right.IntValue)
						return false;
					return true;
				case SprmOperandComparison.E:
					if(left.ShortValue != right.ShortValue)
						return false;
					return true;
				case SprmOperandComparison.F:
					if(left.c_DW5 != right.c_DW5)
						return false;
					return true;
				case SprmOperandComparison.G:
					if(left.UShortValue != right.UShortValue)
						return false;
					return true;
				case SprmOperandComparison.B:
					// Lengths are compared first, then each byte in turn.
					if (left.Operand.Length != right.Operand.Length)
						return false;
					for (i = 0; i < left.Operand.Length; i++)
					{
						if (left.Operand[i] != right.Operand[i])
							return false;
					}
					return true;
				default:
					return false;

			}

		}

	}

}
