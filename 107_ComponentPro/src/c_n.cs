/*
 * Node contract: each node enumerates c_n and exposes its attributes, times, type, path, parent
 * and c_dg provider. It also carries instance forms of provider operations such as c_330e7c39,
 * c_8cae5033 and c_766b4170 that act on the node itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.AccessControl;
using ComponentPro.IO.FileSystem;

internal interface c_n : IEnumerable<c_n>, IEnumerable
{
    c_n c_9dea6b(c_dh directory);
    c_n c_b931ece1(c_n node);
    c_n c_1af7db8();
    c_n c_19cb6464();
    
    bool c_21806b2();

    
    IEnumerable<c_n> c_dee17eea();
    
    /// <summary>
    /// Overload that takes a NodeType flag mask.
    /// </summary>
    IEnumerable<c_n> c_dee17eea(NodeType types);
    NodeContent c_330e7c39(NodeContentParameters parameters);
    c_n c_4a12a9e9(c_n node);
    c_n c_8cae5033(string newName);
    c_n c_f0695954(NodeAttributes attributes);
    c_n c_330ec88d(NodeContent content);
    c_n c_766b4170(NodeTimeInfo timeInfo);
    
    /// <summary>
    /// Evaluates a predicate over nodes and returns a bool.
    /// </summary>
    bool c_8a47581e(Func<c_n, bool> predicate);
    NodeAttributes Attributes { get; }
    object Context { get; set; }
    c_du ExtendedProperties { get; }
    string Extension { get; }
    c_dg FileSystemProvider { get; }
    bool IsDeleted { get; }
    bool IsDirectory { get; }
    bool IsFile { get; }
    bool IsLink { get; }
    bool IsRootDirectory { get; }
    long Length { get; }
    string Name { get; }
    NodeTimeInfo NodeTimeInfo { get; }
    NodeType NodeType { get; }
    c_n ParentNode { get; }
    c_t Path { get; }
    string Protocol { get; }
}
