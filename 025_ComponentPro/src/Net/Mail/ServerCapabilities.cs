/*
 * Server capabilities as 64-bit flags, each member one bit named by its position, so a set
 * combines with bitwise OR and is tested with AND.
 */
namespace ComponentPro.Net.Mail {
    using System;
    
    [System.Flags()]
    internal enum ServerCapabilities : long {
        
        Bit0 = 1,
        
        Bit1 = 2,
        
        Bit2 = 4,
        
        Bit3 = 8,
        
        Bit4 = 16,
        
        Bit5 = 32,
        
        Bit6 = 64,
        
        Bit7 = 128,
        
        Bit8 = 256,
        
        Bit9 = 512,
        
        Bit10 = 1024,
        
        Bit11 = 2048,
        
        Bit12 = 4096,
        
        Bit13 = 8192,
        
        Bit14 = 16384,
        
        Bit15 = 32768,
        
        Bit16 = 65536,
        
        Bit17 = 131072,
        
        Bit18 = 262144,
        
        /// <summary>
        /// Bits 19, 21, 22 and 23 have no member here; the highest one defined is Bit26, which is
        /// 67108864.
        /// </summary>
        Bit20 = 1048576,
        
        Bit24 = 16777216,
        
        Bit25 = 33554432,
        
        Bit26 = 67108864,
    }
}
