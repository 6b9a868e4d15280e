/*
 * Gathers the known extra-field header IDs as ushort constants, and IsValid tests whether a
 * two-byte ID is one of them.
 */
namespace ComponentPro.Compression
{
	internal  class ExtraFieldType
	{		
		# region public ushort members 
		public const ushort Zip64ExtInfo			= 0x0001; 
		public const ushort AvInfo					= 0x0007;
		public const ushort Os2ExtInfo				= 0x0009;
		public const ushort NtfsExtInfo				= 0x000a;
		public const ushort OpenVmsExtInfo			= 0x000c;
		public const ushort UnixExtInfo				= 0x000d;
		public const ushort PatchDescriptor			= 0x000f;
		public const ushort StrongEncryptionHeader	= 0x0017;
		public const ushort CustomExtInfo			= 0x554e;
		public const ushort AesExtInfo				= 0x9901;

		# endregion public ushort members 

		/// <summary>
		/// Returns true for exactly the ten type codes declared above; any other value, for example
		/// 0x0002, returns false.
		/// </summary>
		public static bool IsValid(ushort value)
		{
			if (value == ExtraFieldType.Zip64ExtInfo 
				|| value == ExtraFieldType.AvInfo 
				|| value == ExtraFieldType.Os2ExtInfo 
				|| value == ExtraFieldType.NtfsExtInfo 
				|| value == ExtraFieldType.OpenVmsExtInfo)
            {
				return true; 
			}
			
			if (value == ExtraFieldType.UnixExtInfo 
				|| value == ExtraFieldType.PatchDescriptor 
				|| value == ExtraFieldType.StrongEncryptionHeader 
				|| value == ExtraFieldType.CustomExtInfo) 
			{
				return true; 
			}

			return value == ExtraFieldType.AesExtInfo; 
		}
	}	
}
