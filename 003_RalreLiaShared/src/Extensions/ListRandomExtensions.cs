/*
 * Picks a random element from a list or reorders a list in place, using one shared Random
 * instance.
 */
using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Extensions;

public static class ListRandomExtensions
{
    private static readonly Random random = new Random();

    public static T GetRandom<T>(this IList<T> list)
    {
        // An empty list returns default(T) instead of throwing. The upper bound of Next is
        // exclusive, so any index from 0 to Count-1 can be picked.
        if (list.Count == 0) return default(T);

        return list[random.Next(0, list.Count)];
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        if (list.Count <= 1) return;

        for (int i = 0; i < list.Count; i++)
        {
            int index = random.Next(0, list.Count);
            T temp = list[i];
            list[i] = list[index];
            list[index] = temp;
        }
    }
}
