using System.IO;

using ComponentPro.Word;

   internal class c_P8A : c_B8A
   {
      private int _value;

      internal int c_QE7 { get { return _value; } set { _value = value; } }

      public c_P8A()
      {
         c_J5O.c_RJA = c_GBB.O;
      }

      protected override void c_YE7(Stream stream)
      {
         _value = c_SKE(stream);
      }

      protected override void c_ZE7(Stream stream)
      {
         c_KRC(stream, _value);
      }

      internal override c_B8A c_HBC()
      {
         c_P8A copy = (c_P8A)base.MemberwiseClone();
         return copy;
      }
   }
