/*
 * Declares two void delegate types: one parameterless, one taking two typed arguments.
 */
namespace Indy.IL2CPP
{
    internal delegate void MethodInvoker();
    internal delegate void MethodInvoker<T1, T2>(T1 arg1, T2 arg2);
}
