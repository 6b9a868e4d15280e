/*
 * Node contract that enumerates c_n, exposes a TargetNode and returns c_bf values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.AccessControl;
using ComponentPro.IO;
using ComponentPro.IO.FileSystem;

internal interface c_dj : c_n, IEnumerable<c_n>, IEnumerable
{
    c_n c_2156dbb();
    c_bf c_8e2d660f();
    c_bf c_c18c2f1b();
    c_n TargetNode { get; }
}
