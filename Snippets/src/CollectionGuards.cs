/*
 * Report whether an array or a list has at least one element, throwing ArgumentNullException for
 * null instead of returning false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
static class CollectionGuards {
    internal static bool HasElements<T>(T[] arr) {
        if(arr == null) {
            throw new ArgumentNullException();
        }
        return arr.Length != 0;
    }
    internal static bool HasItems<T>(List<T> lst) {
        if(lst == null) {
            throw new ArgumentNullException();
        }
        return lst.Count != 0;
    }
}
