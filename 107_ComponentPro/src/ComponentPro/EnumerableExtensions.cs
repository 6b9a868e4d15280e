namespace ComponentPro
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///     Extensions for <see cref="IEnumerable{T}" /> type.
    /// </summary>
    internal static partial class EnumerableExtensions
    {
        /// <summary>
        ///     Provides foreach for the given list enumerator.
        /// </summary>
        /// <typeparam name="T">The type of elements in the enumerable.</typeparam>
        /// <param name="source">The source to be enumerated.</param>
        /// <param name="action">The action to be executed.</param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // The arguments are checked eagerly, and the loop is in a separate method.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Any exception thrown by action stops the loop and propagates; items already
            // processed keep their effects.
            ForEachCore(source, action);
        }

        private static void ForEachCore<T>(IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        ///     Provides Concat for the given value and the enumerator.
        /// </summary>
        /// <typeparam name="T">The type of the element</typeparam>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> values, T value)
        {
            // ConcatIterator is deferred, so the null check sits outside it to throw at the call
            // site instead of on the first enumeration.
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            return ConcatIterator(values, value);
        }

        /// <summary>
        ///     Concats the given enumerable with an action execution of iterator.
        /// </summary>
        /// <typeparam name="T">The type of the element <see cref="IEnumerable{T}" />.</typeparam>
        /// <param name="source">The source stream data.</param>
        /// <param name="action">The action to be executed.</param>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Validated before the deferred iterator is returned, for the same reason as the other
            // Concat.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            return ConcatIterator(source, action);
        }
    }
}
