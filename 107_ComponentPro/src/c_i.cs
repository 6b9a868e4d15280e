/*
 * Read-only lookup of objects by string key, with a key test, an enumerator, an indexer and the
 * key and value collections.
 */
using System.Collections;
using System.Collections.Generic;

internal interface c_i
{
    
    bool c_5af5f161(string key);

    
    IEnumerator<KeyValuePair<string, object>> c_b44b7b6a();
    
    object this[string key] { get; }
    
    ICollection<string> Keys { get; }
    
    ICollection<object> Values { get; }
}
