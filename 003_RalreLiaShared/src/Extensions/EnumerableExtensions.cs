/*
 * Repeats the source in a cycle until size items have been yielded, restarting the enumerator with
 * Reset. For example, {a, b} with size 5 gives a, b, a, b, a. An empty source yields nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalreLia.Shared.Extensions;

public static class EnumerableExtensions
{
    public static IEnumerable<T> Expand<T>(this IEnumerable<T> source, int size)
    {
        if (!source.Any()) yield break;

        IEnumerator<T> enumerator = source.GetEnumerator();

        for (int i = 0; i < size; i++)
        {
            if (!enumerator.MoveNext())
            {
                enumerator.Reset();
                enumerator.MoveNext();
            }

            yield return enumerator.Current;
        }
    }
}
