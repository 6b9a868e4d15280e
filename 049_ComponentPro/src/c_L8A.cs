using ComponentPro;
using System.IO;

using ComponentPro.Word;

   internal class c_L8A : c_A8A
   {
      internal c_L8A() : base(c_GBB.B) { }

      protected override void c_ZE7(Stream stream)
      {
         c_J5O.c_XBG = c_YCG.Count;
         base.c_ZE7(stream);
      }
   }
