/*
 * Adds a string Contains overload that compares with a given StringComparison.
 */
using System;

public static class MyExtensions
{
    public static bool Contains(this string source, string toCheck, StringComparison comp)
    {
        return source.IndexOf(toCheck, comp) >= 0;
    }
}
