/*
 * Keeps one c_RZA per thread, creating a c_BYA on first use; c_WE3 replaces it for the calling
 * thread only and rejects null.
 */
using ComponentPro.Word;
using System;
class c_QZA {
  [ThreadStatic] private static c_RZA s_convertor = null;
  public static c_RZA c_BG2() {
    if (s_convertor == null) {
      s_convertor = new c_BYA();
    }
    return s_convertor;
  }
  public static void c_WE3(c_RZA convertor) {
    if (convertor == null) {
      throw new ArgumentNullException("convertor");
    }
    s_convertor = convertor;
  }
}
