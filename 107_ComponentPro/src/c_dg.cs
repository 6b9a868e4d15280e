/*
 * File system provider contract joining c_h, c_l and c_m with IDisposable. Most operations are
 * overloaded to take either a c_n node or a c_t path, so callers can pass whichever they hold.
 * Two-operand methods such as c_4a30b7 and c_912aec5f accept nodes and paths in several
 * combinations.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using ComponentPro.IO;
using ComponentPro.IO.FileSystem;

internal interface c_dg : IDisposable, c_h, c_l, c_m
{
    c_n c_4a30b7(c_n source, c_n destination);
    c_n c_4a30b7(c_n source, c_t destination);
    c_n c_4a30b7(c_t source, c_n destination);
    c_n c_1af7db8(c_n source, c_n destination);
    c_n c_1af7db8(c_t source, c_n destination);
    c_n c_19cb6464(c_n node);
    c_n c_19cb6464(c_t path);
    /// <summary>
    /// types defaults to NodeType.All, which is -1 and so has every flag bit set; TNode must be a
    /// class implementing c_n.
    /// </summary>
    IEnumerable<TNode> c_d2a55f93<TNode>(c_n node, NodeType types = NodeType.All) where TNode : class, c_n;
    IEnumerable<TNode> c_d2a55f93<TNode>(c_t path, NodeType types = NodeType.All) where TNode : class, c_n;
    NodeContent c_330e7c39(c_t path, NodeContentParameters parameters);
    NodeContent c_330e7c39(c_n node, NodeContentParameters parameters);
    NodeAttributes c_f084ca42(c_n node);
    NodeAttributes c_f084ca42(c_t path);
    long c_7d425f13(c_n node);
    long c_7d425f13(c_t path);
    NodeTimeInfo c_76a56b5c(c_n node);
    NodeTimeInfo c_76a56b5c(c_t path);
    c_n c_912aec5f(c_n source, c_n destination);
    c_n c_912aec5f(c_t source, c_t destination);
    c_n c_912aec5f(c_t source, c_n destination);
    c_n c_912aec5f(c_n source, c_t destination);
    /// <summary>
    /// Maps a node back to its c_t.
    /// </summary>
    c_t c_ac53ee39(c_n node);
    c_n c_8cae5033(c_n node, string newName);
    c_n c_8cae5033(c_t path, string newName);
    c_n c_330ec88d(c_t path, NodeContent content);
    c_n c_330ec88d(c_n node, NodeContent content);
    c_n c_f1c90376(c_n node, NodeAttributes attributes);
    c_n c_f1c90376(c_t path, NodeAttributes attributes);
    c_n c_766b4170(c_n node, NodeTimeInfo timeInfo);
    c_n c_766b4170(c_t path, NodeTimeInfo timeInfo);
    object Context { get; set; }
    string Protocol { get; }
}
