/*
 * Splits a Content-Type value into a lookup table. The part before the first ';' is stored under
 * "media-type". Each later "name=value" pair is stored under its name, with spaces and quotes
 * trimmed. A null input leaves the table unset, and every lookup then returns null.
 */
using System;

using ComponentPro.Globalization;


using System.Collections.Generic;

namespace ComponentPro.OutlookMessages {
  internal class ContentTypeParser {

    private string _data;
    private Dictionary<string, string> _names;

    private int _position;

    public ContentTypeParser(string contentType) {

      if (contentType == null)
        return;

      _data = contentType.Trim();
      _names = new Dictionary<string, string>();

      // Parameters are read in pairs: text up to '=' becomes the key, and text up to the next ';'
      // becomes the value. A repeated name makes Dictionary.Add throw ArgumentException.
      _names.Add("media-type", ReadNext(';'));
      while (_position < _data.Length) {
        string key = ReadNext('=');
        _names.Add(key, ReadNext(';'));
      }

    }

    private string ReadNext(char value) {

      int next = _data.IndexOf(value, _position);
      string result;

      if (next < 0) {
        result = _data.Substring(_position);
        _position = _data.Length;
      }
      else {
        result = _data.Substring(_position, next - _position);
        _position = next + 1;
      }

      // The value is trimmed, stripped of surrounding double or single quotes, then trimmed again.
      // For example, ` "utf-8" ` becomes utf-8.
      return result.Trim().Trim('"', '\'').Trim();

    }

    public string this[string name] {
      get {
        if (_names == null)
          return null;

        if (_names.TryGetValue(name, out _data))
          return _data;
        else
          return null;
      }
    }

  }

}
