/*
 * Adds an in-place Fisher–Yates shuffle to any IList, swapping each slot from the end with a
 * random index at or below it.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public static class Extensions
{
    public static void Shuffle<T>(this IList<T> p_list)
    {
        System.Random rng = new System.Random();
        int n = p_list.Count;

        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = p_list[k];
            p_list[k] = p_list[n];
            p_list[n] = value;
        }
    }
}
