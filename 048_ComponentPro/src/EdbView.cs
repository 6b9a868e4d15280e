/*
 * Wraps a c_FDB, exposing its c_JG8 and c_RG8 members as Info and Items, and scans Items in order
 * for the first element whose c_OQW matches an id.
 */
using System;

internal class EdbView {
   private c_FDB source;

   [CLSCompliant(false)]
   internal EdbView(c_FDB source) {
      this.source = source;
   }

   [CLSCompliant(false)]
   internal c_A7A Info {
      get {
         return source.c_JG8;
      }
   }

   [CLSCompliant(false)]
   internal c_Z6A[] Items {
      get {
         return source.c_RG8;
      }
   }

   [CLSCompliant(false)]
   internal c_Z6A FindById(int id) {
      for (int i = 0; i < Items.Length; i++) {
         c_Z6A item = Items[i];
         if (item.c_OQW == id) {
            return item;
         }
      }

      // Reached when no element matches, including when Items is empty.
      return null;
   }
}
