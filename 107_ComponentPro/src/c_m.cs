/*
 * Lookup contract with existence checks for a path or a node and single or batch node lookups by
 * c_t path. Its generic forms require class types implementing c_n, and c_ea569c0c returns a c_dh.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using ComponentPro.IO.FileSystem;
using ComponentPro.IO;

internal interface c_m
{
    
    bool c_21806b2(c_t path);

    
    bool c_21806b2(c_n node);

    
    c_n c_ad6303b5(c_t path);
    
    TNode c_ad6303b5<TNode>(c_t path) where TNode : class, c_n;
    
    IEnumerable<c_n> c_728203b5(IEnumerable<c_t> paths);
    
    IEnumerable<TNode> c_728203b5<TNode>(IEnumerable<c_t> paths) where TNode : class, c_n;
    c_dh c_ea569c0c();
}
