/*
 * Declares a state-callback delegate and a parameterless value-getter delegate type.
 */
namespace Indy.IL2CPP
{
    internal delegate void ObjectHandler(object state);
    internal delegate T ValueGetter<T>();
}
