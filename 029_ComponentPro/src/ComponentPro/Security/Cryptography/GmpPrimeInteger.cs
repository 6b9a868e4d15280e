namespace ComponentPro.Security.Cryptography {
   using System;
   using System.Numerics;

   /// <summary>
   /// A non-negative big integer built from and written to unsigned byte arrays.
   /// </summary>
   internal struct GmpPrimeInteger {
      private readonly BigInteger value;

      private GmpPrimeInteger(BigInteger value) {
         this.value = value;
      }

      /// <summary>
      /// Creates the integer from unsigned bytes, little-endian or big-endian.
      /// </summary>
      public GmpPrimeInteger(byte[] bytes, bool littleEndian) {
         byte[] data = new byte[bytes.Length + 1];
         Array.Copy(bytes, 0, data, 0, bytes.Length);
         if (!littleEndian) {
            Array.Reverse(data, 0, bytes.Length);
         }
         value = new BigInteger(data);
      }

      /// <summary>
      /// The unsigned bytes of the integer, little-endian or big-endian.
      /// </summary>
      public byte[] GetBytes(bool littleEndian) {
         byte[] data = value.ToByteArray();
         int length = data.Length;
         if (length > 1 && data[length - 1] == 0) {
            length--;
         }
         byte[] result = new byte[length];
         Array.Copy(data, 0, result, 0, length);
         if (!littleEndian) {
            Array.Reverse(result);
         }
         return result;
      }

      public static explicit operator GmpPrimeInteger(int value) {
         return new GmpPrimeInteger(new BigInteger(value));
      }

      public static GmpPrimeInteger operator -(GmpPrimeInteger left, GmpPrimeInteger right) {
         return new GmpPrimeInteger(left.value - right.value);
      }

      public static GmpPrimeInteger operator /(GmpPrimeInteger left, GmpPrimeInteger right) {
         return new GmpPrimeInteger(left.value / right.value);
      }
   }
}
