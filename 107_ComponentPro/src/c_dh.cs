/*
 * Node contract that also enumerates c_n, exposes its c_dg provider and lists c_dh and c_di items
 * separately.
 */
using System.Collections;
using System.Collections.Generic;
using ComponentPro.IO.FileSystem;
using ComponentPro.IO;

internal interface c_dh : c_n, IEnumerable<c_n>, IEnumerable
{
    c_n c_c2a74cd5(c_n node);
    c_dg c_5317ea06();
    IEnumerable<c_dh> c_6b7d1c02();
    IEnumerable<c_di> c_1ef203bb();
}
