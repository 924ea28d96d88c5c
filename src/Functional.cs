/*
 * Array helpers that pass each element through fn into a new array of the same length.
 */
using UnityEngine;
using System;

public class Functional
{
    public static T[] Map<T, V>(V[] input, Func<V, T> fn)
    {
        T[] t = new T[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            t[i] = fn(input[i]);
        }

        return t;
    }


    public static T[] Select<T, V>(V[] input, Func<V, T> fn)
    {
        T[] t = new T[input.Length];

        for (int i = 0; i < input.Length; i++)
        {
            t[i] = fn(input[i]);
        }

        // Select also drops null results, so a value-type T never loses an element.
        return Array.FindAll<T>(t, (T r) => r != null);
    }
}
