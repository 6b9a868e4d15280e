/*
 * Generic get and set of values keyed by an owner object and a string key.
 */
using System.Security.AccessControl;
using ComponentPro.IO;
using ComponentPro.IO.FileSystem;

internal interface c_h
{
    T c_2c12fee2<T>(object owner, string key);
    void c_2c0d7276<T>(object owner, string key, T value);
}
