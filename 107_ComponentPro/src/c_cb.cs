/*
 * Flags where d (48) includes c (16) and f (768) includes e (256).
 */
using System;

[Flags]
internal enum c_cb : int
{
    a = 1,
    b = 2,
    c = 16,
    d = 48,
    e = 256,
    f = 768
}
