using ComponentPro.Word;

   internal class c_O8A : c_U8A
   {
      internal c_O8A()
      {
         c_J5O.c_RJA = c_GBB.S;
      }
   }
